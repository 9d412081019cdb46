/*
 * Adds season data to the partial metadata model as protobuf fields 11 to 15: threshold rewards,
 * UTC start and end dates, and two integer arrays of handicap and score points keyed by player
 * count.
 */
using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
	public partial class RankedPlaySeasonMetadataModel
    {
        [ProtoMember(11)]
        public RankedPlayThresholdReward[] ThresholdRewards { get; set; }

        [ProtoMember(12)]
        public DateTime StartDateUtc { get; set; }

        [ProtoMember(13)]
        public DateTime EndDateUtc { get; set; }

        [ProtoMember(14)]
        public int[] HandicapPointsPerPlayerCount { get; set; }

        [ProtoMember(15)]
        public int[] ScorePointsPerPlayerCount { get; set; }
    }
}
