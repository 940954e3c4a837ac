/*
 * Drives the unlocks page of the shop: buying all worlds, removing ads, or buying single worlds.
 * SetupCategory decides which panels show from the premium flag and the unlock-all purchase, loads
 * world icons, fills prices, and the first time single worlds are shown it clones one row per
 * world after the first. OnEnable runs it with icon loading, purchase and refresh events run it
 * again without, and OnDisable destroys the rows and unloads the textures so the next enable
 * rebuilds them.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Shop_Unlocks : MonoBehaviour {
	
	public GameObject unlockAll;
	public GameObject removeAds;
	public GameObject unlockWorlds;
	
	public List<UITexture> unlockAllIcons;
	public UILabel unlockAllPriceLabel;
	public UILabel unlockAllLabel;
	public GameObject unlockAllButton;
	
	public UITexture unlockAllAdIcon;
	public UITexture removeAdsIcon;
	
	public UIGrid unlockWorldsGrid;
	public Shop_Unlocks_World unlockWorldsTemplate;
	private UIGrid grid;
	
	/// <summary>
	/// One row per world from the second world on, so row i stands for world i + 2.
	/// </summary>
	private readonly List<Shop_Unlocks_World> worldInstances = new List<Shop_Unlocks_World>();
	
	private void Start()
	{
		grid = GetComponent<UIGrid>();

		Messenger.AddListener<UIState>("UI Event",OnUIEvent);
	}
	
	private void OnEnable() 
	{
		SetupCategory(false);
	}
	
	private void OnDisable() 
	{
		// Any exception during cleanup is logged so disabling the page still completes.
		try 
		{
			for(int i=0; i<worldInstances.Count; ++i)
			{
				if(worldInstances[i].gameObject)
				{
					Destroy(worldInstances[i].gameObject);
				}
			}
		
			for(int i=0; i<unlockAllIcons.Count; ++i)
			{
				if(unlockAllIcons[i].mainTexture != null)
				{
					Texture2D iconTexture = (Texture2D)unlockAllIcons[i].mainTexture;
					// The label's reference is cleared before the texture is unloaded so nothing
					// still points at it.
					unlockAllIcons[i].mainTexture = null;
					Resources.UnloadAsset(iconTexture);
				}
			}

			if(unlockAllAdIcon.mainTexture != null)
			{
				Texture2D iconTexture = (Texture2D)unlockAllAdIcon.mainTexture;
				unlockAllAdIcon.mainTexture = null;
				// The remove-ads panel shares the same texture, so both references are cleared
				// before the single unload.
				removeAdsIcon.mainTexture = null;
				Resources.UnloadAsset(iconTexture);
			}
			
			worldInstances.Clear();
			Resources.UnloadUnusedAssets();
		} 
		catch (Exception e) 
		{
			Debug.LogException(e);
		}
	}
	
	public void OnClickUnlockAll()
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			TransactionManager.Instance.InitiatePurchase(TransactionManager.Instance.uniqueID + "unlockallworlds");
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}
			
	}
	
	public void OnClickUnlockWorld(GameObject buttonRoot)
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			for(int i=0; i<worldInstances.Count; ++i)
			{
				if(worldInstances[i].gameObject == buttonRoot)
				{
					// Row index maps to world number plus two: row 0 buys "world2", row 1 buys
					// "world3".
					TransactionManager.Instance.InitiatePurchase(TransactionManager.Instance.uniqueID + "world" + (i+2));
				}
			}
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}		
	}

	public void OnClickRemoveAds()
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			TransactionManager.Instance.InitiatePurchase(TransactionManager.Instance.uniqueID + "premium");
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}
	}
	
	private void OnUIEvent(UIState purchaseState)
	{
		if(this == null) return;
		
		if(purchaseState == UIState.BoughtPremium || purchaseState == UIState.ActiveProduct || purchaseState == UIState.UnlockedAllWorlds || purchaseState == UIState.RefreshWorldSelect)
		{
			SetupCategory(true);
		}
	}
	
	/// <summary>
	/// refresh true is the event path: it keeps the unlock-all icons already loaded and leaves the
	/// template and grid layout alone unless the rows are being created now.
	/// </summary>
	private void SetupCategory(bool refresh)
	{
		if(GameManager.Instance && TransactionManager.Instance)
		{
			bool showsAds = !GameManager.Instance.premiumPurchased;
			bool unlockedAll = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");
			
			unlockAll.SetActive(true); // always
			removeAds.SetActive(showsAds);
			// Remove-ads shows only while ads are on; single-world buying shows only after premium
			// is owned.
			unlockWorlds.SetActive(!showsAds);		
						
			if(!refresh)
			{
				for(int i=0; i<unlockAllIcons.Count; ++i)
				{
					// Unlock-all icon i loads the icon of world i + 2, for example index 0 loads
					// World2_Icon.
					unlockAllIcons[i].mainTexture = Resources.Load<Texture2D>("WorldSprites/World" + (i+2) + "_Icon");
				}
			}

			unlockAllAdIcon.enabled = showsAds;
			
			string priceLabel = Unibiller.GetPurchasableItemById(TransactionManager.Instance.uniqueID + "unlockallworlds").localizedPriceString;
			if(!string.IsNullOrEmpty(priceLabel))
			{
				unlockAllPriceLabel.text = priceLabel;
			}

			unlockAllButton.SetActive(!unlockedAll);
			
			if(showsAds)
			{
				Texture iconTexture = Resources.Load<Texture2D>("Textures/icon_removeads");
				unlockAllAdIcon.mainTexture = iconTexture;
				removeAdsIcon.mainTexture = iconTexture;			
				
				unlockAllLabel.text = Language.Get("POPUP_SHOP_UNLOCKS_UNLOCKALLADS");
			}
			else
			{
				unlockAllLabel.text = Language.Get("POPUP_SHOP_UNLOCKS_UNLOCKALL");
			}
			
			if(unlockWorlds.activeSelf)
			{
				List<GameManager.World> worlds = GameManager.Instance.GetWorlds();
				
				// Rows are built only once per enable; refresh is forced false so the template is
				// hidden and the grid laid out after cloning.
				if(worldInstances.Count == 0)
				{
					refresh = false;
					// The template is activated before cloning so the clones start active.
					unlockWorldsTemplate.gameObject.SetActive(true);
					
					// Starts at 1 because the first world is not sold, giving worlds.Count - 1
					// rows.
					for(int i=1; i<worlds.Count; ++i)
					{
						Shop_Unlocks_World tempWorldUnlock = Instantiate(unlockWorldsTemplate);
						tempWorldUnlock.transform.parent = unlockWorldsGrid.transform;
						tempWorldUnlock.transform.localScale = unlockWorldsTemplate.transform.localScale;
						
						worldInstances.Add(tempWorldUnlock);
					}
				}

				for(int i=0; i<worldInstances.Count; ++i)
				{
					string id = TransactionManager.Instance.uniqueID + "world" + (i+2);
					
					// The buy button hides when that world is unlocked or everything was bought;
					// the unlocked label shows exactly when the button is hidden.
					worldInstances[i].purchaseButton.SetActive(!worlds[i+1].unlocked && !unlockedAll);
					worldInstances[i].unlockedLabel.SetActive(!worldInstances[i].purchaseButton.activeSelf);
					worldInstances[i].purchaseId = id;

					worldInstances[i].worldIcon.mainTexture = Resources.Load<Texture2D>("WorldSprites/World" + (i+2) + "_Icon");
					worldInstances[i].worldNameLabel.text = Language.Get(worlds[i+1].worldID.ToUpper());
					
					string label = Unibiller.GetPurchasableItemById(id).localizedPriceString;					
					if (!string.IsNullOrEmpty(label))
					{
						worldInstances[i].costLabel.text = label;
					}
				}			
				
				if(!refresh)
				{
					unlockWorldsTemplate.gameObject.SetActive(false);
					unlockWorldsGrid.Reposition();
				}
			}
			
			// The grid on this object lays out the three panels after their visibility changed.
			if(grid)
			{
				grid.Reposition();
			}
		}
	}
}
