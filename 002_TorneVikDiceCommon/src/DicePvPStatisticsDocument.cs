/*
 * Defines protobuf-net contracts for dice statistics that set a player's figures beside an
 * opponent's: outcome counts, score highs, lows and totals, three nested game-record objects, and
 * roll-category totals for each side. Each side's roll categories are a RollCategoriesDocument
 * that maps a string to a RollCategoryStat. These classes only carry data and compute nothing.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<DicePvPStatisticsDocument>))]
    public class DicePvPStatisticsDocument // Statistics
    {
        /// <summary>
        /// Internal, so only this assembly can refer to it; a const is not a serialized member.
        /// </summary>
        internal const string UpperBonusStatName = "UpperBonus";

        /// <summary>
        /// Each ProtoMember number is the wire tag, so renumbering or reusing one makes stored data
        /// decode into the wrong property.
        /// </summary>
        [ProtoMember(1)]
        public DateTime RivalsSince { get; set; }

        [ProtoMember(2)]
        public int Wins { get; set; }

        [ProtoMember(3)]
        public int Losses { get; set; }

        [ProtoMember(4)]
        public int Forfeits { get; set; }

        [ProtoMember(5)]
        public int Ties { get; set; }

        [ProtoMember(6)]
        public int TotalPlayed { get; set; }

        [ProtoMember(7)]
        public int HighScore { get; set; }

        [ProtoMember(8)]
        public int LowScore { get; set; }

        [ProtoMember(9)]
        public int TotalScore { get; set; }

        [ProtoMember(10)]
        public int WinLossStreak { get; set; }

        [ProtoMember(11)]
        public int OpponentHighScore { get; set; }

        [ProtoMember(12)]
        public int OpponentLowScore { get; set; }

        [ProtoMember(13)]
        public int OpponentTotalScore { get; set; }

        [ProtoMember(14)]
        public int OpponentForfeits { get; set; }

        [ProtoMember(15)]
        public int HighCombinedScore { get; set; }

        /// <summary>
        /// Nested contracts are written only when non-null, so a reader gets null for any of these
        /// that the sender left unset.
        /// </summary>
        [ProtoMember(16)]
        public CloseGamesStatDto CloseGames { get; set; }

        [ProtoMember(17)]
        public ClosestGameStatDto ClosestGame { get; set; }

        [ProtoMember(18)]
        public BiggestBlowoutStatDto BiggestBlowout { get; set; }
		
		[ProtoMember(19)]
        public RollCategoriesDocument RollCategories { get; set; }

        [ProtoMember(20)]
        public RollCategoriesDocument OpponentRollCategories { get; set; }
    }

    [ProtoContract]
    public class RollCategoriesDocument 
    {
        [ProtoMember(1)]
        public long TotalPlayed { get; set; }

        [ProtoMember(2)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// No initializer, so an empty dictionary writes nothing and comes back as null.
        /// </summary>
        [ProtoMember(3)]
        public Dictionary<string, RollCategoryStat> Statistics { get; set; }
    }

    [ProtoContract]
    public class RollCategoryStat
    {
        [ProtoMember(1)]
        public long TimesPlayed { get; set; }

        [ProtoMember(2)]
        public long TotalPoints { get; set; }
    }
}
