/*
 * An icon in the hat shop. Its state shows the locked mark only when locked and the equipped mark
 * only when equipped. The selected mark is toggled separately, so a hat can be selected in any
 * state. UnEquipHat returns the hat to unlocked.
 */
using UnityEngine;

public class Shop_Hat : MonoBehaviour
{
	public enum HatState { locked, unlocked, equipped }
	
	public string hatId;
	public HatState hatState;
	public UIButton button;
	public UIDragScrollView uiDragScrollView;
	
	public GameObject lockedIcon;
	public GameObject equippedIcon;
	public GameObject selectedMark;
	
	void Awake()
	{
		// Fetched from the same object, which must carry both components.
		button = GetComponent<UIButton>();
		uiDragScrollView = GetComponent<UIDragScrollView>();
	}
	
	public void LockHat()
	{
		SetState(HatState.locked);
	}
	
	public void UnlockHat()
	{
		SetState(HatState.unlocked);
	}
	
	public void EquipHat()
	{
		SetState(HatState.equipped);
	}
	
	public void UnEquipHat()
	{
		SetState(HatState.unlocked);
	}
	
	public void SelectHat()
	{
		selectedMark.SetActive(true);
	}
	
	public void DeselectHat()
	{
		selectedMark.SetActive(false);
	}
	
	private void SetState(HatState state)
	{
		hatState = state;
		lockedIcon.SetActive(state == HatState.locked);
		equippedIcon.SetActive(state == HatState.equipped);
	}
}
