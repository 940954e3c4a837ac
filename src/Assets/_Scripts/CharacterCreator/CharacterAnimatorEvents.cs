/*
 * Passes animation event ids from this child object to the Character component on its parent.
 */
using UnityEngine;

public class CharacterAnimatorEvents : MonoBehaviour
{
  private Character character;

  private void Start()
  {
    character = transform.parent.GetComponent<Character>();
  }

  public void SendEvent(string eventID)
  {
    character.AnimationEvent(eventID);
  }
}
