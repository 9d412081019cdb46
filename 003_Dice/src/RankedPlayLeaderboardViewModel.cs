/*
 * A view model for the ranked-play leaderboard screen: it fetches global, nearby and buddy
 * rankings for the active season and exposes them to the view through property-change
 * notifications. OnEnable resets state and queues up to three requests; each response callback
 * stores its list and calls LoadEntries, which notifies only the lists that belong to the selected
 * tab. LoadMoreGlobal pages further global entries using _globalTailIndex, and _isLoading keeps a
 * second page request from starting while one is in flight. The device user's own entry is looked
 * for in every global and nearby response, and finding it in the global list hides the nearby
 * section.
 */
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using RentaFen;
using UnityEngine;

/// <summary>
/// Holds three separate entry lists, and _isGlobalList chooses which of them the view is told
/// about.
/// </summary>
public class RankedPlayLeaderboardViewModel : ViewModel
{
    /// <summary>
    /// Page size for each LoadMoreGlobal request.
    /// </summary>
    private const int AmountToLoad = 20;
    private const int TimeToCheck = 60;

    private TournamentManager _tm;

    // Global leaderboard model variables
    private List<LeaderboardEntry<DiceUserInfo>> _globalEntries = new List<LeaderboardEntry<DiceUserInfo>>();
    /// <summary>
    /// Entry belonging to the signed-in user; whichever global or nearby response last contained
    /// that user's id overwrites it.
    /// </summary>
    private LeaderboardEntry<DiceUserInfo> _deviceUser;
    private bool _hasGlobalUsers;
    private bool _hasMoreGlobal;
    private bool _hasMoreNearby;
    /// <summary>
    /// Count of global entries received so far, so the next page starts at _globalTailIndex + 1.
    /// </summary>
    private int _globalTailIndex;
    /// <summary>
    /// Set while a paging or buddy reload request is outstanding; LoadMoreGlobal returns early
    /// while it is true.
    /// </summary>
    private bool _isLoading;

    // Buddies leaderboard model variables
    private List<LeaderboardEntry<DiceUserInfo>> _buddiesEntries = new List<LeaderboardEntry<DiceUserInfo>>();
    // Nearby leaderboard model variables
    private List<LeaderboardEntry<DiceUserInfo>> _nearbyEntries = new List<LeaderboardEntry<DiceUserInfo>>();

    // View model variables
    private bool _isGlobalList = true;
    /// <summary>
    /// Cleared once the user appears in the global list, since the nearby section would only repeat
    /// them.
    /// </summary>
    private bool _showNearbyUsers = true;
    /// <summary>
    /// Starts true and is cleared when buddy data arrives or when Facebook is not connected.
    /// </summary>
    private bool _showEmptyBuddyText = true;

    public RankedPlayLeaderboardViewModel()
    {}

    private void Awake()
    {
        // Connecting Facebook after the screen has loaded fetches the buddy list again.
        DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>(evt => ReloadBuddies());
    }

    #region Properties

    public string HeaderTitle
    {
        get { return LocalizationManager.GetString("LeaderboardsHeader", "Leaderboards", "Header for the Leaderboards page"); }
    }

    #endregion

    #region Properties for view

    /// <summary>
    /// Only the lists for the visible tab are re-raised, but the two paging flags are raised in
    /// both cases.
    /// </summary>
    private void LoadEntries()
    {
        if (IsGlobalList)
        {
            RaisePropertyChanged("GlobalEntries", GlobalEntries);
            RaisePropertyChanged("NearbyEntries", NearbyEntries);

            RaisePropertyChanged("HasGlobalUsers", HasGlobalUsers);
            RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
        }
        else
        {
            RaisePropertyChanged("BuddiesEntries", BuddiesEntries);

            RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
        }

        RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
        RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
    }

    public IEnumerable<LeaderboardEntry<DiceUserInfo>> GlobalEntries { get { return _globalEntries; } }
    public IEnumerable<LeaderboardEntry<DiceUserInfo>> BuddiesEntries { get { return _buddiesEntries; } }
    public IEnumerable<LeaderboardEntry<DiceUserInfo>> NearbyEntries { get { return _nearbyEntries; } }

    public bool ShowNearbyUsers { get { return _showNearbyUsers; } }
    public bool HasGlobalUsers { get { return _hasGlobalUsers; } }

    public bool ShowEmptyBuddyText { get { return _showEmptyBuddyText; } }

    #endregion

    #region Lifecycle methods

