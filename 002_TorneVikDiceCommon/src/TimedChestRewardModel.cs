/*
 * Group of streak chest rewards with an optional time limit.
 */
namespace TorneVik.Dice.Common
{
	using System;
	using System.Collections.Generic;

	using ProtoBuf;

	[ProtoContract]
	public class TimedChestRewardModel
	{
		[ProtoMember(1)]
		public DateTime? ValidUntil { get; set; }

		[ProtoMember(2)]
		public List<StreakChestRewardModel> StreakRewards { get; set; }
	}
}
