/*
 * Builds analytics events for gameplay, ads, unlocks, jewels and purchases, and sends each one to
 * both the Facebook SDK and Appboy. Each public SendAppEvent… method follows the same path. It
 * picks a list of common parameter types and lets AppEventCommonParameters fill a new dictionary
 * from them. It then adds event-specific keys and hands the result to SendAppEvent, which stamps
 * the client version and logs it. Enum arguments become readable labels through GetLogTypeString.
 * The launch-funnel method also filters by first player, first session and the steps already
 * logged this run, which it keeps in pastStep; Start loads saved counters into the shared static
 * m_TempBox.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Other code reaches this through MonoSingleton&lt;AppEventManager&gt;.Inst, as FacebookManager
/// does; every public method returns nothing and only logs.
/// </summary>
public class AppEventManager : MonoSingleton<AppEventManager> {
	
	/// <summary>
	/// The NULL member is the one name that GetLogTypeString maps to "N/A" instead of a cleaned-up
	/// label.
	/// </summary>
	public enum NeededJewelsForWhat
	{
		Continue,
		Unlock_Song,
		Unlock_Tile,
		EndlessMode,
		NULL
	}
	/// <summary>
	/// SendAppEventJewelConsumed logs these names as CATEGORY after GetLogTypeString, so
	/// Unlock_Song is reported as "Unlock Song" and renaming a member changes the reported value.
	/// </summary>
	public enum Category
	{
		Continue,
		Unlock_Song,
		Unlock_Tile,
		EndlessMode,
		ETC
	}
	/// <summary>
	/// SendAppEventAdRewardConversionRate and SendAppEventAdRewardWatchingCompleted log these as
	/// AD_PLACEMENT via GetLogTypeString, so Song_Unlock is reported as "Song Unlock".
	/// </summary>
	public enum AdPlacement
	{
		Continue,
		Song_Unlock,
		Tile_Unlock,
		Free_Jewel,
		ETC
	}
	/// <summary>
	/// Declaration order matters, because SendAppEventAdRewardConversionRate numbers each step as
	/// its value plus one: Popup_Opened becomes "1." and Completed becomes "3.".
	/// </summary>
	public enum AdRewardReachedStep
	{
		Popup_Opened,
		Clicked_ADWatching_Button,
		Completed
	}
	/// <summary>
	/// Logged as EARNED_BY after GetLogTypeString, so Purchased_with_Real_Money is reported as
	/// "Purchased with Real Money".
	/// </summary>
	public enum EarnedBy
	{
		Purchased_with_Real_Money,
		Game_Reward,
		Reward_AD,
		ETC
	}
	/// <summary>
	/// Callers cast these to int, and the values 0 to 10 must match the keys of
	/// IntialLaunchFunnel_Steps_Dic. So _97InterstitialPlayed is 8, not 97, and inserting a member
	/// shifts every later value.
	/// </summary>
	public enum InitialLaunchFunnelSteps
	{
		_01AppLaunched,
		_02FirstGameScreenIsDisplayed,
		_03FirstTimeTouched,
		_04EnteredFirstGamePlayScreen,
		_05TouchedStartTile,
		_06FirstPlayFinished,
		_07BackToLobby,
		_08FirstTimeUnlockSong,
		_97InterstitialPlayed,
		_98GameStarted,
		_99GameEnded
	}
	
	/// <summary>
	/// PlayerPrefsX keys; Start reads the unlocked-songs, per-song play count and reward-ad count
	/// keys into m_TempBox.
	/// </summary>
	public readonly string KEY_W_Date 						= "WDate";
	public readonly string KEY_DID_PLAYER_EVER_WATCH_REWARD_AD 	= "DidPlayerEverWatchRewardAd";
	public readonly string KEY_PLAYER_TOTAL_REWARD_AD_COUNT = "PlayerTotalRewardAdCount";
	public readonly string KEY_DID_PLAYER_EVER_PAY 			= "DidPlayerEverPay";
	public readonly string KEY_UNLOCKED_SONGS_COUNT 		= "UnlockedSongsCount";
	public readonly string KEY_PLAY_COUNT_PER_SONG 			= "PlayCountPerSong";
	/// <summary>
	/// Maps the int of each InitialLaunchFunnelSteps member to its STEP label.
	/// SendAppEventInitialLaunchFunnel compares these exact strings to decide filtering and
	/// PARAMETER, so editing a label here means changing the matching literals there too.
	/// </summary>
	readonly Dictionary<int, string> IntialLaunchFunnel_Steps_Dic = new Dictionary<int, string>() 
	{
		{ 0, "01. App Launched"}, 
		{ 1, "02. First Game Screen is Displayed"}, 
		{ 2, "03. First Time Touched"}, 
		{ 3, "04. Entered First Game Play Screen"}, 
		{ 4, "05. Touched Start Tile"}, 
		{ 5, "06. First Play Finished"}, 
		{ 6, "07. Back To Lobby"}, 
		{ 7, "08. First Time Unlock Song"}, 
		{ 8, "97. Interstitial Played"},
		{ 9, "98. Game Started"}, 
		{ 10, "99. Game Ended"}
	};
	
	/// <summary>
	/// Static, so one box is shared by the whole class; Start fills it from saved preferences.
	/// </summary>
	public static AppEventTempBox m_TempBox = new AppEventTempBox();
	/// <summary>
	/// Labels of funnel steps already sent in this run. It is kept only in memory, so it starts
	/// empty on each launch; steps 97, 98 and 99 are never added.
	/// </summary>
	public List<string> pastStep = new List<string>();
	
	/// <summary>
	/// Each read passes 0 as its default, so a fresh install starts with zero unlocked songs and
	/// zero reward ads.
	/// </summary>
	void Start () {
		m_TempBox.UnlockedSongsCount = PlayerPrefsX.GetInt(KEY_UNLOCKED_SONGS_COUNT, 0);
		m_TempBox.PlayCountPerSong = PlayerPrefsX.GetIntArray(KEY_PLAY_COUNT_PER_SONG, 0, 0);
		m_TempBox.RewardAdCount = PlayerPrefsX.GetInt(KEY_PLAYER_TOTAL_REWARD_AD_COUNT, 0);
	}
	
	/// <summary>
	/// Send an app event for the Initial Launch Funnel.
	/// This Function will be called many times and there should be a FIFO system in place so that
	/// We don't log the same step twice
	/// </summary>
	public void SendAppEventInitialLaunchFunnel(int stepIndex, int param = -1,  string songTitle = "N/A", int songNumber = -1)
	{		
		// Both gates run before any parameters are built, so calls from players who are not first
		// players, or who are past their first session, never reach SendAppEvent.
		if(!MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer)
		{
			return;
		}
		// We only log for the first session
		// Because even if you are a first player, you can delete the game and reinstall it to avoid from logging
		if(!MonoSingleton<PlayerDataManager>.Inst.IsFirstSession)
		{
			return;
		}
		
		// Only these four common values are attached; the rest of the payload is set below.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.IS_SOUND_ON,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM
		};
		
		Dictionary<string, object> param_for_InitialLaunch = new Dictionary<string, object>();
		// SetCommonParamList fills the dictionary first, so any key written after it replaces a
		// same-named common value.
		AppEventCommonParameters.SetCommonParamList( param_for_InitialLaunch, paramTypeList );
		
		var stepDescriptions = string.Empty;
		// An index with no entry leaves the label empty, and that empty label then goes through
		// the same once-per-run filter as any other step.
		if(IntialLaunchFunnel_Steps_Dic.ContainsKey(stepIndex))
		{
			stepDescriptions = IntialLaunchFunnel_Steps_Dic[stepIndex];	
		}
		
		
		
		// Game start and end are dropped while TotalPlayCount is exactly 1; any other count lets
		// them through.
		if(stepDescriptions == "98. Game Started" || stepDescriptions == "99. Game Ended")
		{
			if(MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount == 1)
			{
				return;
			}
		}
		
		
		
		// Steps 97, 98 and 99 may repeat, so they skip the pastStep check. Every other label is
		// sent at most once per run, with the first call recording it in pastStep.
		if(stepDescriptions == "97. Interstitial Played" || stepDescriptions == "98. Game Started" || stepDescriptions == "99. Game Ended")
		{
			// We don't want to filter the following events.
		}
		else
		{
			if(pastStep.Contains(stepDescriptions))
			{
				return;
			}
			
			pastStep.Add(stepDescriptions);
		}
		
		param_for_InitialLaunch["STEP"] = stepDescriptions;
		
		// Only step 08 and step 97 carry the caller's param; all other steps report "N/A" and
		// ignore it.
		if(stepDescriptions == "08. First Time Unlock Song" || stepDescriptions == "97. Interstitial Played")
		{
			param_for_InitialLaunch["PARAMETER"] = param;
		}	
		else
		{
			param_for_InitialLaunch["PARAMETER"] = "N/A";	
		}
		
		
		// Seconds since PlayerDataManager's AppLaunchTime. For example, 12.7 s is logged as 12 in
		// TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS because of the int cast, while the full 12.7 goes
		// out as the value to sum.
		float elapsedTime = (float)(DateTime.UtcNow - MonoSingleton<PlayerDataManager>.Inst.AppLaunchTime).TotalSeconds;
		param_for_InitialLaunch["TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS"] = (int)elapsedTime;
		param_for_InitialLaunch["SONG_TITLE"] = songTitle;
		param_for_InitialLaunch["SONG_NUMBER"] = songNumber;
		
		
		SendAppEvent("INITIAL_LAUNCH_FUNNEL", elapsedTime, param_for_InitialLaunch);
	}
	
	
	/// <summary>
	/// Send an app event for the ad watching on the popup started.
	/// </summary>
	public void SendAppEventAdRewardConversionRate(AdPlacement placement, AdRewardReachedStep step)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
		};
		
		// A fresh dictionary is made for each call; SendAppEvent later adds VERSION_MOBILE_CLIENT
		// to it.
		Dictionary<string, object> param_for_AdReward = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_AdReward, paramTypeList );
		param_for_AdReward["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());

		// The value is 1 only for Completed, so the summed value counts completions while the
		// occurrence count includes every step.
		float completedValue = step == AdRewardReachedStep.Completed ? 1 : 0;
		// The enum is incremented, then cast: Clicked_ADWatching_Button (1) becomes "2. Clicked
		// ADWatching Button".
		param_for_AdReward["AD_COMPLETED_STEP_REACHED"] = string.Format("{0}. {1}", (int)(step+1), GetLogTypeString(step.ToString()));
		
		
		SendAppEvent("AD_REWARD_CONVERSION_RATE", completedValue, param_for_AdReward);
	}
	
	/// <summary>
	/// Send an app event for the ad rewards watching completed..
	/// </summary>
	public void SendAppEventAdRewardWatchingCompleted(AdPlacement placement)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
		};
		
		Dictionary<string, object> param_for_AdReward = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_AdReward, paramTypeList );
		param_for_AdReward["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());

		
		// No value to sum, so only occurrences and parameters are logged.
		SendAppEvent("AD_REWARD_WATCHING_COMPLETED", null, param_for_AdReward);
	}
	
	/// <summary>
	/// Send an app event for the ad interstitial watching completed.
	/// </summary>
	public void SendAppEventAdInterstitialWatchingCompleted()
	{		
		// Adds DID_PLAYER_EVER_WATCH_REWARD_AD to the same common set used by the reward-ad
		// events.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
			
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
		};
		
		Dictionary<string, object> param_for_Interstitial = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_Interstitial, paramTypeList );

		
		SendAppEvent("AD_INTERSTITIAL_WATCHING_COMPLETED", null, param_for_Interstitial);
	}
	
	/// <summary>
	/// Send an app event for the ad interstitial on the popup started.
	/// </summary>
	public void SendAppEventAdInterstitialWatchingStarted()
	{		
		// Same parameter list as the completed event, so started and completed occurrences can be
		// compared on identical fields.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
			
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
		};
		
		Dictionary<string, object> param_for_Interstitial = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_Interstitial, paramTypeList );

		
		SendAppEvent("AD_INTERSTITIAL_WATCHING_STARTED", null, param_for_Interstitial);
	}
	
	/// <summary>
	/// Send an app event for the user banner ad clicked.
	/// </summary>
	public void SendAppEventAdBannerClicked()
	{		
		// WHERE comes from the common parameters here, not from an argument.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.WHERE,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
			
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
		};
		
		Dictionary<string, object> param_for_BannerClick = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_BannerClick, paramTypeList );

		
		SendAppEvent("AD_BANNER_CLICKED", null, param_for_BannerClick);
	}
	
	
	/// <summary>
	/// Send an app event for the user game start.
	/// </summary>
	public void SendAppEventGameStarted(string songTitle, int songNumber)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_GameStart = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_GameStart, paramTypeList );

		// Reads SongParser's current song, so curMusic must be set before this call; any saved
		// HighestScore above 0 counts as cleared.
		param_for_GameStart["DID_EVER_CLEAR_BEFORE"] = (MonoSingleton<SongParser>.Inst.curMusic.HighestScore > 0) ? "YES":"NO";
		// BPM_BASE is the parsed song's bpm, which lets it be compared with BPM_FINAL in the
		// game-ended event.
		param_for_GameStart["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
		
		param_for_GameStart["SONG_TITLE"] = songTitle;
		param_for_GameStart["SONG_NUMBER"] = songNumber;
		
		param_for_GameStart["SONG_LIKE"] = MonoSingleton<SongParser>.Inst.curMusic.IsLike ? "YES" : "NO";
		
		SendAppEvent("GAME_STARTED", null, param_for_GameStart);
	}
	
	/// <summary>
	/// Send an app event for the user game ended.
	/// </summary>
	public void SendAppEventGameEnded(int tier, int score, int curBPM, int retryCount, int rewardedJewelCount, int prevHighScore, string songTitle, int songNumber)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_GameEnd = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_GameEnd, paramTypeList );

		// Tier maps to END_STATE: -1 gives "Failed", 0 to 2 give "1 Star" to "3 Star" through tier
		// + 1, and 3 or more gives "Endless Mode". Every branch assigns, so the "ETC" default is
		// never sent.
		var result = "ETC";
		if(tier == -1)
		{
			result = "Failed";	
		}
		else if(tier < 3)
		{
			result = (tier + 1) + " Star";	
		}
		else
		{
			result = "Endless Mode";	
		}
		
		param_for_GameEnd["END_STATE"] = result;
		// IS_ENDLESS_MODE is decided by its own threshold: YES for any tier of 2 or more.
		param_for_GameEnd["IS_ENDLESS_MODE"] = (tier > 1) ? "YES":"NO";
		// BPM_FINAL is the caller's current bpm at the end of play, beside the song's base bpm.
		param_for_GameEnd["BPM_FINAL"] = curBPM;
		param_for_GameEnd["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;

		param_for_GameEnd["SCORE"] = score;
		param_for_GameEnd["COUNT_CONTINUED"] = retryCount;
		param_for_GameEnd["DID_COUNTINUE"] = (retryCount > 0) ? "YES":"NO";
		param_for_GameEnd["JEWEL_REWARDED"] = rewardedJewelCount;		
		// Reports N/A when the earlier high score is 0. Otherwise it is YES only when the new
		// score is strictly higher: a previous 500 and a score of 600 gives YES, while 600 and 600
		// gives NO.
		param_for_GameEnd["IS_HIGH_SCORE"] = (prevHighScore == 0) ?"N/A":(prevHighScore < score) ?"YES":"NO";
		
		param_for_GameEnd["SONG_TITLE"] = songTitle;
		param_for_GameEnd["SONG_NUMBER"] = songNumber;
		
		// The score is the value to sum, so score totals and averages can be read per event.
		SendAppEvent("GAME_ENDED", score, param_for_GameEnd);		
	}
	
	/// <summary>
	/// Send an app event for the user game continued.
	/// </summary>
	public void SendAppEventGameContinued(int tier, int curBPM, int retryCount, string costType, int costInJewel, string songTitle, int songNumber)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,

			AppEventCommonParam.ParamType.IS_SOUND_ON,				
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_GameContinued = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_GameContinued, paramTypeList );

		// Same tier-to-label mapping as SendAppEventGameEnded; change both together to keep
		// END_STATE consistent between the two events.
		var result = "ETC";
		if(tier == -1)
		{
			result = "Failed";	
		}
		else if(tier < 3)
		{
			result = (tier + 1) + " Star";	
		}
		else
		{
			result = "Endless Mode";	
		}
		param_for_GameContinued["END_STATE"] = result;
		param_for_GameContinued["IS_ENDLESS_MODE"] = (tier > 1) ? "YES":"NO";
		// BPM_CURRENT is the speed when the player continues, not the final speed.
		param_for_GameContinued["BPM_CURRENT"] = curBPM;
		param_for_GameContinued["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
		
		param_for_GameContinued["COUNT_CONTINUED_SO_FAR"] = retryCount;
		param_for_GameContinued["COST_TYPE"] = costType;
		param_for_GameContinued["COST_IN_JEWELS"] = costInJewel;
		// Reads SongParser's current song as SendAppEventGameStarted does, so curMusic must be the
		// song being played.
		param_for_GameContinued["DID_EVER_CLEAR_BEFORE"] = (MonoSingleton<SongParser>.Inst.curMusic.HighestScore > 0) ? "YES":"NO";
		
		param_for_GameContinued["SONG_TITLE"] = songTitle;
		param_for_GameContinued["SONG_NUMBER"] = songNumber;


		SendAppEvent("GAME_CONTINUED", null, param_for_GameContinued);		
	}
	
	
	/// <summary>
	/// Send an app event for the song unlocked.
	/// </summary>
	public void SendAppEventSongUnlocked(string costType, int costInJewel, string songTitle, int songNumber, string where)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_SongUnlocked = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_SongUnlocked, paramTypeList );

		// costType is logged exactly as given; only enum arguments elsewhere go through
		// GetLogTypeString.
		param_for_SongUnlocked["COST_TYPE"] = costType;
		param_for_SongUnlocked["COST_IN_JEWELS"] = costInJewel;
		param_for_SongUnlocked["SONG_TITLE"] = songTitle;       
		param_for_SongUnlocked["SONG_NUMBER"] = songNumber;
		// WHERE comes from the caller here, and the key is not in this method's common list.
		param_for_SongUnlocked["WHERE"] = where;		
		
		SendAppEvent("SONG_UNLOCKED", null, param_for_SongUnlocked);		
	}
	
	/// <summary>
	/// Send an app event for the tile unlocked.
	/// </summary>
	public void SendAppEventTileUnlocked(string costType, int costInJewel, string tileTitle, int tileNumber)
	{		
		// Uses COUNT_UNLOCKED_TILES instead of the unlocked-songs count and leaves TILE out of the
		// common list; the unlocked tile is sent in TILE_NAME and TILE_NUMBER.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_TileUnlocked = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_TileUnlocked, paramTypeList );

		param_for_TileUnlocked["COST_TYPE"] = costType;
		param_for_TileUnlocked["COST_IN_JEWELS"] = costInJewel;
		param_for_TileUnlocked["TILE_NAME"] = tileTitle;       
		param_for_TileUnlocked["TILE_NUMBER"] = tileNumber;	
		
		SendAppEvent("TILE_UNLOCKED", null, param_for_TileUnlocked);	
	}
	
	/// <summary>
	/// Send an app event for the tile changed.
	/// </summary>
	public void SendAppEventTileChanged(int prevTileIndex , int curTileIndex)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
			AppEventCommonParam.ParamType.PLATFORM,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_TileChanged = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_TileChanged, paramTypeList );

		// Both values are tile indices as given by the caller; no name lookup is done.
		param_for_TileChanged["TILE_TYPE_BEFORE"] = prevTileIndex;
		param_for_TileChanged["TILE_TYPE_NEW"] = curTileIndex;
		
		
		SendAppEvent("TILE_CHANGED", null, param_for_TileChanged);	
	}
	
	
	/// <summary>
	/// Send an app event for the Jewel Earned.
	/// </summary>
	public void SendAppEventJewelEarned(EarnedBy earnedBy, int howManyJewels)
	{		
		// Balances before and after the event are both attached, so the change can be checked
		// against HOW_MANY_JEWELS.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,	
			
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,	
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,	
			
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL
		};
		
		Dictionary<string, object> param_for_GetJewel = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_GetJewel, paramTypeList );

		param_for_GetJewel["HOW_MANY_JEWELS"] = howManyJewels;
		param_for_GetJewel["EARNED_BY"] = GetLogTypeString(earnedBy.ToString());
		
		// The jewel count becomes the summed value, so the total jewels earned can be read from
		// this event.
		float jewelValue = howManyJewels;
		SendAppEvent("JEWEL_EARNED", jewelValue, param_for_GetJewel);
	}
	
	/// <summary>
	/// Send an app event for the spent jewels.
	/// </summary>
	public void SendAppEventJewelConsumed(Category category, int howManyJewels)
	{		
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,	
			AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,	
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY		
		};
		
		Dictionary<string, object> param_for_SpendJewel = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_SpendJewel, paramTypeList );

		// Category names pass through GetLogTypeString: EndlessMode stays "EndlessMode" because it
		// has no underscore, while Unlock_Tile becomes "Unlock Tile".
		param_for_SpendJewel["CATEGORY"] = GetLogTypeString(category.ToString());
		param_for_SpendJewel["HOW_MANY_JEWELS"] = howManyJewels;
		
		float jewelValue = howManyJewels;
		SendAppEvent("JEWEL_CONSUMED", jewelValue, param_for_SpendJewel);
	}
	
	/// <summary>
	/// Send an app event for the user payment.
	/// </summary>
	public void SendAppEventPurchases(int howManyJewels, float priceInDollar, bool isFirstPay)
	{		
		// NEEDED_JEWELS_FOR_WHAT, IS_FIRST_SESSION and PLAYER_TOTAL_REWARD_AD_COUNT appear only in
		// this event's common list.
		AppEventCommonParam.ParamType[] paramTypeList = 
		{
			AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT,
			
			AppEventCommonParam.ParamType.PLAYER_ID,	
			AppEventCommonParam.ParamType.PLATFORM,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
			AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT,
			AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
			
			AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,	
			
			AppEventCommonParam.ParamType.IS_FIRST_SESSION,	
			
			AppEventCommonParam.ParamType.IS_SOUND_ON,	
			
			AppEventCommonParam.ParamType.TILE,	
			AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,	
			AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,	
		};
		
		Dictionary<string, object> param_for_Purchase = new Dictionary<string, object>();
		AppEventCommonParameters.SetCommonParamList( param_for_Purchase, paramTypeList );
		
		
		param_for_Purchase["HOW_MANY_JEWELS"] = howManyJewels;
		param_for_Purchase["PRICE_IN_DOLLAR"] = priceInDollar;
		param_for_Purchase["IS_FIRST_TIME_PURCHASE"] = isFirstPay ? "YES":"NO";
		
		// The dollar price is the summed value, so revenue can be totalled from this event.
		float priceValue = priceInDollar;
		SendAppEvent("PURCHASES", priceValue, param_for_Purchase);
	}
	
	
	
	
	/// <summary>
	/// Sends the app event.
	/// </summary>
	/// <param name='appEventName'>
	/// App event name.
	/// </param>
	/// <param name='valueToSum'>
	/// Value to sum.
	/// This value will be used in addition to logged OCCURRENCES.
	/// You should NOT send a value here if the value is not AVERAGEABLE across all the users
	/// </param>
	public void SendAppEvent(string appEventName, float? valueToSum = null, Dictionary<string, object> parameters = null)
	{
		// Without an initialized Facebook SDK nothing is logged to either service, Appboy
		// included, so events raised before FB.Init completes are dropped.
		if (!Facebook.Unity.FB.IsInitialized) {
			return;
		}
		
		if(parameters!=null)
		{
			// Writes into the caller's dictionary, so every event from the methods above carries
			// the client version; a null dictionary is passed on as null.
			parameters["VERSION_MOBILE_CLIENT"] = GlobalSetting.ConfigData.AppContentVersion;	
		}
		
		
		// valueToSum stays null for events that only count occurrences.
		Facebook.Unity.FB.LogAppEvent( appEventName, valueToSum, parameters );
		
		// Appboy receives the same name and parameters, but not valueToSum.
		Appboy.AppboyBinding.LogCustomEvent(appEventName, parameters);
	}
	
	
	public string GetLogTypeString(string enumString)
	{
		// Exact, case-sensitive match, so only "NULL" becomes "N/A".
		if( string.Compare(enumString, "NULL") == 0)
		{
			return "N/A";	
		}
		
		// Underscores become spaces first so that the replacements below can match; Free_Jewel
		// becomes "Free Jewel".
		var cleanString = enumString.Replace('_', ' ');
		
		// To make the number look like a fraction
		cleanString = cleanString.Replace(" x ", ":");
		// After the underscore step, a name such as 2_y_3 becomes "2-3", and 2_z_3 becomes "2+3".
		cleanString = cleanString.Replace(" y ", "-");
		cleanString = cleanString.Replace(" z ", "+");
		
		return cleanString;
		
	}
}
