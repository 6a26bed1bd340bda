// Stand-in for the IronSource ads SDK (IronSource.Agent, IronSourceEvents): every ad is ready and always completes.
using System;
using UnityEngine;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    /// <summary>
    /// Always true here, as is isInterstitialReady; the IronSource SDK reports false until an ad
    /// has loaded.
    /// </summary>
    public bool isRewardedVideoAvailable() { return true; }

    public void showRewardedVideo()
    {
        Debug.Log("IronSource.showRewardedVideo");
        IronSourceEvents.RewardedVideoWatched(new IronSourcePlacement());
    }

    public bool isInterstitialReady() { return true; }

    public void showInterstitial() { Debug.Log("IronSource.showInterstitial"); }
}

public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void RewardedVideoWatched(IronSourcePlacement p)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(p);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSourcePlacement
{
    internal IronSourcePlacement() { }
}
