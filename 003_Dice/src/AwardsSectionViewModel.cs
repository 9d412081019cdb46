/*
 * Backs one collapsible section of the awards list. SetData takes the section's achievement list,
 * derives the title and whether a show/hide toggle appears, and notifies bindings.
 * GroupAchievements filters that list through the _expanded flag. ToggleExpandContract flips that
 * flag, swaps the localized button label and re-raises both properties. AchievementComparer,
 * exposed through GroupAchievementsComparer, treats achievements with equal titles as the same
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Achievements;

public class AwardsSectionViewModel : ViewModel
{
	private bool _expanded = false;

	private string _groupName;
    public string GroupName
    {
        get
        {
			return _groupName;
        }
    }

	private bool _listReady;
	public bool ListReady
	{
		get
		{
			return _listReady;
		}
	}

	private List<AchievementWithProgress> _achievements;

	private string _showHide;
	public string ShowHide
	{ 
		get
        {
            if (_showHide == null)
            {
                _showHide = LocalizationManager.GetString("AwardsSectionShowAll", "Show All", "Shown as section toggle button in awards view");            
            }
            return _showHide;
		}
	}

	private bool _showToggle = true;
	public bool ShowToggle
	{
		get
		{
			return _showToggle;
		}
	}

	/// <summary>
	/// This is a lazy iterator, so _expanded is read when a binding enumerates it, not when the
	/// property is raised. The first entry and every Level-type entry always appear; the rest
	/// appear only when expanded. Example: [Other A, Level B, Other C] yields A, B collapsed and A,
	/// B, C expanded.
	/// </summary>
	public IEnumerable<AchievementWithProgress> GroupAchievements
    {
        get
        {
            if (_achievements != null)
            {
                for (int i = 0; i < _achievements.Count; i++)
                {
                    AchievementWithProgress achievement = _achievements[i];
                    if (i == 0 || achievement.Type == AchievementType.Level)
                    {
                        yield return _achievements[i];
                    }
                    else if (_expanded)
                    {
                        yield return _achievements[i];					    
                    }                    
                }
            }
        }
    }

	private AchievementComparer _groupAchievementsComparer = new AchievementComparer();
	public IEqualityComparer<object> GroupAchievementsComparer
	{
		get
		{
			return _groupAchievementsComparer;
		}
	}

	/// <summary>
	/// data must be a List&lt;AchievementWithProgress&gt;, and the title comes from its first
	/// entry. A Level-type first entry hides the toggle and raises no GroupName. Otherwise the
	/// title is raised, and the toggle is hidden when the section has fewer than two entries.
	/// </summary>
	public override void SetData(object data)
    {
        _achievements = (List<AchievementWithProgress>)data;
        if (_achievements.Count > 0)
        {					            
            _groupName = _achievements[0].GetLocalizedSectionTitle();
			if (_groupName != null)
			{				
				if (_achievements[0].Type == AchievementType.Level)
				{
					_showToggle = false;					
				}
				else
				{
					RaisePropertyChanged("GroupName", GroupName);
					if (_achievements.Count < 2)
					{
						_showToggle = false;					
					}
				}
			}
        }		

		RaisePropertyChanged("ShowToggle", ShowToggle);
        RaisePropertyChanged("GroupAchievements", GroupAchievements);
        // ListReady becomes true only for a non-empty list and is raised last.
        _listReady = !_achievements.IsNullOrEmpty();
		RaisePropertyChanged("ListReady", ListReady);
    }

	/// <summary>
	/// Switches between expanded and collapsed and sets the matching localized label. It then
	/// re-raises the list so GroupAchievements applies the new filter.
	/// </summary>
	public void ToggleExpandContract()
	{
		if (!_expanded)
		{
			_expanded = true;	
			_showHide = LocalizationManager.GetString("AwardsSectionHideAll", "Hide All", "Shown as section toggle button in awards view");
		}
		else if (_expanded)
		{
			_expanded = false;
			_showHide = LocalizationManager.GetString("AwardsSectionShowAll", "Show All", "Shown as section toggle button in awards view");         
        }		

		RaisePropertyChanged("GroupAchievements", GroupAchievements);
		RaisePropertyChanged("ShowHide", ShowHide);
	}

	public class AchievementComparer : IEqualityComparer<object>
	{
		/// <summary>
		/// Two nulls are equal, and two Achievements are equal when both titles are non-null and
		/// match. Any other pair, including one with a null title, is unequal.
		/// </summary>
		public bool Equals(object x, object y)
		{
			bool result = false;
			if (x == null && y == null)
			{
				result = true;
			}

			Achievement xObj = x as Achievement;
			Achievement yObj = y as Achievement;
			if (xObj != null && yObj != null)
			{
				if (xObj.Title != null && yObj.Title != null)
				{
					result = xObj.Title.Equals(yObj.Title);
				}			
			}

			return result;
		}

		/// <summary>
		/// Hashes by title to stay consistent with Equals; objects without a title use their own
		/// hash code.
		/// </summary>
		public int GetHashCode(object obj)
		{
			int result = 0;
			Achievement achievement = obj as Achievement;
			if (achievement == null || achievement.Title == null)
			{
				result = obj.GetHashCode();				
			}
			else
			{
				result = achievement.Title.GetHashCode();
			}

			return result;
		}
	}
}
