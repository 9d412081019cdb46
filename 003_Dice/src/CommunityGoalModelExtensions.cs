/*
 * Tier lookups on a community goal; both loops assume the Tiers are sorted by ascending
 * EventCurrencyQuantity.
 */
using TorneVik.Common;

public static class CommunityGoalModelExtensions
{
	public static CommunityTierModel GetNext(this CommunityGoalModel goal, int currency)
	{
		foreach (CommunityTierModel tier in goal.Tiers)
		{
			if (tier.EventCurrencyQuantity > currency)
			{
				return tier;
			}
		}
		return null;
	}

	/// <summary>
	/// For example, with tiers at 10, 20 and 30 and a currency of 25, this returns the 20 tier and
	/// GetNext returns the 30 tier.
	/// </summary>
	public static CommunityTierModel GetLastPassed(this CommunityGoalModel goal, int currency)
	{
		CommunityTierModel result = null;
		foreach (CommunityTierModel tier in goal.Tiers)
		{
			if (currency >= tier.EventCurrencyQuantity)
			{
				result = tier;
				continue;
			}
			break;
		}
		return result;
	}

	public static CommunityTierModel GetLastTier(this CommunityGoalModel goal)
	{
		return goal.Tiers[goal.Tiers.Count - 1];
	}
}
