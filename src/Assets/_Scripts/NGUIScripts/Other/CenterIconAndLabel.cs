/*
 * Shifts an icon and label pair sideways so they sit centred together. Each call starts again from
 * the positions recorded in Awake, so repeated calls do not add up.
 */
using UnityEngine;

public class CenterIconAndLabel : MonoBehaviour
{
  public UILabel label;
  public UISprite icon;
  Vector3 iconStartPos;
  Vector3 labelStartPos;

  void Awake()
  {
    labelStartPos = label.transform.localPosition;
    iconStartPos = icon.transform.localPosition;
    CenterItems();
  }

  /// <summary>
  /// Each width is padded by half the sum of the two absolute x offsets. Both items then move by
  /// half the width difference, toward negative x when the label is wider. E.g. icon 40 wide at x
  /// -50 and label 100 wide at x 30: padding is 40, widths are 80 and 140, delta is 30, so both
  /// shift 30 left.
  /// </summary>
  public void CenterItems()
  {
    label.transform.localPosition = labelStartPos;
    icon.transform.localPosition = iconStartPos;
    float labelXPos = 0;
    float iconXPos = 0;

    if (label.transform.localPosition.x > 0)
    {
      labelXPos += label.transform.localPosition.x;
    }
    else
    {
      labelXPos += -label.transform.localPosition.x;
    }

    if (icon.transform.localPosition.x > 0)
    {
      iconXPos += icon.transform.localPosition.x;
    }
    else
    {
      iconXPos += -icon.transform.localPosition.x;
    }

    float iconWidth = icon.localSize.x;
    float labelWidth = label.localSize.x;

    iconWidth += (labelXPos + iconXPos) * 0.5f;
    labelWidth += (labelXPos + iconXPos) * 0.5f;

    float delta = 0;
    if (iconWidth > labelWidth)
    {
      delta = (iconWidth - labelWidth) * 0.5f;
    }
    else if (labelWidth > iconWidth)
    {
      delta = (labelWidth - iconWidth) * 0.5f;
    }
    else
    {
      return;
    }

    Vector3 offset = new Vector3(delta, 0.0f, 0.0f);

    if (labelWidth > iconWidth)
    {
      label.transform.localPosition -= offset;
      icon.transform.localPosition -= offset;
    }
    else
    {
      label.transform.localPosition += offset;
      icon.transform.localPosition += offset;
    }
  }
}
