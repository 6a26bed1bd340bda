/*
 * Jewel shop popup that fills the paid items' price labels from IAPManager and starts either a
 * real-money purchase or a reward video. On success it plays a purchase effect that credits the
 * jewels partway through and refreshes the shown count. The purchase callbacks rely on
 * buyingItemIndex, which is set only after BuyProduct reports success. adRewardReachedStep records
 * how far the ad flow got and is sent when the popup closes. The restore button is hidden in
 * Start, and OnPressRestorePurchase asks for confirmation in a simple popup before calling
 * RestorePurchases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupJewelShop : Popup
{
    public Text textCurJewel;
    /// <summary>
    /// itemNormal[i] pairs with IAP product i and with effect i + 1; effPurchaseJewel[0] is the ad
    /// effect, so effPurchaseJewel needs one more entry than itemNormal.
    /// </summary>
    public ItemJewelShop[] itemNormal = new ItemJewelShop[3];
    public ItemJewelShop itemAd;
    public GameObject[] effPurchaseJewel = new GameObject[4];
    public GameObject ObjIOSRestorePurchaseButton;
    /// <summary>
    /// Holds -1 until a purchase starts; SuccessPurchase indexes itemNormal with it, so it must be
    /// set before any success callback arrives.
    /// </summary>
    private int buyingItemIndex = -1;
    private AppEventManager.AdRewardReachedStep adRewardReachedStep;

    private void Start()
    {
        ObjIOSRestorePurchaseButton.SetActive(false);

        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        for (int i = 0; i < itemNormal.Length; i++)
        {
            Product product = MonoSingleton<IAPManager>.Inst.GetProduct(i);

            // Items with no product returned keep whatever price label the prefab had.
            if (product != null)
            {
                itemNormal[i].textJewelPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
            }
        }
    }

    public void OnPressPurchaseButton(int index)
    {
        SoundSFX.Play(SFXIndex.Click);

        CurrentNetworkStatus networkStatus = MonoSingleton<IRVManager>.Inst.CurrentNetStatus;



        if (networkStatus == CurrentNetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // The loading indicator stays up until SuccessPurchase or OnPurchaseFailed hides it;
            // if BuyProduct returns false, neither the loading indicator nor the index is set.
            bool success = MonoSingleton<IAPManager>.Inst.BuyProduct(index, SuccessPurchase, OnPurchaseFailed);

            if (success)
            {
                MonoSingleton<UIManager>.Inst.ShowLoading();
                buyingItemIndex = index;
            }
        }
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        CurrentNetworkStatus networkStatus = MonoSingleton<IRVManager>.Inst.CurrentNetStatus;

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

    private void SuccessPurchase(PurchaseEventArgs e = null)
    {
        bool firstOnly = false;

        // firstOnly is true only for the first successful purchase recorded in this device's
        // PlayerPrefs flag.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            firstOnly = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        // The effect index is shifted by one because slot 0 belongs to the ad reward.
        StartCoroutine(PlayPurchaseEffect(buyingItemIndex + 1, itemNormal[buyingItemIndex].jewelCount, AppEventManager.EarnedBy.Purchased_with_Real_Money));

        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(itemNormal[buyingItemIndex].jewelCount, itemNormal[buyingItemIndex].jewelPrice, firstOnly);
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }

    private IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();

        effPurchaseJewel[index].SetActive(true);

        float duration = 1f;

        // Delay before the jewels are credited: 1 s for effects 0 and 1, 1.083 s for effect 2 and
        // 1.417 s for effect 3.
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

        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        // effect duration - ANI_Shop_Gem_PurchaseSuccess04 (Effect Total Play Time)
        yield return new WaitForSeconds(2.083f - duration);

        // In every case the effect hides 2.083 s after it was shown; e.g. index 3 credits at 1.417
        // s and then waits 0.666 s more.
        effPurchaseJewel[index].SetActive(false);
    }

    public override void OnEventClose()
    {
        base.OnEventClose();

        SoundSFX.Play(SFXIndex.Click);

        // Reports the furthest ad step reached: Popup_Opened, Clicked_ADWatching_Button or
        // Completed.
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, adRewardReachedStep);
    }

    public void OnPressRestorePurchase()
    {
        SimplePopup.SimplePopupManager.Instance.CreatePopup(LocalizingStringManager.Inst.GetLangValue("ASK_POPUP_IOS_RESTORE_PURCHASE_MESSAGE"));
        
        SimplePopup.SimplePopupManager.Instance.AddButton("Yes", OnPressRestorePurchaseOKButton);
        SimplePopup.SimplePopupManager.Instance.AddButton("No", () => { Debug.Log("clicked on no"); });
        SimplePopup.SimplePopupManager.Instance.ShowPopup();

    }

    private void OnPressRestorePurchaseOKButton()
    {
        MonoSingleton<IAPManager>.Inst.RestorePurchases();
    }
    
}
