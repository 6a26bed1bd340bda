// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (headless engine stand-in): delegates to Social.Active, a local platform by default.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform, ILocalUser
    {
        class Achievement : IAchievement
        {
            public string id { get; set; }
            public bool completed { get; set; }
        }

        readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }
        public string userName { get { return authenticated ? "Local User" : ""; } }
        public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
        public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("Social.ReportScore " + score + " " + board); if (callback != null) callback(authenticated); }
        public void ReportProgress(string id, double value, Action<bool> callback)
        {
            if (authenticated) progress[id] = value;
            if (callback != null) callback(authenticated);
        }
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null) callback(progress.Select(p => (IAchievement)new Achievement { id = p.Key, completed = p.Value >= 100 }).ToArray());
        }
        public void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
        public void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
