/*
 * Runs the continue offer shown after a failed play. On open it shows how far the player is from
 * the next tier or from the song's best score, prices a jewel revive, and starts an eight-second
 * countdown that falls through to the lobby. The ad and jewel paths stop the countdown while an
 * ad, offline notice or jewel shop is up. They hand DecreaseTime to those as a callback, which
 * starts a fresh full countdown. Every close reports the last ad-reward step reached.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 게임 실패 후, 이어하기 팝업
/// </summary>
public class UIPopupContinueGame : Popup
{
	
	public GameObject[] ObjTierStar = new GameObject[3];
	public GameObject[] ObjTierCrown = new GameObject[3];

	public Image imgGaugeTime;				// 제한 시간 게이지
	public Text textRemainTime;				// 제한시간 숫자
	public Text textRemainScoreByNextTier;	// 다음 등급까지 필요한 점수
	public GridLayoutGroup gridLayout;		// star(3개_1), crown(3개_2) 크기 달라서 layout 강제로 바꿔줌
	public GameObject objReviveNowDesc;		// 하이스코어 도달했으나, 점수가 부족할 경우 설명 표시
	public GameObject objNewBest;
	public Text textPriceOfRevive;			// 부활 가격
	
	private Coroutine decreaseTime;
	private AppEventManager.AdRewardReachedStep adRewardReachedStep;

	/// <summary>
	/// Countdown length in seconds; the gauge drains from 1 to 0 over it.
	/// </summary>
	private float forceQuitTime = 8f;
	private int priceOfRevive = 5;
	private int basePriceOfRevive = 5;

	private void Start ()
	{
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel ((int)AppEventManager.InitialLaunchFunnelSteps._06FirstPlayFinished);

		adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

		DecreaseTime ();

		objReviveNowDesc.SetActive (false);
		
		foreach (GameObject obj in ObjTierCrown) { obj.SetActive (false); }
		foreach (GameObject obj in ObjTierStar) { obj.SetActive (false); }

		// Target tier is one above the tier reached, held to 0–5. Stars cover targets 0–2 and
		// crowns 3–5, so GameManager tier 3 gives target 4 and two crowns (4 % 3 = 1).
		int tier = Mathf.Clamp (MonoSingleton<GameManager>.Inst.tier + 1, 0, 5);
		int remainScore = MonoSingleton<SongParser>.Inst.listScoreByEachTier [tier] - MonoSingleton<GameManager>.Inst.orgScore;

		if (remainScore > 0)
		{
			MonoSingleton<LocalizingStringManager>.Inst.SetFont (textRemainScoreByNextTier);
			textRemainScoreByNextTier.text = string.Format (MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("POPUP_GAME_CONTINUE_NEED_SCORE"), remainScore);

			if (tier < 3) {
				gridLayout.cellSize = new Vector2 (130, 123);
				
				for (int i = 0; i < ObjTierStar.Length; i++) {
					if (i <= tier) {
						ObjTierStar [i].SetActive (true);
					}
				}
			} 
			else if (tier < 6) {
				gridLayout.cellSize = new Vector2 (143, 115);
				for (int i = 0; i < ObjTierCrown.Length; i++) {
					if (i <= tier % 3) {
						ObjTierCrown [i].SetActive (true);
					}
				}
			}
		}
		else
		{
			// With the next tier already reached, the text turns to the song's best. A beaten best
			// hides the count and shows the revive note; otherwise the gap to the best is shown.
			if (MonoSingleton<GameManager>.Inst.curScore > MonoSingleton<SongParser>.Inst.curMusic.HighestScore)
			{
				textRemainScoreByNextTier.transform.parent.gameObject.SetActive(false);
				objReviveNowDesc.SetActive(true);
			}
			else
			{
				MonoSingleton<LocalizingStringManager>.Inst.SetFont (textRemainScoreByNextTier);
				textRemainScoreByNextTier.text = string.Format (MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("POPUP_GAME_CONTINUE_NEED_SCORE"), MonoSingleton<SongParser>.Inst.curMusic.HighestScore - MonoSingleton<GameManager>.Inst.curScore);
				objNewBest.SetActive(true);
			}
		}

		// Each retry doubles the jewel price: retryCount 0 costs 5, 1 costs 10, 2 costs 20.
		priceOfRevive = basePriceOfRevive * (int)Mathf.Pow(2, MonoSingleton<GameManager>.Inst.retryCount);
		textPriceOfRevive.text = "x" + priceOfRevive.ToString ();
	}

	///<summary>
	/// 시간 안에 안누르면 타이틀로 복귀
	///</summary>
	private void DecreaseTime ()
	{
		// Unity's overloaded null check skips the restart once the popup is destroyed; this also
		// runs as a close callback from other popups.
		if (this != null)
			decreaseTime = StartCoroutine (processDecreaseTime ());
	}

	private IEnumerator processDecreaseTime ()
	{
		float t = forceQuitTime;
		
		while (t > 0)
		{
			t -= Time.deltaTime;
			imgGaugeTime.fillAmount = t / forceQuitTime;
			// Shows whole seconds rounded up: t = 7.4 reads 8, t = 0.2 reads 1.
			textRemainTime.text = ((int)t + 1).ToString();
			
			yield return null;
		}

		// Reached only when the countdown runs out without being stopped.
		OnPressButtonGotoLobby ();
	}

	///<summary>
	/// 타이틀로 복귀
	///</summary>
	public void OnPressButtonGotoLobby ()
	{
		OnEventClose ();

		// A new best at tier 2 or higher adds 10 jewels, before the result popup reads savedJewel.
		if (MonoSingleton<GameManager>.Inst.curScore > MonoSingleton<SongParser>.Inst.curMusic.HighestScore && MonoSingleton<GameManager>.Inst.tier >= 2) {
			MonoSingleton<GameManager>.Inst.SaveJewel (10);
		}
	
		UIPopupGameResult popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
		popup.SetData (MonoSingleton<GameManager>.Inst.tier, MonoSingleton<GameManager>.Inst.curScore, MonoSingleton<GameManager>.Inst.savedJewel, (int)MonoSingleton<GameManager>.Inst.curBPM, MonoSingleton<GameManager>.Inst.retryCount);

		MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD ();
		MonoSingleton<SceneControlManager>.Inst.LoadScene (SceneType.Lobby);
	}

    /// <summary>
    /// 광고 보고 게임 계속하기
    /// </summary>
    public void OnPressButtonReviveForAD()
    {
		SoundSFX.Play(SFXIndex.Click);

		if (decreaseTime != null)
		{
			StopCoroutine(decreaseTime);
		}

		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == CurrentNetworkStatus.Offline)
		{
			// The countdown stays stopped until the notice closes and DecreaseTime restarts it.
			MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupNetworkOffline, null, null, DecreaseTime);
		}
		else
		{
			// Recorded before the ad, so a close without a finished ad reports the clicked step.
			adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;

			MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd
			(
				AppEventManager.AdPlacement.Continue,
				() =>
				{
					Revive(true);
				},
				DecreaseTime
			);
		}
    }

    /// <summary>
    /// 광고보기가 아닌 보석으로 부활하기
    /// </summary>
    public void OnPressButtonReviveForJewel()
    {
		SoundSFX.Play(SFXIndex.Click);
		
		if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel (priceOfRevive, AppEventManager.Category.Continue)) {
			SoundSFX.Play(SFXIndex.UseJewelInGame);
			MonoSingleton<GameManager>.Inst.StartCoroutine (MonoSingleton<GameManager>.Inst.PlayEffectDecreaseJewel ());
			Revive (false);
		}
		else {
			AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Continue;
			// The shop gets DecreaseTime as its close callback, and the countdown is stopped while
			// it is open.
			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup (DecreaseTime);
			if (decreaseTime != null) {
				StopCoroutine (decreaseTime);
			}
		}
    }

	///<summary>
	/// 부활하기
	///</summary>
	private void Revive (bool isReviveForAd)
	{
		OnEventOK ();

		MonoSingleton<AppEventManager>.Inst.SendAppEventGameContinued
		(
			MonoSingleton<GameManager>.Inst.tier,
			(int)MonoSingleton<GameManager>.Inst.curBPM,  
			MonoSingleton<GameManager>.Inst.retryCount,
			isReviveForAd ? "AD" : "Jewel",
			isReviveForAd ? 0 : priceOfRevive,
			MonoSingleton<SongParser>.Inst.curMusic.musicTitle,
			MonoSingleton<SongParser>.Inst.curMusic.index + 1
		);
		
		// Set between OnEventOK and OnEventClose, so the close reports a completed ad.
		if (isReviveForAd) {
			adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;
		}

		OnEventClose ();
	}

	public override void OnEventClose ()
	{
		base.OnEventClose ();

		// Sent on every close, including the timeout path to the lobby.
		MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate
		(
			AppEventManager.AdPlacement.Continue, 
			adRewardReachedStep
		);
	}
}
