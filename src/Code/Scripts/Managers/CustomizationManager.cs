/*
 * Keeps the customization catalog and saves, through ES2, which items are unlocked and which index
 * of each category is equipped. The keys are customization?tag= followed by the item id, or by
 * equipped_ and the type. An item unlocks when bought, when its season is on, or when every level
 * of its world has stars. Equipping broadcasts Customization Changed with the item's resource
 * path. Prefabs and shop icons are instantiated from Resources using the paths stored on each
 * item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomizationManager : MonoBehaviour
{
	public static CustomizationManager Instance { get; private set; }
	
	public enum CustomizationType { hat }
	
	[Serializable]
	public class CustomizationItem
	{
		public string itemId;
		//Resource paths of the item's prefab and of its shop icon prefab
		public string resourceId;
		public string shopIconId;
		//Unlocked by its season being on, else by completing the world unlockId
		public bool seasonItem;
		public string unlockId;
	}
	
	[Serializable]
	public class CustomizationCategory
	{
		public CustomizationType type;
		public List<CustomizationItem> items;
	}
	
	public class ItemAndType
	{
		public CustomizationType itemType;
		public string itemResourceId;
	}
	
	public List<CustomizationCategory> categories = new List<CustomizationCategory>();
	
	void Awake()
	{
		Instance = this;
	}
	
	public List<CustomizationCategory> GetAllCustomizationItems()
	{
		return categories;
	}
	
	public CustomizationItem GetItem(string itemId, CustomizationType type)
	{
		// The category for type must exist. Find returns null when no item has this id.
		return GetCategory(type).items.Find(item => item.itemId == itemId);
	}
	
	public bool IsItemUnlocked(string itemId, CustomizationType type)
	{
		// A missing key counts as locked. Only a saved true unlocks the item.
		return ES2.Exists("customization?tag=" + itemId) && ES2.Load<bool>("customization?tag=" + itemId);
	}
	
	public bool IsItemEquipped(string itemId, CustomizationType type)
	{
		int index = GetEquippedIndex(type);
		// The saved value is a position in the category's items, so reordering that list changes
		// which item counts as equipped.
		return index >= 0 && GetCategory(type).items[index].itemId == itemId;
	}
	
	public void UnlockItem(string itemId, CustomizationType type, bool notify)
	{
		ES2.Save(true, "customization?tag=" + itemId);
		
		if(notify)
		{
			UIManager.Instance.PopIn("ItemUnlocked", true);
		}
	}
	
	//Unlocks the item named by a store item id
	public void ItemPurchased(string storeItemId)
	{
		foreach(CustomizationCategory category in categories)
		{
			foreach(CustomizationItem item in category.items)
			{
				// Store ids are TransactionManager's uniqueID followed by the item id. Each match
				// is unlocked without the ItemUnlocked popup.
				if(TransactionManager.Instance.uniqueID + item.itemId == storeItemId)
				{
					UnlockItem(item.itemId, category.type, false);
				}
			}
		}
	}
	
	public void EquipItem(string itemId, CustomizationType type, bool broadcast)
	{
		CustomizationItem item = GetItem(itemId, type);
		// Saves the item's position in its category, which GetEquippedIndex reads back.
		ES2.Save(GetCategory(type).items.IndexOf(item), "customization?tag=equipped_" + type);
		
		if(broadcast)
		{
			Messenger.Broadcast<CustomizationType, string>("Customization Changed", type, item.resourceId);
		}
	}
	
	public void UnEquipItem(CustomizationType type)
	{
		ES2.Save(-1, "customization?tag=equipped_" + type);
		// -1 means nothing is equipped. Listeners get the word none instead of a resource path.
		Messenger.Broadcast<CustomizationType, string>("Customization Changed", type, "none");
	}
	
	/// <summary>
	/// One entry per category that has a saved index of 0 or more.
	/// </summary>
	public List<ItemAndType> GetEquippedItems()
	{
		List<ItemAndType> equipped = new List<ItemAndType>();
		foreach(CustomizationCategory category in categories)
		{
			int index = GetEquippedIndex(category.type);
			if(index >= 0)
			{
				ItemAndType itemAndType = new ItemAndType();
				itemAndType.itemType = category.type;
				itemAndType.itemResourceId = category.items[index].resourceId;
				equipped.Add(itemAndType);
			}
		}
		return equipped;
	}
	
	public GameObject GetItemInstance(string itemId, CustomizationType type)
	{
		return InstantiateResource(GetItem(itemId, type).resourceId);
	}
	
	public List<GameObject> GetAllShopIcons(CustomizationType type)
	{
		List<GameObject> icons = new List<GameObject>();
		foreach(CustomizationItem item in GetCategory(type).items)
		{
			GameObject icon = InstantiateResource(item.shopIconId);
			// Paths with no resource are skipped, so the list can be shorter than the items. Each
			// icon prefab must carry Shop_Hat.
			if(icon)
			{
				icon.GetComponent<Shop_Hat>().hatId = item.itemId;
				icons.Add(icon);
			}
		}
		return icons;
	}
	
	//Unlocks the world items whose world is completed and the season items whose season is on
	public void CheckNewUnlocks()
	{
		foreach(CustomizationCategory category in categories)
		{
			foreach(CustomizationItem item in category.items)
			{
				if(IsItemUnlocked(item.itemId, category.type))
				{
					continue;
				}
				
				// For a season item, unlockId is a season id. Otherwise it is passed to
				// GameManager.GetWorld as a world id. For example, hat_santa waits for christmas.
				bool unlock = item.seasonItem ? SeasonManager.Instance.IsSeasonActive(item.unlockId) : IsWorldCompleted(GameManager.Instance.GetWorld(item.unlockId));
				if(unlock)
				{
					UnlockItem(item.itemId, category.type, true);
				}
			}
		}
	}
	
	private bool IsWorldCompleted(GameManager.World world)
	{
		// Every level, bonus levels included, needs at least one star. TrueForAll is true for an
		// empty list.
		return world.levels.TrueForAll(level => level.collectedStars > 0);
	}
	
	private CustomizationCategory GetCategory(CustomizationType type)
	{
		return categories.Find(category => category.type == type);
	}
	
	private int GetEquippedIndex(CustomizationType type)
	{
		// -1 when no equipped index has been saved for the type.
		return ES2.Exists("customization?tag=equipped_" + type) ? ES2.Load<int>("customization?tag=equipped_" + type) : -1;
	}
	
	private GameObject InstantiateResource(string resourceId)
	{
		UnityEngine.Object prefab = Resources.Load(resourceId, typeof(GameObject));
		// Null when Resources has nothing at the path.
		return prefab ? Instantiate(prefab) as GameObject : null;
	}
}
