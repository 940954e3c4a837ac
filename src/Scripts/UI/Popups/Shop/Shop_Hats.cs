/*
 * Runs the hat page of the shop: it fills a grid with hat icons, tracks which hat is selected and
 * which is equipped, and shows a preview hat on the character. OnEnable builds the icon list,
 * reads each hat's lock and equip state with SetupHats, then picks a starting selection; every
 * selection change goes through OnClickSelectHat, which refreshes the buttons and text through
 * SetupHatInfo. The preview hat is placed either at once on selection or later by Update, once
 * both the category and popup animations are nearly finished. OnDisable destroys the icons and
 * preview so the next enable starts from an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop_Hats : MonoBehaviour 
{
	public GameObject buyButton;	
	public GameObject equipButton;	
	public GameObject unequipButton;
	
	public UILabel hatPriceLabel;	
	public UILabel infoText;	
	public UIGrid hatGrid;
	public Transform hatFollowJoint;
	public Transform characterRoot;

	public int hatSortOrder;
	public Animator popupAnimator;

	/// <summary>
	/// Filled only in OnEnable and emptied in OnDisable; every lookup by icon or hat goes through
	/// this list.
	/// </summary>
	private List<Shop_Hat> hats = new List<Shop_Hat>();
	private Animator categoryAnimator;
	private Shop_Hat selectedHat;
	private Shop_Hat equippedHat;
	/// <summary>
	/// The preview instance on the character; at most one is tracked, and a new selection destroys
	/// the old one first.
	/// </summary>
	private Hat placedHat;
	private bool categoryIsActive;
	
	private void Start()
	{
		Messenger.AddListener<UIState>("UI Event",OnUIEvent);
		
		categoryAnimator = GetComponent<Animator>();
	}
	
	private void OnEnable()
	{
		// Skipped when the customization singleton is not up yet, leaving the grid empty.
		if(CustomizationManager.Instance)
		{
			UIScrollView scrollView = hatGrid.GetComponent<UIScrollView>();
			List<GameObject> prefabs = CustomizationManager.Instance.GetAllShopIcons(CustomizationManager.CustomizationType.hat);
			for(int i=0; i<prefabs.Count; ++i)
			{
				prefabs[i].transform.parent = hatGrid.transform;
				prefabs[i].transform.localScale = Vector3.one;

				Shop_Hat hat = prefabs[i].GetComponent<Shop_Hat>();
				if(hat)
				{
					hat.transform.localPosition = Vector3.zero;
					// Lets dragging on an icon scroll the shared grid instead of being swallowed
					// by the icon.
					hat.uiDragScrollView.scrollView = scrollView;

					// The delegate calls OnClickSelectHat by name with the icon's GameObject as
					// its single parameter, so the handler can find which hat was tapped.
					EventDelegate onClickDelegate = new EventDelegate(this, "OnClickSelectHat");
					onClickDelegate.parameters[0].value = hat.gameObject;
					EventDelegate.Set(hat.button.onClick, onClickDelegate);
					
					hats.Add(hat);
				}
			}
			// Run once after all icons are parented so the grid lays them out in one pass.
			hatGrid.Reposition();

			// SetupHats must run first, because SelectNextHatToBuy reads the hatState it writes.
			SetupHats();
			SelectNextHatToBuy();			
		}		
	}
	
	private void Update()
	{
		// normalizedTime above 0.8 means the current state is more than 80% played; both
		// animations must be that far before the preview hat appears.
		bool isCategoryAnimated = categoryAnimator.GetCurrentAnimatorStateInfo(0).IsName("Activated") && categoryAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f;
		bool isPopupAnimated = popupAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pop In") && popupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f;
		if(isCategoryAnimated && isPopupAnimated)
		{
			// Places the preview only once: after PlaceHat sets placedHat, later frames skip this.
			if(selectedHat && !placedHat)
			{
				PlaceHat();
			}
		}
	}
	
	private void OnDisable()
	{
		for(int i=0; i<hats.Count; ++i)
		{
			Destroy(hats[i].gameObject);
		}
		
		if(placedHat)
		{
			Destroy(placedHat.gameObject);
		}
		
		categoryIsActive = false;
		placedHat = null;
		selectedHat = null;
		hats.Clear();
		// Releases textures and meshes the destroyed icons and preview no longer reference.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Selects the first locked hat in grid order so the shop opens on something to buy; if none is
	/// locked it falls back to the equipped hat, else to the first hat. Example: states unlocked,
	/// equipped, locked select the third hat.
	/// </summary>
	private void SelectNextHatToBuy()
	{
		for(int i=0; i<hats.Count; ++i)
		{
			if(hats[i].hatState == Shop_Hat.HatState.locked)
			{
				OnClickSelectHat(hats[i].button.gameObject);
				return;
			}
			else if(hats[i].hatState == Shop_Hat.HatState.equipped)
			{
				equippedHat = hats[i];
			}
		}
		
		if(equippedHat)
		{
			OnClickSelectHat(equippedHat.button.gameObject);
		}
		else
		{
			OnClickSelectHat(hats[0].button.gameObject);
		}
	}
	
	public void OnClickBuyHat()
	{
		// The store product id is the transaction prefix followed by the hat id.
		TransactionManager.Instance.InitiatePurchase(TransactionManager.Instance.uniqueID + selectedHat.hatId);
	}

	public void OnClickEquipHat()
	{
		// Clears the equipped look on the previous icon so only one icon shows as equipped.
		if(equippedHat)
		{
			equippedHat.UnEquipHat();
		}
		
		CustomizationManager.Instance.EquipItem(selectedHat.hatId, CustomizationManager.CustomizationType.hat, true);
		
		selectedHat.EquipHat();
		equippedHat = selectedHat;
		SetupHatInfo();
	}
	
	public void OnClickUnequipHat()
	{
		CustomizationManager.Instance.UnEquipItem(CustomizationManager.CustomizationType.hat);
		
		selectedHat.UnEquipHat();
		equippedHat = null;
		SetupHatInfo();
	}
	
	public void OnClickSelectHat(GameObject hatButton)
	{
		if(selectedHat)
		{
			// Tapping the already selected icon does nothing, so the preview is not rebuilt.
			if(hatButton == selectedHat.gameObject)
			{
				return;				
			}
		
			selectedHat.DeselectHat();
		}
		
		if(placedHat)
		{
			placedHat.DestroyHat();			
		}
		
		// No break, so with duplicate entries the last match wins.
		for(int i=0; i<hats.Count; ++i)
		{
			if(hats[i].gameObject == hatButton)
			{
				selectedHat = hats[i];					
			}
		}
		
		if(categoryIsActive)
		{
			PlaceHat();
		}
		
		selectedHat.SelectHat();
		SetupHatInfo();
	}

	private void PlaceHat()
	{
		GameObject hatPrefab = CustomizationManager.Instance.GetItemInstance(selectedHat.hatId, CustomizationManager.CustomizationType.hat);
		if(hatPrefab)
		{
			placedHat = hatPrefab.GetComponent<Hat>();
			placedHat.transform.parent = characterRoot;
			placedHat.transform.localScale = Vector3.one;
			placedHat.ScaleIn(hatFollowJoint, characterRoot.gameObject.layer, hatSortOrder);
		}
	}
	
	private void OnUIEvent(UIState purchaseState)
	{
		if(this == null) return;
		
		if(purchaseState == UIState.BoughtCustomizationItem)
		{
			SetupHats();
			SetupHatInfo();
		}
	}
	
	/// <summary>
	/// Sets the info text, shows exactly one of buy, equip or unequip according to hatState, and
	/// fills the price for locked hats.
	/// </summary>
	private void SetupHatInfo()
	{
		string info = string.Empty;
		if(selectedHat.hatState == Shop_Hat.HatState.locked)
		{
			CustomizationManager.CustomizationItem item = CustomizationManager.Instance.GetItem(selectedHat.hatId, CustomizationManager.CustomizationType.hat);
			// Season hats name the season that unlocks them; other locked hats name a world, using
			// its id upper-cased as the language key.
			if(item.seasonItem)
			{
				info = Language.Get("POPUP_SHOP_HAT_SEASONTOUNLOCK").Replace("<SEASON>", SeasonManager.Instance.GetLocalizedSeasonName(item.unlockId));
			}
			else
			{
				string worldName = Language.Get(GameManager.Instance.GetWorld(item.unlockId).worldID.ToUpper());
				info = Language.Get("POPUP_SHOP_HAT_DOTOUNLOCK").Replace("<WORLD>", worldName);			
			}
		}
		else
		{
			info = Language.Get("POPUP_SHOP_HAT_UNLOCKED");
		}
		
		infoText.text = info;
		
		buyButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.locked);
		equipButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.unlocked);
		unequipButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.equipped);
		
		if(selectedHat.hatState == Shop_Hat.HatState.locked)
		{
			string label = Unibiller.GetPurchasableItemById(TransactionManager.Instance.uniqueID + selectedHat.hatId).localizedPriceString;
			// An empty localized price keeps the label's previous text instead of blanking it.
			if (!string.IsNullOrEmpty(label))
			{
				hatPriceLabel.text = label;
			}
		}
	}
	
	/// <summary>
	/// Equipped outranks unlocked: an equipped hat gets EquipHat and becomes equippedHat even
	/// though it is also unlocked.
	/// </summary>
	private void SetupHats()
	{
		for(int i=0; i<hats.Count; ++i)
		{
			bool unlocked = CustomizationManager.Instance.IsItemUnlocked(hats[i].hatId, CustomizationManager.CustomizationType.hat);
			bool equipped = CustomizationManager.Instance.IsItemEquipped(hats[i].hatId, CustomizationManager.CustomizationType.hat);
						
			if(equipped)
			{
				hats[i].EquipHat();
				equippedHat = hats[i];
			}
			else if(unlocked)
			{
				hats[i].UnlockHat();			
			}
			else
			{
				hats[i].LockHat();			
			}
		}
	}
	
}
