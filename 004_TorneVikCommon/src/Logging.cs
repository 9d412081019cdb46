/*
 * Provides a process-wide source of loggers and a family of extension methods that turn a message,
 * exception, format string or object into one string for ILogger.Log. LogManager.Instance hands
 * out loggers from whatever ILoggerFactory is assigned to Factory. Otherwise it falls back to a
 * shared logger that reports every level as disabled and discards everything, so GetLogger never
 * returns null. The extension methods come in one set per level, Trace through Fatal, plus a set
 * that takes the level as an argument. Overloads that build a new string first check IsEnabled, so
 * disabled levels skip that work, while plain-message overloads pass straight through and leave
 * filtering to the logger.
 */
using System;

namespace TorneVik.Common
{
    /// <summary>
    /// The private constructor makes Instance the only LogManager.
    /// </summary>
    public class LogManager
    {
        public static readonly LogManager Instance = new LogManager();

        #region nested NullLogger

        /// <summary>
        /// One shared instance serves every caller that has no real logger; it holds no state.
        /// </summary>
        private static readonly NullLogger NullLoggerInstance = new NullLogger();

        private class NullLogger : ILogger
        {
            public NullLogger() { }

            /// <summary>
            /// Returning false makes every IsEnabled-guarded extension method return without
            /// formatting anything.
            /// </summary>
            public bool IsEnabled(LogLevel level)
            {
                return false;
            }

            /// <summary>
            /// Discards the message; unguarded calls such as Trace(string) end here.
            /// </summary>
            public void Log(LogLevel level, string message)
            {
            }
        }

        #endregion

        private LogManager() { }

        /// <summary>
        /// GetLogger reads this on each call. A logger obtained before a factory was assigned stays
        /// a NullLogger, so assign the factory before handing out loggers.
        /// </summary>
        public ILoggerFactory Factory { get; set; }

        public LogLevel LogLevel { get; set; }

        public ILogger GetLogger(string context = null)
        {
            // Falls back to NullLoggerInstance both when Factory is null and when the factory
            // returns null for this context. The context is passed through unchanged, including
            // null.
            return Factory?.GetLogger(context) ?? NullLoggerInstance;
        }
    }

    /// <summary>
    /// Every overload ends in ILogger.Log(level, string). A call like logger.Log(level, message)
    /// inside these methods binds to the interface's instance method rather than back to an
    /// extension, because instance methods win overload resolution.
    /// </summary>
    public static class LoggerExtensions
    {
        #region logging

        /// <summary>
        /// There is no IsEnabled check here; level filtering is left to the logger implementation.
        /// </summary>
        public static void Log(this ILogger logger, LogLevel level, string message)
        {
            logger.Log(level, message);
        }

        /// <summary>
        /// exception.ToString() runs before the logger sees the level, so the full stack text is
        /// built even when the level is disabled. A null exception throws NullReferenceException.
        /// </summary>
        public static void Log(this ILogger logger, LogLevel level, Exception exception)
        {
            logger.Log(level, exception.ToString());
        }

        /// <summary>
        /// Joins the two as "message - exception". For example, "Save failed" with an IOException
        /// becomes "Save failed - System.IO.IOException: ..." followed by its stack trace. A null
        /// exception interpolates as empty text, giving "Save failed - ".
        /// </summary>
        public static void Log(this ILogger logger, LogLevel level, string message, Exception exception)
        {
            if (logger.IsEnabled(level))
            {
                message = $"{message} - {exception}";
                logger.Log(level, message);
            }
        }

        /// <summary>
        /// string.Format runs only when the level is enabled, so a bad format, such as "{1}" with
        /// one argument, throws FormatException only then. A string followed by an Exception binds
        /// to the (string, Exception) overload instead; other trailing arguments land here as
        /// format arguments.
        /// </summary>
        public static void Log(this ILogger logger, LogLevel level, string format, params object[] args)
        {
            if (logger.IsEnabled(level))
            {
                var message = string.Format(format, args);
                logger.Log(level, message);
            }
        }

        /// <summary>
        /// Produces the same text as the (string, Exception) overload, under an explicit name.
        /// </summary>
        public static void LogException(this ILogger logger, LogLevel level, string message, Exception exception)
        {
            if (logger.IsEnabled(level))
            {
                message = $"{message} - {exception}";
                logger.Log(level, message);
            }
        }

