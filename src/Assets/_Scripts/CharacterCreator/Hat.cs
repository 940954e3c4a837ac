/*
 * A hat that plays Scale In and Scale Out on its Animator. Once ScaleIn gives it a joint, it
 * copies that joint's position every frame.
 */
using UnityEngine;

public class Hat : MonoBehaviour
{
  private Animator animator;
  private Transform followJoint;

  private void Awake()
  {
    animator = GetComponent<Animator>();
  }

  private void Update()
  {
    if (followJoint)
    {
      transform.position = followJoint.position;
    }
  }

  /// <summary>
  /// Moves the hat and all its children onto layer and gives each Renderer under it sortOrder, so
  /// the hat draws with the caller's character, then plays Scale In.
  /// </summary>
  public void ScaleIn(Transform joint, int layer, int sortOrder)
  {
    followJoint = joint;
    foreach (Transform t in GetComponentsInChildren<Transform>())
    {
      t.gameObject.layer = layer;
    }
    foreach (Renderer r in GetComponentsInChildren<Renderer>())
    {
      r.sortingOrder = sortOrder;
    }
    ScaleIn();
  }

  public void ScaleIn()
  {
    animator.Play("Scale In");
  }

  public void ScaleOut()
  {
    animator.Play("Scale Out");
  }

  public void DestroyHat()
  {
    Destroy(gameObject);
  }
}
