/*
 * Feeds the awards screen header with the player's name, picture, vanity frame, XP and level
 * progress. Each OnEnable starts Setup, which waits for services and play readiness, sets default
 * sprites and requests the large profile picture. Setup then polls frame by frame until vanity
 * items have loaded and AwardsManager has user progress, refreshes every binding at once, and last
 * loads the equipped vanity frame. The view properties compute on each read from the user service,
 * the awards manager and the stored progress, and return zero or empty values until Setup has
 * filled them.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Localization;

public class AwardsHeaderViewModel : ViewModel
{

    private UserService _userService;
    private UserAchievementsV4Dto _userProgress;
    private int _playerProfileFrameLevel;
    private Sprite _playerProfileFrame;
    private Sprite _playerProfilePicture;
    private AwardsManager _awardsManager;

    public bool IsLoaded {
        // True once Setup has fetched the awards manager and that manager reports awards
        // populated.
        get { return _awardsManager != null && _awardsManager.AwardsPopulated; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Runs each time the object is enabled, so re-enabling repeats the whole setup.
        StartCoroutine (Setup ());
    }

    private IEnumerator Setup()
    {
        _userService = CommonServiceFactory.GetService<UserService>();

        AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();

        //wait for basic singletons to be ready
        yield return new WaitWhile
        (
            () => !AppConfig.IsTorneVikServicesInitialized ||
            !authManager.IsReadyToPlay
        );

        // When there is no user, -1 is passed to GetDefaultProfilePicture.
        int userId = _userService.User != null ? _userService.User.Id : -1;

        _playerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);

        if (_userService.User != null && _userService.User.UserPicture != null && _userService.User.UserPicture.Large != null)
        {
            // Asynchronous request; the default picture stays until the callback replaces it and
            // raises the change.
            CommonServiceFactory.GetService<Dice.Client.TextureManager>().GetSpriteAsync(_userService.User.UserPicture.Large,
                true,
                ((texture) => {
                    _playerProfilePicture = texture;
                    RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
                }));
        }

        _playerProfileFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;

        VanityItemManager vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();

        bool finishedLoading = vanItemManager.HasFinishedLoadingItems;
        // Polled once per frame until the vanity items have loaded.
        while ( !finishedLoading)
        {
            finishedLoading = vanItemManager.HasFinishedLoadingItems;
            yield return null;
        }

        _awardsManager = CommonServiceFactory.GetService<AwardsManager>();

        _userProgress = _awardsManager.UserProgress;

        // The yield comes first, so the manager is checked again on each later frame until it has
        // progress.
        while ( _userProgress == null)
        {
            yield return null;
            _userProgress = _awardsManager.UserProgress;
        }

        // A null name refreshes all bindings now that the user, the manager and the progress are
        // available.
        RaisePropertyChanged(null, null);

        while ( !vanItemManager.HasSetEquippedVanityItems )
        {
            yield return null;
        }

        // The frame loads only after the equipped items are set; the callback swaps the default
        // frame for the loaded sprite.
        StartCoroutine(vanItemManager.GetEquippedCommodityKeyFromDomain("VanityFrames", (key) =>
        {
            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(key, texture =>
            {
                _playerProfileFrame = texture;
                RaisePropertyChanged("PlayerProfileFrame", PlayerProfileFrame);
            });
        }));
    }

    #region View Properties

    public string PlayerName
    {
        get { return _userService != null && _userService.User != null ? _userService.User.Name : string.Empty; }
    }
    public int TotalXPEarnedThisLevel
    {
        // Returns the same StarsInInventory value as the StarsInInventory property below.
        get { return _userProgress != null ? _userProgress.StarsInInventory : 0; }
    }

    public string PlayerInformation
    {
        get { return string.Format(LocalizationManager.GetString("AchievementsPlayerInformation", "{0} | {1} XP", "Player name and current xp displayed on achievements view"), PlayerName, TotalXPEarnedThisLevel); }
    }

    public Sprite PlayerProfilePicture
    {
        get { return _playerProfilePicture; }
    }

    public Sprite PlayerProfileFrame
    {
        get { return _playerProfileFrame; }
    }

    public string ProfileFrameLevelText
    {
        get {return _playerProfileFrameLevel.ToString(); }
    }

    public int TotalXPToNextLevel
    {
        get { return  _awardsManager != null && _awardsManager.NextLevel != null ? (int)_awardsManager.NextLevel.MetricQuantity : 0; }
    }

    public string XPToNextLevelInfo
    {
        // Formats the remaining XP and the following level number, e.g. 750 XP and level 5 when
        // the current level is 4.
        get { return _awardsManager != null ? string.Format(LocalizationManager.GetString("StatsViewXPToNextLevelInfo", "<color=#008000ff>{0} XP</color> <color=#0679A5FF>needed to reach level {1}</color>", "Text displayed in the stats view to indicate the players XP needed till the next level"),
            CurrentXPToNextLevel,
            _awardsManager.Level + 1) : string.Empty; }
    }

    public int CurrentXPToNextLevel
    {
        // XP still missing, e.g. XpForNextLevel 1000 with NextLevel progress 250 gives 750; zero
        // when there is no next level.
        get { return _awardsManager != null && _awardsManager.NextLevel != null ? _awardsManager.XpForNextLevel - (int)_awardsManager.NextLevel.MetricProgress : 0;}
    }

    public float ProgressPercentage
    {
        // A nonzero TotalXPToNextLevel implies NextLevel exists; e.g. progress 250 of quantity
        // 1000 gives 0.25.
        get { return _awardsManager != null && TotalXPToNextLevel != 0 ? (float)_awardsManager.NextLevel.MetricProgress / TotalXPToNextLevel : 0; }
        set {}
    }

    public int StarsInInventory
    {
        get { return _userProgress != null ? _userProgress.StarsInInventory : 0; }
    }

    public Sprite RankBadge
    {
        get
        {
            StaticImages service = CommonServiceFactory.GetService<StaticImages>();
            // The level 1 badge is shown until Setup has fetched the awards manager.
            return _awardsManager != null ? service.LevelBadgeImageSprite(_awardsManager.Level) : service.LevelBadgeImageSprite(1);
        }
    }

    #endregion
    #region Public Helpers

    public UserAchievementsV4Dto UserProgress
    {
        // Write-only and raises no change notification, so bound views show the new value only
        // after their next refresh.
        set { _userProgress = value; }
    }

    #endregion
}
