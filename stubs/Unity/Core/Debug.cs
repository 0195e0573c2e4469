// Stand-in for Unity's Debug: messages printed to the console (UnityEngine)
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        private enum LogType { Error, Warning, Log, Exception }

        private static readonly object s_Lock = new object();

        public static void Log(object message) => Write(LogType.Log, message);

        /// <summary>
        /// The context is ignored; Unity uses it to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        /// <summary>
        /// Draws nothing; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        private static void Write(LogType type, object message)
        {
            string text = type == LogType.Log ? Convert.ToString(message) : type + ": " + message;
            lock (s_Lock)
            {
                if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(text);
                else Console.Error.WriteLine(text);
            }
        }
    }
}
