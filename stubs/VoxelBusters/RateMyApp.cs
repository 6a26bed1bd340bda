// Stand-in for VoxelBusters Native Plugins' rate-my-app utility: the dialog logs its texts.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// Settings types hold nothing, and CreateRateMyApp ignores its settings argument, returning a
    /// new dialog object on each call.
    /// </summary>
    public class RateMyAppSettings { }

    public class UtilitySettings
    {
        public RateMyAppSettings RateMyApp { get; } = new RateMyAppSettings();
    }

    public static class NPSettings
    {
        public static UtilitySettings Utility { get; } = new UtilitySettings();
    }

    public class RateMyApp
    {
        internal RateMyApp() { }

        public void ShowDialog(string title, string message, string rateButton, string laterButton)
        {
            Debug.Log("RateMyApp.ShowDialog " + title + " | " + message + " | " + rateButton + " | " + laterButton);
        }
    }
}

namespace VoxelBusters.NativePlugins.Internal
{
    public interface IUtilityPlatform
    {
        RateMyApp CreateRateMyApp(RateMyAppSettings settings);
    }

    public class UtilityAndroid : IUtilityPlatform
    {
        public RateMyApp CreateRateMyApp(RateMyAppSettings settings) { return new RateMyApp(); }
    }
}
