/*
 * Defines the data a toast notification carries, and builds the achievement version from an
 * achievement with progress. The abstract base holds a title, name, description, prize count and
 * prize sprite, plus a toast type that is fixed when the object is built. The achievement subclass
 * fills these fields from the achievement and takes the prize from the first reward only.
 */
using UnityEngine;
using System.Collections.Generic;

using Dice.Client.Modules.Game;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using TorneVik.Dice.Common;
using Dice.Client;
using RentaFen;
using Dice.Client.Modules.UI;

public abstract class Toast
{
	protected Toast(ToastType toastType)
	{
		ToastType = toastType;
	}

	public string Title { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public int PrizeCount { get; set; }
	public Sprite PrizeTexture { get; set; }
	public ToastType ToastType { get; private set; }
}

public class AchievementToast : Toast
{
	public AchievementToast(AchievementWithProgress achievement)
		: base(global::ToastType.Achievement)
	{
		Title = LocalizationManager.GetString("AchievementToastTitle", "Achievement Unlocked!", "This is the title of the achievement toast for an achievement unlock");

		// With a null achievement, only the localized title is set and the other fields stay null
		// or 0.
		if (achievement != null)
		{
			Name = achievement.Title;
			if (achievement.AchievementRewards != null && achievement.AchievementRewards.Count > 0)
			{
				// A null Quantity becomes 0 through GetValueOrDefault.
				PrizeCount = achievement.AchievementRewards[0].Quantity.GetValueOrDefault();
				PrizeTexture = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(achievement.AchievementRewards[0].CommodityKey);
			}

			Description = achievement.Description;
		}
	}

}
