/*
 * Drives the game through text commands on a Session and checks the captured log for the jewel
 * shop, reward ads, popups, app-event parameters, notifications, sounds, saved progress and price
 * formatting. Each test opens its own Session in a using block, so engine state and prefs are
 * reset between tests. Tests that need a prior saved state write a temp prefs file with Prefs,
 * pass it with "--prefs" and delete it afterwards. Many assertions depend on exact waits, because
 * purchases, ads and countdowns finish after set delays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Waits 4 seconds so the lobby is reached, closes the popup that opens on launch, opens the
    /// jewel shop and waits 0.1 so it appears; returns the same session so it can sit in a using
    /// statement.
    /// </summary>
    static Session Shop(Session s)
    {
        s.Run("wait 4", "click OnEventClose", "click OnPressButtonJewelShop", "wait 0.1");
        return s;
    }

    static void Has(string text, params string[] parts) { foreach (var p in parts) Assert.Contains(p, text); }

    /// <summary>
    /// Splits on '\n' only and keeps lines starting with the prefix; callers end prefixes with a
    /// space or a full event name so that similar event names are not matched.
    /// </summary>
    static string[] Lines(string log, string start) { return log.Split('\n').Where(l => l.StartsWith(start)).ToArray(); }

    /// <summary>
    /// Records the log length before the call and returns only the text appended during it; used
    /// for methods called directly on components rather than through Run.
    /// </summary>
    static string During(Session s, Action call)
    {
        int start = s.Log.Length;
        call();
        return s.Log.Substring(start);
    }

    /// <summary>
    /// GetTempFileName creates an empty file; for null it is deleted so the session starts from a
    /// path that does not exist yet, as on a fresh install, otherwise the JSON becomes the starting
    /// prefs. The caller deletes the file.
    /// </summary>
    static string Prefs(string json)
    {
        var file = Path.GetTempFileName();
        if (json == null) File.Delete(file); else File.WriteAllText(file, json);
        return file;
    }

    [Fact]
    public void JewelShopShowsStorePricesDeclinesAPurchaseAndGivesAdJewels()
    {
        using (var s = Shop(new Session()))
        {
            Has(s.Run("show"), "ItemJewel1Price: $ 1.99", "ItemJewel3Price: $ 5.99", "textCurJewel: 25");
            // No purchase is approved here, so the store declines it about 0.1 seconds later;
            // until then the loading indicator is shown.
            Assert.Contains("Loading=loading", s.Run("click ItemJewel2", "show"));
            var declined = s.Run("wait 0.1", "show");
            // A declined purchase leaves the balance at 25 and removes the loading indicator.
            Has(declined, "PaymentDeclined", "jewels: 25");
            Assert.DoesNotContain("Loading=", declined);
            // The reward ad has not finished 0.9 seconds after the click, so nothing is credited
            // yet; by 1.1 seconds 5 jewels arrive, 25 → 30.
            Assert.Contains("jewels: 25", s.Run("click ItemJewelAd", "wait 0.9", "show"));
            Has(s.Run("wait 0.2", "show"), "FB.LogAppEvent JEWEL_EARNED value=5 ", "EARNED_BY=Reward AD", "textCurJewel: 30");
            Assert.Contains("AD_COMPLETED_STEP_REACHED=3. Completed", s.Run("wait 1", "click OnEventClose"));
        }
    }

    [Theory]
    [InlineData("ItemJewel1")]
    [InlineData("ItemJewelAd")]
    public void OfflineShopButtonsOpenTheOfflinePopup(string button)
    {
        using (var s = Shop(new Session()))
        {
            // With the network off, both a paid item and the ad item open the offline popup over
            // the shop and start no purchase, ad or loading indicator.
            var shown = s.Run("net off", "click " + button, "wait 0.1", "show");
            Assert.Contains("popups: PopupJewelShop(Clone), PopupNetworkOffline(Clone)", shown);
            foreach (var x in new[] { "InitiatePurchase", "showRewardedVideo", "Loading=" }) Assert.DoesNotContain(x, shown);
            s.Run("click OnEventClose", "wait 0.1");
            // The offline popup is closed first; closing the shop then logs a conversion rate of 0
            // that stopped at step 1.
            Assert.Contains("CONVERSION_RATE value=0 {AD_COMPLETED_STEP_REACHED=1. Popup Opened", s.Run("click OnEventClose"));
        }
    }

    [Fact]
    public void ApprovedPurchaseCreditsJewelsAndLogsThePaymentFirstTimeOnce()
    {
        using (var s = Shop(new Session()))
        {
            // Approval covers only the next purchase, so the third purchase below is declined
            // again.
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            // After 1 second the payment is already logged as a first purchase while the balance
            // still shows 25; the credit shows 0.1 seconds later as 125, so ItemJewel2 adds 100.
            Has(s.Run("click ItemJewel2", "wait 1", "show"), "jewels: 25", "IS_FIRST_TIME_PURCHASE=YES", "Appboy.LogPurchase jewel_02 USD",
                "WWW POST https://gamelog.example/api/payment reqData={\"COMMON\":");
            Assert.Contains("textCurJewel: 125", s.Run("wait 0.1", "show"));
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            // The second purchase is logged as not first, and ItemJewel1 adds 50: 125 → 175.
            Has(s.Run("wait 1", "click ItemJewel1", "wait 1.1", "show"), "IS_FIRST_TIME_PURCHASE=NO", "textCurJewel: 175");
            Assert.True(PlayerPrefsX.GetBool("DidPlayerEverPay"));
            Assert.Contains("PaymentDeclined", s.Run("wait 1", "click ItemJewel1", "wait 0.1"));
        }
    }

    [Fact]
    public void FreeJewelAndRewardAdPopupsGiveJewelsAndCountDown()
    {
        using (var s = new Session())
        {
            // Closes the launch popup by calling its handler directly, then opens the free-jewel
            // popup through PopupManager instead of a lobby button.
            s.Run("wait 4", "press UIPopupGDPR.OnEventClose");
            Session.Find<PopupManager>().Open(PopupType.PopupJewelShopFree);
            Assert.Contains("textCurJewel: 25", s.Run("wait 0.1", "click ItemJewelAd", "wait 0.9", "show"));
            Has(s.Run("wait 0.2", "show"), "textCurJewel: 30", "EARNED_BY=Reward AD");
            Assert.Contains("STEP_REACHED=3. Completed", s.Run("wait 1", "click OnEventClose"));
            Session.Find<PopupManager>().Open(PopupType.PopupRewardAd);
            // At 1.5 seconds the countdown shows 2 and the close click fails; at 2.9 seconds it
            // shows 1, and by about 3.1 seconds closing succeeds and the popup object is gone.
            Has(s.Run("wait 1.5", "show", "click btnClose"), "textRemainTime: 2", "command failed");
            Assert.Contains("textRemainTime: 1", s.Run("wait 1.4", "show"));
            s.Run("wait 0.2", "click btnClose", "wait 0.1");
            Assert.Null(Session.Find<UIPopupRewardAd>());
        }
    }

    [Theory]
    [InlineData("", "UIPopupGDPR")]
    [InlineData("click OnPressButtonCredits", "UIPopupCredits")]
    [InlineData("net off|click OnPressButtonJewelShop", "UIPopupNetworkOffline")]
    [InlineData("{\"FirstPlay\":0}", "UIPopupSomethingNew")]
    public void PopupsCloseWithTheirClickSound(string open, string popup)
    {
        // Derives the prefab name from the popup class: "UIPopupCredits" → "PopupCredits" →
        // "PopupCredit(Clone)", and "UIPopupGDPR" → "PopupGDPR(Clone)".
        var prefab = popup.Substring(2).Replace("Credits", "Credit") + "(Clone)";
        // An argument that starts with "{" is prefs JSON rather than commands; FirstPlay 0 makes
        // the launch show the something-new popup, and every other case starts from a fresh prefs
        // path.
        var prefs = Prefs(open.StartsWith("{") ? open : null);
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4");
            // '|' separates several commands, so "net off|click OnPressButtonJewelShop" runs as
            // two.
            if (!open.StartsWith("{")) s.Run(open.Split('|'));
            Assert.Contains(prefab, s.Run("wait 0.1", "show"));
            var closed = s.Run("press " + popup + ".OnEventClose", "wait 0.1", "show");
            Assert.Contains("SFX mcpt_common_click", closed);
            Assert.DoesNotContain(prefab, closed);
        }
        File.Delete(prefs);
    }

    [Fact]
    public void AppEventsReachFacebookAndAppboyAndRewardAdsAreCounted()
    {
        using (var s = Shop(new Session()))
        {
            s.Run("click ItemJewelAd", "wait 2.1", "click OnEventClose", "wait 0.1");
            var fb = Lines(s.Log, "FB.LogAppEvent ");
            var appboy = Lines(s.Log, "Appboy.LogCustomEvent ");
            // Reduces funnel lines to the two characters after "STEP=" and other lines to their
            // event name, so the expected order is launch steps 01 and 02, ad completed, jewel
            // earned, conversion rate.
            Assert.Equal("01 02 AD_REWARD_WATCHING_COMPLETED JEWEL_EARNED AD_REWARD_CONVERSION_RATE", string.Join(" ", fb.Select(l => l.Contains("STEP=") ? l.Substring(l.IndexOf("STEP=") + 5, 2) : l.Split(' ')[1])));
            // Compares everything from the first '{' onward, so each Appboy custom event must
            // carry the same parameters, in the same order, as its Facebook event.
            Assert.Equal(fb.Select(l => l.Substring(l.IndexOf('{'))), appboy.Select(l => l.Substring(l.IndexOf('{'))));
            Assert.All(fb, l => Assert.EndsWith("VERSION_MOBILE_CLIENT=1.3.0}", l));
            // fb[3] is the JEWEL_EARNED event, which already reports the ad as watched.
            Assert.Contains("DID_PLAYER_EVER_WATCH_REWARD_AD=YES", fb[3]);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerTotalRewardAdCount"));
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            // The purchase event logged 0.1 seconds after a second ad starts already carries a
            // reward-ad count of 2.
            Assert.Contains("PLAYER_TOTAL_REWARD_AD_COUNT=2,", s.Run("click OnPressButtonJewelShop", "wait 0.1", "click ItemJewelAd", "click ItemJewel1", "wait 0.1"));
        }
    }

    /// <summary>
    /// Fills a dictionary for every ParamType and checks that it holds 19 entries. Each "KEY=value"
    /// pair in the ';'-separated list must equal the key plus its value as string concatenation
    /// formats it, so expected values cannot contain ';' or '='.
    /// </summary>
    static void CommonParams(string expected)
    {
        var p = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(p, (AppEventCommonParam.ParamType[])Enum.GetValues(typeof(AppEventCommonParam.ParamType)));
        Assert.Equal(19, p.Count);
        foreach (var kv in expected.Split(';')) Assert.Equal(kv, kv.Split('=')[0] + "=" + p[kv.Split('=')[0]]);
    }

    [Fact]
    public void CommonParametersAreTheValuesAtCallTime()
    {
        // WDate is 2.5 days ago, which reports as 2 days; ListPlayCount "1,5,2" makes index 1,
        // Twinkle, the favourite song; SoundEffect 0 reports sound off.
        var prefs = Prefs("{\"FirstPlay\":0,\"WDate\":" + Soltario.Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-2.5)) + ",\"SoundEffect\":0,\"TileIndex\":3,\"PlayCount\":7,"
            + "\"ListPlayCount\":\"1,5,2\",\"UnlockedSongsCount\":2,\"DidPlayerEverPay\":1,\"PlayerTotalRewardAdCount\":4,\"GDPRNotice\":1}");
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4");
            // The watched-ad flag reads NO even though the stored ad count is 4, so the flag does
            // not come from that count.
            CommonParams("PLAYER_DAYS_SINCE_INSTALL=2;IS_SOUND_ON=NO;TILE=3;PLAYER_TOTAL_PLAY_COUNT=7;FAVORITE_SONG_TITLE=Twinkle, Twinkle, Little Star;"
                + "COUNT_UNLOCKED_SONGS=2;DID_PLAYER_EVER_PAY=YES;DID_PLAYER_EVER_WATCH_REWARD_AD=NO;PLAYER_TOTAL_REWARD_AD_COUNT=4;IS_FIRST_SESSION=NO;"
                + "NEEDED_JEWELS_FOR_WHAT=N/A;WHERE=Lobby;PLATFORM=Android;COUNT_UNLOCKED_TILES=2");
            s.Run("click ToggleSound", "click OnPressButtonJewelShop", "wait 0.1", "click ItemJewelAd", "wait 2.1");
            // After sound is toggled and one ad is watched, the same call reports the new values:
            // count 4 → 5 and balance 25 → 30 around the event.
            CommonParams("IS_SOUND_ON=YES;DID_PLAYER_EVER_WATCH_REWARD_AD=YES;PLAYER_TOTAL_REWARD_AD_COUNT=5;PLAYER_JEWEL_BALANCE_BEFORE_EVENT=25;PLAYER_JEWEL_BALANCE_AFTER_EVENT=30");
        }
        File.Delete(prefs);
    }

    [Theory]
    [InlineData(true, true, 0, 2, 1)]
    [InlineData(false, true, 0, 2, 0)]
    [InlineData(true, false, 0, 2, 0)]
    [InlineData(true, true, 1, 9, 0)]
    [InlineData(true, true, 2, 9, 2)]
    [InlineData(true, true, 1, 8, 2)]
    public void LaunchFunnelLogsFirstSessionStepsOnceExcept97To99(bool firstPlayer, bool firstSession, int plays, int step, int logged)
    {
        using (var s = new Session())
        {
            // Waits one frame so the Facebook SDK is initialized; otherwise nothing would be sent.
            s.Run("wait 0.1");
            var p = Session.Find<PlayerDataManager>();
            p.IsFirstPlayer = firstPlayer;
            p.IsFirstSession = firstSession;
            p.TotalPlayCount = plays;
            var e = Session.Find<AppEventManager>();
            // Calls the same step twice to tell steps that log once from those that log every
            // call: step 2 logs once, while steps 8 and 9 (with 2 plays) log on both calls.
            var sent = During(s, () => { e.SendAppEventInitialLaunchFunnel(step); e.SendAppEventInitialLaunchFunnel(step); });
            Assert.Equal(logged, Lines(sent, "FB.LogAppEvent INITIAL_LAUNCH_FUNNEL").Length);
        }
    }

    [Fact]
    public void NothingIsSentBeforeFacebookIsInitialized()  // it initializes on the first frame
    {
        using (var s = new Session())
        {
            // No wait has run yet, so the SDK is not initialized and the event is dropped.
            Assert.DoesNotContain("JEWEL_EARNED", During(s, () => Session.Find<AppEventManager>().SendAppEventJewelEarned(AppEventManager.EarnedBy.ETC, 1)));
        }
    }

    [Fact]
    public void AppEventsScheduleAndCancelNotificationsAndResumeServices()
    {
        using (var s = new Session())
        {
            // Holds the Scheduled list itself; the later checks show it is cleared on foreground
            // and filled again on quit.
            var scheduled = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled;
            s.Run("wait 4", "background");
            // Going to the background schedules three reminders, 24, 48 and 72 hours ahead.
            Assert.Equal(new[] { 24.0, 48, 72 }, scheduled.Select(n => n.Delay.TotalHours));
            Assert.Equal("Your cats miss you! Come back and play a song.", scheduled[0].Message);
            // Checks that each later message is a substring of the joined alternatives, that is,
            // one of the two texts.
            Assert.All(scheduled.Skip(1), n => Assert.Contains(n.Message, "New high scores are waiting. Can you beat your best?|The piano is getting lonely. Tap a few tiles today!"));
            Assert.All(scheduled, n => Assert.Equal("Tabby Tiles", n.Title));
            Has(s.Run("wait 1", "foreground"), "FB.ActivateApp", "WWW POST https://gamelog.example/api/ reqData={\"COMMON\":{\"platform\":\"android\"", "\"byEvent\":\"resume\"}}");
            Assert.Empty(scheduled);
            s.Run("quit");
            Assert.Equal(3, scheduled.Count);
        }
    }

    [Fact]
    public void SoundsPlayByClipNameAndKeysThroughTheirSourceOnceStarted()
    {
        using (var s = new Session())
        {
            // Before the first frame the key sound manager plays nothing.
            Assert.DoesNotContain("PlayOneShot", s.Run("press SoundKeyManager.play C4"));
            // After one frame, key C4 plays through its AudioSource, and the unknown key H9 logs a
            // message instead.
            Has(s.Run("wait 0.1", "press SoundKeyManager.play C4", "press SoundKeyManager.play H9"), "AudioSource.PlayOneShot C4", "H9 does not exist");
            Has(s.Run("wait 4", "press UIPopupGDPR.OnEventClose", "press ItemListMusic[0].OnPressPlay", "wait 1", "click ButtonStart", "play 1"),
                "SFX mcpt_lobby_play", "SFX mcpt_ingame_start_cat", "SFX E4");
        }
    }

    [Theory]
    [InlineData(0, "SFX mcpt_common_click")]
    [InlineData(18, "not set sound index")]
    public void SoundEffectsPlayTheirClipWhileSoundIsOn(int index, string logged)
    {
        using (var s = new Session())
        {
            s.Run("wait 0.1");
            // Index 0 plays the click clip; index 18 has no clip set. Trim drops the line break
            // the log adds.
            Assert.Equal(logged, During(s, () => SoundSFX.Play((SFXIndex)index)).Trim());
        }
    }

    [Fact]
    public void ProgressSurvivesARelaunchWithTheSamePrefs()
    {
        // The first session passes "--seed 1" explicitly, because any arguments replace the
        // default seed; the game played there must be repeatable.
        var prefs = Prefs(null);
        using (var s = Shop(new Session("--prefs", prefs, "--seed", "1")))
            s.Run("click ItemJewelAd", "wait 2.1", "click OnEventClose", "press ItemListTile[2].OnPressAD", "press ItemListMusic[1].OnPressUnlockAd", "click ToggleSound",
                "press ItemListMusic[0].OnPressPlay", "wait 1", "click ButtonStart", "play 16", "tap wrong", "wait 2.5", "click OnPressButtonGotoLobby", "wait 3", "click ToggleLikeSong", "quit");
        using (var s = new Session("--prefs", prefs))
        {
            // The second session loads only what the first saved to the prefs file on quit.
            Has(s.Run("wait 4", "show"), "jewels: 33", "textBestScore: BEST 19", "textSelectedTileName: Pepper", "imgSelectedTile=lobby_tile_3");
            Assert.Equal(TileData.TileLockType.Free, Session.Find<TileData>().listTileSheetData[2].LockType);
            var songs = Session.Find<SongData>().listMusic;
            // Each song is "Tier IsLocked IsLike playCount": the first song was liked and played
            // once, the second was unlocked by an ad, and the third is still locked.
            Assert.Equal("0 False True 1|-1 False False 0|-1 True False 0", string.Join("|", songs.Select(m => m.Tier + " " + m.IsLocked + " " + m.IsLike + " " + m.playCount)));
            Assert.False(Session.Find<UITopMenu>().toggleSound.isOn);
            var game = s.Run("press ItemListMusic[0].OnPressPlay", "wait 1", "show");
            // On a replay neither the tutorial nor any sound effect appears, since sound was
            // switched off and saved.
            Assert.DoesNotContain("PopupTutorial", game);
            Assert.DoesNotContain("SFX ", game);
        }
        File.Delete(prefs);
    }

    [Theory]
    [InlineData("$1.99", "$ 1.99")]
    [InlineData("1,99 €", "1,99 €")]
    [InlineData("US$1", "US$1")]
    [InlineData("$", "$")]
    public void PriceGetsASpaceAfterALeadingSymbol(string store, string shown)
    {
        // Price formatting needs no wait: the IAPManager is found right after start. Only a symbol
        // followed by more text gets a space, so "$1.99" → "$ 1.99", while "1,99 €", "US$1" and a
        // lone "$" stay as they are.
        using (new Session())
            Assert.Equal(shown, Session.Find<IAPManager>().GetPrettyLocalizedPriceString(store));
    }
}
