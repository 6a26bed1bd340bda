// Stand-in for Unity's UnityEngine.Application and its enums (headless engine stand-in): settings the host sets, app events.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error, Warning = 2, Log, Exception }
    public enum SystemLanguage { English = 10, Indonesian = 20, Japanese = 22, Korean = 23, Portuguese = 28, Spanish = 34, Thai = 36, Turkish = 37, Vietnamese = 39 }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static string dataPath { get; set; } = Environment.CurrentDirectory;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always Android here, whatever the host runs on; Unity reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }

        /// <summary>
        /// Only logs; Unity opens the address in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            string id = new Guid(SystemInfo.deviceUniqueIdentifier).ToString();
            Engine.NextFrame(() => callback(id, true, ""));
            return true;
        }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                        id = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
                return id;
            }
        }
    }
}
