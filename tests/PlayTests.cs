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
                Assert.Equal(new[] { step[1], step[2], step[3] }, new[] { gm.tier, gm.savedJewel, (int)gm.curBPM });
                Assert.True(gm.ObjTierStar[step[1]].activeSelf);
            }
            Assert.Equal(57, gm.curScore);
            Assert.True(gm.isBonusPlaying);
            Assert.Contains("TextDesc: Bonus Time!", s.Run("click ButtonPause", "show"));
            Assert.True(gm.isPlaying);  // no pause in bonus time
            s.Run("wait 1");
            var row = gm.tileRowContainer.GetComponentsInChildren<TileRow>().Where(r => r.currentRow > 51).OrderBy(r => r.currentRow).First();
            row.tiles.First(t => !t.isTargetTile).OnPointerDown(null);  // an empty lane of a bonus row
            row.tiles.First(t => t.isTargetTile).OnPointerDown(null);
            s.Run("wait 0.9");
            Assert.Equal(12, gm.savedJewel);
            s.Run("wait 0.1");
            Assert.Equal(13, gm.savedJewel);  // the jewel lands after its flight
            var counts = s.Log.Split('\n').Where(l => l.StartsWith("bonusTileCOunt = ")).Select(l => int.Parse(l.Substring(17))).ToArray();
            Assert.True(counts[counts.Length - 2] < 20 && counts.Last() >= 20);  // 20 jewel tiles while the song's tier is below 2
            var shown = s.Run("wait 6", "show");  // the other jewels missed
            Assert.Contains("scene: Lobby", shown);
            Assert.Contains("PopupGameResult(Clone)", shown);
            Assert.DoesNotContain("PopupContinueGame", s.Log);
            Assert.Contains("JEWEL_REWARDED=13", Event(s, "GAME_ENDED"));
            Assert.DoesNotContain("Exception", s.Log);
        }
    }
    [Fact]
    public void EndlessStartsAtTheRushBpmLoopsAfterTheBonusAndRaisesCrowns()
    {
        using (var s = Start(false))
        {
            var gm = Gm;
            s.Run("press GameManager.OnPressButtonStart Endless");
            Assert.Equal(160, gm.curBPM);
            s.Run("play 47");
            Assert.Equal(new[] { 2, 12, 175 }, new[] { gm.tier, gm.savedJewel, (int)gm.curBPM });  // rush + 5 a tier
            for (int i = 0; gm.isBonusPlaying && i < 40; i++) s.Run("play 1");  // every jewel tile tapped
            Assert.Contains("TextDesc: Endless Mode!", s.Run("show"));
            int jewels = gm.savedJewel;
            Assert.True(jewels > 12 + 10);
            for (int i = 0; gm.tier < 3 && i < 40; i++) s.Run("play 1");
            Assert.Equal(65 + 2, gm.clearRow);  // the long tile at the marker of row 14, one loop (51 rows) on
            Assert.Equal(75, gm.curScore);  // 57 + 18
            Assert.Equal(jewels + 7, gm.savedJewel);
            Assert.Equal(180, gm.curBPM);
            Assert.True(gm.ObjTierCrown[0].activeSelf);
            Assert.False(gm.ObjTierStar[0].activeSelf);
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
            s.Run("play 16", "tap wrong", "wait 1.9");
            Assert.DoesNotContain("PopupContinueGame", s.Run("show"));
            var shown = s.Run("wait 0.2", "show");
            Assert.Contains("textPriceOfRevive: x5", shown);
            Assert.Contains("textRemainTime: 8", shown);
            s.Run("press UIPopupContinueGame.OnPressButtonReviveForAD", "wait 0.1");
            Assert.Contains("jewels: 25\npopups: \n", s.Run("show"));  // the ad costs nothing
            Assert.False(gm.isPlaying);
            s.Run("click ButtonResume");
            Assert.True(gm.isPlaying);
            Assert.Equal(new[] { 18, 19, 0, 130 }, new[] { gm.clearRow, gm.curScore, gm.tier, (int)gm.curBPM });
            s.Run("play 2", "tap wrong", "wait 2.1");
            Assert.Contains("textPriceOfRevive: x10", s.Run("show"));
            s.Run("press UIPopupContinueGame.OnPressButtonReviveForJewel", "wait 0.1");
            Assert.Contains("jewels: 15\npopups: \n", s.Run("show"));
            Assert.Contains("COST_IN_JEWELS=10, COST_TYPE=Jewel", Event(s, "GAME_CONTINUED"));
            s.Run("click ButtonResume", "play 1", "tap wrong", "wait 2.1", "wait 1");
            Assert.Contains("textPriceOfRevive: x20", s.Run("show"));
            shown = s.Run("press UIPopupContinueGame.OnPressButtonReviveForJewel", "wait 3", "show");
            Assert.Contains("jewels: 15\npopups: PopupContinueGame(Clone), PopupJewelShop(Clone)", shown);
            Assert.Contains("textRemainTime: 7", shown);  // the countdown stopped when the shop opened
            Assert.Contains("textRemainTime: 8", s.Run("press UIPopupJewelShop.OnEventClose", "wait 0.1", "show"));
            Assert.Contains("PopupContinueGame", s.Run("wait 7.8", "show"));
            shown = s.Run("wait 0.2", "show");
            Assert.Contains("scene: Lobby", shown);
            Assert.Contains("PopupGameResult(Clone)", shown);
        }
    }
    [Fact]
    public void AMissedRowBlinksAndWithoutATierFailsStraightToTheResult()
    {
        using (var s = Start())
        {
            var gm = Gm;
            var targets = Row(0).tiles.Where(t => t.isTargetTile).ToArray();
            s.Run("wait 1.15");
            Assert.True(gm.isPlaying);
            s.Run("wait 0.1");  // row 0 (1350 up) reaches the bottom at 1140 a second
            Assert.False(gm.isPlaying);
            s.Run("wait 0.3");
            Assert.All(targets, t => Assert.False(t.tileImage.enabled));
            s.Run("wait 0.2");
            Assert.All(targets, t => Assert.True(t.tileImage.enabled));
            Assert.Contains("scene: Game", s.Run("wait 1.3", "show"));
            Assert.Contains("scene: Lobby", s.Run("wait 0.2", "show"));
            Assert.Contains("END_STATE=Failed", Event(s, "GAME_ENDED"));
            Assert.DoesNotContain("PopupContinueGame", s.Log);
        }
    }

    [Fact]
    public void AfterThreeContinuesTheNextFailEndsInTheResult()
    {
        using (var s = Start())
        {
            s.Run("play 16");
            for (int i = 0; i < 3; i++)
                s.Run("tap wrong", "wait 2.1", "press UIPopupContinueGame.OnPressButtonReviveForAD", "wait 0.1", "click ButtonResume");
            Assert.Equal(3, Gm.retryCount);
            Assert.Contains("PopupGameResult(Clone)", s.Run("tap wrong", "wait 2.1", "show"));
            Assert.Contains("COUNT_CONTINUED=3", Event(s, "GAME_ENDED"));
        }
    }
    [Fact]
    public void PauseFreezesPlayAndTheResumeButtonOnTheRowToClearGoesOn()
    {
        using (var s = Start())
        {
            var gm = Gm;
            s.Run("play 5", "click ButtonPause");
            var y = gm.tileRowContainer.localPosition.y;
            Assert.False(gm.isPlaying);
            Assert.True(Row(5).objButtonResume.activeSelf);
            s.Run("wait 1");
            Assert.Equal(y, gm.tileRowContainer.localPosition.y);
            Assert.Equal(6, gm.curScore);
            s.Run("click ButtonResume", "wait 0.1");
            Assert.True(gm.isPlaying);
            Assert.Equal(6, gm.clearRow);  // the row paused on counts as cleared
            Assert.True(gm.tileRowContainer.localPosition.y < y);
            s.Run("play 3");
            Assert.Equal(9, gm.curScore);
        }
    }
    [Fact]
    public void ResultAfterAFailedEndlessGameShowsCreditsAndSavesWhatWasReached()
    {
        Session.Prefs = () => { PlayerPrefs.SetString("ListHighestScore", "40,0,0"); PlayerPrefs.SetString("ListTier", "3,-1,-1"); };
        using (var s = Start(false))
        {
            var gm = Gm;
            s.Run("press GameManager.OnPressButtonStart Endless", "play 47");
            for (int i = 0; gm.isBonusPlaying && i < 100; i++) s.Run("wait 0.1");  // no jewel tapped
            var counts = s.Log.Split('\n').Where(l => l.StartsWith("bonusTileCOunt = ")).Select(l => int.Parse(l.Substring(17))).ToArray();
            Assert.True(counts[counts.Length - 2] < 10 && counts.Last() >= 10);  // 10 jewel tiles once the song has tier 2
            s.Run("tap wrong", "wait 2.1", "press UIPopupContinueGame.OnPressButtonGotoLobby");
            var result = Session.Find<UIPopupGameResult>();
            var shown = s.Run("show");
            Assert.Contains("textMusicName: 1. Ode to Joy", shown);
            Assert.Contains("textScore: 0", shown);
            Assert.Contains("textBestScore: BEST 40", shown);
            Assert.True(result.iconNewBest.activeSelf);
            shown = s.Run("wait 1", "show");
            Assert.Contains("textScore: 57", shown);
            Assert.Contains("textRewardJewel: +22", shown);  // 3 + 4 + 5, and 10 for a new best at tier 2
            Assert.Contains("jewels: 47", shown);
            Assert.True(result.ObjIconsStar.activeSelf);
            Assert.Equal(3, result.PosStars.Sum(p => p.childCount));
            Assert.Equal(new[] { 3, 57 }, new[] { PlayerPrefsX.GetIntArray("ListTier")[0], PlayerPrefsX.GetIntArray("ListHighestScore")[0] });
            Assert.Contains("END_STATE=3 Star, IS_ENDLESS_MODE=YES, IS_HIGH_SCORE=YES, IS_SOUND_ON=YES, JEWEL_REWARDED=22", Event(s, "GAME_ENDED"));
            Assert.Contains("SCORE=57,", Event(s, "GAME_ENDED"));
        }
    }

    [Theory]
    [InlineData("0,1,1", "0,0,0", 25, 1, "Twinkle, Twinkle, Little Star", "btnRecommedSongUnlockAd", "SONG_NUMBER=2", 25)]
    [InlineData("0,1,1", "0,0,0", 40, 1, "Minuet in G", "btnRecommedSongUnlock", "SONG_NUMBER=3", 10)]
    [InlineData("0,0,1", "0,0,0", 25, 1, "Twinkle, Twinkle, Little Star", "btnRecommedSongPlay", "SONG_NUMBER=2", 25)]
    [InlineData("0,0,1", "0,1,0", 25, 5, "Minuet in G", "btnRecommedSongUnlock", "PopupJewelShop", 25)]  // no group: any song
    public void RecommendedSongFollowsItsGroupsAndItsButtonsWork(string locks, string plays, int jewels, int seed, string title, string button, string outcome, int left)
    {
        Session.Prefs = () => { PlayerPrefs.SetString("ListLock", locks); PlayerPrefs.SetString("ListPlayCount", plays); PlayerPrefs.SetInt("JewelCount", jewels); };
        using (var s = new Session("Lobby", "--seed", seed.ToString()))
        {
            s.Run("wait 0.1", "press ItemListMusic[0].OnPressPlay", "wait 0.1", "click ButtonStart", "tap wrong", "wait 2.1");
            Assert.Contains("textRecommendSongTitle: " + title, s.Run("show"));
            Assert.Equal(button == "btnRecommedSongPlay", Session.Find<UIPopupGameResult>().btnRecommedSongPlay.activeInHierarchy);
            var shown = s.Run("click " + button, "wait 1", "show");
            Assert.Contains("jewels: " + left, shown);
            if (outcome.StartsWith("SONG"))
            {
                Assert.Contains("scene: Game", shown);
                Assert.Contains(outcome + ", SONG_TITLE=" + title, Event(s, "GAME_STARTED"));
                Assert.False(PlayerPrefsX.GetBoolArray("ListLock")[outcome.Last() - '1']);
            }
            else Assert.Contains(outcome, shown);
        }
    }

    [Fact]
    public void RetryPlaysAgainLikeSavesAtOnceAndTheThirdGameRatesAndShowsAnAd()
    {
        using (var s = Start())
        {
            s.Run("tap wrong", "wait 2.1", "click ToggleLikeSong");
            Assert.True(PlayerPrefsX.GetBoolArray("ListLike")[0]);
            for (int game = 2; game <= 3; game++)
            {
                s.Run("click OnPressButtonRetry", "wait 1");
                Assert.Contains("SESSION_COUNT_PLAY=" + game + ", SONG_LIKE=YES, SONG_NUMBER=1", Event(s, "GAME_STARTED"));
                Assert.DoesNotContain("RateMyApp", s.Log);
                s.Run("click ButtonStart", "tap wrong", "wait 2.1");
            }
            Assert.Contains("RateMyApp.ShowDialog", s.Log);
            Assert.DoesNotContain("showInterstitial", s.Log);
            var shown = s.Run("click OnPressButtonGoToLobby", "wait 0.1", "show");
            Assert.Contains("IronSource.showInterstitial", s.Log);
            Assert.DoesNotContain("PopupGameResult", shown);
            Assert.Null(Session.Find<SongParser>().curMusic);
        }
    }
}
