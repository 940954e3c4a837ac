using UnityEngine;

/// <summary>
/// Bake Settings script - Optionally sets the object's local position on Awake
/// </summary>
public class BakeSettings : MonoBehaviour
{
    public bool setPosition = false;
    public Vector3 startPosition = new Vector3();

    void Awake()
    {
      // Applied once in Awake; later changes to startPosition have no effect.
      if (setPosition)
      {
        transform.localPosition = startPosition;
      }
    }
}
