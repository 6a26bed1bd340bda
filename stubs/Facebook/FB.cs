// Stand-in for the Facebook SDK (Facebook.Unity.FB): initializes on the next frame and logs what it is asked.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            // onHideUnity is never called here, unlike in the Facebook SDK.
            Debug.Log("FB.Init");
            Engine.NextFrame(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
        }

        public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // Only logs here; the Facebook SDK sends the event.
            Debug.Log("FB.LogAppEvent " + logEvent
                + (valueToSum.HasValue ? " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "")
                + Debug.Params(parameters));
        }
    }
}
