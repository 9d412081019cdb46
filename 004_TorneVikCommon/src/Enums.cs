/*
 * Declares shared enums for request and response contracts, plus a set of string category keys.
 * Each enum is marked for protobuf-net, which writes the enum's integer rather than its name, so
 * the numbers assigned here are the wire format and must stay fixed. Contracts that set
 * EnumPassthru also let unlisted numbers through.
 */
using System;

using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// EnumPassthru lets protobuf-net keep numbers not declared below instead of rejecting them. No
    /// member is 0, so default(AchievementType) is an unnamed value.
    /// </summary>
    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum AchievementType
    {
        [ProtoEnumAttribute]
        Goal = 1,
        [ProtoEnumAttribute]
        MetaAchievement = 2,
        [ProtoEnumAttribute]
        CymetecAchievement = 3,
        [ProtoEnumAttribute]
        Level = 4
    }

    [JsonNumeric]
    [ProtoContract]
    public enum AchievementRewardType
    {
        [ProtoEnumAttribute]
        Star = 1,
        [ProtoEnumAttribute]
        Commodity = 2
    }

    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum AchievementScope
    {
        [ProtoEnumAttribute]
        Default = 1,
        [ProtoEnumAttribute]
        Daily = 2,
        [ProtoEnumAttribute]
        Seasonal = 3
    }

    /// <summary>
    /// Values jump from 3 to 15; keep existing numbers as they are, since they go on the wire.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum AchievementStatus
    {
        /// <summary>
        /// Incomplete is 0, the enum's default, so a status that was never set reads as Incomplete.
        /// </summary>
        [ProtoEnumAttribute]
        Incomplete = 0,
        [ProtoEnumAttribute]
        ReadyForCompletion = 1,
        [ProtoEnumAttribute]
        Complete = 2,
        [ProtoEnumAttribute]
        Expired = 3,
        [ProtoEnumAttribute]
        ClientMarkedReadyForCompletion = 15,
    }

    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum AchievementTrackingMethod
    {
        /// <summary>
        /// Numbering starts at 1, so None is not the default; an unset value is 0 and matches no
        /// member.
        /// </summary>
        [ProtoEnumAttribute]
        None = 1,
        [ProtoEnumAttribute]
        ClientTracksPerGame = 2,
        [ProtoEnumAttribute]
        ClientTracksCrossGame = 3,
        [ProtoEnumAttribute]
        ServerTracks = 4,
        [ProtoEnumAttribute]
        ServerDetectsAndTracks = 5
    }

    [JsonNumeric]
    [ProtoContract]
    public enum AchievementIncrementMode
    {
        /// <summary>
        /// Increment is 0, so an unset mode reads as Increment.
        /// </summary>
        [ProtoEnumAttribute]
        Increment = 0,
        [ProtoEnumAttribute]
        Set = 1
    }

    [JsonNumeric]
    [ProtoContract]
    public enum AggregationMethod
    {
        /// <summary>
        /// These members have no ProtoEnum attribute, but protobuf-net still writes their integer
        /// values, so the numbers are fixed all the same.
        /// </summary>
        Add = 0,
        Min = 1,
        Max = 2,
        Set = 3
    }

    [JsonNumeric]
    [ProtoContract]
    public enum Condition
    {
        GameOver = 0,
        GameComplete = 1,
        Win = 2,
        TurnOver = 3
    }

    /// <summary>
    /// Const strings are copied into calling code at compile time, so changing a value here needs
    /// every assembly that uses it to be rebuilt.
    /// </summary>
    public static class CategoryKeys
    {
        public const string IAPCurrency = "IAPCurrency";
        public const string Coins = "Coins";
        public const string PowerUps = "PowerUps";
        public const string Advertisements = "Advertisements";
        public const string Achievements = "Achievements";
        public const string MachineUnlocks = "MachineUnlocks";
        public const string MachineUnlockKeys = "MachineUnlockKeys";
        public const string Tournaments = "Tournaments";
        public const string Energy = "Energy";
        public const string Themes = "Themes";
        public const string Scratchers = "Scratchers";
        public const string EventCurrency = "EventCurrency";
        public const string VanityDice = "VanityDice";
        public const string DiamondDice = "DiamondDice";
        public const string VanityFrames = "VanityFrames";
    }

    [JsonNumeric]
    [ProtoContract]
    public enum CommodityItemType
    {
        [ProtoEnum]
        Inventory = 0,
        /// <summary>
        /// No member has the value 1; Giftable is 2, so a value of 1 matches no name.
        /// </summary>
        [ProtoEnum]
        Giftable = 0x02,
    }

    [ProtoContract]
    public enum EventCategory
    {
        [ProtoEnum]
        EventLobby = 0,
        [ProtoEnum]
        Tournament = 1,
        [ProtoEnum]
        MainLobby = 2,
        [ProtoEnum]
        ArenaPromotions = 3
    }

    [JsonNumeric]
    [ProtoContract]
    public enum BuildType
    {
        [ProtoEnum]
        Unknown = 0,
        [ProtoEnum]
        Debug = 1,
        [ProtoEnum]
        Production = 2,
        [ProtoEnum]
        Internal = 3
    }

    [ProtoContract]
    public enum FidelityType
    {
        /// <summary>
        /// The numbers don't follow the order of fidelity (High 0, Low 1, ExtraHigh 2), so
        /// comparing values with &lt; or &gt; does not rank quality.
        /// </summary>
        [ProtoEnum]
        High = 0,
        [ProtoEnum]
        Low = 1,
        [ProtoEnum]
        ExtraHigh = 2
    }

    [JsonNumeric]
    [ProtoContract]
    public enum FormFactor
    {
        /// <summary>
        /// Unknown is 0, the default, so an unset form factor reads as Unknown.
        /// </summary>
        [ProtoEnumAttribute]
        Unknown = 0,
        [ProtoEnumAttribute]
        Smartphone = 1,
        [ProtoEnumAttribute]
        FeaturePhone = 2,
        [ProtoEnumAttribute]
        Tablet = 3,
        [ProtoEnumAttribute]
        PortableMediaPlayer = 4,
        [ProtoEnumAttribute]
        Desktop = 5,
        [ProtoEnumAttribute]
        Console = 6,
        [ProtoEnumAttribute]
        Phablet = 7
    }
}
