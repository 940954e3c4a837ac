// The host's part of loading the game's first scene, as Unity would from the scene file: the GameObjects, their
// components and inspector values, and the prefabs that Resources serves. No game rules here.
using System.Collections.Generic;
using UnityEngine;

public class GameScene
{
  /// <summary>
  /// Top of the scene. BuildUI and BuildPurchasePopups find the _GameManager child under it by
  /// name, so it must be set and that child built before they run.
  /// </summary>
  public GameObject root;
  /// <summary>
  /// Kept so the caller can tap the start button after the frames start running.
  /// </summary>
  public UIButton startButton;
  public Popup_Shop shop;
  public BackgroundManager background;

  /// <summary>
  /// Shared by BuildManagers and BuildPrefabs. Each id names a customization item and, with the
  /// prefixes Hats/ and ShopIcons/, the two resource paths registered for it, so the paths stored
  /// on the items match what Resources serves. The order pairs by index with unlockIds in
  /// BuildManagers, which must have at least as many entries.
  /// </summary>
  public static readonly string[] HatIds = { "hat_crown", "hat_pirate", "hat_santa" };

  /// <summary>
  /// Creates an empty object and parents it under parent, so its active state follows the parent's.
  /// Under the inactive root, its components do not wake until root is activated.
  /// </summary>
  public static GameObject Child(GameObject parent, string name)
  {
    var go = new GameObject(name);
    go.transform.parent = parent.transform;
    return go;
  }

  /// <summary>
  /// A named child carrying one component of type T, returned so the caller can wire it into a
  /// field.
  /// </summary>
  public static T Add<T>(GameObject parent, string name) where T : Component, new() { return Child(parent, name).AddComponent<T>(); }

  // Builds the scene inactive, sets the inspector values, then activates it as one.
  public static GameScene Build()
  {
    var scene = new GameScene { root = new GameObject("Scene") };
    // Deactivated before anything is added, so no Awake or OnEnable runs while fields are still
    // unset. For example, Popup_Shop.OnEnable indexes tabs, which BuildShop fills only later.
    scene.root.SetActive(false);
    // Runs first because BuildUI and BuildPurchasePopups look up GameServiceManager and
    // TransactionManager on the child named _GameManager.
    BuildManagers(Child(scene.root, "_GameManager"));
    Child(scene.root, "_LevelManager").AddComponent<LevelManager>();
    var transition = Child(scene.root, "TransitionPanel");
    transition.AddComponent<Animator>();
    transition.AddComponent<TransitionManager>().zappedFade = Child(transition, "ZappedFade");
    scene.BuildUI(Child(scene.root, "UI Root"));
    scene.BuildBackground(Child(scene.root, "Background"));
    // The prefabs are not under root, so they are active from creation, and each component wakes
    // as it is added rather than at activation.
    BuildPrefabs();
    // One activation wakes every component under root, with all inspector values already in place.
    scene.root.SetActive(true);
    return scene;
  }

  private static void BuildManagers(GameObject go)
  {
    var gameManager = go.AddComponent<GameManager>();
    gameManager.showRatePopupAtLevel = new Vector2(1, 2);
    // Traced through World: The Garden gets 4 levels with medals at indices 1, 2 and 3, plus a
    // bonus level, for 5 levels in all. The Kitchen gets 3 levels with a medal at index 0. The
    // Attic gets 3 levels with no medals. They need 0, 6 and 15 stars.
    gameManager.worlds = new List<GameManager.World>
    {
      World("The Garden", 0, 4, true, new[] { 1, 2, 3 }),
      World("The Kitchen", 6, 3, false, new[] { 0 }),
      World("The Attic", 15, 3, false, new int[0])
    };
    go.AddComponent<AdManager>().worldTimes = new List<AdManager.WorldItem>();
    go.AddComponent<TransactionManager>();
    go.AddComponent<PushManager>();
    go.AddComponent<GameServiceManager>();
    // The one season runs from December 1 to December 31. In SeasonManager.IsSeasonActive this
    // becomes start 1201 and end 1231, and since start <= end, it is active only on days in that
    // range.
    go.AddComponent<SeasonManager>().seasons = new List<SeasonManager.Season>
    {
      new SeasonManager.Season { seasonId = "christmas", startMonth = 12, startDay = 1, endMonth = 12, endDay = 31 }
    };
    var hats = new List<CustomizationManager.CustomizationItem>();
    // Pairs with HatIds by index: hat_crown with World_01, hat_pirate with World_02, hat_santa
    // with christmas. Only the christmas entry becomes a season item. CheckNewUnlocks looks the
    // other two up as world ids.
    string[] unlockIds = { "World_01", "World_02", "christmas" };
    for (int i = 0; i < HatIds.Length; i++)
    {
      hats.Add(new CustomizationManager.CustomizationItem
      {
        itemId = HatIds[i], resourceId = "Hats/" + HatIds[i], shopIconId = "ShopIcons/" + HatIds[i],
        seasonItem = unlockIds[i] == "christmas", unlockId = unlockIds[i]
      });
    }
    // One category of type hat. GetCategory takes the first category whose type matches, so the
    // items must all live in this list.
    go.AddComponent<CustomizationManager>().categories = new List<CustomizationManager.CustomizationCategory>
    {
      new CustomizationManager.CustomizationCategory { type = CustomizationManager.CustomizationType.hat, items = hats }
    };
    go.AddComponent<DebugSettings>();
    go.AddComponent<InternetReachabilityVerifier>().status = InternetReachabilityVerifier.Status.NetVerified;
  }

