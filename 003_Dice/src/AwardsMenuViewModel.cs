/*
 * Drives a four-tab awards menu (dice, frames, awards, rewards) and exposes bindable values drawn
 * from the awards, event, tournament and towers managers. Awake subscribes to each manager's
 * property-change event and re-raises matching properties only while this view is active and on
 * top of the view stack. The UpdateAwards coroutine waits until awards are populated, then
 * rebuilds the shared group list in place. The daily group comes first, then groups holding any
 * unfinished award, then fully finished groups. _isUpdatingAwards stops overlapping rebuilds, and
 * _awardsListReady stays false until a rebuild ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using System.Linq;
using System;
using Dice.Client.Modules.Achievements;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Dice.Common;
using TorneVik.Client.Services;

public class AwardsMenuViewModel : ViewModel
{
    #region Member Variables

    /// <summary>
    /// Backing value for MenuState; it is written only through that setter, so it always stays
    /// within the enum's range.
    /// </summary>
    private AwardMenuState _menuState;
    private AwardsManager _awardsManager;
    private EventManager _eventManager;
    private TournamentManager _tournamentManager;
    /// <summary>
    /// Cached answer to whether the event manager has any unclaimed rewards, refreshed in Awake and
    /// on every "Rewards" change.
    /// </summary>
    private bool _hasSeasonsTournamentRewards;
    /// <summary>
    /// Cleared and refilled in place by UpdateAwards; SortedAchievementGroups returns this same
    /// instance rather than a copy.
    /// </summary>
    private List<List<AchievementWithProgress>> _sortedAchievementGroups = new List<List<AchievementWithProgress>>();
    private AchievementGroupListComparer _sortedAchievementGroupsComparer = new AchievementGroupListComparer();
    private bool _awardsListReady;
    private Color _xpTextColor;
    /// <summary>
    /// Reentrancy guard: an UpdateAwards coroutine started while another is running exits at once
    /// without rebuilding.
    /// </summary>
    private bool _isUpdatingAwards;

    #endregion

    protected override void Start()
    {
        base.Start();
        // Falls back to black when the theme database has no entry for this key.
        var themeColor = ColorDatabase.Asset.GetEntry("WBThemeColorXpQuantity");
        if (themeColor != null)
        {
            _xpTextColor = themeColor.colorValue;
        }
        else
        {
            _xpTextColor = Color.black;
        }
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        RaiseMessageToChildViewModels("OnRootViewWillTransitionOut", null);
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        RaiseMessageToChildViewModels("OnRootViewWillTransitionIn", null);
    }

    #region Static Properties

    public Color XpTextColor
    {
        get
        {
            return _xpTextColor;
        }
    }

    public string HeaderTitle
    {
        get
        {
            return Dice.Client.Modules.Localization.LocalizationManager.GetString("AwardsHeader", "Awards", "Header for the Awards page");
        }
    }

    public bool AwardsListReady
    {
        get
        {
            return _awardsListReady;
        }
    }

    public List<List<AchievementWithProgress>> SortedAchievementGroups
    {
        get
        {
            return _sortedAchievementGroups;
        }
    }
#pragma warning disable 108,114
    public System.Collections.Generic.IEqualityComparer<object> SortedAchievementGroupsComparer
    {
        get
        {
            return _sortedAchievementGroupsComparer;
        }
    }
#pragma warning restore 108,114
    #endregion

    #region Fields

    /// <summary>
    /// Registers this instance as a service, starts on the Awards tab and listens for deep links. A
    /// link with host "store" and path "/aid/open", matched case-insensitively, pushes this view
    /// and opens the Rewards tab.
    /// </summary>
    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        MenuState = (int)AwardMenuState.Awards;
        DomainEvents.RegisterDomainEventHandler<Dice.Client.DeepLinkRequestedEvent>(evt =>
        {
            if (evt.Uri.Host == "store" && evt.Uri.AbsolutePath.Equals("/aid/open", StringComparison.InvariantCultureIgnoreCase))
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
                OpenRewardsMenu();
            }
        });
    }

    #endregion

    #region Properties

    /// <summary>
    /// Caches the managers and hooks their change events. "AwardCompleted" marks the list not ready
    /// and rebuilds it. "Awards" re-raises the badge count and rebuilds. Both act only when
    /// isTopOfStack is true.
    /// </summary>
    protected void Awake()
    {
        _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        _awardsManager.OnPropertyChanged += (propertyName) =>
        {
            // Also counts as visible when the root stack's current view is exactly
            // MainLobbyViewModel, so awards refresh while the lobby is showing.
            bool isTopOfStack = this.IsActiveAndOnTopOfViewStack() || (CommonServiceFactory.GetService<RootViewStack>().Current.GetType() == typeof(MainLobbyViewModel));
            if (propertyName == "AwardCompleted")
            {
                if(isTopOfStack)
                {
                    _awardsListReady = false;
                    MojoApplication.Instance.StartCoroutine(UpdateAwards());
                }
            }
            if (propertyName == "Awards")
            {
                if (isTopOfStack)
                {
                    RaisePropertyChanged("AwardsCount", AwardsCount);
                    RaisePropertyChanged("HasAwards", HasAwards);
                    MojoApplication.Instance.StartCoroutine(UpdateAwards());
                }
            }
        };

        _eventManager = CommonServiceFactory.GetService<EventManager>();
        _eventManager.OnPropertyChanged += (propertyName) =>
            {
                if (propertyName == "Rewards")
                {
                    // The cached flag is updated even when hidden; only the property notifications
                    // depend on visibility.
                    _hasSeasonsTournamentRewards = _eventManager.UnclaimedRewards.NullSafeAny();

                    if (this.IsActiveAndOnTopOfViewStack())
                    {
                        RaisePropertyChanged("HasSeasonsTournamentRewards", HasSeasonsTournamentRewards);
                        RaisePropertyChanged("ShowTournamentView", ShowTournamentView);
                        RaisePropertyChanged("SeasonsTournamentRewards", SeasonsTournamentRewards);
                    }
                }
            };

        // Sets the initial value so the flag is correct before the first "Rewards" change arrives.
        _hasSeasonsTournamentRewards = _eventManager.UnclaimedRewards.NullSafeAny();

        _tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
        _tournamentManager.OnPropertyChanged += (propertyName) =>
            {
                if (propertyName == "Tournaments" && this.IsActiveAndOnTopOfViewStack())
                {
                    RaisePropertyChanged("Tournaments", Tournaments);
                    RaisePropertyChanged("ShowTournamentView", ShowTournamentView);
                }
            };

        CommonServiceFactory.GetService<Dice.Client.Modules.Game.TowersManager>().OnPropertyChanged += property =>
            {
                if (property == "Towers" && this.IsActiveAndOnTopOfViewStack())
                {
                    RaisePropertyChanged("SeasonsDMSTowers", SeasonsDMSTowers);
                }
            };
    }

    /// <summary>
    /// After a segue into a visible state, tells child objects to reset scrolling;
    /// DontRequireReceiver avoids errors when none handle it. It then rebuilds the awards and
    /// refreshes every binding.
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        if (IsVisible)
        {
            this.BroadcastMessage("ResetScroll", SendMessageOptions.DontRequireReceiver);
            ForceUpdate();
            RaiseAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Passing false switches the tab without running the first-time-user check.
    /// </summary>
    public void OpenDiceMenu(bool checkFtue = true)
    {
        MenuState = (int)AwardMenuState.Dice;
        if (checkFtue)
        {
            CheckDiceFTUE();
        }
    }
    public void NavigateToVanityDice()
    {
        OpenDiceMenu(true);
    }
    public void CheckDiceFTUE()
    {
        CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.ViewVanityDice);
    }
    public void OpenFramesMenu()
    {
        MenuState = (int)AwardMenuState.Frames;
        CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.ViewVanityFrames);
    }

    public void OpenAwardsMenu()
    {
        // Rebuilds only when arriving from another tab while the object is active in the
        // hierarchy; reselecting Awards skips the rebuild.
        if (MenuState != (int)AwardMenuState.Awards && gameObject.activeInHierarchy)
        {
            ForceUpdate();
        }
        MenuState = (int)AwardMenuState.Awards;
        CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.ViewAwardsAndPrizes);
    }

    /// <summary>
    /// The tab switches whether or not the player is connected. For an unconnected player it also
    /// raises a confirm alert. Accepting starts a Facebook connect, and once the token is attached
    /// the gift list and all bindings refresh.
    /// </summary>
    public void OpenRewardsMenu()
    {
        MenuState = (int)AwardMenuState.Rewards;
        FacebookManager fbManager = CommonServiceFactory.GetService<FacebookManager>();
        if(!fbManager.IsConnected)
        {
            var alert = new Dice.Client.Modules.UI.AlertEvent();
            alert.Title = Dice.Client.Modules.Localization.LocalizationManager.GetString("AidConnectToFacebookPromptTitle", "Connect to Facebook", "Shown as popup question when non Facebook connected users navigate to Dice Aid");
            alert.Message = Dice.Client.Modules.Localization.LocalizationManager.GetString("AidConnectToFacebookPromptBody", "Gifting is only available to Facebook connected users", "Shown as popup question when non Facebook connected users navigate to Dice Aid");
            alert.ActionLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString("AidConnectToFacebookActionLabel", "Connect", "Label on button to allow user to connect to Facebook to use aid");
            alert.DeclineLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString("AidConnectToFacebookDeclineLabel", "Later", "Label on button to allow user to not connect to Facebook to use aid");
            alert.IsConfirm = true;
            alert.IsConfirmOnRight = true;
            alert.OnAccept = () => 
            { 
                fbManager.ConnectCurrentAccount(displayIndeterminateOperationPopup: true,    
                                                onLoginStarted: null, 
                                                onConnectedHandler: null, 
                                                onAttachTokenConnected: () =>
                                                {
                                                    CommonServiceFactory.GetService<AidViewModel>().RefreshGiftsList();
                                                    RaiseAllPropertiesChanged();
                                                });
            };
            DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alert);
        }
    }

    /// <summary>
    /// Relies on the setter's clamp: from Rewards (3), 3 + 1 = 4 clamps back to 3.
    /// </summary>
    private void NextMenu()
    {
        MenuState += 1;
    }

    /// <summary>
    /// From Dice (0), 0 - 1 = -1 clamps back to 0.
    /// </summary>
    private void PrevMenu()
    {
        MenuState -= 1;
    }

    #endregion
    
    #region ViewModel Properties

    // The selected Awards Menu
    public int MenuState
    {
        get
        {
            return (int)_menuState;
        }
        set
        {
            // Clamps to 0..3, following the enum order Dice=0, Frames=1, Awards=2, Rewards=3. A
            // change is raised on every set, even when the value is unchanged.
            _menuState = (AwardMenuState)Mathf.Clamp(value, 0, (int)AwardMenuState.Rewards);
            RaisePropertyChanged("MenuState", MenuState);
        }
    }

    // Indicates whether we have rewards to show for Tournaments
    public bool HasSeasonsTournamentRewards
    {
        get
        {
            return _hasSeasonsTournamentRewards;
        }
    }

    // Determines whether we should show the tournament lobby
    public bool ShowTournamentView
    {
        get
        {
            // True when unclaimed seasonal rewards exist or any seasonal tournament is active.
            return HasSeasonsTournamentRewards || Tournaments.Any();
        }
    }

    // The user's current level image
    public Sprite LevelImage
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_awardsManager.Level);
        }
    }

    public int Level
    {
        get
        {
            return _awardsManager.Level;
        }
    }

    public Color BadgeTitleColor
    {
        get 
        {
            return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_awardsManager.Level);
        }
    }

    // Indicates whether we should show the Awards badge
    public bool HasAwards
    {
        get 
        {
            // Fetches the manager on demand if the field is still null when this getter is read.
            if (_awardsManager == null)
                _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            return _awardsManager.CountReadyForCompletion() > 0;
        }
    }

    // The number of available awards
    public string AwardsCount
    {
        get
        {
            if (_awardsManager == null)
                _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            // The "n0" format adds group separators and drops decimals; for example, 1234 becomes
            // "1,234" under an English culture.
            return _awardsManager.CountReadyForCompletion().ToString("n0");
        }
    }

    public IEnumerable<RewardInboxEntryModel> SeasonsTournamentRewards
    {
        get
        {
            // Lazy iterator, re-evaluated on each enumeration; it yields only the five listed
            // reward item types.
            foreach (var reward in _eventManager.UnclaimedRewards)
            {
                if (reward.ItemType == RewardInboxItemType.ClaimableTournament
                    || reward.ItemType == RewardInboxItemType.SeasonBoardCompetition
                    || reward.ItemType == RewardInboxItemType.TournamentPrize
                    || reward.ItemType == RewardInboxItemType.Frame
                    || reward.ItemType == RewardInboxItemType.VanityDice)
                    yield return reward;
            }
        }
    }

    public IEnumerable<TowerInfoModel> SeasonsDMSTowers
    {
        get
        {
            var towers = CommonServiceFactory.GetService<Dice.Client.Modules.Game.TowersManager>().Towers;
            
            if (towers != null)
                return CommonServiceFactory.GetService<Dice.Client.Modules.Game.TowersManager>().Towers.Where(t=>!t.Status.NeverPlayed);
            return Enumerable.Empty<TowerInfoModel>();
        }
    }

    public IEnumerable<ClientTournamentDto> Tournaments
    {
        get
        {
            foreach (var tournament in _tournamentManager.ActiveTournaments.NullSafeEnumerable())
            {
                // Keeps only tournaments whose metadata is present and of type Seasonal.
                if (tournament.TournamentMetadata != null && tournament.TournamentMetadata.Type == TournamentType.Seasonal)
                    yield return tournament;
            }
        }
    }

    #endregion

    #region Presenters

    public void OpenSeasonsTournamentLobby()
    {
        RaiseTrigger("ShowTournamentLobby");
        var lobby = CommonServiceFactory.GetService<TournamentLobbyViewModel>();

        if (lobby != null)
        {
            // Sets the lobby context before the push, so the lobby opens in the award context.
            lobby.Context = TournamentLobbyViewModel.ShowContext.ContextualAward;
            CommonServiceFactory.GetService<RootViewStack>().Push(lobby);
        }
    }

    public void OpenSeasonsDMSLobby()
    {
        RaiseTrigger("OpenSeasonsDMSLobby");
        // Defers the push until the DMS view model service becomes available.
        Dice.Client.ServiceUtility.WaitForService<EventsDMSViewmodel>(dmsLobby =>
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(dmsLobby);
            });
        
    }

    /// <summary>
    /// Asks the manager to refresh, marks the list not ready and starts a rebuild. It also
    /// re-raises the rewards and tournament sequences.
    /// </summary>
    public void ForceUpdate()
    {
        if (_awardsManager == null)
            _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        
        _awardsManager.UpdateAwards(true);
        _awardsListReady = false;
        MojoApplication.StartApplicationCoroutine(UpdateAwards());
        RaisePropertyChanged("SeasonsTournamentRewards", SeasonsTournamentRewards);
        RaisePropertyChanged("Tournaments", Tournaments);
    }

    private IEnumerator UpdateAwards()
    {
        if (!_isUpdatingAwards)
        {
            _isUpdatingAwards = true;

            if (_awardsManager == null)
                _awardsManager = CommonServiceFactory.GetService<AwardsManager>();

            // Yields one frame per check until the manager reports its awards are populated.
            while (!_awardsManager.AwardsPopulated)
            {
                yield return null;
            }

            var awardsList = _awardsManager.ShowableAwards;
            SortedDictionary<AchievementGroup, List<AchievementWithProgress>> groups =
                new SortedDictionary<AchievementGroup, List<AchievementWithProgress>>();
            SortedDictionary<AchievementGroup, List<AchievementWithProgress>> completedGroups =
                new SortedDictionary<AchievementGroup, List<AchievementWithProgress>>();
            // No yield follows the wait loop, so the clear and the refill below finish within a
            // single frame.
            _sortedAchievementGroups.Clear();

            foreach (AchievementWithProgress awardsItem in awardsList)
            {
                AchievementGroup achievementGroup;

                if (!String.IsNullOrEmpty(awardsItem.Metadata)) {
                    achievementGroup = awardsItem.GetAchievementGroupMetaData().AchievementGroup;
                }
                else {
                    achievementGroup = AchievementGroup.unknown;
                }
                // Daily, unknown and vanity groups are left out here; the daily group is rebuilt
                // separately from DailyAwards.
                if (achievementGroup == AchievementGroup.DailyAchievement
                        || achievementGroup == AchievementGroup.unknown
                        || achievementGroup == AchievementGroup.VanityDice
                        || achievementGroup == AchievementGroup.VanityFrames)
                    continue;
                // Trace for a group whose items arrive as done, done, Incomplete, done. The first
                // two go into completedGroups. The Incomplete item moves that three-item list into
                // groups. The last item then joins groups through this branch.
                if (groups.ContainsKey(achievementGroup))
                {
                    groups[achievementGroup].Add(awardsItem);
                } 
                else if (awardsItem.Status == AchievementStatus.Incomplete ||
                    awardsItem.Status == AchievementStatus.ReadyForCompletion)
                {
                    if (completedGroups.ContainsKey(achievementGroup))
                    {
                        completedGroups[achievementGroup].Add(awardsItem);
                        groups[achievementGroup] = completedGroups[achievementGroup];
                        completedGroups.Remove(achievementGroup);
                    }
                    else
                    {
                        groups[achievementGroup] = new List<AchievementWithProgress>();
                        groups[achievementGroup].Add(awardsItem);
                    }
                }
                else if (completedGroups.ContainsKey(achievementGroup))
                {
                    completedGroups[achievementGroup].Add(awardsItem);
                }
                else
                {
                    completedGroups[achievementGroup] = new List<AchievementWithProgress>();
                    completedGroups[achievementGroup].Add(awardsItem);
                }
            }

            // The daily list is built from DailyAwards and placed first. It is then removed so the
            // completed-groups loop below does not add it twice.
            completedGroups[AchievementGroup.DailyAchievement] = new List<AchievementWithProgress>();
            foreach (AchievementWithProgress awardsItem in _awardsManager.DailyAwards)
            {
                completedGroups[AchievementGroup.DailyAchievement].Add(awardsItem);
            }
            _sortedAchievementGroups.Add(completedGroups[AchievementGroup.DailyAchievement]);
            completedGroups.Remove(AchievementGroup.DailyAchievement);

            // SortedDictionary enumerates keys in AchievementGroup order, so the sections follow
            // the enum's sort order.
            foreach (AchievementGroup group in groups.Keys)
            {
                _sortedAchievementGroups.Add(groups[group]);
            }

            foreach (AchievementGroup group in completedGroups.Keys)
            {
                _sortedAchievementGroups.Add(completedGroups[group]);
            }

            // The group list is complete before ready is set to true and the guard is released.
            RaisePropertyChanged("SortedAchievementGroups", SortedAchievementGroups);
            _awardsListReady = true;
            _isUpdatingAwards = false;
        }
    }

    #endregion

    /// <summary>
    /// Two values are equal only when both are lists of the same length and are either both empty
    /// or headed by items with the same localized section title. Nulls and non-lists never compare
    /// equal.
    /// </summary>
    public class AchievementGroupListComparer : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            bool isSameArray = false;
            if (x != null && y != null)
            {
                List<AchievementWithProgress> xList = x as List<AchievementWithProgress>;
                List<AchievementWithProgress> yList = y as List<AchievementWithProgress>;
                if (xList != null && yList != null && xList.Count == yList.Count)
                {
                    if (xList.Count == 0 && yList.Count == 0)
                    {
                        isSameArray = true;
                    }
                    else
                    {
                        // Only the first elements are compared, so two three-item lists headed by
                        // titles "X" match even when their later items differ.
                        isSameArray = ((AchievementWithProgress)xList[0]).GetLocalizedSectionTitle() == ((AchievementWithProgress)yList[0]).GetLocalizedSectionTitle();
                    }
                }
            }
            return isSameArray;
        }

        /// <summary>
        /// Hashes by the first item's section title. It falls back to the object's own hash for
        /// non-lists, empty lists or a null title.
        /// </summary>
        public int GetHashCode(object obj)
        {
            int hash = 0;
            List<AchievementWithProgress> objList = obj as List<AchievementWithProgress>;
            if (objList == null || objList.Count == 0)
            {
                hash = obj.GetHashCode();
            }
            else
            {
                string title = ((AchievementWithProgress)objList[0]).GetLocalizedSectionTitle();
                if (title == null)
                {
                    hash = obj.GetHashCode();
                }
                else
                {
                    hash = title.GetHashCode();
                }
            }
            return hash;
        }
    }

    /// <summary>
    /// The order matters: MenuState clamps between 0 and Rewards, so Rewards must stay last.
    /// </summary>
    public enum AwardMenuState
    {
        Dice,
        Frames,
        Awards,
        Rewards
    }
}
