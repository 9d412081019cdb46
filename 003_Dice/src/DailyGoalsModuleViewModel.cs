/*
 * Shows daily goals as a fixed row of cards. On enable it fetches the awards manager, requests an
 * award update and, once the awards are populated, publishes DailyGoalsList padded with dummy
 * cards up to the slot count. A tapped-goal domain event copies that goal's description into
 * CurrentlyActiveDailyGoalDescription and shows the tooltip. Both of those setters raise change
 * notifications for bound views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dice.Client.Modules.UI;
using TorneVik.Common;
using TorneVik.Client.Services;

public class DailyGoalsModuleViewModel : RentaFen.ViewModel
{
    [Tooltip("The number of card slots to have in the daily goals module")]
    public int numDailyGoalsCardSlots = 3;
    bool _tooltipVisible;
    AwardsManager _awardsManager;

    string _currentlyActiveDailyGoalDescription;

    public IEnumerable<AchievementWithProgress> DailyGoalsList {
        get {
            // Before OnEnable assigns the manager, or while awards are still loading, the view
            // gets an empty sequence rather than dummy cards.
            if (_awardsManager == null || !_awardsManager.AwardsPopulated) return Enumerable.Empty<AchievementWithProgress>();
            // At most numDailyGoalsCardSlots real goals are taken: with 5 showable awards and
            // 3 slots, the result is 3 real cards and no dummy.
            List<AchievementWithProgress> DAs = _awardsManager.ShowableAwards.GetRange(0, Math.Min(numDailyGoalsCardSlots, _awardsManager.ShowableAwards.Count));
            // Dummies fill only the slots that real goals leave empty.
            while (DAs.Count() < numDailyGoalsCardSlots)
            {
                // With 1 showable award and 3 slots, this loop runs twice, giving 1 real card
                // followed by 2 dummies.
                AchievementWithProgress dailyAchievement = new AchievementWithProgress();
                dailyAchievement.SetIsDummy(true);
                DAs.Add(dailyAchievement);
            }
            return DAs;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _awardsManager = CommonServiceFactory.GetService<AwardsManager> ();
		DomainEvents.RegisterDomainEventHandler<DailyGoalTappedEvent>((DailyGoalTappedEvent evt) =>
        {
            CurrentlyActiveDailyGoalDescription = evt.achievement.Description;
            TooltipVisible = true;
        });
        StartCoroutine(Setup());
    }
    
    private IEnumerator Setup()
    {
        _awardsManager.UpdateAwards(true);
        // Once the manager reports its awards populated, DailyGoalsList is raised so the card row
        // rebuilds with real data.
        yield return new WaitWhile(() => { return !_awardsManager.AwardsPopulated; });
        RaisePropertyChanged("DailyGoalsList", DailyGoalsList);
    }

    
    public string CurrentlyActiveDailyGoalDescription
    {
        get { return _currentlyActiveDailyGoalDescription; }
        set { _currentlyActiveDailyGoalDescription = value; RaisePropertyChanged("CurrentlyActiveDailyGoalDescription", CurrentlyActiveDailyGoalDescription); }
    }

    public bool TooltipVisible
    {
        get { return _tooltipVisible; }

        set
        {
            _tooltipVisible = value;
            RaisePropertyChanged("TooltipVisible", TooltipVisible);
        }
    }
}
