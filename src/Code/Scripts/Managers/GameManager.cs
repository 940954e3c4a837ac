using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;
using System;

/**
 * This is one of the components you will need to modify alot to tailor it to your game. It serves as - as the name says - the manager for the game. It is responsible for storing
 * global game variables and for gluing the parts of the game together.
 * 
 * Everytime you add a new level, it has to be added in the inspector, as the levels are stored here. Remember to fill in the information in the Medal class also.
 * As for adding a new world you have to fill in the World class.
 * 
 * This component is a singleton, singletons are a way to structure the code in e.g. Unity.
 */

public class GameManager : MonoBehaviour
{
	#region Vars
	public static GameManager Instance { get; private set; }
	
	/// <summary>
	/// Variables for keeping track of versions of the game in order to show rate prompt.
	/// </summary>
	public float versionNumber = 1.1f;
	public Vector2 showRatePopupAtLevel = new Vector2(1,4);
	public bool isPaidGame = true;
	
	private bool m_worldUnlocked;
	public bool worldUnlocked {get {return m_worldUnlocked;} set{m_worldUnlocked = value;}}
	
	private bool m_uploadAllScores;
	public bool uploadAllScores {get {return m_uploadAllScores;} set{m_uploadAllScores = value;}}
	
	//Used to determine how many stars the bonus level still needs.
	private int m_bonusLevelClickedStarsNeeded;
	public int bonusLevelClickedStarsNeeded {get {return m_bonusLevelClickedStarsNeeded;} set{m_bonusLevelClickedStarsNeeded = value;}}
	
	private int m_lastPlayedWorld;
	public int lastPlayedWorld 
	{
		get {return m_lastPlayedWorld;} set
		{
			m_lastPlayedWorld = value;
			// Every set writes to ES2 immediately, including the loads in Awake.
			ES2.Save(m_lastPlayedWorld, "settings?tag=lastPlayedWorld");
		}
	}
	
	private float m_currentGameVersion;
	public float currentGameVersion 
	{
		get {return m_currentGameVersion;} set
		{
			m_currentGameVersion = value;
			ES2.Save(m_currentGameVersion, "settings?tag=currentGameVersion");
		}
	}
	
	//Variables used to check for activated volume
	private bool m_gameAudio;
	public bool gameAudio {
		get {
			return m_gameAudio;
		} set {
			m_gameAudio = value;
			ES2.Save(m_gameAudio,"settings?tag=soundActive");
			
			if(value)
			{
				// Each set forces the master volume to full or silent, replacing any other level.
				MasterAudio.MasterVolumeLevel = 1f;
			}
			else
			{
				MasterAudio.MasterVolumeLevel = 0f;
			}
		}
	}
	private bool m_gameMusic;
	public bool gameMusic {
		get {
			return m_gameMusic;
		} set {
			m_gameMusic = value;
			ES2.Save(m_gameMusic,"settings?tag=musicActive");
			
			if(value)
			{
				MasterAudio.UnmuteAllPlaylists();
			}
			else
			{
				MasterAudio.MuteAllPlaylists();
			}
		}
	}
	
	//Variables for keeping track of purchases, purchaes is also tied to specific world levels
	private bool m_allWorldUnlockPurchased;
	public bool allWorldUnlockPurchased {
		get {
			return m_allWorldUnlockPurchased;
		} set {
			m_allWorldUnlockPurchased = value;
			ES2.Save(m_allWorldUnlockPurchased,"purchases?tag=allWorldUnlockPurchased");
		}
	}
	private bool m_premiumPurchased;
	public bool premiumPurchased {
		get {
			return m_premiumPurchased;
		} set {
			m_premiumPurchased = value;
			ES2.Save(m_premiumPurchased,"purchases?tag=premiumPurchased");
		}
	}
	private bool m_payingUser;
	public bool payingUser {
		get {
			return m_payingUser;
		} set {
			m_payingUser = value;
			ES2.Save(m_payingUser,"purchases?tag=payingUser");
		}
	}
	
	//Variables for keeping track of purchases, purchaes is also tied to specific world levels
	private int m_freeSolutionsAccuired;
	public int freeSolutionsAccuired {
		get {
			return m_freeSolutionsAccuired;
		} set {
			m_freeSolutionsAccuired = value;
			ES2.Save(m_freeSolutionsAccuired,"settings?tag=freeSolutionsAcquired");
		}
	}
	
	private int m_sessionCount;
	public int sessionCount {
		get {
			return m_sessionCount;
		} set {
			m_sessionCount = value;
			ES2.Save(m_sessionCount,"settings?tag=sessionCount");
		}
	}
	
	private int m_versionSessionCount;
	public int versionSessionCount {
		get {
			return m_versionSessionCount;
		} set {
			m_versionSessionCount = value;
			ES2.Save(m_versionSessionCount,"settings?tag=versionSessionCount");
		}
	}
	
	private int m_hasShownHintPrompt;
	public int hasShownHintPrompt {
		get {
			return m_hasShownHintPrompt;
		} set {
			m_hasShownHintPrompt = value;
			ES2.Save(m_hasShownHintPrompt,"settings?tag=hasShownHintPrompt");
		}
	}
	
	private bool m_hasRatedThisVersion;
	public bool hasRatedThisVersion {
		get {
			return m_hasRatedThisVersion;
		} set {
			m_hasRatedThisVersion = value;
			ES2.Save(m_hasRatedThisVersion,"settings?tag=hasRatedThisVersion");
		}
	}
	
	private DateTime m_rateTime;
	public DateTime rateTime {
		get {
			return m_rateTime;
		} set {
			m_rateTime = value;
			// The value is stored as a ToBinary long, and Awake reverses it with FromBinary.
			ES2.Save(m_rateTime.ToBinary(),"settings?tag=rateTime");
		}
	}
	
