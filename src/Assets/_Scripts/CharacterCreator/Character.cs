using UnityEngine;
using DarkTonic.MasterAudio;

public class Character : MonoBehaviour
{
  // Animation events name the sound to play
  public void AnimationEvent(string eventID)
  {
    MasterAudio.PlaySound(eventID);
  }
}
