/*
 * Definition of a tower sent to clients. It holds the tower id and name, completion rewards,
 * ordered tiers, an optional start and end date, a skin, a recurring schedule and timed chest
 * rewards.
 */
namespace TorneVik.Dice.Common
{
	using System;
	using System.Collections.Generic;

	using ProtoBuf;

	using TorneVik.Common;

	[ProtoContract]
	public class TowerModel
	{
		[ProtoMember(1)]
		public string Id { get; set; }

		[ProtoMember(2)]
		public string Name { get; set; }

		/// <summary>
		/// Each entry pairs a completion count with the rewards granted for it.
		/// </summary>
		[ProtoMember(3)]
		public TowerRewardModel[] TowerRewards { get; set; }

		[ProtoMember(4)]
		public TierModel[] Tiers { get; set; }

		/// <summary>
		/// Both dates are nullable, so either end of the window may be missing.
		/// </summary>
		[ProtoMember(5)]
		public DateTime? StartDate { get; set; }

		[ProtoMember(6)]
		public DateTime? EndDate { get; set; }

		[ProtoMember(7)]
		public PropertyGroupApiModel Skin { get; set; }

		[ProtoMember(8)]
		public RecurringSettingModel RecurringSetting { get; set; }

		[ProtoMember(9)]
		public List<TimedChestRewardModel> DynamicChestRewards { get; set; }
	}
}
