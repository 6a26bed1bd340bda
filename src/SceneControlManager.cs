using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum SceneType
{
    FirstLoad,
    Lobby,
    Game
}

public enum SceneChangeEffect
{
    None,
    Loading
}

/// <summary>
/// Changes scenes: hides the current SceneClass, loads the engine scene named after the type, then
/// runs the new scene's OnSceneShow. Lives for the whole run so the change survives the load.
/// </summary>
public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    public SceneClass CurrentScene;
    public SceneType CurrentSceneType;
    public SceneType OldSceneType;

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(SceneType type, SceneChangeEffect effect = SceneChangeEffect.None)
    {
        StartCoroutine(ProcessLoadScene(type, effect));
    }

    IEnumerator ProcessLoadScene(SceneType type, SceneChangeEffect effect)
    {
        if (effect == SceneChangeEffect.Loading)
            MonoSingleton<UIManager>.Inst.ShowLoading();

        var oldScene = CurrentScene;
        if (oldScene)
        {
            oldScene.OnSceneHideStart();
            oldScene.OnSceneHideEnd();
        }

        OldSceneType = CurrentSceneType;
        CurrentSceneType = type;
        SceneManager.LoadScene(type.ToString());

        // The new scene's SceneClass.Awake replaces CurrentScene once the load has run.
        while (CurrentScene == oldScene)
            yield return null;

        yield return StartCoroutine(CurrentScene.OnSceneShow());

        if (effect == SceneChangeEffect.Loading)
            MonoSingleton<UIManager>.Inst.HideLoading();
    }
}
