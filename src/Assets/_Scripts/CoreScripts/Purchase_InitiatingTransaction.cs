/*
 * Waiting popup for a purchase or a restore. Initialize shows the matching text and sets a
 * deadline in realtime. If the popup is still enabled when the deadline passes, TransactionManager
 * is told once. Zero means no deadline.
 */
using UnityEngine;

public class Purchase_InitiatingTransaction : MonoBehaviour
{
  public UILabel label;
  public float timeOut = 20f;

  private bool restoring;
  private float timeOutAt;

  public void Initialize(bool restorePurchases)
  {
    restoring = restorePurchases;
    label.text = Language.Get(restorePurchases ? "POPUP_PURCHASE_RESTORING" : "POPUP_PURCHASE_INITIATING");
    timeOutAt = Time.realtimeSinceStartup + timeOut;
  }

  private void Update()
  {
    if (timeOutAt != 0 && Time.realtimeSinceStartup >= timeOutAt)
    {
      timeOutAt = 0;
      TransactionManager.Instance.TimedOut(restoring);
    }
  }

  private void OnDisable()
  {
    timeOutAt = 0;
  }
}
