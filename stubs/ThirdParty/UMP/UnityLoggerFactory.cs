// Stand-in for the logging bridge the game takes from its UMP package (UMP.UnityLoggerFactory): loggers for
// the game's TorneVik.Common logging that write to the engine's console (Debug.Log, LogWarning, LogError),
// enabled from LogManager.Instance.LogLevel up.
using TorneVik.Common;

namespace UMP
{
    public class UnityLoggerFactory : ILoggerFactory
    {
        public ILogger GetLogger(string context)
        {
            return new UnityLogger(context);
        }

        private class UnityLogger : ILogger
        {
            private readonly string _prefix;

            public UnityLogger(string context)
            {
                _prefix = string.IsNullOrEmpty(context) ? string.Empty : "[" + context + "] ";
            }

            public bool IsEnabled(LogLevel level)
            {
                return level >= LogManager.Instance.LogLevel;
            }

            public void Log(LogLevel level, string message)
            {
                if (!IsEnabled(level))
                {
                    return;
                }
                message = _prefix + message;
                if (level >= LogLevel.Error)
                {
                    UnityEngine.Debug.LogError(message);
                }
                else if (level == LogLevel.Warn)
                {
                    UnityEngine.Debug.LogWarning(message);
                }
                else
                {
                    UnityEngine.Debug.Log(message);
                }
            }
        }
    }
}
