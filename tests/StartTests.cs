/*
 * Checks the launch sequence: the title scene, then the lobby by 4 seconds, with first-launch
 * logging, sign-in and the default songs, tile and balance. Also checks that the first-run date
 * survives a relaunch, that the chart test tool reports on its files, and that the system language
 * picks strings, sprite and font. Each test starts a fresh Session.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchShowsTheTitleThenTheLobby()
    {
        using (var s = new Session())
        {
            // At 2.9 seconds the title scene is still showing; 1.1 seconds later the lobby has
            // loaded.
            Assert.Contains("scene: FirstLoad", s.Run("wait 2.9", "show"));
            var lobby = s.Run("wait 1.1", "show");
            Assert.Contains("FB.Init", s.Log);
            Assert.Contains("STEP=01. App Launched", s.Log);
            // The advertising id is the device identifier formatted as a Guid, sent with the
            // first-launch log.
            Assert.Contains("\"adId\":\"" + new System.Guid(SystemInfo.deviceUniqueIdentifier) + "\",\"byEvent\":\"first\"", s.Log);
            Assert.Contains("PlayGamesPlatform.Authenticate", s.Log);
            Assert.Contains("scene: Lobby", lobby);
            Assert.Contains("textTitle: Ode to Joy", lobby);
            Assert.Contains("textTitle: Twinkle, Twinkle, Little Star", lobby);
            Assert.Contains("textTitle: Minuet in G", lobby);
            Assert.Contains("jewels: 25", lobby);
            Assert.Contains("textSelectedTileName: Mocha", lobby);
            Assert.DoesNotContain("Exception:", s.Log);
        }
    }

    [Fact]
    public void SecondLaunchKeepsTheFirstRunDateAndIsNoLongerFirstPlayer()
    {
        // The temp file is deleted so the first session is a fresh install that saves to that
        // path.
        var prefs = Path.GetTempFileName();
        File.Delete(prefs);
        int date;
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4", "quit");
            // Read after quit, once the date has been saved.
            date = PlayerPrefs.GetInt("WDate");
            Assert.NotEqual(0, date);
            Assert.True(Session.Find<PlayerDataManager>().IsFirstPlayer);
        }
        using (var s = new Session("--prefs", prefs))
        {
            s.Run("wait 4");
            Assert.Equal(date, PlayerPrefs.GetInt("WDate"));
            Assert.False(Session.Find<PlayerDataManager>().IsFirstPlayer);
            // A returning player gets no sign-in callback and no launch funnel steps.
            Assert.DoesNotContain("GPGS LoginCallBack", s.Log);
            Assert.DoesNotContain("INITIAL_LAUNCH_FUNNEL", s.Log);
        }
        File.Delete(prefs);
    }

    [Fact]
    public void ChartTestToolChecksTheFileAndItsTiers()
    {
        // "TestTool" replaces the default seed arguments and starts the chart tool.
        using (var s = new Session("TestTool"))
        {
            // The tool builds a Windows path; without Mono's IOMAP the file is laid under that name.
            var song = File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "song_01.txt"));
            var good = Application.dataPath + "\\Resources\\song_01.txt";
            var twoTiers = Application.dataPath + "\\Resources\\two_tiers.txt";
            File.WriteAllText(good, song);
            // Rewrites each quoted "-1" as "-2", giving a copy of the chart whose tier check
            // fails.
            File.WriteAllText(twoTiers, song.Replace("\"-1\"", "\"-2\""));
            try
            {
                Assert.Contains("Feedback: 굿!", s.Run("wait 0.5", "type song_01", "show"));
                // A valid chart yields six tier score entries.
                Assert.Equal(6, Session.Find<SongParser>().listScoreByEachTier.Count);
                Assert.Contains("Feedback: 파일이 없어요.", s.Run("type nosuch", "show"));
                Assert.Contains("Feedback: 티어를 확인해주세요.", s.Run("type two_tiers", "show"));
            }
            finally { File.Delete(good); File.Delete(twoTiers); }
        }
    }

    [Theory]
    [InlineData("Korean", "TitleName: 태비 타일", "Title=title_kr", "textBestScore: 최고 점수 0\n")]
    [InlineData("Japanese", "TitleName: タビー・タイル [font Japanese]", "Title=title_en", "textBestScore: ベスト 0 [font Japanese]\n")]
    public void LanguageChoosesStringsSpriteAndFont(string language, string title, string sprite, string bestScore)
    {
        using (var s = new Session("--lang", language))
        {
            var shown = s.Run("wait 0.1", "show");
            Assert.Contains(title, shown);
            Assert.Contains(sprite, shown);
            // The trailing "\n" makes the best score match the whole line, including the font tag.
            Assert.Contains(bestScore, s.Run("wait 4", "show"));
        }
    }
}
