/*
 * Protobuf record that holds two Int32 counts, wins and win streak, under tags 1 and 2.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class RankThresholdModel {
        [ProtoMember(1)]
        public Int32 Wins {
            get;
            set;
        }

        [ProtoMember(2)]
        public Int32 WinStreak {
            get;
            set;
        }
    }
}
