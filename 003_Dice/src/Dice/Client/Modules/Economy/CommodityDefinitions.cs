/*
 * Holds string keys for commodities, vanity items and currencies as constants, so other code can
 * name each one through a shared identifier.
 */
namespace Dice.Client.Modules.Economy
{
    public class CommodityDefinitions
    {
        /// <summary>
        /// Each member is a compile-time const, so its value is copied into any assembly that
        /// references it.
        /// </summary>
        public const string CommodityKeyBonusRolls = "BonusRoll";
        public const string CommodityKeyDiamonds = "DiamondDice";
        public const string CommodityKeyStars = "Stars";
        public const string CommodityKeySnowflakes = "Snowflake";
        public const string CommodityTimeClock = "TimeClock";
        public const string EquippedVanityFrames = "VanityFrames";
        public const string EquippedVanityDice = "VanityDice";
        public const string Scratchers = "Scratchers";
        public const string UnknownScratcher = "UnknownScratcher";
        public const string CommodityKeyNoAds = "NoAds";
        public const string EventCurrencyCrown = "EventCurrencyCrown";
        public const string BronzeVF1 = "Bronze.VF.1";

        public const string USPenny = "USP";
    }
}
