// Stand-in for Unity's UnityEngine.Input (headless engine stand-in): keys and touches the host gives for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Escape and Began exist here; Unity defines every key and every touch phase.
    /// </summary>
    public enum KeyCode { Escape = 27 }
    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static void PressKey(KeyCode key) { keys.Add(key); }
        public static void AddTouch(Touch touch) { touches.Add(touch); }
        public static void EndFrame() { keys.Clear(); touches.Clear(); }
    }
}
