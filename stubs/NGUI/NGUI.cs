// NGUI replacement, not the NGUI package: the widgets, grid, scroll view, camera, button and event delegates
// that the game's scripts use, keeping their state readable. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
  public Color color = Color.white;
  public int width = 100;
  public int height = 100;

  public Vector2 localSize { get { return new Vector2(width, height); } }

  public void SetDimensions(int w, int h)
  {
    width = w;
    height = h;
  }
}

public class UILabel : UIWidget
{
  public string text = "";
}

public class UISprite : UIWidget
{
  public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
  public Texture mainTexture;
}

public class UIGrid : MonoBehaviour
{
  public float cellWidth = 200f;

  // Lays the children out in a row, one cell apart.
  public void Reposition()
  {
    for (int i = 0; i < transform.children.Count; i++) transform.children[i].localPosition = new Vector3(i * cellWidth, 0, 0);
  }
}

public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
  public UIScrollView scrollView;
}

public class UIAnchor : MonoBehaviour { }

public class UICamera : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
  public List<EventDelegate> onClick = new List<EventDelegate>();

  // NGUI sends OnClick to the pressed object.
  public void OnClick() { EventDelegate.Execute(onClick); }
}

public class EventDelegate
{
  public class Parameter
  {
    public object value;
  }

  private readonly MonoBehaviour target;
  private readonly MethodInfo method;
  public readonly Parameter[] parameters;

  public EventDelegate(MonoBehaviour target, string methodName)
  {
    this.target = target;
    method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    parameters = method.GetParameters().Select(p => new Parameter()).ToArray();
  }

  public static void Set(List<EventDelegate> list, EventDelegate del)
  {
    list.Clear();
    list.Add(del);
  }

  public static void Execute(List<EventDelegate> list)
  {
    foreach (EventDelegate del in list.ToArray()) del.method.Invoke(del.target, del.parameters.Select(p => p.value).ToArray());
  }
}
