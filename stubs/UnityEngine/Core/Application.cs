// Stand-in for the game engine's UnityEngine.Application: paths (persistentDataPath settable by the host through
// EngineLoop, else DICE_DATA_PATH, else a folder under the user's home), platform of the machine it runs on, log
// events; OpenURL only logs the address; Quit sends OnApplicationQuit and tells the host through EngineLoop.
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;
        private static string _dataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("DICE_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        path = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".local", "share", "Dice");
                    }
                    SetPersistentDataPath(path);
                }
                return _persistentDataPath;
            }
        }

        internal static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            _persistentDataPath = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
            PlayerPrefs.Reload();
        }

        /// <summary>The game's data folder: "Data" beside the running assembly unless the host sets it.</summary>
        public static string dataPath
        {
            get { return _dataPath ?? Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/'); }
            internal set { _dataPath = value == null ? null : Path.GetFullPath(value).Replace('\\', '/').TrimEnd('/'); }
        }

        public static string version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                Version v = entry?.GetName().Version;
                return v == null ? "1.0" : v.ToString();
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isShowingSplashScreen
        {
            get { return false; }
        }

        public static bool isFocused { get; internal set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static StackTraceLogType stackTraceLogType { get; set; } = StackTraceLogType.ScriptOnly;

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                return NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable;
            }
        }

        /// <summary>The user's language from the current culture, named as the engine names languages.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name.Length == 0)
                {
                    // The invariant culture (no LANG set) is English-based.
                    return SystemLanguage.English;
                }
                if (culture.Name == "zh-CN" || culture.Name == "zh-SG" || culture.Name == "zh-Hans")
                {
                    return SystemLanguage.ChineseSimplified;
                }
                if (culture.TwoLetterISOLanguageName == "zh")
                {
                    return SystemLanguage.ChineseTraditional;
                }
                string english = culture.IsNeutralCulture || culture.Parent == null ? culture.EnglishName : culture.Parent.EnglishName;
                SystemLanguage language;
                return Enum.TryParse(english.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Quit(0);
        }

        public static void Quit(int exitCode)
        {
            if (EngineLoop.QuitRequested)
            {
                return;
            }
            EngineLoop.QuitRequested = true;
            EngineLoop.ExitCode = exitCode;
            EngineState.SendToAll("OnApplicationQuit", null, false);
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (EngineState.IsMainThread)
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum StackTraceLogType
    {
        None = 0,
        ScriptOnly = 1,
        Full = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
}
