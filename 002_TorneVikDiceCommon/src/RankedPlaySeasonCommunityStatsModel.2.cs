using ProtoBuf;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// Season-wide aggregates shown alongside a player's own stats.
    /// </summary>
    [ProtoContract]
	public class RankedPlaySeasonCommunityStatsModel
	{
        [ProtoMember(1)]
        public int WinLossRatio { get; set; }

        [ProtoMember(2)]
        public int AverageScore { get; set; }
    }
}
