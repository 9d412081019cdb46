/*
 * Shows the player's totals for the active tournament season: trophies, average score and games
 * played. It can also open the tournament lobby or the season leaderboard from the stats screen.
 * In Awake it subscribes to the tournament manager's property changes, and when Seasons changes it
 * raises change notices for its four bound properties. Each text shows "--" when there is no
 * active season or no player entry.
 */
using Dice.Client;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using RentaFen;

public class StatsSeasonsTournamentViewModel : ViewModel
{
	#region Private Members

	private TournamentManager _tournamentManager;

	#endregion

	#region Lifecycle

	void Awake()
	{
		_tournamentManager = CommonServiceFactory.GetService<TournamentManager>();

		_tournamentManager.OnPropertyChanged += (propertyName) =>
		{
			// Only a change to Seasons refreshes the bindings. Other property names are ignored.
			if (propertyName == "Seasons")
			{
				RaisePropertyChanged("Trophies", Trophies);
				RaisePropertyChanged("AvgScore", AvgScore);
				RaisePropertyChanged("GamesPlayed", GamesPlayed);
				RaisePropertyChanged("HasActiveSeason", HasActiveSeason);
			}
		};
	}

	#endregion

	#region Public API

	public void MoreTournaments()
	{
		// Raises both triggers before the lobby is pushed.
		RaiseTrigger("MoreTournaments");

		// Present Tournament Lobby UI
		RaiseTrigger("StatsButton");
		var tLobbyVM = CommonServiceFactory.GetService<TournamentLobbyViewModel>();
		if (tLobbyVM != null)
		{
			// The context is set before the push, so the lobby opens in its stats mode.
			tLobbyVM.Context = TournamentLobbyViewModel.ShowContext.Stats;
			CommonServiceFactory.GetService<RootViewStack>().Push(tLobbyVM);
		}
	}

	public void SeasonLeaderboard()
	{
		RaiseTrigger("StatsButton");

		if (_tournamentManager != null)
		{
			_tournamentManager.HasOpenedSeasonLeaderboardMenu = true;

			// The scene loads through a callback. The season type is set before the view model is
			// pushed.
			CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<SeasonsLeaderboardViewModel>(
				vm =>
				{
					vm.SeasonDisplayType = SeasonsLeaderboardViewModel.SeasonType.Tournament;
					CommonServiceFactory.GetService<RootViewStack>().Push(vm);
				});
		}
	}

	#endregion

	#region Public Properties

	public string Trophies
	{
		get
		{
			if (_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Player != null)
			{
				return _tournamentManager.ActiveSeason.Player.TotalRewards.ToString();
			}

			return "--";
		}
	}

	public string AvgScore
	{
		get
		{
			if (_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Player != null)
			{
				// The average is truncated, so 12.9 is shown as "12".
				return ((int)_tournamentManager.ActiveSeason.Player.AverageScore).ToString();
			}

			return "--";
		}
	}

	public string GamesPlayed
	{
		get
		{
			if (_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Player != null)
			{
				return _tournamentManager.ActiveSeason.Player.TotalEntries.ToString();
			}

			return "--";
		}
	}

	public bool HasActiveSeason
	{
		// Reads the service directly rather than the field set in Awake.
		get { return (CommonServiceFactory.GetService<TournamentManager>().ActiveSeason != null); }
	}

	#endregion
}
