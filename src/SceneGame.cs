using System.Collections;
using UnityEngine;

public class SceneGame : SceneClass
{
	private GameObject ObjPoolGame = null;
	public GameObject PrefabGamePool = null;

	public override void Awake()
	{
		base.Awake();


		// A fresh pool is made for each game scene and destroyed in OnSceneHideEnd.
		this.ObjPoolGame = Instantiate (this.PrefabGamePool);
	}

	public override IEnumerator OnSceneShow()
	{
		// The funnel's game play screen step is sent each time the game scene shows.
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel ((int)AppEventManager.InitialLaunchFunnelSteps._04EnteredFirstGamePlayScreen);
		return base.OnSceneShow();
	}

	public override void OnSceneHideEnd()
	{
		if (this.ObjPoolGame)
		{
			Destroy (this.ObjPoolGame);
		}
	}
}
