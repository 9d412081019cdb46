/*
 * Domain event carrying a weekly challenge prize box, its tier and mega flag, with Context always
 * "WeeklyChallenge".
 */
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

public class WeeklyChallengeRewardReceivedEvent : IDomainEvent
{
	public WeeklyChallengeRewardReceivedEvent () { }
	
	public PrizeBoxDto PrizeBox { get; set; }
	
	public string RewardTier { get; set; }
	
	public string Context {
		get {
			return "WeeklyChallenge";
		}
	}

	public bool IsMegaBox { get; set; }
}