	[Serializable]
	public class World
	{
		#region World vars
		//Name of the world
		public string worldName;
		//Has the world been unlocked?
		public bool unlocked;
		//Stars needed to unlock world?
		public int starsToUnlock;
		//Name of the background image to show for this world
		public string worldSprite;
		#endregion
		
		#region world storage vars
		[HideInInspector]
		public string worldID;
		[HideInInspector]
		public int worldIndex;
		[HideInInspector]
		public int totalStars;
		[HideInInspector]
		public int collectedStars;
		[HideInInspector]
		public int bonusLevelCount;
		[HideInInspector]
		public int totalMedals;
		[HideInInspector]
		public int collectedMedals;
		#endregion
		
		//List of levels within
		public List<Level> levels;
	}
	
	[Serializable]
	public class Medal
	{
		//Check if there is a medal on this level
		public bool hasMedal;
		#region goalVariables
		//Used for checking stars as goal
		public bool starsAsGoal;
		public int starGoal;
		//Used for checking time as goal
		public bool timeAsGoal;
		public float timeGoal;
		//Used for checking score as goal
		public bool scoreAsGoal;
		public int scoreGoal;
		
		//Used to check condition of sliders
		public bool useSliders;
		public int sliders;
		//Used to check condition of gums
		public bool useGums;
		public int gums;
		//Used to check condition of buttons
		public bool useButtons;
		public int buttons;
		//Used to check condition of balloons
		public bool useBalloons;
		public int balloons;
		//Used to check condition of spiders
		public bool useSpiders;
		public int spiders;
		#endregion
	}
	
	[Serializable]
	public class Level
	{		
		#region Level vars
		//Name of the level scene
		public string levelID;
		//Name to display
		public string levelName;
		//Is this a bonuslevel?
		public bool isBonusLevel;
		//Number of medals needed, only increments if collected on another level.
		public int medalsNeededToUnlock;
		//Goals for collecting the medal
		public Medal medal;
		#endregion
		
		#region Level storage vars
		//Has the level been unlocked?
		[HideInInspector]
		public bool unlocked;
		[HideInInspector]
		public string levelNumber;
		[HideInInspector]
		public int collectedStars;
		[HideInInspector]
		public int highScore;
		[HideInInspector]
		public bool medalCollected;
		
		[HideInInspector]
		public bool medalSolutionPurchased;
		[HideInInspector]
		public bool solution1Purchased;
		[HideInInspector]
		public bool solution2Purchased;
		[HideInInspector]
		public bool solution3Purchased;
		
		[HideInInspector]
		public System.DateTime unlockTimeStamp;
		#endregion
	}
	private string m_currentWorldID;
	public string currentWorldID {get {return m_currentWorldID;} set{m_currentWorldID = value;}}
	
	private string m_currentLevelID;
	public string currentLevelID {get {return m_currentLevelID;} set{m_currentLevelID = value;}}
	
	private string m_unlockTimeLevelID;
	public string unlockTimeLevelID {get {return m_unlockTimeLevelID;} set{m_unlockTimeLevelID = value;}}
	
	private string m_nextLevelID;
	
	public string nextLevelID {get {return m_nextLevelID;} set{m_nextLevelID = value;}}
	
	//Number of times the current player restarts a level
	private int m_currentLevelRestarts;
	public int currentLevelRestarts
	{
		get{return m_currentLevelRestarts;} 
		set
		{
			m_currentLevelRestarts = value;
			
			int levelIndex = Instance.GetCurrentLevelIndex();
			int worldIndex = Instance.GetCurrentWorldIndex();
	
			// The offer fires on exactly the third restart. On the eighth it fires only while
			// hasShownHintPrompt is still 0. A reset to 0 matches neither.
			bool checkRestartsForHintOffer = m_currentLevelRestarts == 3 || (m_currentLevelRestarts == 8 && hasShownHintPrompt == 0);
			//No hint offer on tutorial levels
			if(levelIndex < 3 && worldIndex == 0)
			{
				return;
			}
			
			int collectedStars = Instance.worlds[worldIndex].levels[levelIndex].collectedStars;
			
			// Levels that already have three stars get no offer. With no free solutions acquired
			// the free solution popup is shown; otherwise the buy prompt is shown.
			if(checkRestartsForHintOffer && freeSolutionsAccuired == 0 && collectedStars < 3) 
			{
				//If no free solutions, show buy solution offers
				UIManager.Instance.PopIn("FreeSolution");
			} 
			else if(checkRestartsForHintOffer && collectedStars < 3)
			{
				UIManager.Instance.PopIn("BuySolutionsPrompt");
			}
		}
	}
	
	#endregion
	
	#region World Background
	private BackgroundManager m_backgroundManager;
    public BackgroundManager backgroundManager {get{return m_backgroundManager;} set{m_backgroundManager = value;}}
	#endregion
	
	#region Main Menu
	public Popup_Shop.ShopState shopState;
	
	private bool m_inMainMenu;
	/// <summary>
	/// The getter overwrites the stored value on every read. It is true exactly when a
	/// BackgroundManager is registered, so anything assigned through the setter is lost on the next
	/// read.
	/// </summary>
	public bool inMainMenu {get {if(m_backgroundManager == null){inMainMenu = false;}else{inMainMenu = true;} return m_inMainMenu;} set{m_inMainMenu = value;}}
	#endregion
	
	#region Cameras used in levels
	public EndScreenCamera endScreenCamera;
	public Camera backgroundCamera;
	#endregion
	
	#region General vars
	public GameplayManager gameplayManager;
	//An array of all the worlds including its levels.
	public List<World> worlds = new List<World>();
	
	private int totalStarsCollected;
	private int totalStars;
	
	private int totalMedalsCollected;
	private int totalMedals;
	
	private LevelManager levelmanager;
	private InternetReachabilityVerifier internetReachabilityVerifier;
	#endregion
	
