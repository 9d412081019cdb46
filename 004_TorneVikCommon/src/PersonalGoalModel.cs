/*
 * Carries a goal's title, three threshold integers and the rewards attached to thresholds, all as
 * tagged protocol buffer fields with no logic of their own.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class PersonalGoalModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string Title { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public int ThresholdCount { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int ThresholdBaseQuantity { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public int ThresholdIncreaseQuantity { get; set; }

        [ProtoBuf.ProtoMember(5)]
        public List<RewardModel> ThresholdRewards { get; set; }
    }
}
