/*
 * Switches a goals screen between its General and Achievements tabs. Start resets the tab to
 * General and raises the change so bindings receive it. The Show methods go through ActiveTab,
 * which also notifies.
 */
using UnityEngine;
using TorneVik.Common;

public class GoalsViewModel : RentaFen.ViewModel
{
	public enum GoalTabs { General = 0, Achievements = 1 };
	private GoalsViewModel.GoalTabs _activeTab;
	public GoalsViewModel.GoalTabs ActiveTab
	{
		get
		{
			return _activeTab;
		}
		set
		{
			_activeTab = value;
			RaisePropertyChanged("ActiveTab", ActiveTab);
		}
	}

    protected override void Start()
    {
        base.Start();
        _activeTab = GoalTabs.General;
        RaisePropertyChanged("ActiveTab", ActiveTab);
    }

    public void ShowAchievements()
	{
		ActiveTab = GoalTabs.Achievements;
	}

	public void ShowGeneral()
	{
		ActiveTab = GoalTabs.General;
	}
}
