using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// The toasts for the achievements a submitted turn completed (GameGetResponse.CompletedAchievements):
/// ProcessNotifications while the game goes on, GameCompleteNotifications when the turn ended it.
/// Daily achievements get a DailyAchievementToast, the others an AchievementToast.
/// </summary>
public class TrophyAwards
{
	public TrophyAwards(GameGetResponse response)
	{
		var toasts = new List<Toast>();
		foreach (var achievement in response.CompletedAchievements)
		{
			if (achievement == null)
				continue;
			if (achievement.Scope == AchievementScope.Daily)
				toasts.Add(new DailyAchievementToast(achievement));
			else
				toasts.Add(new AchievementToast(achievement));
		}
		if (response.Game != null && response.Game.GameOverDate.HasValue)
			GameCompleteNotifications = toasts;
		else
			ProcessNotifications = toasts;
	}

	public List<Toast> ProcessNotifications { get; private set; }

	public List<Toast> GameCompleteNotifications { get; private set; }
}

public static class GameGetResponseTrophyAwards
{
	extension(GameGetResponse response)
	{
		/// <summary>Null when the turn completed no achievements.</summary>
		public TrophyAwards TrophyAwards
		{
			get { return response.CompletedAchievements == null || response.CompletedAchievements.Count == 0 ? null : new TrophyAwards(response); }
		}
	}
}
