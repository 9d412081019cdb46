using Newtonsoft.Json;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// Heartbeat and performance-reporting switches. Loading takes the values saved from the
    /// last load, or with forceReload or nothing saved, the text asset Resources/SPRemoteConfig;
    /// values the JSON leaves out keep their defaults. The callback runs once loading is done.
    /// </summary>
    public class SPRemoteConfig : MonoBehaviour
    {
        public delegate void ConfigLoadedCallback();

        const string ResourceName = "SPRemoteConfig";
        const string SavedConfigPrefKey = "Cymetec.SPRemoteConfig";

        [JsonProperty] public bool heartbeatPulseEnabled { get; private set; }
        /// <summary>
        /// Seconds between heartbeats.
        /// </summary>
        [JsonProperty] public int heartbeatPulseInterval { get; private set; }
        /// <summary>
        /// Longest gap, in seconds, that is filled with heartbeats after a pause.
        /// </summary>
        [JsonProperty] public double heartbeatBackfillThreshold { get; private set; }
        [JsonProperty] public bool performanceFPSReportingEnabled { get; private set; }
        /// <summary>
        /// Seconds between frame-rate reports.
        /// </summary>
        [JsonProperty] public float performanceFPSReportingInterval { get; private set; }

        public SPRemoteConfig()
        {
            heartbeatPulseEnabled = true;
            heartbeatPulseInterval = 60;
            heartbeatBackfillThreshold = 600;
            performanceFPSReportingEnabled = false;
            performanceFPSReportingInterval = 60;
        }

        public void LoadRemoteConfiguration(bool forceReload, ConfigLoadedCallback callback)
        {
            var json = forceReload ? null : PlayerPrefs.GetString(SavedConfigPrefKey, null);
            if (string.IsNullOrEmpty(json))
            {
                var asset = Resources.Load<TextAsset>(ResourceName);
                json = asset != null ? asset.text : null;
            }

            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    JsonConvert.PopulateObject(json, this);
                    PlayerPrefs.SetString(SavedConfigPrefKey, json);
                }
                catch (JsonException e)
                {
                    SPLogger.LogWarning("Ignoring unreadable remote configuration: " + e.Message);
                }
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
