using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One member per Popup screen; each names the prefab in PopupManager.listPopupPrefab.
/// </summary>
public enum PopupType
{
    PopupTutorial,
    PopupGameResult,
    PopupContinueGame,
    PopupCrossPromotion,
    PopupSomethingNew,
    PopupJewelShop,
    PopupJewelShopFree,
    PopupNetworkOffline,
    PopupQuitGame,
    PopupCredit,
    PopupGDPR,
    PopupRewardAd,
    PopupInterstitialAd
}

/// <summary>
/// Opens popups under itself. It lives for the whole run, so a popup opened just before a scene
/// load (the game result) stays up in the next scene.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    public List<Popup> listPopupPrefab;

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public Popup Open(PopupType type, Action ok = null, Action cancel = null, Action close = null)
    {
        var prefab = listPopupPrefab.Find(p => p.name == type.ToString());
        var obj = Instantiate(prefab.gameObject, transform);
        obj.SetActive(true);

        var popup = obj.GetComponent<Popup>();
        popup.SetAction(ok, close);
        return popup;
    }
}
