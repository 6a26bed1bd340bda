using GooglePlayGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSManager : MonoSingleton<GPGSManager>
{
    public bool IsLogin = false;
    public Dictionary<string, bool> dicAchievementsCompleted = new Dictionary<string, bool>();
    private System.Action loginCallBack = null;
    
    public void Init()
    {
#if UNITY_ANDROID
        IsLogin = false;
        PlayGamesPlatform.Activate();
#endif
    }

    public void Login()
    {
#if UNITY_ANDROID
        if (!IsLogin)
            Init();

        // 업적 관련 Auth
        if (!Social.localUser.authenticated)
            Social.localUser.Authenticate(LoginCallBack);
#endif
    }

    public void LogOut()
    {
#if UNITY_ANDROID
        if (Social.localUser.authenticated)
        {
            (Social.Active as PlayGamesPlatform).SignOut();
            IsLogin = false;
        }
#endif
    }

    public void LoginOrLogout()
    {
#if UNITY_ANDROID
        if (Social.localUser.authenticated)
            LogOut();
        else
            Login();
#endif
    }

    public void LoginCallBack(bool result)
    {
        Debug.Log("GPGS LoginCallBack : result = " + result);
        IsLogin = result;

        if (result == true)
        {
            Social.LoadAchievements(LoadAchievementsCallBack);

            // 다시 로그인 상태에서 실행되는 함수
            if (loginCallBack != null)
            {
                loginCallBack();
                loginCallBack = null;
            }
        }
    }

    public string GetUserName()
    {
#if UNITY_ANDROID
        if (Social.localUser.authenticated)
            return Social.localUser.userName;
#endif

        return string.Empty;
    }

    public void ShowLeaderBoard()
    {
#if UNITY_ANDROID
        if (Social.localUser.authenticated)
            Social.ShowLeaderboardUI();
        else
        {
            // 다시 로그인 상태에서 실행되는 함수
            loginCallBack = ShowLeaderBoard;
            Login();
        }
#endif
    }

    public void ShowAchievement()
    {
#if UNITY_ANDROID
        if (Social.localUser.authenticated)
            Social.ShowAchievementsUI();
        else
            Login();
#endif
    }

    public void DoAchievement(string achievementID)
    {
#if UNITY_ANDROID
        if (IsLogin && dicAchievementsCompleted.ContainsKey(achievementID) && dicAchievementsCompleted[achievementID] == false)
        {
            Social.ReportProgress(achievementID, 100f, (bool success) =>
            {
                Debug.Log("DoAchievement result : " + success);
                if (success && dicAchievementsCompleted.ContainsKey(achievementID))
                    dicAchievementsCompleted[achievementID] = true;
            });
        }
#endif
    }

    private void LoadAchievementsCallBack(IAchievement[] result)
    {
#if UNITY_ANDROID
        if (result != null)
        {
            dicAchievementsCompleted.Clear();
            foreach (IAchievement achi in result)
            {
                dicAchievementsCompleted.Add(achi.id, achi.completed);
            }
        }
#endif
    }

    // 리더보드 반영
    public void UpdateScoreRank()
    {
#if UNITY_ANDROID
        if (IsLogin)
        {
            Social.ReportScore(MonoSingleton<SongData>.Inst.GetTotalScore(), "LEADERBOARD_ID_PLACEHOLDER", (bool success) =>
            {
                Debug.Log("UpdateStarLeaderBoard result : " + success);
            });
        }
#endif
    }
}
