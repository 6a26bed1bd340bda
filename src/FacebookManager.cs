/*
 * Initializes the Facebook SDK when the singleton wakes and logs the first launch-funnel step once
 * initialization succeeds. Because AppEventManager drops events until the SDK is ready, that step
 * is sent from the callback. On each resume it reactivates the app, initializing first if needed.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoSingleton<FacebookManager> {
	
	public override void Awake()
	{
		base.Awake ();
		
		if (!FB.IsInitialized) 
		{
			FB.Init( InitCallback, OnHideUnity );
		} 
		else 
		{
			FB.ActivateApp();
		}
	}
	
	void InitCallback ()
	{
		FB.ActivateApp();

		if (FB.IsInitialized) 
		{
			MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._01AppLaunched );
		} 
		else 
		{
			Debug.Log( "Failed to Initialize the Facebook SDK");
		}
	}
	
	void OnApplicationPause (bool pauseStatus) 
	{
		if (!pauseStatus) 
		{
			if (FB.IsInitialized) 
			{
				FB.ActivateApp();
			}
			else 
			{
				FB.Init(delegate { FB.ActivateApp(); });
			}
		}
	}
	
	void OnHideUnity (bool isGameShown) 
	{
		
	}
	
}
