using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // song_01: tier markers at rows 14, 32, 48 (scores 18, 37, 57); long tiles at 14 (2 rows),
    // 32 (2), 48 (3); double tiles at rows 0 and 34; 51 rows a loop.
    static Session Start(bool begin = true)
    {
        var s = new Session("Lobby", "--seed", "1");
        s.Run("wait 0.1", "press ItemListMusic[0].OnPressPlay", "wait 0.1");
        if (begin) s.Run("click ButtonStart");
        return s;
    }

    static GameManager Gm { get { return Session.Find<GameManager>(); } }

    static TileRow Row(int n) { return Gm.tileRowContainer.GetComponentsInChildren<TileRow>().First(r => r.currentRow == n); }

    static string Event(Session s, string name) { return s.Log.Split('\n').Last(l => l.StartsWith("FB.LogAppEvent " + name)); }

    [Fact]
    public void FirstGameShowsTheTutorialOnceLogsTheStartAndSavesThePlayCount()
    {
        using (var s = Start(false))
        {
            Assert.Contains("popups: PopupTutorial", s.Run("show"));
            Assert.Contains("SONG_NUMBER=1, SONG_TITLE=Ode to Joy", Event(s, "GAME_STARTED"));
            Assert.Equal(1, PlayerPrefsX.GetIntArray("ListPlayCount")[0]);
            Assert.Contains("PopupTutorial", s.Run("wait 4.8", "show"));
            Assert.DoesNotContain("PopupTutorial", s.Run("wait 0.3", "show"));
            s.Run("click ButtonStart", "tap wrong", "wait 2.1", "click OnPressButtonRetry", "wait 1");
            Assert.DoesNotContain("PopupTutorial", s.Run("show"));
            Assert.Contains("PLAY_COUNT_THIS_SONG_BEFORE=1, SESSION_COUNT_PLAY=2", Event(s, "GAME_STARTED"));
            Assert.Equal(2, PlayerPrefsX.GetIntArray("ListPlayCount")[0]);
        }
    }
    [Theory]
    [InlineData(0.6f, 3)]  // a long tile of 2 rows held to its end: 2n-1
    [InlineData(0.1f, 1)]  // released within its first row
    public void StartScrollsAtTheSongsBpmAndTapsHoldsAndAWrongTapScore(float hold, int points)
    {
        using (var s = Start(false))
        {
            var gm = Gm;
            var y = gm.tileRowContainer.localPosition.y;
            s.Run("wait 0.5");
            Assert.Equal(y, gm.tileRowContainer.localPosition.y);
            s.Run("click ButtonStart", "wait 0.5");
            Assert.True(gm.isPlaying);
            Assert.Equal(-570, gm.tileRowContainer.localPosition.y - y, 1);  // 120 BPM: a row of 285 each 0.25 s
            Assert.Contains(gm.tileRowContainer.GetComponentsInChildren<TileRow>(), r => r.currentRow == 7);
            s.Run("tap");
            Assert.Equal(0, gm.clearRow);  // the double tile's other half is left
            s.Run("tap", "play 13");
            Assert.Equal(15, gm.curScore);
            s.Run("hold " + hold, "wait 0.05");
            Assert.Equal(15 + points, gm.curScore);
            Assert.Equal(16, gm.clearRow);
            var row = Row(16);
            s.Run("tap wrong");
            Assert.Contains(row.tiles, t => !t.isTargetTile && t.tileImage.color == Color.red);
            Assert.False(gm.isPlaying);
            Assert.Contains("SFX C1", s.Log);
        }
    }
}
