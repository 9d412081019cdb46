using System;
using System.Collections.Generic;

using UnityEngine;

#if UNITY_IPHONE
#endif

using TorneVik.Common;
using Newtonsoft.Json;
using TorneVik.Services.Networking;
using TorneVik.Client.Services;
using Cymetec;

namespace Dice.Client.Modules.Localization
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode
        {
            get
            {
                return _currentLanguage;
            }
        }

        private static Dictionary<string, string> _strings = new Dictionary<string, string>();
        private static string _currentLocale = "en_US";
        private static string _currentLanguage = "en";
        private static string _overrideLanguage = null;

        private static bool _hasOverrides = false;

        public static bool IsBulkMode { get; set; }

        public static void Initialize(string locale = null)
        {
            // Get the device's locale.
            _currentLocale = locale ?? UnityDeviceInfo.GetLocale(false);

            if (string.IsNullOrEmpty(_currentLocale))
            {
                Debug.LogError("Failed to get device locale - defaulting to en_US but this should be fixed");
                _currentLocale = "en_US";
            }
            else if (_currentLocale.Length < 2)
            {
                Debug.LogError(string.Format("Got a non ISO compliant device locale of '{0}' - defaulting to en_US but this should be fixed", _currentLocale));
                _currentLocale = "en_US";
            }

            // Check if the language has been overriden.
            _overrideLanguage = PlayerPrefs.GetString("OverrideLanguage", null);
            if (!string.IsNullOrEmpty(_overrideLanguage))
            {
                Debug.Log("Read _overrideLanguage = [" + _overrideLanguage + "]");
                _currentLanguage = _overrideLanguage;
            }
            else
            {
                _currentLanguage = _currentLocale.Substring(0, 2);
            }

            LoadStrings();

            if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded)
            {
                LoadOverrideStrings();
            }

            CymetecPlatform.Instance.OnVariablesLoaded += () => { LoadOverrideStrings(); };
        }

        private static void LoadOverrideStrings()
        {
            var hadOverrides = _hasOverrides;
            _hasOverrides = false;

            Dictionary<string, object> overrides = CymetecPlatform.Instance.GetVariableValue<Dictionary<string, object>>("StringOverrides");

            if (overrides != null && overrides.Count > 0)
            {
                foreach (var val in overrides)
                {
                    Debug.Log("Remote override string [" + val.Key + "] as [" + val.Value + "]");
                    _strings[val.Key] = val.Value.ToString();
                    _hasOverrides = true;
                }
            }

            // Notify when overrides were applied now or were present before.
            if (_hasOverrides || (!_hasOverrides && hadOverrides != false))
            {
                DomainEvents.Raise(new LocalizationsUpdatedEvent());
            }
        }

        public static string OverrideLanguage
        {
            get
            {
                return _overrideLanguage;
            }

            set
            {
                if (_overrideLanguage != value)
                {
                    _overrideLanguage = value;

                    if (_overrideLanguage == null)
                    {
                        PlayerPrefs.DeleteKey("OverrideLanguage");
                    }
                    else
                    {
                        PlayerPrefs.SetString("OverrideLanguage", _overrideLanguage);
                    }

                    Initialize();

                    DomainEvents.Raise(new LocalizationsUpdatedEvent());
                }
            }
        }

        // returns the value associated witht the specified localization key
        // if not found, locate the english value parameter and stash it under the localization key so it is available next time.
        public static string GetString(string key, string defaultEnglish = null, string context = null)
        {
            string value = null;

            string specialKey = string.Format("{0}[{1}]", key, ThemesDatabase.CurrentTheme.ToString().ToUpper());

            if (!_strings.TryGetValue(specialKey, out value) && !_strings.TryGetValue(key, out value) && defaultEnglish != null)
            {
                _strings[key] = defaultEnglish;
                UnityEngine.Debug.LogWarning(string.Format("Localized value for key {0} not found - this key needs to be localized for language {1}", key, _currentLanguage));
                value = defaultEnglish;
            }

            return value;
        }

        public static void LoadFromLocalizeDirect()
        {
        }

        /// <summary>
        /// Fills the entries in the _strings dictionary from a file.
        /// </summary>
        private static void LoadStrings()
        {
            TextAsset textAsset = Resources.Load<TextAsset>(StringsAssetPath);
            if (textAsset == null)
            {
                if (_currentLanguage != "en")
                {
                    Debug.LogWarning(string.Format("Failed to find localized string for language {0}, will use English instead", _currentLanguage));
                    _currentLanguage = "en";

                    textAsset = Resources.Load<TextAsset>(StringsAssetPath);
                }
            }

            if (textAsset == null)
            {
                Debug.LogError("Failed to find localization resources at " + StringsAssetPath + " even for default language - this build is not packaged correctly");
                return;
            }

            Dictionary<string, LocalizableStringValue> localizedStrings = 
                    JsonConvert.DeserializeObject<Dictionary<string, LocalizableStringValue>>(textAsset.text);

            _strings.Clear();
            foreach (KeyValuePair<string, LocalizableStringValue> kvp in localizedStrings)
            {
                _strings[kvp.Key] = kvp.Value.LocalizedValue;
            }

            Resources.UnloadAsset(textAsset);
        }

        private static string StringsAssetPath
        {
            get
            {
                return "Localization/" + _currentLanguage + "/strings";
            }
        }

        /// <summary>
        /// Check if the search term in the strings has been localized
        /// </summary>
        /// <param name="orig"></param>
        /// <returns></returns>
        public static string SwapSearchingText(string orig)
        {
            string newText = orig;

            //This is a spot fix until all OOT text is changed to BuddyUsername
            if (newText == "Searching..." ||
                newText == "Searching…")
            {
                newText = GetString("SearchingBuddyUsername");
            }

            return newText;
        }
    }
}
