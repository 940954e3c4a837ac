using UnityEngine;

public class CountUpFill : MonoBehaviour
{
	//Seconds to fill from empty to full
	public float duration = 1f;
	
	private UISprite sprite;
	private float target;
	private bool counting;
	
	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}
	
	public void CountUpToTarget(float fillTarget)
	{
		target = fillTarget;
		counting = true;
		sprite.fillAmount = 0;
	}
	
	void Update()
	{
		if(counting)
			sprite.fillAmount = Mathf.Clamp(sprite.fillAmount + Time.deltaTime / duration, 0, target);
	}
}