  /// <summary>
  /// Builds a world with `levels` normal levels, each with a medal whose goal is 3 stars. hasMedal
  /// is true at the zero-based indices listed in medalLevels. A bonus level, if asked for, is
  /// appended last, needs 2 medals and has a default medal.
  /// </summary>
  private static GameManager.World World(string name, int starsToUnlock, int levels, bool bonusLevel, int[] medalLevels)
  {
    var world = new GameManager.World { worldName = name, starsToUnlock = starsToUnlock, levels = new List<GameManager.Level>() };
    for (int i = 0; i < levels; i++)
      world.levels.Add(new GameManager.Level { medal = new GameManager.Medal { hasMedal = System.Array.IndexOf(medalLevels, i) >= 0, starsAsGoal = true, starGoal = 3 } });
    if (bonusLevel) world.levels.Add(new GameManager.Level { isBonusLevel = true, medalsNeededToUnlock = 2, medal = new GameManager.Medal() });
    return world;
  }

  private void BuildUI(GameObject ui)
  {
    var uiManager = ui.AddComponent<UIManager>();
    uiManager.popupFade = Add<Animator>(ui, "PopupFade");
    Add<UICamera>(ui, "Camera");
    startButton = Add<UIButton>(ui, "StartButton");
    // Wires the start button to call UIManager.PushIn with the string MainMenu as its first
    // argument.
    var pushIn = new EventDelegate(uiManager, "PushIn");
    pushIn.parameters[0].value = "MainMenu";
    EventDelegate.Set(startButton.onClick, pushIn);
    // These menuIDs match the position names built in BuildBackground, which Menu.PushIn passes to
    // MoveToPosition while in the main menu.
    foreach (string id in new[] { "MainMenu", "WorldSelect", "LevelSelect" })
    {
      var menu = Child(ui, id);
      menu.AddComponent<Animator>();
      menu.AddComponent<Menu>().menuID = id;
    }
    foreach (string id in new[] { "FreeSolution", "BuySolutionsPrompt", "WorldUnlocked", "RateMyGame", "CheckConnection", "ItemUnlocked" })
    {
      var popup = Child(ui, id);
      popup.AddComponent<Animator>();
      // The id picks the subclass: RateMyGame and FreeSolution get their own popup types, and
      // every other id gets a plain Popup. popupID is set on the base class for all of them.
      Popup component = id == "RateMyGame" ? popup.AddComponent<Popup_RateMyGame>() : id == "FreeSolution" ? popup.AddComponent<Popup_FreeSolution>() : popup.AddComponent<Popup>();
      component.popupID = id;
      // Only the rate popup gets a store address, which OnClickRate opens.
      if (component is Popup_RateMyGame rate) rate.storeURL = "market://details?id=com.zalmevel.pullmytongue";
    }
    BuildShop(Child(ui, "Shop"));
    BuildPurchasePopups(ui);
    var banner = Child(ui, "AchievementBanner");
    // Found by the child name given in Build. BannerShown later writes bannerLabel and plays Show
    // on this banner Animator.
    GameServiceManager services = root.transform.FindChild("_GameManager").GetComponent<GameServiceManager>();
    services.banner = banner.AddComponent<Animator>();
    services.bannerLabel = Add<UILabel>(banner, "Label");
    banner.AddComponent<AchievementShown>();
  }

