/*
 * Drives the community event leaderboard screen. It has a global tab, showing the top entries plus
 * the entries around the current user, and a buddies tab filled from Facebook friends. OnEnable
 * resets all lists and queues the first global, nearby and buddies requests. Each response
 * callback replaces or extends a list, records the current user's entry and calls CalcEmptyCells,
 * which pads both tabs to a fixed row count and ends in LoadEntries to push the visible lists to
 * bindings. The toggle methods flip _isGlobalList and re-raise colors and lists, while
 * LoadMoreGlobal pages further global entries one request at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using RentaFen;


    public class CommunityEventLeaderboardViewModel : ViewModel
    {
        /// <summary>
        /// Header text color for the selected tab; _inactiveListTextColor is used for the other
        /// tab, as chosen by GlobalListTextColor and BuddyListTextColor.
        /// </summary>
        private UnityEngine.Color32 _activeListTextColor = new UnityEngine.Color32(46,101,138,255);
        private UnityEngine.Color32 _inactiveListTextColor = new UnityEngine.Color32(240,231,231,255);
        /// <summary>
        /// Page size for LoadMoreGlobal; a page shorter than this ends global paging in
        /// OnGlobalTailResult.
        /// </summary>
        private const int AmountToLoad = 20;
        private const int TimeToCheck = 60;
        /// <summary>
        /// Row count each tab is padded up to with EmptyLeaderboardCell placeholders by
        /// CalcEmptyCells.
        /// </summary>
        private const int EmptyCellMaxCount = 6;

        /// <summary>
        /// Fetched lazily in OnEnable; every request builder reads CurrentEvent.Key from it, so
        /// LoadBuddies and LoadMoreGlobal expect OnEnable to have run with an event present.
        /// </summary>
        private CommunityEventManager _communityEventManager;

        // sorted globally
        private List<LeaderboardDiceUserInfoEntry> _globalEntries = new List<LeaderboardDiceUserInfoEntry>();
        // sorted by user proximity
        private List<LeaderboardDiceUserInfoEntry> _nearbyEntries = new List<LeaderboardDiceUserInfoEntry>();
        private List<LeaderboardDiceUserInfoEntry> _buddiesEntries = new List<LeaderboardDiceUserInfoEntry>();

        private List<EmptyLeaderboardCell> _emptyGlobalCells = new List<EmptyLeaderboardCell>();
        private List<EmptyLeaderboardCell> _emptyBuddyCells = new List<EmptyLeaderboardCell>();

        /// <summary>
        /// The current user's entry, taken from whichever global, nearby or paged result last
        /// contained the user's id.
        /// </summary>
        private LeaderboardDiceUserInfoEntry _deviceUser;
        /// <summary>
        /// Set true when the first global page succeeds and cleared once a paged request returns
        /// fewer than AmountToLoad entries.
        /// </summary>
        private bool _hasMoreGlobal = false;
        private bool _hasMoreNearby = false;
        /// <summary>
        /// True while the global tab is shown and false for the buddies tab; starts true and is set
        /// back to true by ResetLeaderboardValues.
        /// </summary>
        private bool _isGlobalList = true;
        /// <summary>
        /// Cleared once the user appears in a paged global result, which hides the nearby section
        /// and its more button.
        /// </summary>
        private bool _showNearbyUsers = true;
        
        /// <summary>
        /// Number of global entries fetched so far; LoadMoreGlobal asks for the rank after it.
        /// </summary>
        private int _globalTailIndex = 0;
        private int _nearbyTailIndex = 0;

        /// <summary>
        /// Allows only one LoadMoreGlobal request in flight; cleared at the start of
        /// OnGlobalTailResult whether or not the request succeeded.
        /// </summary>
        private bool _isLoading = false;

        private IDomainEventHandler<FacebookConnectedEvent> _facebookConnectedHandler;

        public CommunityEventLeaderboardViewModel()
        {
        }

        public string HeaderTitle
        {
            get
            {
                return LocalizationManager.GetString("LeaderboardsHeader",
                                              "Leaderboards",
                                              "Header for the Leaderboards page");
            }
        }

        /// <summary>
        /// Pushes the visible tab's lists to bindings: both global and nearby on the global tab,
        /// only buddies otherwise. The has-more flags are raised in both cases so the more buttons
        /// stay current.
        /// </summary>
        private void LoadEntries()
        {
            if (IsGlobalList)
            {
                RaisePropertyChanged("GlobalEntries", GlobalEntries);
                RaisePropertyChanged("NearbyEntries", NearbyEntries);
            }
            else
            {
                RaisePropertyChanged("BuddiesEntries", BuddiesEntries);
            }
            RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
            RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
        }

        public IEnumerable<LeaderboardDiceUserInfoEntry> GlobalEntries
        {
            get
            {
                return _globalEntries;
            }
        }

        public IEnumerable<LeaderboardDiceUserInfoEntry> NearbyEntries
        {
            get
            {
                return _nearbyEntries;
            }
        }

        public IEnumerable<LeaderboardDiceUserInfoEntry> BuddiesEntries
        {
            get
            {
                return _buddiesEntries;
            }
        }

        public IEnumerable<EmptyLeaderboardCell> EmptyGlobalCells
        {
            get
            {
                return _emptyGlobalCells;
            }
        }

        public IEnumerable<EmptyLeaderboardCell> EmptyBuddyCells
        {
            get
            {
                return _emptyBuddyCells;
            }
        }

        /// <summary>
        /// Runs on each enable; with no current event nothing is loaded and no Facebook handler is
        /// registered. The global and nearby requests are independent: whichever callback lands
        /// first calls CalcEmptyCells with the lists present so far, and the second recomputes with
        /// both, so arrival order does not matter.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (_communityEventManager == null)
            {
                _communityEventManager = CommonServiceFactory.GetService<CommunityEventManager>();
            }

            // load entries
            if (_communityEventManager.CurrentEvent != null)
            {
                ResetLeaderboardValues();

                // Asks for 5 entries starting at rank 1, the top of the board.
                NetworkRequest globalRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCommunityEventLeaderboardEntries(_communityEventManager.CurrentEvent.Key,
                                                                                                                                                1L,
                                                                                                                                                5,
                                                                                                                                                OnGlobalResult);
                NetworkService.QueueNetworkRequest(globalRequest);

                if (_showNearbyUsers)
                {
                    // Asks for 5 entries around the current user's id.
                    NetworkRequest nearbyRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCommunityEventNearbyLeaderboardEntries(_communityEventManager.CurrentEvent.Key,
                                                                                                                                                CommonServiceFactory.GetService<UserService>().User.Id,
                                                                                                                                                5,
                                                                                                                                                OnNearbyResult);
                    NetworkService.QueueNetworkRequest(nearbyRequest);
                }

                LoadBuddies();
                // Registered on every enable and removed on disable, so one connect event reloads
                // the friends list once.
                _facebookConnectedHandler = DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>(evt =>
                {
                    LoadBuddies();
                });
            }
        }

        private void OnDisable()
        {
            DomainEvents.UnregisterDomainEventHandler(_facebookConnectedHandler);
        }

        /// <summary>
        /// Queues a request only while Facebook is connected; otherwise the buddies list keeps the
        /// empty list from ResetLeaderboardValues. A successful response without a Leaderboard
        /// changes nothing and skips CalcEmptyCells, while a failed one still recalculates padding
        /// from the current lists.
        /// </summary>
        private void LoadBuddies()
        {
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
            {
                NetworkRequest req = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCommunityEventBuddiesLeaderboardEntries(_communityEventManager.CurrentEvent.Key,
                                                                                                                                        buddyResponse =>
                {
                    if ( buddyResponse != null 
                        && buddyResponse.Error == null 
                        && buddyResponse.Data != null)
                    {
                        if (buddyResponse.Data.Leaderboard != null)
                        {
                            _buddiesEntries = buddyResponse.Data.Leaderboard;
                            CalcEmptyCells();
                        }
                    }
                    else
                    {
                        CalcEmptyCells();
                    }
                });
                NetworkService.QueueNetworkRequest(req);
            }               
        }

        /// <summary>
        /// Counts the placeholder rows each tab needs to reach EmptyCellMaxCount, reserving one row
        /// for the global more button and counting nearby entries only while they are shown.
        /// Example: 3 global entries, no more button and 2 nearby entries give 6 - 3 - 2 = 1 global
        /// placeholder; 8 buddies give 6 - 8 = -2, so none. Ends in LoadEntries, so every callback
        /// that reaches here also refreshes bindings.
        /// </summary>
        private void CalcEmptyCells()
        {
            int emptyCellGlobalCount = EmptyCellMaxCount;

            if (!_globalEntries.IsNullOrEmpty())
            {
                emptyCellGlobalCount -= _globalEntries.Count;
            }
            if (_hasMoreGlobal)
            {
                emptyCellGlobalCount--;
            }
            if (ShowNearbyUsers && !_nearbyEntries.IsNullOrEmpty())
            {
                emptyCellGlobalCount -= _nearbyEntries.Count;
            }
            // Cleared before refilling so repeated calls from each callback never pile up
            // placeholders.
            _emptyGlobalCells.Clear();

            if (emptyCellGlobalCount > 0)
            {
                for (int i = 0; i < emptyCellGlobalCount; i++)
                {
                    _emptyGlobalCells.Add(new EmptyLeaderboardCell());
                }
            }

            int emptyCellBuddyCount = EmptyCellMaxCount;

            if (!_buddiesEntries.IsNullOrEmpty())
            {
                emptyCellBuddyCount -= _buddiesEntries.Count;
            }
            _emptyBuddyCells.Clear();

            if (emptyCellBuddyCount > 0)
            {
                for (int i = 0; i < emptyCellBuddyCount; i++)
                {
                    _emptyBuddyCells.Add(new EmptyLeaderboardCell());
                }
            }

            LoadEntries();
        }

        /// <summary>
        /// Replaces the lists with new instances and returns to the global tab with nearby shown,
        /// before OnEnable queues any new request.
        /// </summary>
        private void ResetLeaderboardValues()
        {
            _globalEntries = new List<LeaderboardDiceUserInfoEntry>();
            _nearbyEntries = new List<LeaderboardDiceUserInfoEntry>();
            _buddiesEntries = new List<LeaderboardDiceUserInfoEntry>();
            _showNearbyUsers = true;
            _hasMoreGlobal = false;
            _hasMoreNearby = false;
            _globalTailIndex = _nearbyTailIndex = 0;
            _isGlobalList = true;

            // Since we reset the list, properties that depend on it listening for list count changes need to update
            RaisePropertyChanged(null, null);
        }
        
        /// <summary>
        /// Unity per-frame hook; re-raising CountdownText every frame keeps the remaining time
        /// current.
        /// </summary>
        void Update()
        {
            RaisePropertyChanged("CountdownText", CountdownText);
        }

        /// <summary>
        /// Makes this instance reachable through CommonServiceFactory and the shared Views
        /// registry.
        /// </summary>
        void OnLoaded()
        {
            CommonServiceFactory.Register(this);
            CommonServiceFactory.GetService<Views>().CommunityEventLeaderboardView = this;
        }

        /// <summary>
        /// Active color while the global tab is shown; BuddyListTextColor returns the opposite
        /// pair, so exactly one tab header is highlighted.
        /// </summary>
        public Color32 GlobalListTextColor
        {
            get
            {
                return IsGlobalList ? _activeListTextColor : _inactiveListTextColor;
            }
        }

        public Color32 BuddyListTextColor
        {
            get
            {
                return IsGlobalList ? _inactiveListTextColor : _activeListTextColor ;
            }
        }
        
        /// <summary>
        /// toggle between global/nearby list and buddies list and update the color  
        /// </summary>
        public void ToggleGlobalList()
        {
            RaiseTrigger("ListSelectButton", null);
            // The colors are computed from _isGlobalList, so it is set before the color properties
            // are raised.
            _isGlobalList = true;
            RaisePropertyChanged("IsGlobalList", IsGlobalList);
            RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
            RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);
            LoadEntries();
        }

        /// <summary>
        /// updates the bool, color and refreshes the entries (list)
        /// </summary>
        public void ToggleBuddyList()
        {
            RaiseTrigger("ListSelectButton", null);
            _isGlobalList = false;
            RaisePropertyChanged("IsGlobalList", IsGlobalList);
            RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
            RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);
            LoadEntries();
        }
        
        public bool IsGlobalList 
        {
            get
            {
                return _isGlobalList;
            }
        }
        public bool HasMoreGlobal
        {
            get
            {
                return _hasMoreGlobal;
            }
        }
        /// <summary>
        /// False whenever the nearby section is hidden, even if more nearby entries exist.
        /// </summary>
        public bool HasMoreNearby
        {
            get
            {
                return _hasMoreNearby && _showNearbyUsers;
            }
        }
        
        public bool ShowNearbyUsers
        {
            get
            {
                return _showNearbyUsers;
            }
        }
        
        /// <summary>
        /// Requests AmountToLoad entries starting after the last fetched rank: with five entries
        /// loaded, _globalTailIndex is 5 and the request covers 20 entries from rank 6. Calls made
        /// while a request is pending are ignored.
        /// </summary>
        public void LoadMoreGlobal()
        {
            if (!_isLoading)
            {
                _isLoading = true;
                NetworkRequest req = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCommunityEventLeaderboardEntries(_communityEventManager.CurrentEvent.Key,
                                                                                                                                        _globalTailIndex + 1,
                                                                                                                                        AmountToLoad,
                                                                                                                                        OnGlobalTailResult);
                NetworkService.QueueNetworkRequest(req);
            }
        }

        public string EventName
        {
            get
            {
                if (_communityEventManager.CurrentEvent != null)
                {
                    return _communityEventManager.CurrentEvent.Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null without a manager or event. Remaining time is the event end minus the
        /// approximate server time, turned into text by FriendlyText and placed in the localized
        /// template.
        /// </summary>
        public string CountdownText
        {
            get
            {
                if (_communityEventManager == null || _communityEventManager.CurrentEvent == null)
                {
                    return null;
                }
                TimeSpan eventTimeRemaining = _communityEventManager.CurrentEvent.EndDate - NetworkService.ApproximateServerTime;

                return string.Format(LocalizationManager.GetString("CommunityEventEnds",
                                                            "Current Event Ends: {0}",
                                                            "Countdown timer shown on community event."),
                                                            eventTimeRemaining.FriendlyText());
            }
        }

        public LeaderboardDiceUserInfoEntry DeviceUser
        {
            get
            {
                return _deviceUser;
            }
        }
        
        /// <summary>
        /// load global(top users)/nearby lists
        /// after completion update 'sets emptycells + reset them if needed'
        /// </summary>
        private void OnGlobalResult(Response<SimpleDiceUserInfoLeaderboardResponse> response)
        {
            // A failed or empty response leaves the lists as they were but still recalculates
            // placeholders.
            if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
            {
                _globalEntries = response.Data.Leaderboard;
                foreach (LeaderboardDiceUserInfoEntry entry in _globalEntries)
                {
                    if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                    {
                        _deviceUser = entry;
                    }
                }
                // Set whenever the first page succeeds, regardless of how many entries it held;
                // only a short paged result in OnGlobalTailResult clears it.
                _hasMoreGlobal = true;

                // After a reset the tail starts at 0, so a five-entry first page leaves it at 5.
                _globalTailIndex += response.Data.Leaderboard.Count;

                CalcEmptyCells();
            }
            else
            {
                CalcEmptyCells();
            }
        }

        /// <summary>
        /// load global(top users)/nearby lists
        /// after completion update 'sets emptycells + reset them if needed'
        /// </summary>
        private void OnNearbyResult(Response<SimpleDiceUserInfoLeaderboardResponse> response)
        {
            // A successful response with no entries stores that list but skips CalcEmptyCells, so
            // padding and bindings are not refreshed for it.
            if (response.Error == null && response.Data != null)
            {
                _nearbyEntries = response.Data.Leaderboard;
                if (_nearbyEntries != null && _nearbyEntries.Count > 0)
                {
                    foreach (LeaderboardDiceUserInfoEntry entry in _nearbyEntries)
                    {
                        if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                        {
                            _deviceUser = entry;
                        }
                    }
                    _hasMoreNearby = true;

                    _nearbyTailIndex += (int)_nearbyEntries[_nearbyEntries.Count - 1].Rank;

                    CalcEmptyCells();
                }
            }
            else
            {
                CalcEmptyCells();
            }
        }

        /// <summary>
        /// Appends a further page of global entries. If the user's own entry is in it, the nearby
        /// section is hidden because the user's row is now in the global list, and the nearby flags
        /// are raised at once.
        /// </summary>
        private void OnGlobalTailResult(Response<SimpleDiceUserInfoLeaderboardResponse> response)
        {
            _isLoading = false;

            if (response.Error == null && response.Data != null)
            {
                _globalTailIndex += response.Data.Leaderboard.Count;
                // A page shorter than AmountToLoad marks the end of the leaderboard: 20 requested
                // and 12 returned clears HasMoreGlobal.
                if (response.Data.Leaderboard.Count < AmountToLoad)
                {
                    _hasMoreGlobal = false;
                }

                foreach (LeaderboardDiceUserInfoEntry entry in response.Data.Leaderboard)
                {
                    if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                    {
                        _deviceUser = entry;
                        _showNearbyUsers = false;
                        RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                        RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
                    }
                }

                // Extends the existing list instead of replacing it, so the list count keeps pace
                // with _globalTailIndex.
                _globalEntries.AddRange(response.Data.Leaderboard);

                CalcEmptyCells();
            }
        }
    }

    /// <summary>
    /// Holder class for empty cells at the bottom of a leaderboard
    /// </summary>
    public class EmptyLeaderboardCell
    {
    }
