using Newtonsoft.Json;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// SDK keys and switches read from the JSON text asset Resources/CymetecPlatformConfig. An
    /// empty key leaves the service it belongs to switched off.
    /// </summary>
    public class CymetecPlatformConfig
    {
        public const string ResourceName = "CymetecPlatformConfig";

        public string AppKey { get; set; }
        public string TitanKey { get; set; }
        public bool ProductionMode { get; set; }
        public string LeanplumAppId { get; set; }
        public string LeanplumDevKey { get; set; }
        public string LeanplumProdKey { get; set; }
        public string LeanplumGcmSenderId { get; set; }
        public string AttributionConfig { get; set; }
        public string combinedMATUserIdDeviceToken { get; set; }
        public string nonMobileBundleId { get; set; }

        /// <summary>
        /// Analytics needs its key; everything else is optional.
        /// </summary>
        [JsonIgnore]
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(AppKey) && !string.IsNullOrEmpty(TitanKey); }
        }

        /// <summary>
        /// Null when the asset is missing or is not valid JSON.
        /// </summary>
        public static CymetecPlatformConfig LoadFromResources()
        {
            var asset = Resources.Load<TextAsset>(ResourceName);
            if (asset == null)
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<CymetecPlatformConfig>(asset.text);
            }
            catch (JsonException e)
            {
                SPLogger.LogError("Failed to parse " + ResourceName + ": " + e.Message);
                return null;
            }
        }
    }
}