  private void BuildShop(GameObject go)
  {
    go.AddComponent<Animator>();
    shop = go.AddComponent<Popup_Shop>();
    shop.popupID = "Shop";
    shop.tabs = new List<GameObject>();
    // Order must match ShopState (lightbulbs, hats, solutions, unlocks), because
    // Popup_Shop.GoToState indexes tabs by the enum's value. Each tab needs an Animator, since
    // GoToState plays Activated on it.
    foreach (string tab in new[] { "Lightbulbs", "Hats", "Solutions", "Unlocks" })
    {
      shop.tabs.Add(Child(go, tab));
      shop.tabs[shop.tabs.Count - 1].AddComponent<Animator>();
    }

    var bulbs = shop.tabs[0].AddComponent<Shop_Lightbulbs>();
    bulbs.withAd = Child(bulbs.gameObject, "WithAd");
    bulbs.withoutAd = Child(bulbs.gameObject, "WithoutAd");
    bulbs.freePackCollider = Add<BoxCollider>(bulbs.withAd, "FreePack");
    bulbs.videoAvailableLabel = Add<UILabel>(bulbs.withAd, "VideoAvailable");
    bulbs.noVideoAvailableLabel = Add<UILabel>(bulbs.withAd, "NoVideoAvailable");
    bulbs.videoButtonSprite = Add<UISprite>(bulbs.withAd, "VideoButton");
    bulbs.showAdAnimator = Add<Animator>(bulbs.withAd, "ShowAd");
    bulbs.bulbInventory = Add<UILabel>(bulbs.gameObject, "Inventory");
    bulbs.solutionPacks = new List<Shop_Lightbulbs.SolutionPack>();
    // Three packs, each with exactly one amount label and one price label.
    for (int i = 1; i <= 3; i++)
    {
      var pack = Child(bulbs.gameObject, "Pack" + i);
      bulbs.solutionPacks.Add(new Shop_Lightbulbs.SolutionPack
      {
        amountLabel = new List<UILabel> { Add<UILabel>(pack, "Amount") },
        priceLabel = new List<UILabel> { Add<UILabel>(pack, "Price") }
      });
    }

    var hats = shop.tabs[1].AddComponent<Shop_Hats>();
    hats.buyButton = Child(hats.gameObject, "Buy");
    hats.equipButton = Child(hats.gameObject, "Equip");
    hats.unequipButton = Child(hats.gameObject, "Unequip");
    hats.hatPriceLabel = Add<UILabel>(hats.gameObject, "Price");
    hats.infoText = Add<UILabel>(hats.gameObject, "Info");
    hats.hatGrid = Add<UIGrid>(hats.gameObject, "HatGrid");
    hats.hatGrid.gameObject.AddComponent<UIScrollView>();
    hats.characterRoot = Child(hats.gameObject, "Character").transform;
    hats.hatFollowJoint = Child(hats.characterRoot.gameObject, "Head").transform;
    hats.hatFollowJoint.localPosition = new Vector3(0, 2, 0);
    hats.hatSortOrder = 5;
    // The shop popup's own Animator, added at the top of this method.
    hats.popupAnimator = go.GetComponent<Animator>();

    var steps = shop.tabs[2].AddComponent<Shop_SolutionSteps>();
    steps.oneStep = Child(steps.gameObject, "OneStep");
    steps.twoSteps = Child(steps.gameObject, "TwoSteps");
    steps.threeSteps = Child(steps.gameObject, "ThreeSteps");
    steps.solutionInventory = Add<UILabel>(steps.gameObject, "Inventory");
    steps.shopPopup = shop;
    steps.solutionSteps = new List<Shop_SolutionSteps.SolutionStep>();
    // Paired by index with prices, so both arrays must be the same length: OneStep costs 1,
    // HalfWay 2, FullSolve 3 and Medal 2.
    string[] ids = { "OneStep", "HalfWay", "FullSolve", "Medal" };
    int[] prices = { 1, 2, 3, 2 };
    for (int i = 0; i < ids.Length; i++)
    {
      var step = Child(steps.gameObject, ids[i]);
      steps.solutionSteps.Add(new Shop_SolutionSteps.SolutionStep
      {
        id = ids[i], price = prices[i],
        buyButtons = new List<GameObject> { Child(step, "Buy") },
        showButtons = new List<GameObject> { Child(step, "Show") },
        priceLabels = new List<UILabel> { Add<UILabel>(step, "Price") }
      });
    }

    var unlocks = shop.tabs[3].AddComponent<Shop_Unlocks>();
    unlocks.gameObject.AddComponent<UIGrid>();
    unlocks.unlockAll = Child(unlocks.gameObject, "UnlockAll");
    unlocks.removeAds = Child(unlocks.gameObject, "RemoveAds");
    unlocks.unlockWorlds = Child(unlocks.gameObject, "UnlockWorlds");
    unlocks.unlockAllIcons = new List<UITexture> { Add<UITexture>(unlocks.unlockAll, "Icon2"), Add<UITexture>(unlocks.unlockAll, "Icon3") };
    unlocks.unlockAllPriceLabel = Add<UILabel>(unlocks.unlockAll, "Price");
    unlocks.unlockAllLabel = Add<UILabel>(unlocks.unlockAll, "Label");
    unlocks.unlockAllButton = Child(unlocks.unlockAll, "Button");
    unlocks.unlockAllAdIcon = Add<UITexture>(unlocks.unlockAll, "AdIcon");
    unlocks.removeAdsIcon = Add<UITexture>(unlocks.removeAds, "Icon");
    unlocks.unlockWorldsGrid = Add<UIGrid>(unlocks.unlockWorlds, "Grid");
    var template = Add<Shop_Unlocks_World>(unlocks.unlockWorlds, "WorldTemplate");
    template.purchaseButton = Child(template.gameObject, "Buy");
    template.unlockedLabel = Child(template.gameObject, "Unlocked");
    template.worldNameLabel = Add<UILabel>(template.gameObject, "Name");
    template.costLabel = Add<UILabel>(template.gameObject, "Cost");
    template.worldIcon = Add<UITexture>(template.gameObject, "Icon");
    unlocks.unlockWorldsTemplate = template;
  }

