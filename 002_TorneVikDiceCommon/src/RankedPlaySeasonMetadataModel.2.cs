using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class RankedPlaySeasonMetadataModel
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public RankedPlayTierModel[] Tiers { get; set; }

        [ProtoMember(3)]
        public RankedPlayThresholdReward[] ThresholdRewards { get; set; }

        /// <summary>
        /// Stored as UTC as the names say; compare against UTC times only.
        /// </summary>
        [ProtoMember(4)]
        public DateTime StartDateUtc { get; set; }

        [ProtoMember(5)]
        public DateTime EndDateUtc { get; set; }

        /// <summary>
        /// Arrays indexed by player count; both must cover every count a game allows.
        /// </summary>
        [ProtoMember(6)]
        public int[] HandicapPointsPerPlayerCount { get; set; }

        [ProtoMember(7)]
        public int[] ScorePointsPerPlayerCount { get; set; }
    }
}
