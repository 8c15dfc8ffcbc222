// Part of the stand-in for the Unity engine: log to the console; Logged keeps every message for tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static List<string> Logged = new List<string>();

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Logged.Add(text);
            Console.WriteLine(level + text);
        }

        internal static void ResetState() => Logged.Clear();
    }
}
