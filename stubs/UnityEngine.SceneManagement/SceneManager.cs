// Stand-in for Unity's UnityEngine.SceneManagement (headless engine stand-in): the core loads the pending scene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.PendingScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveSceneName }; }
    }
}
