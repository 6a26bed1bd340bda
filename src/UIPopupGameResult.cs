/*
 * Shows the outcome of one finished song. SetData, called right after the popup opens (as
 * UIPopupContinueGame does), stores tier, score and jewels, animates them, credits the jewels,
 * saves the song's best tier and score, and picks a song to suggest. Start then reports the ended
 * game with those stored values, so SetData must run first. The suggestion's index is used by the
 * play, ad-unlock and jewel-unlock buttons. Every exit goes through OnEventClose, which checks for
 * an interstitial ad before closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 곡 하나 게임 끝난 후 표시되는 popup
/// - 스코어, 획득 보석 숫자 애니메이션 포함
/// - 좋아요 기능
/// - 다음 곡 랜덤 추천 (구매 가능 → 광고 해제 가능 → 미플레이 무료 곡 순)
/// </summary>
public class UIPopupGameResult : Popup 
{
	public Text textMusicName;
	public Text textScore;
	public Text textBestScore;
	public GameObject iconNewBest;

	public Transform[] PosStars;
	public Transform[] PosCrowns;

	public GameObject prefabEffStar;
	public GameObject prefabEffCrown;

	public GameObject ObjIconsStar;
	public GameObject ObjIconsCrown;
	public Text textRewardJewel;

	public Toggle ToggleLikeSong;

	[Header("Recommend Next Song")]
	public GameObject objRecommendSong;
	public Text textRecommendSongTitle;
	public Text textRecommendSongComposer;
	public GameObject btnRecommedSongPlay;
	public GameObject btnRecommedSongUnlock;
	public GameObject btnRecommedSongUnlockAd;
	public Text txtRecommendSongPrice;
	public GameObject ObjRecommendSongBackPlay;
	public GameObject ObjRecommendSongBackUnlock;

	private int Tier;
	private int Score;
	private int CurBPM;
	private int RetryCount;
	private int JewelCount;
	private int HighScore;
	private int selectedRecommendSongIndex;

	public void Start ()
	{
		MonoSingleton<AppEventManager>.Inst.SendAppEventGameEnded (Tier, Score, CurBPM, RetryCount, JewelCount, HighScore, MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index + 1);
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel ((int)AppEventManager.InitialLaunchFunnelSteps._99GameEnded);
		MonoSingleton<PlayerDataManager> .Inst.SetPlayCount ();
	}

	public void SetData (int tier, int score, int jewelCount, int curBPM, int retryCount)
	{
		// Tier is capped at 5, the last crown; lower values, including -1, pass unchanged.
		Tier = Mathf.Min(tier, 5);	
		Score = score;
		CurBPM = curBPM;
		RetryCount = retryCount;
		JewelCount = jewelCount;
		// Best score before this game, read before SetHighestScore updates it, so the new-best
		// icon compares against the old value.
		HighScore = MonoSingleton<SongParser> .Inst.curMusic.HighestScore;

		MonoSingleton<LocalizingStringManager>.Inst.SetFont (textMusicName);
		MonoSingleton<LocalizingStringManager>.Inst.SetFont (textBestScore);
		
		textMusicName.text = (MonoSingleton<SongParser> .Inst.curMusic.index + 1).ToString () + ". " + MonoSingleton<SongParser> .Inst.curMusic.musicTitle;
		textBestScore.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("INFO_BEST_SCORE_HEADER") + " " + HighScore.ToString ();
		iconNewBest.SetActive (HighScore < score);

		StartCoroutine (NumberAnimation (textScore, score));
		StartCoroutine (NumberAnimation (textRewardJewel, jewelCount, "+"));
		StartCoroutine (PlayEffectTier (Tier));

		if (jewelCount > 0)
		{
			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel (jewelCount, AppEventManager.EarnedBy.Game_Reward);
		}

		// Stored tier and best score only rise: each is the max of the saved value and this
		// game's.
		MonoSingleton<SongData>.Inst.SetTier (MonoSingleton<SongParser> .Inst.curMusic.index, Mathf.Max (MonoSingleton<SongData>.Inst.listMusic [MonoSingleton<SongParser> .Inst.curMusic.index].Tier, Tier));
		MonoSingleton<SongData>.Inst.SetHighestScore (MonoSingleton<SongParser> .Inst.curMusic.index, Mathf.Max (HighScore, score));

		if (Application.platform == RuntimePlatform.Android) 
		{
			MonoSingleton<GPGSManager>.Inst.UpdateScoreRank ();
		}
		

		
		// An already liked song hides the toggle.
		if (MonoSingleton<SongParser> .Inst.curMusic.IsLike)
		{
			ToggleLikeSong.gameObject.SetActive (false);
		}

		SetRecommendSong ();
		
		// The rate prompt appears only on the third play of the session while the 'rate_it'
		// preference is still 0.
		if (AppEventManager.m_TempBox.sessionGamePlayCount == 3 && PlayerPrefs.GetInt ("rate_it", 0) == 0)
		{
			// Builds the native rate dialog through the Android utility and fills its texts from
			// localized keys.
			VoxelBusters.NativePlugins.Internal.IUtilityPlatform utilityPlatform = new VoxelBusters.NativePlugins.Internal.UtilityAndroid();
			VoxelBusters.NativePlugins.RateMyAppSettings settings = VoxelBusters.NativePlugins.NPSettings.Utility.RateMyApp;
  		 	VoxelBusters.NativePlugins.RateMyApp rateMyApp = utilityPlatform.CreateRateMyApp (settings);
			rateMyApp.ShowDialog (MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("APP_NAME"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("RATE_MESSAGE"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("RATE_BUTTON_YES"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("RATE_BUTTON_NO"));
		}
	}
	
	private void SetRecommendSong ()
	{
		// Sorts the other songs into three buckets, picked from in order. The first is locked,
		// unplayed, priced and affordable with current jewels; the second is locked and free (ad
		// unlock), whatever the play count; the third is unplayed and unlocked. A locked priced
		// song that is unaffordable or already played lands in none.
		List<int> listCanBuySongIndex = new List<int>();
		List<int> listCanUnlockSongIndex = new List<int>();
		List<int> listFreeSongIndex = new List<int>();

		Music mus;
		
		for (int i = 0; i < MonoSingleton<SongData>.Inst.listMusic.Count; i++)
		{
			// The song just played never enters a bucket.
			if (i == MonoSingleton<SongParser> .Inst.curMusic.index)
			{
				continue;
			}
			
			mus = MonoSingleton<SongData>.Inst.listMusic [i];
			
			if (mus.playCount == 0 && mus.IsLocked && mus.price > 0 && mus.price <= MonoSingleton<PlayerDataManager>.Inst.JewelCount)
			{
				listCanBuySongIndex.Add(i);
			}
			else if (mus.IsLocked && mus.price == 0)
			{
				listCanUnlockSongIndex.Add(i);
			}
			else if (mus.playCount == 0 && !mus.IsLocked)
			{
				listFreeSongIndex.Add(i);
			}
		}

		// Fallback when all buckets are empty: any song index, the current song included.
		int randSongIndex = UnityEngine.Random.Range(0, MonoSingleton<SongData>.Inst.listMusic.Count);

		if (listCanBuySongIndex.Count > 0)
		{
			// With buckets {4, 7}, {} and {1}, the pick is 4 or 7 and {1} is ignored.
			randSongIndex = listCanBuySongIndex[UnityEngine.Random.Range(0, listCanBuySongIndex.Count)];
		}
		else if (listCanUnlockSongIndex.Count > 0)
		{
			randSongIndex = listCanUnlockSongIndex[UnityEngine.Random.Range(0, listCanUnlockSongIndex.Count)];
		}
		else if (listFreeSongIndex.Count > 0)
		{
			randSongIndex = listFreeSongIndex[UnityEngine.Random.Range(0, listFreeSongIndex.Count)];
		}

		mus = MonoSingleton<SongData>.Inst.listMusic [randSongIndex];

		textRecommendSongTitle.text = mus.musicTitle;
		textRecommendSongComposer.text = mus.musicComposer;
		
		// Locked songs show the unlock background with the ad button for price 0 or the jewel
		// button otherwise; unlocked ones show play.
		if (mus.IsLocked)
		{
			ObjRecommendSongBackPlay.SetActive (false);
			ObjRecommendSongBackUnlock.SetActive (true);
			btnRecommedSongUnlockAd.SetActive (mus.price == 0);
			btnRecommedSongUnlock.SetActive (mus.price != 0);
			
		}
		else
		{
			btnRecommedSongPlay.SetActive(true);
			ObjRecommendSongBackPlay.SetActive(true);
			ObjRecommendSongBackUnlock.SetActive(false);
		}

		btnRecommedSongUnlock.SetActive (mus.IsLocked && mus.price != 0);
		btnRecommedSongUnlockAd.SetActive (mus.IsLocked && mus.price == 0);
		
		txtRecommendSongPrice.text = mus.price.ToString ();
		// Every recommend button reads its song through this index.
		selectedRecommendSongIndex = randSongIndex;
	}

	///<summary>
	/// 다시 하기
	///</summary>
	public void OnPressButtonRetry ()
	{
		SoundSFX.Play(SFXIndex.Click);

		OnEventClose ();
		// Closes with the interstitial check, then reloads the game scene behind a loading effect.
		MonoSingleton<SceneControlManager>.Inst.LoadScene (SceneType.Game, SceneChangeEffect.Loading);
	}

	/// <summary>
	/// 타이틀로 가기
	/// </summary>
	public void OnPressButtonGoToLobby ()
	{
		SoundSFX.Play(SFXIndex.Click);

		MonoSingleton<SongParser> .Inst.curMusic = null;
		
		OnEventClose ();
	}

	public override void OnEventClose ()
	{
		// The interstitial check runs before the base close on every exit: retry, lobby and
		// recommended play.
		MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD ();
		base.OnEventClose();
	}
	
	///<summary>
	/// Like을 토글
	///</summary>
	public void OnPressToggleLike (bool enabled)
	{
		// Writes the flag onto the current song, then saves the likes through SongData.
		MonoSingleton<SongParser> .Inst.curMusic.IsLike = enabled;

		SoundSFX.Play(SFXIndex.Click);

		MonoSingleton<SongData>.Inst.SaveSongLike ();
	}

	///<summary>
	/// 숫자 늘어나는 연출
	///</summary>
	private IEnumerator NumberAnimation (Text txt, int targetScore, string header = null)
	{
		int currentScore = 0;
		float lerpScoreTimeDuration = 0;

		txt.text = header != null ? header + currentScore.ToString () : currentScore.ToString ();

		// Lerp clamps its parameter at 1, and the parameter grows by 3 per second, so the count
		// reaches the target in about a third of a second. After 0.1 s the parameter is 0.3, and a
		// target of 500 shows 150. A target of 0 or less skips the loop and leaves the text at 0.
		while (currentScore < targetScore)
		{
			currentScore = (int)Mathf.Lerp (0, targetScore, lerpScoreTimeDuration);
			lerpScoreTimeDuration += Time.deltaTime * 3f;

			txt.text = header != null ? header + currentScore.ToString () : currentScore.ToString ();
			yield return null;
		}
	}

	///<summary>
	/// 달성한 티어만큼 별 획득 연출
	///</summary>
	private IEnumerator PlayEffectTier (int tier)
	{
		//soundTier
		//sfxResult1_mystery, sfxResult2_default, sfxResult3_star1, sfxResult4_star2, sfxResult5_star3, sfxResult6_crown1, sfxResult7_crown2, sfxResult8_crown3
		if (tier == -1) {
			SoundSFX.Play (SFXIndex.ResultPopupDefault);
		}

		// Tiers 0–2 light tier + 1 stars and tiers 3–5 light tier % 3 + 1 crowns, one every 0.3 s,
		// with sounds from consecutive SFXIndex values. Tier -1 shows the empty star row after the
		// default sound.
		if (tier < 3) 
		{
			ObjIconsStar.SetActive (true);
			ObjIconsCrown.SetActive (false);
			
			for (int i = 0; i < 3; i++)
			{
				if (i <= tier)
				{
					SoundSFX.Play(SFXIndex.ResultPopupStar1 + i);
					
					Instantiate (prefabEffStar, PosStars [i]);
					yield return new WaitForSeconds (0.3f);
				}
			}
		}

		else if (tier < 6) 
		{
			ObjIconsStar.SetActive (false);
			ObjIconsCrown.SetActive (true);

			for (int i = 0; i < 3; i++)
			{
				if (i <= tier % 3)
				{
					SoundSFX.Play(SFXIndex.ResultPopupCrown1 + i);

					Instantiate (prefabEffCrown, PosCrowns [i]);
					yield return new WaitForSeconds (0.3f);
				}
			}
		}
	}

	public void OnPressButtonRecommendSongPlay ()
	{
		OnEventClose ();
		SoundSFX.Play (SFXIndex.GamePlayInLobby);

		// Closes first, then parses the selected song's file with its Music entry.
		MonoSingleton<SongParser>.Inst.ParseTheSong (MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].musicFile, MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex]);
	}


    /// <summary>
    /// 광고 보고 해제하기
    /// </summary>
    public void OnPressButtonRecommendUnlockAd()
    {
		SoundSFX.Play(SFXIndex.Click);

		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == CurrentNetworkStatus.Offline)
		{
			// Offline opens the notice and unlocks nothing; otherwise the unlock runs only from
			// the reward callback.
			MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupNetworkOffline);
		}
		else
		{
			MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd
			(
				AppEventManager.AdPlacement.Song_Unlock,
				() =>
				{
					UnlockRecommendSongMusic (true);
				}
			);
		}
    }

	///<summary>
	/// 음악 구매 완료
	///</summary>
	private void UnlockRecommendSongMusic (bool isUnlockForAd)
	{
		string keyUnlockSongsCount = MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT;
		// The prefix increment stores the new count: 2 becomes 3, and 3 is saved.
		PlayerPrefsX.SetInt (keyUnlockSongsCount, ++AppEventManager.m_TempBox.UnlockedSongsCount);

		MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked
		(
			isUnlockForAd ? "AD" : "Jewel", 
			isUnlockForAd ? 0 : MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].price, 
			MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].musicTitle, 
			MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].index + 1,
			"In-game"
		);
		
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel
		(
			(int)AppEventManager.InitialLaunchFunnelSteps._08FirstTimeUnlockSong, 
			MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].index + 1, 
			MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].musicTitle, 
			MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].index + 1
		);

		// Unlocks by the song's own index field, then starts it through the recommend play path.
		MonoSingleton<SongData>.Inst.SetLock (MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].index, false);
		OnPressButtonRecommendSongPlay ();
	}


	///<summary>
	/// 젬으로 음악 잠금 해제하기
	///</summary>
	public void OnPressButtonRecommendSongUnlockJewel ()
	{
		SoundSFX.Play (SFXIndex.Click);
		
		// Charges the song's price; on failure it stores the needed-jewels reason and opens the
		// shop instead of unlocking.
		if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel (MonoSingleton<SongData>.Inst.listMusic [selectedRecommendSongIndex].price, AppEventManager.Category.Unlock_Song)) { 
			SoundSFX.Play (SFXIndex.UseJewelInLobby);
			MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect ();
			UnlockRecommendSongMusic (false);
		} 
		else {
			AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup ();
		}
	}
}
