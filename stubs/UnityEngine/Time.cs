// Stand-in for Unity's UnityEngine.Time (headless engine stand-in); the core's frame loop sets it.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }
}
