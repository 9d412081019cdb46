/*
 * Protobuf contracts for a list of boss challenges. Each BossChallengeDto carries its key, entry
 * fee, score, rewards, status and next availability time. BossChallengeResponse wraps the list
 * together with the server's current time.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class BossChallengeDto
    {
        [ProtoMember(1)]
        public string BossKey { get; set; }

        [ProtoMember(2)]
        public LineItemAdjustmentDto EntryFee { get; set; }

        [ProtoMember(3)]
        public int BossScore { get; set; }

        [ProtoMember(4)]
        public InventoryAdjustmentDto Rewards { get; set; }

        [ProtoMember(5)]
        public DateTime? NextChallengeAvailable { get; set; }

        [ProtoMember(6)]
        public PvEGameStatus Status { get; set; }

    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class BossChallengeResponse
    {
        [ProtoMember(1)]
        public List<BossChallengeDto> BossChallenges { get; set; }

        /// <summary>
        /// Comes from the server clock, so clients can measure NextChallengeAvailable against it.
        /// </summary>
        [ProtoMember(2)]
        public DateTime CurrentServerTime { get; set; }
    }
}
