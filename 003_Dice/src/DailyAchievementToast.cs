/*
 * Builds a daily-achievement toast with a localized fixed title and the achievement's title and
 * description. When the achievement has any rewards, it also shows the quantity and commodity
 * sprite of the first reward.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DailyAchievementToast : Toast
{
    public DailyAchievementToast(AchievementWithProgress achievement)
        : base(ToastType.DailyAchievement)
    {
        Title = LocalizationManager.GetString("DailyAchievement", "Daily Achievement", "This is the title of the achievement toast for a Daily Achievement");
        if (achievement != null)
        {
            Name = achievement.Title;

            if (achievement.AchievementRewards != null && achievement.AchievementRewards.Count > 0)
            {
                // Only the first reward is shown. A null Quantity becomes 0.
                PrizeCount = achievement.AchievementRewards[0].Quantity.GetValueOrDefault();
                PrizeTexture = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(achievement.AchievementRewards[0].CommodityKey);
            }
            
            Description = achievement.Description;
        }
    }
}
