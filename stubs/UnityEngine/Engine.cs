// Engine stand-in, not Unity: the built-in components, assets and engine services that the game's scripts call.
// Animator states have no clips: each lasts one second of game time after its Play. Resources serves what the
// host registered, else a text file shipped in the output's Resources folder as a TextAsset, else null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
  public class HideInInspector : Attribute { }
  public class ExecuteInEditMode : Attribute { }

  public class Animator : Behaviour
  {
    private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
    private string state = "";
    private float stateStart;

    public void SetBool(string name, bool value) { bools[name] = value; }
    public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }

    public void Play(string stateName)
    {
      state = stateName;
      stateStart = Time.time;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, Time.time - stateStart); }
  }

  public struct AnimatorStateInfo
  {
    private readonly string name;

    internal AnimatorStateInfo(string name, float normalizedTime)
    {
      this.name = name;
      this.normalizedTime = normalizedTime;
    }

    public float normalizedTime { get; }
    public float length { get { return 1f; } }
    public bool IsName(string stateName) { return stateName == name; }
  }

  public class Animation : Behaviour { }

  public class Camera : Behaviour
  {
    public Shader replacementShader;

    public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }
  }

  public class Shader : Object { }
  public class Texture : Object { }
  public class Texture2D : Texture { }

  public class TextAsset : Object
  {
    public string text;
  }

  public class Material : Object
  {
    private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

    public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
    public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 o) ? o : Vector2.zero; }
  }

  public class Renderer : Component
  {
    public int sortingOrder;
    public Material[] sharedMaterials = new Material[0];
    private Material[] instances;

    public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } }
    public Material material { get { return materials.FirstOrDefault(); } }

    // Like Unity, the first use of materials gives this renderer its own copies.
    public Material[] materials
    {
      get { return instances ?? (instances = sharedMaterials.Select(m => new Material { name = m.name + " (Instance)" }).ToArray()); }
    }
  }

  public class Collider : Component
  {
    public bool enabled = true;
    public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
  }

  public class BoxCollider : Collider
  {
    public Vector3 center;
    public Vector3 size = Vector3.one;
    public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
  }

  public class WaitForSeconds
  {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public static class Time
  {
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float realtimeSinceStartup { get { return time; } }
  }

  public enum KeyCode { None, Escape }

  public static class Input
  {
    public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
  }

  public static class Debug
  {
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
  }

  public static class Application
  {
    // The save folder: the setting PULLMYTONGUE_DATA, else a folder in the system's temp folder.
    public static string persistentDataPath
    {
      get
      {
        string path = Environment.GetEnvironmentVariable("PULLMYTONGUE_DATA");
        return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "PullMyTongue") : path;
      }
    }

    // No browser or store app here: records each URL it was asked to open.
    public static readonly List<string> openedURLs = new List<string>();
    public static void OpenURL(string url) { openedURLs.Add(url); }
  }

  public static class Resources
  {
    public static Object Load(string path)
    {
      if (Host.resources.TryGetValue(path, out Object asset)) return asset;
      string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
      string folder = Path.GetDirectoryName(file);
      if (!Directory.Exists(folder)) return null;
      string found = Directory.GetFiles(folder, Path.GetFileName(file) + ".*")
        .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file));
      return found == null ? null : new TextAsset { name = Path.GetFileName(file), text = File.ReadAllText(found) };
    }

    public static Object Load(string path, Type systemTypeInstance)
    {
      Object asset = Load(path);
      return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
    }

    public static T Load<T>(string path) where T : Object { return Load(path) as T; }

    // Nothing is held apart from what the host registered, so there is nothing to free.
    public static void UnloadUnusedAssets() { }
    public static void UnloadAsset(Object assetToUnload) { }
  }
}
