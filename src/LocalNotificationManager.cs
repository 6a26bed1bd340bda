using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
    // Use this for initialization
    private void Start()
    {
        Init_Notification();
    }

    private void Init_Notification()
    {
    }

    private string GetNotiString()
    {
        var randomNumber = UnityEngine.Random.Range(0, 2);

        var notiString = string.Empty;
        switch (randomNumber)
        {
            case 0:
                notiString = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_1");
                break;
            case 1:
                notiString = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_2");
                break;
        }

        return notiString;
    }

    private void SetNotification()
    {
        ScheduleNotification(1, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"),
            MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("LOCAL_PUSH_24H"), 24 * 60 * 60);

        ScheduleNotification(2, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), 
            GetNotiString(), 48 * 60 * 60);

        ScheduleNotification(3, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), 
            GetNotiString(), 72 * 60 * 60);
    }

    private void ScheduleNotification(int id, string ticker, string title, string body, int second)
    {
        int notificationId = UnityEngine.Random.Range(0, int.MaxValue);
        NotificationParams notificationParams = new NotificationParams
        {
            Id = notificationId,
            Delay = TimeSpan.FromSeconds(second),
            Title = title,
            Message = body,
            Ticker = ticker,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Bell,
            SmallIconColor = new UnityEngine.Color(0, 0.5f, 0),
            LargeIcon = "app_icon"
        };
        NotificationManager.SendCustom(notificationParams);
    }

    private void CancelAllNotification()
    {
        NotificationManager.CancelAll();
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == false)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            CancelAllNotification();
            SetNotification();
#endif
        }
        else
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            CancelAllNotification();
#endif
        }
    }

    private void OnApplicationQuit()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        CancelAllNotification();
        SetNotification();
#endif
    }
}
