// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a local user who signs in; leaderboard and achievements log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        class Achievement : IAchievement
        {
            public string id { get; set; }
            public bool completed { get; set; }
        }

        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            Debug.Log("PlayGamesPlatform.Activate");
            return instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }
        public string userName { get { return authenticated ? "Play Games Player" : ""; } }

        /// <summary>
        /// Always signs in and succeeds at once, unlike Play Games, where sign-in can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("PlayGamesPlatform.Authenticate signed in");
            callback?.Invoke(true);
        }

        public void SignOut()
        {
            authenticated = false;
            Debug.Log("PlayGamesPlatform.SignOut");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("PlayGamesPlatform.ReportScore " + score + " " + board);
            callback?.Invoke(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("PlayGamesPlatform.ReportProgress " + achievementID + " " + progress);
            bool done;
            if (authenticated) achievements[achievementID] = progress >= 100 || achievements.TryGetValue(achievementID, out done) && done;
            callback?.Invoke(authenticated);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Lists only achievements reported here while signed in, whereas Play Games loads all
            // the game's achievements.
            callback?.Invoke(achievements.Select(a => (IAchievement)new Achievement { id = a.Key, completed = a.Value }).ToArray());
        }

        public void ShowAchievementsUI() { Debug.Log("PlayGamesPlatform.ShowAchievementsUI"); }

        public void ShowLeaderboardUI() { Debug.Log("PlayGamesPlatform.ShowLeaderboardUI"); }
    }
}
