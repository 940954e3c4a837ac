/*
 * Checks what the start of a session sets up and keeps: the generated world and level ids, the
 * first unlocks, the totals and the session count; the sound and music switches and their effect
 * on MasterAudio; and the rate prompt, which a version change resets. Values are written with
 * ES2.Save before StartGame so that the session reads them as an earlier save.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using Xunit;

public class StartTests : GameTest
{
  [Fact]
  public void StartMakesIdsUnlocksWorldsByStarsAndCountsSessions()
  {
    GameManager game = StartGame();

    Assert.Equal(1, game.sessionCount);
    Assert.True(game.gameAudio && ES2.Load<bool>("settings?tag=soundActive"));
    Assert.True(game.gameMusic && ES2.Load<bool>("settings?tag=musicActive"));
    Assert.Equal("World_01", game.worlds[0].worldID);
    Assert.Equal("World1_Level_01", game.worlds[0].levels[0].levelID);
    // The bonus level at index 4 has its own id series, and levelNumber is a string.
    Assert.Equal("World1_BonusLevel_01", game.worlds[0].levels[4].levelID);
    Assert.Equal("4", game.worlds[0].levels[3].levelNumber);
    Assert.True(game.worlds[0].unlocked && game.worlds[0].levels[0].unlocked);
    Assert.False(game.worlds[0].levels[1].unlocked);
    Assert.False(game.worlds[1].unlocked || game.worlds[1].levels[0].unlocked);
    Assert.Equal(33, game.GetTotalStars());
    Assert.Equal(4, game.GetTotalMedals());

    Assert.Equal(2, StartGame().sessionCount);
  }

  [Fact]
  public void SoundAndMusicSwitchesDriveMasterAudioAndPersist()
  {
    GameManager game = StartGame();
    game.gameAudio = false;
    game.gameMusic = false;
    // Switching sound off sets the master volume to 0, switching music off mutes the playlists,
    // and the next session applies both saved switches again.
    Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
    Assert.True(MasterAudio.PlaylistsMuted);

    game = StartGame();
    Assert.False(game.gameAudio || game.gameMusic);
    Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
    Assert.True(MasterAudio.PlaylistsMuted);

    game.gameAudio = true;
    game.gameMusic = true;
    Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
    Assert.False(MasterAudio.PlaylistsMuted);
  }

  [Fact]
  public void VersionUpdateResetsTheRatePromptWhichFollowsSessionsRatingAndTime()
  {
    // The saved version 1.0 differs from the game's 1.1, so on start the rated flag is cleared and
    // the per-version session count begins again at 1.
    ES2.Save(1.0f, "settings?tag=currentGameVersion");
    ES2.Save(true, "settings?tag=hasRatedThisVersion");
    ES2.Save(5, "settings?tag=versionSessionCount");
    GameManager game = StartGame();
    Assert.Equal(1.1f, game.currentGameVersion);
    Assert.False(game.hasRatedThisVersion);
    Assert.Equal(1, game.versionSessionCount);
    Assert.False(game.ShouldShowRateInMainMenu());

    // With 3 sessions in this version and rateTime in the past, pushing the main menu shows the
    // rate popup.
    game.versionSessionCount = 3;
    game.rateTime = DateTime.UtcNow.AddMinutes(-1);
    UIManager.Instance.PushIn("MainMenu");
    Seconds(1.1f);
    Assert.Equal(new[] { "RateMyGame" }, ActivePopups());
    var rate = UnityEngine.Object.FindObjectOfType<Popup_RateMyGame>();
    // Later moves rateTime forward, so a completed level offers nothing until rateTime is back in
    // the past.
    rate.OnClickLater();
    Seconds(1.1f);
    Assert.Empty(ActivePopups());
    Assert.False(game.ShouldShowRateOnLevelComplete());
    game.rateTime = DateTime.UtcNow.AddMinutes(-1);
    Assert.True(game.ShouldShowRateOnLevelComplete());

    game.showRatePopupAtLevel = new UnityEngine.Vector2(0, 1);
    PlayLevel("World_01", "World1_Level_01");
    game.LevelCompleted(1, 10, false);
    Assert.Equal(new[] { "RateMyGame" }, ActivePopups());

    // Rating opens storeURL, stops both prompts and is saved, so the next session still has
    // hasRatedThisVersion set.
    rate.OnClickRate();
    Assert.Equal(rate.storeURL, UnityEngine.Application.openedURLs.Single());
    Assert.False(game.ShouldShowRateInMainMenu() || game.ShouldShowRateOnLevelComplete());
    Assert.True(StartGame().hasRatedThisVersion);
  }
}
