/*
 * Backs the tournament lobby screen by turning the state of four services (tournaments, events,
 * fast play and games) into bindable properties. Awake resolves each service and subscribes to its
 * change notifications, and every subscriber re-raises the lobby properties built from it. Most
 * list properties are lazy iterators that filter and order service data. While a list is being
 * enumerated, it sets the Has* flags it shares with the other lists, and it announces those flags
 * only when the enumeration finishes. The same Awake also registers a handler that opens the lobby
 * or a detail view from deep links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Game;

public class TournamentLobbyViewModel : ViewModel
{
	/// <summary>
	/// Filled in Awake from the service factory. The getters below check most of these for null,
	/// but EnteredTournaments and EnteredFastPlays use theirs directly.
	/// </summary>
	private EventManager _eventManager;
	private TournamentManager _tournamentManager;
	private FastPlayManager _fastPlayManager;
	private GamesManager _gamesManager;

	[SerializeField]
	private ScrollToMeOnCall _rewardsSection;
	
	/// <summary>
	/// These flags are written only by the list iterators below, so each one reflects what the last
	/// full enumeration of those lists found. Rewards is the only getter that clears its own flag;
	/// the others only ever set theirs to true.
	/// </summary>
	private bool _hasTournaments = false;
	private bool _hasFastPlay = false; 
	private bool _hasRewardsOrHistory = false;
	private bool _hasRewards = false;
	private bool _hasPending = false;
	private bool _hasMarquees = false; 
 	
	public TournamentLobbyViewModel()
	{
	} 

	private void Awake()
	{
		_tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
		// Handlers pass the lazy sequence itself, so the filtering in Tournaments and
		// EnteredTournaments runs only when a listener enumerates the value it receives.
		_tournamentManager.OnPropertyChanged += propName =>
		{ 
			if(propName == "Tournaments")
			{
				RaisePropertyChanged("Tournaments", Tournaments);
				RaisePropertyChanged("EnteredTournaments", EnteredTournaments);
			}
			
			if(propName == "Seasons")
			{
				RaisePropertyChanged("Trophies", Trophies);
				RaisePropertyChanged("AvgScore", AvgScore);
				RaisePropertyChanged("GamesPlayed", GamesPlayed);
			}
		};
		
		_eventManager = CommonServiceFactory.GetService<EventManager>();
		_eventManager.OnPropertyChanged += propName =>
		{
			if(propName == "Marquees")
			{
				RaisePropertyChanged("Marquees", Marquees);
			}
			
			if(propName == "Rewards")
			{
				RaisePropertyChanged("Rewards", Rewards);
			}
		};

		_fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();
		_fastPlayManager.OnPropertyChanged += propName =>
		{
			// Either source list changing can change all three derived lists, because completed
			// and entered fast plays both read RecentEntries.
			if(propName == "FastPlayTiers" || propName == "RecentEntries")
			{
				RaisePropertyChanged("FastPlay", FastPlay);
				RaisePropertyChanged("CompletedFastPlays", CompletedFastPlays);
				RaisePropertyChanged("EnteredFastPlays", EnteredFastPlays);
			}
		}; 

		_gamesManager = CommonServiceFactory.GetService<GamesManager>();
		// Only EnteredTournaments depends on game summaries, so a change to Games refreshes that
		// list and not the Tournaments list.
		_gamesManager.OnPropertyChanged += propName =>
		{
			if (propName == "Games")
			{
				RaisePropertyChanged("EnteredTournaments", EnteredTournaments);
			}
		};
		DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(
			evt =>
			{
				// Links are routed on host "game" and a path compared without regard to case. For
				// example, a link whose path is "/Tournament/Lobby/Open" still pushes the lobby.
				if (evt.Uri.Host == "game")
				{
					if (evt.Uri.AbsolutePath.Equals("/tournament/lobby/open", StringComparison.OrdinalIgnoreCase))
					{
						CommonServiceFactory.GetService<RootViewStack>()
							.Push(this);
						return;
					}
					if (evt.Uri.AbsolutePath.Equals("/tournament/open", StringComparison.OrdinalIgnoreCase))
					{
						bool success = false;
						string val;
						// The lobby is the fallback both when the "tournamentid" parameter is
						// absent and when EnterTournamentDetails reports false.
						if (evt.QueryParameters.TryGetValue("tournamentid", out val))
						{
							success = CommonServiceFactory.GetService<TournamentManager>()
								.EnterTournamentDetails(val);
						}

						if (!success)
						{
							//open the lobby, we couldn't log into the tournament.
							CommonServiceFactory.GetService<RootViewStack>()
								.Push(this);
						}
						return;
					}
					if (evt.Uri.AbsolutePath.Equals("/fastPlay/open", StringComparison.OrdinalIgnoreCase))
					{
						bool success = false;
						string val;
						if (evt.QueryParameters.TryGetValue("tierid", out val))
						{
							success = CommonServiceFactory.GetService<FastPlayManager>()
								.EnterFastPlayDetails(val);
						}

						if (!success)
						{
							//open the lobby, we couldn't log into the fast play.
							CommonServiceFactory.GetService<RootViewStack>()
								.Push(this);
						}
					}
				}
			});
	} 
	            
	/// <summary>
	/// Used only for analytics. If nothing sets it, it holds the enum's first member, MainMenu.
	/// </summary>
	public ShowContext Context { get; set; }

	public override void HandleSegueComplete()
	{
		base.HandleSegueComplete();

		// A segue can finish after this view has been hidden again. In that case neither the
		// first-time-user check nor the analytics event should fire.
		if (!isActiveAndEnabled)
		{
			return;
		}
		
		CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.TournamentLobbyShown);
		
		var evt = new TournamentLobbyShownEvent();
		// The enum member's name is lowercased, so SitNGoEndOfTurn is sent as "sitngoendofturn".
		evt.Context = (Context).ToString().ToLowerInvariant();
		DomainEvents.Raise(evt);
	}

	public enum ShowContext
	{
		MainMenu,
		EventLobby,
		Stats,
		Deeplink,
		SitNGoEndOfTurn,
		ContextualAward
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Re-announces every property on each enable, so bindings catch up with service changes
		// that happened while the view was hidden.
		RaiseAllPropertiesChanged();
		StartCoroutine(RefreshTimerCor());
	}

	private IEnumerator RefreshTimerCor()
	{
		// Raises the label at once and then once a second. The loop condition ends this coroutine
		// when the object leaves the active hierarchy, and each OnEnable starts a new one.
		while (gameObject.activeInHierarchy)
		{ 
			RaisePropertyChanged("SeasonEndLabel", SeasonEndLabel); 
			yield return new WaitForSeconds(1f);
		}
	}

	public void OnLoaded()
	{
		TorneVik.Common.CommonServiceFactory.Register(this);
	}

	#region Tournament Info

	public string SeasonEndLabel
	{
		get
		{
			if (_tournamentManager != null && _tournamentManager.ActiveSeason != null)
			{
				// The time left is measured against the approximate server clock, not the device
				// clock.
				TimeSpan ts = _tournamentManager.ActiveSeason.Season.EndDate - NetworkService.ApproximateServerTime;
				return string.Format(LocalizationManager.GetString("TournamentSeasonEndLabel", "Season Ends In: {0}",
					"Displayed at the top of the my summary section of tournaments"), ts.FriendlyText());
			}
			return string.Empty;
		}
	}

	public bool HasActiveSeason
	{
		get
		{ 
			if (_tournamentManager != null)
			{
				return _tournamentManager.ActiveSeason != null;
			}
			return false;
		}
	}
    
	public bool HasMarquees
	{
		get { return _hasMarquees; }
	}

	public IEnumerable<MarqueeModel> Marquees
	{
		get
		{
			// Enumerating sets _hasMarquees only if at least one marquee exists, and HasMarquees
			// is announced only after the whole sequence is consumed.
			if (_eventManager != null)
			{ 
				foreach (var marquee in _eventManager.Marquees)
				{
					_hasMarquees = true;
					yield return marquee;
				}
				RaisePropertyChanged("HasMarquees", HasMarquees);
			}
		}
	}

	public bool HasTournaments
	{
		get { return _hasTournaments; }
	}

	public IEnumerable<ClientTournamentDto> Tournaments
	{
		get
		{
			if (_tournamentManager != null)
			{
				var unfinishedTournaments = new List<ClientTournamentDto>();
				foreach(var dto in _tournamentManager.ActiveTournaments.NullSafeEnumerable())
				{
					// End and LastEntry can be nullable, and a lifted comparison with null is
					// false. So a tournament without an End never counts as finished, and one
					// without a LastEntry is never killed.
					var tournamentFinished = dto.TournamentMetadata.End <= NetworkService.ApproximateServerTime;
					var tournamentKilled = dto.TournamentMetadata.LastEntry <= NetworkService.ApproximateServerTime &&
					                       dto.TournamentMetadata.Start <= NetworkService.ApproximateServerTime;
					var tournamentFree = dto.TournamentMetadata.EntryCost == null;

					// Example: a tournament has a cost, starts at 10:00, takes last entries at
					// 12:00 and ends at 14:00. At 13:00 it is killed and left out. With a null
					// EntryCost it stays listed until 14:00.
					if (!tournamentFinished && (tournamentFree || !tournamentKilled))
					{
						unfinishedTournaments.Add(dto);
					}
				}
	 
				// Lists cheaper tournaments first. OrderBy is stable, so tournaments with equal
				// cost keep the order the manager gave them.
				var orderedTournaments = unfinishedTournaments.OrderBy(dto => _tournamentManager.GetTournamentCostQuantity(dto));
				
				foreach (var tournament in orderedTournaments)
				{
					_hasTournaments = true; 
					yield return tournament;
				}

				RaisePropertyChanged("HasTournaments", HasTournaments);
			}
		}
	}

	public bool HasFastPlay
	{
		get { return _hasFastPlay; }
	}

	public IEnumerable<SitAndGoTierModel> FastPlay
	{
		get
		{
			if (_fastPlayManager != null)
			{
				// Orders tiers by the quantity needed for the next entry, smallest first.
				var orderedFastPlays = _fastPlayManager.FastPlayTiers.OrderBy(dto => dto.NextEntryCommodityQuantity);

				foreach (var fastPlayTier in orderedFastPlays)
				{
					_hasFastPlay = true; 
					yield return fastPlayTier;
				}

				RaisePropertyChanged("HasFastPlay", HasFastPlay);
			}
		}
	}
   
	#endregion
   
	#region Rewards and History 

	public bool HasRewardsOrHistory
	{
		get { return _hasRewardsOrHistory; }
	}

	public bool HasRewards
	{
		get { return _hasRewards; }
	}
	
	public IEnumerable<RewardInboxEntryModel> Rewards
	{
		get
		{
			if (_eventManager != null)
			{
				// Cleared before each pass, so HasRewards turns false again once no matching
				// reward remains. The shared _hasRewardsOrHistory flag is only ever set to true
				// here.
				_hasRewards = false;
				foreach (var reward in _eventManager.UnclaimedRewards)
				{
					// Only these five inbox item types appear in the lobby's rewards section. Any
					// other unclaimed reward is skipped.
					if (reward.ItemType == RewardInboxItemType.TournamentFirst ||
					    reward.ItemType == RewardInboxItemType.SitAndGoFirst || 
					    reward.ItemType == RewardInboxItemType.TournamentPerfect ||
					    reward.ItemType == RewardInboxItemType.TournamentTenCaptures || 
					    reward.ItemType == RewardInboxItemType.TournamentTopLines)
					{
						_hasRewardsOrHistory = true;
						_hasRewards = true;
						yield return reward;
					}
				}
				RaisePropertyChanged("HasRewardsOrHistory", HasRewardsOrHistory);
				RaisePropertyChanged("HasRewards", HasRewards);
			}
		}
	}

	public IEnumerable<SitAndGoPlayerModel> CompletedFastPlays
	{
		get
		{
			if (_fastPlayManager != null)
			{
				foreach (SitAndGoPlayerModel fastPlay in _fastPlayManager.RecentEntries)
				{
					if (fastPlay.Status == SitAndGoStatus.Finished)
					{
						// Any finished entry marks history as present, even one from outside the
						// season. Only entries whose EntryDate lies within the active season's
						// dates, both ends included, are yielded, and none are yielded when there
						// is no active season.
						_hasRewardsOrHistory = true; 
						if (_tournamentManager != null && _tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null)
						{
							if (fastPlay.EntryDate >= _tournamentManager.ActiveSeason.Season.StartDate && fastPlay.EntryDate <= _tournamentManager.ActiveSeason.Season.EndDate)
							{
								yield return fastPlay;
							}
						}
 					}
				} 
				RaisePropertyChanged("HasRewardsOrHistory", HasRewardsOrHistory);
			} 
		}
	}
	
	public IEnumerable<TournamentHistoryModel> CompletedTournaments
	{
		get
		{
			if (_tournamentManager != null)
			{
				foreach(TournamentHistoryModel tournament in _tournamentManager.TournamentHistory.NullSafeEnumerable())
				{
					// As with fast plays, a Final tournament sets the history flag even when its
					// Start falls outside the active season and so is not yielded.
					if (tournament.TournamentMetadata.Status == TournamentStatus.Final)
					{
						_hasRewardsOrHistory = true; 
						if (_tournamentManager.ActiveSeason != null && _tournamentManager.ActiveSeason.Season != null)
						{
							if (tournament.TournamentMetadata.Start >= _tournamentManager.ActiveSeason.Season.StartDate && 
							    tournament.TournamentMetadata.Start <= _tournamentManager.ActiveSeason.Season.EndDate && 
							    tournament.TournamentMetadata.Start <= _tournamentManager.ActiveSeason.Season.EndDate)
							{ 
								yield return tournament;
							}
						}
					}
				} 
				RaisePropertyChanged("HasRewardsOrHistory", HasRewardsOrHistory);
			} 
		}
	}

	#endregion
	
	#region Pending Events
	public bool HasPending
	{
		get { return _hasPending; }
	}
	
	public IEnumerable<ClientTournamentDto> EnteredTournaments
	{ 
		get
		{
			foreach(GameInfoDto tournament in _gamesManager.GameSummaries)
			{
				// A game summary counts as pending only when it belongs to a tournament and that
				// game is over. Its tournament is then listed until the tournament's End has
				// passed, and a null End keeps it listed.
				if (tournament.TournamentId != null && tournament.IsGameOver)
				{
					// There is one lookup and one yield per matching game summary. A tournament
					// that appears in several summaries is yielded once for each of them.
					ClientTournamentDto dto = _tournamentManager.GetDto( tournament.TournamentId);
					if (dto != null && dto.TournamentMetadata != null)
					{
						if (dto.TournamentMetadata.End != null)
						{
							if (dto.TournamentMetadata.End.Value <= NetworkService.ApproximateServerTime)
							{
								continue;
							}
 						}
						_hasPending = true; 
						yield return dto;
					}
				}
			}
			RaisePropertyChanged("HasPending", HasPending);
		}
	}
	
	public IEnumerable<SitAndGoPlayerModel> EnteredFastPlays
	{
		get
		{
			foreach(var fastPlay in _fastPlayManager.RecentEntries)
			{
				if (fastPlay.Status == SitAndGoStatus.Active)
				{ 
					// _hasPending is shared with EnteredTournaments, so either list having an
					// entry makes HasPending true.
					_hasPending = true; 
					yield return fastPlay;
				}
			}
			RaisePropertyChanged("HasPending", HasPending);
		}
	}
	
	#endregion

	#region Stats


	public string Trophies
	{
		get
		{
			if (_tournamentManager != null &&
				_tournamentManager.ActiveSeason != null &&
				_tournamentManager.ActiveSeason.Player != null)
			{ 
				return _tournamentManager.ActiveSeason.Player.TotalRewards.ToString();
			}
			// "--" stands in for each stat while no season player data is loaded.
			return "--";
		}
	}

	public string AvgScore
	{
		get
		{
			if (_tournamentManager != null &&
				_tournamentManager.ActiveSeason != null &&
				_tournamentManager.ActiveSeason.Player != null)
			{ 
				// The cast drops any fraction, so an average of 87.9 is shown as "87".
				return ((int)_tournamentManager.ActiveSeason.Player.AverageScore).ToString();
			}
			return "--";
		}
	}

	public string GamesPlayed
	{
		get
		{
			if (_tournamentManager != null && 
				_tournamentManager.ActiveSeason != null && 
				_tournamentManager.ActiveSeason.Player != null)
			{ 
				return _tournamentManager.ActiveSeason.Player.TotalEntries.ToString();
			}
			return "--";
		}
	}
	#endregion

	#region Button Delegates
	
	public void ClaimPrize()
	{
		// HasRewards is only current after the Rewards list has been enumerated. Before that, the
		// button does nothing.
		if(HasRewards && _rewardsSection != null)
		{
			_rewardsSection.BeginScroll(false); 
		}
	}

	public void SeasonLeaderboard()
	{
		if (_tournamentManager != null)
		{
			// The flag is set before the scene loads. The callback then configures the loaded view
			// model for tournament seasons and pushes it onto the root view stack.
			_tournamentManager.HasOpenedSeasonLeaderboardMenu = true;

			CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel((SeasonsLeaderboardViewModel vm) =>
			{
				vm.SeasonDisplayType = SeasonsLeaderboardViewModel.SeasonType.Tournament;
				CommonServiceFactory.GetService<RootViewStack>().Push(vm);
			});
		}
	}

	#endregion
}
