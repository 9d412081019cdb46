/*
 * Defines string constants naming features, a read-only list holding all of them, and a protobuf
 * message carrying a set of feature names. Each constant's value is spelled exactly like its
 * identifier, so names received in Manifest can be checked directly against these constants, for
 * example Manifest.Contains(CommonFeatures.Tournaments).
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    public static class CommonFeatures
    {
        /// <summary>
        /// Lookups in a HashSet&lt;string&gt; built with the default comparer are ordinal and
        /// case-sensitive, so "tournaments" would not match Tournaments.
        /// </summary>
        public const string TestingFeature = "TestingFeature";
        public const string Tournaments = "Tournaments";
        public const string RequestSigning = "RequestSigning";
        public const string Leaderboards = "Leaderboards";
        public const string TournamentStandings = "TournamentStandings";
        public const string PhantomGames = "PhantomGames";
        public const string PhantomEndOfTurnSuggestions = "PhantomEndOfTurnSuggestions";
        public const string ApnsNotificationPacking = "ApnsNotificationPacking";
        public const string StarLevels = "StarLevels";
        public const string ServerInspectedAchievements = "ServerInspectedAchievements";
        public const string GameCenter = "GameCenter";
        public const string Localization = "Localization";
        public const string RankedMatchMaking = "RankedMatchMaking";
        public const string SitAndGo = "SitAndGo";
        public const string PromotedBuddy = "PromotedBuddy";
        public const string MatchOfTheDay = "MatchOfTheDay";
        public const string AlwaysShowDisplayName = "AlwaysShowDisplayName";
        public const string RewardInbox = "RewardInbox";
        public const string CommunityEvents = "CommunityEvents";
        public const string VanityFrames = "VanityFrames";
        public const string RankedPlay = "RankedPlay";
        public const string EndGameReward = "EndGameReward";
        public const string FacebookConnectIncentive = "FacebookConnectIncentive";
        public const string RankedPlayV2 = "RankedPlayV2";
        public const string Presence = "Presence";
        public const string DailyAchievementUpdate = "DailyAchievementUpdate";
        public const string RecurringChallenges = "RecurringChallenges";
        public const string PushNotificationIncentive = "PushNotificationIncentive";
        public const string DiceUXV5 = "DiceUXV5";
        public const string Pusher = "Pusher";
        public const string ClientSuppliedLeanplumVariables = "ClientSuppliedLeanplumVariables";

        /// <summary>
        /// Lists all 31 constants above in declaration order; a new constant is not included unless
        /// it is also added here. The wrapped List is referenced nowhere else, so callers can read
        /// entries but cannot add or remove them.
        /// </summary>
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> Features =
            new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string>
            {
                TestingFeature,
                Tournaments,
                RequestSigning,
                Leaderboards,
                TournamentStandings,
                PhantomGames,
                PhantomEndOfTurnSuggestions,
                ApnsNotificationPacking,
                StarLevels,
                ServerInspectedAchievements,
                GameCenter,
                Localization,
                RankedMatchMaking,
                SitAndGo,
                PromotedBuddy,
                MatchOfTheDay,
                AlwaysShowDisplayName,
                RewardInbox,
                CommunityEvents,
                VanityFrames,
                RankedPlay,
                EndGameReward,
                FacebookConnectIncentive,
                RankedPlayV2,
                Presence,
                DailyAchievementUpdate,
                RecurringChallenges,
                PushNotificationIncentive,
                DiceUXV5,
                Pusher,
                ClientSuppliedLeanplumVariables,
            });
    }

    /// <summary>
    /// Serialized with protobuf-net; the second attribute records the open generic Response&lt;&gt;
    /// for this type.
    /// </summary>
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class FeatureManifestResponse
    {
        /// <summary>
        /// Protobuf field 1. As a HashSet, repeated names collapse into one entry. There is no
        /// initializer, so the property is null on a new instance until it is assigned.
        /// </summary>
        [ProtoMember(1)]
        public HashSet<string> Manifest { get; set; }
    }
}
