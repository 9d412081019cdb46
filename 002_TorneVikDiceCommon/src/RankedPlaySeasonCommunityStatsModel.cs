/*
 * Protobuf record of two community-wide Int32 counts for a season: total matches played and the
 * number of masters.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public partial class RankedPlaySeasonCommunityStatsModel {
        [ProtoMember(1)]
        public Int32 TotalMatchesPlayed {
            get;
            set;
        }

        [ProtoMember(2)]
        public Int32 NumMasters {
            get;
            set;
        }
    }
}
