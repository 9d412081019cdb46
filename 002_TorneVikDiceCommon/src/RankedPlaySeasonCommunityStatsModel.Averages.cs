/*
 * Adds an integer win-loss ratio and an integer average score as protobuf fields 3 and 4.
 */
using ProtoBuf;

namespace TorneVik.Dice.Common
{
	public partial class RankedPlaySeasonCommunityStatsModel
	{
        [ProtoMember(3)]
        public int WinLossRatio { get; set; }

        [ProtoMember(4)]
        public int AverageScore { get; set; }
    }
}
