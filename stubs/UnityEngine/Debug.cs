// Stand-in for Unity's UnityEngine.Debug: messages go to standard error (never standard output);
// errors and exceptions are also kept in Engine.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("Log", message, false);
        public static void LogWarning(object message) => Write("Warning", message, false);
        public static void LogError(object message) => Write("Error", message, true);
        public static void LogException(Exception exception) => Write("Exception", exception, true);

        private static void Write(string kind, object message, bool error)
        {
            string text = message == null ? "Null" : message.ToString();
            if (error) Engine.s_errors.Add(kind + ": " + text);
            Console.Error.WriteLine("[" + kind + "] " + text);
        }
    }
}
