/*
 * Plays the restart or next-level animation on this object's Animator and remembers which
 * GameplayManager it serves. Event finishes the step for the given type: a restart reports
 * restartComplete to that manager, and a next-level step loads the next level. Event also always
 * hides the zapped fade overlay, which StartZapp and EndZapp switch on and off.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
  public static TransitionManager Instance { get; private set; }
  public GameObject zappedFade;

  private Animator animator;
  private GameplayManager gameplayManager;

  private void Start()
  {
    animator = GetComponent<Animator>();
    Instance = this;
    zappedFade.SetActive(false);
  }

  public void Transition(TransitionType transition, GameplayManager manager)
  {
    if (manager != null)
    {
      gameplayManager = manager;
    }
    else
    {
      // Without an explicit manager, it is looked up by object name; if no object has that name,
      // this line throws.
      gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
    }

    if (transition == TransitionType.restart)
    {
      animator.Play("Restart");
    }
    else if (transition == TransitionType.nextLevel)
    {
      animator.Play("NextLevel");
    }
  }

  public void StartZapp()
  {
    zappedFade.SetActive(true);
  }

  public void EndZapp()
  {
    zappedFade.SetActive(false);
  }

  /// <summary>
  /// A restart only reports completion if a manager was stored by an earlier Transition call.
  /// </summary>
  public void Event(TransitionType type)
  {
    if (type == TransitionType.restart)
    {
      if (gameplayManager != null)
      {
        gameplayManager.SetState(GameplayState.restartComplete);
      }
      else
      {
        Debug.Log("TransitionManager: Event: gameplayManager was null");
      }
    }
    else if (type == TransitionType.nextLevel)
    {
      GameManager.Instance.LoadNextLevel(true);
    }

    zappedFade.SetActive(false);

  }

  public enum TransitionType
  {
    restart = 0,
    nextLevel = 1
  }
}
