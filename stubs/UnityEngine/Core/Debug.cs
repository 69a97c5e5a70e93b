// Stand-in for the Unity engine: Debug (log lines on standard output, errors on standard error).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine(Text(message));
        public static void LogError(object message) => Console.Error.WriteLine(Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }
}
