// Stand-in for Unity's UnityEngine.Debug (headless engine stand-in): writes to stdout and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(message, "", LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), "", LogType.Log); }
        public static void LogWarning(object message) { Write(message, "", LogType.Warning); }
        public static void LogError(object message) { Write(message, "", LogType.Error); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }

        static void Write(object message, string stack, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }
}
