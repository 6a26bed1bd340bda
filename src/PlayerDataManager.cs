/*
 * Holds player progress and settings in memory and saves each change right away, through
 * PlayerPrefsX or, for the device id, PlayerPrefs. Start loads saved values with defaults of 25
 * jewels, tile index 1, sound on and play count 0, marks the first run, and grants the day-one
 * "new" badge once. Jewel count and tile index live in ObscuredInt fields exposed as plain ints
 * with private setters, so changes go through IncreaseJewel, DecreaseJewel and SetTileIndex, which
 * persist them. CheckInterstitalAD compares an externally incremented play counter with a cycling
 * threshold and retries on the next call when no ad is ready.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    private ObscuredInt jewelCount;
    public int JewelCount
    {
        get { return jewelCount; }
        private set { jewelCount = value; }
    }
    
    private ObscuredInt tileIndex;
    public int TileIndex
    {
        get { return tileIndex; }
        private set { tileIndex = value; }
    }

    public int TotalPlayCount = 0;

    public bool IsOnSoundEffect = true;
    public bool IsFirstPlayer = true;
    public bool IsFirstSession = true;

    private bool isUnlockAfterDay1 = false;
    public bool ShowNewBadge = false;
    public readonly System.DateTime AppLaunchTime = System.DateTime.UtcNow;
    public readonly int SessionTimeMinute = 30;
    public int PlayCountForInterstitialAd;
    /// <summary>
    /// With {3, 3, 3} an ad is due every three plays; interstitalAdIndex cycles 0, 1, 2, 0.
    /// </summary>
    private int[] interstitialAdCheckPlayCount = { 3, 3, 3 };
    private int interstitalAdIndex = 0;
    /// <summary>
    /// Set when an ad was due but not ready, so the next call tries again without waiting for more
    /// plays.
    /// </summary>
    private bool forceInterstitial = false;

    private readonly string KEY_DEVICE_ID = "Device";
    private readonly string KEY_JEWEL = "JewelCount";
    private readonly string KEY_TILE_INDEX = "TileIndex";
    private readonly string KEY_OPTION_SOUND_EFFECT = "SoundEffect";
    private readonly string KEY_FIRST_PLAY = "FirstPlay";
    private readonly string KEY_PLAY_COUNT = "PlayCount";
    public readonly string KEY_IS_TUTORIAL_SHOWN = "IsTutorialShown";
    private readonly string KEY_IS_UNLOCK_AFTER_DAY1 = "IsUnlockAfterDay1";

    private string deviceID = string.Empty;

    private void Start()
    {
        JewelCount = PlayerPrefsX.GetInt(KEY_JEWEL, 25);
        TileIndex = PlayerPrefsX.GetInt(KEY_TILE_INDEX, 1);
        IsOnSoundEffect = PlayerPrefsX.GetBool(KEY_OPTION_SOUND_EFFECT, true);
        // The sound manager takes the inverse because its flag means effects are off.
        SoundManager.Instance.offTheSFX = !IsOnSoundEffect;

        TotalPlayCount = PlayerPrefsX.GetInt(KEY_PLAY_COUNT, 0);
        // A missing key or a stored 1 means first play. MarkFirstPlay then writes 0, so the next
        // launch reads false, while IsFirstSession keeps this launch's value.
        IsFirstPlayer = PlayerPrefsX.GetInt(KEY_FIRST_PLAY, 1) == 1;
        IsFirstSession = IsFirstPlayer;
        MarkFirstPlay();

        // Check NEW state
        isUnlockAfterDay1 = PlayerPrefsX.GetBool(KEY_IS_UNLOCK_AFTER_DAY1, false);
        // Runs at most once per install: after the flag is saved as true, later launches skip it.
        if (!isUnlockAfterDay1 && AppEventCommonParameters.GetDurationAfterAccountCreated() >= 1)
        {
            ShowNewBadge = true;
            isUnlockAfterDay1 = true;
            PlayerPrefsX.SetBool(KEY_IS_UNLOCK_AFTER_DAY1, isUnlockAfterDay1);
        }
    }

    public void CloudStoredData()
    {
    }

    public void CheckInterstitalAD()
    {
        // Trace: with a count of 3 at index 0, the count resets to 0 and the index moves to 1. If
        // no ad is ready, forceInterstitial makes the next call retry without resetting the count
        // or advancing the index again.
        if (forceInterstitial || PlayCountForInterstitialAd >= interstitialAdCheckPlayCount[interstitalAdIndex])
        {
            if (forceInterstitial == false)
            {
                PlayCountForInterstitialAd = 0;

                if (++interstitalAdIndex == interstitialAdCheckPlayCount.Length)
                    interstitalAdIndex = 0;
            }

            Debug.Log("Show Interstital");
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
                forceInterstitial = false;
            }
            else
            {
                Debug.Log("can't be ready.");
                forceInterstitial = true;
            }
        }
    }

    public void MarkFirstPlay()
    {
        if (IsFirstPlayer)
            PlayerPrefsX.SetInt(KEY_FIRST_PLAY, 0);
    }

    public void SetOptionSoundOnOff()
    {
        PlayerPrefsX.SetBool(KEY_OPTION_SOUND_EFFECT, IsOnSoundEffect);
    }

    public void IncreaseJewel(int incJewel, AppEventManager.EarnedBy earnedBy = AppEventManager.EarnedBy.ETC)
    {
        // The balance before the change is put in the shared event box before the event is sent.
        AppEventManager.m_TempBox.jewelBalanceBeforeEvent = this.JewelCount;

        this.JewelCount += incJewel;
        PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);

        AppEventManager.Inst.SendAppEventJewelEarned(earnedBy, incJewel);
    }

    public bool DecreaseJewel(int decJewel, AppEventManager.Category category = AppEventManager.Category.ETC)
    {
        // An equal balance is enough: 5 jewels and a cost of 5 return true and leave 0. A larger
        // cost returns false with nothing changed or sent.
        if (JewelCount >= decJewel)
        {
            AppEventManager.m_TempBox.jewelBalanceBeforeEvent = JewelCount;

            this.JewelCount -= decJewel;
            PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);

            AppEventManager.Inst.SendAppEventJewelConsumed(category, decJewel);
            return true;
        }

        return false;
    }

    public void SetTileIndex(int index)
    {
        TileIndex = index;
        PlayerPrefsX.SetInt(KEY_TILE_INDEX, TileIndex);
    }
    
    /// <summary>
    /// Saves TotalPlayCount as it stands; callers change the public field directly.
    /// </summary>
    public void SetPlayCount()
    {
        PlayerPrefsX.SetInt(KEY_PLAY_COUNT, TotalPlayCount);
    }

    /// <summary>
    /// Reads in order from the cached value, then the saved key, then
    /// SystemInfo.deviceUniqueIdentifier, and saves the last so later calls return the same stored
    /// id.
    /// </summary>
    public string GetDeviceID()
    {
        if (string.IsNullOrEmpty(deviceID) == true)
            deviceID = PlayerPrefs.GetString(KEY_DEVICE_ID, string.Empty);

        if (string.IsNullOrEmpty(deviceID) == true)
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString(KEY_DEVICE_ID, deviceID);
        }

        return deviceID;
    }

    public void OpenJewelShopPopup(System.Action _actionCloseEvent = null)
    {
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupJewelShop, null, null, _actionCloseEvent);
    }
}
