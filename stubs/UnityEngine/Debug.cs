// Stand-in for Unity's UnityEngine.Debug: logs go to the console (standard error) and to
// Application.logMessageReceived, like the player's log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild => Application.s_IsDebugBuild;

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context is ignored here and in the other context overloads, while Unity uses it to
        /// highlight that object from the Editor console.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        /// <summary>
        /// Asserts are always checked here, while Unity compiles Debug.Assert calls out unless
        /// UNITY_ASSERTIONS is defined.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }

        static void Write(LogType type, object message)
        {
            string text, stack = "";
            if (message is Exception e)
            {
                text = e.GetType().Name + ": " + e.Message;
                stack = e.StackTrace ?? "";
            }
            else text = message?.ToString() ?? "Null";
            var prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + text + (stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }
}
