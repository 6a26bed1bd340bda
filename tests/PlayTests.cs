/*
 * Plays song_01 in the Game scene under a fixed seed and checks scroll speed, scoring, tiers,
 * bonus time, continues, the result popup and the app events that are logged. Start enters the
 * game from the lobby and can press Start. Each test then drives the live GameManager found
 * through Session.Find and reads rows by their currentRow. Event and BonusTiles read the whole
 * session log, while Run returns the text of one call. Where a test sets Session.Prefs, it does so
 * before Start, so those prefs are written for that session.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // song_01: tier markers at rows 14, 32, 48 (scores 18, 37, 57); long tiles at 14 (2 rows),
    // 32 (2), 48 (3); double tiles at rows 0 and 34; 51 rows.
    static Session Start(bool begin = true, int seed = 1)
    {
        // A fixed seed makes the random parts of a game repeat between runs; the recommended-song
        // cases pass other seeds.
        var s = new Session("Lobby", "--seed", seed.ToString());
        s.Run("wait 0.1", "press ItemListMusic[0].OnPressPlay", "wait 0.1");
        // Without this click the game waits on the start screen with the tutorial, so a test can
        // check the still container first.
        if (begin) s.Run("click ButtonStart");
        return s;
    }

    static GameManager Gm { get { return Session.Find<GameManager>(); } }

    static TileRow[] Rows { get { return Gm.tileRowContainer.GetComponentsInChildren<TileRow>(); } }

    /// <summary>
    /// Throws from LINQ First when no row under the container has currentRow n.
    /// </summary>
    static TileRow Row(int n) { return Rows.First(r => r.currentRow == n); }

    /// <summary>
    /// Takes the latest matching line, so after a retry the newer GAME_STARTED is read; Last throws
    /// if the event was never logged.
    /// </summary>
    static string Event(Session s, string name) { return s.Log.Split('\n').Last(l => l.StartsWith("FB.LogAppEvent " + name)); }

    static void Shows(string text, params string[] parts) { foreach (var p in parts) Assert.Contains(p, text); }

    static void BonusTiles(Session s, int count)
    {
        // 17 is the length of the "bonusTileCOunt = " prefix. The last two values must straddle
        // count, the one before below it and the last at or above it, so the count stopped as it
        // reached count; at least two such lines are needed.
        var n = s.Log.Split('\n').Where(l => l.StartsWith("bonusTileCOunt = ")).Select(l => int.Parse(l.Substring(17))).ToArray();
        Assert.True(n[n.Length - 2] < count && n.Last() >= count);
    }

    [Fact]
    public void FirstGameShowsTheTutorialOnceLogsTheStartAndSavesThePlayCount()
    {
        using (var s = Start(false))
        {
            // Before Start the tutorial is up, the game start is already logged, and a play count
            // of 1 is saved.
            Assert.Contains("popups: PopupTutorial", s.Run("show"));
            Assert.Contains("SONG_NUMBER=1, SONG_TITLE=Ode to Joy", Event(s, "GAME_STARTED"));
            Assert.Equal(1, PlayerPrefsX.GetIntArray("ListPlayCount")[0]);
            // The tutorial stays through 4.8 s and is gone by 5.1 s.
            Assert.Contains("PopupTutorial", s.Run("wait 4.8", "show"));
            Assert.DoesNotContain("PopupTutorial", s.Run("wait 0.3", "show"));
            // A retry after a fail starts a second game without the tutorial; it logs one earlier
            // play of this song and saves a count of 2.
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
            // Before Start the container does not move.
            Assert.Equal(y, gm.tileRowContainer.localPosition.y);
            s.Run("click ButtonStart", "wait 0.5");
            Assert.Equal(-570, gm.tileRowContainer.localPosition.y - y, 1);  // 120 BPM: a row of 285 each 0.25 s
            Assert.Contains(Rows, r => r.currentRow == 7);
            s.Run("tap");
            Assert.Equal(0, gm.clearRow);  // the double tile's other half is left
            // hold keeps the long tile at row 14 down for the given seconds: 0.6 outlasts its two
            // rows at 0.25 s each, and 0.1 lets go within the first.
            s.Run("tap", "play 13", "hold " + hold, "wait 0.05");
            Row(14).tiles.First(t => !t.isTargetTile).OnPointerDown(null);  // a cleared row: nothing
            Row(17).tiles.First(t => t.isTargetTile).OnPointerDown(null);  // a target ahead: nothing
            Assert.True(gm.isPlaying);
            // Neither stray press ends play; clearRow is 16 once the two-row long tile is done.
            Assert.Equal(new[] { 15 + points, 16 }, new[] { gm.curScore, gm.clearRow });
            var row = Row(16);
            s.Run("tap wrong");
            // The wrong tap turns an empty tile red, ends play and plays the C1 sound.
            Assert.Contains(row.tiles, t => !t.isTargetTile && t.tileImage.color == Color.red);
            Assert.False(gm.isPlaying);
            Assert.Contains("SFX C1", s.Log);
        }
    }

    [Fact]
    public void SongOneRaisesTiersAtItsMarkersThenBonusTimeThenTheResult()
    {
        using (var s = Start())
        {
            var gm = Gm;
            // rows played to each marker; tier reached; jewels saved 3, 4, 5; BPM + 10 a tier
            foreach (var step in new[] { new[] { 15, 0, 3, 130 }, new[] { 17, 1, 7, 140 }, new[] { 15, 2, 12, 150 } })
            {
                s.Run("play " + step[0]);
                Assert.Equal(step.Skip(1), new[] { gm.tier, gm.savedJewel, (int)gm.curBPM });
                // The lit star matches the index of the tier just reached.
                Assert.True(gm.ObjTierStar[step[1]].activeSelf);
            }
            Assert.True(gm.isBonusPlaying);
            // In bonus time the pause button only shows the bonus text.
            Assert.Contains("TextDesc: Bonus Time!", s.Run("click ButtonPause", "show"));
            Assert.True(gm.isPlaying);  // no pause in bonus time
            // The lowest row past the song's 51 rows is a bonus row.
            var row = Rows.Where(r => r.currentRow > 51).OrderBy(r => r.currentRow).First();
            row.tiles.First(t => !t.isTargetTile).OnPointerDown(null);  // an empty lane of a bonus row
            row.tiles.First(t => t.isTargetTile).OnPointerDown(null);
            // The jewel from the target tap is not yet counted at 0.9 s but is at 1.0 s.
            s.Run("wait 0.9");
            Assert.Equal(12, gm.savedJewel);
            s.Run("wait 0.1");
            Assert.Equal(13, gm.savedJewel);  // the jewel lands after its flight
            BonusTiles(s, 20);  // while the song's saved tier is below 2
            // Lobby jewels are 38, the 25 at the start plus 13 saved; no continue was offered.
            Shows(s.Run("wait 6", "show"), "scene: Lobby", "jewels: 38", "PopupGameResult(Clone)");  // the rest missed
            Assert.DoesNotContain("PopupContinueGame", s.Log);
        }
    }

    [Fact]
    public void EndlessStartsAtTheRushBpmLoopsAfterTheBonusAndRaisesCrowns()
    {
        using (var s = Start(false))
        {
            var gm = Gm;
            // Endless starts straight from the start screen at 160 BPM.
            s.Run("press GameManager.OnPressButtonStart Endless");
            Assert.Equal(160, gm.curBPM);
            s.Run("play 47");
            Assert.Equal(new[] { 2, 12, 175 }, new[] { gm.tier, gm.savedJewel, (int)gm.curBPM });  // rush + 5 a tier
            // Taps each bonus jewel tile until bonus time ends, at most 40 plays.
            for (int i = 0; gm.isBonusPlaying && i < 40; i++) s.Run("play 1");  // every jewel tile tapped
            Assert.Contains("TextDesc: Endless Mode!", s.Run("show"));
            // Jewels after the bonus, the base for the next tier's 7.
            int jewels = gm.savedJewel;
            for (int i = 0; gm.tier < 3 && i < 40; i++) s.Run("play 1");
            // the long tile at row 14's marker one loop on; 57 + 18; 7 jewels; rush + 4 * 5
            Assert.Equal(new[] { 65 + 2, 75, jewels + 7, 180 }, new[] { gm.clearRow, gm.curScore, gm.savedJewel, (int)gm.curBPM });
            Assert.True(gm.ObjTierCrown[0].activeSelf && !gm.ObjTierStar[0].activeSelf);
            // The lobby count is still 25 mid-game: saved jewels are not yet added while play goes
            // on.
            Assert.Contains("scene: Game\njewels: 25\npopups: \n", s.Run("show"));
            Assert.DoesNotContain("Exception", s.Log);
        }
    }

    [Fact]
    public void AFailAfterATierOffersContinuesAtDoublingPricesThenTheResult()
    {
        using (var s = Start())
        {
            var gm = Gm;
            // A fail after tier 0 opens the continue popup only after 2 s: it is absent at 1.9 s
            // and shown at 2.1 s with a price of 5 and 8 s to decide.
            Assert.DoesNotContain("PopupContinueGame", s.Run("play 16", "tap wrong", "wait 1.9", "show"));
            Shows(s.Run("wait 0.2", "show"), "textPriceOfRevive: x5", "textRemainTime: 8");
            // The ad revive costs no jewels and closes the popup, but play waits for the resume
            // button.
            Assert.Contains("jewels: 25\npopups: \n", s.Run("press UIPopupContinueGame.OnPressButtonReviveForAD", "wait 0.1", "show"));
            Assert.False(gm.isPlaying);
            s.Run("click ButtonResume");
            Assert.True(gm.isPlaying);
            Assert.Equal(new[] { 18, 19, 0, 130 }, new[] { gm.clearRow, gm.curScore, gm.tier, (int)gm.curBPM });
            // The price doubles with each continue: 5, 10, then 20.
            Assert.Contains("textPriceOfRevive: x10", s.Run("play 2", "wait 3.5", "show"));  // a missed row
            // 25 - 10 = 15 jewels, and the continue event logs the 10 spent.
            Assert.Contains("jewels: 15\npopups: \n", s.Run("press UIPopupContinueGame.OnPressButtonReviveForJewel", "wait 0.1", "show"));
            Assert.Contains("COST_IN_JEWELS=10, COST_TYPE=Jewel", Event(s, "GAME_CONTINUED"));
            s.Run("click ButtonResume", "wait 0.5", "play 1");  // the missed tile was pulled up to the middle
            Assert.Equal(new[] { 22, 22 }, new[] { gm.clearRow, gm.curScore });
            // At 20 the 15 jewels are too few, so the jewel revive opens the shop over the popup.
            Assert.Contains("textPriceOfRevive: x20", s.Run("tap wrong", "wait 3.1", "show"));
            var shown = s.Run("press UIPopupContinueGame.OnPressButtonReviveForJewel", "wait 3", "show");
            // the countdown stops while the shop is open, and starts again when it closes
            Shows(shown, "jewels: 15\npopups: PopupContinueGame(Clone), PopupJewelShop(Clone)", "textRemainTime: 7");
            Assert.Contains("textRemainTime: 8", s.Run("press UIPopupJewelShop.OnEventClose", "wait 0.1", "show"));
            // Without a revive the popup lasts 8 s: it is still there at 7.8 s, and at 8.0 s the
            // result shows in the lobby.
            Assert.Contains("PopupContinueGame", s.Run("wait 7.8", "show"));
            Shows(s.Run("wait 0.2", "show"), "scene: Lobby", "PopupGameResult(Clone)");
        }
    }

    [Fact]
    public void AMissedRowBlinksAndWithoutATierFailsStraightToTheResult()
    {
        using (var s = Start())
        {
            var gm = Gm;
            // Row 0's targets, kept before they scroll; it is the double row, so there are two.
            var targets = Row(0).tiles.Where(t => t.isTargetTile).ToArray();
            // At 1140 px/s (285 px per 0.25 s), a row 1350 up reaches the bottom after about 1.18
            // s, between this check and the next.
            s.Run("wait 1.15");
            Assert.True(gm.isPlaying);
            s.Run("wait 0.1");  // row 0, 1350 up, reaches the bottom
            Assert.False(gm.isPlaying);
            s.Run("wait 0.3");
            // The missed targets blink: hidden 0.3 s after the miss, back at 0.5 s.
            Assert.All(targets, t => Assert.False(t.tileImage.enabled));
            s.Run("wait 0.2");
            Assert.All(targets, t => Assert.True(t.tileImage.enabled));
            // The lobby follows 2 s after the miss, with no continue offered because no tier was
            // reached.
            Assert.Contains("scene: Game", s.Run("wait 1.3", "show"));
            Assert.Contains("scene: Lobby", s.Run("wait 0.2", "show"));
            Assert.DoesNotContain("PopupContinueGame", s.Log);
        }
    }

    [Fact]
    public void AfterThreeContinuesTheNextFailEndsInTheResult()
    {
        using (var s = Start())
        {
            // 16 rows reach the first tier, so the fails that follow offer a continue.
            s.Run("play 16");
            for (int i = 0; i < 3; i++)
                s.Run("tap wrong", "wait 2.1", "press UIPopupContinueGame.OnPressButtonReviveForAD", "wait 0.1", "click ButtonResume");
            Assert.Equal(3, Gm.retryCount);
            // The fourth fail skips the continue popup and goes to the result.
            Assert.Contains("PopupGameResult(Clone)", s.Run("tap wrong", "wait 2.1", "show"));
            Assert.Contains("COUNT_CONTINUED=3", Event(s, "GAME_ENDED"));
        }
    }

    [Fact]
    public void ParserSplitsDoubleTilesTwoLanesApartAndSumsTierScores()
    {
        using (var s = Start(false))
        {
            var parser = Session.Find<SongParser>();
            // The first three are the song's marker scores; the list goes on past them for later
            // loops.
            Assert.Equal(new[] { 18, 37, 57, 75, 114, 171 }, parser.listScoreByEachTier);
            // Index of each target tile in row 0; -9 marks the other tiles before they are
            // filtered out.
            var lanes = Row(0).tiles.Select((t, i) => t.isTargetTile ? i : -9).Where(i => i >= 0).ToArray();
            Assert.Equal(2, lanes.Length);
            Assert.Equal(2, lanes[1] - lanes[0]);
        }
    }

    [Fact]
    public void PauseFreezesPlayAndTheResumeButtonOnTheRowToClearGoesOn()
    {
        using (var s = Start())
        {
            var gm = Gm;
            // Pausing on row 5 stops the container and shows the resume button on that row.
            s.Run("play 5", "click ButtonPause");
            var y = gm.tileRowContainer.localPosition.y;
            Assert.False(gm.isPlaying);
            Assert.True(Row(5).objButtonResume.activeSelf);
            s.Run("wait 1");
            Assert.Equal(y, gm.tileRowContainer.localPosition.y);
            // Resume restarts the scroll within 0.1 s.
            s.Run("click ButtonResume", "wait 0.1");
            Assert.True(gm.isPlaying && gm.tileRowContainer.localPosition.y < y);
            Assert.Equal(new[] { 6, 6 }, new[] { gm.clearRow, gm.curScore });  // the row paused on counts as cleared
        }
    }

    [Fact]
    public void ResultAfterAFailedEndlessGameShowsCreditsAndSavesWhatWasReached()
    {
        // Song 1 starts with a best of 40 and a saved tier of 3.
        Session.Prefs = () => { PlayerPrefs.SetString("ListHighestScore", "40,0,0"); PlayerPrefs.SetString("ListTier", "3,-1,-1"); };
        using (var s = Start(false))
        {
            var gm = Gm;
            s.Run("press GameManager.OnPressButtonStart Endless", "play 47");
            // Waits out bonus time in 0.1 s steps, up to 10 s.
            for (int i = 0; gm.isBonusPlaying && i < 100; i++) s.Run("wait 0.1");  // no jewel tapped
            BonusTiles(s, 10);  // once the song's saved tier is 2 or more
            s.Run("tap wrong", "wait 2.1", "press UIPopupContinueGame.OnPressButtonGotoLobby");
            var result = Session.Find<UIPopupGameResult>();
            // The score starts at 0 and counts up; BEST shows the saved 40 while the new-best icon
            // is on.
            Shows(s.Run("show"), "textMusicName: 1. Ode to Joy", "textScore: 0", "textBestScore: BEST 40");
            Assert.True(result.iconNewBest.activeSelf);
            // 3 + 4 + 5 jewels, and 10 for a new best at tier 2
            Shows(s.Run("wait 1", "show"), "textScore: 57", "textRewardJewel: +22", "jewels: 47");
            Assert.True(result.ObjIconsStar.activeSelf);
            Assert.Equal(3, result.PosStars.Sum(p => p.childCount));
            // The saved tier stays 3 though only tier 2 was reached this game; the best becomes
            // 57.
            Assert.Equal(new[] { 3, 57 }, new[] { PlayerPrefsX.GetIntArray("ListTier")[0], PlayerPrefsX.GetIntArray("ListHighestScore")[0] });
            Shows(Event(s, "GAME_ENDED"), "END_STATE=3 Star, IS_ENDLESS_MODE=YES, IS_HIGH_SCORE=YES, IS_SOUND_ON=YES, JEWEL_REWARDED=22", "SCORE=57,");
        }
    }

    /// <summary>
    /// Columns: saved locks, play counts, jewels, seed, the recommended song's number, the button
    /// to press, and the jewels left after it (-1 when the shop opens instead).
    /// </summary>
    [Theory]
    [InlineData("0,1,1", "0,0,0", 25, 1, 2, "UnlockAd", 25)]  // locked, free by an ad
    [InlineData("0,1,1", "0,0,0", 40, 1, 3, "Unlock", 10)]  // locked, unplayed, affordable
    [InlineData("0,0,1", "0,0,0", 25, 1, 2, "Play", 25)]  // open, unplayed
    [InlineData("0,0,1", "0,1,0", 25, 5, 3, "Unlock", -1)]  // no group: any song; too few jewels
    public void RecommendedSongFollowsItsGroupsAndItsButtonsWork(string locks, string plays, int jewels, int seed, int song, string button, int left)
    {
        Session.Prefs = () => { PlayerPrefs.SetString("ListLock", locks); PlayerPrefs.SetString("ListPlayCount", plays); PlayerPrefs.SetInt("JewelCount", jewels); };
        using (var s = Start(true, seed))
        {
            var title = Session.Find<SongData>().listMusic[song - 1].musicTitle;
            // An immediate fail reaches the result, whose recommended song is checked by title.
            Assert.Contains("textRecommendSongTitle: " + title, s.Run("tap wrong", "wait 2.1", "show"));
            // Only an open song shows a play button.
            Assert.Equal(button == "Play", Session.Find<UIPopupGameResult>().btnRecommedSongPlay.activeInHierarchy);
            var shown = s.Run("click btnRecommedSong" + button, "wait 1", "show");
            // With too few jewels the count is unchanged and the shop opens, so nothing else is
            // checked.
            if (left < 0) { Shows(shown, "jewels: " + jewels, "PopupJewelShop"); return; }
            Shows(shown, "jewels: " + left, "scene: Game");
            Assert.Contains("SONG_NUMBER=" + song + ", SONG_TITLE=" + title, Event(s, "GAME_STARTED"));
            // The recommended song is started and left unlocked.
            Assert.False(PlayerPrefsX.GetBoolArray("ListLock")[song - 1]);
        }
    }

    [Fact]
    public void RetryPlaysAgainLikeSavesAtOnceAndTheThirdGameRatesAndShowsAnAd()
    {
        using (var s = Start())
        {
            // Liking a song on the result screen saves it at once, without waiting for a quit.
            s.Run("tap wrong", "wait 2.1", "click ToggleLikeSong");
            Assert.True(PlayerPrefsX.GetBoolArray("ListLike")[0]);
            // Games 2 and 3 come from Retry and keep the like, and no rate dialog appears yet.
            for (int game = 2; game <= 3; game++)
            {
                s.Run("click OnPressButtonRetry", "wait 1");
                Assert.Contains("SESSION_COUNT_PLAY=" + game + ", SONG_LIKE=YES, SONG_NUMBER=1", Event(s, "GAME_STARTED"));
                Assert.DoesNotContain("RateMyApp", s.Log);
                s.Run("click ButtonStart", "tap wrong", "wait 2.1");
            }
            // The rate dialog follows the third game, while the interstitial waits until the
            // player goes to the lobby.
            Assert.Contains("RateMyApp.ShowDialog", s.Log);
            Assert.DoesNotContain("showInterstitial", s.Log);
            Assert.DoesNotContain("PopupGameResult", s.Run("click OnPressButtonGoToLobby", "wait 0.1", "show"));
            Assert.Contains("IronSource.showInterstitial", s.Log);
        }
    }
}
