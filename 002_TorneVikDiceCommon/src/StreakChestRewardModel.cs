/*
 * One chest in a streak table, giving the streak count, the chest rank and the rewards it grants.
 */
namespace TorneVik.Dice.Common
{
	using System.Collections.Generic;

	using ProtoBuf;

	[ProtoContract]
	public class StreakChestRewardModel
	{
		[ProtoMember(1)]
		public int StreakCount { get; set; }

		[ProtoMember(2)]
		public int ChestRank { get; set; }

		[ProtoMember(3)]
		public List<TorneVik.Common.RewardModel> Rewards { get; set; }
	}
}
