/*
 * Exposes the current Dice Master Showdown season name, and whether a season is active, to a bound
 * view. Both values are raised again whenever the season manager reports a change to its season
 * property. Awake subscribes to the manager and OnDestroy unsubscribes, so the handler lives only
 * as long as this component.
 */
using UnityEngine;
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.Localization;

public class DMSBannerViewModel : ViewModel
{
	private DMSSeasonManager _tm;
	
	void Awake()
	{
		_tm = CommonServiceFactory.GetService<DMSSeasonManager>();
		_tm.OnPropertyChanged += HandleSeasonPropertyChanged;
	}

	private void HandleSeasonPropertyChanged(string propertyName)
	{
		// Other manager property changes are ignored; only a season change refreshes the two bound
		// values.
		if(propertyName == DMSSeasonManager.SeasonProperty)
		{
			RaisePropertyChanged("SeasonName", SeasonName);
			RaisePropertyChanged("HasActiveSeason", HasActiveSeason);
		}
	}

	protected override void OnDestroy()
	{
		if(_tm != null)
		{
			_tm.OnPropertyChanged -= HandleSeasonPropertyChanged;
		}
		base.OnDestroy();
	}
	
	public string SeasonName
	{
		get
		{
			if(_tm != null && _tm.ActiveSeason != null && _tm.ActiveSeason.Season != null)
			{
				return _tm.ActiveSeason.Season.Name;
			}
			else
			{
				// With no manager, no active season or no season record, a localized default title
				// is shown.
				return LocalizationManager.GetString("DMSLobbyCellTitle", "Dice Master Showdown", "The title of the dms Lobby cell in the main menu and banner in Events/Rewards");
			}
		}
	}
	
	public bool HasActiveSeason
	{
		get
		{
			return (CommonServiceFactory.GetService<DMSSeasonManager>().ActiveSeason != null);
		}
	}
}
