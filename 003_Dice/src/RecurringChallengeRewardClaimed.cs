using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

/// <summary>
/// A recurring challenge reward was claimed: the milestone's prize box and score, or no prize box
/// when the claimed reward is the goal's featured item.
/// </summary>
public class RecurringChallengeRewardClaimed : IDomainEvent
{
	public PrizeBoxDto PrizeBox { get; set; }

	public int MilestoneScore { get; set; }
}
