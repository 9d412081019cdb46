using System;
using System.Linq;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// An achievement together with this user's progress on it.
    /// </summary>
    [ProtoContract]
    public class AchievementWithProgress : Achievement
    {
        [ProtoMember(101)] public AchievementStatus Status { get; set; }
        [ProtoMember(102)] public long MetricProgress { get; set; }
        [ProtoMember(103)] public DateTime? ValidTo { get; set; }

        /// <summary>
        /// The commodity of the first reward, or null when there is no reward.
        /// </summary>
        public string RewardCommodityKey => AchievementRewards?.FirstOrDefault()?.CommodityKey;

        /// <summary>
        /// A copy of the definition's fields with no progress yet.
        /// </summary>
        public static AchievementWithProgress Create(Achievement achievement)
        {
            return new AchievementWithProgress
            {
                Id = achievement.Id,
                Title = achievement.Title,
                Description = achievement.Description,
                Type = achievement.Type,
                Scope = achievement.Scope,
                TrackingMethod = achievement.TrackingMethod,
                IncrementMode = achievement.IncrementMode,
                Metric = achievement.Metric,
                MetricQuantity = achievement.MetricQuantity,
                ShowProgress = achievement.ShowProgress,
                Order = achievement.Order,
                DailyAchievementDate = achievement.DailyAchievementDate,
                DailyAchievementSequence = achievement.DailyAchievementSequence,
                AchievementRewards = achievement.AchievementRewards,
                Metadata = achievement.Metadata,
                StartDate = achievement.StartDate,
                EndDate = achievement.EndDate,
                TimeStamp = achievement.TimeStamp
            };
        }
    }
}
