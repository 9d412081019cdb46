/*
 * Holds protobuf contracts for three things: a player's state in one tournament, the rewards tied
 * to a rank threshold, and a player's tournament record per game. Numbered members travel on the
 * wire by their tags. Members marked Obsolete still keep their tags, so those numbers remain taken
 * and must not be reused for new fields.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentPlayerDto
    {
        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public string TournamentId { get; set; }

        [ProtoMember(3)]
        public string SubTournamentId { get; set; }

        /// <summary>
        /// Nullable numbers let a missing value be told apart from a real zero.
        /// </summary>
        [ProtoMember(4)]
        public int? Level { get; set; }

        [ProtoMember(5)]
        public long? Rank { get; set; }

        [ProtoMember(6)]
        public long? FinalRank { get; set; }

        [ProtoMember(7)]
        public TournamentPrizeCategory PrizeCategory { get; set; }

        [ProtoMember(8)]
        [Obsolete]
        public long? PrizeWon { get; set; }

        /// <summary>
        /// Has no ProtoMember attribute, so protobuf leaves it out of the encoded data and
        /// deserialization does not fill it.
        /// </summary>
        public List<TournamentCommodity> PrizesWon { get; set; }

        [ProtoMember(9)]
        [Obsolete]
        public long? BuddiesListPrizeWon { get; set; }

        /// <summary>
        /// Like PrizesWon, it has no wire tag and is set only by code, never by protobuf
        /// deserialization.
        /// </summary>
        public List<TournamentCommodity> BuddiesListPrizesWon { get; set; }

        [ProtoMember(10)]
        public int? NumberOfBuddiesBeaten { get; set; }

        [ProtoMember(11)]
        public long? MinScore { get; set; }

        [ProtoMember(12)]
        public long? MaxScore { get; set; }

        [ProtoMember(13)]
        public long? AverageScore { get; set; }

        [ProtoMember(14)]
        public List<long> CumulativeScores { get; set; }

        [ProtoMember(15)]
        public int Entries { get; set; }

        [ProtoMember(16)]
        public int CompletedEntries { get; set; }

        [ProtoMember(17)]
        [Obsolete]
        public decimal? TotalPricePaid { get; set; }

        /// <summary>
        /// Being a non-nullable decimal, it decodes to zero when absent, unlike the nullable
        /// TotalPricePaid at tag 17.
        /// </summary>
        [ProtoMember(18)]
        public decimal TotalPrimaryCommodityUsed { get; set; }

        [ProtoMember(19)]
        public DateTime? LastInvitedTime { get; set; }
    }

    /// <summary>
    /// Pairs a list of reward commodities with a rank method, an integer rank threshold and a long
    /// rank score for one standing.
    /// </summary>
    [ProtoContract]
    public class TournamentRankStanding
    {
        [ProtoMember(1)]
        public List<TournamentCommodity> Rewards { get; set; }

        [ProtoMember(2)]
        public LeaderboardRankMethod RankMethod { get; set; }

        [ProtoMember(3)]
        public int RankThreshold { get; set; }

        [ProtoMember(4)]
        public long RankScore { get; set; }
    }

    /// <summary>
    /// Per-user, per-game record of entry and tournament counts, current and used tickets, and
    /// recently played tournament ids.
    /// </summary>
    [ProtoContract]
    public class TournamentRecordDto
    {
        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public int Game { get; set; }

        [ProtoMember(3)]
        public int TotalEntries { get; set; }

        [ProtoMember(4)]
        public int TotalTournaments { get; set; }

        [Obsolete]
        [ProtoMember(5)]
        public long? TotalWinnings { get; set; }

        [ProtoMember(6)]
        public List<TournamentTicketDto> Tickets { get; set; }

        [ProtoMember(7)]
        public List<TournamentTicketDto> UsedTickets { get; set; }

        [ProtoMember(8)]
        public List<string> RecentTournamentIds { get; set; }
    }
}
