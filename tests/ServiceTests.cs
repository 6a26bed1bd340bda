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
