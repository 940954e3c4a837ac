using System;
using DarkTonic.MasterAudio;
using Heyzap;
using UnityEngine;
using Xunit;

public class AdTests : GameTest
{
  [Fact]
  public void InterstitialsShowOnlyToUnpaidPlayersFromTheThirdSessionWithAudioMuted()
  {
    StartGame();
    AdManager.Instance.ShowInterstitial("after-level");
    StartGame();
    GameManager game = StartGame();
    AdManager.Instance.ShowInterstitial("after-level");
    Assert.Equal(new[] { "after-level" }, HZInterstitialAd.shown);
    Assert.True(MasterAudio.EverythingMuted);
    Assert.False(HZInterstitialAd.IsAvailable("after-level"));
    Seconds(5.1f);
    Assert.False(MasterAudio.EverythingMuted);
    Assert.True(HZInterstitialAd.IsAvailable("after-level"));

    Host.ApplicationPause(false);
    Assert.Equal("into-view", HZInterstitialAd.shown[1]);
    Host.ApplicationPause(false);
    Assert.Equal(2, HZInterstitialAd.shown.Count);
    Seconds(5.1f);

    game.payingUser = true;
    AdManager.Instance.ShowInterstitial("after-level");
    game.payingUser = false;
    game.premiumPurchased = true;
    AdManager.Instance.ShowInterstitial("after-level");
    Assert.Equal(2, HZInterstitialAd.shown.Count);
  }

  [Fact]
  public void RewardedVideosShortenTheUnlockOrGiveABulb()
  {
    GameManager game = StartGame();
    game.UnlockWorld(1, false);
    PlayLevel("World_02", "World2_Level_01");
    game.unlockTimeLevelID = "World2_Level_01";
    DateTime unlockAt = game.GetCurrentUnlockTime();
    AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.time);
    Assert.True(AdManager.Instance.ShowingRewardedAd());
    Seconds(15.1f);
    Assert.False(AdManager.Instance.ShowingRewardedAd());
    Assert.Equal(unlockAt.AddMinutes(-10), game.GetCurrentUnlockTime());
    Assert.True(AdManager.Instance.VideoAvailable());

    AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.lightbulb);
    Seconds(15.1f);
    Assert.Equal(1, Unibiller.GetCurrencyBalance("solutions"));
    Assert.Equal(unlockAt.AddMinutes(-10), game.GetCurrentUnlockTime());
  }

  [Fact]
  public void TheBannerShowsOnlyWithoutPremium()
  {
    GameManager game = StartGame();
    AdManager.Instance.ShowBanner(new HZBannerShowOptions());
    Assert.True(HZBannerAd.Showing);
    AdManager.Instance.HideBanner();
    game.premiumPurchased = true;
    AdManager.Instance.ShowBanner(new HZBannerShowOptions());
    Assert.False(HZBannerAd.Showing);
  }

  [Fact]
  public void RemoteDataOverridesTheWaitTimesAndRewards()
  {
    GameManager game = StartGame();
    AdManager.Instance.worldTimes.Add(new AdManager.WorldItem { worldId = "World_03", levels = new System.Collections.Generic.List<AdManager.LevelItem>
      { new AdManager.LevelItem { levelId = "World3_Level_01", waitTime = 60, timeReward = 5 } } });
    Assert.Equal(60, AdManager.Instance.GetWaitTime("World_03", "World3_Level_01"));
    Assert.Equal(10, AdManager.Instance.GetWaitTime("World_02", "World2_Level_01"));

    HeyzapAds.RemoteData = "{\"World_02\": {\"World2_Level_01\": {\"WaitTime\": 30, \"TimeReward\": 25}}}";
    game.UnlockWorld(1, false);
    Assert.InRange(game.GetLevel("World2_Level_01").unlockTimeStamp, DateTime.UtcNow.AddMinutes(29.9), DateTime.UtcNow.AddMinutes(30));
    PlayLevel("World_02", "World2_Level_01");
    game.unlockTimeLevelID = "World2_Level_01";
    Assert.Equal(25, AdManager.Instance.GetRewardAmount());
    Assert.Equal(30, AdManager.Instance.GetWaitTime());
    Assert.Equal(10, AdManager.Instance.GetWaitTime("World_03", "World3_Level_01"));
  }

  [Fact]
  public void TheZapperOverrideSwitchesTheZapperAndGameplayEventsRestartItsAnimation()
  {
    StartGame();
    GameObject level = LoadLevelScene();
    GameObject zapper = level.transform.FindChild("Zapper").gameObject;
    ZapperLine line = zapper.transform.FindChild("Line").GetComponent<ZapperLine>();
    Animation animation = zapper.GetComponent<Animation>();
    zapper.SendMessage("Activate");
    Assert.False(line.enabled || animation.enabled);
    zapper.SendMessage("Toggle");
    Assert.True(line.enabled && animation.enabled);
    zapper.SendMessage("Toggle");
    Assert.False(line.enabled || animation.enabled);
    zapper.SendMessage("Deactivate");
    Assert.True(line.enabled && animation.enabled);

    zapper.SendMessage("Activate");
    GameManager.Instance.gameplayManager.SetState(GameplayState.start);
    Assert.False(animation.enabled);
    GameManager.Instance.gameplayManager.SetState(GameplayState.died);
    Assert.True(animation.enabled && !line.enabled);
    zapper.SendMessage("Activate");
    PlayLevel("World_01", "World1_Level_02");
    GameManager.Instance.gameplayManager.SetState(GameplayState.restart);
    Assert.True(animation.enabled);
  }
}
