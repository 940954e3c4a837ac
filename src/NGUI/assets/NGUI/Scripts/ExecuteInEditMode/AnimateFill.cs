/*
 * Copies fill into the sprite's fillAmount every frame, in the editor too, so an animation can
 * drive it. fill resets to 0 on enable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateFill : MonoBehaviour 
{
  public float fill = 0;
  private UISprite sprite;

  void Start()
  {
    sprite = GetComponent<UISprite>();
  }

  void OnEnable()
  {
    fill = 0;
  }

  void Update()
  {
    if (sprite)
    {
      sprite.fillAmount = fill;
    }
    fill = Mathf.Clamp(fill, 0, 1);
  }
}