    protected override void OnEnable()
    {
        base.OnEnable();

        if (_tm == null && CommonServiceFactory.ServiceExists<TournamentManager>())
        {
            _tm = CommonServiceFactory.GetService<TournamentManager>();
        }

        // Data is reloaded only when the tournament manager reports that the ranked-play
        // leaderboard menu has been opened; otherwise whatever lists were already loaded stay.
        if ((_tm != null && _tm.HasOpenedRankedPlayLeaderboardMenu) ||
            (_tm != null && _tm.HasOpenedRankedPlayLeaderboardMenu && _globalEntries.IsNullOrEmpty()))
        {
            // Clearing first means that a failed request leaves empty lists rather than stale
            // entries from an earlier visit.
            ResetLeaderboardValues();

            var rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
            if (rankedPlayManager.ActiveSeason != null)
            {
                // The first global page asks for 5 entries starting at rank 1; later pages come
                // from LoadMoreGlobal.
                var leaderboardRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetRankedPlayLeaderboardEntries(
                    rankedPlayManager.ActiveSeason.Season.SeasonKey, 1, 5,
                    response =>
                    {
                        if (response != null &&
                            response.Error == null &&
                            response.Data != null &&
                            response.Data.Leaderboard != null)
                        {
                            // This replaces the list object, and LoadMoreGlobal later appends to
                            // this same list.
                            _globalEntries = response.Data.Leaderboard;
                            foreach (var entry in _globalEntries)
                            {
                                if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                                {
                                    _deviceUser = entry;
                                    _showNearbyUsers = false;
                                    RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                                    RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
                                }
                            }

                            // With 5 entries returned, the tail index goes from 0 to 5, so the
                            // next page starts at rank 6.
                            _globalTailIndex += response.Data.Leaderboard.Count;
                            _hasGlobalUsers = true;
                            // Set to true whatever the page size; only LoadMoreGlobal clears it,
                            // when a page comes back short.
                            _hasMoreGlobal = true;

                            LoadEntries();
                        }
                    });

                NetworkService.QueueNetworkRequest(leaderboardRequest);

                // Tested when the request is queued, so it holds the value in effect at that
                // moment, not the result of the global request above.
                if (_showNearbyUsers)
                {
                    // Asks for nearby entries using the signed-in user's id with a count of 5.
                    leaderboardRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetNearbyRankedPlayLeaderboardEntries(
                        rankedPlayManager.ActiveSeason.Season.SeasonKey, CommonServiceFactory.GetService<UserService>().User.Id, 5,
                        response =>
                        {
                            if (response != null &&
                                response.Error == null &&
                                response.Data != null &&
                                response.Data.Leaderboard != null)
                            {
                                _nearbyEntries = response.Data.Leaderboard;
                                foreach (var entry in _nearbyEntries)
                                {
                                    if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                                    {
                                        _deviceUser = entry;
                                    }
                                }
                                // HasMoreNearby still returns false if the global list has already
                                // hidden the nearby section.
                                _hasMoreNearby = true;

                                LoadEntries();
                            }
                        });

                    NetworkService.QueueNetworkRequest(leaderboardRequest);
                }

                // Buddy rankings need a Facebook connection; without one the empty-buddy text is
                // hidden rather than shown.
                if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
                {
                    leaderboardRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesRankedPlayLeaderboardEntries(
                        rankedPlayManager.ActiveSeason.Season.SeasonKey,
                        (response) =>
                        {
                            if (response != null &&
                                response.Error == null &&
                                response.Data != null &&
                                response.Data.Leaderboard != null)
                            {
                                _buddiesEntries = response.Data.Leaderboard;
                                _showEmptyBuddyText = false;
                                LoadEntries();
                            }
                        }
                    );

                    NetworkService.QueueNetworkRequest(leaderboardRequest);
                }
                else
                {
                    _showEmptyBuddyText = false;
                    RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
                }
            }
        }
    }

