/*
 * Response to a played turn, holding the resulting game states plus granted rewards, tier rewards,
 * tower rewards and completed achievements. Each reward and achievement getter returns a shared
 * empty array when its backing field is null, so readers never get null from them.
 */
namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	using TorneVik.Common;

	[ProtoContract]
	[ProtobufGenericType(typeof(TorneVik.Common.Response<>))]
	public class PlayTurnResponse
	{
		/// <summary>
		/// These static empty arrays are shared by every instance and returned in place of null.
		/// </summary>
		private static readonly RewardModel[] EmptyRewards = new RewardModel[0];
		private static readonly AchievementWithProgress[] EmptyAchievements = new AchievementWithProgress[0];

		/// <summary>
		/// The backing fields stay null until set; assigning null later makes the getter return the
		/// empty array again.
		/// </summary>
		private RewardModel[] _rewardsGranted;
		private RewardModel[] _tierRewardsGranted;
		private RewardModel[] _towerRewardsGranted;
		private AchievementWithProgress[] _completedAchievements;

		[ProtoMember(1)]
		public GameStateModel[] States { get; set; }

		[ProtoMember(2)]
		public RewardModel[] RewardsGranted
		{
			get { return _rewardsGranted ?? EmptyRewards; }
			set { _rewardsGranted = value; }
		}

		[ProtoMember(3)]
		public RewardModel[] TierRewardsGranted
		{
			get { return _tierRewardsGranted ?? EmptyRewards; }
			set { _tierRewardsGranted = value; }
		}

		[ProtoMember(4)]
		public AchievementWithProgress[] CompletedAchievements
		{
			get { return _completedAchievements ?? EmptyAchievements; }
			set { _completedAchievements = value; }
		}

		[ProtoMember(5)]
		public RewardModel[] TowerRewardsGranted
		{
			get { return _towerRewardsGranted ?? EmptyRewards; }
			set { _towerRewardsGranted = value; }
		}
	}
}
