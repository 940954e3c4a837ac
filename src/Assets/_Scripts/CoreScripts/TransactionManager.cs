/*
 * Runs in-app purchases through Unibiller and shows one of three popup kinds while they happen:
 * initiating, successful or failed. Start registers the singleton, hides all popups and, if the
 * inventory resource exists, subscribes to the biller events before calling Initialise. Purchase
 * and restore requests open the initiating popup, and the biller callbacks swap in the success or
 * failure popup and grant content by full store id. Only one popup is visible at a time:
 * ActivatePopup animates the current one out and parks the new one in nextPopup. Update then calls
 * DeactivatePopup after the close animation's length to hide the old popup and reveal the queued
 * one.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class TransactionManager : MonoBehaviour
{
  /// <summary>
  /// Assigned in Start, not Awake, so it stays null until this object has started.
  /// </summary>
  public static TransactionManager Instance { get; private set; }

  public UIState purchaseState;
  public List<PurchasePopup> purchasePopups;
  public Animator fade;

  private bool m_popupActive;
  private PurchasePopup activePopup;
  private PurchasePopup nextPopup;

  /// <summary>
  /// Real-time deadline for DeactivatePopup, with 0 meaning none is pending. Using
  /// realtimeSinceStartup keeps it firing while Time.timeScale is 0.
  /// </summary>
  private float deactivatePopupIn;

  /// <summary>
  /// Recomputed from activePopup on every read, so a value written through the setter lasts only
  /// until the next get.
  /// </summary>
  public bool popupActive
  {
    get
    {
      if (activePopup != null)
      {
        m_popupActive = true;
      }
      else
      {
        m_popupActive = false;
      }

      return m_popupActive;
    }
    set { m_popupActive = value; }
  }

  /// <summary>
  /// Prefix joined to short item names to form full store ids, e.g. prefix + "premium" or prefix +
  /// "world3".
  /// </summary>
  public string uniqueID = "com.zalmevel.pullmytongue.";

  void Start()
  {
    Instance = this;
    Messenger.MarkAsPermanent("UI Event");

    for (int p = 0; p < purchasePopups.Count; p++)
    {
      purchasePopups[p].root.SetActive(false);
    }

    // Without the inventory resource the whole object is disabled before any biller events are
    // subscribed.
    if (Resources.Load("unibillInventory.json") == null)
    {
      Debug.LogError("You must define your purchasable inventory within the inventory editor!");
      this.gameObject.SetActive(false);
      return;
    }

    // The handlers are attached before Initialise so that events raised during initialisation
    // reach them.
    Unibiller.onBillerReady += onBillerReady;
    Unibiller.onTransactionsRestored += onTransactionsRestored;
    Unibiller.onPurchaseFailed += onFailed;
    Unibiller.onPurchaseCompleteEvent += onPurchased;
    Unibiller.onPurchaseDeferred += onDeferred;
    Unibiller.Initialise();
  }

  void Update()
  {
    // Fires once per close, because the deadline is reset to 0 after the popup is hidden.
    if (deactivatePopupIn != 0 && Time.realtimeSinceStartup >= deactivatePopupIn)
    {
      DeactivatePopup();
      deactivatePopupIn = 0;
    }

    // The back key closes any popup except the initiating one, which only leaves through a biller
    // callback or TimedOut.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (activePopup != null)
      {
        if (activePopup.type != PopupType.Initiating)
        {
          CloseActivePopup();
        }
      }
    }
  }

  public void InitiatePurchase(string itemID)
  {
    ActivatePopup(PopupType.Initiating);
    // false tells the initiating popup this is a purchase rather than a restore.
    SetupInitializePopup(false);
    // Purchase the item. We're done when we get the onPurchaseCompleteEvent or onPurchaseFailedEvent event.
    Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(itemID), "");
  }

  public void RestorePurchases()
  {
    ActivatePopup(PopupType.Initiating);
    SetupInitializePopup(true);
    Unibiller.restoreTransactions();
  }

  /// <summary>
  /// Starts the close animation and schedules DeactivatePopup after the length of the animator
  /// state current at this moment. For example, a 0.5 s state at time 10 s sets the deadline to
  /// 10.5 s. activePopup must be set, and UI input is unblocked right away rather than after the
  /// animation.
  /// </summary>
  public void CloseActivePopup()
  {
    deactivatePopupIn = activePopup.animator.GetCurrentAnimatorStateInfo(0).length + Time.realtimeSinceStartup;
    activePopup.animator.SetBool("active", false);
    UIManager.Instance.UnblockAll();
  }

  public UIState GetState()
  {
    return purchaseState;
  }

  /// <summary>
  /// Replaces whatever popup is showing with the failure popup; the flag selects restore or
  /// purchase context.
  /// </summary>
  public void TimedOut(bool restorePurchases)
  {
    ActivatePopup(PopupType.Failed);
    SetupFailedPopup(restorePurchases);
  }

  /// <summary>
  /// The biller is queried by full id, so callers pass the short name, e.g. "premium".
  /// </summary>
  public bool HasPurchasedItem(string itemId)
  {
    return Unibiller.GetPurchaseCount(uniqueID + itemId) >= 1;
  }

  void onBillerReady(UnibillState state)
  {
  }

  void onTransactionsRestored(bool success)
  {
    if (success)
    {
      ActivatePopup(PopupType.Successful);
      SetupSuccessPopup(true, "");
      RestoreItems();
    }
    else
    {
      ActivatePopup(PopupType.Failed);
      SetupFailedPopup(true);
    }
  }

  /// <summary>
  /// Rebuilds unlocked content from the biller's purchase counts after a successful restore. Worlds
  /// already unlocked are skipped and do not set worldDidUnlock.
  /// </summary>
  void RestoreItems()
  {
    int count = GameManager.Instance.worlds.Count;
    bool worldDidUnlock = false;
    bool allWorldsDidUnlock = false;

    // Store world ids are numbered from 2, so index 1 maps to "world2" and index 2 to "world3".
    // Index 0 has no product of its own.
    for (int i = 1; i < count; i++)
    {
      string itemname = uniqueID + "world" + (i + 1);

      if (Unibiller.GetPurchaseCount(itemname) >= 1)
      {
        if (GameManager.Instance.worlds[i].unlocked == false)
        {
          GameManager.Instance.UnlockWorld(i, false);
          worldDidUnlock = true;
        }
      }
    }

    // The all-worlds product unlocks every index, including 0, and also calls UnlockAllWorlds.
    if (Unibiller.GetPurchaseCount(uniqueID + "unlockallworlds") == 1)
    {
      for (int i = 0; i < GameManager.Instance.worlds.Count; i++)
      {
        GameManager.Instance.UnlockWorld(i, false);
      }
      GameManager.Instance.allWorldUnlockPurchased = true;
      GameManager.Instance.UnlockAllWorlds();
      allWorldsDidUnlock = true;
    }

    CustomizationManager customizationManager = CustomizationManager.Instance;
    List<CustomizationManager.CustomizationCategory> customizationItems = customizationManager.GetAllCustomizationItems();

    // Each customization item with a purchase under its full id is unlocked, whatever its
    // category.
    for (int i = 0; i < customizationItems.Count; i++)
    {
      for (int j = 0; j < customizationItems[i].items.Count; j++)
      {
        if (Unibiller.GetPurchaseCount(uniqueID + customizationItems[i].items[j].itemId) >= 1)
        {
          customizationManager.UnlockItem(customizationItems[i].items[j].itemId, customizationItems[i].type, false);
        }
      }
    }

    if (Unibiller.GetPurchaseCount(uniqueID + "premium") >= 1)
    {
      GameManager.Instance.premiumPurchased = true;
    }

    // An all-worlds unlock is broadcast in place of the plain world-select refresh, never
    // alongside it.
    if (allWorldsDidUnlock)
    {
      Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);
    }
    else if (worldDidUnlock)
    {
      Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);
    }

    // premiumPurchased is read as it stands, so a value set before this restore also marks the
    // user as paying.
    if (worldDidUnlock || allWorldsDidUnlock || GameManager.Instance.premiumPurchased)
    {
      GameManager.Instance.payingUser = true;
    }
  }

  /// <summary>
  /// Grants one purchased item and marks the user as paying, even for an id no branch matches. The
  /// substring tests for "solution" and "hat" run first, so any id containing either takes those
  /// branches before the exact comparisons below.
  /// </summary>
  void DeliverItem(string itemID)
  {
    GameManager.Instance.payingUser = true;
    int worldCount = GameManager.Instance.worlds.Count;

    if (itemID.Contains("solution"))
    {
      Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
      GameManager.Instance.shopState = Popup_Shop.ShopState.lightbulbs;
      UIManager.Instance.PopIn("Shop", false);
      // The currency's mapping gives how many solutions this product grants; that amount is sent
      // to analytics as an int.
      VirtualCurrency solutions = Unibiller.biller.InventoryDatabase.getCurrency("solutions");
      decimal amount = solutions.mappings[itemID];
      UnityEngine.Analytics.Analytics.CustomEvent("boughtSolutions", new Dictionary<string, object> {
        { "levelIndex", GameManager.Instance.GetCurrentLevelIndex()},
        { "worldIndex", GameManager.Instance.GetCurrentWorldIndex()},
        { "amount", (int) amount}
      });
    }
    else if (itemID.Contains("hat"))
    {
      CustomizationManager.Instance.ItemPurchased(itemID);
      Messenger.Broadcast<UIState>("UI Event", UIState.BoughtCustomizationItem);
    }
    else if (itemID == uniqueID + "premium")
    {
      GameManager.Instance.premiumPurchased = true;
      Messenger.Broadcast<UIState>("UI Event", UIState.BoughtPremium);
      UnityEngine.Analytics.Analytics.CustomEvent("boughtPremium", new Dictionary<string, object>{
        { "levelIndex", GameManager.Instance.GetCurrentLevelIndex()},
        { "worldIndex", GameManager.Instance.GetCurrentWorldIndex()},
      });
    }
    else if (itemID == uniqueID + "unlockallworlds")
    {
      for (int w = 0; w < GameManager.Instance.worlds.Count; w++)
      {
        GameManager.Instance.UnlockWorld(w, false);
      }
      // Buying all worlds also sets premiumPurchased.
      GameManager.Instance.premiumPurchased = true;
      Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);
    }
    else
    {
      // Uses the same index-to-id mapping as RestoreItems (index i is "world" + (i + 1)) and stops
      // at the first match.
      for (int i = 1; i < worldCount; i++)
      {
        string worldId = uniqueID + "world" + (i + 1);
        if (worldId == itemID)
        {
          GameManager.Instance.UnlockWorld(i, false);
          Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);
          return;
        }
      }
    }
  }

  /// <summary>
  /// The success popup is set up before delivery, so it is showing or queued when the UI broadcasts
  /// from DeliverItem arrive.
  /// </summary>
  void onPurchased(Unibill.PurchaseEvent e)
  {
    Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
    Debug.Log("Receipt: " + e.Receipt);

    Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));

    ActivatePopup(PopupType.Successful);
    MasterAudio.PlaySound("sfx_buy");
    SetupSuccessPopup(false, e.PurchasedItem.Id);
    DeliverItem(e.PurchasedItem.Id);
  }

  void onCancelled(PurchasableItem item)
  {

  }

  /// <summary>
  /// A deferred purchase only closes the current popup, which is expected to be the initiating one.
  /// </summary>
  void onDeferred(PurchasableItem item)
  {
    CloseActivePopup();
  }

  /// <summary>
  /// When the store reports that a non-consumable is already owned, the item is treated as a
  /// successful purchase and delivered again.
  /// </summary>
  void onFailed(Unibill.PurchaseFailedEvent e)
  {
    if (e.Reason.ToString() == "CANNOT_REPURCHASE_NON_CONSUMABLE")
    {
      ActivatePopup(PopupType.Successful);
      SetupSuccessPopup(false, e.PurchasedItem.Id);
      DeliverItem(e.PurchasedItem.Id);
    }
    else
    {
      ActivatePopup(PopupType.Failed);
      SetupFailedPopup(false);
    }
  }

  /// <summary>
  /// Initialises every entry of the matching type, since the list may hold more than one.
  /// </summary>
  void SetupInitializePopup(bool restorePurchases)
  {
    for (int p = 0; p < purchasePopups.Count; p++)
    {
      if (purchasePopups[p].type == PopupType.Initiating)
      {
        purchasePopups[p].initiateTransaction.Initialize(restorePurchases);
      }
    }
  }

  void SetupFailedPopup(bool restorePurchases)
  {
    for (int p = 0; p < purchasePopups.Count; p++)
    {
      if (purchasePopups[p].type == PopupType.Failed)
      {
        purchasePopups[p].transactionFailed.Initialize(restorePurchases);
      }
    }
  }

  void SetupSuccessPopup(bool restorePurchases, string itemID)
  {
    for (int p = 0; p < purchasePopups.Count; p++)
    {
      if (purchasePopups[p].type == PopupType.Successful)
      {
        purchasePopups[p].transactionSuccessful.Initialize(restorePurchases, itemID);
      }
    }
  }

  /// <summary>
  /// Turning the fade off is skipped while a popup is queued, so the backdrop stays up between two
  /// popups; turning it on always applies.
  /// </summary>
  void SetFade(bool active)
  {
    if (nextPopup == null && !active)
    {
      fade.SetBool("active", active);
    }
    else if (active)
    {
      fade.SetBool("active", active);
    }
  }

  /// <summary>
  /// SetFade(false) runs before nextPopup is cleared, so the fade stays on while the queued popup
  /// is promoted and animated open.
  /// </summary>
  void DeactivatePopup()
  {
    if (activePopup != null)
    {
      activePopup.root.SetActive(false);
      activePopup = null;
      SetFade(false);

      if (nextPopup != null)
      {
        activePopup = nextPopup;
        activePopup.root.SetActive(true);
        activePopup.animator.SetBool("active", true);
        nextPopup = null;
      }
    }
    else
    {
      Debug.Log("Couldn't close Transaction Popup");
    }
  }

  /// <summary>
  /// If a popup is showing, it starts closing it and stores the match in nextPopup; otherwise the
  /// match becomes activePopup and animates open at once. When several entries share the type, the
  /// last one in the list wins. A type with no entry shows nothing.
  /// </summary>
  void ActivatePopup(PopupType type)
  {
    bool activated = false;

    if (activePopup != null)
    {
      activated = true;
      CloseActivePopup();
    }

    for (int p = 0; p < purchasePopups.Count; p++)
    {
      if (purchasePopups[p].type == type)
      {
        if (activated)
        {
          nextPopup = purchasePopups[p];
        }
        else
        {
          activePopup = purchasePopups[p];
        }
      }
    }

    if (activated)
    {
      if (nextPopup != null)
      {
        SetFade(true);
        nextPopup.root.SetActive(true);
        // Zero scale keeps the queued popup invisible while its root is active; its animator is
        // only started in DeactivatePopup.
        nextPopup.root.transform.localScale = Vector3.zero;
      }
    }
    else
    {
      if (activePopup != null)
      {
        SetFade(true);
        activePopup.root.SetActive(true);
        activePopup.root.transform.localScale = Vector3.zero;
        activePopup.animator.SetBool("active", true);
      }
    }
  }

  public enum PopupType
  {
    Initiating = 0,
    Successful = 1,
    Failed = 2
  }

  /// <summary>
  /// One inspector entry per popup; the Setup methods use only the component field that matches its
  /// type.
  /// </summary>
  [System.Serializable]
  public class PurchasePopup
  {
    public PopupType type;
    public GameObject root;
    public Animator animator;
    public Purchase_InitiatingTransaction initiateTransaction;
    public Purchase_TransactionSuccessful transactionSuccessful;
    public Purchase_TransactionFailed transactionFailed;
  }
}
