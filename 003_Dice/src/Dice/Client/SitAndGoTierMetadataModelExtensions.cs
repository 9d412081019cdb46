/*
 * Returns the quantity of the first reward of the first rank, or 0 when the rank list is empty or
 * the reward list is null or empty.
 */
using TorneVik.Common;

namespace Dice.Client {
	public static class SitAndGoTierMetadataModelExtensions {
		public static int GetGrandPrizeQuantity(this SitAndGoTierMetadataModel model) {
			if (model.RankRewards.Count > 0) {
				if (model.RankRewards[0].Rewards != null) {
					return model.RankRewards[0].Rewards.Count <= 0 ? 0 : model.RankRewards[0].Rewards[0].Quantity;
				}
			}
			return 0;
		}
	}
}
