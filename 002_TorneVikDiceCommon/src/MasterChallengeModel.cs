/*
 * Pairs a master with an integer score range and a list of rewards.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class MasterChallengeModel
    {
        [ProtoBuf.ProtoMember(1)]
        public MasterModel Master { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public int MinScore { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int MaxScore { get; set; }

        /// <summary>
        /// When nothing has been set, or after null is assigned, the getter returns one shared
        /// zero-length array. Callers therefore never see null.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public RewardModel[] Rewards
        {
            get
            {
                return _rewards ?? _emptyRewards;
            }

            set
            {
                _rewards = value;
            }
        }

        private static readonly RewardModel[] _emptyRewards = new RewardModel[0];
        private RewardModel[] _rewards;
    }
}
