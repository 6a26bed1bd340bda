// Stand-in for Unity's UnityEngine.SceneManagement (headless engine stand-in): the core loads the pending scene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.PendingScene = sceneName; }
    }
}
