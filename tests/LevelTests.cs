/*
 * Drives GameManager's level rules through its public calls: completing levels, unlocking worlds,
 * bonus levels and timer-gated levels, moving between scenes through TransitionManager, offering
 * hints on restarts, and buying solutions with the solutions currency. Each test starts a session
 * with StartGame and sets the current world and level with PlayLevel before it calls
 * LevelCompleted or any current-level query. Several tests call StartGame again on the same save
 * folder to prove that the progress was written and read back. Store purchases come in through
 * Unibiller.RecordPurchase and are checked in the game, in the shop tab and in SolutionManager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
  [Fact]
  public void LevelCompletedKeepsTheBestResultSavesItAndUnlocksTheNextLevel()
  {
    GameManager game = StartGame();
    PlayLevel("World_01", "World1_Level_01");
    // The same level is completed twice: the second run has fewer stars and a lower score but a
    // medal. The asserts below show that stars and score keep the better run (2 and 500) and that
    // the medal is kept.
    game.LevelCompleted(2, 500, false);
    game.LevelCompleted(1, 300, true);

    Assert.Equal("World1_Level_02", game.GetNextLevel());
    Assert.Equal(500, game.GetHighscore());
    Assert.True(game.GetMedalStatus());
    // GetCurrentLevelID returns the short display form "1-1" for World1_Level_01, not the stored
    // levelID.
    Assert.Equal("1-1", game.GetCurrentLevelID());
    Assert.Equal("First Lick", game.GetCurrentLevelName());
    Assert.Equal(500, Social.scores["LEADERBOARD_WORLD_01"]);
    // Achievement progress is a percentage of the totals: 2 stars out of the 33 that GetTotalStars
    // reports gives 100*2/33, and 1 medal out of 4 gives 25.
    Assert.Equal(100.0 * 2 / 33, Social.progress["ACHIEVEMENT_STARS"]);
    Assert.Equal(100.0 / 4, Social.progress["ACHIEVEMENT_MEDALS"]);

    // A new session on the same save folder must read back the stars, the score, the medal and the
    // unlock of level 2.
    game = StartGame();
    GameManager.Level level = game.GetLevel("World1_Level_01");
    Assert.True(level.collectedStars == 2 && level.highScore == 500 && level.medalCollected);
    Assert.True(game.IsLevelUnlocked("World1_Level_02"));
    Assert.Equal(2, game.GetStarsCollected());
    Assert.Equal(1, game.GetMedalsCollected());
    // Index 4 of world one holds the bonus level, so World1_Level_04 is the last regular level and
    // its next level is the LASTLEVEL marker, not the bonus level.
    PlayLevel("World_01", "World1_Level_04");
    Assert.Equal("LASTLEVEL", game.GetNextLevel());
  }

  [Fact]
  public void StarsUnlockAWorldWithItsPopupAndMedalsUnlockTheBonusLevel()
  {
    GameManager game = StartGame();
    PlayLevel("World_01", "World1_Level_01");
    game.LevelCompleted(3, 100, false);
    PlayLevel("World_01", "World1_Level_02");
    game.LevelCompleted(2, 100, true);
    // After 5 stars and 1 medal, neither world two nor the bonus level is unlocked.
    Assert.False(game.worlds[1].unlocked);
    Assert.False(game.GetLevel("World1_BonusLevel_01").unlocked);

    // One more star and one more medal, 6 stars and 2 medals in all, unlock world two with its
    // first level and the bonus level in the same call.
    PlayLevel("World_01", "World1_Level_03");
    game.LevelCompleted(1, 100, true);
    Assert.True(game.worlds[1].unlocked && game.worlds[1].levels[0].unlocked);
    Assert.Equal("WorldUnlocked", ActivePopups().Single());
    Assert.True(game.GetLevel("World1_BonusLevel_01").unlocked);
    Assert.Equal(100.0, Social.progress["ACHIEVEMENT_BONUSLEVEL"]);
    Assert.False(game.GetLevel("World1_Level_04").unlocked && game.GetNextLevel() == "LASTLEVEL");
  }

  [Fact]
  public void LevelsPastABonusLevelUnlockInTurnHaveIdsOfTheirWorldAndLaterBonusLevelsKeepTheirSaves()
  {
    // The inspector runs before the first frame, so the added levels get their ids at start. The
    // same inspector is passed again on restart so that the save loads onto the same level list.
    Action<GameManager> inspector = g =>
    {
      for (int i = 0; i < 6; i++) g.worlds[0].levels.Add(new GameManager.Level { medal = new GameManager.Medal() });
      for (int i = 0; i < 7; i++) g.worlds[1].levels.Add(new GameManager.Level { medal = new GameManager.Medal() });
      g.worlds[1].unlocked = true;
      // A bonus level appended after world two's regular levels, needing 1 medal, in a world that
      // is already unlocked.
      g.worlds[1].levels.Add(new GameManager.Level { isBonusLevel = true, medalsNeededToUnlock = 1, medal = new GameManager.Medal() });
    };
    GameManager game = StartGame(inspector);
    // Regular level numbers count past the bonus level: world one's bonus sits at index 4, so
    // index 10 holds Level_10, while world two's index 9 holds Level_10.
    Assert.Equal("World1_Level_10", game.worlds[0].levels[10].levelID);
    Assert.Equal("World2_Level_10", game.worlds[1].levels[9].levelID);

    PlayLevel("World_01", "World1_Level_04");
    // Completing level 4 unlocks level 5 and passes over the bonus level between them.
    game.LevelCompleted(1, 10, true);
    Assert.True(game.IsLevelUnlocked("World1_Level_05"));
    PlayLevel("World_02", "World2_BonusLevel_01");
    game.LevelCompleted(3, 700, false);
    Assert.Equal(700, StartGame(inspector).GetLevel("World2_BonusLevel_01").highScore);
  }

  [Fact]
  public void LevelsPastTheFirstWorldUnlockOnATimerThatOnlyPurchasesPass()
  {
    GameManager game = StartGame();
    PlayLevel("World_01", "World1_Level_01");
    game.LevelCompleted(3, 100, false);
    PlayLevel("World_01", "World1_Level_02");
    game.LevelCompleted(3, 100, false);
    GameManager.Level level = game.GetLevel("World2_Level_01");
    // Six stars start a wait on world two's first level: its stamp lies between 9.9 and 10 minutes
    // after now, and a single local notification is scheduled for that stamp in local time.
    Assert.InRange(level.unlockTimeStamp, DateTime.UtcNow.AddMinutes(9.9), DateTime.UtcNow.AddMinutes(10));
    Assert.False(game.IsLevelTimeUnlocked("World2_Level_01"));
    Assert.Equal(level.unlockTimeStamp.ToLocalTime(), NotificationServices.scheduledLocalNotifications.Single().fireDate);
    Assert.Equal("A new level is ready to play!", NotificationServices.scheduledLocalNotifications.Single().alertBody);

    // Setting these flags directly does not pass the timer. Only a recorded world3 purchase does,
    // and only for the levels of its own world.
    game.allWorldUnlockPurchased = true;
    game.payingUser = true;
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.world3");
    Assert.False(game.IsLevelTimeUnlocked("World2_Level_01"));
    Assert.True(game.IsLevelTimeUnlocked("World3_Level_01"));

    PlayLevel("World_02", "World2_Level_01");
    // GetCurrentUnlockTime reads the stamp of the level named by unlockTimeLevelID.
    // UpdateCurrentUnlockTime(-11) moves that stamp back far enough to pass the wait and removes
    // the pending notification, and the next session keeps the unlock.
    game.unlockTimeLevelID = "World2_Level_01";
    Assert.Equal(level.unlockTimeStamp, game.GetCurrentUnlockTime());
    game.UpdateCurrentUnlockTime(-11);
    Assert.True(game.IsLevelTimeUnlocked("World2_Level_01"));
    Assert.Empty(NotificationServices.scheduledLocalNotifications);
    Assert.True(StartGame().IsLevelTimeUnlocked("World2_Level_01"));
  }

  [Fact]
  public void PremiumOrAStorePurchaseOfAllWorldsPassesTheTimer()
  {
    GameManager game = StartGame();
    game.UnlockWorld(1, false);
    // With premiumPurchased set, world two's first level passes the timer, and a world unlocked
    // afterwards gets no stamp at all (default DateTime).
    game.premiumPurchased = true;
    Assert.True(game.IsLevelTimeUnlocked("World2_Level_01"));
    game.UnlockWorld(2, false);
    Assert.Equal(default(DateTime), game.GetLevel("World3_Level_01").unlockTimeStamp);

    game.premiumPurchased = false;
    Assert.False(game.IsLevelTimeUnlocked("World2_Level_01"));
    // premiumPurchased is cleared again after the purchase, so the pass that follows comes from
    // the recorded unlockallworlds purchase and not from the flag.
    Unibiller.RecordPurchase("com.zalmevel.pullmytongue.unlockallworlds");
    game.premiumPurchased = false;
    Assert.True(game.IsLevelTimeUnlocked("World2_Level_01"));
  }

  [Fact]
  public void LevelsLoadByNameAndTransitionsEndInTheNextLevelOrARestart()
  {
    GameManager game = StartGame();
    // LoadLevelScene builds the objects a level scene holds, so the managers that the transitions
    // use exist.
    LoadLevelScene();
    PlayLevel("World_01", "World1_Level_01");
    // Loading the first level opens the Intro scene first.
    game.LoadLevel();
    Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    game.LevelCompleted(3, 10, false);
    game.LoadNextLevel(false);
    // LoadNextLevel only starts the NextLevel animation of the TransitionPanel. The scene changes
    // when TransitionManager receives the nextLevel event, and that event also sets
    // currentLevelID.
    Assert.True(GameObject.Find("TransitionPanel").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("NextLevel"));
    TransitionManager.Instance.Event(TransitionManager.TransitionType.nextLevel);
    Assert.Equal("World1_Level_02", SceneManager.GetActiveScene().name);
    Assert.Equal("World1_Level_02", game.currentLevelID);
    // Level 2 has no intro, so LoadLevel stays in its scene. A further nextLevel event from level
    // 2 ends in LevelSelect.
    game.LoadLevel();
    Assert.Equal("World1_Level_02", SceneManager.GetActiveScene().name);
    TransitionManager.Instance.Event(TransitionManager.TransitionType.nextLevel);
    Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    game.LoadWorldSelect();
    Assert.Equal("WorldSelect", SceneManager.GetActiveScene().name);

    // A restart goes through the zap: StartZapp shows zappedFade, and the restart event counts one
    // restart and hides the fade. Leaving for level select sets the count back to 0.
    game.gameplayManager.SetState(GameplayState.restart);
    TransitionManager.Instance.StartZapp();
    Assert.True(TransitionManager.Instance.zappedFade.activeSelf);
    TransitionManager.Instance.Event(TransitionManager.TransitionType.restart);
    Assert.Equal(1, game.currentLevelRestarts);
    Assert.False(TransitionManager.Instance.zappedFade.activeSelf);
    game.LoadLevelSelect();
    Assert.Equal(0, game.currentLevelRestarts);
  }

  /// <summary>
  /// Sets the restart count, records the popups that this change opened, closes all of them and
  /// waits 1.1 s so that the next call starts with none showing. It returns the single popup id or
  /// null. SingleOrDefault throws if two popups were open at once.
  /// </summary>
  private static string HintOffer(int restarts)
  {
    Game.currentLevelRestarts = restarts;
    string[] shown = ActivePopups();
    foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>()) popup.PopOut();
    Seconds(1.1f);
    return shown.SingleOrDefault();
  }

  [Fact]
  public void HintsAreOfferedOnTheThirdAndEighthRestartOfUnsolvedLevels()
  {
    GameManager game = StartGame();
    PlayLevel("World_01", "World1_Level_04");
    // Two restarts offer nothing. The third offers FreeSolution once; claiming it credits 1
    // solution, and later offers on the third and eighth restart are BuySolutionsPrompt.
    Assert.Null(HintOffer(2));
    game.currentLevelRestarts = 3;
    Assert.Equal(new[] { "FreeSolution" }, ActivePopups());
    UnityEngine.Object.FindObjectOfType<Popup_FreeSolution>().OnClickClaim();
    Seconds(1.1f);
    Assert.Empty(ActivePopups());
    Assert.Equal(1, Unibiller.GetCurrencyBalance("solutions"));
    Assert.Equal("BuySolutionsPrompt", HintOffer(3));
    Assert.Equal("BuySolutionsPrompt", HintOffer(8));
    // With hasShownHintPrompt set to 1, the eighth-restart offer stops while the third-restart
    // offer still shows.
    game.hasShownHintPrompt = 1;
    Assert.Null(HintOffer(8));
    Assert.Equal("BuySolutionsPrompt", HintOffer(3));

    // No offer appears once the level is completed, nor on World1_Level_03, which has no solution
    // (see the next test).
    game.LevelCompleted(3, 10, false);
    Assert.Null(HintOffer(3));
    PlayLevel("World_01", "World1_Level_03");
    Assert.Null(HintOffer(3));
  }

  [Fact]
  public void SolutionPurchasesAreKeptPerLevelAndType()
  {
    GameManager game = StartGame();
    PlayLevel("World_01", "World1_Level_03");
    Assert.False(game.CurrentLevelHasSolution());
    PlayLevel("World_02", "World2_Level_02");
    Assert.True(game.CurrentLevelHasSolution());
    // Solution types 0 and 3 are bought for this level only. The next session reads them back,
    // index 4 reads false, and other levels have none.
    game.PurchaseCurrentSolution(0);
    game.PurchaseCurrentSolution(3);

    game = StartGame();
    PlayLevel("World_02", "World2_Level_02");
    Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(game.IsCurrentSolutionPurchased));
    Assert.False(game.IsCurrentSolutionPurchased(4));
    PlayLevel("World_02", "World2_Level_01");
    Assert.False(game.IsCurrentSolutionPurchased(0));
  }

  [Fact]
  public void TheShopsSolutionStepsSpendBulbsAndDrawTheSolution()
  {
    GameManager game = StartGame();
    PlayLevel("World_02", "World2_Level_02");
    // Three solution steps make the tab show its threeSteps layout. The solutions tab is tabs[2].
    LoadLevelScene(steps: 3);
    Unibiller.CreditBalance("solutions", 3);
    game.shopState = Popup_Shop.ShopState.solutions;
    UIManager.Instance.PopIn("Shop");
    Host.Frames(1);
    var steps = scene.shop.tabs[2].GetComponent<Shop_SolutionSteps>();
    Assert.True(steps.threeSteps.activeSelf && !steps.twoSteps.activeSelf);
    Assert.Equal("3", steps.solutionInventory.text);

    // The half-way solution costs 2 of the 3 bulbs, records purchase type 2, shows the first two
    // of the three steps, completes the solution achievement and closes the shop.
    steps.ClickedHalfWaySolution();
    Assert.Equal(1, Unibiller.GetCurrencyBalance("solutions"));
    Assert.Equal("1", steps.solutionInventory.text);
    Assert.True(game.IsCurrentSolutionPurchased(2));
    Assert.Equal(new[] { true, true, false }, SolutionManager.Instance.solutionSteps.Select(s => s.activeSelf));
    Assert.Equal(100.0, Social.progress["ACHIEVEMENT_SOLUTION"]);
    Seconds(1.1f);
    Assert.Empty(ActivePopups());

    UIManager.Instance.PopIn("Shop");
    // Once bought, step 2 shows its show button instead of its buy button.
    Assert.True(steps.solutionSteps[1].showButtons[0].activeSelf && !steps.solutionSteps[1].buyButtons[0].activeSelf);
    // One step costs the last bulb. Asking for the half-way solution again with 0 bulbs does not
    // charge anything, because it was already bought, and the shown steps stay the same.
    steps.ClickedOneStepSolution();
    Assert.Equal(0, Unibiller.GetCurrencyBalance("solutions"));
    Seconds(1.1f);
    UIManager.Instance.PopIn("Shop");
    steps.ClickedHalfWaySolution();
    Assert.Equal(new[] { true, true, false }, SolutionManager.Instance.solutionSteps.Select(s => s.activeSelf));
    Seconds(1.1f);
    UIManager.Instance.PopIn("Shop");
    // The medal solution with 0 bulbs switches the shop to the lightbulbs tab (tabs[0]) and leaves
    // the medal solution hidden.
    steps.ClickedMedalSolution();
    Assert.Equal(Popup_Shop.ShopState.lightbulbs, scene.shop.state);
    Assert.True(scene.shop.tabs[0].activeSelf && !scene.shop.tabs[2].activeSelf);
    Assert.False(SolutionManager.Instance.medalSolution.activeSelf);
  }
}
