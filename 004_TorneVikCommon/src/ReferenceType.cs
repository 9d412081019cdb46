/*
 * Extensible string-keyed enumeration of reference kinds that is serialized with Protocol Buffers.
 * Each public static instance holds an internal value, an optional game type and an optional
 * legacy number. The static constructor reflects over those instances and indexes them in two
 * lookup dictionaries. RegisterType does the same for a subclass's own static instances, which
 * makes them reachable through the same lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ReferenceType
    {
        /// <summary>Deprecated default serialization constructor</summary>
        [Obsolete("For serializer use only", true)]
        public ReferenceType() {}

        /// <summary>
        /// Protected, so only this class and its subclasses can define values; the optional
        /// arguments let a value omit the game type and the legacy number.
        /// </summary>
        protected ReferenceType(string internalValue, string titanGameType = null, int? legacyValue = null)
        {
            InternalValue = internalValue;
            TitanGameType = titanGameType;
            LegacyValue = legacyValue;
        }

        /// <summary>
        /// Static initializers run in textual order before the static constructor body, so these
        /// instances and both dictionaries exist when AddTypeValues scans them. Example:
        /// LegacyValueDictionary[7] and ValueDictionary["Tournament"] both return this same
        /// Tournament instance.
        /// </summary>
        public static readonly ReferenceType Game = new ReferenceType("Game", "pvp", 0);
        public static readonly ReferenceType Invite = new ReferenceType("Invite", null, 1);
        public static readonly ReferenceType Offer = new ReferenceType("Offer", null, 2);
        public static readonly ReferenceType AchievementSet = new ReferenceType("AchievementSet", null, 3);
        public static readonly ReferenceType OfferwallConversion = new ReferenceType("OfferwallConversion", null, 4);
        public static readonly ReferenceType User = new ReferenceType("User", null, 5);
        public static readonly ReferenceType PromoLaunch = new ReferenceType("PromoLaunch", null, 6);
        public static readonly ReferenceType Tournament = new ReferenceType("Tournament", "tournament", 7);
        public static readonly ReferenceType AchievementV4 = new ReferenceType("AchievementV4", null, 8);
        public static readonly ReferenceType SinglePlayerLevel = new ReferenceType("SinglePlayerLevel", null, 9);
        public static readonly ReferenceType Gift = new ReferenceType("Gift", null, 10);
        public static readonly ReferenceType CommoditySetExchange = new ReferenceType("CommoditySetExchange", null, 11);
        public static readonly ReferenceType StatSeason = new ReferenceType("StatSeason", null, 12);
        public static readonly ReferenceType SitAndGo = new ReferenceType("SitAndGo", "fast_play", 13);
        public static readonly ReferenceType CommunityEvent = new ReferenceType("CommunityEvent", null, 14);
        public static readonly ReferenceType Tower = new ReferenceType("Tower", "dms", 15);
        public static readonly ReferenceType RankedPlaySeason = new ReferenceType("RankedPlaySeason", "ranked_match", 16);
        public static readonly ReferenceType Team = new ReferenceType("Team", null, 17);
        public static readonly ReferenceType TeamPrizeLeaderboard = new ReferenceType("TeamPrizeLeaderboard", null, 18);
        public static readonly ReferenceType GiftBox = new ReferenceType("GiftBox", null, 19);
        public static readonly ReferenceType TournamentSeason = new ReferenceType("TournamentSeason", null, 20);
        /// <summary>
        /// These seven have no legacy value, so they appear only in ValueDictionary.
        /// </summary>
        public static readonly ReferenceType DmsSeason = new ReferenceType("DmsSeason");
        public static readonly ReferenceType RankedPlaySeasonV2 = new ReferenceType("RankedPlaySeasonV2");
        public static readonly ReferenceType StoreListingName = new ReferenceType("StoreListingName");
        public static readonly ReferenceType PvPWageringTier = new ReferenceType("PvPWageringTier");
        public static readonly ReferenceType PrizeBox = new ReferenceType("PrizeBox");
        public static readonly ReferenceType BossChallenge = new ReferenceType("BossChallenge");
        public static readonly ReferenceType TreeClimb = new ReferenceType("TreeClimb", "tree_climb");

        /// <summary>
        /// ReferenceType does not override Equals, so two instances with equal InternalValue
        /// compare unequal; these maps return the registered instance for a key.
        /// </summary>
        public static readonly Dictionary<int, ReferenceType> LegacyValueDictionary = new Dictionary<int, ReferenceType>();
        public static readonly Dictionary<string, ReferenceType> ValueDictionary = new Dictionary<string, ReferenceType>();

        [ProtoMember(1)]
        public string InternalValue { get; set; }

        [ProtoMember(2)]
        public string TitanGameType { get; set; }

        [ProtoMember(3)]
        public int? LegacyValue { get; set; }

        /// <summary>
        /// A duplicate key among this class's own values makes Add throw here, which surfaces as a
        /// TypeInitializationException on first use of the type.
        /// </summary>
        static ReferenceType()
        {
            AddTypeValues(typeof (ReferenceType));
        }

        /// <summary>
        /// Reads the public static fields declared on the given type and keeps the values that are
        /// ReferenceType instances, which drops the dictionaries and any null fields. Without
        /// FlattenHierarchy a subclass's scan does not return the base class's fields, so those are
        /// not added twice. Dictionary.Add throws on a key already present, and entries added
        /// before the throw stay in place.
        /// </summary>
        private static void AddTypeValues(Type referenceType)
        {
            foreach (var @field in referenceType.GetFields(BindingFlags.Public | BindingFlags.Static)
                                                .Select(@field => @field.GetValue(null))
                                                .OfType<ReferenceType>())
            {
                if (@field.LegacyValue.HasValue)
                {
                    LegacyValueDictionary.Add(@field.LegacyValue.Value, @field);
                }

                if (@field.InternalValue != null)
                {
                    ValueDictionary.Add(@field.InternalValue, @field);
                }
            }
        }

        /// <summary>
        /// Registers new reference types by looking up all of the public static values in the 
        /// provided type.
        /// </summary>
        /// <param name="referenceType">The type containing the expected reference values</param>
        public static void RegisterType(Type referenceType)
        {
            // IsSubclassOf is false for ReferenceType itself, so passing it is rejected here
            // instead of failing on duplicate keys; a null argument throws NullReferenceException
            // at this call.
            if (!referenceType.IsSubclassOf(typeof (ReferenceType)))
            {
                throw new ArgumentException("Must be a subclass of ReferenceType", "referenceType");
            }
            AddTypeValues(referenceType);
        }
    }
}
