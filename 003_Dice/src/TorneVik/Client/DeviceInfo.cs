/*
 * Holds the device and build values that platform code fills in, and turns them into a query
 * string for server requests. ToQueryString builds key/value pairs in a fixed order, escapes some
 * values, and joins the non-empty pairs with '&'. The static Instance is set inside this assembly
 * only.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// What the client tells the server about the device and build; the platform's subclass fills
    /// it. TorneVikServices.Initialize makes the instance.
    /// </summary>
    public class DeviceInfo
    {
        public static DeviceInfo Instance { get; internal set; }

        public string Bundle { get; set; }
        public int Game { get; set; }
        public BuildType BuildType { get; set; }
        public string Version { get; set; }
        public string MacAddress { get; set; }
        public PlatformStore PlatformStore { get; set; }
        public Platform Platform { get; set; }
        public string OS { get; set; }
        public string Device { get; set; }
        public string Locale { get; set; }
        public bool PushEnabled { get; set; }
        public string AndroidId { get; set; }
        public string IMEI { get; set; }
        public string AdId { get; set; }
        public FormFactor FormFactor { get; set; }
        public FidelityType Fidelity { get; set; }
        internal int MobileFlags { get; set; }
        internal string TitanToken { get; set; }

        public DeviceInfo()
        {
            // Smartphone is the form factor until a caller sets another.
            FormFactor = FormFactor.Smartphone;
        }

        /// <summary>
        /// The fields as a query string. Device, OS, Locale, AndroidId and IMEI already hold
        /// escaped text (see UnityDeviceInfo) and are not escaped again; the others are.
        /// </summary>
        public virtual string ToQueryString()
        {
            // The list order is the order in the query. BuildType, Platform and PlatformStore are
            // sent by enum name, while FormFactor and Fidelity are sent as their numbers. The
            // "os", "device", "locale", "androidId" and "imei" values go in exactly as stored.
            var pairs = new List<KeyValuePair<string, string>>
            {
                Pair("bundle", Uri.EscapeDataString(Bundle ?? string.Empty)),
                Pair("game", Game.ToString()),
                Pair("version", Uri.EscapeDataString(Version ?? string.Empty)),
                Pair("buildType", BuildType.ToString()),
                Pair("platform", Platform.ToString()),
                Pair("store", PlatformStore.ToString()),
                Pair("os", OS),
                Pair("device", Device),
                Pair("locale", Locale),
                Pair("push", PushEnabled ? "1" : "0"),
                Pair("androidId", AndroidId),
                Pair("imei", IMEI),
                Pair("mac", Uri.EscapeDataString(MacAddress ?? string.Empty)),
                Pair("adId", Uri.EscapeDataString(AdId ?? string.Empty)),
                Pair("formFactor", ((int)FormFactor).ToString()),
                Pair("fidelity", ((int)Fidelity).ToString()),
                Pair("flags", MobileFlags.ToString()),
                Pair("titanToken", Uri.EscapeDataString(TitanToken ?? string.Empty))
            };
            var query = new StringBuilder();
            foreach (var pair in pairs)
            {
                // A null or empty value leaves its key out entirely. Numbers, enums and "push"
                // always appear. For example, Bundle "a b" with Game 3 starts
                // "bundle=a%20b&game=3".
                if (string.IsNullOrEmpty(pair.Value))
                    continue;
                // The '&' goes between pairs only, never at the start or the end.
                if (query.Length > 0)
                    query.Append('&');
                query.Append(pair.Key).Append('=').Append(pair.Value);
            }
            return query.ToString();
        }

        static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
