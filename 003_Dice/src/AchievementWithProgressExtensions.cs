/*
 * Marks achievements as dummies by keeping them in one shared static list, so the flag is stored
 * outside the objects. SetIsDummy creates the list on first use and adds or removes entries.
 * GetIsDummy returns false until the list exists.
 */
using System;
using TorneVik.Common;
using System.Collections.Generic;
using System.Linq;

public static class AchievementWithProgressExtensions
{
    private static List<AchievementWithProgress> dummyAchievements;

    public static bool GetIsDummy(this AchievementWithProgress achievementWithProgress)
    {
        return dummyAchievements != null && dummyAchievements.Contains(achievementWithProgress);
    }

    public static void SetIsDummy(this AchievementWithProgress achievementWithProgress, bool isDummy)
    {
        if (dummyAchievements == null)
        {
            dummyAchievements = new List<AchievementWithProgress>();
        }

        // The check first means an achievement is added at most once, so one Remove fully clears
        // it.
        if (isDummy && !achievementWithProgress.GetIsDummy())
        {
            dummyAchievements.Add(achievementWithProgress);
        }
        else if (!isDummy)
        {
            dummyAchievements.Remove(achievementWithProgress);
        }
    }
}
