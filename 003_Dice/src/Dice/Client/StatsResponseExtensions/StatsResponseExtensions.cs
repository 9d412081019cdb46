/*
 * Typed readers over the string stats map of a StatsResponse. Each looks up a key and returns a
 * default value when the map is null or the key is absent.
 */
using System;
using System.Globalization;
using TorneVik.Common;

namespace Dice.Client.StatsResponseExtensions
{
    public static class StatsResponseExtensions
    {
        public static int GetInt(this StatsResponse response, string key)
        {
            var output = 0;
            if (response.StatsStrings != null)
            {
                string storedValue;
                if (response.StatsStrings.TryGetValue(key, out storedValue))
                {
                    // Int32.TryParse uses the current culture and sets output to 0 on failure, so
                    // an unparsable value reads the same as a missing one.
                    Int32.TryParse(storedValue, out output);
                }
            }
            return output;
        }

        /// <summary>
        /// Parsing uses the invariant culture, and failures give 0.
        /// </summary>
        public static float GetFloat(this StatsResponse response, string key)
        {
            var output = 0f;
            if (response.StatsStrings != null)
            {
                string storedValue;
                if (response.StatsStrings.TryGetValue(key, out storedValue))
                {
                    // Thousands separators are accepted in the invariant culture. Example:
                    // "1,234.5" reads as 1234.5.
                    Single.TryParse(storedValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out output);
                }
            }
            return output;
        }

        public static String GetString(this StatsResponse response, string key)
        {
            // A null map or a missing key gives an empty string.
            var output = String.Empty;
            if (response.StatsStrings != null)
            {
                string storedValue;
                if (response.StatsStrings.TryGetValue(key, out storedValue))
                {
                    output = storedValue;
                }
            }
            return output;
        }
    }
}
