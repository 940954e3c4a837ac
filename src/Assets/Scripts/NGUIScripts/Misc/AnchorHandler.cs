/*
 * Turns an anchor side into local coordinates, taking each edge value from one of four marker
 * transforms. Start destroys the markers' UIAnchor components and the layout camera, so after that
 * the markers are no longer moved by those components. GetAnchorPoint copies the edge x or y into
 * the given position and zeroes the other axis for a single edge. It sets both axes for a corner
 * and zeroes both for Center. The two resolution methods measure the span between opposite
 * markers.
 */
using UnityEngine;

public class AnchorHandler : MonoBehaviour
{
  public Camera anchorCamera;
  public Transform leftPoint;
  public Transform rightPoint;
  public Transform topPoint;
  public Transform bottomPoint;

  private void Start()
  {
    Destroy(leftPoint.GetComponent<UIAnchor>());
    Destroy(rightPoint.GetComponent<UIAnchor>());
    Destroy(topPoint.GetComponent<UIAnchor>());
    Destroy(bottomPoint.GetComponent<UIAnchor>());
    Destroy(anchorCamera.gameObject);
  }

  /// <summary>
  /// None, or any other value, matches no branch, so currentPos comes back unchanged. z is always
  /// kept from currentPos; e.g. Left with leftPoint at x = -480 gives (-480, 0, z).
  /// </summary>
  public Vector3 GetAnchorPoint(Vector3 currentPos, AnchorPoint anchorPoint)
  {
    Vector3 newPos = currentPos;

    if (anchorPoint == AnchorPoint.Bottom)
    {
      newPos.y = bottomPoint.localPosition.y;
      newPos.x = 0;
    }
    else if (anchorPoint == AnchorPoint.Top)
    {
      newPos.y = topPoint.localPosition.y;
      newPos.x = 0;
    }
    else if (anchorPoint == AnchorPoint.Left)
    {
      newPos.x = leftPoint.localPosition.x;
      newPos.y = 0;
    }
    else if (anchorPoint == AnchorPoint.Right)
    {
      newPos.x = rightPoint.localPosition.x;
      newPos.y = 0;
    }
    else if (anchorPoint == AnchorPoint.TopRight)
    {
      newPos.y = topPoint.localPosition.y;
      newPos.x = rightPoint.localPosition.x;
    }
    else if (anchorPoint == AnchorPoint.TopLeft)
    {
      newPos.y = topPoint.localPosition.y;
      newPos.x = leftPoint.localPosition.x;
    }
    else if (anchorPoint == AnchorPoint.BottomRight)
    {
      newPos.y = bottomPoint.localPosition.y;
      newPos.x = rightPoint.localPosition.x;
    }
    else if (anchorPoint == AnchorPoint.BottomLeft)
    {
      newPos.y = bottomPoint.localPosition.y;
      newPos.x = leftPoint.localPosition.x;
    }
    else if (anchorPoint == AnchorPoint.Center)
    {
      newPos.y = 0;
      newPos.x = 0;
    }

    return newPos;
  }

  /// <summary>
  /// Distance between the left and right markers in local units; e.g. markers at -480 and 480 give
  /// 960.
  /// </summary>
  public float GetHorizontalResolution()
  {
    return rightPoint.localPosition.x - leftPoint.localPosition.x;
  }

  public float GetVerticalResolution()
  {
    return topPoint.localPosition.y - bottomPoint.localPosition.y;
  }

  public enum AnchorPoint
  {
    Top = 0,
    Bottom = 1,
    Left = 2,
    Right = 3,
    TopRight = 4,
    TopLeft = 5,
    BottomRight = 6,
    BottomLeft = 7,
    Center = 8,
    None = 9
  }
}
