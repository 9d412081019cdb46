/*
 * Holds the client's sit-and-go tournament state: the list of tiers and the player's recent
 * entries. Both are kept in dictionaries and cached on disk, refreshed over the network, and used
 * to move between the details, standings, leaderboard and game board views. Start registers the
 * service, waits until services and authentication are ready, and loads both caches. Each cache
 * load then asks the network for fresh data, and push and deep-link handlers are hooked up. Every
 * response goes through a HandleGet method that rebuilds its dictionary and raises a property
 * change. The ready flag turns true only after a recent-entries response succeeds, and the
 * navigation methods check it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RentaFen;
using TorneVik.Dice.Common;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Client.Services;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Localization;

[RegisteredSingleton]
public class FastPlayManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the last recent-entries version. It is read in Start and rewritten
    /// whenever a recent-entries response carries a non-null Version.
    /// </summary>
    private const string _recentPlayerEntriesVerisonPrefsKey = "RecentPlayerEntries.Version";
	/// <summary>
	/// Filled by OnGetStats when StatsManager.FetchStatsAndXp calls back.
	/// </summary>
	private StatsResponse _stats;
	/// <summary>
	/// False at startup and after UpdateAll, and set true only when a recent-entries request
	/// succeeds. While false, the Enter and Swap navigation methods do nothing.
	/// </summary>
	private bool _fastPlayReady = false;
	private string _recentPlayerEntriesVerison;

	/// <summary>
	/// Tiers keyed by TierMetadata.TierId. They are rebuilt wholesale on each tier response, and a
	/// later tier with the same id overwrites an earlier one.
	/// </summary>
	private Dictionary<int, SitAndGoTierModel> _SitAndGoTiers = new Dictionary<int, SitAndGoTierModel>();
	/// <summary>
	/// Recent entries keyed by RoomId. They are cleared and refilled on each applied response, so
	/// entries missing from the newest data are dropped.
	/// </summary>
	private Dictionary<string, SitAndGoPlayerModel> _recentPlayerEntries = new Dictionary<string, SitAndGoPlayerModel>();

	/// <summary>
	/// The tier the details, standings or leaderboard view works on. It is set by the Enter and
	/// Swap methods, and it is null after a standings entry whose tier is not in _SitAndGoTiers.
	/// </summary>
	private SitAndGoTierModel _currentFastPlay;

    private string CachedFastPlayFilename
    {
        get { return Path.Combine(IOUtility.PersistentDataPath, "FastPlay-v2.dat"); }
    }
    private string CachedRecentPlayerEntriesFilename
    {
        get { return Path.Combine(IOUtility.PersistentDataPath, "RecentPlayerEntries-v2.dat"); }
    }

    public SitAndGoTierModel CurrentFastPlay
    {
        get { return _currentFastPlay; }
    }

    /// <summary>
    /// The entry shown by the standings view, set together with _currentFastPlay when entering or
    /// swapping to standings.
    /// </summary>
    private SitAndGoPlayerModel _currentStandings;
	public SitAndGoPlayerModel CurrentStandings
	{
		get { return _currentStandings; }
		set { _currentStandings = value; }
	}

	/// <summary>
	/// Runs as a coroutine. Registration comes before the wait, so other code can resolve this
	/// service at once even though the data loads later.
	/// </summary>
	private IEnumerator Start()
	{
        CommonServiceFactory.Register<FastPlayManager>(this);

        _recentPlayerEntriesVerison = PlayerPrefs.GetString(_recentPlayerEntriesVerisonPrefsKey, null);

        AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		// Polls each frame until the services are initialized and the user is ready to play. The
		// cache loads and requests below need both.
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

        // Both loads finish asynchronously. Each callback starts a network refresh whether or not
        // a cache file was found.
        LoadCachedFastPlay();
        LoadCachedRecentPlayerEntries();
        GetPlayerStats();

        // Acts only on sit-and-go result pushes that opened the app and carry Params. It forces a
        // full refresh, then opens the standings for the pushed room.
        DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>(evt =>
        {
            if (evt.IsFromAppOpen)
            {
                if (evt.Message.Type == PushMessageType.SitAndGoResults && evt.Message.Params != null)
                {
                    // UpdateAll clears the ready flag first. This makes
                    // HandleFastPlayPushNotification wait for the refreshed entries, so a room
                    // that is new in this push can be found.
                    UpdateAll(true);

                    object roomId = null;
                    if (evt.Message.Params.TryGetValue("roomId", out roomId))
                    {
                        StartCoroutine(HandleFastPlayPushNotification(roomId));
                    }
                }
            }
        });
        // Handles two case-insensitive paths on host "game". "open" shows the tier's details,
        // while "enter" buys into the tier at once. A link without a tierid query parameter does
        // nothing.
        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
        {
            if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/fastPlay/open", StringComparison.InvariantCultureIgnoreCase))
            {
                string tierIdString;
                if (evt.QueryParameters.TryGetValue("tierid", out tierIdString))
                {
                    int tierId = 0;
                    if (!int.TryParse(tierIdString, out tierId))
                    {
                        Debug.LogWarning("FastPlay tierId in deeplink couldn't be parsed as a number");
                        return;
                    }

                    SitAndGoTierModel model = GetModelForTierId(tierId);
                    if (model == null)
                    {
                        Debug.LogWarning("Deeplink requested for tier that doesn't exist");
                        return;
                    }

                    // Returns without effect if the ready flag is still false, so an "open" link
                    // that arrives before the first entries response is dropped.
                    EnterFastPlayDetails(model);
                }
            }
            else if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/fastPlay/enter", StringComparison.InvariantCultureIgnoreCase))
            {
                string tierIdString;
                if (evt.QueryParameters.TryGetValue("tierid", out tierIdString))
                {
                    int tierId = 0;
                    if (!int.TryParse(tierIdString, out tierId))
                    {
                        Debug.LogWarning("FastPlay tierId in deeplink couldn't be parsed as a number");
                        return;
                    }

                    SitAndGoTierModel model = GetModelForTierId(tierId);
                    // TierMetadata is dereferenced for the tier id below, so a model without it is
                    // treated like a missing tier.
                    if (model == null || model.TierMetadata == null)
                    {
                        Debug.LogWarning("Deeplink requested for tier that doesn't exist");
                        return;
                    }

                    // Uses the tier's next entry quantity and commodity key as the expected cost.
                    // CreateFastPlayGame checks these against local inventory before sending
                    // anything.
                    CreateFastPlayGame(model.TierMetadata.TierId, model.NextEntryCommodityQuantity, model.NextEntryCommodityKey, StartContext.Deeplink);
                }
            }
        });
    }

    /// <summary>
    /// Waits until the ready flag is set. Params values are objects, so the room id is converted
    /// with ToString for the dictionary lookup.
    /// </summary>
    private IEnumerator HandleFastPlayPushNotification(object roomId)
    {
        yield return new WaitWhile(() => !FastPlayReady);

        SitAndGoPlayerModel room = GetModelForRoomId(roomId.ToString());
        if (room != null)
        {
            EnterFastPlayStandings(room);
        }
        else
        {
            Debug.LogWarning("RoomId [" + roomId + "] not found!");
        }
    }

    /// <summary>
    /// Starts three independent requests. The ready flag stays false until the entries request
    /// succeeds, and if that request fails it stays false until a later success.
    /// </summary>
    private void UpdateAll(bool forceUpdate)
    {
        _fastPlayReady = false;
        UpdateFastPlay();
        GetRecentPlayerEntries(null, forceUpdate);
        GetPlayerStats();
    }

	public bool FastPlayReady
	{
		get{ return _fastPlayReady; }
	}

	/// <summary>
	/// Enumerates the live dictionary lazily. A response handler that clears it during a caller's
	/// enumeration makes MoveNext throw InvalidOperationException.
	/// </summary>
	public IEnumerable<SitAndGoTierModel> FastPlayTiers
	{
		get
		{
			Dictionary<int, SitAndGoTierModel>.ValueCollection.Enumerator enumerator = _SitAndGoTiers.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				yield return enumerator.Current;
			}
			enumerator.Dispose();
		}
	}

	/// <summary>
	/// Returns null for an unknown tier id.
	/// </summary>
	public SitAndGoTierModel GetModelForTierId(int tierId)
	{
		SitAndGoTierModel model = null;
		if (_SitAndGoTiers.TryGetValue(tierId, out model))
		{
			return model;
		}
		return null;
	}

    /// <summary>
    /// Returns null for a null, empty or unknown room id. Only the null or empty case logs a
    /// warning.
    /// </summary>
    public SitAndGoPlayerModel GetModelForRoomId(string roomId)
    {
        SitAndGoPlayerModel model = null;
        if (!string.IsNullOrEmpty(roomId))
        {
            _recentPlayerEntries.TryGetValue(roomId, out model);
        }
        else
        {
            Debug.LogWarning("Empty roomId passed to GetModelForRoomId - ignoring");
        }

        return model;
    }

	public IEnumerable<SitAndGoPlayerModel> RecentEntries
	{
		get
		{
			var enumerator = _recentPlayerEntries.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				yield return enumerator.Current;
			}
			enumerator.Dispose();
		}
	}

	/// <summary>
	/// Returns null when there are no tiers. Ties keep the first tier found in dictionary order:
	/// with grand prizes 100, 500 and 500, the first 500 tier wins, because the comparison is
	/// strictly less-than. Every tier needs non-null TierMetadata.
	/// </summary>
	public SitAndGoTierModel GetLobbyEntryTier()
	{
		// Determine highest payout tier
		
		SitAndGoTierModel highestTier = null;
		List<SitAndGoTierModel> tiers = new List<SitAndGoTierModel>(_SitAndGoTiers.Values);
	
		if (tiers != null && tiers.Count > 0)
		{
			foreach (var sag in tiers)
			{
				if (highestTier == null || highestTier.TierMetadata.GetGrandPrizeQuantity() < sag.TierMetadata.GetGrandPrizeQuantity())
				{
					highestTier = sag;
				}
			}
		}
		
		return highestTier;
	}

    /// <summary>
    /// Shows cached tiers right away when the file exists, then refreshes from the server in either
    /// case.
    /// </summary>
    private void LoadCachedFastPlay()
    {
        LocalStorage.GetObjectAsync<SitAndGoListModel>(CachedFastPlayFilename, (cachedFastPlays) =>
        {
            if (cachedFastPlays != null)
            {
                HandleGetFastPlayResponse(cachedFastPlays);
            }
            UpdateFastPlay();
        });
    }
    private void LoadCachedRecentPlayerEntries()
    {
        LocalStorage.GetObjectAsync<SitAndGoPlayerEntriesModel>(CachedRecentPlayerEntriesFilename, (cachedPlayerEntries) =>
        {
            if (cachedPlayerEntries != null)
            {
                HandleGetRecentPlayerEntriesResponse(cachedPlayerEntries);
            }
            // Passes a null version, so the response is always applied, and forces a
            // PlayerEntriesChangedEvent.
            GetRecentPlayerEntries(null, true);
        });
    }

    /// <summary>
    /// Clears before filling, so tiers absent from the response disappear. A null or empty
    /// ActiveTiers leaves the dictionary empty but still notifies. Each tier needs non-null
    /// TierMetadata.
    /// </summary>
    private void HandleGetFastPlayResponse(SitAndGoListModel data)
    {
        _SitAndGoTiers.Clear();
        if (data.ActiveTiers != null && data.ActiveTiers.Count > 0)
        {
            for (int i = 0; i < data.ActiveTiers.Count; i++)
            {
                _SitAndGoTiers[data.ActiveTiers[i].TierMetadata.TierId] = data.ActiveTiers[i];
            }
        }

        RaisePropertyChanged("FastPlayTiers");
    }
    private void HandleGetRecentPlayerEntriesResponse(SitAndGoPlayerEntriesModel data)
    {
        // A response without a version keeps the stored version in memory and in PlayerPrefs.
        if (data.Version != null)
        {
            _recentPlayerEntriesVerison = data.Version;
            PlayerPrefs.SetString(_recentPlayerEntriesVerisonPrefsKey, _recentPlayerEntriesVerison);
        }

        _recentPlayerEntries.Clear();
        if (data.Entries != null)
        {
            foreach (SitAndGoPlayerModel model in data.Entries)
            {
                // A later entry with the same RoomId replaces an earlier one.
                _recentPlayerEntries[model.RoomId] = model;
            }
        }

        RaisePropertyChanged("RecentEntries");
    }

    /// <summary>
    /// On failure the tiers and the cache stay untouched. onComplete is called after both success
    /// and failure.
    /// </summary>
    public void UpdateFastPlay(Action onComplete = null)
	{
		NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayTiers(response =>
		{
			if (response == null || response.Error != null)
			{
                if (response == null)
                    Debug.LogWarning("GetFastPlayTiers response is null!");
                else
				    Debug.LogWarning("Failed to get fast play tiers for user: " + response.Error);
			}
			else
			{
                HandleGetFastPlayResponse(response.Data);
                
                LocalStorage.SaveObjectAsync(CachedFastPlayFilename, response.Data);

				RaisePropertyChanged("FastPlayTiers");
			}

            if (onComplete != null) onComplete();
		});
        
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Checks inventory locally before contacting the server, and a cost of 0 skips the check. For
    /// example, with a cost of 50 and 30 in inventory, amountNeeded is 20: an
    /// EventNeedsInventoryEvent is raised, the insufficient-inventory popup opens, and no request
    /// is sent.
    /// </summary>
    public void CreateFastPlayGame(int SitAndGoTierId, int expectedEntryCost, string expectedCommodityKey, StartContext startContext)
    {
        if (expectedEntryCost != 0)
        {
            int availableInventory = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(expectedCommodityKey);
            if (availableInventory < expectedEntryCost)
            {
                int amountNeeded = expectedEntryCost - availableInventory;

                EventNeedsInventoryEvent eventData = new EventNeedsInventoryEvent();
                eventData.Context = "FastPlay";
                eventData.CostKey = expectedCommodityKey;
                eventData.CostQuantity = expectedEntryCost;
                eventData.CostShortBy = amountNeeded;
                DomainEvents.Raise(eventData);

                InsufficientInventoryViewModel.Show(amountNeeded, expectedCommodityKey, LocalizationManager.GetString("InsufficientFastPlayInventoryAction", "enter this tournament", "Shown as the action text when the user doesn't have enough inventory to enter a Sit-And-Go tournament"), "BonusRollStore");
            }
            else
            {
                RequestCreateFastPlayGame(SitAndGoTierId, expectedEntryCost, expectedCommodityKey, startContext);
            }
        }
        else
        {
            RequestCreateFastPlayGame(SitAndGoTierId, expectedEntryCost, expectedCommodityKey, startContext);
        }
    }

    /// <summary>
    /// The popup's reservation is released first in the callback, whatever the outcome. On failure
    /// only an alert is raised, and inventory and views stay unchanged.
    /// </summary>
    private void RequestCreateFastPlayGame(int SitAndGoTierId, int expectedEntryCost, string expectedCommodityKey, StartContext startContext)
    {
        var popup = new IndeterminateOperationPopup();
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateFastPlayGame(SitAndGoTierId,
                                                                                                      expectedEntryCost,
                                                                                                      expectedCommodityKey,
                                                                                                      startContext,
                                                                                                      response =>
        {
            popup.ReleaseReservation();

            if (response == null || response.Error != null)
            {
                AlertEvent eventData = new AlertEvent();
                eventData.Title = LocalizationManager.GetString("CreateGameErrorTitle", "Sorry!", "Shown as the title of a popup message when there's an error creating a game for a particular opponent id");
                eventData.Message = LocalizationManager.GetString("CreateGameErrorMessage", "We ran into an error while creating your game on our servers. Please try again in a moment.", "Shown as the body of a popup message when there's an error creating a game for a particular opponent id");
                DomainEvents.Raise<AlertEvent>(eventData);
            }
            else
            {
                FastPlayEnteredEvent eventData = new FastPlayEnteredEvent();
                eventData.Cost = expectedEntryCost;
                DomainEvents.Raise(eventData);

                // Deducts the entry cost locally so the inventory shown matches the spend without
                // waiting for a server refresh.
                if (expectedEntryCost > 0 && expectedCommodityKey != null)
                {
                    CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(expectedCommodityKey, -expectedEntryCost);
                }

                // Resolves the registered FastPlayManager and refreshes the tiers, whose
                // next-entry cost may have changed after this entry.
                CommonServiceFactory.GetService<FastPlayManager>().UpdateFastPlay();

                // Without a tournament game board view the game is created on the server, but the
                // summary is not updated and nothing is shown.
                TournamentGameBoardViewModel gameBoardView = CommonServiceFactory.GetService<Views>().TournamentGameBoardView;
                if (gameBoardView != null)
                {
                    Game game = new Game(response);
                    
                    var gamesManager = CommonServiceFactory.GetService<GamesManager>();
                    gamesManager.UpdateGameSummary(game);

					gameBoardView.Game = game;
					// A countdown start pops back to the main menu and removes the board before
					// showing it with true. Every other start context shows it with false.
					if (startContext == StartContext.TournamentCountdown)
					{
						var rootStack = CommonServiceFactory.GetService<RootViewStack>();
						rootStack.Pop(CommonServiceFactory.GetService<Views>().MainMenu);
						rootStack.Remove(gameBoardView, false);
						gameBoardView.Show(true);
					}
					else
					{
						gameBoardView.Show(false);
					}
                }
            }
        });
        NetworkService.QueueNetworkRequest(request);
    }

	/// <summary>
	/// A null version always applies the response. A non-null version applies it only when it
	/// differs from the returned Version. forceUpdate controls only PlayerEntriesChangedEvent. On
	/// failure the callback is not called and the ready flag is not set.
	/// </summary>
	public void GetRecentPlayerEntries(string version, bool forceUpdate, System.Action<bool> callback = null)
    {
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayRecentPlayerEntries(version, response =>
		{
			if (response == null || response.Error != null)
			{
                if (response == null)
                    Debug.LogWarning("GetFastPlayRecentPlayerEntries response is null!");
                else
				    Debug.LogWarning("Could not get fast play recent player entries: " + response.Error);
			}
			else
			{
				if (version == null || version != response.Data.Version)
				{
                    HandleGetRecentPlayerEntriesResponse(response.Data);
					
					LocalStorage.SaveObjectAsync(CachedRecentPlayerEntriesFilename, response.Data);
				}
				
                if (forceUpdate)
                    DomainEvents.Raise(new PlayerEntriesChangedEvent());

                _fastPlayReady = true;
                RaisePropertyChanged("RecentEntries");

                if (callback != null)
					callback(true);
			}
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// On success a forced UpdateAll reloads tiers, entries and stats. A failure is only logged.
    /// </summary>
    public void HideStandings(string roomId)
	{
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().HideStandings(roomId, response =>
        {
            if (response == null || response.Error != null)
            {
                Debug.Log("Hide standings request failed");
            }
            else
            {
                UpdateAll(true);
            }
        });

        NetworkService.QueueNetworkRequest(request);
	}

	/// <summary>
	/// Returns true only when the ready flag is set, tierId parses as an int, and that tier exists.
	/// In every other case nothing changes.
	/// </summary>
	public bool EnterFastPlayDetails(string tierId)
	{
		bool wasUpdated = false;
		if(FastPlayReady)
		{
			int tierIdInt = 0;
			if(int.TryParse(tierId, out tierIdInt))
			{
				SitAndGoTierModel model = null;
				if(_SitAndGoTiers.TryGetValue(tierIdInt, out model))
				{
					_currentFastPlay = model;
					CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().FastPlayDetailsView);
					wasUpdated = true;
				}
			}
		}
		return wasUpdated;
	}

    /// <summary>
    /// Does nothing when no StatsManager is registered. Otherwise the result arrives later through
    /// OnGetStats, keyed by the current user's Id.
    /// </summary>
    public void GetPlayerStats()
    {
        StatsManager statsService = CommonServiceFactory.GetService<StatsManager>();
        if (statsService != null)
        {
            int DBid = CommonServiceFactory.GetService<UserService>().User.Id;
            statsService.FetchStatsAndXp(DBid, true, OnGetStats);
        }
    }

	public void OnGetStats(StatsResponse stats)
	{
		Stats = stats;
	}
	
    public StatsResponse Stats
    {
        get { return _stats; }
        set { _stats = value; }
    }

	/// <summary>
	/// Uses the given model without looking it up in _SitAndGoTiers.
	/// </summary>
	public void EnterFastPlayDetails(SitAndGoTierModel tournament)
	{
		if (!FastPlayReady)
			return;

		_currentFastPlay = tournament;
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().FastPlayDetailsView);
    }

	/// <summary>
	/// _currentFastPlay becomes null when the entry's tier is not in the tier list. Removing the
	/// standings view before pushing it puts it on top once, even if it was already in the stack.
	/// </summary>
	public void EnterFastPlayStandings(SitAndGoPlayerModel player)
	{
        if (!FastPlayReady)
            return;

		_currentStandings = player;
		_currentFastPlay = GetModelForTierId(player.SitAndGoTier.TierId);

		RootViewStack rootView = CommonServiceFactory.GetService<RootViewStack>();

        var sceneLoader = CommonServiceFactory.GetService<SceneLoader>();
        sceneLoader.LoadSceneForViewModel<FastPlayStandingsViewModel>((standingsView) =>
		{
			rootView.Remove(standingsView, false);
			rootView.Push(standingsView);
		});
	}

	/// <summary>
	/// Same as EnterFastPlayStandings, except that in portrait the standings view swaps into the
	/// stack instead of being pushed.
	/// </summary>
	public void SwapToFastPlayStandings(SitAndGoPlayerModel player)
	{
		if (!FastPlayReady)
			return;

		_currentStandings = player;
		_currentFastPlay = GetModelForTierId(player.SitAndGoTier.TierId);

		RootViewStack rootView = CommonServiceFactory.GetService<RootViewStack>();

        var sceneLoader = CommonServiceFactory.GetService<SceneLoader>();
        sceneLoader.LoadSceneForViewModel<FastPlayStandingsViewModel>((standingsView) =>
		{
            if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
			{
				rootView.Remove(standingsView, false);
				rootView.Push(standingsView);
			}
			else
			{
				rootView.Remove(standingsView, false);
				rootView.Swap(standingsView);	
			}	
		});
	}
	
	/// <summary>
	/// Ignored until the ready flag is set, like the other navigation methods.
	/// </summary>
	public void EnterLeaderboards(SitAndGoTierModel tournament)
    {
        if (!FastPlayReady)
            return;

        _currentFastPlay = tournament;
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().FastPlayLeaderboardView);
    }
}
