/*
 * Ad-only form of the jewel shop that shows the current jewel count and lets the player watch a
 * reward video. When the video completes it plays one effect and credits itemAd.jewelCount.
 * adRewardReachedStep moves from Popup_Opened to Clicked_ADWatching_Button to Completed and is
 * sent with the close event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupJewelShopFree : Popup
{
    public Text textCurJewel;
    public ItemJewelShop itemAd;
    public GameObject effPurchaseJewel;
    private AppEventManager.AdRewardReachedStep adRewardReachedStep;

    private void Start()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        CurrentNetworkStatus networkStatus = MonoSingleton<IRVManager>.Inst.CurrentNetStatus;

        // Only the Offline status blocks the ad; any other status goes on to show it.
        if (networkStatus == CurrentNetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;

            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, PurchaseJewelWithAd);
        }
    }

    private void PurchaseJewelWithAd()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;

        StartCoroutine(PlayPurchaseEffect(0, itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
    }


    private IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();

        effPurchaseJewel.SetActive(true);

        float duration = 1f;

        // The only caller passes 0, so the jewels are credited after 1 s and the effect hides
        // 1.083 s after that.
        switch (index)
        {
            case 2:
                duration = 1.083f;
                break;

            case 3:
                duration = 1.417f;
                break;
        }

        yield return new WaitForSeconds(duration);

        // PlayerDataManager adds the jewels partway through the effect, and the label is then
        // refreshed from its new total.
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        // effect duration - ANI_Shop_Gem_PurchaseSuccess04 (Effect Total Play Time)
        yield return new WaitForSeconds(2.083f - duration);

        effPurchaseJewel.SetActive(false);
    }

    public override void OnEventClose()
    {
        base.OnEventClose();

        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, adRewardReachedStep);
    }
}
