// Stand-in for the Unity engine (Debug, ILogger), not Unity: logs go to standard error when logEnabled.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

        public static ILogger unityLogger { get; } = new Logger();

        static Debug() => StandIn.onReset += () => unityLogger.logEnabled = true;

        static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled) Console.Error.WriteLine(prefix + message);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }
}
