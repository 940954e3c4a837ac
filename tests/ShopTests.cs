/*
 * Opens each tab of the shop popup in a fresh session and checks its labels, buttons and the
 * effect of its actions: lightbulb packs and the rewarded video, removing ads and unlocking
 * worlds, buying, equipping and placing hats, the rules that unlock world and season hats, and a
 * world entry that wakes only inside its scroll view. OpenShop sets shopState before PopIn so the
 * shop opens on that tab, waits a frame, and reads tabs[(int)state], so the enum order must match
 * the order of the tabs. Connected sets the reachability status that decides whether a purchase
 * goes to the store or to the CheckConnection popup. Initiating reports whether the first purchase
 * popup, the one shown while the store is contacted, is active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
  private T OpenShop<T>(Popup_Shop.ShopState state) where T : Component
  {
    Game.shopState = state;
    UIManager.Instance.PopIn("Shop");
    Host.Frames(1);
    return scene.shop.tabs[(int)state].GetComponent<T>();
  }

  private static void Connected(bool verified)
  {
    UnityEngine.Object.FindObjectOfType<InternetReachabilityVerifier>().status =
      verified ? InternetReachabilityVerifier.Status.NetVerified : InternetReachabilityVerifier.Status.Offline;
  }

  private static bool Initiating() { return TransactionManager.Instance.purchasePopups[0].root.activeSelf; }

  [Fact]
  public void TheLightbulbsTabSellsPacksAndGivesABulbForAVideo()
  {
    StartGame();
    var bulbs = OpenShop<Shop_Lightbulbs>(Popup_Shop.ShopState.lightbulbs);
    // Packs of 5, 15 and 40 bulbs. With 0 bulbs the inventory label shows "+" rather than "0".
    Assert.Equal(new[] { "5", "15", "40" }, bulbs.solutionPacks.Select(p => p.amountLabel[0].text));
    Assert.Equal("$1.99", bulbs.solutionPacks[1].priceLabel[0].text);
    Assert.Equal("+", bulbs.bulbInventory.text);
    Assert.True(bulbs.freePackCollider.enabled && bulbs.videoAvailableLabel.enabled && !bulbs.noVideoAvailableLabel.enabled);
    Assert.Equal(Color.white, bulbs.videoButtonSprite.color);

    // While the video plays, the button turns grey and ShowingAd is set. After about 15 s one bulb
    // is credited and the button turns white again.
    bulbs.OnClickWatchVideo();
    Host.Frames(1);
    Assert.Equal(Color.grey, bulbs.videoButtonSprite.color);
    Assert.True(bulbs.showAdAnimator.GetBool("ShowingAd"));
    Seconds(15.1f);
    Assert.Equal("1", bulbs.bulbInventory.text);
    Assert.Equal(Color.white, bulbs.videoButtonSprite.color);

    // Online, a pack purchase opens the initiating popup. Offline, a pack purchase shows
    // CheckConnection instead.
    bulbs.OnClickBuyPack3();
    Assert.True(Initiating());
    Connected(false);
    bulbs.OnClickBuyPack1();
    Seconds(1.1f);
    Assert.Equal(new[] { "CheckConnection" }, ActivePopups());
  }

  [Fact]
  public void WithoutVideoTheFreePackIsOff()
  {
    StartGame();
    // payingUser is saved by the first session, and in the next session this paying user is
    // offered no video, so the free pack is switched off.
    Game.payingUser = true;
    StartGame();
    var bulbs = OpenShop<Shop_Lightbulbs>(Popup_Shop.ShopState.lightbulbs);
    Assert.False(bulbs.freePackCollider.enabled || bulbs.videoAvailableLabel.enabled);
    Assert.True(bulbs.noVideoAvailableLabel.enabled);
  }

  [Fact]
  public void TheUnlocksTabOffersRemovingAdsThenEachLockedWorld()
  {
    StartGame();
    var icon = new Texture2D();
    // The resource path is registered before the tab opens so that the unlock-all icon for world
    // three (unlockAllIcons[1]) and its world entry load this texture.
    Host.RegisterResource("WorldSprites/World3_Icon", icon);
    var unlocks = OpenShop<Shop_Unlocks>(Popup_Shop.ShopState.unlocks);
    // Before premium, the tab offers removing ads, priced at $4.99, with the unlock-all label
    // mentioning ads.
    Assert.True(unlocks.removeAds.activeSelf && !unlocks.unlockWorlds.activeSelf);
    Assert.Equal("Unlock all worlds and remove ads", unlocks.unlockAllLabel.text);
    Assert.Equal("$4.99", unlocks.unlockAllPriceLabel.text);
    Assert.Same(icon, unlocks.unlockAllIcons[1].mainTexture);
    Connected(false);
    unlocks.OnClickRemoveAds();
    Seconds(1.1f);
    Assert.Equal(new[] { "CheckConnection" }, ActivePopups());

    Connected(true);
    // After the premium purchase, the tab instead lists one entry for each locked world, world two
    // and world three, with its own product id and a price of $1.99.
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.premium");
    Seconds(3f);
    unlocks = OpenShop<Shop_Unlocks>(Popup_Shop.ShopState.unlocks);
    Assert.True(unlocks.unlockWorlds.activeSelf && !unlocks.removeAds.activeSelf);
    Assert.Equal("Unlock all worlds", unlocks.unlockAllLabel.text);
    var worlds = unlocks.unlockWorldsGrid.GetComponentsInChildren<Shop_Unlocks_World>();
    Assert.Equal(new[] { "The Kitchen", "The Attic" }, worlds.Select(w => w.worldNameLabel.text));
    Assert.Equal(new[] { "com.zalmevel.pullmytongue.world2", "com.zalmevel.pullmytongue.world3" }, worlds.Select(w => w.purchaseId));
    Assert.True(worlds.All(w => w.purchaseButton.activeSelf && w.costLabel.text == "$1.99"));
    Assert.Same(icon, worlds[1].worldIcon.mainTexture);
    // Clicking a world entry starts its purchase. Recording world3 marks only that entry as
    // unlocked.
    unlocks.OnClickUnlockWorld(worlds[1].gameObject);
    Assert.True(Initiating());
    Seconds(3f);
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.world3");
    Assert.True(worlds[0].purchaseButton.activeSelf && worlds[1].unlockedLabel.activeSelf);

    // The unlockallworlds purchase hides the unlock-all button and marks every entry as unlocked.
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.unlockallworlds");
    Assert.False(unlocks.unlockAllButton.activeSelf);
    Assert.True(worlds.All(w => !w.purchaseButton.activeSelf && w.unlockedLabel.activeSelf));
    // Leaving the tab destroys the world entries (Unity objects compare equal to null once
    // destroyed) and releases the icon texture.
    scene.shop.GoToState(null, Popup_Shop.ShopState.hats);
    Assert.True(worlds.All(w => w == null));
    Assert.Null(unlocks.unlockAllIcons[1].mainTexture);
  }

  /// <summary>
  /// Finds the grid entry with the given hat id. Single throws if the id is missing or appears
  /// twice.
  /// </summary>
  private static Shop_Hat Icon(Shop_Hats tab, string id)
  {
    return tab.hatGrid.GetComponentsInChildren<Shop_Hat>().Single(h => h.hatId == id);
  }

  [Fact]
  public void TheHatsTabSellsEquipsAndPlacesHatsOnTheCharacters()
  {
    StartGame();
    GameObject level = LoadLevelScene();
    Transform character = level.transform.FindChild("Character");
    var hats = OpenShop<Shop_Hats>(Popup_Shop.ShopState.hats);
    Assert.Equal(GameScene.HatIds, hats.hatGrid.GetComponentsInChildren<Shop_Hat>().Select(h => h.hatId));
    // The tab opens with the crown selected and locked, shows its unlock hint and price, and
    // offers to buy it. After a second one preview hat sits under characterRoot.
    Assert.True(Icon(hats, "hat_crown").selectedMark.activeSelf && Icon(hats, "hat_crown").lockedIcon.activeSelf && !Icon(hats, "hat_pirate").selectedMark.activeSelf);
    Assert.Equal("Complete The Garden to unlock", hats.infoText.text);
    Assert.Equal("$0.99", hats.hatPriceLabel.text);
    Assert.True(hats.buyButton.activeSelf && !hats.equipButton.activeSelf);
    Seconds(1f);
    Assert.Single(hats.characterRoot.GetComponentsInChildren<Hat>());

    Icon(hats, "hat_santa").button.OnClick();
    Assert.Equal("Unlocks during Christmas", hats.infoText.text);
    Assert.False(Icon(hats, "hat_crown").selectedMark.activeSelf);
    // Recording the santa purchase unlocks the selected hat at once and swaps the buy button for
    // the equip button.
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.hat_santa");
    Assert.Equal(Shop_Hat.HatState.unlocked, Icon(hats, "hat_santa").hatState);
    Assert.Equal("Unlocked!", hats.infoText.text);
    Assert.True(hats.equipButton.activeSelf && !hats.buyButton.activeSelf);

    hats.OnClickEquipHat();
    Host.Frames(1);
    Assert.True(hats.unequipButton.activeSelf && Icon(hats, "hat_santa").equippedIcon.activeSelf);
    // Equipping places the hat on the character's head joint. The level is at the origin and the
    // head sits at local (0,1,0), so the hat's world position is (0,1,0).
    Hat worn = character.GetComponentsInChildren<Hat>().Single();
    Assert.Equal(new Vector3(0, 1, 0), worn.transform.position);
    Assert.True(CustomizationManager.Instance.IsItemEquipped("hat_santa", CustomizationManager.CustomizationType.hat));
    // The worn hat follows the gameplay state: gameOver plays Scale Out and start plays Scale In.
    GameManager.Instance.gameplayManager.SetState(GameplayState.gameOver);
    Assert.True(worn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Scale Out"));
    GameManager.Instance.gameplayManager.SetState(GameplayState.start);
    Assert.True(worn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Scale In"));

    scene.shop.PopOut();
    Seconds(1.1f);
    hats = OpenShop<Shop_Hats>(Popup_Shop.ShopState.hats);
    // When the shop opens again the selection goes back to the crown, while santa keeps the
    // equipped state.
    Assert.True(Icon(hats, "hat_crown").selectedMark.activeSelf);
    Assert.Equal(Shop_Hat.HatState.equipped, Icon(hats, "hat_santa").hatState);
    Icon(hats, "hat_santa").button.OnClick();
    // Unequipping removes the hat from the character and leaves no equipped items.
    hats.OnClickUnequipHat();
    Assert.Empty(character.GetComponentsInChildren<Hat>());
    Assert.True(hats.equipButton.activeSelf);
    Assert.Empty(CustomizationManager.Instance.GetEquippedItems());
  }

  [Fact]
  public void WorldAndSeasonHatsUnlockByTheirRule()
  {
    StartGame();
    CustomizationManager hats = CustomizationManager.Instance;
    // Completes world one's five levels, the four regular ones and the bonus, with a medal on
    // every run after the first. The crown unlocks only after the fifth and shows an ItemUnlocked
    // popup.
    for (int i = 0; i < 5; i++)
    {
      PlayLevel("World_01", Game.worlds[0].levels[i].levelID);
      Game.LevelCompleted(1, 10, i > 0);
      Assert.Equal(i == 4, hats.IsItemUnlocked("hat_crown", CustomizationManager.CustomizationType.hat));
    }
    Seconds(1.1f);
    Assert.Equal(new[] { "ItemUnlocked" }, ActivePopups());
    Assert.False(hats.IsItemUnlocked("hat_santa", CustomizationManager.CustomizationType.hat));

    // A season from next month over the new year to today
    System.DateTime today = System.DateTime.Now;
    // The season starts on the 1st of next month and ends today, so it wraps over the new year.
    // For example, on 15 March it runs from 1 April to 15 March. In December, 12 % 12 + 1 gives
    // January. Today always falls inside it, whereas the season that StartGame sets covers only
    // yesterday.
    SeasonManager.Instance.seasons[0] = new SeasonManager.Season { seasonId = "christmas", startMonth = today.Month % 12 + 1, startDay = 1, endMonth = today.Month, endDay = today.Day };
    hats.CheckNewUnlocks();
    Assert.True(hats.IsItemUnlocked("hat_santa", CustomizationManager.CustomizationType.hat));
    Assert.False(hats.IsItemUnlocked("hat_pirate", CustomizationManager.CustomizationType.hat));
  }

  [Fact]
  public void AWorldEntryWakesOnlyInsideTheScrollViewAndCountsUpItsProgress()
  {
    StartGame();
    var icon = new Texture2D();
    Host.RegisterResource("WorldSprites/World2", icon);
    var scroll = new GameObject("ScrollView");
    scroll.SetActive(false);
    // The scroll view's collider is 10 by 10 around its centre. The entry's 2 by 2 collider at x =
    // 3 lies inside it, and at x = -30 it lies outside.
    scroll.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
    var entry = GameScene.Add<WorldInfo>(GameScene.Child(scroll, "Grid"), "World2");
    entry.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
    entry.transform.localPosition = new Vector3(3, 0, 0);
    var root = GameScene.Child(entry.gameObject, "Root");
    var play = GameScene.Add<BoxCollider>(root, "Play");
    entry.icon = GameScene.Add<UITexture>(root, "Icon");
    entry.iconTextureName = "WorldSprites/World2";
    entry.countUpFill = GameScene.Add<CountUpFill>(root, "Progress");
    var fill = entry.countUpFill.gameObject.AddComponent<UISprite>();
    entry.worldProgress = 0.6f;
    scroll.SetActive(true);
    Host.Frames(1);
    // On the first frame inside, the root is awake and the fill reads 1.
    Assert.True(root.activeSelf && fill.fillAmount == 1f);
    entry.transform.localPosition = new Vector3(-30, 0, 0);
    Host.Frames(1);
    // Outside the view the root sleeps, the play collider is off and the icon texture is released.
    Assert.False(root.activeSelf || play.enabled);
    Assert.Null(entry.icon.mainTexture);

    entry.transform.localPosition = new Vector3(3, 0, 0);
    // Back inside, the icon is loaded again and the fill counts up from near 0. After a second it
    // reaches the world progress of 0.6.
    Host.Frames(2);
    Assert.True(root.activeSelf && play.enabled);
    Assert.Same(icon, entry.icon.mainTexture);
    Assert.InRange(fill.fillAmount, 0.01f, 0.3f);
    Seconds(1f);
    Assert.Equal(0.6f, fill.fillAmount);

    entry.transform.localPosition = new Vector3(-30, 0, 0);
    Host.Frames(1);
    Assert.False(root.activeSelf);
    Assert.Null(entry.icon.mainTexture);
  }
}
