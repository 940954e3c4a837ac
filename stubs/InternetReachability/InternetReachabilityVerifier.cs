// InternetReachabilityVerifier stand-in (a network check; there is no network here): its status is the field
// that the scene sets.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
  public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }

  public Status status;
}
