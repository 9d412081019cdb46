/*
 * Keeps a cache of Tournament controllers keyed by tournament id and the list of active
 * tournaments fetched from the server, and sends the UI to the tournament, leaderboard and
 * standings views once that list has arrived. Start registers the service and waits until services
 * are initialized and the user can play. It then requests tournaments, seasons and history, and
 * subscribes to push invites, deep links and logins, each of which requests again.
 * UpdateTournaments clears _tournamentsReady and queues the requests, and OnTournamentsReceived
 * refreshes controllers and the active list before setting it again; the navigation methods do
 * nothing while it is false. OnSeasonsReceived rebuilds the season map and picks the season whose
 * window contains the approximate server time.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Networking;
using Game = Dice.Client.Modules.Game.Game;

using TorneVik.Common.TournamentSeasons;

namespace Dice.Client
{
	/// <summary>
	/// Handles creating tournaments and getting current tournament history.
	/// </summary>
	[RegisteredSingleton]
	public class TournamentManager : PropertyNotifyingMonoBehaviour
	{
		/// <summary>
		/// Compared against TimeSpan.TotalMinutes in UpdateTournaments, which is what makes the
		/// unit minutes.
		/// </summary>
		private const long UpdateTimer = 30; // Minutes

		public bool TournamentIsConfirmed {get; set;}

		/// <summary>
		/// Entries are added by GetController and OnTournamentsReceived and never removed here, so
		/// the lookups that scan this map cover every tournament id seen so far, not just the
		/// latest active list.
		/// </summary>
		private Dictionary<string, Tournament> _controllers = new Dictionary<string, Tournament>();

		private Tournament _controller = null;

		private bool _isUpdating;
		private DateTime _lastUpdated;

		/// <summary>
		/// False from the moment a tournament request is sent until its response has been handled,
		/// whatever the outcome.
		/// </summary>
		private bool _tournamentsReady = false;

		private ClientTournamentDto _cTournament
		{
			get ;
			set ;
		}
		public ClientTournamentDto CurrentTournament
		{
			get{
				return _cTournament;
			}
		}
		private ClientTournamentDto _cHistory
		{
			get ;
			set ;
		}
		public ClientTournamentDto CurrentHistory
		{
			get{
				return _cHistory;
			}
			set{
				_cHistory = value;
			}
		}
		private Game _cGame
		{
			get ;
			set ;
		}
		public Game CurrentGame
		{
			get{
				return _cGame;
			}
			set{
				_cGame = value;
			}
		}
		private List<TournamentHistoryModel> _tournamentHistory;
		public List<TournamentHistoryModel> TournamentHistory
		{
			get{
				return _tournamentHistory;
			}
		}
		/// <summary>
		/// Null until the first successful tournaments response; after that it is replaced with a
		/// new list rather than edited in place.
		/// </summary>
		private List<ClientTournamentDto> _activeTournaments;
		public List<ClientTournamentDto> ActiveTournaments
		{
			get{
				return _activeTournaments;
			}
		}
		public bool isUpdating
		{
			get{
				return _isUpdating;
			}
		}

		private bool _seasonsEnabled;

		public bool SeasonsEnabled {
			get { return _seasonsEnabled; }
		}

		private TournamentSeasonDto _activeSeason;

		public TournamentSeasonDto ActiveSeason {
			get { return _activeSeason; }
		}

		/// <summary>
		/// Null when there is no active season or the season DTO carries no Season.
		/// </summary>
		public string ActiveSeasonCommodity { 
			get { return ActiveSeason != null && ActiveSeason.Season != null ? ActiveSeason.Season.TrackedCommodityKey : null; }
		}

		/// <summary>
		/// Keyed by season key; cleared and refilled on every successful seasons response.
		/// </summary>
		private Dictionary<string, TournamentSeasonDto> _seasons = new Dictionary<string, TournamentSeasonDto>();

		private bool _finishedRetrievingSeasons;

		public bool FinishedRetrievingSeasons
		{
			get { return _finishedRetrievingSeasons; }
		}

		private IEnumerator Start()
		{
			CommonServiceFactory.Register(this);
			var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
			// WaitWhile resumes only when both conditions hold: services are initialized and
			// authentication reports ready to play.
			yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
			// Must be set before UpdateTournaments, because FetchSeasons only queues a seasons
			// request while this is true.
			_seasonsEnabled = true;
			UpdateTournaments(true);
			GetTournamentHistory();

			// The forced update runs before the coroutine starts, so _tournamentsReady is already
			// false and the invite waits for this fresh list rather than an older one.
			TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>((evt) =>
			{
				if (evt.Message.Type == PushMessageType.TournamentInvite || evt.Message.Type == PushMessageType.PremiumTournamentInvite)
				{
					if (evt.Message.Params != null)
					{
						UpdateTournaments(true);
                        object inviteId = null;
                        if (evt.Message.Params.TryGetValue("TournamentId", out inviteId))
                        {
                            StartCoroutine(HandleTournamentInvitePushNotification(inviteId));
                        }
					}
				}
			});

			TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>((evt) =>
			{
				// Expects host "game" and path /tournament/enter, with the path compared
				// case-insensitively; a tournamentid parameter takes precedence over
				// tournamenttype.
				if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/tournament/enter", StringComparison.OrdinalIgnoreCase))
				{
					var tournamentType = string.Empty;
					var tournamentId = string.Empty;

				    if (evt.QueryParameters.TryGetValue("tournamentid", out tournamentId))
				    {
                        // Unlike the push path this does not wait: if tournaments are not ready
                        // yet, the call returns false and nothing opens.
                        CommonServiceFactory.GetService<TournamentManager>().EnterTournamentDetails(tournamentId);
				    }
					else if (evt.QueryParameters.TryGetValue("tournamenttype", out tournamentType))
					{
						// Only type "1" is handled. GetFreeDaily returns null when no free daily
						// is listed, and then nothing is entered.
						if (tournamentType == "1")
						{
							var dto = GetFreeDaily();
							if (dto != null)
							{
								EnterTournament(dto.TournamentMetadata.Id, StartContext.TournamentDeepLink);
							}
						}
					}
				}
			});

			// A new login refetches both the active tournaments and the history, ignoring the
			// 30-minute throttle.
			TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt)=>
			{
				UpdateTournaments(true);
				GetTournamentHistory();
			});


			yield return null;
		}

		/// <summary>
		/// Rechecks readiness each frame, then opens the details; the push parameter is an object
		/// and is turned into an id with ToString.
		/// </summary>
		private IEnumerator HandleTournamentInvitePushNotification(object inviteId)
		{
			yield return new WaitWhile(()=> !TournamentsReady);
			EnterTournamentDetails(inviteId.ToString());
		}	

		/// <summary>
		/// Gets the active Daily tournaments 
		/// </summary>
		public IEnumerable<ClientTournamentDto> DailyTournaments
		{
			// Only enterable Daily tournaments, earliest start first; the query runs against
			// whichever list ActiveTournaments held when the property was read.
			get
			{
				return ActiveTournaments
					.Where(tournament => tournament.TournamentMetadata.Type == TournamentType.Daily && tournament.IsEnterable)
					.OrderBy(tournament => tournament.TournamentMetadata.Start);
			}
		}

		/// <summary>
		/// Gets the active Premium tournaments
		/// </summary>
		public IEnumerable<ClientTournamentDto> PremiumTournaments
		{
			get
			{
				return ActiveTournaments
					.Where(tournament => tournament.TournamentMetadata.Type == TournamentType.Premium && tournament.IsEnterable)
						.OrderBy(tournament => tournament.TournamentMetadata.Start);
			}
		}		

		/// <summary>
		/// Creates a controller for an unknown id, so the returned Dto can be null for a tournament
		/// not yet received.
		/// </summary>
		public ClientTournamentDto GetDto(string tournamentId, Action<ClientTournamentDto> callback = null)
		{
			return GetController(tournamentId, callback).Dto;			
		}

        public static bool IsFreeDaily(Tournament tournament)
        {
			ClientTournamentDto dto = tournament.Dto;
            // A tournament counts as a free daily when its Dto exists, it is a Daily, it can be
            // entered and it has no entry cost at all.
            return dto != null && dto.TournamentMetadata.Type == TournamentType.Daily && dto.IsEnterable && dto.TournamentMetadata.EntryCost == null;
        }

        public void EnterTournament(string tournamentId, StartContext startContext)
        {
            // An unknown id gets a new controller here rather than an error.
            var controller = GetController(tournamentId, callback: default);
            controller.EnterTournament(startContext, false);
        }

        public void EnterTournamentWithIncentivizedVideoOverride(string tournamentId, StartContext startContext)
        {
            var controller = GetController(tournamentId, callback: default);
            // The true flag is the only difference from EnterTournament.
            controller.EnterTournament(startContext, true);
        }

        /// <summary>
        /// Updates all the tournaments if not updated within the last 30 minutes
        /// </summary>
        public void UpdateTournaments(bool force)
		{
			// The first call (no list yet) and forced calls skip the throttle and always send.
			if (ActiveTournaments != null && !force)
			{
				// A non-forced call within 30 minutes of the last update, or while a request is in
				// flight, returns here and leaves TournamentsReady as it is; the request in flight
				// sets it when its response arrives.
				TimeSpan ts = NetworkService.ApproximateServerTime - _lastUpdated;
				// Example: with the last send at 12:00, a non-forced call at 12:20 gives 20
				// minutes, which is 30 or less, and returns; at 12:31 it sends again.
				if (ts.TotalMinutes <= TournamentManager.UpdateTimer || _isUpdating)
                {
                    return;
                }
            }
			// Cleared only when a request is sent, so TournamentsReady is false from here until
			// OnTournamentsReceived runs; screens that check it, and pending push invites, wait on
			// that callback.
			_tournamentsReady = false;
            // The timestamp is taken when the request is sent, not when the response arrives.
            _lastUpdated = NetworkService.ApproximateServerTime;
            _isUpdating = true;
			// Asks for Daily tournaments with a count of 1 and Premium with a count of 5.
			var request = new List<TournamentRequestHolder> {
				new TournamentRequestHolder(TournamentType.Daily, TournamentSubType.None, 1),
				new TournamentRequestHolder(TournamentType.Premium, TournamentSubType.None, 5)
			};
			var networkRequst = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournaments(request, OnTournamentsReceived);			
			// The seasons request is queued ahead of the tournaments request and has its own
			// callback, so the two results are handled independently.
			FetchSeasons();
			NetworkService.QueueNetworkRequest(networkRequst);         
		}

		private void FetchSeasons() {            
			if (SeasonsEnabled) {
				var networkRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournamentSeasons(OnSeasonsReceived);
				NetworkService.QueueNetworkRequest(networkRequest);
			}
		}

		public TournamentSeasonDto GetSeasonDto(string seasonKey) {
			TournamentSeasonDto dto;
			// An unknown key leaves dto at its default, so the method returns null.
			_seasons.TryGetValue(seasonKey, out dto);
			return dto;
		}

		/// <summary>
		/// Looks the id up first so each tournament keeps a single controller; when a callback is
		/// given it is called straight away with the current Dto, which may still be null.
		/// </summary>
		private Tournament GetController(string tournamentId, Action<ClientTournamentDto> callback = null)
		{
			Tournament controller;
			_controllers.TryGetValue(tournamentId, out controller);
			if (controller == null)
			{
				controller = new Tournament(tournamentId, callback);
				_controllers.Add(tournamentId, controller);
			}
			if (callback != null)
			{
				callback(controller.Dto);
			}
			return controller;
		}

		/// <summary>
		/// Fetch a page of leaderboard entries for a tournament
		/// </summary>
		public void FetchLeaderboardEntries(string id, LeaderboardType leaderboardType, long i, int fetch_size, Action<List<LeaderboardUserInfoEntry>> leaderboardListener, Action<List<PlayerEntry>> inviteListener)
		{
			GetController(id).FetchLeaderboardEntries(leaderboardType, i, fetch_size, leaderboardListener, inviteListener);
		}

		/// <summary>
		/// Fetch the leaderboard entry results around a user's tournament score
		/// </summary>
		public void FetchNearbyLeaderboardEntries(string id, LeaderboardType leaderboardType, Action<List<LeaderboardUserInfoEntry>> aroundUserListener)
		{
			GetController(id).FetchNearbyLeaderboardEntries(leaderboardType, aroundUserListener);
		}

		public void FetchTournament(string tournamentId){
			Action OnError = ()=>
			{
				var e = new AlertEvent()
				{
					Title = LocalizationManager.GetString("TournamentFetchErrorTitle", "Tournament Loading Error", "Shown as the title of a popup message when fetching a tournament fails"),
					Message = LocalizationManager.GetString("TournamentFetchErrorMessage", "Error loading tournament.", "Shown as the message of a popup when fetching a tournament fails")
				};
				TorneVik.Client.Services.DomainEvents.Raise<AlertEvent>(e);
			};

			// Passes no success handler; a failure shows a localized alert through the domain
			// events.
			GetController(tournamentId).UpdateController(null, OnError);
		}

		public ClientTournamentDto GetCurrentTournament(TournamentType type)
		{
			// Returns the first enterable match in dictionary enumeration order; controllers with
			// no Dto yet are skipped.
			foreach (var keyValuePair in _controllers)
			{
				ClientTournamentDto dto = keyValuePair.Value.Dto;
				if (dto != null && type == dto.TournamentMetadata.Type && dto.IsEnterable)
				{
					return dto;
				}
			}

			return null;
		}

		// Returns the earliest tournament of the given type that has not started yet
		public ClientTournamentDto GetNextEnterableTournament(TournamentType type)
		{
			// A new list is built, so sorting it leaves the controller map untouched.
			List<ClientTournamentDto> tournamentsOfType = GetTournamentsOfType(type);
			// Sort in ascending order
			tournamentsOfType.Sort((x, y) => x.TournamentMetadata.Start.CompareTo(y.TournamentMetadata.Start));
			DateTime currentTime = NetworkService.ApproximateServerTime;
			foreach (ClientTournamentDto tournament in tournamentsOfType)
			{
				// Only tournaments starting strictly after server time qualify; with starts at
				// 10:00 and 14:00 and the time 12:00, the 14:00 one is returned.
				if (tournament.TournamentMetadata.Start > currentTime)
				{
					return tournament;
				}
			}

			return null;
		}

		private List<ClientTournamentDto> GetTournamentsOfType(TournamentType type)
		{
			List<ClientTournamentDto> tournaments = new List<ClientTournamentDto>();
			foreach (var keyValuePair in _controllers)
			{
				ClientTournamentDto dto = keyValuePair.Value.Dto;
				if (dto != null && type == dto.TournamentMetadata.Type)
				{
					tournaments.Add(dto);
				}
			}
			return tournaments;
		}

		public void GetTournamentHistory(){
			var networkRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournamentHistory((response)=>{

				// On error the previous history list is kept; a null history in a successful
				// response also leaves it unchanged.
				if(response.Error == null && response.Data.TournamentHistory != null){
					_tournamentHistory = new List<TournamentHistoryModel>(response.Data.TournamentHistory);
				}

				if(response.Error != null)
				{
					var e = new AlertEvent()
					{
						Title = LocalizationManager.GetString("TournamentHistoryFetchErrorTitle", "Tournament History Fetch Error", "Shown as the title of a popup message when fetching tournament history fails"),
						Message = LocalizationManager.GetString("TournamentHistoryFetchErrorMessage", "There was an error fetching tournament history.", "Shown as the message of a popup when fetching tournament history fails")
					};
					TorneVik.Client.Services.DomainEvents.Raise<AlertEvent>(e);
				}

				// Raised whether the fetch succeeded or failed, so listeners refresh in both
				// cases.
				RaisePropertyChanged("History");
			});

			NetworkService.QueueNetworkRequest(networkRequest);
		}

		public void Invite(string tournamentId, List<int> ids)
		{
			GetController(tournamentId).Invite(ids);
		}


		public ClientTournamentDto GetFreeDaily(){

			// Null or empty list returns null; otherwise the first free daily in server order is
			// returned.
			if (!ActiveTournaments.IsNullOrEmpty())
			{
				foreach (ClientTournamentDto tournament in ActiveTournaments)
				{
					if (tournament.IsFreeDaily())
					{
						return tournament;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Check to see if the tournament list has been received
		/// </summary>
		/// <returns>True, if tournaments are ready.</returns>
		public bool TournamentsReady{
			get{
				return _tournamentsReady;
			}
		}


		public void EnterLeaderboards(ClientTournamentDto currentDto)
		{
			// Does nothing while a tournament request is outstanding.
			if (TournamentsReady){
				_cTournament = currentDto;
				CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().TournamentLeaderboardView, false, true);
			}
		}

		/// <summary>
		/// Returns true only when the view was pushed; an unknown id gets a new controller with no
		/// Dto yet, so it returns false.
		/// </summary>
		public bool EnterTournamentDetails(string tournamentId)
		{
			var pushed = false;
			if (TournamentsReady) {
				var controller = GetController(tournamentId);
				if (controller != null && controller.Dto != null)
				{
					_cTournament = controller.Dto;
					CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().TournamentView, false, true);
					pushed = true;
				}			
			}
			return pushed;
		}

		public void EnterTournamentDetails(ClientTournamentDto tournament)
		{
			if (TournamentsReady) {
				_cTournament = tournament;
				CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().TournamentView, false, true);
			}
		}

		/// <summary>
		/// Replaces the top view with the standings instead of pushing onto the stack.
		/// </summary>
		public void SwapToTournamentStandings(ClientTournamentDto history, Game game)
		{
			if (TournamentsReady) 
			{
				_cGame = game;
				_cHistory = history;
				CommonServiceFactory.GetService<RootViewStack>().Swap(CommonServiceFactory.GetService<Views>().StandingsView, false, true);
			}
		}
		public void EnterTournamentStandings(ClientTournamentDto history, Game game)
		{
			if (TournamentsReady) {
				_cGame = game;
				_cHistory = history;
				RootViewStack stack = CommonServiceFactory.GetService<RootViewStack>();
				StandingsViewModel model = CommonServiceFactory.GetService<Views>().StandingsView;
				// The standings view is removed first and then pushed again so that it ends up on
				// top.
				if (model != null)
				{
					stack.Remove(model, false);
					stack.Push(model, false, true);						
				}
			}
		}

		/// <summary>
		/// Debug command that logs each cached id with its name, or "Unknown" when no metadata has
		/// been received.
		/// </summary>
		[CommandHandler(Name = "logtournaments", Description = "Log basic info about all available tournaments")]
		public void LogTournaments()
		{
			foreach (var keyValuePair in _controllers)
			{
				var name = keyValuePair.Value.Dto != null && keyValuePair.Value.Dto.TournamentMetadata != null
					? keyValuePair.Value.Dto.TournamentMetadata.Name
					: "Unknown";
				Debug.Log("Tournament id " + keyValuePair.Key + " = " + name);
			}
		}

		public int GetTournamentCostQuantity(ClientTournamentDto dto)
		{
			// Zero for tournaments with no entry cost or when the player has a free entry;
			// otherwise the player's cost quantity, cast to int.
			if (dto.TournamentMetadata.EntryCost == null || dto.HasFreeEntry())
            {
                return 0;
            }

            return (int)dto.GetMyEntryCost().Quantity;
        }

		private void OnTournamentsReceived(Response<TournamentResponseModel> response)
		{
			// A failed or empty response leaves the controllers and the active list untouched.
			if (response.Error == null && response.Data != null && !response.Data.ActiveTournaments.IsNullOrEmpty())
			{
				// Go round the response and update any tournament which has already been pulled
				// However, do not clear the full list in one go to ensure that controllers hold references 
				//  to data from the same instance as the list, in case an event is triggered immediately afterwards
				foreach (TournamentModel model in response.Data.ActiveTournaments)
				{
					var clientTournamentDto = new ClientTournamentDto(model);
					// Only the DTOs given to controllers get LastUpdated; the active list below is
					// built from separate ClientTournamentDto instances created from the same
					// models.
					clientTournamentDto.LastUpdated = NetworkService.ApproximateServerTime;
					Tournament controller;
					_controllers.TryGetValue(clientTournamentDto.TournamentMetadata.Id, out controller);
					if (controller != null)
					{
						// Existing controllers receive the new DTO in place, so references to the
						// controller stay valid.
						GetController(clientTournamentDto.TournamentMetadata.Id).Dto = clientTournamentDto;
					}
					else
					{
						_controllers.Add(clientTournamentDto.TournamentMetadata.Id, new Tournament(clientTournamentDto));
					}
				}

				if (response.Data.ActiveTournaments == null)
				{
					_activeTournaments?.Clear();
				}
				else
				{
					var newTournaments = new List<ClientTournamentDto>(response.Data.ActiveTournaments.Count);
					foreach (TournamentModel model in response.Data.ActiveTournaments)
					{
						var clientTournamentDto = new ClientTournamentDto(model);
						newTournaments.Add(clientTournamentDto);
					}
					_activeTournaments = newTournaments;
				}

				RaisePropertyChanged("Tournaments");
			}
			// Cleared on every response, including failures, so code waiting on TournamentsReady
			// and later updates are not left waiting.
			_isUpdating = false;
			_tournamentsReady = true;
		}

		private void OnSeasonsReceived(Response<TournamentSeasonsResponse> response) {
			// On error the previous seasons and active season are kept and only a warning is
			// logged.
			if (response.Error == null) {
				_seasons.Clear();
				_activeSeason = null;
				if (response.Data.ActiveSeasons != null) {
					foreach (var dto in response.Data.ActiveSeasons) {
						_seasons.Set(dto.Season.SeasonKey, dto);
						// Loads the season's commodity icon asynchronously and adds the last
						// texture returned as a sprite under the commodity key.
						StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetCommunityEventCurrency(dto.Season.TrackedCommodityKey, (textures) => {
							if (textures != null && textures.Length > 0) {
								CommonServiceFactory.GetService<CommoditySpritesheetBuilder>().AddSprite(textures[textures.Length - 1], dto.Season.TrackedCommodityKey);
							}
						}));
						// Both bounds are strict. If several seasons contain the current time, the
						// last one in response order becomes active.
						if (dto.Season.StartDate < NetworkService.ApproximateServerTime && dto.Season.EndDate > NetworkService.ApproximateServerTime) {
							_activeSeason = dto;
						}
					}       
					// Set only when the response included a season list, even an empty one.
					_finishedRetrievingSeasons = true;
				}
				RaisePropertyChanged("Seasons");
			} else {
				Debug.LogWarning(response.Error.Message);
			}
		}

	    public bool HasOpenedSeasonLeaderboardMenu { get; set; }
	    public bool HasOpenedRankedPlayLeaderboardMenu { get; set; }
    }

	/// <summary>
	/// One entry of a tournaments request: the type, subtype and count sent for that type.
	/// </summary>
	public class TournamentRequestHolder
	{
		public TournamentRequestHolder(TournamentType type, TournamentSubType subtype, Int32 count)
		{
			this.Type = type;
			this.Subtype = subtype;
			this.Count = count;
		}

		public TournamentType Type{get; set;}
		public TournamentSubType Subtype{get; set;}
		public Int32 Count{get; set;}
	}
}
