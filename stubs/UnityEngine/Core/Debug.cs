// Stand-in for UnityEngine.Debug (no Unity on .NET): log lines go to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        static void Write(string kind, object message)
        {
            // Each entry becomes one line on standard error, while Unity also records a stack
            // trace with it.
            if (unityLogger.logEnabled) Console.Error.WriteLine(kind + message);
        }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("warning: ", message); }

        public static void LogError(object message) { Write("error: ", message); }

        public static void LogException(Exception exception) { Write("exception: ", exception); }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }
}