        /// <summary>
        /// value.ToString() is called only when the level is enabled; a null value then throws
        /// NullReferenceException.
        /// </summary>
        public static void Log(this ILogger logger, LogLevel level, object value)
        {
            if (logger.IsEnabled(level))
            {
                var valueString = value.ToString();
                logger.Log(level, valueString);
            }
        }

        #endregion

        #region trace

        /// <summary>
        /// The Trace methods mirror the Log overloads with the level fixed to LogLevel.Trace. This
        /// one is unguarded, like Log(level, message).
        /// </summary>
        public static void Trace(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Trace, message);
        }

        /// <summary>
        /// Builds the exception text before any level check, as Log(level, Exception) does.
        /// </summary>
        public static void Trace(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Trace, exception.ToString());
        }

        /// <summary>
        /// Guarded, so no text is built when Trace is disabled.
        /// </summary>
        public static void Trace(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Trace))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Trace, message);
            }
        }

        /// <summary>
        /// For example, Trace("Loaded {0} of {1}", 3, 10) logs "Loaded 3 of 10" only when Trace is
        /// enabled.
        /// </summary>
        public static void Trace(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Trace))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Trace, message);
            }
        }

        public static void TraceException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Trace))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Trace, message);
            }
        }

        public static void Trace(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Trace))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Trace, valueString);
            }
        }

        #endregion

        #region debug

        /// <summary>
        /// Debug, Info, Warn, Error and Fatal below repeat the Trace pattern at their own level.
        /// The plain-string and Exception-only forms are unguarded; every other form checks
        /// IsEnabled first.
        /// </summary>
        public static void Debug(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Debug, message);
        }

        public static void Debug(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Debug, exception.ToString());
        }

        public static void Debug(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Debug, message);
            }
        }

        public static void Debug(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Debug, message);
            }
        }

        public static void DebugException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Debug, message);
            }
        }

        public static void Debug(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Debug, valueString);
            }
        }

        #endregion

        #region info

        public static void Info(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Info, message);
        }

        public static void Info(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Info, exception.ToString());
        }

        public static void Info(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Info))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Info, message);
            }
        }

        public static void Info(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Info))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Info, message);
            }
        }

        public static void InfoException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Info))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Info, message);
            }
        }

        public static void Info(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Info))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Info, valueString);
            }
        }

        #endregion

        #region warn

        public static void Warn(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Warn, message);
        }

        public static void Warn(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Warn, exception.ToString());
        }

        public static void Warn(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Warn))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Warn, message);
            }
        }

        public static void Warn(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Warn))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Warn, message);
            }
        }

        public static void WarnException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Warn))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Warn, message);
            }
        }

        public static void Warn(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Warn))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Warn, valueString);
            }
        }

        #endregion

        #region error

        public static void Error(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Error, message);
        }

        /// <summary>
        /// exception.ToString() is evaluated even when Error is disabled, and a null exception
        /// throws.
        /// </summary>
        public static void Error(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Error, exception.ToString());
        }

        public static void Error(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Error))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Error, message);
            }
        }

        public static void Error(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Error))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Error, message);
            }
        }

        public static void ErrorException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Error))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Error, message);
            }
        }

        public static void Error(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Error))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Error, valueString);
            }
        }

        #endregion

        #region fatal

        public static void Fatal(this ILogger logger, string message)
        {
            logger.Log(LogLevel.Fatal, message);
        }

        /// <summary>
        /// Like the other Exception-only forms, this builds the stack text before the logger sees
        /// the level.
        /// </summary>
        public static void Fatal(this ILogger logger, Exception exception)
        {
            logger.Log(LogLevel.Fatal, exception.ToString());
        }

        public static void Fatal(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Fatal))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Fatal, message);
            }
        }

        public static void Fatal(this ILogger logger, string format, params object[] args)
        {
            if (logger.IsEnabled(LogLevel.Fatal))
            {
                var message = string.Format(format, args);
                logger.Log(LogLevel.Fatal, message);
            }
        }

        public static void FatalException(this ILogger logger, string message, Exception exception)
        {
            if (logger.IsEnabled(LogLevel.Fatal))
            {
                message = $"{message} - {exception}";
                logger.Log(LogLevel.Fatal, message);
            }
        }

        public static void Fatal(this ILogger logger, object value)
        {
            if (logger.IsEnabled(LogLevel.Fatal))
            {
                var valueString = value.ToString();
                logger.Log(LogLevel.Fatal, valueString);
            }
        }

        #endregion
    }
}
