/*
 * SceneClass registers itself in Awake as the current scene and gives subclasses virtual show and
 * hide hooks to override. SceneFirstLoad sets up the app, waits three seconds and then loads the
 * lobby.
 */
using Soltario;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneClass : MonoBehaviour
{
	public bool DontDestroyAtSceneChange = false;

	virtual public void Awake()
	{
		MonoSingleton<SceneControlManager>.Inst.CurrentScene = this;
	}

	virtual public IEnumerator OnSceneShow()
	{
		yield return null;
	}

	virtual public void OnSceneHideStart()
	{
	}

	virtual public void OnSceneHideEnd()
	{
	}
}

public class SceneFirstLoad : SceneClass
{
    void Start()
	{
        MonoSingleton<SceneControlManager>.Inst.CurrentSceneType = SceneType.FirstLoad;
		this.SetFirst();
		this.StartCoroutine (this.ShowTitle ());
    }

	private void SetFirst()
	{
		Application.targetFrameRate = GlobalSetting.FPS ;
		GlobalSetting.LoadConfigData ();



		// 웰컴 데이트 (첫 실행 시각) 저장
		if (PlayerPrefsX.GetInt (MonoSingleton<AppEventManager>.Inst.KEY_W_Date, 0) == 0)
		{
			// A stored 0 means no timestamp has been saved yet, so the first-launch time is
			// written once and kept on later launches.
			PlayerPrefsX.SetInt (MonoSingleton<AppEventManager>.Inst.KEY_W_Date, Utils.ConvertToTimestamp (System.DateTime.UtcNow));
		}
	}

	private IEnumerator ShowTitle()
	{
		yield return new WaitForSeconds (3f);
		MonoSingleton<SceneControlManager>.Inst.LoadScene (SceneType.Lobby);

		if (Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt ("FirstGoogleLogin", 0) == 0)
		{
			// The flag is set before Login runs, so the automatic login is attempted only on the
			// first such pass, whatever its result.
			PlayerPrefs.SetInt ("FirstGoogleLogin", 1);
			MonoSingleton<GPGSManager>.Inst.Login ();
		}
	}
}
