/*
 * Protobuf record whose one member, tag 1, holds a RankedPlayThresholdReward as a nested message.
 */
using ProtoBuf;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public partial class RankedPlayLevelModel {
        [ProtoMember(1)]
        public TorneVik.Dice.Common.RankedPlayThresholdReward ThresholdRewards {
            get;
            set;
        }
    }
}
