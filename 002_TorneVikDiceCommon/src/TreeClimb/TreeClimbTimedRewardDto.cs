/*
 * Same tags 1 to 4 as TreeClimbFixedRewardDto, plus an optional Expiration in tag 5;
 * TreeClimbDto.TimedRewards holds these.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common.TreeClimb
{
    [ProtoContract]
    public class TreeClimbTimedRewardDto
    {
        [ProtoMember(1)]
        public string Key { get; set; }

        [ProtoMember(2)]
        public int Score { get; set; }

        [ProtoMember(3)]
        public List<LineItemAdjustmentDto> Rewards { get; set; }

        [ProtoMember(4)]
        public bool Claimed { get; set; }

        /// <summary>
        /// Null is not written, so an unset expiration stays null after a round trip.
        /// </summary>
        [ProtoMember(5)]
        public DateTime? Expiration { get; set; }
    }
}
