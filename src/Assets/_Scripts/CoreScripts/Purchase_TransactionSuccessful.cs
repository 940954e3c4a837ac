/*
 * Shows the success text. For a purchase, the store item's name replaces the <ITEM> marker in it.
 */
using UnityEngine;

public class Purchase_TransactionSuccessful : MonoBehaviour
{
  public UILabel label;

  public void Initialize(bool restorePurchases, string itemID)
  {
    if (restorePurchases)
    {
      label.text = Language.Get("POPUP_PURCHASE_RESTORED");
    }
    else
    {
      label.text = Language.Get("POPUP_PURCHASE_SUCCESSFUL").Replace("<ITEM>", Unibiller.GetPurchasableItemById(itemID).name);
    }
  }
}
