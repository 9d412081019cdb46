/*
 * Protobuf record of one win over a master: the master, when it happened, the player's and
 * master's final scores, and the rewards.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using System.Collections.Generic;

    using ProtoBuf;

    using TorneVik.Common;

    [ProtoContract]
    public class DefeatedMasterModel
    {
        public DefeatedMasterModel() { }

        [ProtoMember(1)]
        public MasterModel Master { get; set; }

        [ProtoMember(2)]
        public DateTime Date { get; set; }

        [ProtoMember(3)]
        public Int32 PlayerScore { get; set; }

        [ProtoMember(4)]
        public Int32 MasterScore { get; set; }

        /// <summary>
        /// Nothing initializes this list, so readers should allow for null.
        /// </summary>
        [ProtoMember(5)]
        public List<RewardModel> Rewards { get; set; }
    }
}
