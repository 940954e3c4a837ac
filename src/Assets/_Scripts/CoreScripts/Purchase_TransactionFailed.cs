/*
 * Shows the failure text for a restore or for a purchase.
 */
using UnityEngine;

public class Purchase_TransactionFailed : MonoBehaviour
{
  public UILabel label;

  public void Initialize(bool restorePurchases)
  {
    label.text = Language.Get(restorePurchases ? "POPUP_RESTORE_FAILED" : "POPUP_PURCHASE_FAILED");
  }
}
