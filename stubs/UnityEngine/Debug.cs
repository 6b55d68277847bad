// Stand-in for UnityEngine.Debug: one line on the console for each message.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        private static void Write(string mark, object message)
        {
            // Unity prints "Null" for a null message.
            string text = message == null ? "Null" : message.ToString();
            lock (Gate)
            {
                Console.Out.WriteLine(mark + text);
            }
        }
    }
}
