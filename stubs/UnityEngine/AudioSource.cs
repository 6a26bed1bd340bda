// Stand-in for Unity's UnityEngine.AudioSource (headless engine stand-in): no audio; plays are logged.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("AudioSource.PlayOneShot " + (clip ? clip.name : "null")); }
    }
}