  private void BuildPurchasePopups(GameObject ui)
  {
    TransactionManager transactions = root.transform.FindChild("_GameManager").GetComponent<TransactionManager>();
    // The three purchase popups hang directly under the UI root, next to this fade.
    transactions.fade = Add<Animator>(ui, "PurchaseFade");
    transactions.purchasePopups = new List<TransactionManager.PurchasePopup>();
    foreach (TransactionManager.PopupType type in new[] { TransactionManager.PopupType.Initiating, TransactionManager.PopupType.Successful, TransactionManager.PopupType.Failed })
    {
      // Named Purchase followed by the type's name, for example PurchaseInitiating.
      var popup = new TransactionManager.PurchasePopup { type = type, root = Child(ui, "Purchase" + type) };
      popup.animator = popup.root.AddComponent<Animator>();
      UILabel label = Add<UILabel>(popup.root, "Label");
      // Each popup fills only the component field matching its type, so the other two fields stay
      // null. The assignment stores the component and gives it the label in one statement.
      if (type == TransactionManager.PopupType.Initiating) (popup.initiateTransaction = popup.root.AddComponent<Purchase_InitiatingTransaction>()).label = label;
      if (type == TransactionManager.PopupType.Successful) (popup.transactionSuccessful = popup.root.AddComponent<Purchase_TransactionSuccessful>()).label = label;
      if (type == TransactionManager.PopupType.Failed) (popup.transactionFailed = popup.root.AddComponent<Purchase_TransactionFailed>()).label = label;
      transactions.purchasePopups.Add(popup);
    }
  }

  private void BuildBackground(GameObject go)
  {
    background = go.AddComponent<BackgroundManager>();
    background.speed = 5f;
    background.backgroundCamera = Child(go, "BackgroundCamera").transform;
    background.backgroundCamera.localPosition = new Vector3(0, 0, -10);
    background.positionRoot = Child(go, "Positions").transform;
    string[] names = { "Startup", "MainMenu", "WorldSelect", "LevelSelect" };
    // Traced: Startup at (0,0,0), MainMenu at (20,10,0), WorldSelect at (40,10,0), LevelSelect at
    // (60,10,0). The last three names match the menu ids.
    for (int i = 0; i < names.Length; i++) Child(background.positionRoot.gameObject, names[i]).transform.localPosition = new Vector3(i * 20, i == 0 ? 0 : 10, 0);
    background.defaultLogoAnimator = Add<Animator>(go, "Logo");
    background.chineseLogoAnimator = Add<Animator>(go, "LogoZH");
  }

  // The hat prefabs and their shop icons, served by Resources.
  private static void BuildPrefabs()
  {
    foreach (string id in HatIds)
    {
      var hat = new GameObject(id);
      Host.RegisterResource("Hats/" + id, hat);
      // Added before Hat because the hat object is active. Hat.Awake runs as Hat is added and
      // caches the Animator, which must already be there.
      hat.AddComponent<Animator>();
      hat.AddComponent<Hat>();
      // Hat.ScaleIn sets sortingOrder on every Renderer under the hat, which includes this child.
      Add<Renderer>(hat, "Model");

      var icon = new GameObject(id + "_Icon");
      Host.RegisterResource("ShopIcons/" + id, icon);
      // UIButton and UIDragScrollView are added before Shop_Hat, whose Awake fetches both. The
      // selected mark is created hidden, so no icon starts marked.
      icon.AddComponent<UIButton>();
      icon.AddComponent<UIDragScrollView>();
      var shopHat = icon.AddComponent<Shop_Hat>();
      shopHat.lockedIcon = Child(icon, "Locked");
      shopHat.equippedIcon = Child(icon, "Equipped");
      (shopHat.selectedMark = Child(icon, "Selected")).SetActive(false);
    }
  }
}
