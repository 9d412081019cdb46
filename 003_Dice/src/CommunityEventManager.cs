/*
 * Keeps the list of community events, their downloaded image content and the player's last-seen
 * progress for each event as a registered singleton Unity component. Start waits for services and
 * authentication, loads the cached event list from disk and then requests a fresh list. Each list
 * clears and rebuilds both dictionaries, starts one image download and one currency download per
 * event, and counts the callbacks until WaitForEventLoadBeforeReady sets CommunityEventsReady.
 * Deep links and OpenCommunityEventDetails refresh the list and push the event view once it is
 * ready. The last-seen values live in a State object that is loaded asynchronously and saved after
 * every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Networking;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

[RegisteredSingleton]
public class CommunityEventManager : PropertyNotifyingMonoBehaviour
{
	/// <summary>
	/// In-memory maps from an event key to the last progress value the player saw; a key that is
	/// missing reads as 0.
	/// </summary>
	public class State
	{
		private Dictionary<string, int> lastSeenPersonalProgress;

		private Dictionary<string, int> lastSeenCommunityProgress;

		private bool pendingRewardClaims;

		public State()
		{
			lastSeenCommunityProgress = new Dictionary<string, int>();
			lastSeenPersonalProgress = new Dictionary<string, int>();
		}

		public int GetLastSeenPersonalProgress(string eventKey)
		{
			int value = 0;
			lastSeenPersonalProgress.TryGetValue(eventKey, out value);
			return value;
		}

		public int GetLastSeenCommunityProgress(string eventKey)
		{
			int value = 0;
			lastSeenCommunityProgress.TryGetValue(eventKey, out value);
			return value;
		}

		public void SetLastSeenPersonalProgress(string eventKey, int value)
		{
			lastSeenPersonalProgress[eventKey] = value;
		}

		public void SetLastSeenCommunityProgress(string eventKey, int value)
		{
			lastSeenCommunityProgress[eventKey] = value;
		}

		/// <summary>
		/// Produces text such as {Community:[ev1:5]Personal:[ev1:2]}.
		/// </summary>
		public override string ToString()
		{
			string text = "{Community:";
			foreach (KeyValuePair<string, int> item in lastSeenCommunityProgress)
			{
				text += "[" + item.Key + ":" + item.Value + "]";
			}
			text += "Personal:";
			foreach (KeyValuePair<string, int> item2 in lastSeenPersonalProgress)
			{
				text += "[" + item2.Key + ":" + item2.Value + "]";
			}
			text += "}";
			return text;
		}
	}

	/// <summary>
	/// Null until the asynchronous load finishes; until then the getters return 0 and the setters
	/// discard their values.
	/// </summary>
	private State state;

	private Dictionary<string, CommunityEventModel> _events = new Dictionary<string, CommunityEventModel>();

	private Dictionary<string, CommunityEventContent> _content = new Dictionary<string, CommunityEventContent>();

	private DateTime _lastUpdate;

	private CommunityEventModel _currentEvent;

	private RootViewStack _rootView;

	private Views _views;

	/// <summary>
	/// The WaitFor counters hold the number of callbacks expected for each download kind, one per
	/// event, and the CurrentLoaded counters count the callbacks that have arrived; readiness needs
	/// both pairs to match.
	/// </summary>
	private int _communityEventsImagesWaitFor;

	private int _communityEventsDiceWaitFor;

	private int _communityEventsImagesCurrentLoaded;

	private int _communityEventsDiceCurrentLoaded;

	/// <summary>
	/// Reset by OpenCommunityEventDetails and set again only by WaitForEventLoadBeforeReady.
	/// </summary>
	private bool _communityEventsReady;

	public CommunityEventModel CurrentEvent
	{
		get
		{
			return _currentEvent;
		}
		// The stored state is loaded only for the first non-null event; later events share that
		// same State object.
		set
		{
			_currentEvent = value;
			if (value != null && state == null)
			{
				LocalStorage.GetObjectAsync(GetStateCacheStorageLoc(value.Key), delegate(State s)
				{
					SetStateCache(s);
				});
			}
		}
	}

	/// <summary>
	/// Holds the last successful event list so it can be shown before the network answers.
	/// </summary>
	private string CachedCommunityEventsFilename => System.IO.Path.Combine(IOUtility.PersistentDataPath, "CommunityEvents-v2.dat");

	private IEnumerator Start()
	{
		CommonServiceFactory.Register(this);
		AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		// Polled every frame; nothing below runs until the services are initialized and
		// authentication reports ready to play.
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
		_rootView = CommonServiceFactory.GetService<RootViewStack>();
		_views = CommonServiceFactory.GetService<Views>();
		// An event assigned during the wait gets its state loaded here as well.
		if (_currentEvent != null)
		{
			string stateCacheStorageLoc = GetStateCacheStorageLoc(CurrentEvent.Key);
			LocalStorage.GetObjectAsync(stateCacheStorageLoc, delegate(State s)
			{
				SetStateCache(s);
			});
		}
		LoadCachedCommunityEvents();
		// Matches host "game" and the path without regard to case; each eventKey parameter naming
		// a known event opens its details, so two such parameters open two views.
		DomainEvents.RegisterDomainEventHandler(delegate(DeepLinkRequestedEvent evt)
		{
			if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/communityevents/open", StringComparison.OrdinalIgnoreCase))
			{
				foreach (KeyValuePair<string, string> queryParameter in evt.QueryParameters)
				{
					if (queryParameter.Key.Equals("eventKey", StringComparison.OrdinalIgnoreCase))
					{
						CommunityEventModel e = GetEvent(queryParameter.Value);
						if (e != null)
						{
							OpenCommunityEventDetails(e);
						}
					}
				}
			}
		});
	}

	private void SetStateCache(State state)
	{
		// A missing save file yields an empty State, so the setters start working anyway.
		this.state = ((state != null) ? state : new State());
	}

	public string GetStateCacheStorageLoc(string saveName)
	{
		// For example, saveName "spring" gives PersistentDataPath/Event/spring.dat.
		return PathExtensions.Combine(new string[3]
		{
			IOUtility.PersistentDataPath,
			"Event",
			saveName + ".dat"
		});
	}

	public int GetLastSeenPersonalProgress(string eventKey)
	{
		if (state != null)
		{
			return state.GetLastSeenPersonalProgress(eventKey);
		}
		return 0;
	}

	public int GetLastSeenCommunityProgress(string eventKey)
	{
		if (state != null)
		{
			return state.GetLastSeenCommunityProgress(eventKey);
		}
		return 0;
	}

	public void SetLastSeenPersonalProgress(string eventKey, int value)
	{
		if (state != null)
		{
			state.SetLastSeenPersonalProgress(eventKey, value);
			// The whole shared State, including the other keys, is written to this event's file.
			LocalStorage.SaveObjectAsync(GetStateCacheStorageLoc(eventKey), state);
		}
	}

	public void SetLastSeenCommunityProgress(string eventKey, int value)
	{
		if (state != null)
		{
			state.SetLastSeenCommunityProgress(eventKey, value);
			LocalStorage.SaveObjectAsync(GetStateCacheStorageLoc(eventKey), state);
		}
	}

	public CommunityEventModel GetEvent(string name)
	{
		CommunityEventModel value = null;
		// Unknown names give null.
		_events.TryGetValue(name, out value);
		return value;
	}

	public IEnumerable<CommunityEventModel> CommunityEvents
	{
		get
		{
			foreach (CommunityEventModel value in _events.Values)
			{
				yield return value;
			}
		}
	}

	public bool HasCommunityEvents
	{
		get
		{
			if (_events != null)
			{
				return _events.Count > 0;
			}
			return false;
		}
	}

	public CommunityEventContent GetEventContent(string key)
	{
		if (!_content.TryGetValue(key, out var value))
		{
			return null;
		}
		return value;
	}

	private void LoadCachedCommunityEvents()
	{
		// The cached list and the network list both pass through HandleGetCommunityEventsResponse,
		// which clears the earlier data, so whichever arrives later replaces the other.
		LocalStorage.GetObjectAsync(CachedCommunityEventsFilename, delegate(CommunityEventsListModel cachedEvents)
		{
			if (cachedEvents != null)
			{
				HandleGetCommunityEventsResponse(cachedEvents);
			}
		});
		// Queued without waiting for the cache read.
		UpdateCommunityEvents();
	}

	private void HandleGetCommunityEventsResponse(CommunityEventsListModel data)
	{
		// Both maps and all counters restart here, so content from a previous list is dropped.
		_events.Clear();
		_content.Clear();
		// Each event starts one image download and one currency download, so both targets equal
		// the event count. For example, 3 events become ready after 3 callbacks of each kind, and
		// 0 events become ready at once.
		_communityEventsImagesWaitFor = data.Events.NullSafeCount();
		_communityEventsDiceWaitFor = data.Events.NullSafeCount();
		_communityEventsImagesCurrentLoaded = 0;
		_communityEventsDiceCurrentLoaded = 0;
		foreach (CommunityEventModel cachedEvent in data.Events.NullSafeEnumerable())
		{
			_events[cachedEvent.Key] = cachedEvent;
			void assignImages(Sprite[] textures)
			{
				_communityEventsImagesCurrentLoaded++;
				// Every image callback makes its event current, so the event whose images finish
				// last becomes CurrentEvent.
				CurrentEvent = cachedEvent;
				if (textures != null)
				{
					CommunityEventContent communityEventContent = new CommunityEventContent();
					for (int i = 0; i < textures.Length; i++)
					{
						// Sprite i is stored under ImageStrings[i].
						communityEventContent.Content.Add(CommunityEventContentStrings.ImageStrings[i], textures[i]);
					}
					// The manifest key is "CommunityEvent>" plus the event key; its metadata
					// supplies the event colors.
					ContentItem contentManifestItem = CommonServiceFactory.GetService<DownloadableContentManager>().GetContentManifestItem("CommunityEvent>" + cachedEvent.Key);
					communityEventContent.EventColors.Metadata = contentManifestItem.Metadata;
					_content[cachedEvent.Key] = communityEventContent;
					// Listeners are notified only when a set of sprites arrived.
					RaisePropertyChanged("CommunityEvents");
				}
			}
			StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetCommunityImages(cachedEvent.Key, assignImages));
			void Assign(Texture2D[] textures)
			{
				_communityEventsDiceCurrentLoaded++;
				if (textures != null && textures.Length > 0)
				{
					// Only the last texture is registered as the sprite for the event's commodity
					// key.
					CommonServiceFactory.GetService<CommoditySpritesheetBuilder>().AddSprite(textures[textures.Length - 1], cachedEvent.CommodityKey);
				}
			}
			StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetCommunityEventCurrency(cachedEvent.CommodityKey, Assign));
		}
		// Every list handled starts another waiting coroutine.
		StartCoroutine(WaitForEventLoadBeforeReady());
	}

	private IEnumerator WaitForEventLoadBeforeReady()
	{
		yield return new WaitWhile(() => _communityEventsDiceCurrentLoaded < _communityEventsDiceWaitFor || _communityEventsImagesCurrentLoaded < _communityEventsImagesWaitFor);
		_communityEventsReady = true;
	}

	public void UpdateCommunityEvents()
	{
		NetworkRequest networkRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCommunityEvents(delegate(Response<CommunityEventsListModel> response)
		{
			if (response == null || response.Error != null)
			{
				if (response == null)
				{
					Debug.LogWarning("GetCommunityEvents response is null!");
				}
				else
				{
					Debug.LogWarning("Failed to get community events for user: " + response.Error);
				}
				// The counters stay as they were, so if the earlier load had finished the events
				// become ready again at once with the old data.
				StartCoroutine(WaitForEventLoadBeforeReady());
			}
			else
			{
				HandleGetCommunityEventsResponse(response.Data);
				// Saved for the cached load on the next launch.
				LocalStorage.SaveObjectAsync(CachedCommunityEventsFilename, response.Data);
			}
		});
		NetworkService.QueueNetworkRequest(networkRequest);
	}

	public bool CommunityEventsReady => _communityEventsReady;

	public void OpenCommunityEventDetails(CommunityEventModel cEvent)
	{
		// Cleared before the refresh so that the deferred open waits for the new list.
		_communityEventsReady = false;
		UpdateCommunityEvents();
		StartCoroutine(OpenCommunityEventDetailsDeferred(cEvent));
	}

	private IEnumerator OpenCommunityEventDetailsDeferred(CommunityEventModel cEvent)
	{
		// Shows an indeterminate progress indicator with empty text while the events load.
		IndeterminateOperation op = new IndeterminateOperation
		{
			Text = string.Empty,
			CurrentStatus = IndeterminateOperation.Status.Underway
		};
		DomainEvents.Raise(new IndeterminateOperationChangedEvent(op));
		yield return new WaitWhile(() => !CommunityEventsReady);
		CurrentEvent = cEvent;
		op.CurrentStatus = IndeterminateOperation.Status.Complete;
		DomainEvents.Raise(new IndeterminateOperationChangedEvent(op));
		_rootView.Push(_views.CommunityEventView, false, true);
	}
}
