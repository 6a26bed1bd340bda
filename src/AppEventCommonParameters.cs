/*
 * Fills a caller-owned dictionary with parameters that app events share. SetCommonParamList walks
 * the requested ParamType values, asks GetValue for each, and stores each result under the
 * member's name. GetValue reads live state from manager singletons and PlayerPrefs. It also reads
 * values that other code keeps in AppEventManager.m_TempBox between calls, so those fields must be
 * set before the list is filled. Flags go out as "YES"/"NO" strings and counts as boxed ints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values the app events carry between calls; AppEventManager.m_TempBox is the one box.
/// </summary>
public class AppEventTempBox
{
    /// <summary>
    /// Reported as SESSION_COUNT_PLAY; GetValue only reads it.
    /// </summary>
    public int sessionGamePlayCount;
    /// <summary>
    /// Must hold the balance from before the jewel change; PLAYER_JEWEL_BALANCE_AFTER_EVENT instead
    /// reads PlayerDataManager.JewelCount live.
    /// </summary>
    public int jewelBalanceBeforeEvent;
    /// <summary>
    /// Stays NULL, and is reported under that name, until code sets a reason, as ItemListMusic does
    /// when a jewel unlock fails.
    /// </summary>
    public AppEventManager.NeededJewelsForWhat jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;
    /// <summary>
    /// ItemListMusic.UnlockMusic raises it and saves the new value in PlayerPrefs.
    /// </summary>
    public int UnlockedSongsCount;
    public int[] PlayCountPerSong = new int[0];
    /// <summary>
    /// Reported as PLAYER_TOTAL_REWARD_AD_COUNT.
    /// </summary>
    public int RewardAdCount;
}

public static class AppEventCommonParam
{
    /// <summary>
    /// Member names become the dictionary keys through ToString, so renaming a member renames the
    /// key that is sent.
    /// </summary>
    public enum ParamType
    {
        PLAYER_ID,
        PLATFORM,
        PLAYER_TOTAL_PLAY_COUNT,
        SESSION_COUNT_PLAY,
        PLAYER_DAYS_SINCE_INSTALL,
        PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        PLAYER_JEWEL_BALANCE_AFTER_EVENT,
        IS_SOUND_ON,
        TILE,
        COUNT_UNLOCKED_SONGS,
        COUNT_UNLOCKED_TILES,
        DID_PLAYER_EVER_WATCH_REWARD_AD,
        DID_PLAYER_EVER_PAY,
        FAVORITE_SONG_TITLE,
        PLAY_COUNT_THIS_SONG_BEFORE,
        IS_FIRST_SESSION,
        NEEDED_JEWELS_FOR_WHAT,
        PLAYER_TOTAL_REWARD_AD_COUNT,
        WHERE
    }
}

/// <summary>
/// Fills the parameters that many app events share, each under its type's name, with the value it
/// has at call time.
/// </summary>
public static class AppEventCommonParameters
{
    public static void SetCommonParamList(Dictionary<string, object> param, AppEventCommonParam.ParamType[] paramTypeList)
    {
        foreach (var type in paramTypeList)
        {
            // The indexer overwrites any key the caller already set, and a type listed twice is
            // simply written again.
            param[type.ToString()] = GetValue(type);
        }
    }

    static object GetValue(AppEventCommonParam.ParamType type)
    {
        // Both singletons are fetched for every type, so through MonoSingleton.Inst a call creates
        // either manager on a new GameObject if none exists.
        var player = MonoSingleton<PlayerDataManager>.Inst;
        var appEvent = MonoSingleton<AppEventManager>.Inst;

        switch (type)
        {
            case AppEventCommonParam.ParamType.PLAYER_ID: return player.GetDeviceID();
            case AppEventCommonParam.ParamType.PLATFORM: return Application.platform.ToString();
            case AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT: return player.TotalPlayCount;
            case AppEventCommonParam.ParamType.SESSION_COUNT_PLAY: return AppEventManager.m_TempBox.sessionGamePlayCount;
            case AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL: return GetDurationAfterAccountCreated();
            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT: return AppEventManager.m_TempBox.jewelBalanceBeforeEvent;
            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT: return player.JewelCount;
            case AppEventCommonParam.ParamType.IS_SOUND_ON: return player.IsOnSoundEffect ? "YES" : "NO";
            case AppEventCommonParam.ParamType.TILE: return player.TileIndex;
            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS: return AppEventManager.m_TempBox.UnlockedSongsCount;
            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES:
                return MonoSingleton<TileData>.Inst.listTileSheetData.FindAll(t => t.LockType == TileData.TileLockType.Free).Count;
            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD: return PlayerPrefsX.GetBool(appEvent.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD) ? "YES" : "NO";
            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY: return PlayerPrefsX.GetBool(appEvent.KEY_DID_PLAYER_EVER_PAY) ? "YES" : "NO";
            case AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE: return GetFavoriteSongTitle();
            // curMusic.playCount already counts the play that is starting or ending.
            case AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE:
                var curMusic = MonoSingleton<SongParser>.Inst.curMusic;
                // Example: a playCount of 3 reports 2; a playCount of 0 would give -1 and is
                // clamped to 0; no current song also gives 0.
                return curMusic != null ? Mathf.Max(curMusic.playCount - 1, 0) : 0;
            case AppEventCommonParam.ParamType.IS_FIRST_SESSION: return player.IsFirstSession ? "YES" : "NO";
            case AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT: return appEvent.GetLogTypeString(AppEventManager.m_TempBox.jewelCategory.ToString());
            case AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT: return AppEventManager.m_TempBox.RewardAdCount;
            case AppEventCommonParam.ParamType.WHERE: return MonoSingleton<SceneControlManager>.Inst.CurrentSceneType.ToString();
        }
        // Every ParamType member has a case above, so this is reached only for ints cast to the
        // enum outside its members.
        return "N/A";
    }

    /// <summary>
    /// Title of the most played song; "N/A" while no song was played.
    /// </summary>
    static string GetFavoriteSongTitle()
    {
        Music favorite = null;
        foreach (var music in MonoSingleton<SongData>.Inst.listMusic)
        {
            // Strict > keeps the earliest song on a tie: play counts 0, 5, 5 pick the second song,
            // and a song never played is never picked.
            if (music.playCount > 0 && (favorite == null || music.playCount > favorite.playCount))
                favorite = music;
        }
        return favorite != null ? favorite.musicTitle : "N/A";
    }

    /// <summary>
    /// Whole days since the first-run date (KEY_W_Date); 0 while none is stored.
    /// </summary>
    public static int GetDurationAfterAccountCreated()
    {
        int welcomeDate = PlayerPrefsX.GetInt(MonoSingleton<AppEventManager>.Inst.KEY_W_Date, 0);
        if (welcomeDate == 0)
            return 0;

        // Integer division floors to whole days: 200000 seconds since the stored date gives 2.
        return (Soltario.Utils.ConvertToTimestamp(DateTime.UtcNow) - welcomeDate) / (24 * 60 * 60);
    }
}
