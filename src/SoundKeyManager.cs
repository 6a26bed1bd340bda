/*
 * Plays key sounds by name. Any code calls the static play, which raises an event that every
 * started instance answers by looking up the clip by name and playing it on its audio source.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class SoundKeyManager : MonoBehaviour
{
    public List<AudioClip> sounds;
    public AudioSource audioObjectPrefab;
    public AudioSource audioSource;
    private Dictionary<string, AudioSource> _audioSources;
    private Dictionary<string, AudioClip> _audioClips;
    public delegate void KeyPlayRequest(string _note);
    public static event KeyPlayRequest onPlayRequested;
    // Start is called before the first frame update
    void Start()
    {
        _audioClips = new Dictionary<string, AudioClip>();
        // Clips are keyed by asset name; a later clip with the same name replaces the earlier one.
        foreach (AudioClip clip in sounds)
            _audioClips[clip.name] = clip;
        onPlayRequested += playKey;
    }

    /// <summary>
    /// A static relay. It does nothing while no listener is attached.
    /// </summary>
    public static void play(string _note)
    {
        if (onPlayRequested !=null)
        {
            onPlayRequested(_note);
        }
    }

    public void playKey(string _note)
    {

        if (_audioClips.ContainsKey(_note))
        {
            audioSource.PlayOneShot(_audioClips[_note]);   
        }
        else
             Debug.Log( _note + " does not exist");
    }

    void OnDestroy() {
        // Unsubscribes so the static event keeps no reference to a destroyed instance.
        onPlayRequested -= playKey;        
    }
    
}
