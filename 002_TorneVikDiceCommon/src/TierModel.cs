/*
 * Describes one tier of a tower: display name, theme, header image paths, skin, its master
 * challenges and its tier rewards.
 */
namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	using TorneVik.Common;

	[ProtoContract]
	public class TierModel
	{
		/// <summary>
		/// Shared empty array that TierRewards returns while no rewards have been set.
		/// </summary>
		private static readonly RewardModel[] EmptyRewards = new RewardModel[0];
		private RewardModel[] _rewards;

		[ProtoMember(1)]
		public string Name { get; set; }

		[ProtoMember(2)]
		public string Theme { get; set; }

		[ProtoMember(3)]
		public string HeaderPath { get; set; }

		[ProtoMember(4)]
		public string HeaderPathLarge { get; set; }

		[ProtoMember(5)]
		public PropertyGroupApiModel Skin { get; set; }

		[ProtoMember(6)]
		public MasterChallengeModel[] MasterChallenges { get; set; }

		[ProtoMember(7)]
		public RewardModel[] TierRewards
		{
			// A null backing field reads as the empty array, so callers can enumerate without a
			// null check.
			get { return _rewards ?? EmptyRewards; }
			set { _rewards = value; }
		}

	}
}
