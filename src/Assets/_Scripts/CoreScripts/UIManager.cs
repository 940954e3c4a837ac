/*
 * Coordinates menus and popups. Awake gathers every Menu and Popup in the scene, hides them and
 * records their ids. At most one menu and one popup are active. Asking for another animates the
 * current one out, and the replacement is opened from the moved-out or popped-out callback; popups
 * can also be queued. Input is blocked by disabling the UI cameras during animations and restored
 * when a callback arrives. Update forces an unblock after three seconds if no popup is showing.
 * FindCameras must fill the camera list before blocking has any effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIManager : MonoBehaviour 
{
  public static UIManager Instance { get; private set; }
  private bool m_CamerasEnabled;

  private TransitionManager transitionManager;

  public Animator popupFade;
  private bool m_popupActive;
  private bool menuMovingOut;
  private string newPopup;
  private string newMenu;

  private List<menuObject> menus = new List<menuObject>();
  private List<popupObject> popups = new List<popupObject>();
  private List<UICamera> UICameras = new List<UICamera>();
  private menuObject activeMenu = new menuObject();
  private popupObject activePopup = new popupObject();
  private List<string> popupQueue = new List<string>();

  private float blockSafeTimer;

  public bool camerasEnabled
  {
    get { return m_CamerasEnabled; }
    set
    {
      // Enable or disable the UI cameras
      for (int i = 0; i < UICameras.Count; i++)
      {
        if (UICameras[i] != null)
        {
          UICameras[i].enabled = value;
        }
      }
      m_CamerasEnabled = value;
    }
  }

  /// <summary>
  /// Always false when no TransactionManager exists, even if a popup is showing here. Otherwise
  /// true if either this manager or the purchase manager has a popup.
  /// </summary>
  public bool popupActive
  {
    get 
    {
      if (TransactionManager.Instance)
      {
        if (activePopup.popup != null || TransactionManager.Instance.popupActive)
        {
          m_popupActive = true;
        }
        else
        {
          m_popupActive = false;
        }
      }
      else
      {
        return false;
      }

      return m_popupActive; 
    }
    set { m_popupActive = value; }
  }

  private void Awake()
  {
    Instance = this;
    transitionManager = GameObject.Find("TransitionPanel").GetComponent<TransitionManager>();

    Menu[] allMenu = GameObject.FindObjectsOfType<Menu>();
    Popup[] allPopups = GameObject.FindObjectsOfType<Popup>();
    for (int i = 0; i < allMenu.Length; i++)
    {
      menuObject m = new menuObject();
      m.menu = allMenu[i];
      m.root = m.menu.gameObject;
      m.menuID = m.menu.menuID;
      m.root.SetActive(false);
      menus.Add(m);
    }

    for (int i = 0; i < allPopups.Length; i++)
    {
      popupObject p = new popupObject();
      p.popup = allPopups[i];
      p.root = p.popup.gameObject;
      p.popupID = p.popup.popupID;
      p.root.SetActive(false);
      popups.Add(p);
    }
  }

  /// <summary>
  /// While cameras are off and no popup is showing, the 3 s timer from BlockAll runs down and input
  /// is then restored. If the timer is already 0, the cameras come back on the next frame.
  /// </summary>
  private void Update()
  {
    if (popupActive == false && camerasEnabled == false)
    {
      if (blockSafeTimer > 0)
      {
        blockSafeTimer -= Time.deltaTime;
      }
      else
      {
        Debug.Log("UIManager: Force Unblocked UI");
        UnblockAll();
      }
    }
  }

  /// <summary>
  /// A request for the menu already shown is ignored unless that menu is moving out. With no active
  /// menu it blocks input and starts the menu's PushIn; activeMenu is only filled later, in
  /// MenuHasMovedIn. With a menu active, it pushes that one out and stores the id for
  /// MenuHasMovedOut to open.
  /// </summary>
  public void PushIn(string menuID)
  {
    if (menuID == activeMenu.menuID && menuMovingOut == false)
    {
      return;
    }

    if (activeMenu.menu == null)
    {
      for (int i = 0; i < menus.Count; i++)
      {
        if (menuID == menus[i].menuID)
        {
          BlockAll();
          menus[i].root.SetActive(true);
          menus[i].menu.PushIn();
        }
      }
    }
    else
    {
      activeMenu.menu.PushOut();
      newMenu = menuID;
    }
  }

  /// <summary>
  /// menuMovingOut lets a following PushIn for the same id go through. With no active menu, input
  /// stays blocked until the safety timer in Update releases it.
  /// </summary>
  public void PushOut()
  {
    BlockAll();
    if (activeMenu.menu != null)
    {
      menuMovingOut = true;
      activeMenu.menu.PushOut();
    }
  }

  /// <summary>
  /// Unlike menus, activePopup is set immediately. While a popup is shown, queue = true appends the
  /// id to the queue. Otherwise the current popup pops out and this id replaces any replacement
  /// already pending. An id that matches no popup does nothing.
  /// </summary>
  public void PopIn(string popupID, bool queue = false)
  {
    if (popupID == activePopup.popupID)
    {
      return;
    }

    if (activePopup.popup == null)
    {
      for (int i = 0; i < popups.Count; i++)
      {
        if (popupID == popups[i].popupID)
        {
          BlockAll();
          popups[i].root.SetActive(true);
          popups[i].popup.PopIn();
          activePopup.popup = popups[i].popup;
          activePopup.root = popups[i].popup.gameObject;
          activePopup.popupID = popups[i].popup.popupID;
        }
      }
    }
    else
    {
      if (queue)
      {
        popupQueue.Add(popupID);
      }
      else
      {
        activePopup.popup.PopOut();
        newPopup = popupID;
      }
    }
  }

  public void MenuHasMovedIn(Menu menu)
  {
    UnblockAll();
    activeMenu.menu = menu;
    activeMenu.root = menu.gameObject;
    activeMenu.menuID = menu.menuID;
    newMenu = String.Empty;
  }

  public void PopupHasPopedIn(Popup popup)
  {
    UnblockAll();
    newPopup = String.Empty;
  }

  /// <summary>
  /// Only the active menu's callback is accepted; a mismatch logs and returns with input still
  /// blocked. A pending menu is then pushed in, which blocks input again.
  /// </summary>
  public void MenuHasMovedOut(Menu menu)
  {
    if (activeMenu.menu == menu)
    {
      activeMenu.menuID = String.Empty;
      activeMenu.menu = null;
      activeMenu.root.SetActive(false);
      activeMenu.root = null;
      menuMovingOut = false;
    }
    else
    {
      Debug.Log("Something went wrong in UIManager: MenuHasMovedOut. Menu: " + menu.name);
      return;
    }

    UnblockAll();
    if (!String.IsNullOrEmpty(newMenu))
    {
      PushIn(newMenu);
    }
  }

  /// <summary>
  /// A pending replacement from PopIn goes before the queue, and queued ids are taken first in,
  /// first out. newPopup is cleared in PopupHasPopedIn, not here.
  /// </summary>
  public void PopupHasPopedOut(Popup popup)
  {
    if (activePopup.popup == popup)
    {
      activePopup.popupID = String.Empty;
      activePopup.popup = null;
      activePopup.root.SetActive(false);
      activePopup.root = null;
    }
    else
    {
      Debug.Log("Something went wrong in UIManager: PopupHasPopedOut. Popup: " + popup.name);
      return;
    }

    UnblockAll();

    if (!String.IsNullOrEmpty(newPopup))
    {
      PopIn(newPopup, false);
    }
    else if (popupQueue.Count > 0)
    {
      string newPopupID = popupQueue[0];
      popupQueue.RemoveAt(0);
      PopIn(newPopupID, false);
    }
  }

  public void Transition(TransitionManager.TransitionType transition, GameplayManager manager)
  {
    transitionManager.Transition(transition, manager);
  }

  public void BlockAll()
  {
    // This is the grace period Update waits before forcing input back.
    blockSafeTimer = 3.0f;
    camerasEnabled = false;
  }

  public void UnblockAll()
  {
    blockSafeTimer = 0.0f;
    camerasEnabled = true;
  }

  /// <summary>
  /// Replaces the list with every UICamera now in the scene; cameras created later are not switched
  /// until this runs again.
  /// </summary>
  public void FindCameras()
  {
    UICameras.Clear();
    UICamera[] allUICameras = GameObject.FindObjectsOfType<UICamera>();
    foreach (var UICam in allUICameras)
    {
      UICameras.Add(UICam);
    }
  }

  /// <summary>
  /// The id and root are copied from the Menu at registration and used for matching and hiding.
  /// </summary>
  [Serializable]
  public class menuObject
  {
    [HideInInspector]
    public string menuID;
    [HideInInspector]
    public GameObject root;
    public Menu menu;
  }

  [Serializable]
  public class popupObject
  {
    [HideInInspector]
    public string popupID;
    [HideInInspector]
    public GameObject root;
    public Popup popup;
  }
}
