/*
 * A menu panel plays Push In or Push Out on its Animator, then checks each frame whether that clip
 * has finished and reports to UIManager. After the main menu pushes in, it may also open the rate
 * popup.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
  public string menuID;

  private Animator animator;
  private string playing;

  private void Awake()
  {
    animator = GetComponent<Animator>();
  }

  public void PushIn()
  {
    playing = "Push In";
    animator.Play(playing);

    // The main menu's background moves to the position named like this menu
    if (GameManager.Instance && GameManager.Instance.inMainMenu)
    {
      GameManager.Instance.backgroundManager.MoveToPosition(menuID);
    }
  }

  public void PushOut()
  {
    playing = "Push Out";
    animator.Play(playing);
  }

  private void Update()
  {
    // normalizedTime reaches 1 at the end of one play of the clip. Clearing playing makes each
    // push report only once.
    if (playing != null && animator.GetCurrentAnimatorStateInfo(0).IsName(playing) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
    {
      bool pushedIn = playing == "Push In";
      playing = null;
      if (pushedIn)
      {
        UIManager.Instance.MenuHasMovedIn(this);
        if (menuID == "MainMenu" && GameManager.Instance && GameManager.Instance.ShouldShowRateInMainMenu())
        {
          UIManager.Instance.PopIn("RateMyGame", true);
        }
      }
      else
      {
        UIManager.Instance.MenuHasMovedOut(this);
      }
    }
  }
}
