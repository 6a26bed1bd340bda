// Stand-in for the PlayerPrefsX script: bools and int/bool arrays kept in UnityEngine.PlayerPrefs.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

    public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

    public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

    public static int[] GetIntArray(string key) { return GetIntArray(key, 0, 0); }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key)) return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        string s = PlayerPrefs.GetString(key, "");
        return s.Length == 0 ? new int[0] : s.Split(',').Select(int.Parse).ToArray();
    }

    /// <summary>
    /// Stores the array as comma-separated text; the real PlayerPrefsX packs arrays into encoded
    /// binary strings.
    /// </summary>
    public static void SetIntArray(string key, int[] values) { PlayerPrefs.SetString(key, string.Join(",", values)); }

    public static bool[] GetBoolArray(string key) { return GetIntArray(key).Select(i => i != 0).ToArray(); }

    public static void SetBoolArray(string key, bool[] values) { SetIntArray(key, values.Select(b => b ? 1 : 0).ToArray()); }
}
