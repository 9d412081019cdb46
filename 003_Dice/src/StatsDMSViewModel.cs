/*
 * Presents the current DMS season's crowns, average score and masters defeated, and opens the
 * events lobby or the season leaderboard. Start fetches the season manager and subscribes to its
 * changes, and OnDestroy unsubscribes. Each season change re-raises all three stats.
 */
using Dice.Client;
using RentaFen;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Opencoding.CommandHandlerSystem;
using Dice.Client.LocalDtos;
using UnityEngine;
using TorneVik.Common;

public class StatsDMSViewModel : ViewModel
{
	private DMSSeasonManager _dmsManager;

	public void MoreGames()
	{
		RaiseTrigger("StatsButton", null);
		RaiseTrigger("MoreGames", null);
		
		// The lobby push waits until the EventsDMSViewmodel service is available.
		ServiceUtility.WaitForService<EventsDMSViewmodel>(delegate(EventsDMSViewmodel dmsLobby)
		{
			CommonServiceFactory.GetService<RootViewStack>().Push (dmsLobby, false, true);
		});
	}

	public void SeasonLeaderboard()
	{
		RaiseTrigger("StatsButton", null);
		if(_dmsManager != null)
		{
			// The flag, the season type and the push happen only after the leaderboard scene has
			// loaded and handed over its view model.
			CommonServiceFactory.GetService<Dice.Client.SceneLoader>().LoadSceneForViewModel<SeasonsLeaderboardViewModel>(delegate(SeasonsLeaderboardViewModel vm)
			{
				_dmsManager.HasOpenedSeasonLeaderboardMenu = true;
				vm.SeasonDisplayType = SeasonsLeaderboardViewModel.SeasonType.Dms;
				CommonServiceFactory.GetService<RootViewStack>().Push(vm, false, true);
			});
		}
	}

	protected override void Start()
	{
		base.Start();
		_dmsManager = CommonServiceFactory.GetService<DMSSeasonManager>();
		_dmsManager.OnPropertyChanged += OnManagerPropertyChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_dmsManager != null)
		{
			_dmsManager.OnPropertyChanged -= OnManagerPropertyChanged;
		}
	}

	private void OnManagerPropertyChanged(string propertyName)
	{
		// Only a season change matters here, because all three stats read from the active season.
		if(propertyName == DMSSeasonManager.SeasonProperty)
		{
			RaisePropertyChanged("Crowns", Crowns);
			RaisePropertyChanged("AvgScore", AvgScore);
			RaisePropertyChanged("MastersDefeated", MastersDefeated);
		}
	}

	public string Crowns
	{
		get
		{
			// Each stat falls back to "--" while the manager, the season or the player entry is
			// missing.
			if (_dmsManager != null && _dmsManager.ActiveSeason != null && _dmsManager.ActiveSeason.Player != null)
			{
				return _dmsManager.ActiveSeason.Player.TotalRewards.ToString();
			}
			return "--";
		}
	}

	public string AvgScore
	{
		get
		{
			if (_dmsManager != null && _dmsManager.ActiveSeason != null && _dmsManager.ActiveSeason.Player != null)
			{
				// The cast truncates, so an average of 87.9 shows as "87".
				return ((int)_dmsManager.ActiveSeason.Player.AverageScore).ToString();
			}
			return "--";
		}
	}

	public string MastersDefeated
	{
		get
		{
			if (_dmsManager != null && _dmsManager.ActiveSeason != null 
				&& _dmsManager.ActiveSeason.Player != null)
			{
				return  _dmsManager.ActiveSeason.Player.TotalMastersDefeated.ToString();
			}
			return "--";
		}
	}
	
	public bool HasActiveSeason
	{
		get
		{
			// Returns false until Start has fetched the manager.
			if(_dmsManager != null)
			{
				return _dmsManager.ActiveSeason != null;
			}
			
			return false;
		}
	}
}
