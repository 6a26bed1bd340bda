// Stand-in for the SoundManager plug-in: plays SFX clips by name (logs them) from a hidden object it creates.
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public delegate void SongCallBack();

    public bool offTheSFX;
    static SoundManager instance;
    AudioSource source;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
                instance.source = go.AddComponent<AudioSource>();
            }
            return instance;
        }
    }

    public static AudioSource PlaySFX(string name, bool loop = false, float delay = 0, SongCallBack end_callback = null)
    {
        var m = Instance;
        if (delay <= 0) return m.Play(name, loop, end_callback);
        m.StartCoroutine(m.PlayLater(delay, name, loop, end_callback));
        return m.offTheSFX ? null : m.source;
    }

    public static AudioSource PlayCappedSFX(string name, string cappedID) { return Instance.Play(name, false, null); }

    public string GetGroupName(string clipName) { return clipName; }

    IEnumerator PlayLater(float delay, string name, bool loop, SongCallBack end)
    {
        yield return new WaitForSeconds(delay);
        Play(name, loop, end);
    }

    AudioSource Play(string name, bool loop, SongCallBack end)
    {
        AudioSource s = null;
        if (!offTheSFX)
        {
            Debug.Log("SFX " + name + (loop ? " (loop)" : ""));
            s = source;
        }
        // Calls the end callback at once; the plug-in calls it when the clip finishes playing.
        if (end != null && !loop) end();
        return s;
    }
}
