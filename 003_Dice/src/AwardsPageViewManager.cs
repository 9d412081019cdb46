/*
 * Keeps a per-group dictionary of showable awards for other code to query. ForceUpdate asks the
 * awards manager to refresh, then starts a coroutine that waits until awards are populated. The
 * coroutine groups every showable award, including the unknown group, and appends the daily awards
 * to the DailyAchievement group. GetAwardsListOfType reads from that dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using TorneVik.Dice.Common;
using System;
using TorneVik.Common;
using Dice.Client.Modules.Achievements;

[Dice.Client.RegisteredSingleton]
public class AwardsPageViewManager : MonoBehaviour
{
    private bool awardsListReady = false;
    private Dictionary<AchievementGroup, List<AchievementWithProgress>> _achievementGroups;

    public bool AwardsListReady
    {
        get
        {
            return awardsListReady;
        }
    }

    void Start()
    {
        CommonServiceFactory.Register(this);
    }

    public void ForceUpdate()
    {
        CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);
        awardsListReady = false;
        StartCoroutine(UpdateAwards());
    }

    private IEnumerator UpdateAwards()
    {
        AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();

        while (!awardsManager.AwardsPopulated)
        {
            yield return null;
        }

        var awardsList = awardsManager.ShowableAwards;

        // A new dictionary replaces the old one and is filled without yielding, so readers see
        // either the previous grouping or the full new one.
        _achievementGroups = new Dictionary<AchievementGroup, List<AchievementWithProgress>>();
        foreach (AchievementWithProgress awardsItem in awardsList)
        {
            AchievementGroup achievementGroup;
            if (!String.IsNullOrEmpty(awardsItem.Metadata)) {
                achievementGroup = awardsItem.GetAchievementGroupMetaData().AchievementGroup;
            }
            else {
                achievementGroup = AchievementGroup.unknown;
            }
            if (_achievementGroups.ContainsKey(achievementGroup))
            {
                _achievementGroups[achievementGroup].Add(awardsItem);
            }
            else
            {
                _achievementGroups[achievementGroup] = new List<AchievementWithProgress>();
                _achievementGroups[achievementGroup].Add(awardsItem);
            }
        }

        // Daily awards are appended to any showable items already grouped as DailyAchievement.
        foreach (var awardsItem in awardsManager.DailyAwards)
        {
            if (_achievementGroups.ContainsKey(AchievementGroup.DailyAchievement))
            {
                _achievementGroups[AchievementGroup.DailyAchievement].Add(awardsItem);
            }
            else
            {
                _achievementGroups[AchievementGroup.DailyAchievement] = new List<AchievementWithProgress>();
                _achievementGroups[AchievementGroup.DailyAchievement].Add(awardsItem);
            }
        }
        awardsListReady = true;
    }

    /// <summary>
    /// Returns the cached list itself when the group exists; otherwise, including before the first
    /// build, it returns a new empty list.
    /// </summary>
    public List<AchievementWithProgress> GetAwardsListOfType(AchievementGroup group)
    {
        if (_achievementGroups != null)
        {
            List<AchievementWithProgress> list = new List<AchievementWithProgress>();
            if (!_achievementGroups.TryGetValue(group, out list))
                list = new List<AchievementWithProgress>();
            return list;
        }
        return new List<AchievementWithProgress>();
    }
}