    /// <summary>
    /// Runs on FacebookConnectedEvent; the buddy list is emptied and the empty text shown until a
    /// response replaces them, under the same menu-opened and active-season guards as OnEnable.
    /// </summary>
    private void ReloadBuddies()
    {
        _buddiesEntries.Clear();
        _showEmptyBuddyText = true;
        RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
        if (_tm != null && _tm.HasOpenedRankedPlayLeaderboardMenu)
        {
            var rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
            if (rankedPlayManager.ActiveSeason != null)
            {
                if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
                {
                    // This also blocks LoadMoreGlobal until the buddy response arrives.
                    _isLoading = true;

                    var leaderboardRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesRankedPlayLeaderboardEntries(
                        rankedPlayManager.ActiveSeason.Season.SeasonKey,
                        (response) =>
                        {
                            // Cleared before the response is checked, so a failed request does not
                            // leave paging blocked.
                            _isLoading = false;

                            if (response != null &&
                                response.Error == null &&
                                response.Data != null &&
                                response.Data.Leaderboard != null)
                            {
                                _buddiesEntries = response.Data.Leaderboard;
                                _showEmptyBuddyText = false;
                                LoadEntries();
                            }
                        }
                    );

                    NetworkService.QueueNetworkRequest(leaderboardRequest);
                }
                else
                {
                    _showEmptyBuddyText = false;
                    RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
                }
            }
        }
    }

    private void OnLoaded()
    {
        // Registers this instance with the service factory so other code can look it up.
        CommonServiceFactory.Register(this);
    }

    #endregion

    #region View methods

    /// <summary>
    /// Puts every list and flag back to its starting value, including switching back to the global
    /// tab.
    /// </summary>
    private void ResetLeaderboardValues()
    {
        _globalEntries.Clear();
        _buddiesEntries.Clear();
        _nearbyEntries.Clear();
        _showEmptyBuddyText = true;
        _showNearbyUsers = true;
        _hasMoreGlobal = false;
        _hasMoreNearby = false;
        _globalTailIndex = 0;
        _isGlobalList = true;

        RaisePropertyChanged();
    }

    public bool HasMoreGlobal { get { return _hasMoreGlobal; } }
    /// <summary>
    /// True only when nearby data has loaded and the user was not found in the global list.
    /// </summary>
    public bool HasMoreNearby { get { return _hasMoreNearby && _showNearbyUsers; } }

    /// <summary>
    /// Requests the next AmountToLoad global entries, starting just after the last rank received.
    /// </summary>
    public void LoadMoreGlobal()
    {
        // Do not allow more leaderboard values to be loaded if there are currently requests in queue to do so
        if (_isLoading)
            return;
        
        _isLoading = true;

        var leaderboardRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetRankedPlayLeaderboardEntries(
            CommonServiceFactory.GetService<RankedPlayManager>().ActiveSeason.Season.SeasonKey, _globalTailIndex + 1, AmountToLoad,
            response =>
            {
                // Reset first so that an error response still allows another attempt.
                _isLoading = false;
                // As in the other callbacks, response and Leaderboard are checked for null
                // here.
                if (response != null &&
                    response.Error == null &&
                    response.Data != null &&
                    response.Data.Leaderboard != null)
                {
                    _globalTailIndex += response.Data.Leaderboard.Count;
                    // A short page marks the end: for example, from a tail of 25, a reply of 12
                    // moves the tail to 37 and turns off further paging.
                    if (response.Data.Leaderboard.Count < AmountToLoad)
                    {
                        _hasMoreGlobal = false;
                    }
                    // Checks to see if the current user is in the global leaderboard and, if so, sets that info in the model
                    foreach (var entry in response.Data.Leaderboard)
                    {
                        if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                        {
                            _deviceUser = entry;
                            _showNearbyUsers = false;
                            RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                            RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
                        }
                    }
                    // Appended after the scan, so the device user check looks only at the new
                    // page.
                    _globalEntries.AddRange(response.Data.Leaderboard);

                    LoadEntries();
                }
            });

        NetworkService.QueueNetworkRequest(leaderboardRequest);
    }

    /// <summary>
    /// Both toggles fire the same animation trigger and then re-raise the lists for the newly
    /// selected tab.
    /// </summary>
    public void ToggleGlobalList()
    {
        RaiseTrigger("ListSelectButton");
        _isGlobalList = true;
        RaisePropertyChanged("IsGlobalList", IsGlobalList);
        LoadEntries();
    }

    public void ToggleBuddyList()
    {
        RaiseTrigger("ListSelectButton");
        _isGlobalList = false;
        RaisePropertyChanged("IsGlobalList", IsGlobalList);
        LoadEntries();
    }

    public bool IsGlobalList { get { return _isGlobalList; } }

    /// <summary>
    /// Null until a global or nearby response contains the signed-in user.
    /// </summary>
    public LeaderboardEntry<DiceUserInfo> DeviceUser { get { return _deviceUser; } }

    #endregion
}
