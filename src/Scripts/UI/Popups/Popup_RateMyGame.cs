/*
 * The rate popup. Rate marks this version as rated and opens the store page. Later sets the next
 * rate time to 24 hours from now in UTC. Both close the popup.
 */
using UnityEngine;
using System;

public class Popup_RateMyGame : Popup
{
	//The game's page in the store
	public string storeURL;
	
	public void OnClickRate()
	{
		GameManager.Instance.hasRatedThisVersion = true;
		Application.OpenURL(storeURL);
		PopOut();
	}
	
	public void OnClickLater()
	{
		GameManager.Instance.rateTime = DateTime.UtcNow.AddHours(24);
		PopOut();
	}
}
