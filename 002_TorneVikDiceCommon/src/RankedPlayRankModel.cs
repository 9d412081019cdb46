/*
 * Protobuf record of two Int32 counts, wins and master win streak, with a Default factory.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public partial class RankedPlayRankModel {
        [ProtoMember(1)]
        public Int32 Wins {
            get;
            set;
        }

        [ProtoMember(2)]
        public Int32 MasterWinStreak {
            get;
            set;
        }

        /// <summary>
        /// The explicit zeros equal the Int32 defaults, so the result matches a plain new instance.
        /// </summary>
        public static RankedPlayRankModel Default() {
            RankedPlayRankModel result = new RankedPlayRankModel();
            result.MasterWinStreak = 0;
            result.Wins = 0;
            return result;
        }
    }
}
