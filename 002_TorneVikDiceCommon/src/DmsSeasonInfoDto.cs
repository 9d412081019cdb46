/*
 * Protobuf contracts for a season view, in which DmsSeasonDto pairs a season's definition with one
 * player's standing in that season. The definition holds a name, a subtitle, a key, start and end
 * dates, a tracked commodity key and rank rewards. The player part holds totals for masters
 * defeated and rewards, an average score and a rank.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using System.Collections.Generic;
    using ProtoBuf;
    using TorneVik.Common;

    [ProtoContract]
    public class DmsSeasonDto
    {
        [ProtoMember(1)]
        public DmsSeasonInfoDto Season { get; set; }

        [ProtoMember(2)]
        public DmsSeasonPlayerDto Player { get; set; }
    }

    [ProtoContract]
    public class DmsSeasonInfoDto
    {
        [ProtoMember(1)]
        public String Name { get; set; }

        [ProtoMember(2)]
        public String Subtitle { get; set; }

        [ProtoMember(3)]
        public String SeasonKey { get; set; }

        [ProtoMember(4)]
        public DateTime StartDate { get; set; }

        [ProtoMember(5)]
        public DateTime EndDate { get; set; }

        [ProtoMember(6)]
        public String TrackedCommodityKey { get; set; }

        /// <summary>
        /// Nothing initializes this list, so it can be null.
        /// </summary>
        [ProtoMember(7)]
        public List<RankRewardModel> RankRewards { get; set; }
    }

    [ProtoContract]
    public class DmsSeasonPlayerDto
    {
        [ProtoMember(1)]
        public Int32 TotalMastersDefeated { get; set; }

        [ProtoMember(2)]
        public Int32 TotalRewards { get; set; }

        [ProtoMember(3)]
        public Double AverageScore { get; set; }

        [ProtoMember(4)]
        public Int64 Rank { get; set; }
        
    }
}
