/*
 * Wraps the Heyzap ad SDK: fetches and shows interstitials per tag, plays rewarded videos and
 * grants their reward, shows banners, and reads per-level wait times and rewards from the SDK's
 * remote data. Display listeners registered in Start mute and unmute MasterAudio around ad audio,
 * refetch an interstitial when it hides, and call VideoWatched when a rewarded video completes.
 * showingAd links a shown ad to the next resume, and currentRewardType carries the reward choice
 * from PlayVideoAd to VideoWatched. The lookup methods rebuild worldTimes from the remote JSON on
 * each call before searching it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Heyzap;
using System.Collections.Generic;
using System;
using UnityEngine.Advertisements.MiniJSON;

public class AdManager : MonoBehaviour {

	public static AdManager Instance {get; private set;}

	public List<WorldItem> worldTimes;

	float rewardAmount;
	string remoteDataJSON;
	/// <summary>
	/// Starts true so that, like the resume after an ad, the first resume only clears the flag
	/// instead of showing an into-view interstitial.
	/// </summary>
	bool showingAd = true;
	static HZBannerAd.AdDisplayListener bg;
	bool showingRewardedAd;
	RewardedVideoType currentRewardType;

	void Awake() {
		Instance = this;
	}

	void OnApplicationPause(bool paused) {
		// Shows an interstitial on return from background unless an ad was just shown, in which
		// case the flag is reset for the next resume.
		if (!paused && !showingAd) {
			ShowInterstitial("into-view");
		} else if (!paused) {
			showingAd = false;
		} 
	}

	// Use this for initialization
	void Start () {
	
		HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 64);

		HZBannerAd.SetDisplayListener( delegate (string adState, string adTag ){
			if ( adState.Equals( "click" ) ) {
				HZBannerAd.Destroy();
			}
		} );

		// On hide the same tag is fetched again so the next ShowInterstitial for it can have an ad
		// ready.
		HZInterstitialAd.SetDisplayListener( delegate( string adState, string adTag ) {

			if (adState.Equals("hide")) {
				showingAd = false;
				RequestInterstitial(adTag);
				MasterAudio.UnmuteEverything();
			} else if (adState.Equals("audio_starting")) {
				MasterAudio.MuteEverything();
			} else if (adState.Equals("audio_finished")) {
				MasterAudio.UnmuteEverything();
			}

		});

		HZIncentivizedAd.SetDisplayListener( delegate (string adState, string adTag ){
			if ( adState.Equals( "incentivized_result_complete" ) ) {
				VideoWatched();
			} else if (adState.Equals("audio_starting")) {
				MasterAudio.MuteEverything();
			} else if (adState.Equals("audio_finished")) {
				MasterAudio.UnmuteEverything();
			}
		} );

		// GameManager.Instance must exist by Start; paying users get no fetches and rewardAmount
		// stays 0.
		if (!GameManager.Instance.payingUser) {
			RequestVideoAd();
			RequestInterstitial("all");
			rewardAmount = GetRewardAmount();
		}
	}

	void RequestVideoAd() {
		HZIncentivizedAd.Fetch();
	}

	void RequestInterstitial(string adTag) {
		if (adTag == "all") {
			HZInterstitialAd.Fetch("after-level");
			HZInterstitialAd.Fetch("main-menu");
			HZInterstitialAd.Fetch("into-view");
		} else {
			HZInterstitialAd.Fetch(adTag);
		}
	}

	/// <summary>
	/// The type is stored even when no video is available, and only VideoWatched reads it.
	/// </summary>
	public void PlayVideoAd(RewardedVideoType type) {
		currentRewardType = type; 
		if (HZIncentivizedAd.IsAvailable()) {
			showingAd = true;
			showingRewardedAd = true;
			HZIncentivizedAd.Show(); 
		} else {
			showingRewardedAd = false;
		}
	}

	public void VideoWatched() {
		if (currentRewardType == RewardedVideoType.time) {
			//Get new reward amount
			float newRewardAmount = GetRewardAmount();
			// Passed negated so the reward shortens the current unlock time, for example by 10
			// when the lookup falls back.
			GameManager.Instance.UpdateCurrentUnlockTime(-newRewardAmount);

			// Persists only a non-zero amount that differs from the cached one.
			if(newRewardAmount != 0 && newRewardAmount != rewardAmount) {
				rewardAmount = newRewardAmount;
				ES2.Save(rewardAmount, "ads?tag=rewardAmount");
			}

		} else if (currentRewardType == RewardedVideoType.lightbulb) {
			//Just increase lightbulb count
			Unibiller.CreditBalance("solutions", 1);
			Messenger.Broadcast("UI Event", UIState.RefreshSolutionInventory);
		}

		//Let ad manager know we are done
		showingRewardedAd = false;

		//Request new video ad
		RequestVideoAd();
	}

	public bool VideoAvailable() {
		return HZIncentivizedAd.IsAvailable();
	}

	public void ShowBanner(HZBannerShowOptions options) {
		if (!GameManager.Instance.premiumPurchased) {
			HZBannerAd.ShowWithOptions(options);
		}
	}

	public void HideBanner() {
		HZBannerAd.Hide();
	}

	public void ShowInterstitial(string tag) {

		//Make sure we have instance before accessing
		if (GameManager.Instance) {
			if (GameManager.Instance.premiumPurchased || GameManager.Instance.isPaidGame) {
				return;
			}
		}

		if(InterstitialAvailable(tag)) {
			showingAd = true;
			MasterAudio.MuteEverything();
			HZInterstitialAd.ShowWithOptions(new HZShowOptions{ Tag = tag});
		}
	}

	public bool InterstitialAvailable(string tag) {
		// Needs a non-paying user with at least three sessions; at two sessions this is false
		// whatever the SDK has cached.
		if (!GameManager.Instance.payingUser && GameManager.Instance.sessionCount >= 3) {
			return HZInterstitialAd.IsAvailable(tag);
		} 
		return false;
	}

	public bool ShowingRewardedAd() {
		return showingRewardedAd;
	}

	/// <summary>
	/// Falls back to 10 when the current world or level is absent from worldTimes, for example when
	/// remote data is empty and the list has no matching entry.
	/// </summary>
	public float GetRewardAmount() {
		string worldId = GameManager.Instance.currentWorldID;
		string levelId = GameManager.Instance.unlockTimeLevelID;
		SetupRemoteData();
		for(int i = 0; i < worldTimes.Count; i++) {
			if (worldTimes[i].worldId == worldId) {
				for(int j = 0; j < worldTimes[i].levels.Count; j++) {
					if (worldTimes[i].levels[j].levelId == levelId) {
						return worldTimes[i].levels[j].timeReward;
					}
				}
			}
		}
		return 10.0f;
	}

	public float GetWaitTime(string worldId, string levelId) {
		SetupRemoteData();
		for(int i = 0; i < worldTimes.Count; i++) {
			if (worldTimes[i].worldId == worldId) {
				for(int j = 0; j < worldTimes[i].levels.Count; j++) {
					if (worldTimes[i].levels[j].levelId == levelId) {
						return worldTimes[i].levels[j].waitTime;
					}
				}
			}
		}
		return 10.0f;
	}

	public float GetWaitTime() {
		SetupRemoteData();
		string worldId = GameManager.Instance.currentWorldID;
		string levelId = GameManager.Instance.unlockTimeLevelID;
		for(int i = 0; i < worldTimes.Count; i++) {
			if (worldTimes[i].worldId == worldId) {
				for(int j = 0; j < worldTimes[i].levels.Count; j++) {
					if (worldTimes[i].levels[j].levelId == levelId) {
						return worldTimes[i].levels[j].waitTime;
					}
				}
			}
		}
		Debug.Log("AdManager: Returned default wait time");
		return 10.0f;
	}

	/// <summary>
	/// Expects a JSON object of world ids, each mapping level ids to an object with WaitTime and
	/// TimeReward; other keys are ignored and missing ones leave 0, while null or empty data leaves
	/// worldTimes unchanged.
	/// </summary>
	void SetupRemoteData () {
		remoteDataJSON = HeyzapAds.GetRemoteData();
		if (!String.IsNullOrEmpty(remoteDataJSON)) {
			Dictionary<string, object> worlds = Json.Deserialize(remoteDataJSON) as Dictionary<string, object>;

			int worldCount = 0;
			foreach(string worldId in worlds.Keys) {
				WorldItem w = new WorldItem();
				w.levels = new List<LevelItem>();
				w.worldId = worldId;

				Dictionary<string, object> levels = worlds[worldId] as Dictionary<string, object>;

				foreach(string levelId in levels.Keys) {
					LevelItem l = new LevelItem();
					l.levelId = levelId;

					Dictionary<string, object> keyValue = levels[levelId] as Dictionary<string, object>;

					foreach(string key in keyValue.Keys) {
						if(key == "WaitTime") {
							l.waitTime = Convert.ToSingle(keyValue[key]);
						} else if (key == "TimeReward") {
							l.timeReward = Convert.ToSingle(keyValue[key]);
						}
					}

					w.levels.Add(l);

				}

				// Replaces entries by position: with three existing entries and two worlds in the
				// JSON, slots 0 and 1 are overwritten and slot 2 is kept; further worlds are
				// appended.
				if (!String.IsNullOrEmpty(w.worldId) && worldCount < worldTimes.Count && worldTimes[worldCount] != null) {
					worldTimes.RemoveAt(worldCount);
					worldTimes.Insert(worldCount, w);
				} else {
					worldTimes.Add(w);
				}

				worldCount += 1;
			}
		}
	}

	/// <summary>
	/// Serializable so worldTimes can be edited in the Inspector as the starting data.
	/// </summary>
	[Serializable]
    public class WorldItem
    {
		public string worldId;
		public List<LevelItem> levels;
    }

	[Serializable]
	public class LevelItem {
		public string levelId;
		public float waitTime;
		public float timeReward;
	}

	/// <summary>
	/// Returns the raw string without updating worldTimes.
	/// </summary>
	public string GetRemoteData() {
		return HeyzapAds.GetRemoteData();
	}

	public enum RewardedVideoType {
		time,
		lightbulb
	}

}
