using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    const string Quiet = "{\"GDPRNotice\":1}";

    /// <summary>Runs body with a prefs file holding json (none when null), then removes the file.</summary>
    static void WithPrefs(string json, Action<string> body)
    {
        var file = Path.GetTempFileName();
        if (json == null) File.Delete(file); else File.WriteAllText(file, json);
        try { body(file); } finally { File.Delete(file); }
    }

    /// <summary>The "name: text" of each shown Text under path, in order.</summary>
    static string[] Texts(string shown, string path)
    {
        return shown.Split('\n').Where(l => l.Contains("/" + path + "/")).Select(l => l.Substring(l.LastIndexOf('/') + 1).Trim()).ToArray();
    }

    static int Count(string log, string what) { return Regex.Matches(log, Regex.Escape(what)).Count; }

    static ItemListMusic[] Songs(ScrollRect list) { return list.GetComponentsInChildren<ItemListMusic>(); }

    /// <summary>P play, A unlock by ad, J unlock by jewels: the buttons a song row shows.</summary>
    static string Lock(ItemListMusic m)
    {
        return (m.objButtonPlay.activeSelf ? "P" : "") + (m.objButtonUnlockAd.activeSelf ? "A" : "") + (m.objButtonUnlockJewel.activeSelf ? "J" : "");
    }

    [Fact]
    public void MusicTabListsEverySongAndLikeTabTheLikedOnes()
    {
        WithPrefs("{\"GDPRNotice\":1,\"ListLike\":\"0,1,1\",\"ListHighestScore\":\"120,0,0\"}", file =>
        {
            using (var s = new Session("--prefs", file))
            {
                var shown = s.Run("wait 4", "show");
                var lobby = Session.Find<UILobby>();
                Assert.Equal(new[] {
                    "textNumber: 1", "textTitle: Ode to Joy", "textComposer: Beethoven", "textBestScore: BEST 120",
                    "textNumber: 2", "textTitle: Twinkle, Twinkle, Little Star", "textComposer: Traditional", "textBestScore: BEST 0",
                    "textPrice: 30", "textNumber: 3", "textTitle: Minuet in G", "textComposer: Petzold", "textBestScore: BEST 0" },
                    Texts(shown, "ScrollRectMusic/Content"));
                Assert.Equal(new[] { "P", "A", "J" }, Songs(lobby.scrollRectMusic).Select(Lock));
                var content = lobby.scrollRectMusic.GetComponent<UIListMusic>().content;
                Assert.Equal("ItemListMusicNew(Clone)", content.GetChild(3).name);
                Assert.Equal(4 * 160 + 40, content.sizeDelta.y);

                shown = s.Run("click ToggleLike", "wait 0.1", "show");
                Assert.Contains("SFX mcpt_common_click", shown);
                Assert.DoesNotContain("ScrollRectMusic", shown);
                Assert.Equal(new[] { "textNumber: 2", "textNumber: 3" }, Texts(shown, "ScrollRectLike/Content").Where(t => t.StartsWith("textNumber")));
                Assert.Equal(new[] { "A", "J" }, Songs(lobby.scrollRectLike).Select(Lock));
                Assert.Equal(3, lobby.scrollRectLike.GetComponent<UIListMusic>().content.childCount);

                shown = s.Run("click ToggleMusic", "wait 0.1", "click ToggleMusic", "wait 0.1", "show");
                Assert.Equal(2, Count(shown, "SFX mcpt_common_click"));
                Assert.DoesNotContain("ScrollRectLike", shown);
                Assert.Equal(13, Texts(shown, "ScrollRectMusic/Content").Length);
            }
        });
    }
    [Fact]
    public void UnlockingASongByJewelsOrByAdOpensItAndSavesIt()
    {
        WithPrefs("{\"GDPRNotice\":1,\"JewelCount\":100}", file =>
        {
            using (var s = new Session("--prefs", file))
            {
                s.Run("wait 4");
                var songs = Songs(Session.Find<UILobby>().scrollRectMusic);
                var log = s.Run("press ItemListMusic[2].OnPressUnlockJewel", "wait 0.1", "show");
                Assert.Contains("jewels: 70", log);
                Assert.Contains("UITopMenu/TextJewel: 70", log);
                Assert.Contains("SFX mcpt_lobby_use_jewel", log);
                Assert.Contains("SONG_UNLOCKED {COST_IN_JEWELS=30, COST_TYPE=Jewel, COUNT_UNLOCKED_SONGS=1,", log);
                Assert.Contains("SONG_NUMBER=3, SONG_TITLE=Minuet in G, TILE=1, VERSION_MOBILE_CLIENT=1.3.0, WHERE=Lobby}", log);
                Assert.Contains("PARAMETER=3,", log);
                Assert.Contains("STEP=08. First Time Unlock Song", log);
                Assert.DoesNotContain("textPrice", log);
                Assert.Equal("P", Lock(songs[2]));

                log = s.Run("press ItemListMusic[1].OnPressUnlockAd", "wait 0.1");
                Assert.Contains("IronSource.showRewardedVideo", log);
                Assert.Contains("SONG_UNLOCKED {COST_IN_JEWELS=0, COST_TYPE=AD, COUNT_UNLOCKED_SONGS=2,", log);
                Assert.Equal(1, Count(log, "FB.LogAppEvent SONG_UNLOCKED"));
                Assert.Equal(new[] { "P", "P", "P" }, songs.Select(Lock));
                s.Run("quit");
            }
            var saved = File.ReadAllText(file);
            Assert.Contains("\"ListLock\": \"0,0,0\"", saved);
            Assert.Contains("\"UnlockedSongsCount\": 2", saved);
        });
    }

    [Fact]
    public void ShortOfJewelsOrOfflineTheSongStaysLocked()
    {
        using (var s = new Session())
        {
            s.Run("wait 4", "click OnEventClose", "wait 0.1");
            var songs = Songs(Session.Find<UILobby>().scrollRectMusic);
            var log = s.Run("press ItemListMusic[2].OnPressUnlockJewel", "wait 0.1", "show");
            Assert.Contains("popups: PopupJewelShop(Clone)\n", log);
            Assert.Contains("jewels: 25", log);
            Assert.DoesNotContain("SONG_UNLOCKED", log);
            Assert.Equal("J", Lock(songs[2]));
            // What the jewels were needed for goes out with a purchase made in that shop.
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            log = s.Run("click ItemJewel1", "wait 3", "show");
            Assert.Contains("NEEDED_JEWELS_FOR_WHAT=Unlock Song", log);
            Assert.Contains("UITopMenu/TextJewel: 75", log);

            log = s.Run("click OnEventClose", "net off", "press ItemListMusic[1].OnPressUnlockAd", "wait 0.1", "show");
            Assert.Contains("popups: PopupNetworkOffline(Clone)\n", log);
            Assert.DoesNotContain("IronSource", log);
            Assert.Equal(new[] { "P", "A", "J" }, songs.Select(Lock));
        }
    }
    [Fact]
    public void TileCarouselUsesFreeSkinsAndUnlocksLockedOnes()
    {
        WithPrefs(Quiet, file =>
        {
            using (var s = new Session("--prefs", file))
            {
                s.Run("wait 4");
                var sel = Session.Find<UITileSelector>();
                Assert.Equal(7, sel.tiles.Length);
                var log = s.Run("click RightArrow", "wait 1", "show");
                Assert.Contains("textSelectedTileName: Pepper", log);
                Assert.Contains("imgSelectedTile=lobby_tile_2", log);
                Assert.DoesNotContain("TILE_CHANGED", log);
                Assert.False(sel.objSelectedButton.activeSelf);
                Assert.Equal(1, Session.Find<PlayerDataManager>().TileIndex);

                log = s.Run("click 0", "wait 1", "show");
                Assert.Contains("textSelectedTileName: Snowball", log);
                Assert.Contains("imgSelectedTile=lobby_tile_1", log);
                Assert.Contains("TILE_TYPE_BEFORE=1, TILE_TYPE_NEW=0,", log);
                Assert.True(sel.objSelectedButton.activeSelf);
                Assert.Equal(0, PlayerPrefs.GetInt("TileIndex", -1));

                log = s.Run("click 2", "wait 1", "press ItemListTile[2].OnPressAD", "wait 0.1", "show");
                Assert.Contains("TILE_UNLOCKED {COST_IN_JEWELS=0, COST_TYPE=AD, COUNT_UNLOCKED_TILES=2,", log);
                Assert.Contains("TILE_NAME=Pepper, TILE_NUMBER=3,", log);
                Assert.Contains("imgSelectedTile=lobby_tile_3", log);
                Assert.True(sel.objSelectedButton.activeSelf);
                Assert.False(sel.tiles[2].GetComponent<ItemListTile>().ObjButtonAd.activeSelf);
                Assert.Equal(2, PlayerPrefs.GetInt("TileIndex", -1));

                log = s.Run("click 4", "wait 1", "press ItemListTile[4].OnPressBuyByJewel", "wait 0.1", "show");
                Assert.Contains("jewels: 5", log);
                Assert.Contains("TILE_UNLOCKED {COST_IN_JEWELS=20, COST_TYPE=Jewel,", log);
                Assert.Contains("imgSelectedTile=lobby_tile_5", log);
                Assert.DoesNotContain("Panel/4/ObjButtonJewel", log);
                Assert.Equal("0,0,0,1,0,2,2", PlayerPrefs.GetString("TileLock"));
                Assert.Equal(4, PlayerPrefs.GetInt("TileIndex", -1));

                log = s.Run("click 5", "wait 1", "press ItemListTile[5].OnPressBuyByJewel", "wait 0.1", "show");
                Assert.Contains("popups: PopupJewelShop(Clone)\n", log);
                Assert.Equal(AppEventManager.NeededJewelsForWhat.Unlock_Tile, AppEventManager.m_TempBox.jewelCategory);
                Assert.Contains("Panel/5/ObjButtonJewel/TextJewelPrice: 40", log);
            }
        });
    }

    [Fact]
    public void ArrowsStopAtTheEndsWhileTheCarouselWraps()
    {
        WithPrefs("{\"GDPRNotice\":1,\"TileIndex\":0}", file =>
        {
            using (var s = new Session("--prefs", file))
            {
                s.Run("wait 4");
                var sel = Session.Find<UITileSelector>();
                Assert.False(sel.leftArrow.activeSelf);
                s.Run("press UITileSelector.SelectTileWithArrow false", "wait 1");
                Assert.Equal(0, sel.selectedTileIndex);
                // The last skin waits on the left of the first: a drag of one step to the right lands on it.
                Assert.Equal(-200, sel.tiles[6].transform.localPosition.x);
                sel.BeginDrag();
                sel.panel.anchoredPosition = new Vector2(190, 0);
                s.Run("wait 0.5");
                sel.EndDrag();
                var log = s.Run("wait 0.5", "show");
                Assert.Contains("textSelectedTileName: Moonbeam", log);
                Assert.Equal(200, sel.panel.anchoredPosition.x);
                Assert.Equal(0, Session.Find<PlayerDataManager>().TileIndex);
                Assert.False(sel.rightArrow.activeSelf);
                log = s.Run("click LeftArrow", "wait 1", "show");
                Assert.Contains("textSelectedTileName: Captain Woof", log);
                Assert.True(sel.rightArrow.activeSelf && sel.leftArrow.activeSelf);
            }
        });
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void NewBadgeShowsOnLaterSkinsOnceADayHasPassed(int days, bool badge)
    {
        long date = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - days * 86400 - 60;
        WithPrefs("{\"GDPRNotice\":1,\"WDate\":" + date + "}", file =>
        {
            using (var s = new Session("--prefs", file))
            {
                s.Run("wait 4");
                var badges = Session.Find<UITileSelector>().tiles.Select(t => t.GetComponent<ItemListTile>().NewBadge.activeSelf);
                Assert.Equal(Enumerable.Range(0, 7).Select(i => badge && i >= 6), badges);
                Assert.Equal(badge, PlayerPrefs.GetInt("IsUnlockAfterDay1") == 1);
            }
        });
    }
    /// <summary>A finger drag of dy on the panel through its EventTrigger, as the scene binds it; flick is the last frame's move.</summary>
    static void Drag(ScrollRect panel, float dy, float flick = 0, bool release = true)
    {
        var trigger = panel.GetComponent<EventTrigger>();
        trigger.Fire(EventTriggerType.BeginDrag, new PointerEventData { position = new Vector2(500, 800) });
        trigger.Fire(EventTriggerType.Drag, new PointerEventData { position = new Vector2(500, 800 + dy) });
        if (release) trigger.Fire(EventTriggerType.EndDrag, new PointerEventData { position = new Vector2(500, 800 + dy), delta = new Vector2(0, flick) });
    }

    /// <summary>Music, like and tile panel heights, then which of list scrolling, tile picker, arrows and select button are on.</summary>
    static string Panels(UILobby l)
    {
        Func<ScrollRect, float> y = r => r.transform.localPosition.y;
        return y(l.scrollRectMusic) + " " + y(l.scrollRectLike) + " " + y(l.scrollRectTile) + " " + (l.scrollRectMusic.enabled ? "S" : "-") + (l.scrollRectLike.enabled ? "S" : "-")
            + (l.objTileContent.activeSelf ? "T" : "-") + (l.ObjTileArrowGroup.activeSelf ? "A" : "-") + (l.uiTileSelector.objSelectedButton.activeSelf ? "B" : "-");
    }

    [Fact]
    public void DraggingTheListRaisesAndLowersThePanels()
    {
        using (var s = new Session("Lobby"))
        {
            s.Run("wait 0.5");
            var l = Session.Find<UILobby>();
            Assert.Equal("-434 -434 320 -STAB", Panels(l));
            Drag(l.scrollRectMusic, 100);
            Assert.Equal("-334 -434 420 -STAB", Panels(l));
            Drag(l.scrollRectMusic, 400, 0, false);
            Assert.Equal("-193 -434 570 -STAB", Panels(l));
            Drag(l.scrollRectMusic, 400);
            s.Run("wait 1");
            Assert.Equal("-193 -193 570 SS---", Panels(l));
            Assert.True(l.objSelectedTile.activeSelf);
            Drag(l.scrollRectMusic, -500, -30, false);
            Assert.Equal("-434 -193 320 SS---", Panels(l));
            Drag(l.scrollRectMusic, -50, -30);
            s.Run("wait 1");
            Assert.Equal("-434 -434 320 -STAB", Panels(l));
            Assert.False(l.objSelectedTile.activeSelf);

            s.Run("click ToggleLike", "wait 0.1");
            Drag(l.scrollRectLike, 30, 25);
            s.Run("wait 1");
            Assert.Equal("-193 -193 570 -S-AB", Panels(l));
            Drag(l.scrollRectLike, -200);
            s.Run("wait 1");
            Assert.Equal("-434 -434 320 --TAB", Panels(l));
        }
    }

    [Fact]
    public void PanelMovesOnlyWithTheListAtItsTopAndSnapsByHalfway()
    {
        using (var s = new Session("Lobby"))
        {
            s.Run("wait 0.5");
            var l = Session.Find<UILobby>();
            // Released below halfway (-313.5) without a flick it stays; a flick of 20 raises it.
            Drag(l.scrollRectMusic, 120);
            s.Run("wait 1");
            Assert.Equal("-314 -434 440 -STAB", Panels(l));
            Drag(l.scrollRectMusic, 10, 20);
            s.Run("wait 1");
            Assert.Equal("-193 -193 570 SS---", Panels(l));
            // Scrolled inside the list, a drag down scrolls the list, not the panel.
            l.scrollRectMusic.normalizedPosition = new Vector2(0, 0.5f);
            Drag(l.scrollRectMusic, -100, -30);
            s.Run("wait 1");
            Assert.Equal("-193 -193 570 SS---", Panels(l));
            l.scrollRectMusic.normalizedPosition = new Vector2(0, 1);
            Drag(l.scrollRectMusic, -130);
            s.Run("wait 1");
            Assert.Equal("-434 -434 320 -STAB", Panels(l));
        }
    }
    [Fact]
    public void TopMenuSoundShopCreditsRankAndJewels()
    {
        WithPrefs(Quiet, file =>
        {
            using (var s = new Session("--prefs", file))
            {
                s.Run("wait 4");
                var log = s.Run("click ToggleSound", "click OnPressButtonCredits", "wait 0.1", "click OnEventClose", "click ToggleLike", "click RightArrow", "wait 1");
                Assert.Equal(1, Count(log, "SFX "));
                Assert.Equal(0, PlayerPrefs.GetInt("SoundEffect", -1));
                log = s.Run("click ToggleSound", "click ToggleMusic", "wait 0.1");
                Assert.Contains("SFX mcpt_common_click", log);
                Assert.Equal(1, PlayerPrefs.GetInt("SoundEffect", -1));
                s.Run("quit");
            }
            using (var s = new Session("--prefs", file))
            {
                var log = s.Run("wait 4", "click OnEventClose", "click OnPressButtonCredits", "wait 0.1", "show");
                Assert.Contains("popups: PopupCredit(Clone)\n", log);
                log = s.Run("click OnEventClose", "click OnPressButtonJewelShop", "wait 0.1", "show");
                Assert.Contains("popups: PopupJewelShop(Clone)\n", log);
                Assert.Equal(AppEventManager.NeededJewelsForWhat.NULL, AppEventManager.m_TempBox.jewelCategory);
                log = s.Run("click ItemJewelAd", "wait 1.5", "show");
                Assert.Contains("UITopMenu/TextJewel: 30", log);
                log = s.Run("click OnEventClose", "net off", "click OnPressButtonJewelShop", "wait 0.1", "show");
                Assert.Contains("popups: PopupNetworkOffline(Clone)\n", log);

                log = s.Run("click OnPressButtonRank");
                Assert.Contains("PlayGamesPlatform.Authenticate signed in\nGPGS LoginCallBack : result = True\nPlayGamesPlatform.ShowLeaderboardUI", log);
                log = s.Run("click OnPressButtonRank");
                Assert.DoesNotContain("Authenticate", log);
                Assert.Contains("PlayGamesPlatform.ShowLeaderboardUI", log);
            }
        });
    }
    [Fact]
    public void EscapeAsksAndOkQuitsTheApp()
    {
        WithPrefs(Quiet, file =>
        {
            using (var s = new Session("--prefs", file))
            {
                var log = s.Run("wait 4", "key Escape", "wait 0.1", "show", "click OnEventClose", "wait 0.1", "show");
                Assert.Contains("popups: PopupQuitGame(Clone)\n", log);
                Assert.EndsWith("popups: \n", log.Substring(0, log.LastIndexOf("popups: ") + 9));
                Assert.False(Engine.QuitRequested);
                log = s.Run("key Escape", "wait 0.1", "click OnEventOK");
                Assert.True(Engine.QuitRequested);
                Assert.Contains("Notifications cancelled\nNotification scheduled in 1.00:00:00", log);
            }
            Assert.Contains("\"FirstPlay\": 0", File.ReadAllText(file));
        });
    }
}
