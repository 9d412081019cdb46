// Stand-in for the game engine's UnityEngine.Debug: messages go to the console (errors to standard error) and to
// Application.logMessageReceived, as the engine's log does.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        /// <summary>
        /// These Assert calls always run, unlike Unity's, which are compiled out when
        /// UNITY_ASSERTIONS is not defined.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, null);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, context);
            }
        }

        public static void LogAssertion(object message)
        {
            Write(LogType.Assert, message, null);
        }

        /// <summary>
        /// No method here uses context; in Unity it ties the message to an object in the Editor.
        /// </summary>
        private static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            // Log and Warning get an empty stack trace here, while Unity with its default settings
            // passes one for every log type.
            string stackTrace = type == LogType.Log || type == LogType.Warning ? string.Empty : new StackTrace(2, true).ToString();
            Emit(type, text, stackTrace);
        }

        private static void Emit(LogType type, string text, string stackTrace)
        {
            lock (_lock)
            {
                switch (type)
                {
                    case LogType.Log:
                        Console.Out.WriteLine(text);
                        break;
                    case LogType.Warning:
                        Console.Out.WriteLine("Warning: " + text);
                        break;
                    case LogType.Exception:
                        Console.Error.WriteLine("Exception: " + stackTrace);
                        break;
                    default:
                        Console.Error.WriteLine(type + ": " + text);
                        break;
                }
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
