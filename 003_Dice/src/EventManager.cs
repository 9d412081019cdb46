/*
 * Keeps the player's unclaimed rewards, events and marquees in memory, seeding each from a
 * versioned cache file and then refreshing it from the server. Start registers the service, waits
 * until services are initialized and the player is ready, then loads each cache; the cache
 * callback always goes on to the network update. A response replaces the in-memory data only when
 * its version differs from the one held, and it is then written back to the cache. End-of-game
 * rewards are kept apart, keyed by game id, so ClaimRewardsForGameId can claim them later. Changes
 * are announced with property-changed names such as "Rewards", "Events" and "Marquees", which view
 * models listen to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using RentaFen;
using Newtonsoft.Json;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;


[RegisteredSingleton]
public class EventManager : PropertyNotifyingMonoBehaviour
{
	/// <summary>
	/// PlayerPrefs keys for the last applied versions; they are written on each apply and read back
	/// in Start.
	/// </summary>
	private const string _cachedEventsVersionPrefsKey = "Events.Version";
	private const string _cachedRewardsVersionPrefsKey = "Rewards.Version";
	private string _cachedEventsVersion = null;
	private string _cachedRewardsVersion = null;

	private bool _rewardsReady = false;
	private bool _eventsReady = false;

	private RootViewStack _rootView;
	private Views _views;

	/// <summary>
	/// Claimable rewards keyed by RewardId; end-of-game rewards never go here.
	/// </summary>
	private Dictionary<string, RewardInboxEntryModel> _unclaimedRewards = new Dictionary<string, RewardInboxEntryModel>();

	private Dictionary<int, EventModel> _events = new Dictionary<int, EventModel>();
	private Dictionary<int, MarqueeModel> _marquees = new Dictionary<int, MarqueeModel>();

	/// <summary>
	/// Maps a game id to the RewardId of its end-of-game reward, taken from the reward's metadata.
	/// </summary>
	private Dictionary<string, string> _unclaimedGameRewards = new Dictionary<string, string>();
	public EventModel CurrentEvent { get; set; }

	/// <summary>
	/// Both caches live under the persistent data path and are rewritten whenever the server sends
	/// a new version.
	/// </summary>
	private string CachedRewardsFilename { get { return Path.Combine (IOUtility.PersistentDataPath, "UnclaimedRewards-v3.dat"); } }
	private string CachedEventsFilename { get { return Path.Combine (IOUtility.PersistentDataPath, "Events-v3.dat"); } }


	private IEnumerator Start()
	{
		CommonServiceFactory.Register(this);
		_rootView = CommonServiceFactory.GetService<RootViewStack>();
		_views = CommonServiceFactory.GetService<Views>();
		var authManager = CommonServiceFactory.GetService<Dice.Client.AuthenticationManager>();

		// Loading waits for services and authentication because the cache callbacks go on to issue
		// network requests.
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

		// Until a cache callback replaces it, this stored version is what any UpdateRewards or
		// UpdateEvents call sends.
		_cachedRewardsVersion = PlayerPrefs.GetString(_cachedRewardsVersionPrefsKey, null);
		_cachedEventsVersion = PlayerPrefs.GetString(_cachedEventsVersionPrefsKey, null);
		LoadCachedRewards();
		LoadCachedEvents();
	}

	#region - Rewards -
	public IEnumerable<RewardInboxEntryModel> UnclaimedRewards
	{
		get { return _unclaimedRewards.Values; }
	}

	/// <summary>
	/// A missing or unreadable cache arrives as null; the network update still runs, sending no
	/// version.
	/// </summary>
	private void LoadCachedRewards()
	{
		LocalStorage.GetObjectAsync<UnclaimedRewardsResponse>(CachedRewardsFilename, (cachedRewards) =>
		                                                      {
			if(cachedRewards != null)
			{
				HandleGetRewardsResponse(cachedRewards);
			}
			else
			{
				_cachedRewardsVersion = null;
			}

			UpdateRewards();
		});
	}

	private void HandleGetRewardsResponse(UnclaimedRewardsResponse data)
	{
		// The version is saved before the collections are rebuilt; later updates skip the apply
		// whenever the server reports this same version.
		_cachedRewardsVersion = data.Version;
		PlayerPrefs.SetString(_cachedRewardsVersionPrefsKey, _cachedRewardsVersion);

		// Both collections are cleared first, so each response replaces the whole reward set
		// rather than merging into it.
		_unclaimedRewards.Clear();
		_unclaimedGameRewards.Clear();
		if (data.UnclaimedRewards != null)
		{
			foreach (var reward in data.UnclaimedRewards)
			{
				// Special case for game rewards; they aren't claimed during the request but cached so that they are claimed later.
				if (reward.ItemType == RewardInboxItemType.EndGameReward || reward.ItemType == RewardInboxItemType.EndGameTournamentReward)
				{
					if (!string.IsNullOrEmpty(reward.Metadata))
					{
						try
						{
							// Metadata is read as a flat JSON object of strings; e.g.
							// {"gameId":"g1"} maps g1 to this reward's RewardId, and metadata
							// without a gameId key drops the reward.
							var metadata = JsonConvert.DeserializeObject<Dictionary<string, string>>(reward.Metadata);
							string gameId;
							if (metadata.TryGetValue("gameId", out gameId))
							{
								_unclaimedGameRewards[gameId] = reward.RewardId;
							}
						}
						catch (Exception e)
						{
							// A malformed metadata string skips only this reward; the rest of the
							// list is still processed.
							Debug.LogWarning("Failed to deserialize metadata for EndGameReward: " + e.Message);
						}
					}
				}
				else
				{
					// A repeated RewardId overwrites the earlier entry.
					_unclaimedRewards[reward.RewardId] = reward;
				}
			}
		}

		RaisePropertyChanged("Rewards");
	}

	public bool IsUnclaimedGame(string gameId)
	{
		return _unclaimedGameRewards.ContainsKey(gameId);
	}

	public void UpdateRewards(Action onComplete = null)
	{
		// Retrieve the rewards and set the global value.
		var rewardsRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetUnclaimedRewards (_cachedRewardsVersion, (response) =>
		{
			if (response.Error != null)
			{
				Debug.LogError("Failed to get rewards for user: " + response.Error);
			}
			else
			{
				// Only a differing version rebuilds the collections and rewrites the cache; e.g. a
				// held "v5" answered with "v5" keeps the cached contents as they are.
				if (response.Data.Version != _cachedRewardsVersion)
				{
					HandleGetRewardsResponse(response.Data);
					LocalStorage.SaveObjectAsync(CachedRewardsFilename, response.Data, null);
				}

				// Ready is set on any successful response, and the notifications go out even when
				// nothing changed.
				_rewardsReady = true;

				RaisePropertyChanged("UnclaimedTournamentLobbyRewardCount");
				RaisePropertyChanged("HasUnclaimedRewards");
				RaisePropertyChanged("Rewards");
			}

			// onComplete runs on error as well, so a chained claim or game-reward lookup always
			// continues.
			if (onComplete != null)
			{
				onComplete();
			}
		});
		NetworkService.QueueNetworkRequest(rewardsRequest);
	}

	public bool RewardsReady { get { return _rewardsReady; } }

	public bool HasUnclaimedRewards
	{
		get { return _unclaimedRewards != null && _unclaimedRewards.Count > 0; }
	}
	#endregion // Rewards

	#region Claim
	public void ClaimReward(string rewardId, Action onComplete = null)
	{
		// Claim the rewards for the user.
		NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().ClaimReward(rewardId, 
		delegate (Response<ClaimRewardResponse> response) 
		{
			// An error is only logged; the received rewards, the inventory refresh and the rewards
			// update below still run.
			if (response.Error != null)
			{
				Debug.LogWarning("Error claiming reward: " + response.Error);
			}

			if (response.Data != null)
			{
				// Each received commodity raises its own AwardClaimedEvent.
				foreach (var reward in response.Data.RewardsReceived.NullSafeEnumerable())
				{
					var awardClaimedEvent = new AwardClaimedEvent();
					awardClaimedEvent.Type = reward.CommodityKey;
					DomainEvents.Raise(awardClaimedEvent);
				}
			}

			// we have claimed the rewards, now update the inventory
			NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService> ().UpdateInventory(error => 
	            {
	                // The inventory update is queued at high priority; whether or not it failed,
	                // scratchers, awards and vanity items are refreshed and the reward list is
	                // fetched again.
	                if (error != null)
	                {
	                    Debug.LogWarning("Error updating inventory after claim: " + error);
	                }
					
	                // tell the listeners
					CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
					CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);
					CommonServiceFactory.GetService<VanityItemManager>().UpdateVanityItems();
	                // Passing onComplete through means the caller hears back only after the
	                // refreshed reward list has been applied.
	                UpdateRewards(onComplete);
	            }, NetworkRequestPriority.High));
	        }));
	}
		
	/// <summary>
	/// Counts every entry in the unclaimed rewards map, which never holds end-of-game rewards.
	/// </summary>
	public int UnclaimedTournamentLobbyRewardCount
	{
		get { return _unclaimedRewards.Count; }
	}

	#endregion // Claim

	#region - Events -
	/// <summary>
	/// Yields lazily, so the events are read when the caller enumerates; a change to the map during
	/// that enumeration makes the Dictionary throw.
	/// </summary>
	public IEnumerable<EventModel> Events
	{
		get
		{
			foreach (var eventModel in _events.Values)
			{
				yield return eventModel;
			}
		}
	}

	public bool HasEvents
	{
		get
		{
			return _events != null && _events.Count > 0;
		}
	}

	public void ClaimRewardsForGameId(string gameId)
	{
		// Rewards are refreshed first so the game's reward id is present before the lookup; a game
		// with no entry ends here with nothing claimed.
		UpdateRewards(() => {
			// have to fetch the current rewards before attempting to claim them
			string rewardId = null;
			if (_unclaimedGameRewards.TryGetValue(gameId, out rewardId))
			{
				ClaimReward(rewardId, ()=> {
					CommonServiceFactory.GetService<GamesManager>().UpdateGameSummaries();
				});
				// The entry is removed as soon as the claim is queued, without waiting for its
				// result.
				_unclaimedGameRewards.Remove(gameId);

				// backend prevents reprocessing rewards.  Notify so that user record is kept up to date.
				CommonServiceFactory.GetService<GamesManager>().ViewedGameEnd(gameId);
			}
		});
	}
	#endregion // Events

	#region - Marquees -
	public IEnumerable<MarqueeModel> Marquees
	{
		get
		{
			foreach (var marqueeModel in _marquees.Values)
			{
				yield return marqueeModel;
			}
		}
	}

	public bool HasMarquees
	{
		get
		{
			return _marquees != null && _marquees.Count > 0;
		}
	}
	#endregion // Marquees
	#region - Gets -
	/// <summary>
	/// Follows the same path as LoadCachedRewards: a missing cache clears the version, and
	/// UpdateEvents always follows.
	/// </summary>
	private void LoadCachedEvents()
	{
		LocalStorage.GetObjectAsync<EventsResponse>(CachedEventsFilename, (cachedEvents) =>
		                                                      {
			if(cachedEvents != null)
			{
				HandleGetEventsResponse(cachedEvents);
			}
			else
			{
				_cachedEventsVersion = null;
			}

			UpdateEvents();
		});
	}

	private void HandleGetEventsResponse(EventsResponse data)
	{
		_cachedEventsVersion = data.Version;
		PlayerPrefs.SetString(_cachedEventsVersionPrefsKey, _cachedEventsVersion);

		_events.Clear();
		_marquees.Clear();

		// Missing lists count as empty; entries are keyed by Id, so a repeated Id keeps the last
		// one.
		foreach (var eventModel in data.Events.NullSafeEnumerable())
		{
			_events[eventModel.Id] = eventModel;
		}

		foreach (var marqueeModel in data.Marquees.NullSafeEnumerable())
		{
			_marquees[marqueeModel.Id] = marqueeModel;
		}

		RaisePropertyChanged("Events");
		RaisePropertyChanged("Marquees");
	}

	public void UpdateEvents()
	{
		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetEvents (_cachedEventsVersion, (response) =>
		{
			// A null response returns early without marking events ready.
			if (response == null)
			{
				Debug.LogWarning("Null response for GetEvents");
				return;
			}

			if (response.Error != null)
			{
				Debug.LogWarning("Failed to get events for user: " + response.Error);
			}
			else
			{	
				// Same version rule as rewards: only a new version rebuilds the maps and rewrites
				// the cache file.
				if (response.Data.Version != _cachedEventsVersion)
				{
					HandleGetEventsResponse(response.Data);
					LocalStorage.SaveObjectAsync(CachedEventsFilename, response.Data, null);
				}

				_eventsReady = true;
				RaisePropertyChanged("Events");
				RaisePropertyChanged("Marquees");
			}
		});
		NetworkService.QueueNetworkRequest(request);
	}

	public bool EventsReady { get { return _eventsReady; } }

	#endregion // Gets

	#region - Navigation -
	public void OpenEventDetails(EventModel diceEvent)
	{
		// Until the first successful events response, opening details does nothing and
		// CurrentEvent is left unchanged.
		if (!EventsReady)
		{
			return;
		}
		CurrentEvent = diceEvent;
		_rootView.Push(_views.EventDetailsView, false, true);
	}
	#endregion // Navigation
}