	#region Initial run, setting stars and unlock status for worlds and levels, loading data from ES2
	void Awake()
	{
		// A later GameManager's Awake replaces this reference without any check.
		Instance = this;
		
		#region Setup game
		
		//Get the levelmanager in the scene
		levelmanager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
	
		//Find the InternetReachabilityVerfier in the scene
		internetReachabilityVerifier = FindObjectOfType<InternetReachabilityVerifier>();
		
		
		Resources.UnloadUnusedAssets ();
		
		// This is forced to false before the purchase defaults below read it. On a first run with
		// no saved purchases, premiumPurchased and payingUser start false whatever the inspector
		// holds.
		isPaidGame = false;
		#endregion
		
		#region Setup player settings
		//Check if, and load if sound activated
		if(ES2.Exists("settings?tag=soundActive"))
		{
			// Loading goes through the property setters, so each loaded value is saved straight
			// back and, for audio and music, applied to MasterAudio at once. On a first run the
			// defaults are written to ES2 the same way.
			gameAudio = ES2.Load<bool>("settings?tag=soundActive");
		}
		else
		{
			//If not exist, then default will be on
			gameAudio = true;
		}
		
		//Check if, and load if music activated
		if(ES2.Exists("settings?tag=musicActive"))
		{
			gameMusic = ES2.Load<bool>("settings?tag=musicActive");
		}
		else
		{
			//If not exist, then default will be on
			gameMusic = true;
		}
		
		if(ES2.Exists("settings?tag=hasShownHintPrompt"))
		{
			hasShownHintPrompt = ES2.Load<int>("settings?tag=hasShownHintPrompt");
		}
		else
		{
			hasShownHintPrompt = 0;
		}
		
		//Check if, and last world played
		if(ES2.Exists("settings?tag=lastPlayedWorld"))
		{
			lastPlayedWorld = ES2.Load<int>("settings?tag=lastPlayedWorld");
		}
		else
		{
			lastPlayedWorld = 0;
		}
		#endregion
		
		#region Purchases
		if(ES2.Exists("purchases?tag=allWorldUnlockPurchased"))
		{
			allWorldUnlockPurchased = ES2.Load<bool>("purchases?tag=allWorldUnlockPurchased");
		}
		else
		{
			allWorldUnlockPurchased = false;
		}
		
		if(ES2.Exists("purchases?tag=premiumPurchased"))
		{
			premiumPurchased = ES2.Load<bool>("purchases?tag=premiumPurchased");
		}
		else
		{
			premiumPurchased = isPaidGame;
		}
		
		if(ES2.Exists("purchases?tag=payingUser"))
		{
			payingUser = ES2.Load<bool>("purchases?tag=payingUser");
		}
		else
		{
			payingUser = isPaidGame;
		}
		
		if(ES2.Exists("settings?tag=freeSolutionsAcquired"))
		{
			freeSolutionsAccuired = ES2.Load<int>("settings?tag=freeSolutionsAcquired");
		}
		else
		{
			freeSolutionsAccuired = 0;
		}
		#endregion
		
		#region Game versioning and session count
		
		if(ES2.Exists("settings?tag=sessionCount"))
		{
			//Get previous session count, then add this session
			sessionCount = ES2.Load<int>("settings?tag=sessionCount");
			sessionCount += 1;
		}
		else
		{
			//Get previous session count, then add this session
			sessionCount = 1;
		}
		
		if(ES2.Exists("settings?tag=versionSessionCount"))
		{
			//Get previous session count, then add this session
			versionSessionCount = ES2.Load<int>("settings?tag=versionSessionCount");
			versionSessionCount += 1;
		}
		else
		{
			//Get previous session count, then add this session
			versionSessionCount = 1;
		}
		
		//Get previous game version
		if(ES2.Exists("settings?tag=currentGameVersion"))
		{
			currentGameVersion = ES2.Load<float>("settings?tag=currentGameVersion");
			// Versions compare as floats, so only a higher versionNumber counts as an update.
			// Lowering it resets nothing.
			if(versionNumber > currentGameVersion)
			{
				GameWasUpdated();
			}
		}
		else
		{
			//Game was not updated from a previous version
			currentGameVersion = versionNumber;
		}
		
		//Check if player has rated the game this version
		if(ES2.Exists("settings?tag=hasRatedThisVersion"))
		{
			hasRatedThisVersion = ES2.Load<bool>("settings?tag=hasRatedThisVersion");
		}
		else
		{
			hasRatedThisVersion = false;
		}
		
		
		//Check DateTime next
		if(ES2.Exists("settings?tag=rateTime"))
		{
			rateTime = DateTime.FromBinary(ES2.Load<long>("settings?tag=rateTime"));
		}
		else
		{
			// On a first run, the rate prompt on level completion is held back for 24 hours.
			rateTime = DateTime.UtcNow.AddHours(24);
		}
		#endregion
	}
	
