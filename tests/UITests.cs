/*
 * Checks the flow of menus and popups in UIManager, the purchase popups of TransactionManager, the
 * delivery of each kind of store product, and the moving background together with the main-menu
 * ad. CamerasOn reads whether the UICamera is enabled; the tests treat a disabled camera as a
 * blocked UI while a menu or popup animates. Shown returns the single active purchase popup or
 * null, and throws if more than one is active. ShownText reads the text of that popup's Label
 * child.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UITests : GameTest
{
  private static bool CamerasOn { get { return UnityEngine.Object.FindObjectOfType<UICamera>().enabled; } }
  private static string[] ActiveMenus() { return UnityEngine.Object.FindObjectsOfType<Menu>().Select(m => m.menuID).ToArray(); }

  [Fact]
  public void MenusPushInAndOutWhileTheUIIsBlocked()
  {
    StartGame();
    UIManager.Instance.PushIn("MainMenu");
    // PushIn blocks the UI during the transition. After 1.1 s the camera is enabled again, and a
    // second PushIn replaces the showing menu instead of stacking it.
    Assert.False(CamerasOn);
    Assert.Equal(new[] { "MainMenu" }, ActiveMenus());
    Seconds(1.1f);
    Assert.True(CamerasOn);

    UIManager.Instance.PushIn("WorldSelect");
    Seconds(1.1f);
    Assert.Equal(new[] { "WorldSelect" }, ActiveMenus());
    Seconds(1.1f);
    Assert.True(CamerasOn);
    UIManager.Instance.PushOut();
    Seconds(1.1f);
    Assert.Empty(ActiveMenus());
  }

  [Fact]
  public void PopupsReplaceOrQueueTheShowingOne()
  {
    StartGame();
    UIManager.Instance.PopIn("WorldUnlocked");
    Assert.False(CamerasOn);
    Seconds(1.1f);
    Assert.True(CamerasOn && UIManager.Instance.popupActive);

    // With false, the new popup waits until the showing one has gone out and then replaces it.
    // With true, it stays queued until the showing popup is closed.
    UIManager.Instance.PopIn("RateMyGame", false);
    Assert.Equal(new[] { "WorldUnlocked" }, ActivePopups());
    Seconds(1.1f);
    Assert.Equal(new[] { "RateMyGame" }, ActivePopups());

    UIManager.Instance.PopIn("CheckConnection", true);
    Seconds(2f);
    Assert.Equal(new[] { "RateMyGame" }, ActivePopups());
    UnityEngine.Object.FindObjectOfType<Popup>().PopOut();
    Seconds(1.1f);
    Assert.Equal(new[] { "CheckConnection" }, ActivePopups());
  }

  [Fact]
  public void ABlockedUIWithNothingShowingIsForceUnblocked()
  {
    StartGame();
    // With nothing showing, a block is lifted by force after 2.5 to 3.1 s. With a popup showing,
    // the UI stays blocked after 4 s.
    UIManager.Instance.BlockAll();
    Seconds(2.5f);
    Assert.False(CamerasOn);
    Seconds(0.6f);
    Assert.True(CamerasOn);

    UIManager.Instance.PopIn("WorldUnlocked");
    Seconds(1.1f);
    UIManager.Instance.BlockAll();
    Seconds(4f);
    Assert.False(CamerasOn);
  }

  private static TransactionManager.PurchasePopup Shown()
  {
    return TransactionManager.Instance.purchasePopups.SingleOrDefault(p => p.root.activeSelf);
  }

  private static string ShownText() { return Shown().root.transform.FindChild("Label").GetComponent<UILabel>().text; }

  [Fact]
  public void APurchaseShowsTheInitiatingPopupThenFailsUnpaid()
  {
    GameManager game = StartGame();
    TransactionManager.Instance.InitiatePurchase("com.zalmevel.pullmytongue.solution1");
    Assert.Equal(TransactionManager.PopupType.Initiating, Shown().type);
    Assert.Equal("Contacting the store...", ShownText());
    // The initiating popup ignores Escape. An initiated purchase that is never recorded fails
    // after about two seconds, credits nothing and does not mark the user as paying.
    Host.PressKey(KeyCode.Escape);
    Seconds(0.5f);
    Assert.Equal(TransactionManager.PopupType.Initiating, Shown().type);

    Seconds(2.1f);
    Assert.Equal(TransactionManager.PopupType.Failed, Shown().type);
    Assert.Equal("The purchase did not go through", ShownText());
    Assert.Equal(0, Unibiller.GetCurrencyBalance("solutions"));
    Assert.False(game.payingUser || TransactionManager.Instance.HasPurchasedItem("solution1"));
    // Escape closes the failed popup and clears popupActive.
    Host.PressKey(KeyCode.Escape);
    Seconds(1.1f);
    Assert.Null(Shown());
    Assert.False(TransactionManager.Instance.popupActive);
  }

  [Fact]
  public void TheInitiatingPopupTimesOutIntoTheFailedOne()
  {
    StartGame();
    // A shorter timeOut makes the restore fail after 0.6 s, and the failed popup carries the
    // restore-specific text.
    TransactionManager.Instance.purchasePopups[0].initiateTransaction.timeOut = 0.5f;
    TransactionManager.Instance.RestorePurchases();
    Assert.Equal("Restoring purchases...", ShownText());
    Seconds(0.6f);
    Assert.Equal(TransactionManager.PopupType.Failed, TransactionManager.Instance.purchasePopups.Last(p => p.root.activeSelf).type);
    Assert.Equal("Your purchases could not be restored", TransactionManager.Instance.purchasePopups[2].transactionFailed.label.text);
  }

  [Fact]
  public void RestoringGivesBackWhatTheStoreRecorded()
  {
    StartGame();
    foreach (string id in new[] { "world3", "hat_pirate", "premium" }) Unibiller.RecordPurchase("com.zalmevel.pullmytongue." + id);
    // Deleting the save folder leaves the next session with none of the items, while the store
    // record stays; RestorePurchases then brings back exactly the recorded world three, hat and
    // premium.
    Directory.Delete(saveFolder, true);
    GameManager game = StartGame();
    Assert.False(game.worlds[2].unlocked || game.premiumPurchased);
    Assert.False(CustomizationManager.Instance.IsItemUnlocked("hat_pirate", CustomizationManager.CustomizationType.hat));

    TransactionManager.Instance.RestorePurchases();
    Seconds(2.1f);
    Assert.Equal("Your purchases were restored", ShownText());
    Assert.True(game.worlds[2].unlocked && !game.worlds[1].unlocked);
    Assert.True(game.premiumPurchased && game.payingUser);
    Assert.True(CustomizationManager.Instance.IsItemUnlocked("hat_pirate", CustomizationManager.CustomizationType.hat));
    Assert.False(CustomizationManager.Instance.IsItemUnlocked("hat_crown", CustomizationManager.CustomizationType.hat));
  }

  [Fact]
  public void EachKindOfPurchasedItemIsDelivered()
  {
    GameManager game = StartGame();
    // A recorded bulb pack credits 15, shows its success text and opens the shop on the lightbulbs
    // tab. It marks the user as paying but not premium.
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.solution2");
    Assert.Equal(15, Unibiller.GetCurrencyBalance("solutions"));
    Assert.Equal("You bought 15 Lightbulbs!", ShownText());
    Assert.Equal(new[] { "Shop" }, ActivePopups());
    Assert.True(scene.shop.tabs[0].activeSelf && !scene.shop.tabs[1].activeSelf);
    Assert.True(game.payingUser && !game.premiumPurchased);
    Assert.True(TransactionManager.Instance.HasPurchasedItem("solution2"));

    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.hat_crown");
    Assert.True(CustomizationManager.Instance.IsItemUnlocked("hat_crown", CustomizationManager.CustomizationType.hat));
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.world3");
    Assert.True(game.worlds[2].unlocked && !game.worlds[1].unlocked);
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.premium");
    Assert.True(game.premiumPurchased);

    // All deliveries survive a new session. With premiumPurchased cleared, unlockallworlds unlocks
    // every world and its first level and sets premium again.
    game = StartGame();
    Assert.True(game.premiumPurchased && game.worlds[2].unlocked);
    game.premiumPurchased = false;
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.unlockallworlds");
    Assert.True(game.worlds.All(w => w.unlocked && w.levels[0].unlocked) && game.premiumPurchased);
  }

  [Fact]
  public void BuyingAnOwnedItemAgainDeliversItInsteadOfFailing()
  {
    GameManager game = StartGame();
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.premium");
    game = StartGame();
    // The premium flag is cleared although the store already has the purchase, so the new purchase
    // ends as Successful and delivers premium again.
    game.premiumPurchased = false;
    TransactionManager.Instance.InitiatePurchase("com.zalmevel.pullmytongue.premium");
    Seconds(2.1f);
    Assert.Equal(TransactionManager.PopupType.Successful, Shown().type);
    Assert.True(game.premiumPurchased);
  }

  [Fact]
  public void TheBackgroundMovesToMenusAndShowsTheMainMenuAdOnce()
  {
    // Three sessions in a row: the main-menu interstitial below shows only from the third session
    // on, since the Chinese test, on its first session, shows none.
    StartGame();
    StartGame();
    GameManager game = StartGame();
    BackgroundManager background = scene.background;
    Assert.Equal("Startup", background.activePositionName);
    Assert.Equal(new Vector3(0, 0, -10), background.backgroundCamera.position);
    Assert.True(background.defaultLogoAnimator.gameObject.activeSelf && !background.chineseLogoAnimator.gameObject.activeSelf);

    // Start moves the background toward the main menu, shows the main-menu ad once and mutes all
    // audio. After 2 s the camera rests at (20,10,-10), and after 3 more seconds the audio is
    // unmuted.
    scene.startButton.OnClick();
    Assert.True(background.movingToTarget);
    Assert.Equal(new[] { "main-menu" }, Heyzap.HZInterstitialAd.shown);
    Assert.True(DarkTonic.MasterAudio.MasterAudio.EverythingMuted);
    Seconds(2f);
    Assert.Equal("MainMenu", background.activePositionName);
    Assert.InRange(Vector3.Distance(new Vector3(20, 10, -10), background.backgroundCamera.position), 0, 0.001f);
    Assert.True(background.defaultLogoAnimator.GetBool("Active"));
    // By then the news client has been asked for the push campaign and the creative. Its session
    // start comes later, on resuming from pause.
    Assert.Equal(new[] { "StartSession google", "ShowPushCampaign", "ShowCreative" }.Skip(1), NoodleNewsClient.calls);

    Seconds(3f);
    Assert.False(DarkTonic.MasterAudio.MasterAudio.EverythingMuted);
    UIManager.Instance.PushIn("WorldSelect");
    Seconds(3f);
    // Returning to the main menu moves the background back to it but shows no second ad.
    UIManager.Instance.PushIn("MainMenu");
    Seconds(3f);
    Assert.Equal("MainMenu", background.activePositionName);
    Assert.Single(Heyzap.HZInterstitialAd.shown);
    Host.ApplicationPause(false);
    Assert.Equal("StartSession google", NoodleNewsClient.calls.Last());
  }

  [Fact]
  public void TheMainMenuShowsNoAdBeforeTheThirdSessionAndTheChineseLogoInChinese()
  {
    // A zh-CN UI culture selects the Chinese logo, which is then animated in place of the default
    // one.
    CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
    StartGame();
    Assert.True(scene.background.chineseLogoAnimator.gameObject.activeSelf && !scene.background.defaultLogoAnimator.gameObject.activeSelf);
    scene.startButton.OnClick();
    Seconds(2f);
    Assert.Empty(Heyzap.HZInterstitialAd.shown);
    Assert.True(scene.background.chineseLogoAnimator.GetBool("Active"));
  }
}
