/*
 * Classifies commodity keys as vanity dice or vanity frames by substring match.
 */
using System.Linq;
using System;

namespace StorefrontConstants
{
    public static class Credits
    {
        // Helper methods for determining type of VanityItem from credit/adjustment data
        public static bool IsVanityDie(string commodityKey) { return commodityKey.ToLower().Contains("vanityd"); }
        /// <summary>
        /// Unlike IsVanityDie this match is case-sensitive, so "vanityframe" in lower case is not a
        /// frame.
        /// </summary>
        public static bool IsVanityFrame(string commodityKey) { return commodityKey.Contains(".VF") || commodityKey.Contains("VanityFrame"); }
        public static bool IsVanityItem(string commodityKey){ return (IsVanityDie(commodityKey) || IsVanityFrame(commodityKey)); }
    }
}
