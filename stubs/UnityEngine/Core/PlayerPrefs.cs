// Stand-in for the game engine's UnityEngine.PlayerPrefs: key/value preferences kept in the file
// PlayerPrefs.json under Application.persistentDataPath, written by Save (and on Application.Quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, JsonElement> _values;
        private static string _file;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    Load();
                }
                return _values;
            }
        }

        internal static void Reload()
        {
            lock (_lock)
            {
                _values = null;
            }
        }

        private static void Load()
        {
            // Unity keeps these values in a platform store such as the Windows registry or a plist
            // file, while this stub keeps them in a JSON file under persistentDataPath.
            _file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            _values = new Dictionary<string, JsonElement>();
            if (File.Exists(_file))
            {
                try
                {
                    _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_file)) ?? _values;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + _file + ": " + e.Message);
                }
            }
        }

        private static void Set(string key, object value)
        {
            lock (_lock)
            {
                Values[key] = JsonSerializer.SerializeToElement(value);
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (_lock)
            {
                JsonElement e;
                int v;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (_lock)
            {
                JsonElement e;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (_lock)
            {
                JsonElement e;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                return key != null && Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Values.Clear();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Dictionary<string, JsonElement> values = Values;
                string tmp = _file + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(values));
                File.Move(tmp, _file, true);
            }
        }
    }
}
