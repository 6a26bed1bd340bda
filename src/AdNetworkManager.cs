/*
 * Plays a rewarded video and routes the ad SDK's reward and close events to the callbacks of the
 * current show request, which are kept in fields. Handlers are attached in Awake and removed in
 * OnDestroy. A reward raises the saved total count, records that one was watched, reports the
 * placement, then runs the stored reward callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows IronSource's rewarded video. A reward is counted and reported before onRewarded runs;
/// onClosed runs when the video closes, or at once when none is ready.
/// </summary>
public class AdNetworkManager : MonoSingleton<AdNetworkManager>
{
    private AppEventManager.AdPlacement placement;
    private Action actionRewarded;
    private Action actionClosed;

    public override void Awake()
    {
        base.Awake();

        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosed;
    }

    void OnDestroy()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoAdClosed;
    }

    public void ShowRewardVideoAd(AppEventManager.AdPlacement placement, Action onRewarded, Action onClosed = null)
    {
        if (!IronSource.Agent.isRewardedVideoAvailable())
        {
            Debug.Log("Reward video is not ready.");
            if (onClosed != null)
                onClosed();
            return;
        }

        // A new request replaces the callbacks of any earlier request that has not yet closed.
        this.placement = placement;
        actionRewarded = onRewarded;
        actionClosed = onClosed;
        IronSource.Agent.showRewardedVideo();
    }

    void OnRewardedVideoAdRewarded(IronSourcePlacement ironSourcePlacement)
    {
        PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_PLAYER_TOTAL_REWARD_AD_COUNT, ++AppEventManager.m_TempBox.RewardAdCount);
        PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, true);
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardWatchingCompleted(placement);

        // The callback is taken and cleared before it runs. A repeated reward event then runs
        // nothing, and a callback that starts another show keeps that show's callback.
        var action = actionRewarded;
        actionRewarded = null;
        if (action != null)
            action();
    }

    void OnRewardedVideoAdClosed()
    {
        var action = actionClosed;
        // Closing clears the reward callback as well, so a reward event arriving after the close
        // runs nothing.
        actionRewarded = null;
        actionClosed = null;
        if (action != null)
            action();
    }
}
