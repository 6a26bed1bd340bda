// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): keeps and logs scheduled notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title, Message, Ticker, LargeIcon;
        public bool Sound, Vibrate, Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        /// <summary>
        /// No notification ever appears here, unlike the Android plug-in, which posts one after
        /// Delay.
        /// </summary>
        public static void SendCustom(NotificationParams p)
        {
            Scheduled.Add(p);
            Debug.Log("Notification scheduled in " + p.Delay + ": " + p.Title + " - " + p.Message);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("Notifications cancelled");
        }
    }
}
