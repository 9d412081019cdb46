/*
 * Derives a tower's progress, score range, current reward cycle and streak rewards from a
 * TowerInfoModel and its Status. Time checks compare against NetworkService.ApproximateServerTime.
 * GetRewardCycle picks the entry of DynamicChestRewards that the streak lookups then read. Most
 * lookups index Tiers and MasterChallenges directly, so they need non-empty arrays and in-range
 * Status indexes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client.DiceMasters
{
	public static class TowerInfoModelExtensions
	{
		/// <summary>
		/// No status or an expired status makes the tower inactive. A not-started tower with an end
		/// date becomes inactive once server time passes that date. Any other status counts as
		/// active.
		/// </summary>
		public static bool IsActive(this TowerInfoModel tower)
		{
			bool isActive = true;
			if (tower.Status == null || tower.Status.MasterChallengeStatus == MasterChallengeStatus.Expired)
			{
				isActive = false;
			}
			else if (tower.Status.MasterChallengeStatus == MasterChallengeStatus.NotStarted
					 && tower.Tower.EndDate != null)
			{
				if (NetworkService.ApproximateServerTime > tower.Tower.EndDate.Value)
				{
					isActive = false;
				}
			}

			return isActive;
		}
		/// <summary>
		/// Reads the first master of the first tier, so an empty Tiers array or an empty first tier
		/// throws.
		/// </summary>
		public static int GetMinScore(this TowerInfoModel tower)
		{
			return tower.Tower.Tiers[0].MasterChallenges[0].MinScore;
		}

		/// <summary>
		/// Reads the last master of the last tier.
		/// </summary>
		public static int GetMaxScore(this TowerInfoModel tower)
		{
			return tower.Tower.Tiers[tower.Tower.Tiers.Length - 1].MasterChallenges[tower.Tower.Tiers[tower.Tower.Tiers.Length - 1].MasterChallenges.Length - 1].MaxScore;
		}

		
		/// <summary>
		/// Sorts the ValidUntil times in ascending order, with a missing time sorting last as
		/// DateTime.MaxValue, and returns the sorted position of the first time not yet passed. For
		/// example, sorted [T1, T2, Max] with the server time between T1 and T2 gives 1. It returns
		/// -1 only when every time has passed.
		/// </summary>
		public static int GetRewardCycle(this TowerInfoModel tower){
			if(tower.Tower.DynamicChestRewards == null)
				return 0;

			var datesOrder = tower.Tower.DynamicChestRewards.Select(reward => reward.ValidUntil!=null ? reward.ValidUntil.Value : System.DateTime.MaxValue).OrderBy(time => time);
			
			int orderIndex = -1;
			foreach(var validUntil in datesOrder){
				++orderIndex;
				if(NetworkService.ApproximateServerTime <= validUntil)
					return orderIndex;
			}
			return -1;
		}

		public static bool HasDynamicRewards(this TowerInfoModel tower){
			return tower.Tower.HasDynamicRewards();
		}

		public static bool HasDynamicRewards( this TowerModel tower){
			return tower.DynamicChestRewards.NullSafeAny();
		}

		/// <summary>
		/// Counts the masters in all tiers; tiers of 3 and 4 challenges give 7.
		/// </summary>
		public static int GetHeight(this TowerInfoModel tower){
			int height = tower.Tower.Tiers.Aggregate(0, (count, tier) => count + tier.MasterChallenges.Length);
			return height;
		}


		/// <summary>
		/// Adds the challenge counts of every tier below the status tier to the index within that
		/// tier; tiers [3, 3] with TierIndex 1 and MasterChallengeIndex 2 give 5. Status must not
		/// be null.
		/// </summary>
		public static int GetDefeatedMastersCount(this TowerInfoModel tower){
			var index = tower.Status.MasterChallengeIndex;
			for(int i = 0; i < tower.Status.TierIndex; ++i){
				index += tower.Tower.Tiers[i].MasterChallenges.Length;
			}
			return index;
		}

		/// <summary>
		/// Joins "quantity sprite" pairs with " + ". When the commodity key has no sprite, the
		/// category sprite is used instead.
		/// </summary>
		public static string GetRewardString(this IEnumerable<RewardModel> rewards, Color? color = null, int? size=null){
			var result = new StringBuilder();

			foreach(var reward in rewards){
				int count = reward.Quantity;

				string formattedStar = count.ThousandsFormattedString();

				if(result.Length > 0)
					result.Append(" + ");
				string sprite = CommodityStringHelper.GetSprite(reward.CommodityKey, null, size);
				
				if(string.IsNullOrEmpty(sprite))
					sprite = CommodityStringHelper.GetSprite(reward.CategoryKey, null, size);
				
				result.Append(formattedStar).Append(" ").Append(sprite);
			}
			return result.ToString();
		}

		/// <summary>
		/// Returns null without dynamic rewards or a current cycle. The streak is clamped to the
		/// list, so with 3 entries a streak of 0 reads index 0 and a streak of 5 reads index 2.
		/// </summary>
		public static List<RewardModel> GetRewardModelForStreak(this TowerInfoModel tower, int streak){
			if (!tower.HasDynamicRewards())
				return null;
			
			int cycle = tower.GetRewardCycle();
			if(cycle < 0 || cycle>= tower.Tower.DynamicChestRewards.Count)
				return null;

			int rewardsCount = tower.Tower.DynamicChestRewards[cycle].StreakRewards.Count;
			
			return tower.Tower.DynamicChestRewards[cycle].StreakRewards[Mathf.Clamp(streak-1,0, rewardsCount-1)].Rewards;
		}

		/// <summary>
		/// Unlike GetRewardModelForStreak, this does not clamp: a streak of 0 or one longer than
		/// the list gives rank 0. A streak of 2 reads index 1.
		/// </summary>
		public static int GetStreakChestRank(this TowerInfoModel tower, int streakLength)
		{
			if (!tower.HasDynamicRewards())
			{
				return 0;
			}

			int cycle = tower.GetRewardCycle();
			if(cycle < 0 || cycle >= tower.Tower.DynamicChestRewards.NullSafeCount())
				return 0;

			List<StreakChestRewardModel> streakChestRewards = tower.Tower.DynamicChestRewards[cycle].StreakRewards;
			if (streakLength - 1 > streakChestRewards.Count - 1 || streakLength == 0)
			{
				return 0;
			}
			int chestRank = streakChestRewards[Mathf.Max(0, streakLength - 1)].ChestRank;
			return chestRank;
		}

		
		/// <summary>
		/// With a status, its indexes must name an existing master; an index past the tier's end
		/// throws here, and GetNextMasterIndexes is the method that handles that case.
		/// </summary>
		public static MasterChallengeModel GetCurrentMaster(this TowerInfoModel model)
		{
			if(model.Status == null)
				return model.Tower.Tiers[0].MasterChallenges[0];

			int t = model.Status.TierIndex;
			int im = model.Status.MasterChallengeIndex;

			MasterChallengeModel master = model.Tower.Tiers[t].MasterChallenges[im];
			return master;
		}

		/// <summary>
		/// The tier and master to show next. When every master in the status tier is beaten, that is the first
		/// master of the next tier, e.g. index 3 of 3 challenges becomes tier+1, index 0; on the highest tier it
		/// is the last master of that tier. Status must not be null.
		/// </summary>
		public static void GetNextMasterIndexes(this TowerInfoModel model, out int tierIndex, out int masterIndex)
		{
			tierIndex = model.Status.TierIndex;
			masterIndex = model.Status.MasterChallengeIndex;
			// An index still inside the tier leaves both outputs as the status values.
			if (masterIndex >= model.Tower.Tiers[tierIndex].MasterChallenges.Length)
			{
				if (tierIndex + 1 < model.Tower.Tiers.Length)
				{
					masterIndex = 0;
					tierIndex++;
				}
				else
				{
					masterIndex = model.Tower.Tiers[tierIndex].MasterChallenges.Length - 1;
				}
			}
		}
	}
}
