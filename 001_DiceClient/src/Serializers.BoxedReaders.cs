/*
 * Adapts boxed values to strongly typed protobuf-net reads for enum and KeyValuePair types inside
 * the partial Serializers TypeModel. Each static method takes the current value as object plus a
 * ProtoBuf.ProtoReader. It unboxes that value to one concrete type, or uses the type's default
 * when the value is null, then passes it to the Read overload for that type and returns the
 * outcome as object. The methods keep no state and need no call order; they differ only in the
 * target type, so code that holds values untyped can reach each typed reader through one
 * object-in, object-out shape.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TorneVik;
using TorneVik.Common;
using TorneVik.Common.Modules;
using TorneVik.Common.Modules.Buffs;
using TorneVik.Dice.Common;
using ProtoBuf.Meta;

namespace Dice.Client 
{
    public sealed partial class Serializers : TypeModel 
    {
        /// <summary>
        /// The null check has to come before the cast, because unboxing a null reference to a
        /// non-nullable value type such as this enum throws NullReferenceException.
        /// </summary>
        internal static object _12(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                // Unboxing copies the value out of the box, so whatever Read does with its
                // argument, the caller's boxed AchievementIncrementMode stays as it was.
                return Read((TorneVik.Common.AchievementIncrementMode)a, b);
            }
            // An enum's default is numeric value 0, whether or not the enum names a member with
            // that value.
            return Read(default(TorneVik.Common.AchievementIncrementMode), b);
        }
        /// <summary>
        /// When a is null, Read is given AchievementRewardType value 0. Every method in this class
        /// follows this unbox-or-default shape.
        /// </summary>
        internal static object _22(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                // If the runtime type of a is neither this enum nor its underlying integer type,
                // this cast throws InvalidCastException before the reader is used.
                return Read((TorneVik.Common.AchievementRewardType)a, b);
            }
            return Read(default(TorneVik.Common.AchievementRewardType), b);
        }
        /// <summary>
        /// Unboxing to an enum also accepts a boxed value of the enum's underlying integer type.
        /// For example, a boxed number 2 of that type becomes the AchievementScope member numbered
        /// 2.
        /// </summary>
        internal static object _23(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.AchievementScope)a, b);
            }
            return Read(default(TorneVik.Common.AchievementScope), b);
        }
        /// <summary>
        /// Passing null and passing a boxed AchievementStatus with value 0 give Read the same
        /// argument, so code past this point cannot tell the two cases apart.
        /// </summary>
        internal static object _24(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.AchievementStatus)a, b);
            }
            return Read(default(TorneVik.Common.AchievementStatus), b);
        }
        internal static object _25(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.AchievementTrackingMethod)a, b);
            }
            return Read(default(TorneVik.Common.AchievementTrackingMethod), b);
        }
        internal static object _26(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.AchievementType)a, b);
            }
            return Read(default(TorneVik.Common.AchievementType), b);
        }
        /// <summary>
        /// Read gets a copy of the value, not a reference to the caller's box, so a result from
        /// Read reaches the caller only through this method's return value.
        /// </summary>
        internal static object _36(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.SsoType)a, b);
            }
            return Read(default(TorneVik.Common.SsoType), b);
        }
        /// <summary>
        /// The fully qualified type makes overload resolution pick the Read that takes
        /// TorneVik.Common.HttpMethod.
        /// </summary>
        internal static object _54(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.HttpMethod)a, b);
            }
            return Read(default(TorneVik.Common.HttpMethod), b);
        }
        internal static object _57(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.FidelityType)a, b);
            }
            return Read(default(TorneVik.Common.FidelityType), b);
        }
        internal static object _58(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.FormFactor)a, b);
            }
            return Read(default(TorneVik.Common.FormFactor), b);
        }
        internal static object _62(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.BuildType)a, b);
            }
            return Read(default(TorneVik.Common.BuildType), b);
        }
        internal static object _68(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.Platform)a, b);
            }
            return Read(default(TorneVik.Common.Platform), b);
        }
        internal static object _69(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.PlatformStore)a, b);
            }
            return Read(default(TorneVik.Common.PlatformStore), b);
        }
        internal static object _79(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.CommodityItemType)a, b);
            }
            return Read(default(TorneVik.Common.CommodityItemType), b);
        }
        internal static object _89(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.InventoryItemType)a, b);
            }
            return Read(default(TorneVik.Common.InventoryItemType), b);
        }
        /// <summary>
        /// A null input reaches Read as ReferenceAction value 0.
        /// </summary>
        internal static object _93(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.ReferenceAction)a, b);
            }
            return Read(default(TorneVik.Common.ReferenceAction), b);
        }
        internal static object _132(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.EventCategory)a, b);
            }
            return Read(default(TorneVik.Common.EventCategory), b);
        }
        internal static object _141(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.RewardInboxItemType)a, b);
            }
            return Read(default(TorneVik.Common.RewardInboxItemType), b);
        }
        internal static object _152(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.ScreenTrigger)a, b);
            }
            return Read(default(TorneVik.Common.ScreenTrigger), b);
        }
        internal static object _155(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.GameMode)a, b);
            }
            return Read(default(TorneVik.Common.GameMode), b);
        }
        internal static object _156(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.GameOutcome)a, b);
            }
            return Read(default(TorneVik.Common.GameOutcome), b);
        }
        internal static object _157(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.GameStatus)a, b);
            }
            return Read(default(TorneVik.Common.GameStatus), b);
        }
        /// <summary>
        /// Condition is written fully qualified, so the call binds to the Read overload for
        /// TorneVik.Common.Condition.
        /// </summary>
        internal static object _161(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.Condition)a, b);
            }
            return Read(default(TorneVik.Common.Condition), b);
        }
        internal static object _162(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.AggregationMethod)a, b);
            }
            return Read(default(TorneVik.Common.AggregationMethod), b);
        }
        internal static object _164(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.StartContext)a, b);
            }
            return Read(default(TorneVik.Common.StartContext), b);
        }
        internal static object _165(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TutorialType)a, b);
            }
            return Read(default(TorneVik.Common.TutorialType), b);
        }
        internal static object _175(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.MessageStatus)a, b);
            }
            return Read(default(TorneVik.Common.MessageStatus), b);
        }
        internal static object _176(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.MessageType)a, b);
            }
            return Read(default(TorneVik.Common.MessageType), b);
        }
        internal static object _177(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.PhantomUserType)a, b);
            }
            return Read(default(TorneVik.Common.PhantomUserType), b);
        }
        /// <summary>
        /// PresenceStatus is reached through the nested Presence qualifier, and both branches name
        /// that same type so they bind to the same overload.
        /// </summary>
        internal static object _179(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.Presence.PresenceStatus)a, b);
            }
            return Read(default(TorneVik.Common.Presence.PresenceStatus), b);
        }
        internal static object _217(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.SitAndGoStatus)a, b);
            }
            return Read(default(TorneVik.Common.SitAndGoStatus), b);
        }
        internal static object _233(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.LeaderboardLoadBehavior)a, b);
            }
            return Read(default(TorneVik.Common.LeaderboardLoadBehavior), b);
        }
        internal static object _234(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.LeaderboardRankMethod)a, b);
            }
            return Read(default(TorneVik.Common.LeaderboardRankMethod), b);
        }
        internal static object _235(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.LeaderboardSparseness)a, b);
            }
            return Read(default(TorneVik.Common.LeaderboardSparseness), b);
        }
        internal static object _240(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.PromoDisplayBehavior)a, b);
            }
            return Read(default(TorneVik.Common.PromoDisplayBehavior), b);
        }
        internal static object _258(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TournamentPriceCategory)a, b);
            }
            return Read(default(TorneVik.Common.TournamentPriceCategory), b);
        }
        internal static object _259(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TournamentPrizeCategory)a, b);
            }
            return Read(default(TorneVik.Common.TournamentPrizeCategory), b);
        }
        internal static object _265(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TournamentStatus)a, b);
            }
            return Read(default(TorneVik.Common.TournamentStatus), b);
        }
        internal static object _266(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TournamentSubType)a, b);
            }
            return Read(default(TorneVik.Common.TournamentSubType), b);
        }
        internal static object _268(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.TournamentType)a, b);
            }
            return Read(default(TorneVik.Common.TournamentType), b);
        }
        internal static object _302(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Common.PlayerType)a, b);
            }
            return Read(default(TorneVik.Common.PlayerType), b);
        }
        /// <summary>
        /// PushPromptTrigger is written without a qualifier and is resolved through this file's
        /// using directives or the enclosing namespace. Method _558 uses the same name in the same
        /// context, so it is the same enum that appears there as a pair key.
        /// </summary>
        internal static object _335(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((PushPromptTrigger)a, b);
            }
            return Read(default(PushPromptTrigger), b);
        }
        internal static object _339(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.BossChallengeGameStatus)a, b);
            }
            return Read(default(TorneVik.Dice.Common.BossChallengeGameStatus), b);
        }
        internal static object _384(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.FacebookRequestType)a, b);
            }
            return Read(default(TorneVik.Dice.Common.FacebookRequestType), b);
        }
        internal static object _417(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.RollCategory)a, b);
            }
            return Read(default(TorneVik.Dice.Common.RollCategory), b);
        }
        internal static object _453(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.MasterChallengeStatus)a, b);
            }
            return Read(default(TorneVik.Dice.Common.MasterChallengeStatus), b);
        }
        internal static object _484(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.PvEGameStatus)a, b);
            }
            return Read(default(TorneVik.Dice.Common.PvEGameStatus), b);
        }
        internal static object _498(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.PvPWageringUserStatus)a, b);
            }
            return Read(default(TorneVik.Dice.Common.PvPWageringUserStatus), b);
        }
        internal static object _520(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((TorneVik.Dice.Common.SuggestedUserType)a, b);
            }
            return Read(default(TorneVik.Dice.Common.SuggestedUserType), b);
        }
        /// <summary>
        /// HttpStatusCode comes from System.Net through the using directive.
        /// </summary>
        internal static object _538(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((HttpStatusCode)a, b);
            }
            // Routing the default through local c passes the same value as
            // default(HttpStatusCode), numeric 0. HttpStatusCode has no named member for 0.
            HttpStatusCode c;
            c = default(HttpStatusCode);
            return Read(c, b);
        }
        /// <summary>
        /// The default pair has AchievementScope 0 as its key and a null Dictionary as its value,
        /// so in the null case Read receives a null Value.
        /// </summary>
        internal static object _539(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                // KeyValuePair is a struct, so this unbox needs a box of exactly this closed
                // generic type. A boxed pair with, say, an IDictionary value type throws
                // InvalidCastException.
                return Read((KeyValuePair<TorneVik.Common.AchievementScope, Dictionary<TorneVik.Common.AchievementType, List<TorneVik.Common.AchievementWithProgress>>>)a, b);
            }
            return Read(default(KeyValuePair<TorneVik.Common.AchievementScope, Dictionary<TorneVik.Common.AchievementType, List<TorneVik.Common.AchievementWithProgress>>>), b);
        }
        internal static object _540(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, TorneVik.Common.AchievementProgressDto>)a, b);
            }
            return Read(default(KeyValuePair<int, TorneVik.Common.AchievementProgressDto>), b);
        }
        /// <summary>
        /// The default pair is key 0 and value 0, so a null input and a boxed pair holding (0, 0)
        /// reach Read the same way.
        /// </summary>
        internal static object _541(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, int>)a, b);
            }
            return Read(default(KeyValuePair<int, int>), b);
        }
        /// <summary>
        /// When a is null, Read gets AchievementType 0 as the key and 0 as the value.
        /// </summary>
        internal static object _542(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<TorneVik.Common.AchievementType, int>)a, b);
            }
            return Read(default(KeyValuePair<TorneVik.Common.AchievementType, int>), b);
        }
        /// <summary>
        /// The default pair holds key 0 and DateTime.MinValue, whose Ticks is 0.
        /// </summary>
        internal static object _543(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, DateTime>)a, b);
            }
            return Read(default(KeyValuePair<int, DateTime>), b);
        }
        /// <summary>
        /// In the default pair both Key and Value are null strings, not empty strings.
        /// </summary>
        internal static object _544(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, string>)a, b);
            }
            return Read(default(KeyValuePair<string, string>), b);
        }
        /// <summary>
        /// A null input gives a pair whose Key is a null string and whose Value is
        /// default(BuffDto).
        /// </summary>
        internal static object _545(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Common.Modules.Buffs.BuffDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Common.Modules.Buffs.BuffDto>), b);
        }
        /// <summary>
        /// The default pair has key 0 and a null List, not an empty list.
        /// </summary>
        internal static object _546(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, List<TorneVik.Common.CommodityInfoDto>>)a, b);
            }
            return Read(default(KeyValuePair<int, List<TorneVik.Common.CommodityInfoDto>>), b);
        }
        /// <summary>
        /// The default pair's Key is a null string.
        /// </summary>
        internal static object _547(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Common.CommodityDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Common.CommodityDto>), b);
        }
        /// <summary>
        /// When a is null, the pair passed to Read has a null string key.
        /// </summary>
        internal static object _548(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Common.UserInventoryLineItemDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Common.UserInventoryLineItemDto>), b);
        }
        /// <summary>
        /// The default pair is a null key with value 0.
        /// </summary>
        internal static object _549(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, int>)a, b);
            }
            return Read(default(KeyValuePair<string, int>), b);
        }
        /// <summary>
        /// The StoreFrontMappingDto pair follows the same rule: an exact-type unbox, or a default
        /// pair with a null string key.
        /// </summary>
        internal static object _550(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Common.StoreFrontMappingDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Common.StoreFrontMappingDto>), b);
        }
        /// <summary>
        /// A null input gives Read a pair with a null key and default(InventoryAdjustmentDto) as
        /// its value.
        /// </summary>
        internal static object _551(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Common.InventoryAdjustmentDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Common.InventoryAdjustmentDto>), b);
        }
        /// <summary>
        /// In the default pair both parts are null: the string key and the List&lt;int&gt; value.
        /// </summary>
        internal static object _552(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, List<int>>)a, b);
            }
            return Read(default(KeyValuePair<string, List<int>>), b);
        }
        /// <summary>
        /// The default pair is a null key with a long value of 0L.
        /// </summary>
        internal static object _553(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, long>)a, b);
            }
            return Read(default(KeyValuePair<string, long>), b);
        }
        /// <summary>
        /// The default pair has integer key 0 and default(StatsResponse) as its value.
        /// </summary>
        internal static object _554(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, TorneVik.Common.StatsResponse>)a, b);
            }
            return Read(default(KeyValuePair<int, TorneVik.Common.StatsResponse>), b);
        }
        /// <summary>
        /// The default pair is a null key with value false, so a null input looks the same to Read
        /// as a boxed pair holding (null, false).
        /// </summary>
        internal static object _555(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, bool>)a, b);
            }
            return Read(default(KeyValuePair<string, bool>), b);
        }
        /// <summary>
        /// The value type is given by the partly qualified name Client.LocalDtos.DiskLRUCacheEntry,
        /// and both branches spell it the same way.
        /// </summary>
        internal static object _556(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, Client.LocalDtos.DiskLRUCacheEntry>)a, b);
            }
            return Read(default(KeyValuePair<string, Client.LocalDtos.DiskLRUCacheEntry>), b);
        }
        /// <summary>
        /// The default pair is a null key with float value 0f.
        /// </summary>
        internal static object _557(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, float>)a, b);
            }
            return Read(default(KeyValuePair<string, float>), b);
        }
        /// <summary>
        /// The default pair is PushPromptTrigger 0 with count 0.
        /// </summary>
        internal static object _558(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<PushPromptTrigger, int>)a, b);
            }
            return Read(default(KeyValuePair<PushPromptTrigger, int>), b);
        }
        /// <summary>
        /// The default pair's Key is a null string and its Value is default(DiceCommodityDto).
        /// </summary>
        internal static object _559(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Dice.Common.DiceCommodityDto>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Dice.Common.DiceCommodityDto>), b);
        }
        /// <summary>
        /// When a is null, Read sees a null string key and default(AcceptAidResult).
        /// </summary>
        internal static object _560(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Dice.Common.AcceptAidResult>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Dice.Common.AcceptAidResult>), b);
        }
        /// <summary>
        /// The default pair is key 0 with a null List of Roll.
        /// </summary>
        internal static object _561(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<int, List<TorneVik.Dice.Common.Roll>>)a, b);
            }
            return Read(default(KeyValuePair<int, List<TorneVik.Dice.Common.Roll>>), b);
        }
        /// <summary>
        /// In the default pair both parts are null: the string key and the List of RewardModel.
        /// </summary>
        internal static object _563(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, List<TorneVik.Common.RewardModel>>)a, b);
            }
            return Read(default(KeyValuePair<string, List<TorneVik.Common.RewardModel>>), b);
        }
        /// <summary>
        /// The default pair has a null key and default(RollCategoryStat) as its value.
        /// </summary>
        internal static object _564(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat>)a, b);
            }
            return Read(default(KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat>), b);
        }
        /// <summary>
        /// This pair type is the entry type of the Dictionary value read by _539. Its default is
        /// AchievementType 0 with a null List.
        /// </summary>
        internal static object _565(object a, ProtoBuf.ProtoReader b)
        {
            if (a != null) {
                return Read((KeyValuePair<TorneVik.Common.AchievementType, List<TorneVik.Common.AchievementWithProgress>>)a, b);
            }
            return Read(default(KeyValuePair<TorneVik.Common.AchievementType, List<TorneVik.Common.AchievementWithProgress>>), b);
        }
    }
}
