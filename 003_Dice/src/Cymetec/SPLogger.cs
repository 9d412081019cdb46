using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// Platform log lines, prefixed so they can be told apart from the game's own.
    /// </summary>
    public static class SPLogger
    {
        const string Prefix = "[Cymetec] ";

        public static void Log(string message)
        {
            Debug.Log(Prefix + message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(Prefix + message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(Prefix + message);
        }
    }
}
