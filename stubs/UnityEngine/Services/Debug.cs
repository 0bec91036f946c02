// Part of the engine's stand-in (UnityEngine): Debug, writing its lines to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + Text(message)); }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Exception: " + Text(exception));
        }

        public static void Assert(bool condition)
        {
            if (!condition) LogError("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) LogError("Assertion failed: " + Text(message));
        }

        // Lines are drawn only in the editor's scene view: nothing to do here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
