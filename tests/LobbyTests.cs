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
}
