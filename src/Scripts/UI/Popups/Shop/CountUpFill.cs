using UnityEngine;

public class CountUpFill : MonoBehaviour
{
	//Seconds to fill from empty to full
	public float duration = 1f;
	
	private UISprite sprite;
	private float target;
	
	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}
	
	public void CountUpToTarget(float fillTarget)
	{
		target = fillTarget;
		sprite.fillAmount = 0;
	}
	
	void Update()
	{
		sprite.fillAmount = Mathf.Clamp(sprite.fillAmount + Time.deltaTime / duration, 0, target);
	}
}
