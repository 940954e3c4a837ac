// Engine stand-in, not Unity: the vector, colour and bounds value types that the game's scripts use.
using System;

namespace UnityEngine
{
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public static Vector2 one { get { return new Vector2(1, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
    public override bool Equals(object o) { return o is Vector2 v && this == v; }
    public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
    /// <summary>
    /// Each component is printed in full using the current culture, whereas Unity rounds components
    /// to a fixed number of decimals.
    /// </summary>
    public override string ToString() { return "(" + x + ", " + y + ")"; }
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override bool Equals(object o) { return o is Vector3 v && this == v; }
    public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
    /// <summary>
    /// As with Vector2, the components are unrounded and culture-dependent, unlike Unity's
    /// fixed-decimal output.
    /// </summary>
    public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }

    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      Vector3 toTarget = target - current;
      float distance = toTarget.magnitude;
      if (distance <= maxDistanceDelta || distance == 0f) return target;
      return current + toTarget * (maxDistanceDelta / distance);
    }
  }

  public static class Mathf
  {
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white { get { return new Color(1, 1, 1, 1); } }
    public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
  }

  public struct LayerMask
  {
    public int value;
    public static implicit operator int(LayerMask mask) { return mask.value; }
    public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
  }

  public struct Bounds
  {
    public Vector3 center;
    public Vector3 size;

    public Bounds(Vector3 center, Vector3 size)
    {
      this.center = center;
      this.size = size;
    }

    public Vector3 min { get { return center - size * 0.5f; } }
    public Vector3 max { get { return center + size * 0.5f; } }

    public bool Intersects(Bounds other)
    {
      return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y
        && min.z <= other.max.z && max.z >= other.min.z;
    }
  }
}
