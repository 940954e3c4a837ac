/*
 * Base for popups: PopIn and PopOut play a clip, and Update tells UIManager once the clip has
 * played to its end. It clears playing so the report happens only once.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
  public string popupID;

  private Animator animator;
  private string playing;

  private void Awake()
  {
    animator = GetComponent<Animator>();
  }

  public void PopIn()
  {
    playing = "Pop In";
    animator.Play(playing);
  }

  public void PopOut()
  {
    playing = "Pop Out";
    animator.Play(playing);
  }

  private void Update()
  {
    if (playing != null && animator.GetCurrentAnimatorStateInfo(0).IsName(playing) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
    {
      bool poppedIn = playing == "Pop In";
      playing = null;
      if (poppedIn)
      {
        UIManager.Instance.PopupHasPopedIn(this);
      }
      else
      {
        UIManager.Instance.PopupHasPopedOut(this);
      }
    }
  }
}
