/*
 * Binds one lobby row to a song from SongData.listMusic and handles its three buttons. Play hands
 * the song to SongParser. Unlocking goes through a reward ad, which is refused while offline, or a
 * jewel payment. Both routes end in UnlockMusic, which raises the unlocked count, sends the unlock
 * and funnel events, clears the lock in SongData and redraws the buttons. SetData must run before
 * any press, since every handler reads the music field it sets.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One song row of the lobby lists: number, title, composer, best score, and a play button or the
/// unlock button for its lock (ad when the price is 0, jewels otherwise).
/// </summary>
public class ItemListMusic : MonoBehaviour
{
    public Text textNumber;
    public Text textTitle;
    public Text textComposer;
    public Text textBestScore;
    public GameObject objButtonPlay;
    public GameObject objButtonUnlockAd;
    public GameObject objButtonUnlockJewel;
    public Text textPrice;

    private Music music;

    public void SetData(int index, UILobby.TabMenu tab)
    {
        // index is the song's position in listMusic; the row shows it one-based, so index 0 shows
        // "1".
        music = MonoSingleton<SongData>.Inst.listMusic[index];

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textTitle);
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textComposer);
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textBestScore);

        textNumber.text = (index + 1).ToString();
        textTitle.text = music.musicTitle;
        textComposer.text = music.musicComposer;
        textBestScore.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("INFO_BEST_SCORE_HEADER") + " " + music.HighestScore.ToString();

        ShowLockState();
    }

    private void ShowLockState()
    {
        // Exactly one button is shown: unlocked gives play, locked at price 0 gives the ad button,
        // and locked at any other price gives the jewel button.
        objButtonPlay.SetActive(!music.IsLocked);
        objButtonUnlockAd.SetActive(music.IsLocked && music.price == 0);
        objButtonUnlockJewel.SetActive(music.IsLocked && music.price != 0);
        textPrice.text = music.price.ToString();
    }

    public void OnPressPlay()
    {
        SoundSFX.Play(SFXIndex.GamePlayInLobby);

        MonoSingleton<SongParser>.Inst.ParseTheSong(music.musicFile, music);
    }

    ///<summary>
    /// 광고 보고 해제하기
    ///</summary>
    public void OnPressUnlockAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == CurrentNetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // The unlock happens only if AdNetworkManager invokes this callback.
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Song_Unlock, () => { UnlockMusic(true); });
        }
    }

    ///<summary>
    /// 젬으로 음악 잠금 해제하기
    ///</summary>
    public void OnPressUnlockJewel()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(music.price, AppEventManager.Category.Unlock_Song))
        {
            SoundSFX.Play(SFXIndex.UseJewelInLobby);
            MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();
            UnlockMusic(false);
        }
        else
        {
            // Stored so that the jewel shop's events report Unlock_Song as NEEDED_JEWELS_FOR_WHAT.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup();
        }
    }

    private void UnlockMusic(bool isUnlockForAd)
    {
        // Pre-increment raises the temp-box count first and saves the new value, so 4 becomes 5 in
        // both places.
        PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount);

        // An ad unlock reports a price of 0; the song number is the one-based index.
        MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked(isUnlockForAd ? "AD" : "Jewel", isUnlockForAd ? 0 : music.price, music.musicTitle, music.index + 1, "Lobby");
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._08FirstTimeUnlockSong, music.index + 1, music.musicTitle, music.index + 1);

        MonoSingleton<SongData>.Inst.SetLock(music.index, false);
        // Redraws the buttons from music's lock state after SetLock.
        ShowLockState();
    }
}
