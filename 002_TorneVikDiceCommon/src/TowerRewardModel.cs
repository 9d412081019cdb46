/*
 * Rewards granted after a tower has been completed a given number of times.
 */
namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	using TorneVik.Common;

	[ProtoContract]
	public class TowerRewardModel
	{
		[ProtoMember(1)]
		public int CompletionCount { get; set; }

		[ProtoMember(2)]
		public RewardModel[] Rewards { get; set; }
	}
}
