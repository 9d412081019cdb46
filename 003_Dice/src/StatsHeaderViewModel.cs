/*
 * Drives the stats screen header: it holds a player and an opponent, builds an ordered list of
 * header cells and, when a page is selected, points the PlayerStatsViewModel or PVPStatsViewModel
 * service at the right user. SetStatsSettings stores the mode and the users. Refresh does nothing
 * until Start has run; it then rebuilds the cell list, and a coroutine one frame later selects the
 * default page through ChangeStatsPage. In PvP mode the cells are me, rival and head-to-head at
 * pages 0, 1 and 2; otherwise rivals fetched from the network are appended as named head-to-head
 * cells. Selections are announced to other views through DomainEvents.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using System.Collections;
using RentaFen;
using TorneVik.Client.Services;
using Dice.Client.Modules.Networking;

public class StatsHeaderViewModel : ViewModel
{
    /// <summary>
    /// First user shown; falls back to the device user when SetUser1PlayerDto gets null.
    /// </summary>
    private PlayerDto _playerInfo;
    /// <summary>
    /// May stay null; ChangeStatsPage also overwrites it with the player of a selected rival or
    /// head-to-head cell.
    /// </summary>
    private PlayerDto _opponentInfo;

    private PlayerStatsViewModel _playerStatsVM;
    private PVPStatsViewModel _pvpStatsVM;
    /// <summary>
    /// User last pushed to the stats view models; RefreshStatsViewModel compares against it to skip
    /// repeated refreshes.
    /// </summary>
    private PlayerDto _activeStatsUser;
    /// <summary>
    /// Suggested wagering user whose display name matches the opponent; null until the lookup
    /// callback finds one.
    /// </summary>
    private PvPWageringBuddy _wageringBuddy;

    /// <summary>
    /// Set once by Start; until then Refresh returns at once, so settings applied before Start are
    /// only used when Start runs.
    /// </summary>
    private bool _hasReachedStart;
    private bool _isPlayerView;
    /// <summary>
    /// Blocks a second rivals request while one is pending; cleared on a null response or after the
    /// background work finishes.
    /// </summary>
    private bool _fetchingRivalsAsync;
    private bool _isFromTournamentCell;
    /// <summary>
    /// Page that RefreshStatsViewModelOnReentry selects after every Refresh; 0 unless
    /// SetStatsSettings got a scrollToPage of 0 or more.
    /// </summary>
    private int _defaultToPage;

    [System.NonSerialized]
    public bool pvpMode;

    [System.NonSerialized]
    public bool disableRivals;

    /// <summary>
    /// Null until the first Refresh, which resets it to the player and the opponent (the opponent
    /// entry may be null).
    /// </summary>
    private List<PlayerDto> _selectableUsers;

    /// <summary>
    /// Stored as an enum but exposed through MenuState as an int; Single shows one user's stats,
    /// Duel shows head-to-head stats.
    /// </summary>
    public enum StatsMenuState
    {
        Single = 0,
        Duel = 1
    };

    public StatsHeaderViewModel()
    {
    }

    public string HeaderTitle
    {
        get { return LocalizationManager.GetString("StatsHeader", "Stats", "Header for the Stats page"); }
    }

    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

    protected override void Start()
    {
        base.Start();

        if (!_hasReachedStart)
        {
            _hasReachedStart = true;
            Refresh();
        }
        
        // This subscription is added on every call to Start, outside the _hasReachedStart guard; a
        // LastOpponentAdded change rebuilds the header.
        CommonServiceFactory.GetService<PlayerInfoManager>().OnPropertyChanged += delegate(string property)
        {
            if (property == "LastOpponentAdded")
            {
                Refresh();
            }
        };
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        // Only rebuilds when this view is on top of RootViewStack, so segues that finish while
        // another view is current leave it alone.
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            Refresh();
        }
    }
    
    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        // Restores the default so the next showing displays the name unless SetStatsSettings says
        // otherwise.
        _showName = true;
    }

    /// <summary>
    /// Does not call Refresh itself; the first Refresh comes from Start, and later ones come from
    /// HandleSegueComplete or a LastOpponentAdded change. Null users fall back as described in
    /// SetUser1PlayerDto and SetUser2PlayerDto, and menuState is cast to StatsMenuState.
    /// </summary>
    public void SetStatsSettings(bool isPvpMode, bool enableRivals = true, PlayerDto user1PlayerDto = null, PlayerDto user2PlayerDto = null, int menuState = (int)StatsMenuState.Single, bool isFromTournamentCell = false, bool shouldShowName = true, int scrollToPage = -1, float ScrollToDelay = 0)
    {
        pvpMode = isPvpMode;
        disableRivals = !enableRivals;
        _isFromTournamentCell = isFromTournamentCell;
        MenuState = menuState;
        ShowName = shouldShowName;
        
        if (pvpMode)
        {
            StatsHeaderTitle = LocalizationManager.GetString("MatchupsTitleHeader", "Matchups", "Shown at the top of the pvp stats screen");
        }
        else
        {
            StatsHeaderTitle = LocalizationManager.GetString("StatsTitleHeader", "Stats", "Shown at the top of the p stats screen"); ;
        }

        SetUser1PlayerDto(user1PlayerDto);
        SetUser2PlayerDto(user2PlayerDto);

        // The page is both stored for the reentry coroutine and scrolled to now; e.g. scrollToPage
        // 2 with delay 0.5 sets _defaultToPage to 2 and raises the scroll event half a second
        // later.
        if (scrollToPage >= 0)
        {
            _defaultToPage = scrollToPage;
            if (ScrollToDelay > 0)
            {
                MojoApplication.StartApplicationCoroutine(SetPageScrolledTo(scrollToPage, ScrollToDelay));
            }
            else
            {
                MojoApplication.StartApplicationCoroutine(SetPageScrolledTo(scrollToPage));
            }
        }
        else
        {
            _defaultToPage = 0;
        }

        // The buddy is cleared first so a previous opponent's match does not stay while the
        // request is pending; the lookup uses the first wagering tier's key, and the wagering
        // properties are raised whether or not a match is found.
        if (Singleton<FeatureService>.Instance.HasFeature("PvPWagering"))
        {
            _wageringBuddy = null;
            CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().UpdateSuggestedUsers(CommonServiceFactory.GetService<PVPWageringManager>().Tiers[0].TierKey, () =>
                {
                    foreach (var wagerBud in CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().SuggestedUsers.NullSafeEnumerable())
                    {
                        // Buddies are matched by display name, not by user id. The first match
                        // wins; with no opponent no buddy matches.
                        if (_opponentInfo != null && Equals(wagerBud.DisplayName, _opponentInfo.DisplayName))
                        {
                            _wageringBuddy = wagerBud;
                            break;
                        }
                    }
                    
                    RaiseWageringProperties();
                });
        }
    }
    
    public void SetUser1PlayerDto(PlayerDto user1PlayerDto = null)
    {
        if (user1PlayerDto == null)
        {
            // The device user is used first, then swapped for the manager's latest data when the
            // names match; the match is by Name, not by UserId.
            _playerInfo = DataTransferObjectShims.DeviceUserInfoToPlayerDto(Singleton<UserService>.Instance.User);
            RaisePropertyChanged("HasWageringStats", HasWageringStats);

            var manager = CommonServiceFactory.GetService<PlayerInfoManager>();

            if (manager.LatestPlayerData != null &&  manager.LatestPlayerData.Name == _playerInfo.Name)
            {
                _playerInfo = manager.LatestPlayerData;
            }
        }
        else
        {
            _playerInfo = user1PlayerDto;
        }
    }
    
    public void SetUser2PlayerDto(PlayerDto user2PlayerDto = null)
    {
        // With no argument and no LastOpponentAdded, the previous _opponentInfo is kept rather
        // than cleared.
        if (user2PlayerDto == null)
        {
            var playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();

            // get from playerInfo manager
            if (playerInfoManager.LastOpponentAdded != null)
            {
                _opponentInfo = playerInfoManager.LastOpponentAdded;
            }
        }   
        else
        {
            _opponentInfo = user2PlayerDto;
        }

        RaisePropertyChanged("HasWageringStats", HasWageringStats);
    }

    private void RaiseWageringProperties()
    {
        RaisePropertyChanged("HasWageringStats", HasWageringStats);
        RaisePropertyChanged("WageringEnterLobbyText", WageringEnterLobbyText);
    }

    private void Refresh()
    {
        if (!_hasReachedStart)
        {
            return;
        }

        if (_selectableUsers == null)
        {
            _selectableUsers = new List<PlayerDto>();
        }
        else
        {
            _selectableUsers.Clear();
        }

        _selectableUsers.Add(_playerInfo);
        _selectableUsers.Add(_opponentInfo);
        
        // The rivals section is shown only once an opponent is known.
        ShowRivalsStats = _opponentInfo != null;
        
        // Cleared so cells from an earlier refresh, including fetched rivals, do not pile up.
        _data.Clear();
        
        // The first cell is Me when the player is the signed-in user, and Rival when viewing
        // someone else's stats.
        if (_playerInfo.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
        {
            _data.Add(new StatsHeaderCellViewModel.StatsHeaderCellViewModelDto
                      {
                          playerDto = _playerInfo,
                          cellType = StatsHeaderCellViewModel.StatsHeaderCellType.Me
                      });
        }
        else
        {
            _data.Add(new StatsHeaderCellViewModel.StatsHeaderCellViewModelDto
            {
                playerDto = _playerInfo,
                cellType = StatsHeaderCellViewModel.StatsHeaderCellType.Rival
            });
        }
        
        // Both extra cells carry the opponent, giving page 1 single stats and page 2 head-to-head;
        // OpenOpponentStats and OpenRivalStats use these same page numbers.
        if (pvpMode)
        {
            _data.Add(new StatsHeaderCellViewModel.StatsHeaderCellViewModelDto
                      {
                          playerDto = _opponentInfo,
                          cellType = StatsHeaderCellViewModel.StatsHeaderCellType.Rival
                      });
            _data.Add(new StatsHeaderCellViewModel.StatsHeaderCellViewModelDto
                      {
                          playerDto = _opponentInfo,
                          cellType = StatsHeaderCellViewModel.StatsHeaderCellType.HeadToHead
                      });
        }
        else if (!_fetchingRivalsAsync && !disableRivals)
        {
            // Set before queuing so another Refresh before the response does not send a second
            // request.
            _fetchingRivalsAsync = true;
            
            NetworkService.QueueNetworkRequest(
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetRivals(
                    response =>
                    {
                        if (response.Data == null)
                        {
                            _fetchingRivalsAsync = false;
                            return;
                        }

                        // The first delegate appends the cells and the second raises StatsHeaders
                        // and clears the flag; e.g. three rivals turn [Me] into [Me, named×3],
                        // pages 0 to 3.
                        CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(
                            () =>
                            {
                                foreach (var rival in response.Data.Rivals.NullSafeEnumerable())
                                {
                                    _data.Add(new StatsHeaderCellViewModel.StatsHeaderCellViewModelDto
                                              {
                                                  playerDto = DataTransferObjectShims.UserInfoToPlayerDto(rival),
                                                  cellType = StatsHeaderCellViewModel.StatsHeaderCellType.HeadToHeadNamed
                                              });
                                }
                            },
                            () =>
                            {
                                RaisePropertyChanged("StatsHeaders", StatsHeaders);
                                _fetchingRivalsAsync = false;
                            }
                        );

                    }
                )
            );
        }

        RaisePropertyChanged();

        // Page selection waits one frame and is forced, so the default page is reapplied even when
        // it equals _currentPage.
        MojoApplication.StartApplicationCoroutine(RefreshStatsViewModelOnReentry());
    }
    
    public void ChangeStatsPage(int page)
    {
        ChangeStatsPage(page, false);
    }

    public void ChangeStatsPage(int page, bool force)
    {
        // StatsHeaders is raised on every call, even when the page turns out to be unchanged.
        RaisePropertyChanged("StatsHeaders", StatsHeaders);

        // _currentPage starts at -1, so the first unforced call for page 0 still goes through.
        if (!force && page == _currentPage)
        {
            return;
        }

        _currentPage = page;

        // An index past the list gives null and nothing is refreshed, e.g. page 3 while only the
        // Me cell exists.
        var statsViewModel = StatsHeaders.ElementAtOrDefault(_currentPage);
        if (statsViewModel == null)
        {
            return;
        }
        
        // Me shows the player's own stats; Rival shows the cell's user alone; both head-to-head
        // types show a duel against the cell's user.
        if (statsViewModel.cellType == StatsHeaderCellViewModel.StatsHeaderCellType.Me)
        {
            _isPlayerView = true;
            RaisePropertyChanged("HidePlayerBoundStats", HidePlayerBoundStats);

            RefreshStatsViewModel(_playerInfo, true);
            
        }
        else if (statsViewModel.cellType == StatsHeaderCellViewModel.StatsHeaderCellType.Rival)
        {
            _isPlayerView = false;
            RaisePropertyChanged("HidePlayerBoundStats", HidePlayerBoundStats);
            _opponentInfo = statsViewModel.playerDto;
            RefreshStatsViewModel(_opponentInfo, true);
        }
        else if (statsViewModel.cellType == StatsHeaderCellViewModel.StatsHeaderCellType.HeadToHead || statsViewModel.cellType == StatsHeaderCellViewModel.StatsHeaderCellType.HeadToHeadNamed)
        {
            _isPlayerView = false;
            RaisePropertyChanged("HidePlayerBoundStats", HidePlayerBoundStats);
            _opponentInfo = statsViewModel.playerDto;
            RefreshStatsViewModel(_opponentInfo, false);
        }
        
        RaisePropertyChanged("IsPlayerView", IsPlayerView);
    }
    
    private IEnumerator RefreshStatsViewModelOnReentry()
    {
        yield return null;

        // Runs one frame after Refresh queued it, so the cell list raised by Refresh is in place.
        ChangeStatsPage(_defaultToPage, true);
    }

    public void OnLoadedCachedPlayerInfo(PlayerDto playerDto)
    {
        // Appended after the player and opponent; the next Refresh resets the list and drops it.
        _selectableUsers.Add(playerDto);
    }

    public IEnumerable<PlayerDto> SelectableUsers
    {
        // Yields lazily, so callers see the list as it is when they iterate.
        get
        {
            foreach (var user in _selectableUsers)
            {
                yield return user;
            }
        }
    }

    public int MenuState
    {
        get
        {
            return (int) _menuState;
        }
        private set
        {
            _menuState = (StatsMenuState) value;
            RaisePropertyChanged("MenuState", (int) _menuState);
        }
    }

    public void UpdateSelectedStatus()
    {
        // Defaults to the device user when nothing has been selected yet; the event carries no
        // page.
        if (_activeStatsUser == null)
        {
            _activeStatsUser = DataTransferObjectShims.DeviceUserInfoToPlayerDto(Singleton<UserService>.Instance.User);
        }

        DomainEvents.Raise(new StatsHeaderCellSelectedEvent
        {
            user = _activeStatsUser,
            isPlayerStats = _activeStatsUser.UserId == Singleton<UserService>.Instance.User.Id,
            isHeadToHeadStats = !_isSingleView
        });
    }

    /// <summary>
    /// The page set here can be changed by RefreshStatsViewModel, e.g. a player id match resets it
    /// to 0; the scroll event then reports the final value.
    /// </summary>
    public void RefreshStatsViewModel(bool isPlayerStats)
    {
        _isPlayerView = isPlayerStats;
        RaisePropertyChanged("HidePlayerBoundStats", HidePlayerBoundStats);

        PlayerDto UserToRefresh;
        if (_isPlayerView)
        {
            _currentPage = 0;
            UserToRefresh = _playerInfo;
        }
        else
        {
            _currentPage = 1;  
            UserToRefresh = _opponentInfo;
        }
        
        RefreshStatsViewModel(UserToRefresh, true);
        
        DomainEvents.Raise(new StatsHeaderScrollChangeEvent{ pageScrolledTo = _currentPage });
    }

    public void RefreshPVPStatsViewModel()
    {
        _isSingleView = false;
        _currentPage = 2;
        // Duel view of the opponent; if the opponent has the player's id, RefreshStatsViewModel
        // shows single stats at page 0 instead.
        RefreshStatsViewModel(_opponentInfo, false);
        
        DomainEvents.Raise(new StatsHeaderScrollChangeEvent{ pageScrolledTo = 2 });
    }

    public void RefreshStatsViewModel(PlayerDto info)
    {
        // Always asks for the duel view, which the player id check in the full overload overrides
        // for the player.
        RefreshStatsViewModel(info, false);
    }

    public bool ShowRivalsStats
    {
        get { return _showRivalsStats; }
        private set
        {
            _showRivalsStats = value;
            RaisePropertyChanged("ShowRivalsStats", ShowRivalsStats);
        }
    }
    
    public void RefreshStatsViewModel(PlayerDto info, bool singleView)
    {
        // Skips work when the same user is already shown in the requested mode, e.g. the same user
        // again with singleView true while MenuState is Single.
        if (_activeStatsUser == info && (((singleView && MenuState == (int)StatsMenuState.Single) || (!singleView && MenuState == (int)StatsMenuState.Duel))))
        {
            return;
        }
        
        // Recorded before the service checks, so a return for a missing service still leaves this
        // user as the active one.
        _activeStatsUser = info;

        if (CommonServiceFactory.ServiceExists<PlayerStatsViewModel>())
        {
            if (_playerStatsVM == null)
            {
                _playerStatsVM = CommonServiceFactory.GetService<PlayerStatsViewModel>();
            }
        }
        else
        {
            return;
        }
        
        if (CommonServiceFactory.ServiceExists<PVPStatsViewModel>())
        {
            if (_pvpStatsVM == null && CommonServiceFactory.ServiceExists<PVPStatsViewModel>())
            {
                _pvpStatsVM = CommonServiceFactory.GetService<PVPStatsViewModel>();
            }
        }
        else
        {
            return;
        }
            
        // The player id check comes first, so the player always gets single stats at page 0 even
        // when singleView is false.
        if (info.UserId == _playerInfo.UserId)
        {
            _playerStatsVM.PlayerDto = info;
            _currentPage = 0;
            MenuState = (int)StatsMenuState.Single;
            _isSingleView = true;
        }
        else if (singleView)
        {
            _playerStatsVM.PlayerDto = info;
            // For other users in single view the page is forced to 1 only when rivals are
            // disabled; otherwise the page the caller set stays.
            if (disableRivals)
            {
                _currentPage = 1;
            }
            MenuState = (int)StatsMenuState.Single;
            _isSingleView = true;
        }
        else
        {
            // In the duel view the player is always _playerInfo and the opponent is the requested
            // user.
            _pvpStatsVM.PlayerDto = _playerInfo;
            _pvpStatsVM.OpponentDto = info;
            _currentPage = 2;
            MenuState = (int)StatsMenuState.Duel;
            _isSingleView = false;
        }

        // Both events carry the page as finally chosen by the branches above.
        DomainEvents.Raise(new StatsHeaderCellSelectedEvent
        {
            user = info,
            isPlayerStats = _activeStatsUser.UserId == Singleton<UserService>.Instance.User.Id,
            isHeadToHeadStats = !_isSingleView,
            page = _currentPage
        });
        
        DomainEvents.Raise(new StatsMenuOpenedEvent
        {
            openingPage = _currentPage
        });
    }

    public IEnumerator SetPageScrolledTo(int page, float delay = 0)
    {
        // With no delay the event is raised on the coroutine's first step; only an exact 0 counts
        // as no delay.
        if (delay == 0)
        {
            DomainEvents.Raise(new StatsHeaderScrollChangeEvent{ pageScrolledTo = page });
        }
        else
        {
            yield return new WaitForSeconds(delay);
            
            DomainEvents.Raise(new StatsHeaderScrollChangeEvent {pageScrolledTo = page});
        }
    }

    public void OpenPlayerStats(float delay=0)
    {
        // Without a delay the scroll event and the refresh happen now; otherwise the deferred
        // coroutine does the same steps later.
        if (delay == 0)
        {
            _isSingleView = true;
            DomainEvents.Raise(new StatsHeaderScrollChangeEvent { pageScrolledTo = 0 });
            RefreshStatsViewModel(_playerInfo, true);
        }
        else
        {
            MojoApplication.StartApplicationCoroutine(OpenStatsMenuDeferred(_playerInfo, true, 0, delay));
        }
    }
    
    public void OpenOpponentStats(float delay=0)
    {
        if (delay == 0)
        {
            _isSingleView = true;
            DomainEvents.Raise(new StatsHeaderScrollChangeEvent { pageScrolledTo = 1 });
            RefreshStatsViewModel(_opponentInfo, true);
        }
        else
        {
            MojoApplication.StartApplicationCoroutine(OpenStatsMenuDeferred(_opponentInfo, true, 1, delay));
        }
    }
    
    public void OpenRivalStats(float delay=0)
    {
        if (delay == 0)
        {
            _isSingleView = false;
            DomainEvents.Raise(new StatsHeaderScrollChangeEvent
            {
                pageScrolledTo = 2
            });

            RefreshStatsViewModel(_opponentInfo, false);
        }
        else
        {
            MojoApplication.StartApplicationCoroutine(OpenStatsMenuDeferred(_opponentInfo, false, 2, delay));
        }
    }

    private IEnumerator OpenStatsMenuDeferred(PlayerDto UserInfo, bool singleView, int page, float delay)
    {
        yield return new WaitForSeconds(delay);
        // After the wait, the request is dropped if this object is no longer active in the
        // hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            yield break;
        }

        _isSingleView = singleView;

        DomainEvents.Raise(new StatsHeaderScrollChangeEvent
                           {
                               pageScrolledTo = page
                           });
        
        RefreshStatsViewModel(UserInfo, singleView);
    }

    public string PlayerName
    {
        get
        {
            if (_playerInfo != null)
            {
                return _playerInfo.Name;
            }
            return string.Empty;
        }
    }

    public bool ShowName
    {
        get { return _showName;  }
        set { _showName = value; }
    }

    public string OpponentName
    {
        get 
        { 
            if (_opponentInfo != null)
            {
                return LocalizationManager.SwapSearchingText(_opponentInfo.Name);
            }
            return string.Empty;
        }
    }

    public string PlayerXP
    {
        get
        {
            var progress = CommonServiceFactory.GetService<AwardsManager>().UserProgress;
            if (progress != null)
            {
                // The star count is returned as text; null when award progress is not available.
                return progress.StarsInInventory.ToString();
            }
            return null;
        }
    }

    public IEnumerable<StatsHeaderCellViewModel.StatsHeaderCellViewModelDto> StatsHeaders
    {
        get
        {
            // Never returns null, so bindings can enumerate it directly.
            return _data.NullSafeEnumerable();
        }
    }
    
    public bool IsPlayerView
    {
        get { return _isPlayerView; }
    }

    public bool HidePlayerBoundStats
    {
        // True when opened from a tournament cell, or in PvP mode on any page other than the
        // player's.
        get { return _isFromTournamentCell || (pvpMode && !IsPlayerView); }
    }
    
    public bool HasWageringStats
    {
        get
        {
            // Both branches gate on the first wagering tier's RequiredXpLevel.
            bool shouldShow = false;

            // In PvP both users must reach the tier level; e.g. with a required level of 10, a
            // player at 12 and an opponent at 8 give false.
            if (pvpMode && _opponentInfo != null)
            {
                shouldShow = CommonServiceFactory.ServiceExists<AwardsManager>()
                          && Singleton<FeatureService>.Instance.HasFeature("PvPWagering")
                          && (CommonServiceFactory.GetService<AwardsManager>().Level >= CommonServiceFactory.GetService<PVPWageringManager>().Tiers[0].RequiredXpLevel)
                          && _opponentInfo.Level >= CommonServiceFactory.GetService<PVPWageringManager>().Tiers[0].RequiredXpLevel
                          ;
            }
            else if (IsPlayerView)
            {
                    shouldShow = CommonServiceFactory.ServiceExists<AwardsManager>()
                              && Singleton<FeatureService>.Instance.HasFeature("PvPWagering")
                              && (CommonServiceFactory.GetService<AwardsManager>().Level >= CommonServiceFactory.GetService<PVPWageringManager>().Tiers[0].RequiredXpLevel)
                              ;
            }

            // Reading this property also raises WageringEnterLobbyText, so the button text updates
            // together with visibility.
            RaisePropertyChanged("WageringEnterLobbyText", WageringEnterLobbyText);
            return shouldShow;
        }
    }

    public void EnterWageringLobby()
    {
        // Both triggers are raised in order before the manager is told the lobby opened.
        RaiseTrigger("StatsButton");
        RaiseTrigger("EnterWageringLobby");
        CommonServiceFactory.GetService<PVPWageringManager>().OnWageringLobbyOpen();
    }

    public string WageringEnterLobbyText
    {
        get
        {
            var text = string.Empty;
            // A matched buddy in PvP takes priority; otherwise the lobby text is shown on the
            // player view or in PvP with an opponent, and any other case yields an empty string.
            if (_wageringBuddy != null && pvpMode)
            {
                text = LocalizationManager.GetString("OpponentViewPvpWageringStats", "Challenge Buddy",
                                                     "On the button for pvp wagering stats cell");
            }
            else if (IsPlayerView || (pvpMode && _opponentInfo != null))
            {
                text = LocalizationManager.GetString("PlayerViewPvpWageringStats", "Enter Wagering Lobby",
                                                     "On the button for pvp wagering stats cell");
            }

            return text;
        }
    }

    public string StatsHeaderTitle
    {
        get { return _statsHeaderTitle; }
        set
        {
            _statsHeaderTitle = value;
            RaisePropertyChanged("StatsHeaderTitle", StatsHeaderTitle);
        }
    }

    private List<StatsHeaderCellViewModel.StatsHeaderCellViewModelDto> _data = new List<StatsHeaderCellViewModel.StatsHeaderCellViewModelDto>();
    /// <summary>
    /// True until a duel view is opened; sent as the inverse of isHeadToHeadStats in the selection
    /// events.
    /// </summary>
    private bool _isSingleView = true;
    private bool _showName = true;
    private StatsMenuState _menuState;
    /// <summary>
    /// -1 means no page has been selected yet.
    /// </summary>
    private int _currentPage = -1;
    private bool _showRivalsStats;
    private string _statsHeaderTitle;
}