	void Start () 
	{		
		#region Generate ID's, unlock data and needed stars
		for(int i = 0; i < worlds.Count; i++)
		{
			//Generate structured IDs for worlds.
			if(i < 9)
			{
				// World IDs are padded to two digits: index 0 gives "World_01" and index 9 gives
				// "World_10". currentWorldID is compared against these IDs.
				worlds[i].worldID = "World_0" + (i+1);
			}
			else 
			{
				worlds[i].worldID = "World_" + (i+1);
			}
			worlds[i].worldIndex = i;
			
			//Add stars to keep track of unlocking and world completion
			worlds[i].totalStars = worlds[i].levels.Count*3;
			totalStars += worlds[i].totalStars;
			
			//Prepare level numbers
			if(worlds[i].unlocked)
			{
				// LoadWorldInfo and LoadLevelInfo below can change these flags. The loop at the
				// end of Start therefore unlocks the first level of every unlocked world again.
				worlds[i].levels[0].unlocked = true;
			}
			
			//Load world specific info
			LoadWorldInfo(i);
			
			//Make new ID for levels based on index
			int nonBonusLevelsCount = 0;
			int bonusLevelsCount = 0;
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				//Load the levels specific info
				LoadLevelInfo(i,j);
				
				
				if(!worlds[i].levels[j].isBonusLevel)
				{
					nonBonusLevelsCount++;
					
					worlds[i].levels[j].levelNumber = nonBonusLevelsCount.ToString();
					//Write out structured ids for normal levels World#_Level_#(different levels iterate)
					if(nonBonusLevelsCount < 10 && string.IsNullOrEmpty(worlds[i].levels[j].levelID))
					{
						worlds[i].levels[j].levelID = "World" + (i+1) + "_Level_0" + nonBonusLevelsCount;
					}
					else if(string.IsNullOrEmpty(worlds[i].levels[j].levelID))
					{
						worlds[i].levels[j].levelID = "World" + (i+1) + "_Level_" + nonBonusLevelsCount;
					}
					
					//Debug Auto unlocking all previous levels
					if(DebugSettings.Instance.showDebugSettingsButton)
					{
						// This cascades in list order. A level is unlocked when the one before it
						// is unlocked and has a score, so a run of scored levels opens one level
						// past the last scored one.
						if(j-1 >= 0 && worlds[i].levels[j-1].unlocked && worlds[i].levels[j-1].highScore > 0 
						   && !worlds[i].levels[j].unlocked && !worlds[i].levels[j].isBonusLevel)
						{
							UnlockLevel(i,j);
						}
					}
				}
				else 
				{
					bonusLevelsCount ++;
					
					worlds[i].levels[j].levelNumber = bonusLevelsCount.ToString();
					//Write out structued ids for bonus levels World#_BonusLevel_#
					worlds[i].levels[j].levelID = "World" + (i+1) + "_BonusLevel_0" + bonusLevelsCount;					
				}
				
				if(worlds[i].levels[j].medal.hasMedal)
				{
					// totalMedals and totalStars only grow in Start and are never reset, so their
					// values rely on Start running once.
					totalMedals ++;
				}
			}

			worlds[i].bonusLevelCount = bonusLevelsCount;
			
			//Calculate total stars collected
			UpdateStarsCollected(i,false);
		}
		//Count medals and unlock bonus levels once every world is loaded
		UpdateMedalsCollected(); 
		
		//Unlock worlds if player have enough stars
		for(int i = 0; i < worlds.Count; i++)
		{
			// Worlds unlocked at startup get no popup and no analytics event.
			if(!worlds[i].unlocked && worlds[i].starsToUnlock <= totalStarsCollected)
			{
				UnlockWorld(i,false);
			}
		}
		
