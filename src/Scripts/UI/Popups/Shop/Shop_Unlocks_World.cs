/*
 * Holds references to one world row that Shop_Unlocks clones and fills.
 */
using UnityEngine;

public class Shop_Unlocks_World : MonoBehaviour {
	
	public GameObject purchaseButton;
	public GameObject unlockedLabel;
	
	public UILabel worldNameLabel;
	public UILabel costLabel;
	
	public UITexture worldIcon;
	
	public string purchaseId;
}
