/*
 * Shows the active season's name and subtitle on a main-menu lobby cell, with localized fallbacks
 * until a season is known. Start subscribes to the DMSSeasonManager's property changes. A
 * "Seasons" change re-raises both properties so bound text refreshes. OnDestroy removes the
 * subscription again.
 */
using RentaFen;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using UnityEngine;

public class DMSLobbyMainMenuCellViewModel : ViewModel
{
    DMSSeasonManager _tournamentManager;

    public DMSLobbyMainMenuCellViewModel() : base() { }
 
    protected override void Start() {
        _tournamentManager = CommonServiceFactory.GetService<DMSSeasonManager>();
        _tournamentManager.OnPropertyChanged += HandleTournamentManagerPropertyChanged;
    }

    void HandleTournamentManagerPropertyChanged(string propertyName){
        if(propertyName == "Seasons"){
            RaisePropertyChanged("SeasonsTournamentName", SeasonsTournamentName);
            RaisePropertyChanged("SeasonsTournamentSubtitle", SeasonsTournamentSubtitle);
        }
    }

    /// <summary>
    /// The null check covers destruction before Start ever ran, when no handler was attached.
    /// </summary>
    protected override void OnDestroy() {
        if(_tournamentManager != null)
            _tournamentManager.OnPropertyChanged -= HandleTournamentManagerPropertyChanged;
        base.OnDestroy();
    }

    public string SeasonsTournamentName{
        get {
			// Each link of the chain is checked, because the manager, its active season and that
			// season's Season can each still be null before season data arrives.
			if(_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null){
				return _tournamentManager.ActiveSeason.Season.Name;
			}
			return LocalizationManager.GetString("MainMenuDMSLobbyCellTitle", "DMS Season Lobby", "The title of the main menu tournament lobby cell");
        }
    }

    public string SeasonsTournamentSubtitle{
        get{
			if(_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null){
				return _tournamentManager.ActiveSeason.Season.Subtitle;
			}
			// The subtitle falls back to the "PlayNow" string whenever no season name is
			// available.
			return LocalizationManager.GetString("PlayNow");	
        }
    }
}