		//Unlock the first level of any unlocked World
		for(int i = 0; i < worlds.Count; i++)
		{
			if(worlds[i].unlocked && !worlds[i].levels[0].unlocked)
			{
				UnlockLevel(i,0);
			}
		}
		#endregion
	}
	#endregion
	
	#region Reset variables to be used when updating the game
	public void GameWasUpdated()
	{
		Debug.Log("Game was updated from: " + currentGameVersion + " to: " + versionNumber);
		//Reset rate call
		rateTime = DateTime.UtcNow.AddHours(24);
		versionSessionCount = 1;
		hasRatedThisVersion = false;
		currentGameVersion = versionNumber;
	}
	#endregion
	
	#region Check internet connetion
	public bool isConnectionVerified()
	{
		return internetReachabilityVerifier.status == InternetReachabilityVerifier.Status.NetVerified;
	}
	#endregion
	
	#region Check Upselling
	public bool ShouldShowRateInMainMenu()
	{
		if(!hasRatedThisVersion && versionSessionCount > 2)
			return true;
		else
			return false;
	}
	
	public bool ShouldShowRateOnLevelComplete()
	{
		if(!hasRatedThisVersion && versionSessionCount > 2 && DateTime.UtcNow > rateTime)
			return true;
		else
			return false;
	}
	#endregion
	
	#region Called upon level completion
	public void LevelCompleted(int starsCollected, int score, bool medalCollected)
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			//Check for the correct world
			if(currentWorldID == worlds[i].worldID)
			{
				// lastPlayedWorld is the zero-based world index.
				lastPlayedWorld = i;
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					//Check for the correct level based on ID
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						//If stars collected is higher than before, update level progress
						if(starsCollected > worlds[i].levels[j].collectedStars)
						{
							worlds[i].levels[j].collectedStars = starsCollected;
							// With notify true, this can unlock a world and show its popup during
							// level completion.
							UpdateStarsCollected(i,true);
						}
						
						//IF score is higher than before, update level highscore
						if(score > worlds[i].levels[j].highScore)
						{
							worlds[i].levels[j].highScore = score;
						}
						
						if(medalCollected)
						{
							worlds[i].levels[j].medalCollected = true;
							UpdateMedalsCollected();
						}
						
						//Unlock next level if not there, past any bonus levels
						int nextLevel = j+1;
						// Bonus levels are skipped because they unlock through medals. From level
						// j with two bonus levels after it, j+3 is unlocked. Nothing is unlocked
						// after the last level.
						while(nextLevel < worlds[i].levels.Count && worlds[i].levels[nextLevel].isBonusLevel)
							nextLevel++;
						if(nextLevel < worlds[i].levels.Count)
						{
							UnlockLevel(i,nextLevel);
						}
						
						//Analytics: track the completed level and the solutions used
						Analytics.CustomEvent("LevelCompleted",
											  new Dictionary<string,object> {
												{"worldIndex",i},
												{"levelIndex",j}, 
												{"solution1Used", GameManager.Instance.IsCurrentSolutionPurchased(1)}, 
												{"solution2Used", GameManager.Instance.IsCurrentSolutionPurchased(2)}, 
												{"solution3Used", GameManager.Instance.IsCurrentSolutionPurchased(3)}, 
											  });
						
						GameServiceManager.Instance.UpdateAchievementProgress();
						GameServiceManager.Instance.UpdateLeaderboardListing(i);
						
						CustomizationManager.Instance.CheckNewUnlocks();
						
						//Save level info for the current level
						SaveLevelInfo(i,j);
						break;
					}
				}
			}
		}
		
		//Setup new level push notification
		if(PushManager.Instance)
			PushManager.Instance.SetupLevelPush();
	}
	#endregion
	
	#region Clean functions unlock
	//Debug functions
	public void UnlockAllWorldsAndLevels()
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			UnlockWorld(i,false);
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				UnlockLevel(i,j);
			}
		}
	}
	
	//Unlock all the worlds, not the specific levels
	public void UnlockAllWorlds()
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			UnlockWorld(i,false);
		}
	}
	#endregion
	
	#region Current Level Variables gimmicks
	public string GetCurrentLevelID()
	{
		string displayID = string.Empty;
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				// Positions are one-based and include bonus levels: world index 1 and level index
				// 4 give "2-5". An unknown world gives "", and an unknown level gives just the
				// world number.
				displayID = displayID + (i+1).ToString();
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						displayID = displayID + "-" + (j+1);
					}
				}
			}
		}
		return displayID;
	}
	
	public string GetCurrentLevelName()
	{
		//Find correct level
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						return Language.Get(worlds[i].levels[j].levelID);
					}
				}
			}
		}
		
		return "NoNameEntered";
	}
	
	public DateTime GetCurrentUnlockTime()
	{
		
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					// Only levels of the current world are searched.
					if(unlockTimeLevelID == worlds[i].levels[j].levelID)
					{
						return worlds[i].levels[j].unlockTimeStamp;
					}
				}
			}
		}
		
		// With no match the result is now, so any countdown reads as already expired.
		return DateTime.UtcNow;
	}
	
	public bool GetMedalStatus()
	{
		//Find correct level
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						return worlds[i].levels[j].medalCollected;
					}
				}
			}
		}
		
		Debug.Log("GetMedalStatus: Failed");
		return false;
	}
	
	//Get the next level (Just returns "" if none)	
	public string GetNextLevel()
	{
		//Find correct level
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						//Return next level if not the last
						if(j < worlds[i].levels.Count-1)
						{
							//Dont't return level id, if not unlocked.
							//Do this, since the load screen will use unlock time to display countdown if no next level
							if(worlds[i].levels[j+1].unlocked)
							{
								nextLevelID = worlds[i].levels[j+1].levelID;
							}
							else {
								nextLevelID = "LASTLEVEL";
							}
						}
						else
						{
							nextLevelID = "LASTLEVEL";
						}
					}
				}
			}
		}
		
		// If the current level isn't found, nextLevelID keeps whatever it held before, which may
		// be null.
		return nextLevelID;
	}
	
	public Medal GetMedalGoals()
	{
		//Find correct level
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						return worlds[i].levels[j].medal;
					}
				}
			}
		}
		
		Debug.Log("GetMedalGoals: Couldn't find Medal");
		//Return null since object wasn't found.
		return null;
	}
	#endregion
	
	#region Getters
	public List<World> GetWorlds()
	{
		return worlds;
	}
	
	public World GetWorld()
	{
		//Default to the first world
		int worldIndex = 0;
		
		//Find correct world
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				worldIndex = i;
			}
		}
		
		// With several equal IDs the last match wins. With no match the first world is returned.
		return worlds[worldIndex];
	}
	
	public World GetWorld(string worldId)
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			if(worldId == worlds[i].worldID)
			{
				return worlds[i];
			}
    
		}               
		
		//Return first world if no world was found
		Debug.Log("GameManager: World not found");
		return worlds[0];            
	}
	
	//Get: for getting specicific world from array via index
	public World GetWorld(int worldIndex)
	{
		// Only the upper bound is checked, so the index must not be negative.
		if(worldIndex < worlds.Count)
		{
			return worlds[worldIndex];
		}
		
		return null;            
	}
	
	public Level GetLevel(string levelID)
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				if(levelID == worlds[i].levels[j].levelID)
				{
					return worlds[i].levels[j];
				}
			}
		}
		return null;
	}
	#endregion
	
	#region Level loading states
	//Load level w. scenename
	public void LoadLevel()
	{
		//Setup new level push notification
		if(PushManager.Instance)
		{
			PushManager.Instance.SetupLevelPush();
		}
		
		// This is the generated ID of the first normal level of the first world, and that level
		// loads through the intro instead.
		if(currentLevelID == "World1_Level_01")
		{
			levelmanager.LoadIntro(currentWorldID,currentLevelID);
		}
		else
		{
			levelmanager.LoadLevel(currentWorldID,currentLevelID);
		}
	}
	
	public void LoadNextLevel(bool transitionComplete)
	{
		// With false, this only starts the nextLevel transition. currentLevelID changes and the
		// level loads only on a call with true.
		if(transitionComplete)
		{
			// This can be "LASTLEVEL" when the next entry is locked or missing, and that value is
			// passed on as is.
			currentLevelID = GetNextLevel();
			levelmanager.LoadNextLevel(currentLevelID);
		}
		else 
		{
			UIManager.Instance.Transition(TransitionManager.TransitionType.nextLevel, null);
		}
	}
	
	//Load world select
	public void LoadWorldSelect()
	{
		levelmanager.LoadWorldSelect();
	}
	
	//Load level select
	public void LoadLevelSelect()
	{
		levelmanager.LoadLevelSelect();
	}
	
	//Setup for extra camera in Ingame scenes
	public void SetupIngameManagers(GameplayManager gameplayManagerRef, Camera backgroundCameraRef, EndScreenCamera endscreenCameraRef)
	{
		gameplayManager = gameplayManagerRef;
		endScreenCamera = endscreenCameraRef;
		backgroundCamera = backgroundCameraRef;
	}
	#endregion
	
	#region Stars and total stars
	public int GetStarsCollected()
	{
		return totalStarsCollected;
	}
	
	//Reset the number of stars
	public void ResetStarsCollected()
	{
		// This only clears the running total. Per-world and per-level stars stay, and the next
		// UpdateStarsCollected recomputes the sum.
		totalStarsCollected = 0;
	}
	
	public int GetMedalsCollected()
	{
		return totalMedalsCollected;
	}
	#endregion
	
	#region Shop info - OLD
	public bool IsCurrentSolutionPurchased(int type)
	{
		int worldIndex = GetCurrentWorldIndex();
		int levelIndex = GetCurrentLevelIndex();
		// Type 0 is the medal solution and 1 to 3 are the numbered solutions. Any other type logs
		// and returns false.
		if(type == 0)
		{
			return worlds[worldIndex].levels[levelIndex].medalSolutionPurchased;
		}
		else if(type == 1)
		{
			return worlds[worldIndex].levels[levelIndex].solution1Purchased;
		}
		else if(type == 2)
		{
			return worlds[worldIndex].levels[levelIndex].solution2Purchased;
		}
		else if(type == 3)
		{
			return worlds[worldIndex].levels[levelIndex].solution3Purchased;
		}

		Debug.Log("IsCurrentSolutionPurchased: Wrong solution type");
		return false;
	}
	
	public bool CurrentLevelHasSolution()
	{
		// This is the same tutorial range as the restart hint check. An unknown current level maps
		// to world 0, level 0 and also returns false.
		if(GetCurrentWorldIndex() == 0 && GetCurrentLevelIndex() <= 2)
		{
			return false;
		}
		return true;
	}
	
	public void PurchaseCurrentSolution(int type)
	{
		int worldIndex = GetCurrentWorldIndex();
		int levelIndex = GetCurrentLevelIndex();

		//Analytics custom event
		Analytics.CustomEvent("usedSolution" + type,
		                      new Dictionary<string,object> {
			{"worldIndex",worldIndex},
			{"levelIndex",levelIndex}, 
		});

		if(type == 0)
		{
			worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = true;
		}
		else if(type == 1)
		{
			worlds[worldIndex].levels[levelIndex].solution1Purchased = true;
		}
		else if(type == 2)
		{
			worlds[worldIndex].levels[levelIndex].solution2Purchased = true;
		}
		else if(type == 3)
		{
			worlds[worldIndex].levels[levelIndex].solution3Purchased = true;
		}
		
		SaveLevelInfo(worldIndex,levelIndex);
	}
	#endregion
	
	#region Get highscore/world/level index and max count of levels
	public int GetHighscore()
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				//Find correct level
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						return worlds[i].levels[j].highScore;
					}
				}
			}
		}
		
		Debug.Log("GetHighscore failed");
		return 0;
	}
	
	
	//Get total number of stars in the game
	public int GetTotalStars()
	{
		return totalStars;
	}
	
	public int GetTotalMedals()
	{
		return totalMedals;

	}
	
	//Returns the last unlocked world
	public int GetLastUnlockedWorld()
	{
		int lastUnlocked = 0;
		for(int i = 0; i < worlds.Count; i++)
		{
			// This is based on stars alone, ignoring unlocked flags and purchases. It returns the
			// highest index whose threshold is met, or 0 if none is.
			if(worlds[i].starsToUnlock <= GetStarsCollected())
			{
				lastUnlocked = i;
			}
		}
		
		
		return lastUnlocked;
	}

	//Get the current world's index
	public int GetCurrentWorldIndex()
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				return i;
			}
		}
		
		Debug.Log("GetCurrentWorldIndex failed, couldn't find world");
		// Falling back to 0 makes a missing world indistinguishable from the first one.
		return 0;
	}
	
	//Get current level's index
	public int GetCurrentLevelIndex()
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			if(currentWorldID == worlds[i].worldID)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					if(currentLevelID == worlds[i].levels[j].levelID)
					{
						return j;
					}
				}
			}
		}
		
		Debug.Log("GetCurrentLevelIndex failed, couldn't find level");
		// Likewise, a missing level reads as index 0.
		return 0;
	}
	
	//Get the highest level count, used to setup level progress sliders
	public int GetMaxLevelsOnWorld()
	{
		int maxLevelCount = 0;
		for(int i = 0; i < worlds.Count; i++)
		{
			if(worlds[i].levels.Count > maxLevelCount)
			{
				maxLevelCount = worlds[i].levels.Count;
			}
		}
		return maxLevelCount;
	}
	
	//Check if level is unlocked
	public bool IsLevelUnlocked(string levelID)
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				if(levelID == worlds[i].levels[j].levelID)
				{
					return worlds[i].levels[j].unlocked;
				}
			}
		}
		
		Debug.Log("IsLevelUnlocked failed, couldn't find level");
		return false;
	}
	
	//Check if level is unlocked
	public bool IsLevelTimeUnlocked(string levelID)
	{
		bool hasAllWorldsIAP = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");
		
		// Premium, a paid game or the unlock-all-worlds purchase bypass both the unlock flag and
		// the timer for every level.
		if(premiumPurchased || isPaidGame || hasAllWorldsIAP)
			return true;
		
		for(int i = 0; i < worlds.Count; i++)
		{
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				if(levelID == worlds[i].levels[j].levelID)
				{
					//Check if countdown timer is triggered
					if(worlds[i].levels[j].unlocked && worlds[i].levels[j].unlockTimeStamp < DateTime.UtcNow)
					{
						return true;
					} else if(TransactionManager.Instance.HasPurchasedItem("world" + (i+1))) {
						return true;
					}
					else {
						return false;
					}
				}
			}
		}
		
		return false;
	}
	
	//Unlock next level with time
	public void UpdateCurrentUnlockTime(float change)
	{
		for(int i = 0; i < worlds.Count; i++)
		{
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				if(unlockTimeLevelID == worlds[i].levels[j].levelID)
				{
					// change is in minutes, so -30 brings the unlock forward by half an hour.
					// Every level with that ID in any world is shifted and saved.
					worlds[i].levels[j].unlockTimeStamp = worlds[i].levels[j].unlockTimeStamp.AddMinutes(change);
                    SaveLevelInfo(i, j);
				}
			}
		}
		
		//Setup new level push notification
		if(PushManager.Instance)
			PushManager.Instance.SetupLevelPush();
	}
	#endregion
	
	#region Snippets to update short term game session stats
	/**
	 * Updates stats in the Game manager for this session, NOT info on level progression etc. These stats consist of collected stars & collected medals
	 */   
	#region Stars
	private void UpdateStarsCollected(int worldIndex, bool notifyUnlock)
	{
		//Update world collected stars
		int worldStarsTemp = 0;
		for(int i = 0; i < worlds[worldIndex].levels.Count;i++)
		{
			worldStarsTemp += worlds[worldIndex].levels[i].collectedStars;
		}
		//Write number to world
		worlds[worldIndex].collectedStars = worldStarsTemp;
		
		//Update global stars collected
		totalStarsCollected = 0;
		for(int i = 0; i < worlds.Count;i++)
		{
			totalStarsCollected += worlds[i].collectedStars;
		}
		
		//Check for unlocking a new World
		if(worldIndex < worlds.Count && notifyUnlock)
		{
			for(int i = worldIndex; i < worlds.Count; i++)
			{
				if(!worlds[i].unlocked && worlds[i].starsToUnlock <= totalStarsCollected)
				{
					UnlockWorld(i,notifyUnlock);
					break;
				}
			}
		}
	}
	#endregion
		
	//Update medal related events
	#region Medals
	private void UpdateMedalsCollected()
	{
		//Update total medals
		int totalMedalsTemp = 0;
		for(int i = 0; i < worlds.Count; i++)
		{
			int worldMedalsTemp = 0;
			int totalMedalsOnWorldTemp = 0;
			for(int j = 0; j < worlds[i].levels.Count; j++)
			{
				// medalCollected is counted even on levels whose medal has hasMedal false.
				if(worlds[i].levels[j].medalCollected)
				{
					totalMedalsTemp ++;
					worldMedalsTemp ++;
				}
				
				if(worlds[i].levels[j].medal.hasMedal)
				{
					totalMedalsOnWorldTemp ++;
				}
				
				//Update in worlds
				worlds[i].collectedMedals = worldMedalsTemp;
				worlds[i].totalMedals = totalMedalsOnWorldTemp;
			}
		}
		//Update global
		totalMedalsCollected = totalMedalsTemp;
		
		//Check for unlocking a new BonusLevel
		for(int i = 0; i < worlds.Count; i++)
		{
			// Bonus levels unlock only in unlocked worlds, measured against the medal total over
			// all worlds. A medalsNeededToUnlock of 0 opens the level as soon as its world is
			// unlocked.
			if(worlds[i].unlocked)
			{
				for(int j = 0; j < worlds[i].levels.Count; j++)
				{
					Level level = worlds[i].levels[j];
					if(level.isBonusLevel && !level.unlocked && totalMedalsCollected >= level.medalsNeededToUnlock)
					{
						//Report achievement progress
						if(GameServiceManager.Instance)
							GameServiceManager.Instance.BonusLevelUnlocked();
						
						//Unlock bonus level
						UnlockLevel(i,j);
					}
				}
			}
		}
	}
	#endregion
		
	//Unlocking and saving for worlds and levels
	#region Unlock and save functions for worlds and levels
	public void UnlockWorld(int worldIndex, bool notifyUnlock)
	{
		//Unlock the world
		worlds[worldIndex].unlocked = true;
		
		//Unlock the first level
		UnlockLevel(worldIndex, 0);

		//Save the world info
		SaveWorldInfo(worldIndex);
		
		//Notify unlock screen
		if(notifyUnlock)
		{
			//Notify that player has unlocked a new world
			UIManager.Instance.PopIn("WorldUnlocked", false);
			
			//Track world unlocking
			Analytics.CustomEvent("worldUnlocked",
			                      new Dictionary<string,object> {
				{"worldIndex",worldIndex},
			});
		}
	}
	
	/**
	 * Unlocks a playable level in the game and sets its unlock time.
	 */   
	private void UnlockLevel(int worldIndex, int levelIndex)
	{		
		// This is read before the flag is set, so the wait timer only starts on a level's first
		// unlock. Unlocking the level again keeps its existing timestamp.
		bool levelWasUnlocked = worlds[worldIndex].levels[levelIndex].unlocked;
		worlds[worldIndex].levels[levelIndex].unlocked = true;
		
		/**
		 * Determine time to next level, depending on what world the player has unlocked and what game it is
		 */   
		DateTime unlockTimer = DateTime.UtcNow;
		
		//Check if game has timer and it's not the first world that's been unlocked
		if(worldIndex > 0 && !premiumPurchased && !isPaidGame && !levelWasUnlocked)
		{
			//Setup wait time until next level, as given by the AdManager
			float waitMinutes = AdManager.Instance.GetWaitTime(worlds[worldIndex].worldID, worlds[worldIndex].levels[levelIndex].levelID);
			// waitMinutes is in minutes. A value of 90 puts the unlock 1.5 hours after now. The
			// first world (index 0) never gets a timer, and neither do premium or paid games.
			unlockTimer = unlockTimer.AddMinutes(waitMinutes);
			worlds[worldIndex].levels[levelIndex].unlockTimeStamp = unlockTimer;
		}
		
		//Save the current level
		SaveLevelInfo(worldIndex, levelIndex);
		
		//Check to see if the rate should be called
		if(worldIndex >= showRatePopupAtLevel.x && levelIndex >= showRatePopupAtLevel.y)
		{
			//Check to see if player should be asked to rate the game
			if(ShouldShowRateOnLevelComplete())
			{
				//Show popup
				UIManager.Instance.PopIn("RateMyGame");
			}
		}
	}
	#endregion
	#endregion
	
	#region ES2 Load and Save
	private void SaveLevelInfo(int worldIndex, int levelIndex)
	{
		//Create strings for specific world level
		string saveTag = "world" + worldIndex + "_" + levelIndex;
		
		
		// These tags must match the ones LoadLevelInfo checks. The timestamp is stored with
		// ToBinary so that FromBinary restores it with its DateTimeKind.
		using (ES2Writer writer = ES2Writer.Create(saveTag)) {
			//Save level info
			writer.Write(worlds[worldIndex].levels[levelIndex].collectedStars,"collectedStars");
			writer.Write(worlds[worldIndex].levels[levelIndex].highScore,"highScore");
			writer.Write(worlds[worldIndex].levels[levelIndex].medalCollected,"medalCollected");
			
			//Save unlock info
			writer.Write(worlds[worldIndex].levels[levelIndex].unlocked,"unlocked");
			
			//Save purchase info
			writer.Write(worlds[worldIndex].levels[levelIndex].medalSolutionPurchased,"medalSolutionPurchased");
			writer.Write(worlds[worldIndex].levels[levelIndex].solution1Purchased,"solution1Purchased");
			writer.Write(worlds[worldIndex].levels[levelIndex].solution2Purchased,"solution2Purchased");
			writer.Write(worlds[worldIndex].levels[levelIndex].solution3Purchased,"solution3Purchased");
			writer.Write(worlds[worldIndex].levels[levelIndex].unlockTimeStamp.ToBinary(),"unlockTimeStamp");
			
			//Save to disk
			writer.Save(false);
		}
	}
	
	private void SaveWorldInfo(int worldIndex)
	{
		//Create strings for specific world level
		string saveTag = "world" + worldIndex;
		
		
		using (ES2Writer writer = ES2Writer.Create(saveTag)) {
			//Save world progress
			writer.Write(worlds[worldIndex].collectedStars,"collectedStars");
			writer.Write(worlds[worldIndex].unlocked,"unlocked");
			
			//Save to disk
			writer.Save(false);
		}
	}
	
	private void LoadLevelInfo(int worldIndex, int levelIndex)
	{
		//Create strings for specific world level
		string loadTag = "world" + worldIndex + "_" + levelIndex;
		
		// Each tag is read only if present, so a save missing one keeps the current value for that
		// field.
		if(ES2.Exists(loadTag))
		{
			using (ES2Reader reader = ES2Reader.Create(loadTag)) {
				//Load level progress
				if(ES2.Exists(loadTag + "?tag=collectedStars"))
				{
					worlds[worldIndex].levels[levelIndex].collectedStars = reader.Read<int>("collectedStars");
				}
				
				
				if(ES2.Exists(loadTag + "?tag=highScore"))
				{
					worlds[worldIndex].levels[levelIndex].highScore = reader.Read<int>("highScore");
				}
				
				if(ES2.Exists(loadTag + "?tag=medalCollected"))
				{
					worlds[worldIndex].levels[levelIndex].medalCollected = reader.Read<bool>("medalCollected");
				}
				
				//Load unlock data
				if(ES2.Exists(loadTag + "?tag=unlocked"))
				{
					worlds[worldIndex].levels[levelIndex].unlocked = reader.Read<bool>("unlocked");
				}
					
				
				//Load IAP info
				if(ES2.Exists(loadTag + "?tag=medalSolutionPurchased"))
				{
					worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = reader.Read<bool>("medalSolutionPurchased");
				}
				if(ES2.Exists(loadTag + "?tag=solution1Purchased"))
				{
					worlds[worldIndex].levels[levelIndex].solution1Purchased = reader.Read<bool>("solution1Purchased");
				}
				if(ES2.Exists(loadTag + "?tag=solution2Purchased"))
				{
					worlds[worldIndex].levels[levelIndex].solution2Purchased = reader.Read<bool>("solution2Purchased");
				}
				if(ES2.Exists(loadTag + "?tag=solution3Purchased"))
				{
					worlds[worldIndex].levels[levelIndex].solution3Purchased = reader.Read<bool>("solution3Purchased");
				}
					
				if(ES2.Exists(loadTag + "?tag=unlockTimeStamp"))
				{
					worlds[worldIndex].levels[levelIndex].unlockTimeStamp = DateTime.FromBinary(reader.Read<long>("unlockTimeStamp"));
				}
				
			
			}
		}
	}
	
	private void LoadWorldInfo(int worldIndex)
	{
		//Create strings for specific world level
		string loadTag = "world" + worldIndex;
		
		if(ES2.Exists(loadTag))
		{
			using (ES2Reader reader = ES2Reader.Create(loadTag)) {
				//Load world progress
				if(ES2.Exists(loadTag + "?tag=collectedStars"))
				{
					// Start replaces this through UpdateStarsCollected, which recomputes the value
					// from the levels.
					worlds[worldIndex].collectedStars = reader.Read<int>("collectedStars");
				}
			
				// SaveWorldInfo is called only from UnlockWorld after the flag is set, so a saved
				// world flag is always true and loading never relocks a world.
				if(ES2.Exists(loadTag + "?tag=unlocked"))
				{
					worlds[worldIndex].unlocked = reader.Read<bool>("unlocked");
				}
			}
		}
	}
	#endregion
}
