using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the host, as the start runs it: fresh engine state, the log captured.
/// </summary>
public sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <summary>Runs once after the prefs are cleared, before the next session starts: a prior state.</summary>
    public static Action Prefs;

    public Session(params string[] args)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        if (Prefs != null) { Prefs(); Prefs = null; }
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.targetFrameRate = -1;
        AppEventManager.m_TempBox = new AppEventTempBox();
        GameServerLogManager.AdvertisingID = null;
        foreach (var name in new[] { "doCrossPromotion", "doUpdatedInfo" })
            typeof(SceneLobby).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        typeof(Facebook.Unity.FB).GetProperty("IsInitialized").GetSetMethod(true).Invoke(null, new object[] { false });
        var play = Social.Active as GooglePlayGames.PlayGamesPlatform;
        if (play != null) play.SignOut();
        Console.SetOut(output);
        Host.Start(args.Length > 0 ? args : new[] { "--seed", "1" });
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (var c in commands) Host.Run(c);
        return output.ToString().Substring(start);
    }

    public string Log { get { return output.ToString(); } }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        PlayerPrefs.FilePath = null;
    }
}
