/*
 * Applies size to the sprite's dimensions every frame, in edit mode too, truncating each axis to
 * an integer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateSize : MonoBehaviour
{
  public Vector2 size = new Vector2();
  private UISprite sprite;

  void Start()
  {
    sprite = GetComponent<UISprite>();
  }

  void Update()
  {
    if (sprite)
    {
      sprite.SetDimensions((int)size.x, (int)size.y);
    }
  }
}
