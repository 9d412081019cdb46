/*
 * Carries one tournament's schedule, entry costs, prize tiers, leaderboard links and standings as
 * a protobuf-net contract, with every tagged property bound to a fixed field number from 1 to 36.
 * Those numbers are the wire format, so renumbering or reusing one would misread data written
 * under the old layout. Properties without a ProtoMember tag are never written or read by the
 * serializer and only hold values set inside the running process.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentDto
    {
        [ProtoMember( 1 )] public string Id { get; set; }
        [ProtoMember( 2 )] public int Game { get; set; }
        [ProtoMember( 3 )] public string Name { get; set; }
        [ProtoMember( 4 )] public DateTime Start { get; set; }
        /// <summary>
        /// When null, End and LastEntry are simply left out of the serialized message rather than
        /// sent as a default date.
        /// </summary>
        [ProtoMember( 5 )] public DateTime? End { get; set; }
        [ProtoMember( 6 )] public DateTime? LastEntry { get; set; }
        [ProtoMember( 7 )] public TournamentType Type { get; set; }
        [ProtoMember( 8 )] public TournamentSubType SubType { get; set; }
        [ProtoMember( 9 )] public TournamentStatus Status { get; set; }
        [ProtoMember( 10 )] public int FirstEntryCost { get; set; }
        [ProtoMember( 11 )] public List<TournamentCommodity> EntryCommodities { get; set; }
        /// <summary>
        /// Marked obsolete but still tagged, so field 12 keeps being written and read, and its
        /// number stays taken.
        /// </summary>
        [Obsolete]
        [ProtoMember( 12 )] public int? ReentryCost { get; set; }
        [ProtoMember( 13 )] public int? LeaderboardRankConfigId { get; set; }

        [Obsolete]
        [ProtoMember( 14 )] public long GrandPrize { get; set; }
        /// <summary>
        /// Has no ProtoMember tag, so this list is not serialized, unlike the obsolete single value
        /// at field 14; the same holds for PlacePrizes and HonorableMentionPrizes.
        /// </summary>
        public List<TournamentCommodity> GrandPrizes { get; set; }

        /// <summary>
        /// The tier ranks at fields 15 and 17 are doubles, while their matching prize lists are
        /// untagged; only RangedPrizes at field 19 carries prize commodities over the wire.
        /// </summary>
        [ProtoMember( 15 )] public double PlaceRank { get; set; }
        [Obsolete]
        [ProtoMember( 16 )] public long PlacePrize { get; set; }
        public List<TournamentCommodity> PlacePrizes { get; set; }

        [ProtoMember( 17 )] public double HonorableMentionRank { get; set; }
        [Obsolete]
        [ProtoMember( 18 )] public long HonorableMentionPrize { get; set; }
        public List<TournamentCommodity> HonorableMentionPrizes { get; set; }

        [ProtoMember( 19 )] public List<RangedTournamentCommodity> RangedPrizes { get; set; }

        [ProtoMember( 20 )] public LeaderboardRankMethod RankMethod { get; set; }

        [ProtoMember( 21 )] public int? PromoId { get; set; }

        [ProtoMember( 22 )] public PromoDisplayBehavior PromoDisplayBehavior { get; set; }

        [ProtoMember( 23 )] public string IconUrl { get; set; }

        [ProtoMember( 24 )] public Dictionary<string, string> Metadata { get; set; }

        [ProtoMember( 25 )] public int? Level { get; set; }

        [ProtoMember( 26 )] public string LeaderboardId { get; set; }

        [ProtoMember( 27 )] public string BuddiesLeaderboardId { get; set; }
        [ProtoMember( 28 )] public bool IsReentry { get; set; }
        [ProtoMember( 29 )] public bool HasFreeEntry { get; set; }
        [ProtoMember( 30 )] public bool ShowTakeOver { get; set; }
        /// <summary>
        /// Standings and buddy standings travel as nested messages inside this one, so a DTO can
        /// arrive with its leaderboard already filled in.
        /// </summary>
        [ProtoMember( 31 )] public StandingsResponse Standings { get; set; }
        [ProtoMember( 32 )] public BuddiesStandingsResponse BuddiesStandings { get; set; }
        [ProtoMember( 33 )] public HashSet<string> SubTournamentIds { get; set; }
        [ProtoMember( 34 )] public int? NumShards { get; set; }

        [ProtoMember( 35 )] public int? NumCumulativeSlots { get; set; }

        [ProtoMember( 36 )] public string Description { get; set; }

        /// <summary>
        /// Untagged like the prize lists, so this flag is lost on a serialization round trip and
        /// must be set again after deserializing.
        /// </summary>
        public bool CanUseIncentivizedVideo { get; set; }
    }
}
