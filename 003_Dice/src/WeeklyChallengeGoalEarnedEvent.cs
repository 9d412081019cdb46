/*
 * Domain event for an earned weekly challenge goal; Context always returns "WeeklyChallenge".
 */
using TorneVik.Common;

public class WeeklyChallengeGoalEarnedEvent : IDomainEvent
{
	public WeeklyChallengeGoalEarnedEvent () { }
	
	public string RewardTier { get; set; }
	
	public string Context {
		get {
			return "WeeklyChallenge";
		}
	}

	public string FeaturedItemCommodityKey { get; set; }
}
