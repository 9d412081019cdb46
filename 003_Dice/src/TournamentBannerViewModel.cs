/*
 * Shows the active tournament season's name, or a localized lobby title when there is no season.
 * SeasonName and HasSeason are republished whenever the tournament manager reports a change to its
 * Seasons property. Awake subscribes through the manager it looks up, so that service must be
 * registered before this object wakes.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;

public class TournamentBannerViewModel : ViewModel
{
    private TournamentManager _tm;

    public TournamentBannerViewModel()
    {
    }

    private void Awake()
    {
        _tm = CommonServiceFactory.GetService<TournamentManager>();

        // The handler captures this view model and is removed in OnDestroy.
        _tm.OnPropertyChanged += HandleTournamentPropertyChanged;
    }

    private void HandleTournamentPropertyChanged(string propertyName)
    {
        // Changes to any other manager property are ignored.
        if (propertyName == "Seasons")
        {
            RaisePropertyChanged("SeasonName", SeasonName);
            RaisePropertyChanged("HasSeason", HasSeason);
        }
    }

    protected override void OnDestroy()
    {
        // This null check covers the case where the lookup in Awake returned no manager.
        if (_tm != null)
        {
            _tm.OnPropertyChanged -= HandleTournamentPropertyChanged;
        }
        base.OnDestroy();
    }
	
	public string SeasonName
	{
		get 
        {
            if (_tm != null && _tm.ActiveSeason != null && _tm.ActiveSeason.Season != null)
            {
                return _tm.ActiveSeason.Season.Name;
            }
            else
            {
                // The lobby title is used when there is no manager, no active season, or no season
                // inside it.
                return LocalizationManager.GetString("TournamentLobbyCellTitle", "Tournament Lobby", "The title of the tournament Lobby cell in the main menu and banner in Events/Rewards");
            }
        }
	}
	
	public bool HasSeason
	{
		get 
        { 
            // HasSeason looks up the manager again instead of using _tm, and only checks that
            // ActiveSeason is set.
            return CommonServiceFactory.GetService<TournamentManager>().ActiveSeason != null;
        }
	}
}
