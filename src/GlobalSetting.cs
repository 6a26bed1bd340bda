using UnityEngine;

public static class GlobalSetting
{
    public const int FPS = 60;

    private static ConfigData configData;
    /// <summary>
    /// Loaded on first use too, since app events may go out before SceneFirstLoad loads it.
    /// </summary>
    public static ConfigData ConfigData
    {
        get
        {
            if (configData == null)
                LoadConfigData();
            return configData;
        }
    }

    public static void LoadConfigData()
    {
        configData = Resources.Load<ConfigData>("ConfigData");
    }
}

/// <summary>
/// Config asset shipped in Resources (ConfigData).
/// </summary>
public class ConfigData : ScriptableObject
{
    public string AppContentVersion;
}
