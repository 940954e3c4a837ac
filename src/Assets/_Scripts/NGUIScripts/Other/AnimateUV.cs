/*
 * Writes UVOffset to the main texture offset of one material every frame, so animating UVOffset
 * scrolls the texture. Start picks the renderer on target, or on this object, and selects the
 * material by index.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour
{
  public Vector2 UVOffset = new Vector2();
  public GameObject target;
  public bool sharedMaterial;
  public int materialIndex;

  Material offsetMaterial;

  void Start()
  {
    GameObject obj = gameObject;

    if (target)
    {
      obj = target;
    }

    // Index 0 uses the single-material accessors, and other indices read from the arrays. The
    // shared material is the asset itself, so changing it affects every renderer that uses it. The
    // instance accessors give this renderer its own copy.
    if (materialIndex != 0)
    {
      if (sharedMaterial)
      {
        offsetMaterial = obj.GetComponent<Renderer>().sharedMaterials[materialIndex];
      }
      else
      {
        offsetMaterial = obj.GetComponent<Renderer>().materials[materialIndex];
      }
    }
    else
    {
      if (sharedMaterial)
      {
        offsetMaterial = obj.GetComponent<Renderer>().sharedMaterial;
      }
      else
      {
        offsetMaterial = obj.GetComponent<Renderer>().material;
      }
    }
  }

  void Update()
  {
    if (offsetMaterial)
    {
      offsetMaterial.SetTextureOffset("_MainTex", UVOffset); 
    }
  }
}
