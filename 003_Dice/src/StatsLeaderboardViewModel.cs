/*
 * Backs a leaderboard screen with three lists: top global entries, entries near the device user
 * and buddy entries, plus filler cells that pad the visible rows. OnEnable resets state and queues
 * up to three network requests, but only when the stats manager reports the leaderboards menu as
 * opened. Each response callback stores its list and calls CalcEmptyCells, which rebuilds the
 * padding and ends in LoadEntries, which raises property changes for the bound view.
 * LoadMoreGlobal and LoadMoreNearby page further entries by advancing tail indexes, and they clear
 * the has-more flags once a page comes back short. The two toggle methods choose which list
 * LoadEntries publishes, and a FacebookConnectedEvent handler re-requests the buddy list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Localization;
using RentaFen;
using TorneVik;
using TorneVik.Common;
using TorneVik.Client.Services;

public class StatsLeaderboardViewModel : ViewModel
{
    /// <summary>
    /// Page size for LoadMoreGlobal and LoadMoreNearby; a response with fewer entries than this
    /// ends paging for that list.
    /// </summary>
    private const int AmountToLoad = 20;
    private const int TimeToCheck = 60;
    /// <summary>
    /// Row budget for each tab; CalcEmptyCells pads each tab up to this many rows with
    /// EmptyLeaderboardCell items.
    /// </summary>
    private const int EmptyCellMaxCount = 7;
    List<LeaderboardUserInfoEntry> _globalEntries = new List<LeaderboardUserInfoEntry>();
    List<LeaderboardUserInfoEntry> _buddiesEntries = new List<LeaderboardUserInfoEntry>();
    List<LeaderboardUserInfoEntry> _nearbyEntries = new List<LeaderboardUserInfoEntry>();
    List<EmptyLeaderboardCell> _emptyGlobalCells = new List<EmptyLeaderboardCell>();
    List<EmptyLeaderboardCell> _emptyBuddyCells = new List<EmptyLeaderboardCell>();
    /// <summary>
    /// Resolved in OnEnable and read by ReloadBuddies without a null check, so OnEnable must run
    /// before a FacebookConnectedEvent arrives.
    /// </summary>
    StatsManager _statsManager;


    public StatsLeaderboardViewModel()
    {
    }

    public string HeaderTitle
    {
        get
        {
            return LocalizationManager.GetString("LeaderboardsHeader", "Leaderboards", "Header for the Leaderboards page");
        }
    }

    void Awake()
    {
        // Each FacebookConnectedEvent clears the buddy list and requests it again.
        DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>(evt => ReloadBuddies());
    }

    private void LoadEntries()
    {
        // Only the list for the active tab is published, but the flags and both filler lists are
        // raised on every call, so the padding and load-more controls stay current on either tab.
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
        RaisePropertyChanged("EmptyGlobalCells", EmptyGlobalCells);
        RaisePropertyChanged("EmptyBuddyCells", EmptyBuddyCells);
    }

    public IEnumerable<LeaderboardUserInfoEntry> GlobalEntries
    {
        get { return _globalEntries.AsEnumerable(); }
    }

    public IEnumerable<LeaderboardUserInfoEntry> NearbyEntries
    {
        get { return _nearbyEntries; }
    }

    public IEnumerable<LeaderboardUserInfoEntry> BuddiesEntries
    {
        get { return _buddiesEntries.AsEnumerable(); }
    }

    public IEnumerable<EmptyLeaderboardCell> EmptyGlobalCells
    {
        get { return _emptyGlobalCells; }
    }

    public IEnumerable<EmptyLeaderboardCell> EmptyBuddyCells
    {
        get { return _emptyBuddyCells; }
    }

    // Base MonoBehaviour member
    protected override void OnEnable()
    {
        base.OnEnable();

        if (_statsManager == null)
        {
            _statsManager = CommonServiceFactory.GetService<StatsManager>();
        }

        // Enabling the view while the stats manager does not report the menu as opened leaves the
        // previously loaded lists untouched.
        if (_statsManager.HasOpenedLeaderboardsMenu ||
                (_statsManager.HasOpenedLeaderboardsMenu && _globalEntries.IsNullOrEmpty()))
        {
            // Clears the lists and flags so this round's responses land on a fresh state; the
            // reset sets _showNearbyUsers to true, so the nearby check below passes on every load
            // that reaches it.
            ResetLeaderboardValues();
            // Passes 1 and 5, the same start-and-count shape that LoadMoreGlobal passes as tail +
            // 1 and AmountToLoad.
            NetworkRequest friendsEntriesRequest = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetAwardsLeaderboardEntries(LeaderboardLoadBehavior.Top, 1, 5, response =>
            {
                if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                {
                    // Replaces the list reference with the response's own list, so later AddRange
                    // calls in LoadMoreGlobal append to that object.
                    _globalEntries = response.Data.Leaderboard;
                    foreach (LeaderboardUserInfoEntry lue in _globalEntries)
                    {
                        if (lue.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                        {
                            // Remembers the entry whose user id matches the signed-in user; when
                            // several callbacks find it, the last one to run wins.
                            _deviceUser = lue;
                        }
                    }
                    // Assumes more pages exist whatever the size of this first response; only
                    // LoadMoreGlobal clears the flag, when a page comes back short.
                    _hasMoreGlobal = true;
                    // The global tail counts entries received: 5 entries take it from 0 to 5, so
                    // the next LoadMoreGlobal starts at 6.
                    _globalTailIndex += response.Data.Leaderboard.Count;
                    CalcEmptyCells();
                }
                else
                {
                    // Padding is recomputed on failure too, so the view still receives filler
                    // cells and notifications.
                    CalcEmptyCells();
                }
            });
            NetworkService.QueueNetworkRequest(friendsEntriesRequest);

            if (_showNearbyUsers)
            {
                friendsEntriesRequest =
                    CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>()
                        .GetAwardsNearbyLeaderboardEntries(LeaderboardLoadBehavior.Near,
                            CommonServiceFactory.GetService<UserService>().User.Id, 5,
                            response =>
                            {
                                if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                                {
                                    _nearbyEntries = response.Data.Leaderboard;
                                    foreach (LeaderboardUserInfoEntry lue in _nearbyEntries)
                                    {
                                        if (lue.UserId ==
                                            CommonServiceFactory.GetService<UserService>().User.Id)
                                        {
                                            _deviceUser = lue;
                                        }
                                    }
                                    _hasMoreNearby = true;
                                    if (_nearbyEntries.Count > 0)
                                    {
                                        // The nearby tail advances by the last entry's rank, not
                                        // by count: if the last nearby entry has rank 42, the tail
                                        // goes from 0 to 42 and LoadMoreNearby then starts at 43.
                                        _nearbyTailIndex += (int)_nearbyEntries[_nearbyEntries.Count - 1].Rank;
                                    }
                                    CalcEmptyCells();
                                }
                                else
                                {
                                    CalcEmptyCells();
                                }
                            });

                NetworkService.QueueNetworkRequest(friendsEntriesRequest);
            }

            // The buddy list is requested only while Facebook is connected; otherwise it stays
            // empty after the reset and CalcEmptyCells gives that tab all 7 filler rows.
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
            {
                friendsEntriesRequest =
                    CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>()
                        .GetAwardsBuddiesLeaderboardEntries(LeaderboardLoadBehavior.Near,
                            response =>
                            {
                                if (response.Error == null && response.Data != null)
                                {
                                    // Unlike the global and nearby callbacks, this one accepts a
                                    // null Leaderboard and stores it as an empty list.
                                    _buddiesEntries = response.Data.Leaderboard ?? new List<LeaderboardUserInfoEntry>();
                                    CalcEmptyCells();
                                }
                                else
                                {
                                    CalcEmptyCells();
                                }
                            });

                NetworkService.QueueNetworkRequest(friendsEntriesRequest);
            }
        }
    }

    /// <summary>
    /// Clears the list before checking the conditions, so when they fail the list is left empty and
    /// no padding is recomputed or raised.
    /// </summary>
    private void ReloadBuddies()
    {
        _buddiesEntries.Clear();
        if (_statsManager.HasOpenedLeaderboardsMenu && CommonServiceFactory.GetService<FacebookManager>().IsConnected)
        {
            // Shares the loading flag that LoadMoreGlobal checks, so global paging is blocked
            // until this buddy response arrives.
            _isLoading = true;
            NetworkRequest friendsEntriesRequest = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetAwardsBuddiesLeaderboardEntries(LeaderboardLoadBehavior.Near, response =>
            {
                _isLoading = false;
                if (response.Error == null && response.Data != null)
                {
                    _buddiesEntries = response.Data.Leaderboard ?? new List<LeaderboardUserInfoEntry>();
                    CalcEmptyCells();
                }
                else
                {
                    CalcEmptyCells();
                }
            });

            NetworkService.QueueNetworkRequest(friendsEntriesRequest);
        }
    }

    /// <summary>
    /// Worked example: 5 global entries, more global pages and 5 nearby entries give 7 − 5 − 1 − 5
    /// = −4, so there is no global filler; 3 buddies give 7 − 3 = 4 buddy filler cells.
    /// </summary>
    private void CalcEmptyCells()
    {
        int count = EmptyCellMaxCount;
        if (!_globalEntries.IsNullOrEmpty())
        {
            count -= _globalEntries.Count;
        }
        // One row is kept for the load-more control while more global entries can be fetched.
        if (_hasMoreGlobal)
        {
            count--;
        }
        // Nearby entries are shown on the global tab, so they use the same row budget.
        if (ShowNearbyUsers)
        {
            if (!_nearbyEntries.IsNullOrEmpty())
            {
                count -= _nearbyEntries.Count;
            }
        }
        // The filler list is rebuilt from scratch each time, and a zero or negative count leaves
        // it empty.
        _emptyGlobalCells.Clear();
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                _emptyGlobalCells.Add(new EmptyLeaderboardCell());
            }
        }

        int countBuds = EmptyCellMaxCount;
        if (!_buddiesEntries.IsNullOrEmpty())
        {
            countBuds -= _buddiesEntries.Count;
        }
        _emptyBuddyCells.Clear();
        if (countBuds > 0)
        {
            for (int i = 0; i < countBuds; i++)
            {
                _emptyBuddyCells.Add(new EmptyLeaderboardCell());
            }
        }

        LoadEntries();
    }

    /// <summary>
    /// Clears the existing list objects in place rather than replacing them, and sets the tab back
    /// to global.
    /// </summary>
    private void ResetLeaderboardValues()
    {
        _globalEntries.Clear();
        _nearbyEntries.Clear();
        _buddiesEntries.Clear();
        _showNearbyUsers = true;
        _hasMoreGlobal = false;
        _hasMoreNearby = false;
        _globalTailIndex = _nearbyTailIndex = 0;
        _isGlobalList = true;
        RaisePropertyChanged(null, null);
    }

    /// <summary>
    /// Registers this instance with the service factory and stores it in the Views registry so
    /// other code can reach it.
    /// </summary>
    private void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().StatsLeaderboardView = this;
    }

    public Color32 GlobalListTextColor
    {
        // The active tab's label takes the first color and the inactive tab's label takes the
        // second; the two getters swap on IsGlobalList.
        get { return IsGlobalList ? _activeListTextColor : _inactiveListTextColor; }
    }

    public Color32 BuddyListTextColor
    {
        get { return IsGlobalList ? _inactiveListTextColor : _activeListTextColor; }
    }

    public void ToggleGlobalList()
    {
        // Both toggles fire the same trigger, then republish the flag and both label colors before
        // LoadEntries pushes the selected list.
        RaiseTrigger("ListSelectButton", null);
        _isGlobalList = true;
        RaisePropertyChanged("IsGlobalList", IsGlobalList);
        RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
        RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);
        LoadEntries();
    }

    public void ToggleBuddyList()
    {
        RaiseTrigger("ListSelectButton", null);
        _isGlobalList = false;
        RaisePropertyChanged("IsGlobalList", IsGlobalList);
        RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
        RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);
        LoadEntries();
    }

    public void LoadMoreGlobal()
    {
        // The _isLoading guard stops repeated calls from queuing overlapping requests; the
        // callback clears the flag whether or not the response was usable.
        if (!_isLoading)
        {
            _isLoading = true;
            // Starts just after the last received entry: with a tail of 5, it requests 20 entries
            // from position 6.
            NetworkRequest friendsEntriesRequest = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetAwardsLeaderboardEntries(LeaderboardLoadBehavior.Near, _globalTailIndex + 1, AmountToLoad, response =>
            {
                if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                {
                    _globalTailIndex += response.Data.Leaderboard.Count;
                    // A short page marks the end: if 12 of 20 come back, the more flag clears and
                    // one filler cell takes the row the load-more control used.
                    if (response.Data.Leaderboard.Count < AmountToLoad)
                    {
                        _hasMoreGlobal = false;
                        _emptyGlobalCells.Add(new EmptyLeaderboardCell());
                    }

                    foreach (LeaderboardUserInfoEntry lue in response.Data.Leaderboard)
                    {
                        if (lue.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                        {
                            _deviceUser = lue;
                            // Once the device user shows up in the global list, the separate
                            // nearby block is hidden, and HasMoreNearby turns false through its
                            // getter.
                            _showNearbyUsers = false;
                            RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                            RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
                        }
                    }

                    // Appended after the scan; LoadEntries then republishes the enlarged list.
                    _globalEntries.AddRange(response.Data.Leaderboard);
                    LoadEntries();
                }
                _isLoading = false;
            });

            NetworkService.QueueNetworkRequest(friendsEntriesRequest);
        }
    }

    /// <summary>
    /// Unlike LoadMoreGlobal, this method neither checks nor sets _isLoading, so each call queues
    /// its own request.
    /// </summary>
    public void LoadMoreNearby()
    {
        NetworkRequest friendsEntriesRequest =
            CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>()
                .GetAwardsLeaderboardEntries(LeaderboardLoadBehavior.Near,
                    _nearbyTailIndex + 1, AmountToLoad,
                    response =>
                    {
                        if (response.Error == null && response.Data != null)
                        {
                            // Here the tail advances by the count of entries received, whereas the
                            // first nearby load advanced it by rank.
                            _nearbyTailIndex += response.Data.Leaderboard.Count;
                            if (response.Data.Leaderboard.Count < AmountToLoad)
                            {
                                _hasMoreNearby = false;
                                // The filler goes into the global filler list because nearby rows
                                // share the global tab.
                                _emptyGlobalCells.Add(new EmptyLeaderboardCell());
                            }

                            foreach (LeaderboardUserInfoEntry lue in response.Data.Leaderboard)
                            {
                                if (lue.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                                {
                                    _deviceUser = lue;
                                }
                            }

                            _nearbyEntries.AddRange(response.Data.Leaderboard);
                            LoadEntries();
                        }
                    });

        NetworkService.QueueNetworkRequest(friendsEntriesRequest);
    }

    private bool _isGlobalList = true;
    public bool IsGlobalList
    {
        get { return _isGlobalList; }
    }

    bool _showNearbyUsers = true;
    LeaderboardUserInfoEntry _deviceUser;
    bool _hasMoreGlobal = false;
    bool _hasMoreNearby = false;
    int _globalTailIndex = 0;
    int _nearbyTailIndex = 0;
    bool _isLoading = false;

    public bool HasMoreGlobal
    {
        get { return _hasMoreGlobal; }
    }

    public bool HasMoreNearby
    {
        get
        {
            // False once the device user has been found in the global list, even if more nearby
            // pages exist.
            return _hasMoreNearby && _showNearbyUsers;
        }
    }

    public bool ShowNearbyUsers
    {
        get { return _showNearbyUsers; }
    }

    public LeaderboardUserInfoEntry DeviceUser
    {
        // The entry last matched to the signed-in user by any load callback, or null if none
        // matched.
        get { return _deviceUser; }
    }

    Color32 _activeListTextColor = new Color32(46, 101, 138, 255);
    Color32 _inactiveListTextColor = new Color32(240, 231, 231, 255);
}
