// Stand-in for Unity's engine (UnityEngine.dll): Debug messages and the application's log event.
namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isBatchMode => false;
        /// <summary>
        /// Unity passes a stack trace here; this stub passes an empty string.
        /// </summary>
        internal static void Log(object message, LogType type) => logMessageReceived?.Invoke(message?.ToString(), "", type);
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message, LogType.Log);
        public static void LogWarning(object message) => Application.Log(message, LogType.Warning);
        public static void LogError(object message) => Application.Log(message, LogType.Error);
    }
}
