/*
 * Keeps three leaderboard lists (global, buddies and nearby) for each of two season kinds,
 * tournament and DMS, and exposes the lists of the selected kind as bindable properties. Setting
 * SeasonDisplayType runs Reload unless a load is already in flight. Reload clears the selected
 * kind's lists and queues requests for the first global page, five entries around the current user
 * and, when Facebook is connected, the buddy entries. Each response callback stores its data, sets
 * display flags and calls LoadEntries to raise change notifications. LoadMoreGlobal pages further
 * global entries from a running tail index, and a coroutine started in OnEnable refreshes the
 * season countdown once a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SeasonsLeaderboardViewModel : ViewModel
{
    /// <summary>
    /// Page size for global entries, used for the first page and each later page. A later page
    /// holding fewer than 20 entries ends paging.
    /// </summary>
    const int AmountToLoad = 20;
    const int TimeToCheck = 60;

    /// <summary>
    /// One set of lists per season kind, stored in _leaderboardInfo at index (int)SeasonType.
    /// </summary>
    public class SeasonLeaderboardInformation
    {
        public List<LeaderboardEntry<DiceUserInfo>> globalEntries = new List<LeaderboardEntry<DiceUserInfo>>();

        public List<LeaderboardEntry<DiceUserInfo>> buddiesEntries = new List<LeaderboardEntry<DiceUserInfo>>();

        public List<LeaderboardEntry<DiceUserInfo>> nearbyEntries = new List<LeaderboardEntry<DiceUserInfo>>();
    }

    /// <summary>
    /// Init (-1) means no kind is selected yet. Tournament (0) and Dms (1) double as indices into
    /// _leaderboardInfo, which is why the code checks for Init before indexing.
    /// </summary>
    public enum SeasonType
    {
        Init = -1,
        Tournament,
        Dms
    }

    /// <summary>
    /// Sized from the number of enum names, which is three, so indices 0 and 1 are always valid.
    /// </summary>
    SeasonLeaderboardInformation[] _leaderboardInfo;

    SeasonType _seasonType = SeasonType.Init;
    /// <summary>
    /// A repeated assignment of the same value is ignored. Otherwise the list properties and
    /// PrizeCells are re-raised, because both depend on the kind. If a load is already running,
    /// Reload is skipped and the new kind's slot keeps the entries it held before.
    /// </summary>
    public SeasonType SeasonDisplayType
    {
        get { return _seasonType; }
        set
        {
            if (_seasonType == value)
                return;

            _seasonType = value;

            if (!_isLoading)
                this.Reload();

            LoadEntries();

            this.RaisePropertyChanged("PrizeCells", PrizeCells);
        }
    }

    /// <summary>
    /// Handle passed by ref to StartOrRestartCoroutine in OnEnable, so each enable replaces the
    /// running countdown routine rather than adding to it.
    /// </summary>
    UnityEngine.Coroutine _updateTimerRoutine;

    /// <summary>
    /// Both managers are fetched lazily in Reload and stay null until then. That is why PrizeCells
    /// and CountdownText null-check them.
    /// </summary>
    TournamentManager _tm;
    DMSSeasonManager _dmsm;

    /// <summary>
    /// Fills every slot up front, so the getters that index _leaderboardInfo always find a non-null
    /// information object.
    /// </summary>
    public SeasonsLeaderboardViewModel()
    {
        _leaderboardInfo = new SeasonLeaderboardInformation[System.Enum.GetNames(typeof(SeasonType)).Length];
        for (int i = 0; i < _leaderboardInfo.Length; i++)
        {
            _leaderboardInfo[i] = new SeasonLeaderboardInformation();
        }
    }

    /// <summary>
    /// Registers this instance with CommonServiceFactory, the same registry this class reads its
    /// managers and services from.
    /// </summary>
    void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

    /// <summary>
    /// When Facebook connects, only the buddy list is refetched. The Init check keeps ReloadBuddies
    /// from indexing the array with -1.
    /// </summary>
    void Awake()
    {
        DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>((evt) => {
            if (_leaderboardInfo != null && _seasonType != SeasonType.Init)
                this.ReloadBuddies();
        });
    }

    public string HeaderTitle
    {
        get
        {
            return LocalizationManager.GetString("LeaderboardsHeader", "Leaderboards", "Header for the Leaderboards page");
        }
    }

    /// <summary>
    /// Raises notifications only for the lists of the visible tab (global and nearby, or buddies),
    /// plus the flags both tabs share. The tab toggles call it so the newly shown tab gets its
    /// current data.
    /// </summary>
    void LoadEntries()
    {
        if(IsGlobalList)
        {
            this.RaisePropertyChanged("GlobalEntries", GlobalEntries);
            this.RaisePropertyChanged("NearbyEntries", NearbyEntries);
            this.RaisePropertyChanged("HasGlobalUsers", HasGlobalUsers);
            this.RaisePropertyChanged("HasNearbyUsers", HasNearbyUsers);
        }
        else
        {   
            this.RaisePropertyChanged("BuddiesEntries", BuddiesEntries);
            this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
            this.RaisePropertyChanged("ShowBuddyList", ShowBuddyList);
        }
        this.RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
        this.RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
        this.RaisePropertyChanged("IsDMSLeaderboard", IsDMSLeaderboard);
    }

    #region Properties

    public IEnumerable<LeaderboardEntry<DiceUserInfo>> GlobalEntries
    {
        get
        {
            return _leaderboardInfo[(int)_seasonType].globalEntries;
        }
    }

    public IEnumerable<LeaderboardEntry<DiceUserInfo>> BuddiesEntries
    {
        get
        {
            return _leaderboardInfo[(int)_seasonType].buddiesEntries;
        }
    }

    public IEnumerable<LeaderboardEntry<DiceUserInfo>> NearbyEntries
    {
        get
        {
            return _leaderboardInfo[(int)_seasonType].nearbyEntries;
        }
    }

    /// <summary>
    /// Rewards of the active season for the selected kind. Returns an empty sequence when no kind
    /// is selected, the manager has not been fetched yet, or there is no active season.
    /// </summary>
    public IEnumerable<RankRewardModel> PrizeCells
    {
        get
        {
            if (_seasonType == SeasonType.Tournament && _tm != null && _tm.ActiveSeason != null)
                return _tm.ActiveSeason.Season.RankRewards.NullSafeEnumerable();
            else if (_seasonType == SeasonType.Dms && _dmsm != null && _dmsm.ActiveSeason != null)
                return _dmsm.ActiveSeason.Season.RankRewards.NullSafeEnumerable();
            else
                return Enumerable.Empty<RankRewardModel>();
        }
    }

    /// <summary>
    /// Set true by the nearby and first-page global callbacks and reset to false by
    /// ResetLeaderboardValues.
    /// </summary>
    bool _hasNearbyUsers = false;
    public bool HasNearbyUsers
    {
        get { return _hasNearbyUsers; }
    }

    bool _hasGlobalUsers = false;
    public bool HasGlobalUsers
    {
        get { return _hasGlobalUsers; }
    }

    /// <summary>
    /// Starts true and returns to true on each reset. It becomes false both when buddy entries
    /// arrive and when Facebook is not connected.
    /// </summary>
    bool _showEmptyBuddyText = true;
    public bool ShowEmptyBuddyText
    {
        get { return _showEmptyBuddyText; }
    }

    /// <summary>
    /// Turns true only after a buddy response with a leaderboard is stored.
    /// </summary>
    bool _showBuddyList = false;
    public bool ShowBuddyList
    {
        get { return _showBuddyList; }
    }

    bool _isDMSLeaderboard;
    /// <summary>
    /// Derived from _seasonType on every read; the _isDMSLeaderboard field is not consulted.
    /// </summary>
    public bool IsDMSLeaderboard
    {
        get { return _seasonType == SeasonType.Dms ? true : false; }
    }
    #endregion Properties

    #region Overrides

    /// <summary>
    /// Reloads on every enable unless a load is in flight, so the lists are refetched each time the
    /// view reappears.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (!_isLoading)
            this.Reload();

        this.StartOrRestartCoroutine(ref _updateTimerRoutine, this.RefreshTimerCor());
    }

    /// <summary>
    /// The loop stops once the object leaves the active hierarchy, and OnEnable starts it again.
    /// CountdownText is re-raised each second because it depends on the current server time.
    /// </summary>
    private IEnumerator RefreshTimerCor()
    {
        while (this.gameObject.activeInHierarchy)
        {
            this.RaisePropertyChanged("CountdownText", CountdownText);

            yield return new WaitForSeconds(1.0f);
        }
    }

    #endregion Overrides

    #region Reloading

    /// <summary>
    /// A single flag shared by every request. It is set before queuing and cleared by each callback
    /// on success or failure, so the first response to return clears it even while other requests
    /// are still pending.
    /// </summary>
    bool _isLoading;
    /// <summary>
    /// Acts only when the selected kind's manager reports that its season leaderboard menu has been
    /// opened. It clears that kind's lists and resets the flags, then, when an active season
    /// exists, queues requests in this order: global, nearby, buddies.
    /// </summary>
    void Reload()
    {
        if(_tm == null)
            _tm = CommonServiceFactory.GetService<TournamentManager>();

        if(_dmsm == null)
            _dmsm = CommonServiceFactory.GetService<DMSSeasonManager>();

        // This block and the tournament block below are mutually exclusive, because _seasonType
        // cannot match both.
        if (_seasonType == SeasonType.Dms && _dmsm.HasOpenedSeasonLeaderboardMenu )
        {
            _isLoading = true;

            //Clear out the entries
            this.ResetLeaderboardValues();
            // Without an active season the lists stay empty after the reset and no request is
            // queued.
            if (_dmsm.ActiveSeason != null)
            {
                //Load global first
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSLeaderboardEntries(_dmsm.ActiveSeason.Season.SeasonKey, 1, null,
                                                                                                          AmountToLoad, OnDmsGlobalEntriesLoaded);
                // First global page: start index 1 with AmountToLoad entries; the response is
                // handled by OnDmsGlobalEntriesLoaded.
                NetworkService.QueueNetworkRequest(request);

                //Load Nearby Users
                request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSLeaderboardEntries(_dmsm.ActiveSeason.Season.SeasonKey, null, 
                                                                                                         CommonServiceFactory.GetService<UserService>().User.Id,
                                                                                                         5, (response) => {
                    // Nearby entries are stored only while _deviceUser is null, that is, while the
                    // user has not yet been found in a loaded global page. The five entries
                    // replace the nearby list rather than extend it.
                    _isLoading = false;

                    if (response != null && response.Error == null && response.Data != null &&
                        response.Data.Leaderboard != null && _deviceUser == null)
                    {
                        _leaderboardInfo[(int)SeasonType.Dms].nearbyEntries = response.Data.Leaderboard;
                        _hasNearbyUsers = true;
                        _showNearbyUsers = true;

                        LoadEntries();
                    }
                });
                NetworkService.QueueNetworkRequest(request);

                // Buddy entries are appended to the list that ResetLeaderboardValues has just
                // emptied.
                if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
                {
                    request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSBuddyLeaderboardEntries(_dmsm.ActiveSeason.Season.SeasonKey, (response) => {
                            _isLoading = false;

                            if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                            {
                                _leaderboardInfo[(int)SeasonType.Dms].buddiesEntries.AddRange(response.Data.Leaderboard);

                                _showEmptyBuddyText = false;
                                _showBuddyList = true;

                                LoadEntries();
                            }
                        });
                    NetworkService.QueueNetworkRequest(request);
                }
                else
                {
                    // Without a Facebook connection there are no buddies to fetch, so the
                    // empty-buddy text is hidden instead of shown.
                    _showEmptyBuddyText = false;
                    this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
                }
            }
        }

        // Same sequence as the DMS block, using the tournament request methods and the Tournament
        // slot.
        if (_seasonType == SeasonType.Tournament && _tm.HasOpenedSeasonLeaderboardMenu)
        {
            _isLoading = true;

            //Clear out the entries
            this.ResetLeaderboardValues();

            if (_tm.ActiveSeason != null)
            {
                //Load global first
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournamentSeasonLeaderboardEntries(_tm.ActiveSeason.Season.SeasonKey, 1,
                                                                                            AmountToLoad, OnTournamentGlobalEntriesLoaded);
                NetworkService.QueueNetworkRequest(request);

                //Load Nearby Users
                request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetNearbyTournamentSeasonLeaderboardEntries(_tm.ActiveSeason.Season.SeasonKey,
                                                                                                         CommonServiceFactory.GetService<UserService>().User.Id,
                                                                                                         5, (response) => {
                    _isLoading = false;

                    if (response != null && response.Error == null && response.Data != null &&
                        response.Data.Leaderboard != null && _deviceUser == null)
                    {
                        _leaderboardInfo[(int)SeasonType.Tournament].nearbyEntries = response.Data.Leaderboard;
                        _hasNearbyUsers = true;
                        _showNearbyUsers = true;

                        LoadEntries();
                    }
                });
                NetworkService.QueueNetworkRequest(request);

                // As in the DMS block, buddy results are appended to the freshly cleared list and
                // turn the buddy list on.
                if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
                {
                    request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesTournamentSeasonLeaderboardEntries(_tm.ActiveSeason.Season.SeasonKey, (response) => {
                            _isLoading = false;

                            if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                            {
                                _leaderboardInfo[(int)SeasonType.Tournament].buddiesEntries.AddRange(response.Data.Leaderboard);

                                _showEmptyBuddyText = false;
                                _showBuddyList = true;

                                LoadEntries();
                            }
                        });
                    NetworkService.QueueNetworkRequest(request);
                }
                else
                {
                    _showEmptyBuddyText = false;
                    this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
                }
            }
        }
    }

    /// <summary>
    /// Refetches only the buddy list of the selected kind and leaves the global and nearby data
    /// untouched. The buddy flags are reset first, so the empty text shows until a response
    /// arrives.
    /// </summary>
    void ReloadBuddies()
    {
        //Clear out the buddy entries
        if (_leaderboardInfo != null && _leaderboardInfo.Length > 0 && _seasonType != SeasonType.Init && _leaderboardInfo[(int)_seasonType].buddiesEntries != null)
            _leaderboardInfo[(int)_seasonType].buddiesEntries.Clear();

        _showBuddyList = false;
        _showEmptyBuddyText = true;
        this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);

        // Uses the same menu-opened and active-season guards as Reload. If either fails, the list
        // stays cleared and no request is sent.
        if (_seasonType == SeasonType.Dms && _dmsm.HasOpenedSeasonLeaderboardMenu && _dmsm.ActiveSeason != null)
        {
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
            {
                _isLoading = true;
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSBuddyLeaderboardEntries(_dmsm.ActiveSeason.Season.SeasonKey, (response) => {
                        _isLoading = false;

                        if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                        {
                            _leaderboardInfo[(int)SeasonType.Dms].buddiesEntries.AddRange(response.Data.Leaderboard);

                            _showEmptyBuddyText = false;
                            _showBuddyList = true;

                            LoadEntries();
                        }
                    });
                NetworkService.QueueNetworkRequest(request);
            }
            else
            {
                _showEmptyBuddyText = false;
                this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
            }
        }

        if (_seasonType == SeasonType.Tournament && _tm.HasOpenedSeasonLeaderboardMenu && _tm.ActiveSeason != null)
        {
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
            {
                _isLoading = true;
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesTournamentSeasonLeaderboardEntries(_tm.ActiveSeason.Season.SeasonKey, (response) => {
                        _isLoading = false;

                        if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                        {
                            _leaderboardInfo[(int)SeasonType.Tournament].buddiesEntries.AddRange(response.Data.Leaderboard);

                            _showEmptyBuddyText = false;
                            _showBuddyList = true;

                            LoadEntries();
                        }
                    });
                NetworkService.QueueNetworkRequest(request);
            }
            else
            {
                _showEmptyBuddyText = false;
                this.RaisePropertyChanged("ShowEmptyBuddyText", ShowEmptyBuddyText);
            }
        }
    }

    /// <summary>
    /// Clears only the selected kind's slot; the other kind's cached lists survive. It also returns
    /// to the global tab and restarts paging from a tail index of 0 before raising a change with a
    /// null property name.
    /// </summary>
    void ResetLeaderboardValues()
    {
        if (_leaderboardInfo[(int) _seasonType].globalEntries != null)
            _leaderboardInfo[(int) _seasonType].globalEntries.Clear();

        if (_leaderboardInfo[(int) _seasonType].buddiesEntries != null)
            _leaderboardInfo[(int) _seasonType].buddiesEntries.Clear();

        if (_leaderboardInfo[(int) _seasonType].nearbyEntries != null)
            _leaderboardInfo[(int) _seasonType].nearbyEntries.Clear();

        _showBuddyList = false;
        _showNearbyUsers = false;
        _hasMoreGlobal = false;
        _hasNearbyUsers = false;
        _hasGlobalUsers = false;
        _isGlobalList = true;
        _showEmptyBuddyText = true;
        _globalTailIndex = 0;
        this.RaisePropertyChanged(null, null);
    }
    #endregion Reloading

    #region Loading


    /// <summary>
    /// Set true after the first global page and false once a later page comes back short. The
    /// tournament path also clears it on an empty or failed page.
    /// </summary>
    bool _hasMoreGlobal = false;
    public bool HasMoreGlobal
    {
        get { return _hasMoreGlobal; }
    }

    /// <summary>
    /// Turned on by a nearby response. It is turned off when the user appears in a later global
    /// page, since the user's own row is then in the global list.
    /// </summary>
    bool _showNearbyUsers = false;
    public bool ShowNearbyUsers
    {
        get { return _showNearbyUsers; }
    }

    /// <summary>
    /// Number of global entries loaded so far; the next page starts at tail + 1. Example: a first
    /// page of 20 gives 20, so LoadMoreGlobal asks from 21. Another 20 gives 40 and a request from
    /// 41. A page of 7 then gives 47, and because 7 &lt; 20 HasMoreGlobal turns false.
    /// </summary>
    int _globalTailIndex = 0;

    /// <summary>
    /// Does nothing while any load is in flight. It reads ActiveSeason of the selected kind's
    /// manager directly, so it needs a prior Reload to have fetched the managers and an active
    /// season to exist.
    /// </summary>
    public void LoadMoreGlobal()
    {
        if (!_isLoading)
        {
            _isLoading = true;

            if (_seasonType == SeasonType.Tournament)
            {
                //Load the next page of global entries
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournamentSeasonLeaderboardEntries(_tm.ActiveSeason.Season.SeasonKey, _globalTailIndex + 1, 
                                                                                                         AmountToLoad, OnMoreTournamentGlobalEntriesLoaded);
                NetworkService.QueueNetworkRequest(request);
            }

            if (_seasonType == SeasonType.Dms)
            {
                //Load the next page of global entries
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSLeaderboardEntries(_dmsm.ActiveSeason.Season.SeasonKey, _globalTailIndex + 1, null,
                                                                                                          AmountToLoad, OnMoreDmsGlobalEntriesLoaded);
                NetworkService.QueueNetworkRequest(request);
            }
        }
    }

    bool _isGlobalList = true;

    /// <summary>
    /// Fires the ListSelectButton trigger, then switches to the global tab and pushes its lists
    /// through LoadEntries.
    /// </summary>
    public void ToggleGlobalList()
    {
        this.RaiseTrigger("ListSelectButton", null);

        _isGlobalList = true;
        this.RaisePropertyChanged("IsGlobalList", IsGlobalList);
        LoadEntries();
    }

    /// <summary>
    /// Same as ToggleGlobalList, but it selects the buddies tab and pushes the buddy list and its
    /// flags.
    /// </summary>
    public void ToggleBuddyList()
    {
        this.RaiseTrigger("ListSelectButton", null);

        _isGlobalList = false;
        this.RaisePropertyChanged("IsGlobalList", IsGlobalList);
        LoadEntries();
    }

    public bool IsGlobalList
    {
        get { return _isGlobalList; }
    }

    /// <summary>
    /// Remaining time is the season EndDate minus NetworkService.ApproximateServerTime, rendered by
    /// FriendlyText into a localized template. Returns an empty string when no kind is selected or
    /// no active season is known.
    /// </summary>
    public string CountdownText
    {
        get
        {
            if (_seasonType == SeasonType.Tournament && _tm != null && _tm.ActiveSeason != null && _tm.ActiveSeason.Season != null)
            {
                TimeSpan unlockTime = _tm.ActiveSeason.Season.EndDate - NetworkService.ApproximateServerTime;

                return string.Format(LocalizationManager.GetString("SeasonsTournamentEnds", "Season Ends In: {0}", "Countdown timer shown on Seasons Tournament leaderbaords."), unlockTime.FriendlyText());
            }

            else if (_seasonType == SeasonType.Dms && _dmsm != null && _dmsm.ActiveSeason != null && _dmsm.ActiveSeason.Season != null)
            {
                TimeSpan unlockTime = _dmsm.ActiveSeason.Season.EndDate - NetworkService.ApproximateServerTime;

                return string.Format(LocalizationManager.GetString("SeasonsDmsEnds", "Season Ends In: {0}", "Countdown timer shown on Seasons DMS leaderbaords."), unlockTime.FriendlyText());
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// The current user's entry, set whenever a loaded global page contains the user's id. While it
    /// is non-null, nearby responses are not stored.
    /// </summary>
    LeaderboardEntry<DiceUserInfo> _deviceUser;
    public LeaderboardEntry<DiceUserInfo> DeviceUser
    {
        get { return _deviceUser; }
    }

    #endregion Loading

    #region OnResponse

    /// <summary>
    /// Replaces the DMS global list with the first page and records the user's entry if present. It
    /// adds the page count to the tail index and sets HasMoreGlobal true whatever the page size. On
    /// a failed or empty response, only _isLoading is cleared.
    /// </summary>
    private void OnDmsGlobalEntriesLoaded(Response<LeaderboardResponse<DiceUserInfo>> response)
    {
        _isLoading = false;

        if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
        {
            _leaderboardInfo[(int)SeasonType.Dms].globalEntries = response.Data.Leaderboard;

            foreach (var entry in response.Data.Leaderboard)
            {
                if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                    _deviceUser = entry;
            }

            _globalTailIndex += response.Data.Leaderboard.Count;
            _hasMoreGlobal = true;
            _hasGlobalUsers = true;

            LoadEntries();
        }
    }

    /// <summary>
    /// Tournament counterpart of OnDmsGlobalEntriesLoaded: same steps, written to the Tournament
    /// slot.
    /// </summary>
    private void OnTournamentGlobalEntriesLoaded(Response<LeaderboardResponse<DiceUserInfo>> response)
    {
        _isLoading = false;

        if (response != null && response.Error == null && response.Data != null && response.Data.Leaderboard != null)
        {
            _leaderboardInfo[(int)SeasonType.Tournament].globalEntries = response.Data.Leaderboard;

            foreach (var entry in response.Data.Leaderboard)
            {
                if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                    _deviceUser = entry;
            }

            _globalTailIndex += response.Data.Leaderboard.Count;
            _hasMoreGlobal = true;
            _hasGlobalUsers = true;

            LoadEntries();
        }
    }

    /// <summary>
    /// Appends a later tournament page. A short page ends paging, and finding the user hides the
    /// nearby section. An error or empty page also ends paging.
    /// </summary>
    private void OnMoreTournamentGlobalEntriesLoaded(Response<LeaderboardResponse<DiceUserInfo>> response)
    {
        _isLoading = false;

        if (response.Error == null && response.Data != null && !response.Data.Leaderboard.IsNullOrEmpty()) {
            // The tail index moves before the append, so the next LoadMoreGlobal request starts
            // right after this page.
            _globalTailIndex += response.Data.Leaderboard.Count;

            if (response.Data.Leaderboard.Count < AmountToLoad)
            {
                _hasMoreGlobal = false;

                this.RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
            }

            foreach (var entry in response.Data.Leaderboard)
            {
                if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                {
                    _deviceUser = entry;
                    _showNearbyUsers = false;

                    this.RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                }
            }

            _leaderboardInfo[(int)SeasonType.Tournament].globalEntries.AddRange(response.Data.Leaderboard);
            LoadEntries();
        }
        else
        {
            _hasMoreGlobal = false;
            this.RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
        } 
    }

    /// <summary>
    /// DMS counterpart of the later-page callback. There is no else branch, so an error or an empty
    /// page only clears _isLoading and leaves HasMoreGlobal as it was.
    /// </summary>
    private void OnMoreDmsGlobalEntriesLoaded(Response<LeaderboardResponse<DiceUserInfo>> response)
    {
        _isLoading = false;

        if (response.Error == null && response.Data != null && !response.Data.Leaderboard.IsNullOrEmpty()) {
            _globalTailIndex += response.Data.Leaderboard.Count;

            if (response.Data.Leaderboard.Count < AmountToLoad)
            {
                _hasMoreGlobal = false;

                this.RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
            }

            foreach (var entry in response.Data.Leaderboard)
            {
                if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                {
                    _deviceUser = entry;
                    _showNearbyUsers = false;

                    this.RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
                }
            }

            _leaderboardInfo[(int)SeasonType.Dms].globalEntries.AddRange(response.Data.Leaderboard);
            LoadEntries();
        }
    }

    #endregion
}
