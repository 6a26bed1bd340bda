using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests
{
    static Session Shop(Session s)
    {
        s.Run("wait 4", "click OnEventClose", "click OnPressButtonJewelShop", "wait 0.1");
        return s;
    }

    [Fact]
    public void JewelShopShowsStorePricesDeclinesAPurchaseAndGivesAdJewels()
    {
        using (var s = Shop(new Session()))
        {
            var shop = s.Run("show");
            Assert.Contains("ItemJewel1Price: $ 1.99", shop);
            Assert.Contains("ItemJewel3Price: $ 5.99", shop);
            Assert.Contains("textCurJewel: 25", shop);
            Assert.Contains("Loading=loading", s.Run("click ItemJewel2", "show"));
            var declined = s.Run("wait 0.1", "show");
            Assert.Contains("PaymentDeclined", declined);
            Assert.DoesNotContain("Loading=", declined);
            Assert.Contains("jewels: 25", declined);
            Assert.Contains("jewels: 25", s.Run("click ItemJewelAd", "wait 0.9", "show"));
            var earned = s.Run("wait 0.2", "show");
            Assert.Contains("FB.LogAppEvent JEWEL_EARNED value=5 ", earned);
            Assert.Contains("EARNED_BY=Reward AD", earned);
            Assert.Contains("textCurJewel: 30", earned);
            Assert.Contains("AD_COMPLETED_STEP_REACHED=3. Completed", s.Run("wait 1", "click OnEventClose"));
        }
    }

    [Fact]
    public void ApprovedPurchaseCreditsJewelsAndLogsThePaymentFirstTimeOnce()
    {
        using (var s = Shop(new Session()))
        {
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            var bought = s.Run("click ItemJewel2", "wait 1", "show");
            Assert.Contains("jewels: 25", bought);
            Assert.Contains("IS_FIRST_TIME_PURCHASE=YES", bought);
            Assert.Contains("Appboy.LogPurchase jewel_02 USD", bought);
            Assert.Contains("WWW POST https://gamelog.example/api/payment", bought);
            var credited = s.Run("wait 0.1", "show");
            Assert.Contains("textCurJewel: 125", credited);
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            var again = s.Run("wait 1", "click ItemJewel1", "wait 1.1", "show");
            Assert.Contains("IS_FIRST_TIME_PURCHASE=NO", again);
            Assert.Contains("textCurJewel: 175", again);
            Assert.True(PlayerPrefsX.GetBool("DidPlayerEverPay"));
            Assert.Contains("PaymentDeclined", s.Run("wait 1", "click ItemJewel1", "wait 0.1"));
        }
    }

    [Fact]
    public void FreeJewelAndRewardAdPopupsGiveJewelsAndCountDown()
    {
        using (var s = new Session())
        {
            s.Run("wait 4", "press UIPopupGDPR.OnEventClose");
            Session.Find<PopupManager>().Open(PopupType.PopupJewelShopFree);
            Assert.Contains("textCurJewel: 25", s.Run("wait 0.1", "click ItemJewelAd", "wait 0.9", "show"));
            var earned = s.Run("wait 0.2", "show");
            Assert.Contains("textCurJewel: 30", earned);
            Assert.Contains("EARNED_BY=Reward AD", earned);
            Assert.Contains("STEP_REACHED=3. Completed", s.Run("wait 1", "click OnEventClose"));
            Session.Find<PopupManager>().Open(PopupType.PopupRewardAd);
            var counting = s.Run("wait 1.5", "show", "click btnClose");
            Assert.Contains("textRemainTime: 2", counting);
            Assert.Contains("command failed", counting);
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
        var prefs = Path.GetTempFileName();
        if (open.StartsWith("{")) File.WriteAllText(prefs, open); else File.Delete(prefs);
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4");
            if (!open.StartsWith("{")) s.Run(open.Split('|'));
            var closed = s.Run("wait 0.1", "press " + popup + ".OnEventClose", "wait 0.1", "show");
            Assert.Contains("SFX mcpt_common_click", closed);
            Assert.DoesNotContain(popup.Replace("UIPopup", "Popup").Replace("Credits", "Credit") + "(Clone)", closed);
        }
        File.Delete(prefs);
    }

    [Fact]
    public void ShopClosedAfterAnOfflineAdPressReportsTheFirstStep()
    {
        using (var s = Shop(new Session()))
        {
            s.Run("net off", "click ItemJewelAd", "wait 0.1", "click OnEventClose", "wait 0.1");
            Assert.Contains("AD_REWARD_CONVERSION_RATE value=0 {AD_COMPLETED_STEP_REACHED=1. Popup Opened", s.Run("click OnEventClose"));
        }
    }

    [Theory]
    [InlineData("ItemJewel1")]
    [InlineData("ItemJewelAd")]
    public void OfflineShopButtonsOpenTheOfflinePopup(string button)
    {
        using (var s = Shop(new Session()))
        {
            var shown = s.Run("net off", "click " + button, "wait 0.1", "show");
            Assert.Contains("popups: PopupJewelShop(Clone), PopupNetworkOffline(Clone)", shown);
            Assert.DoesNotContain("InitiatePurchase", shown);
            Assert.DoesNotContain("showRewardedVideo", shown);
            Assert.DoesNotContain("Loading=", shown);
        }
    }

    [Theory]
    [InlineData("No", "clicked on no")]
    [InlineData("Yes", "RestorePurchases FAIL. Not supported on this platform. Current = Android")]
    public void RestorePurchasesAsksYesOrNo(string answer, string logged)
    {
        using (var s = Shop(new Session()))
        {
            var asked = s.Run("click OnPressRestorePurchase", "show");
            Assert.Contains("SimplePopupMessage: Restore your previous purchases?", asked);
            Assert.Contains("SimplePopupButtons/Yes/Text: Yes", asked);
            var answered = s.Run("click " + answer, "wait 0.1", "show");
            Assert.Contains(logged, answered);
            Assert.DoesNotContain("SimplePopupMessage", answered);
        }
    }

    [Fact]
    public void AppEventsReachFacebookAndAppboyAndRewardAdsAreCounted()
    {
        using (var s = Shop(new Session()))
        {
            s.Run("click ItemJewelAd", "wait 2.1", "click OnEventClose", "wait 0.1");
            var fb = s.Log.Split('\n').Where(l => l.StartsWith("FB.LogAppEvent ")).ToArray();
            var appboy = s.Log.Split('\n').Where(l => l.StartsWith("Appboy.LogCustomEvent ")).ToArray();
            Assert.Equal(new[] { "01", "02", "AD_REWARD_WATCHING_COMPLETED", "JEWEL_EARNED", "AD_REWARD_CONVERSION_RATE" },
                fb.Select(l => l.Contains("STEP=") ? l.Substring(l.IndexOf("STEP=") + 5, 2) : l.Split(' ')[1]));
            for (int i = 0; i < fb.Length; i++)
            {
                Assert.Equal(fb[i].Substring(fb[i].IndexOf('{')), appboy[i].Substring(appboy[i].IndexOf('{')));
                Assert.Contains("VERSION_MOBILE_CLIENT=1.3.0}", fb[i]);
            }
            Assert.Contains("DID_PLAYER_EVER_WATCH_REWARD_AD=YES", fb[3]);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerTotalRewardAdCount"));
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            s.Run("click OnPressButtonJewelShop", "wait 0.1", "click ItemJewelAd", "click ItemJewel1", "wait 0.1");
            Assert.Contains("PLAYER_TOTAL_REWARD_AD_COUNT=2,", s.Log.Split('\n').Last(l => l.StartsWith("FB.LogAppEvent PURCHASES")));
        }
    }

    [Fact]
    public void CommonParametersAreTheValuesAtCallTime()
    {
        var prefs = Path.GetTempFileName();
        int twoDaysAgo = Soltario.Utils.ConvertToTimestamp(System.DateTime.UtcNow.AddDays(-2.5));
        File.WriteAllText(prefs, "{\"FirstPlay\":0,\"WDate\":" + twoDaysAgo + ",\"SoundEffect\":0,\"TileIndex\":3,\"PlayCount\":7,"
            + "\"ListPlayCount\":\"1,5,2\",\"UnlockedSongsCount\":2,\"DidPlayerEverPay\":1,\"PlayerTotalRewardAdCount\":4,\"GDPRNotice\":1}");
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4");
            var all = (AppEventCommonParam.ParamType[])System.Enum.GetValues(typeof(AppEventCommonParam.ParamType));
            var param = new System.Collections.Generic.Dictionary<string, object>();
            AppEventCommonParameters.SetCommonParamList(param, all);
            Assert.Equal(19, param.Count);
            Assert.Equal(2, param["PLAYER_DAYS_SINCE_INSTALL"]);
            Assert.Equal("NO", param["IS_SOUND_ON"]);
            Assert.Equal(3, param["TILE"]);
            Assert.Equal(7, param["PLAYER_TOTAL_PLAY_COUNT"]);
            Assert.Equal("Twinkle, Twinkle, Little Star", param["FAVORITE_SONG_TITLE"]);
            Assert.Equal(2, param["COUNT_UNLOCKED_SONGS"]);
            Assert.Equal("YES", param["DID_PLAYER_EVER_PAY"]);
            Assert.Equal("NO", param["DID_PLAYER_EVER_WATCH_REWARD_AD"]);
            Assert.Equal(4, param["PLAYER_TOTAL_REWARD_AD_COUNT"]);
            Assert.Equal("NO", param["IS_FIRST_SESSION"]);
            Assert.Equal("N/A", param["NEEDED_JEWELS_FOR_WHAT"]);
            Assert.Equal("Lobby", param["WHERE"]);
            Assert.Equal("Android", param["PLATFORM"]);
            s.Run("click ToggleSound", "click OnPressButtonJewelShop", "wait 0.1", "click ItemJewelAd", "wait 2.1");
            AppEventCommonParameters.SetCommonParamList(param, all);
            Assert.Equal("YES", param["IS_SOUND_ON"]);
            Assert.Equal("YES", param["DID_PLAYER_EVER_WATCH_REWARD_AD"]);
            Assert.Equal(5, param["PLAYER_TOTAL_REWARD_AD_COUNT"]);
            Assert.Equal(25, param["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"]);
            Assert.Equal(30, param["PLAYER_JEWEL_BALANCE_AFTER_EVENT"]);
        }
        File.Delete(prefs);
    }

    [Theory]
    [InlineData(true, true, 0, 2, 1)]
    [InlineData(false, true, 0, 2, 0)]
    [InlineData(true, false, 0, 2, 0)]
    [InlineData(true, true, 1, 9, 0)]
    [InlineData(true, true, 1, 10, 0)]
    [InlineData(true, true, 2, 9, 2)]
    [InlineData(true, true, 1, 8, 2)]
    public void LaunchFunnelLogsFirstSessionStepsOnceExcept97To99(bool firstPlayer, bool firstSession, int plays, int step, int logged)
    {
        using (var s = new Session())
        {
            s.Run("wait 0.1");
            var player = Session.Find<PlayerDataManager>();
            player.IsFirstPlayer = firstPlayer;
            player.IsFirstSession = firstSession;
            player.TotalPlayCount = plays;
            var events = Session.Find<AppEventManager>();
            int start = s.Log.Length;
            events.SendAppEventInitialLaunchFunnel(step);
            events.SendAppEventInitialLaunchFunnel(step);
            Assert.Equal(logged, s.Log.Substring(start).Split('\n').Count(l => l.StartsWith("FB.LogAppEvent INITIAL_LAUNCH_FUNNEL")));
        }
    }

    [Fact]
    public void NothingIsSentBeforeFacebookIsInitialized()
    {
        using (var s = new Session())
        {
            typeof(Facebook.Unity.FB).GetProperty("IsInitialized").GetSetMethod(true).Invoke(null, new object[] { false });
            Session.Find<AppEventManager>().SendAppEventJewelEarned(AppEventManager.EarnedBy.ETC, 1);
            Assert.DoesNotContain("LogAppEvent JEWEL_EARNED", s.Log);
            Assert.DoesNotContain("LogCustomEvent JEWEL_EARNED", s.Log);
        }
    }

    [Theory]
    [InlineData(AppEventManager.AdPlacement.Song_Unlock, AppEventManager.AdRewardReachedStep.Popup_Opened, "value=0 {AD_COMPLETED_STEP_REACHED=1. Popup Opened, AD_PLACEMENT=Song Unlock,")]
    [InlineData(AppEventManager.AdPlacement.Continue, AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button, "value=0 {AD_COMPLETED_STEP_REACHED=2. Clicked ADWatching Button, AD_PLACEMENT=Continue,")]
    [InlineData(AppEventManager.AdPlacement.Tile_Unlock, AppEventManager.AdRewardReachedStep.Completed, "value=1 {AD_COMPLETED_STEP_REACHED=3. Completed, AD_PLACEMENT=Tile Unlock,")]
    public void ConversionRateNumbersTheStepAndCountsOnlyCompletion(AppEventManager.AdPlacement placement, AppEventManager.AdRewardReachedStep step, string logged)
    {
        using (var s = new Session())
        {
            Session.Find<AppEventManager>().SendAppEventAdRewardConversionRate(placement, step);
            Assert.Contains("FB.LogAppEvent AD_REWARD_CONVERSION_RATE " + logged, s.Log);
        }
    }

    [Fact]
    public void AppEventsScheduleAndCancelNotificationsAndResumeServices()
    {
        using (var s = new Session())
        {
            var scheduled = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled;
            s.Run("wait 4", "background");
            Assert.Equal(new[] { 24.0, 48, 72 }, scheduled.Select(n => n.Delay.TotalHours));
            Assert.Equal("Your cats miss you! Come back and play a song.", scheduled[0].Message);
            Assert.All(scheduled.Skip(1), n => Assert.Contains(n.Message, new[] { "New high scores are waiting. Can you beat your best?", "The piano is getting lonely. Tap a few tiles today!" }));
            Assert.All(scheduled, n => Assert.Equal("Tabby Tiles", n.Title));
            var resumed = s.Run("wait 1", "foreground");
            Assert.Empty(scheduled);
            Assert.Contains("FB.ActivateApp", resumed);
            Assert.Contains("WWW POST https://gamelog.example/api/ reqData={\"COMMON\":{\"platform\":\"android\",\"project\":\"pt\",\"deviceId\":\"", resumed);
            Assert.Contains("\"byEvent\":\"resume\"}}", resumed);
            s.Run("quit");
            Assert.Equal(3, scheduled.Count);
        }
    }

    [Fact]
    public void SoundsPlayByClipNameAndKeysThroughTheirSourceOnceStarted()
    {
        using (var s = new Session())
        {
            Assert.DoesNotContain("PlayOneShot", s.Run("press SoundKeyManager.play C4"));
            var keys = s.Run("wait 0.1", "press SoundKeyManager.play C4", "press SoundKeyManager.play H9");
            Assert.Contains("AudioSource.PlayOneShot C4", keys);
            Assert.Contains("H9 does not exist", keys);
            var played = s.Run("wait 4", "press UIPopupGDPR.OnEventClose", "press ItemListMusic[0].OnPressPlay", "wait 1", "click ButtonStart", "play 1");
            Assert.Contains("SFX mcpt_lobby_play", played);
            Assert.Contains("SFX mcpt_ingame_start_cat", played);
            Assert.Contains("SFX E4", played);
        }
    }

    [Theory]
    [InlineData(0, true, "SFX mcpt_common_click")]
    [InlineData(11, true, "SFX mcpt_result_popup_star_02")]
    [InlineData(15, true, "SFX mcpt_result_popup_crown_03")]
    [InlineData(17, true, "SFX mcpt_ingame_start_dog")]
    [InlineData(18, true, "not set sound index")]
    [InlineData(0, false, "")]
    public void SoundEffectsPlayTheirClipWhileSoundIsOn(int index, bool on, string logged)
    {
        using (var s = new Session())
        {
            s.Run("wait 0.1");
            SoundManager.Instance.offTheSFX = !on;
            int start = s.Log.Length;
            SoundSFX.Play((SFXIndex)index);
            Assert.Equal(logged, s.Log.Substring(start).Trim());
        }
    }

    [Theory]
    [InlineData("$1.99", "$ 1.99")]
    [InlineData("₩1200", "₩ 1200")]
    [InlineData("1,99 €", "1,99 €")]
    [InlineData("US$1", "US$1")]
    [InlineData("$", "$")]
    [InlineData("", "")]
    public void PriceGetsASpaceAfterALeadingSymbol(string store, string shown)
    {
        using (new Session())
            Assert.Equal(shown, Session.Find<IAPManager>().GetPrettyLocalizedPriceString(store));
    }
}
