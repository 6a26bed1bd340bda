/*
 * Runs the lobby's show and hide steps. On show it opens one-time popups, sends a launch funnel
 * event chosen by the previous scene, and restores the scroll positions that the hide step saved.
 */
using System.Collections;
using UnityEngine;

public class SceneLobby : SceneClass
{
	private readonly string KEY_GDPR_NOTICE = "GDPRNotice";

	public UILobby uiLobby;

	/// <summary>
	/// These flags are static, so each popup opens at most once per run of the app, not once per
	/// lobby visit, and never for a first-time player.
	/// </summary>
	private static bool doCrossPromotion = true;
	private static bool doUpdatedInfo = true;

	public void Start()
	{
	}

    public override void OnSceneHideStart()
    {
        base.OnSceneHideStart();

		this.uiLobby.SavePositionScrollRects ();
    }

	public override IEnumerator OnSceneShow()
    {
		if (doCrossPromotion && MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer == false) 
		{
			doCrossPromotion = false;
			MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupCrossPromotion);
		}

		if (doUpdatedInfo && MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer == false) 
		{
			doUpdatedInfo = false;

			string prevAppVersion = PlayerPrefs.GetString ("PrevAppVersion", string.Empty);
			// The stored version is written below on every show, so this popup appears only on a
			// show where no earlier version had been saved.
			if (prevAppVersion == string.Empty)
			{
				var ui = MonoSingleton<PopupManager> .Inst.Open (PopupType.PopupSomethingNew) as UIPopupSomethingNew ;
				MonoSingleton<LocalizingStringManager>.Inst.SetLangValue (ui.TextDesc, "POPUP_UPDATED_V_1_3_0");
			}
		}
		// Zero means the notice was never accepted. CheckGDPRNotice is handed to the popup as its
		// callback and stores 1.
		if (PlayerPrefsX.GetInt (this.KEY_GDPR_NOTICE, 0) == 0)
		{
			MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupGDPR, null, null, CheckGDPRNotice);
		}
		PlayerPrefs.SetString ("PrevAppVersion", "1.3.0");

		// Back To Lobby when coming back from a game, First Game Screen otherwise.
		if (MonoSingleton<SceneControlManager>.Inst.OldSceneType == SceneType.Game)
		{
			MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel ((int)AppEventManager.InitialLaunchFunnelSteps._07BackToLobby);	
		}
		else
		{
			MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel ((int)AppEventManager.InitialLaunchFunnelSteps._02FirstGameScreenIsDisplayed);	
		}

		this.uiLobby.SetPositionScrollRects ();



        return base.OnSceneShow();
    }
            
	void CheckGDPRNotice()
	{
		PlayerPrefsX.SetInt (this.KEY_GDPR_NOTICE, 1);
	}

}
