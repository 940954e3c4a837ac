/*
 * Reports achievement progress and leaderboard scores through Unity's Social API. It shows
 * achievement banners one at a time from a queue that the banner's animation event drains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameServiceManager : MonoBehaviour
{
	public static GameServiceManager Instance { get; private set; }
	
	public string starsAchievement = "ACHIEVEMENT_STARS";
	public string medalsAchievement = "ACHIEVEMENT_MEDALS";
	public string bonusLevelAchievement = "ACHIEVEMENT_BONUSLEVEL";
	public string leaderboardPrefix = "LEADERBOARD_";
	
	public Animator banner;
	public UILabel bannerLabel;
	
	private List<string> bannerQueue = new List<string>();
	private bool showingBanner;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void UpdateAchievementProgress()
	{
		GameManager gameManager = GameManager.Instance;
		// For example, 12 of 30 stars reports 40.0. Math.Max keeps a zero total from dividing by
		// zero, so it reports 0.
		Social.ReportProgress(starsAchievement, 100.0 * gameManager.GetStarsCollected() / Math.Max(1, gameManager.GetTotalStars()), null);
		Social.ReportProgress(medalsAchievement, 100.0 * gameManager.GetMedalsCollected() / Math.Max(1, gameManager.GetTotalMedals()), null);
	}
	
	public void UpdateAchievementProgress(string achievementID, bool showBanner)
	{
		Social.ReportProgress(achievementID, 100.0, null);
		
		if(showBanner)
		{
			bannerQueue.Add(achievementID);
			// When no banner is showing, BannerShown starts this one at once. Otherwise it waits
			// in the queue until the current banner's animation event asks for the next.
			if(!showingBanner)
			{
				BannerShown();
			}
		}
	}
	
	public void BonusLevelUnlocked()
	{
		UpdateAchievementProgress(bonusLevelAchievement, true);
	}
	
	public void UpdateLeaderboardListing(int worldIndex)
	{
		GameManager.World world = GameManager.Instance.worlds[worldIndex];
		long score = 0;
		foreach(GameManager.Level level in world.levels)
		{
			score += level.highScore;
		}
		// The score is the sum of every level's highScore in the world, sent to the board named by
		// the prefix plus the world id in upper case.
		Social.ReportScore(score, leaderboardPrefix + world.worldID.ToUpper(), null);
	}
	
	//Animation event of the banner: show the next queued one
	public void BannerShown()
	{
		// Cleared when the queue is empty, so the next achievement shows straight away instead of
		// waiting.
		showingBanner = bannerQueue.Count > 0;
		if(showingBanner)
		{
			bannerLabel.text = Language.Get(bannerQueue[0]);
			bannerQueue.RemoveAt(0);
			banner.Play("Show");
		}
	}
}
