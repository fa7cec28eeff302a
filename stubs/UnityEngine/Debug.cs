// Stand-in for Unity's UnityEngine.Debug (engine): the console, written to standard output.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's console, no stack trace or context object is kept, and the level shows only
    /// as a text prefix.
    /// </summary>
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
