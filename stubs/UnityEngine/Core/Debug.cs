// Stand-in for Unity's UnityEngine.Debug (log to the console; debug drawing is a no-op).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Raised for every message logged (text, stack trace or empty, type), like Application.logMessageReceived.</summary>
        internal static event Action<string, string, LogType> LogReceived;

        static void Write(LogType type, string text, string stack)
        {
            string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : (type == LogType.Exception ? "Exception: " : "Error: "));
            if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
            else Console.Error.WriteLine(prefix + text);
            Action<string, string, LogType> handler = LogReceived;
            if (handler != null) handler(text, stack ?? "", type);
            Application.RaiseLogMessage(text, stack ?? "", type);
        }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message), null); }
        /// <summary>
        /// The context object is ignored; in Unity it links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, Str(message), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
        public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message, exception == null ? null : exception.ToString()); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Editor gizmo drawing: nothing is drawn; the colour and matrix are kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
