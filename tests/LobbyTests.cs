/*
 * Drives the lobby scene through a scripted Session and checks what it shows, logs and saves.
 * Launch gives each run a fresh Session over one shared prefs file, so a later run sees what an
 * earlier one saved, and a test can read that file back at the end. The two panel tests instead
 * open the Lobby scene directly. Texts, Locks and Panels turn the shown text or live components
 * into short strings and arrays that one Assert.Equal can check, while Has and Count test
 * substrings of the returned log.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Prefs that mark the notice as already seen, so the lobby opens without the notice popup.
    /// </summary>
    const string Quiet = "{\"GDPRNotice\":1}";
    /// <summary>
    /// A Run script, split on '|', that plays the first song, starts it, taps a wrong tile, waits
    /// for the game to end and shows the screen; the notice test uses it to return to the lobby
    /// with one finished game.
    /// </summary>
    const string PlayAndFail = "press ItemListMusic[0].OnPressPlay|wait 1|click ButtonStart|wait 0.5|tap wrong|wait 3|show";

    /// <summary>One launch from the start per run, all on one prefs file that holds json at first (no file when null).</summary>
    static void Launch(string json, params Action<Session, string>[] runs)
    {
        // GetTempFileName creates an empty file; for null json it is deleted, so the first Session
        // starts with no prefs file at all.
        var file = Path.GetTempFileName();
        if (json == null) File.Delete(file); else File.WriteAllText(file, json);
        // Each run gets its own Session, disposed before the next one starts, so state carries
        // between runs only through the file; finally removes the file even when an assertion
        // throws.
        try { foreach (var run in runs) using (var s = new Session("--prefs", file)) run(s, file); }
        finally { File.Delete(file); }
    }

    /// <summary>
    /// Every part must appear somewhere in the log, in any order; Assert.Contains fails on the
    /// first one missing.
    /// </summary>
    static void Has(string log, params string[] parts) { foreach (var p in parts) Assert.Contains(p, log); }

    /// <summary>
    /// Counts by splitting and subtracting one from the pieces: "SFX a\nSFX b" split on "SFX "
    /// gives three pieces (the first empty), so 2; an absent string gives one piece, so 0.
    /// </summary>
    static int Count(string log, string what) { return log.Split(new[] { what }, StringSplitOptions.None).Length - 1; }

    /// <summary>The "name: text" of each shown Text under path, in order.</summary>
    static string[] Texts(string shown, string path)
    {
        // Keeps the lines whose path contains /path/ and drops everything up to the last '/', so
        // ".../Content/ItemListMusic(Clone)/textNumber: 1" becomes "textNumber: 1"; the order is
        // that of the shown lines.
        return shown.Split('\n').Where(l => l.Contains("/" + path + "/")).Select(l => l.Substring(l.LastIndexOf('/') + 1).Trim()).ToArray();
    }

    /// <summary>The buttons each song row shows: P play, A unlock by ad, J unlock by jewels.</summary>
    static string[] Locks(ScrollRect list)
    {
        // Rows are read in hierarchy order and each row's letters always come in P, A, J order, so
        // a row showing play and ad would read "PA" and one showing no button an empty string.
        return list.GetComponentsInChildren<ItemListMusic>().Select(m => (m.objButtonPlay.activeSelf ? "P" : "")
            + (m.objButtonUnlockAd.activeSelf ? "A" : "") + (m.objButtonUnlockJewel.activeSelf ? "J" : "")).ToArray();
    }

    /// <summary>
    /// Looked up through Session.Find on every access rather than cached.
    /// </summary>
    static UILobby Lobby { get { return Session.Find<UILobby>(); } }

    [Fact]
    public void MusicTabListsEverySongAndLikeTabTheLikedOnes()
    {
        // Song 1 has a best of 120 and songs 2 and 3 are liked; the wait lets the lobby build its
        // lists before they are shown.
        Launch("{\"GDPRNotice\":1,\"ListLike\":\"0,1,1\",\"ListHighestScore\":\"120,0,0\"}", (s, file) =>
        {
            var shown = s.Run("wait 4", "show");
            // The one price, 30, sits between song 2's texts and song 3's, and Locks below shows
            // song 3 as the one to unlock with jewels.
            Assert.Equal(new[] {
                "textNumber: 1", "textTitle: Ode to Joy", "textComposer: Beethoven", "textBestScore: BEST 120",
                "textNumber: 2", "textTitle: Twinkle, Twinkle, Little Star", "textComposer: Traditional", "textBestScore: BEST 0",
                "textPrice: 30", "textNumber: 3", "textTitle: Minuet in G", "textComposer: Petzold", "textBestScore: BEST 0" },
                Texts(shown, "ScrollRectMusic/Content"));
            Assert.Equal(new[] { "P", "A", "J" }, Locks(Lobby.scrollRectMusic));
            var content = Lobby.scrollRectMusic.GetComponent<UIListMusic>().content;
            // After the three song rows the list holds one more child, an ItemListMusicNew clone
            // at index 3.
            Assert.Equal("ItemListMusicNew(Clone)", content.GetChild(3).name);

            // The like tab lists only songs 2 and 3, the two set to 1 in ListLike, and the music
            // list is no longer shown.
            shown = s.Run("click ToggleLike", "wait 0.1", "show");
            Has(shown, "SFX mcpt_common_click", "ScrollRectLike/Content/ItemListMusic(Clone)/textNumber: 2\n", "textNumber: 3\n");
            Assert.DoesNotContain("ScrollRectMusic", shown);
            // After the two liked rows comes an ItemListMusicLike clone at index 2.
            Assert.Equal("ItemListMusicLike(Clone)", Lobby.scrollRectLike.GetComponent<UIListMusic>().content.GetChild(2).name);

            // The first click returns to the music tab and the second clicks the tab that is
            // already on; each still plays the click sound, counted in this call's output.
            shown = s.Run("click ToggleMusic", "wait 0.1", "click ToggleMusic", "wait 0.1", "show");
            Assert.Equal(2, Count(shown, "SFX mcpt_common_click"));
            Assert.DoesNotContain("ScrollRectLike", shown);
            Has(shown, "ScrollRectMusic/Content");
        });
    }

    [Fact]
    public void UnlockingASongTakesJewelsOrAnAdAndIsSaved()
    {
        Launch(Quiet, (s, file) =>
        {
            // Song 3 costs 30 and the player starts with 25, so pressing its jewel unlock opens
            // the jewel shop instead.
            var log = s.Run("wait 4", "press ItemListMusic[2].OnPressUnlockJewel", "wait 0.1", "show");
            Has(log, "popups: PopupJewelShop(Clone)\n", "jewels: 25");
            // What the jewels were needed for goes out with a purchase made in that shop.
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            // The approved purchase adds 50, taking the top menu from 25 to 75.
            Has(s.Run("click ItemJewel1", "wait 3", "show"), "NEEDED_JEWELS_FOR_WHAT=Unlock Song", "UITopMenu/TextJewel: 75");

            // Closing the shop and pressing again now pays, 75 - 30 = 45: the row loses its price
            // text, shows play, and the event logs a count of 1 unlocked song.
            log = s.Run("click OnEventClose", "press ItemListMusic[2].OnPressUnlockJewel", "wait 0.1", "show");
            Has(log, "UITopMenu/TextJewel: 45", "SFX mcpt_lobby_use_jewel", "SONG_UNLOCKED {COST_IN_JEWELS=30, COST_TYPE=Jewel, COUNT_UNLOCKED_SONGS=1,",
                "SONG_TITLE=Minuet in G, TILE=1, VERSION_MOBILE_CLIENT=1.3.0, WHERE=Lobby}", "PARAMETER=3,", "STEP=08. First Time Unlock Song");
            Assert.DoesNotContain("textPrice", log);
            Assert.Equal(new[] { "P", "A", "P" }, Locks(Lobby.scrollRectMusic));

            // With the network off, the ad unlock stops at the offline popup and the ad plugin is
            // not called.
            log = s.Run("net off", "press ItemListMusic[1].OnPressUnlockAd", "wait 0.1", "show");
            Has(log, "popups: PopupNetworkOffline(Clone)\n");
            Assert.DoesNotContain("IronSource", log);
            // Back online, the ad unlocks song 2 at no jewel cost and only this one unlock event
            // appears in this call's output; quit writes the prefs, so the file shows every lock
            // cleared and two unlocked songs.
            log = s.Run("net on", "press ItemListMusic[1].OnPressUnlockAd", "wait 0.1", "quit");
            Has(log, "IronSource.showRewardedVideo", "SONG_UNLOCKED {COST_IN_JEWELS=0, COST_TYPE=AD, COUNT_UNLOCKED_SONGS=2,");
            Assert.Equal(1, Count(log, "FB.LogAppEvent SONG_UNLOCKED"));
            Assert.Equal(new[] { "P", "P", "P" }, Locks(Lobby.scrollRectMusic));
            Has(File.ReadAllText(file), "\"ListLock\": \"0,0,0\"", "\"UnlockedSongsCount\": 2");
        });
    }

    [Fact]
    public void TileCarouselUsesFreeSkinsAndUnlocksLockedOnes()
    {
        Launch(Quiet, (s, file) =>
        {
            // Starting on skin 1 (image lobby_tile_2), one step right shows Pepper; browsing alone
            // keeps the skin in use, logs no change and leaves the select button hidden on this
            // locked skin.
            var log = s.Run("wait 4", "click RightArrow", "wait 1", "show");
            var sel = Session.Find<UITileSelector>();
            Has(log, "textSelectedTileName: Pepper", "imgSelectedTile=lobby_tile_2");
            Assert.DoesNotContain("TILE_CHANGED", log);
            Assert.False(sel.objSelectedButton.activeSelf);

            // After click 0 and a left arrow step the carousel rests on Snowball, skin 0: the
            // change from 1 to 0 is logged and saved as TileIndex, the select button shows, and
            // the left arrow hides at the first skin.
            log = s.Run("click 0", "wait 1", "press UITileSelector.SelectTileWithArrow false", "wait 1", "show");
            Has(log, "textSelectedTileName: Snowball", "imgSelectedTile=lobby_tile_1", "TILE_TYPE_BEFORE=1, TILE_TYPE_NEW=0,");
            Assert.True(sel.objSelectedButton.activeSelf && !sel.leftArrow.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("TileIndex", -1));
            // The carousel wraps: the last skin waits left of the first, and a drag of one step lands on it.
            sel.BeginDrag();
            sel.panel.anchoredPosition = new Vector2(190, 0);
            s.Run("wait 0.5");
            sel.EndDrag();
            Has(s.Run("wait 0.5", "show"), "textSelectedTileName: Moonbeam");
            // From Moonbeam one left step shows Captain Woof, skin 5; its jewel button opens the
            // shop instead of buying, the reason is kept as Unlock_Tile, and TileIndex stays 0.
            log = s.Run("click LeftArrow", "wait 1", "press ItemListTile[5].OnPressBuyByJewel", "wait 0.1", "show");
            Has(log, "textSelectedTileName: Captain Woof", "imgSelectedTile=lobby_tile_1", "popups: PopupJewelShop(Clone)\n");
            Assert.Equal(AppEventManager.NeededJewelsForWhat.Unlock_Tile, AppEventManager.m_TempBox.jewelCategory);
            Assert.Equal(0, PlayerPrefs.GetInt("TileIndex", -1));

            // Unlocking Pepper, skin 2, by an ad costs no jewels and also puts it in use, so
            // TileIndex becomes 2 and the image becomes lobby_tile_3.
            log = s.Run("click OnEventClose", "click 2", "wait 1", "press ItemListTile[2].OnPressAD", "wait 0.1", "show");
            Has(log, "TILE_UNLOCKED {COST_IN_JEWELS=0, COST_TYPE=AD,", "TILE_NAME=Pepper, TILE_NUMBER=3,", "imgSelectedTile=lobby_tile_3");
            Assert.Equal(2, PlayerPrefs.GetInt("TileIndex", -1));

            // Skin 4 costs 20, leaving 25 - 20 = 5. Its jewel button is gone, TileLock now reads 0
            // at indexes 2 and 4, and the bought skin is put in use.
            log = s.Run("click 4", "wait 1", "press ItemListTile[4].OnPressBuyByJewel", "wait 0.1", "show");
            Has(log, "jewels: 5", "TILE_UNLOCKED {COST_IN_JEWELS=20, COST_TYPE=Jewel,", "imgSelectedTile=lobby_tile_5");
            Assert.DoesNotContain("Panel/4/ObjButtonJewel", log);
            Assert.Equal("0,0,0,1,0,2,2", PlayerPrefs.GetString("TileLock"));
            Assert.Equal(4, PlayerPrefs.GetInt("TileIndex", -1));
        });
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void NewBadgeShowsOnLaterSkinsOnceADayHasPassed(int days, bool badge)
    {
        // WDate is set the given days plus one minute back, so case 0 is 60 s old and case 2 is
        // two days and a minute old.
        long date = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - days * 86400 - 60;
        Launch("{\"GDPRNotice\":1,\"WDate\":" + date + "}", (s, file) =>
        {
            s.Run("wait 4");
            var badges = Session.Find<UITileSelector>().tiles.Select(t => t.GetComponent<ItemListTile>().NewBadge.activeSelf);
            // Of the seven skins only index 6 gets the badge, and only in the two-day case; that
            // case also stores IsUnlockAfterDay1 as 1.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => badge && i >= 6), badges);
            Assert.Equal(badge, PlayerPrefs.GetInt("IsUnlockAfterDay1") == 1);
        });
    }

    /// <summary>A drag of dy on the panel through its EventTrigger, as the scene binds it (flick: the last frame's move), then 1 s.</summary>
    static void Drag(Session s, ScrollRect panel, float dy, float flick = 0, bool release = true)
    {
        var trigger = panel.GetComponent<EventTrigger>();
        // BeginDrag gets empty data, and Drag and EndDrag both get this same data, so the move dy
        // and the last frame's flick are the only values the handlers see.
        var end = new PointerEventData { position = new Vector2(0, dy), delta = new Vector2(0, flick) };
        trigger.Fire(EventTriggerType.BeginDrag, new PointerEventData());
        trigger.Fire(EventTriggerType.Drag, end);
        // With release false the drag stays open and nothing waits, so the caller sees the panels
        // mid-drag.
        if (release) { trigger.Fire(EventTriggerType.EndDrag, end); s.Run("wait 1"); }
    }

    /// <summary>Music, like and tile panel heights; which of music/like scrolling, tile picker, arrows, select button are on.</summary>
    static string Panels()
    {
        // For example, "-434 -434 320 --+++" means music and like panels at -434 and tile panel at
        // 320, neither list scrollable, and tile content, arrows and select button on.
        var l = Lobby;
        return string.Join(" ", new[] { l.scrollRectMusic, l.scrollRectLike, l.scrollRectTile }.Select(r => r.transform.localPosition.y)) + " "
            + string.Concat(new[] { l.scrollRectMusic.enabled, l.scrollRectLike.enabled, l.objTileContent.activeSelf, l.ObjTileArrowGroup.activeSelf, l.uiTileSelector.objSelectedButton.activeSelf }.Select(b => b ? "+" : "-"));
    }

    [Fact]
    public void DraggingTheListRaisesAndLowersThePanels()
    {
        using (var s = new Session("Lobby"))
        {
            s.Run("wait 0.5");
            // At rest the lists sit low at -434 and the tile picker shows.
            Assert.Equal("-434 -434 320 --+++", Panels());
            // Mid-drag by 400, the music panel stops at its top, -193, and the tile panel at 570,
            // both short of the full 400; the like panel does not move yet.
            Drag(s, Lobby.scrollRectMusic, 400, 0, false);
            Assert.Equal("-193 -434 570 --+++", Panels());
            // After a release both lists are at the top and scroll, and the tile picker, arrows
            // and select button are hidden.
            Drag(s, Lobby.scrollRectMusic, 400);
            Assert.Equal("-193 -193 570 ++---", Panels());
            // A small drag down with a downward flick brings everything back to the rest state.
            Drag(s, Lobby.scrollRectMusic, -50, -30);
            Assert.Equal("-434 -434 320 --+++", Panels());

            s.Run("click ToggleLike", "wait 0.1");
            // On the like tab a short drag with an upward flick also raises the panels, though
            // here the arrows and select button stay on.
            Drag(s, Lobby.scrollRectLike, 30, 25);
            Assert.Equal("-193 -193 570 ++-++", Panels());
            Drag(s, Lobby.scrollRectLike, -200);
            Assert.Equal("-434 -434 320 --+++", Panels());
        }
    }

    [Fact]
    public void PanelMovesOnlyWithTheListAtItsTopAndSnapsByHalfway()
    {
        using (var s = new Session("Lobby"))
        {
            s.Run("wait 0.5");
            var list = Lobby.scrollRectMusic;
            // Released below halfway (-313.5) without a flick it stays; a flick of 20 raises it.
            Drag(s, list, 120);
            // -434 + 120 = -314 is just below the halfway point of -313.5, so the panel stays
            // where it was released, and the tile panel sits at 320 + 120 = 440.
            Assert.Equal("-314 -434 440 --+++", Panels());
            // Only 10 more, but with a flick of 20: the flick carries the panel to the top.
            Drag(s, list, 10, 20);
            Assert.Equal("-193 -193 570 ++---", Panels());
            // Scrolled inside the list, a drag down scrolls the list, not the panel.
            list.normalizedPosition = new Vector2(0, 0.5f);
            Drag(s, list, -100, -30);
            Assert.Equal("-193 -193 570 ++---", Panels());
            // Back at the top of its content, a drag down of 130 would take the panel to -193 -
            // 130 = -323, past halfway, so it snaps down to rest.
            list.normalizedPosition = new Vector2(0, 1);
            Drag(s, list, -130);
            Assert.Equal("-434 -434 320 --+++", Panels());
        }
    }

    [Fact]
    public void TopMenuSoundShopCreditsRankAndJewels()
    {
        Launch(Quiet, (s, file) =>
        {
            // The first toggle turns sound off; of these clicks only one sound is logged, and the
            // setting is saved as 0.
            var log = s.Run("wait 4", "click ToggleSound", "click OnPressButtonCredits", "wait 0.1", "click OnEventClose", "click ToggleLike");
            Assert.Equal(1, Count(log, "SFX "));
            Assert.Equal(0, PlayerPrefs.GetInt("SoundEffect", -1));
            // Turning sound back on makes the next click audible and saves 1.
            Has(s.Run("click ToggleSound", "click ToggleMusic", "wait 0.1", "quit"), "SFX mcpt_common_click");
            Assert.Equal(1, PlayerPrefs.GetInt("SoundEffect", -1));
        }, (s, file) =>
        {
            // The second launch reads the prefs the first one quit with. Credits and the jewel
            // shop each open as the only popup, and the shop opened from the top menu carries the
            // NULL reason.
            Has(s.Run("wait 4", "click OnEventClose", "click OnPressButtonCredits", "wait 0.1", "show", "click OnEventClose", "click OnPressButtonJewelShop", "wait 0.1", "show"),
                "popups: PopupCredit(Clone)\n", "popups: PopupJewelShop(Clone)\n");
            Assert.Equal(AppEventManager.NeededJewelsForWhat.NULL, AppEventManager.m_TempBox.jewelCategory);
            // Watching the shop's ad adds 5 jewels, 25 to 30, within 1.5 s.
            Has(s.Run("click ItemJewelAd", "wait 1.5", "show"), "UITopMenu/TextJewel: 30");
            // Offline, opening the shop gives the offline popup instead.
            Has(s.Run("click OnEventClose", "net off", "click OnPressButtonJewelShop", "wait 0.1", "show"), "popups: PopupNetworkOffline(Clone)\n");
            // Signed out on this launch: Rank signs in first.
            Has(s.Run("click OnPressButtonRank"), "Authenticate signed in\nGPGS LoginCallBack : result = True\nPlayGamesPlatform.ShowLeaderboardUI");
            // Once signed in, a second press goes straight to the leaderboard.
            var log = s.Run("click OnPressButtonRank");
            Assert.DoesNotContain("Authenticate", log);
            Has(log, "PlayGamesPlatform.ShowLeaderboardUI");
        });
    }

    [Fact]
    public void EscapeAsksAndOkQuitsTheApp()
    {
        Launch(Quiet, (s, file) =>
        {
            // Escape opens the quit popup; closing it leaves an empty popup list and no quit
            // request.
            var log = s.Run("wait 4", "key Escape", "wait 0.1", "show", "click OnEventClose", "wait 0.1", "show");
            Has(log, "popups: PopupQuitGame(Clone)\n", "popups: \n");
            Assert.False(Engine.QuitRequested);
            // OK requests the quit, cancels pending notifications and schedules one a day ahead
            // (TimeSpan text 1.00:00:00), and the saved prefs mark FirstPlay as 0.
            log = s.Run("key Escape", "wait 0.1", "click OnEventOK");
            Assert.True(Engine.QuitRequested);
            Has(log, "Notifications cancelled\nNotification scheduled in 1.00:00:00");
            Has(File.ReadAllText(file), "\"FirstPlay\": 0");
        });
    }

    [Fact]
    public void LobbyShowsTheNoticeOnceThenTheCrossPromotionToReturningPlayers()
    {
        // With no prefs file the notice opens; two touches and the details button follow.
        Launch(null, (s, file) =>
        {
            var log = s.Run("wait 4", "show", "touch", "touch", "click OnPressButtonShowDetails");
            Has(log, "popups: PopupGDPR(Clone)\n", "STEP=02. First Game Screen is Displayed", "Application.OpenURL http://policy.publisher.example/pp.html");
            Assert.Equal(2, Count(log, "STEP=03. First Time Touched")); // Facebook and Appboy, once
            // The notice is closed through its own handler, then a game is played and failed,
            // which brings the player back to the lobby.
            log = s.Run(new[] { "press UIPopupGDPR.OnEventClose" }.Concat(PlayAndFail.Split('|')).ToArray());
            Has(log, "STEP=07. Back To Lobby", "scene: Lobby");
            // Only the text from the last "popups:" line on is checked, so the notice shown
            // earlier in this output does not count.
            Assert.DoesNotContain("PopupGDPR", log.Substring(log.LastIndexOf("popups:")));
            Assert.DoesNotContain("PopupCrossPromotion", log);
            // quit saves GDPRNotice as 1, which the next run reads.
            s.Run("quit");
            Has(File.ReadAllText(file), "\"GDPRNotice\": 1");
        }, (s, file) =>
        {
            // The returning launch opens the cross promotion, its button opens a link, and no
            // first-launch funnel step is logged.
            var log = s.Run("wait 4", "show", "click OnPressCrossPromotion");
            Has(log, "popups: PopupCrossPromotion(Clone)\n", "Application.OpenURL https://go.onelink.me/app/YOUR_LINK_ID");
            Assert.DoesNotContain("INITIAL_LAUNCH_FUNNEL", log);
            // After a game, the return to the lobby no longer shows the cross promotion.
            log = s.Run(PlayAndFail.Split('|'));
            Has(log, "scene: Lobby");
            Assert.DoesNotContain("PopupCrossPromotion", log);
        });
    }

    [Fact]
    public void SomethingNewOpensForAReturningPlayerWithNoStoredVersion()
    {
        // FirstPlay 0 with no PrevAppVersion: the lobby stacks SomethingNew after the cross
        // promotion, then stores the current version.
        Launch("{\"FirstPlay\":0,\"GDPRNotice\":1}", (s, file) =>
        {
            Has(s.Run("wait 4", "show"), "popups: PopupCrossPromotion(Clone), PopupSomethingNew(Clone)\n",
                "PopupSomethingNew(Clone)/TextDesc: Version 1.3.0: new songs and new cat tiles are here!");
            Assert.Equal("1.3.0", PlayerPrefs.GetString("PrevAppVersion"));
        });
    }
}
