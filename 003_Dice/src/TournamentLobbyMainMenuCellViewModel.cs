/*
 * Main menu cell for the tournament lobby, showing the active season's name and subtitle. It falls
 * back to localized defaults when there is no season, or before Start has fetched the manager.
 * Start subscribes to TournamentManager property changes, and OnDestroy removes the handler.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;

public class TournamentLobbyMainMenuCellViewModel : ViewModel
{
	TournamentManager _tournamentManager;

	protected override void Start ()
	{
		_tournamentManager = CommonServiceFactory.GetService<TournamentManager> ();
		// The handler is removed in OnDestroy so the manager does not keep this cell referenced.
		_tournamentManager.OnPropertyChanged+= HandleTournamentManagerPropertyChanged;
	}

	/// <summary>
	/// Only a change named Seasons re-raises the two texts; other property names are ignored.
	/// </summary>
	void HandleTournamentManagerPropertyChanged(string propertyName)
	{
		if(propertyName == "Seasons")
		{
			this.RaisePropertyChanged("SeasonsTournamentName", SeasonsTournamentName);
			this.RaisePropertyChanged("SeasonsTournamentSubtitle", SeasonsTournamentSubtitle);
		}
	}

	protected override void OnDestroy ()
	{
		// _tournamentManager stays null if Start never ran, and then there is no handler to
		// remove.
		if(_tournamentManager != null)
			_tournamentManager.OnPropertyChanged-= HandleTournamentManagerPropertyChanged;
		base.OnDestroy ();
	}

	//Publicly visible data
	public string SeasonsTournamentName
	{
		get
		{
			if(_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null)
				return _tournamentManager.ActiveSeason.Season.Name;

			return LocalizationManager.GetString("MainMenuTournamentLobbyCellTitle", "Tournament Lobby", "The title of the main menu tournament lobby cell");
		}
	}

	public string SeasonsTournamentSubtitle
	{
		get
		{
			if(_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null)
				return _tournamentManager.ActiveSeason.Season.Subtitle;

			return LocalizationManager.GetString("MainMenuTournamentLobbyCellSubtitle", "Play Now!", "The subtitle of the main menu tournament lobby cell");
		}
	}
}
