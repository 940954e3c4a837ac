/*
 * The shop popup shows one tab at a time. tabs is indexed by ShopState, so it must hold one root
 * per state, in enum order, each with an Animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Shop : Popup
{
	public enum ShopState { lightbulbs, hats, solutions, unlocks }
	
	//Root of each tab, in the order of ShopState
	public List<GameObject> tabs;
	public ShopState state;
	
	private void OnEnable()
	{
		// Each time the shop is enabled, it reopens the tab GameManager remembers. Without a
		// GameManager, the tabs stay as they were.
		if(GameManager.Instance)
		{
			GoToState(null, GameManager.Instance.shopState);
		}
	}
	
	public void GoToState(GameObject tab, ShopState newState)
	{
		state = newState;
		for(int i=0; i<tabs.Count; ++i)
		{
			tabs[i].SetActive(i == (int)newState);
		}
		tabs[(int)newState].GetComponent<Animator>().Play("Activated");
	}
	
	public void OnClickClose()
	{
		PopOut();
	}
}
