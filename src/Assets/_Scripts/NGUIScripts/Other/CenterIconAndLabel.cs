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

    float width1 = icon.localSize.x;
    float width2 = label.localSize.x;

    width1 += (labelXPos + iconXPos) * 0.5f;
    width2 += (labelXPos + iconXPos) * 0.5f;

    float delta = 0;
    if (width1 > width2)
    {
      delta = (width1 - width2) * 0.5f;
    }
    else if (width2 > width1)
    {
      delta = (width2 - width1) * 0.5f;
    }
    else
    {
      return;
    }

    Vector3 pos = new Vector3(delta, 0.0f, 0.0f);
    Vector3 pos2 = new Vector3(delta, 0.0f, 0.0f);

    if (width2 > width1)
    {
      label.transform.localPosition -= pos2;
      icon.transform.localPosition -= pos;
    }
    else
    {
      label.transform.localPosition += pos2;
      icon.transform.localPosition += pos;
    }
  }
}
