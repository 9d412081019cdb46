/*
 * Loads one player's stats, XP and profile images and exposes them as bindable properties for a
 * stats screen. It also offers navigation and compliment actions for that screen. Assigning
 * PlayerDto drives everything: it sets the name, then sets UserId, which asks StatsManager for
 * stats and XP with OnGetStats and OnGetXP as callbacks. It then applies default sprites and
 * starts async image loads that replace them as they arrive. When stats land, the PlayerStatsData
 * setter rebuilds the last-games and hands-played bar lists and raises a broad property change; XP
 * arrival triggers a lighter refresh. For the local player, level and XP figures come from
 * AwardsManager, not from the fetched data.
 */
using TorneVik.Client.Services;
using System.Linq;
using Dice.Client;
using System.Text;
using Dice;
using Opencoding.CommandHandlerSystem;
using System.Collections.Generic;
using System;

using Dice.Client.Modules.Localization;
using Dice.Client.LocalDtos;
using Dice.Client.StatsResponseExtensions;
using Dice.Client.Modules.Game;
using TorneVik.Common;

using RentaFen;
using UnityEngine;
using Dice.Client.Modules.Economy;
using System.Linq.Expressions;
using TorneVik.Dice.Common;

using Math = System.Math;


public class PlayerStatsViewModel : ViewModel
{
    #region Constants
    /// <summary>
    /// Cap on how many scores ParseLastTenGames keeps from the comma list, even though the stat key
    /// it reads may hold more entries.
    /// </summary>
    public const int LastXGamesCount = 5;
    #endregion

    #region Private Members

    #region Manager Instances
    /// <summary>
    /// Resolved in Start, or lazily in the UserId setter if that runs first; it is the service that
    /// runs the stats and XP fetch.
    /// </summary>
    protected StatsManager _statsManager; //note: this ends up as local var in user stats manager and as CommonServiceFactory service instance for local player stats
    protected UserService _userService; 
    protected TextureManager _textureManager;
    protected VanityItemManager _vanityItemManager;
    protected CommodityAssetManager _commodityAssetManager;
    protected AwardsManager _awardsManager;
    protected PlayerInfoManager _playerInfoManager;
    protected StaticImages _staticImages;
    #endregion

    #region Data Instances
    protected StatsResponse _playerStatsData;
    protected XP _playerXpData;

    /// <summary>
    /// Both flags are set true in Start and cleared only by the matching fetch callback.
    /// </summary>
    protected bool _isLoadingPlayerStats;
    protected bool _isLoadingPlayerXp;

    protected PlayerDto _playerDto;

    protected List<StatsBarDto> _lastXGames; //used to store scores of the last games played
    /// <summary>
    /// Rebuilt in place by ParseHandsPlayedPerGame; it holds one bar per scoring category, each on
    /// a 0 to 100 scale.
    /// </summary>
    protected List<StatsBarDto> _handsPlayedList; //store percentages of different kinds of hands played		

    /// <summary>
    /// Guards the CommonServiceFactory registration in Start so this instance is registered at most
    /// once, however often Start runs.
    /// </summary>
    protected bool _hasRegisteredWithServiceFactory;
    /// <summary>
    /// Backing value for UserId. Its setter starts a fetch, so assigning the property, not the
    /// field, is what loads data.
    /// </summary>
    private int _userId;
    #endregion
    #endregion

    #region Constructors
    public PlayerStatsViewModel()
    {
    }

    /// <summary>
    /// Registers before base.Start so this view model is already findable as a service while base
    /// setup runs. It then caches the services used by the getters. The level-up handler re-raises
    /// badge and level because, for the local player, both read AwardsManager, which changes
    /// without a new stats fetch.
    /// </summary>
    protected override void Start()
    {
        if (!_hasRegisteredWithServiceFactory)
        {
            CommonServiceFactory.Register<PlayerStatsViewModel>(this);
            _hasRegisteredWithServiceFactory = true;
        }

        base.Start();

        _statsManager = CommonServiceFactory.GetService<StatsManager>();
        _userService = CommonServiceFactory.GetService<UserService>();
        _textureManager = CommonServiceFactory.GetService<TextureManager>();
        _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        _commodityAssetManager = CommonServiceFactory.GetService<CommodityAssetManager>();
        _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
        _staticImages = CommonServiceFactory.GetService<StaticImages>();

        _isLoadingPlayerStats = true;
        _isLoadingPlayerXp = true;

        DomainEvents.RegisterDomainEventHandler<LeveledUpEvent>((evt) =>
        {            
            RaisePropertyChanged("PlayerBadgeRank", PlayerBadgeRank);
            RaisePropertyChanged("PlayerLevel", PlayerLevel);
        });        

        RegisterVersionChangeHandler((evt) =>
        {
            RaisePropertyChanged("StatsPlayerName", StatsPlayerName);
        });
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
    }
    #endregion

    #region Public Properties

    #region Public View Model Properties
    /// <summary>
    /// The setter both stores the id and starts a fresh stats and XP fetch for it, so setting the
    /// same id again refetches.
    /// </summary>
    public int UserId
    {
        get { return _userId; }
        set
        {
            _userId = value;
            // Services may still be null here when the setter runs before Start, for example
            // through PlayerDto assigned right after the component is created.
            if (_userService == null)
            {
                _userService = CommonServiceFactory.GetService<UserService>();
            }

            if (_statsManager == null)
            {
				_statsManager = CommonServiceFactory.GetService<StatsManager>();
            }

			// With no StatsManager registered, nothing is fetched and the loading flags keep
			// whatever value they had.
			if (_statsManager != null) 
			{
				IsLoadingPlayerStats = true;
				_statsManager.FetchStatsAndXp (_userId, true, OnGetStats, OnGetXP);
			}
        }
    }

    #region Player Info Properties
    /// <summary>
    /// The value must be non-null because Name is read at once. Defaults are applied before
    /// LoadImages, so the view shows placeholders until each async sprite callback overwrites them.
    /// UserId is set before the images because the default profile picture is chosen by UserId.
    /// </summary>
    public PlayerDto PlayerDto
    {
        get { return _playerDto; }
        set
        {
            _playerDto = value;
            StatsPlayerName = _playerDto.Name;
            UserId = _playerDto.UserId;
            SetDefaultImages();
            LoadImages();
            RefreshAllProperties();
        }
    }
    #endregion

    #region On Enable / Disable
    /// <summary>
    /// Re-enabling the component reloads the current player's images and re-raises properties, but
    /// it does not refetch stats or XP.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (PlayerDto != null)
        {            
            LoadImages();
            RefreshAllProperties();
        }
    }
    #endregion

    #endregion

    #region Updating View Model
    //called by stats manager as callback when stats are recevied
    public void OnGetStats(StatsResponse stats)
    {
        IsLoadingPlayerStats = false;
        PlayerStatsData = stats;
    }

    /// <summary>
    /// This writes the field directly, so no IsLoading-style notification is raised for XP. The
    /// PlayerXPData setter's refresh then raises the broad change.
    /// </summary>
    public void OnGetXP(XP xp)
    {
        _isLoadingPlayerXp = false;
        PlayerXPData = xp;
    }
    #endregion

    #region Public View Model Properties -> Loading state

    public bool IsLoadingPlayerStats
    {
        get { return _isLoadingPlayerStats; }
        protected set
        {
            _isLoadingPlayerStats = value;
            RaisePropertyChanged("IsLoadingPlayerStats", IsLoadingPlayerStats);
        }
    }    

    /// <summary>
    /// Shows the XP-to-go text when AwardsManager is absent. Otherwise the text shows only while
    /// its XpForNextLevel is positive, which is 0 at the top level.
    /// </summary>
    public bool ShowXPToGo
    {
        get
        {
            AwardsManager awardsManager = CommonServiceFactory.GetService< AwardsManager> ();
            return awardsManager != null ? awardsManager.XpForNextLevel > 0 : true;
        }
    }
    #endregion

    #region Public View Model Properties

    #region Data Structures
    /// <summary>
    /// Every assignment, including null, rebuilds both bar lists and raises a broad change. A null
    /// value empties both lists.
    /// </summary>
    public StatsResponse PlayerStatsData
    {
        get { return _playerStatsData; }
        set
        {
            _playerStatsData = value;
            RefreshAllProperties();
        }
    }

    public XP PlayerXPData
    {
        get { return _playerXpData; }
        set
        {
            _playerXpData = value;
            RefreshXPProperties();
        }
    }
    #endregion

    public UnityEngine.Sprite PlayerProfilePicture
    {
        get
        {
            // For the local player, a temporary sprite held in DynamicImages wins over anything
            // loaded. Otherwise a missing loaded picture falls back to the default chosen by
            // UserId.
            if (_playerDto != null && _playerDto.UserId == CommonServiceFactory.GetService<UserService>().User.Id &&
                DynamicImages.PlayerTempProfileSprite != null)
            {
                return DynamicImages.PlayerTempProfileSprite;
            }
            else if (_playerProfilePicture == null && _staticImages != null)
            {
                return _staticImages.GetDefaultProfilePicture(UserId);
            }
            else
            {
                return _playerProfilePicture;
            }
        }
        private set
        {
            // A null sprite from a failed or empty load is replaced by the UserId-based default,
            // so bound images do not go blank while StaticImages is available.
            if (value == null && _staticImages != null)
            {
                _playerProfilePicture = _staticImages.GetDefaultProfilePicture(UserId);
            }
            else
            {
                _playerProfilePicture = value;
            }
            RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
        }
    }

    public UnityEngine.Sprite PlayerVanityFrame
    {
        get
        {
            if (_playerVanityFrame == null && _staticImages != null)
            {
                return _staticImages.DefaultVanityFrameSprite;
            }
            else
            {
                return _playerVanityFrame;
            }
        }
        // Same null-to-default rule as the profile picture, using the shared default frame sprite.
        private set
        {
            if (value == null && _staticImages != null)
            {
                _playerVanityFrame = _staticImages.DefaultVanityFrameSprite;
            }
            else
            {
                _playerVanityFrame = value;
            }
            RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
        }
    }

    /// <summary>
    /// Returns null only when StaticImages is missing. With no player set, it shows the level 1
    /// badge.
    /// </summary>
    public UnityEngine.Sprite PlayerBadgeRank
    {
        get
        {
            if (_staticImages != null)
            {
                if (_playerDto != null)
                {
                    if (_playerDto.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                    {
                        //If it is the player, use the Awards manager to get the actual level since stats service level will not update until you reload stats
                        return _staticImages.LevelBadgeImageSprite(_awardsManager.Level);
                    }
                    else
                    {
                        return _staticImages.LevelBadgeImageSprite(_playerDto.Level);
                    }
                }
                else
                {
                    return _staticImages.LevelBadgeImageSprite(1);
                }
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Mirrors PlayerBadgeRank's source choice: AwardsManager's level for the local player, the
    /// DTO's level for others, and "1" when no player is set.
    /// </summary>
    public string PlayerLevel
    {
        get
        {
            if (_playerDto != null)
            {
                if (_playerDto.UserId == CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().User.Id)
                {
                    return _awardsManager.Level.ToString();
                }
                else
                {
                    return _playerDto.Level.ToString();
                }
            }
            else
            {
                return "1";
            }
        }
    }

    public UnityEngine.Sprite PlayerVanityDice
    {
        get
        {
            if (_playerVanityDice == null && _staticImages != null)
            {
                //load from default
                return _staticImages.DefaultDieSprite;
            }
            else
            {
                return _playerVanityDice;
            }
        }
        private set
        {
            // A null result from a dice thumbnail load falls back to the default die sprite.
            if (value == null && _staticImages != null)
            {
                //load from default
                _playerVanityDice = _staticImages.DefaultDieSprite;
            }
            else
            {
                _playerVanityDice = value;
            }
            RaisePropertyChanged("PlayerVanityDice", PlayerVanityDice);
        }
    }

    public string StatsPlayerName
    {
        get
        {
            // The presence prefix is added only for other players, and only when both the user
            // service and the DTO exist. For example, a presence string "X" and the name "Sam"
            // join with no separator as "XSam".
            string presenceString = (_userService == null || _playerDto == null || _playerDto.UserId == _userService.User.Id) ? 
                string.Empty :
                _playerDto.GetPresenceString();
            return presenceString + _playerName;
        }
        private set
        {
            _playerName = value;
            RaisePropertyChanged("StatsPlayerName", StatsPlayerName);
        }
    }

    public string PlayerAverageScore
    {
        get
        {
            int score = 0;
            // Without stats data, the localized template is still formatted, with a score of 0.
            if (PlayerStatsData != null)
            {
                score = PlayerStatsData.GetInt("AverageScore");
            }

            return LocalizationManager.GetString("PlayerAverageScore", "Avg. Score: ~", "Average score shown on stats screen").LeanFormat(score);
        }
    }

    /// <summary>
    /// Enumerates Behaviors from the loaded stats. Views should check HasTraits first, since this
    /// getter reads PlayerStatsData without a null check.
    /// </summary>
    public IEnumerable<UserBehaviorDto> PlayerTraits
    {
        get
        {
            foreach (UserBehaviorDto uDto in this.PlayerStatsData.Behaviors)
            {
                yield return uDto;
            }
        }
    }

    public bool HasTraits
    {
        get
        {
            return this.PlayerStatsData != null && this.PlayerStatsData.Behaviors.NullSafeCount() > 0;
        }
    }

    public float PlayerXPProgress
    {
        get
        {
            // The first branch works for any player whose XP record has loaded, using level
            // thresholds from AwardsManager. The second applies only to the local player before XP
            // data exists, using the manager's own counters directly. Anything else shows an empty
            // bar.
            if (PlayerXPData != null && _awardsManager != null)
            {
                int xpForCurrentLevel, xpForNextLevel;
                GetLevelXpThresholds(PlayerXPData.XpCount, out xpForCurrentLevel, out xpForNextLevel);
                // Past the highest level the bar is full.
                if (xpForNextLevel == 0)
                {
                    return 1f;
                }

                // For example, 4,500 XP between levels reached at 4,000 and 5,000 XP gives 0.5.
                return (float)(PlayerXPData.XpCount - xpForCurrentLevel) / (xpForNextLevel - xpForCurrentLevel);
            }
            else if (_awardsManager != null && _userService != null && _userId == _userService.User.Id)
            {
                //if we currently unlocked the max level then
                //xp until next will be 0, must return a constant so we do not divide by zero
                if ( _awardsManager.XpForNextLevel == 0)
                {
                    return 1f;
                }

                return (float)_awardsManager.XpForCurrentLevel/(float)_awardsManager.XpForNextLevel;
            }

            return 0f;
        }
    }

    public int XpUntillNextLevel
    {
        get
        {
            // Uses the same threshold lookup as PlayerXPProgress. For example, 4,500 XP with the
            // next level at 5,000 gives 500. Past the highest level, the next threshold is 0 and
            // the result is 0 rather than a negative number.
            if (PlayerXPData != null && _awardsManager != null)
            {
                int xpForCurrentLevel, xpForNextLevel;
                GetLevelXpThresholds(PlayerXPData.XpCount, out xpForCurrentLevel, out xpForNextLevel);
                return xpForNextLevel == 0 ? 0 : xpForNextLevel - PlayerXPData.XpCount;
            }
            else if (_awardsManager != null && _userService != null && _userId == _userService.User.Id)
            {
                // Local-player fallback before XP data arrives: the difference of the manager's
                // two counters, the same pair whose ratio PlayerXPProgress uses.
                return _awardsManager.XpForNextLevel - _awardsManager.XpForCurrentLevel;
            }

            return 0;
        }
    }

    /// <summary>
    /// XpCount is the player's total XP, and each level award's MetricQuantity is the total XP that
    /// reaches that level, the same for every player. Gives the threshold of the highest level xp
    /// has reached (0 below the first) and of the next one (0 past the highest).
    /// </summary>
    private void GetLevelXpThresholds(int xp, out int xpForCurrentLevel, out int xpForNextLevel)
    {
        xpForCurrentLevel = 0;
        xpForNextLevel = 0;
        // The pair is adjacent only when LevelAwards iterates in ascending MetricQuantity order.
        // The current threshold takes the last reached award seen, the next takes the first
        // unreached one. For example, awards at 1,000, 4,000 and 5,000 with xp 4,500 give 4,000
        // and 5,000. With xp 6,000 they give 5,000 and 0.
        foreach (AchievementWithProgress level in _awardsManager.LevelAwards)
        {
            if (level.MetricQuantity <= xp)
            {
                xpForCurrentLevel = level.MetricQuantity;
            }
            else if (xpForNextLevel == 0)
            {
                xpForNextLevel = level.MetricQuantity;
            }
        }
    }
        
    public int StatsPlayerWins
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("Wins");
            }
            return 0;
        }
    }
    //lifetime games played
    public int TotalGamesPlayed
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("TotalGames");
            }
            return 0;
        }
    }

    //lifetime highest score
    public int HighestScore
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("HighestScore");
            }
            return 0;
        }
    }

    public int Multi5OfaKinds
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("MultiFiveOfAKindGames");
            }
            return 0;
        }
    }

    public int CommunityCelebrations
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("CommunityEventQualifications");
            }
            return 0;
        }
    }

    /// <summary>
    /// Stays null until stats have loaded, even if an image was stored earlier.
    /// </summary>
    public UnityEngine.Sprite HighestDMS
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return _highestDMSProfilePicture;
            }
            return null;
        }
        private set
        {
            _highestDMSProfilePicture = value;
            RaisePropertyChanged("HighestDMS", HighestDMS);
        }
    }

    public int FastPlayWins
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("WinFastPlay");
            }
            return 0;
        }
    }

    public int TournamentPrizes
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("WinTournament");
            }
            return 0;
        }
    }

    public int LifetimePointsPlayedTorneVik
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("TotalScore");
            }
            return 0;
        }
    }
    #endregion

    #region Computed Properties
    /// <summary>
    /// The singular label is used only for exactly one game. Zero games, or a null list, take the
    /// plural label with count 0 and average 0.
    /// </summary>
    public string LastXGamesLabel
    {
        get
        {
            if (_lastXGames.NullSafeCount() == 1)
            {
                return string.Format(LocalizationManager.GetString("PlayerStatsLastGameLabel", "Last Game - Avg. Score {0}", "Shown above the bottom segment of the stats page to provice the last game if there is only one"), AverageScore);
            }
            else
            {
                return string.Format(LocalizationManager.GetString("PlayerStatsLastXGamesLabel", "Last {0} Games - Avg. Score {1}", "Shown above the bottom segment of the stats page to provice the last X games and their score average"), _lastXGames.NullSafeCount(), AverageScore);
            }
        }
    }
    /// <summary>
    /// A plain mean of the bars' CurrentValue, rounded. For example, 100, 150 and 200 give 150. An
    /// empty or null list gives 0.
    /// </summary>
    public int AverageScore
    {
        get
        {
            float average = 0f;
            if (_lastXGames != null)
            {
                int lastXGamesCount = _lastXGames.NullSafeCount();
                for (int i = 0; i < lastXGamesCount; i++)
                {
                    average += _lastXGames[i].CurrentValue;
                }
                if (lastXGamesCount > 0)
                {
                    average /= lastXGamesCount;
                }
            }
            else
            {
                average = 0f;
            }

            return Mathf.RoundToInt(average);
        }
    }

    public string WageringWins
    {
        get
        {
            if (PlayerStatsData != null)
            {                
                // The n0 format inserts group separators and drops decimals, so 12345 becomes
                // "12,345" under a culture that uses commas.
                return string.Format("{0:n0}", PlayerStatsData.GetInt("PvPWageringGamesWon"));
            }
            return "0";
        }
    }

    public string WageringAvgScore
    {
        get
        {
            if (PlayerStatsData != null)
            {
                // With no wagering games, the result is "0" instead of dividing by zero. For
                // example, a total score of 1,000 over 3 games gives 333.33, which rounds to
                // "333".
                var totalGames = PlayerStatsData.GetInt("PvPWageringTotalGames");
                var totalScore = PlayerStatsData.GetInt("PvPWageringTotalScore");

                if (totalGames > 0)
                {
                    float avgScore = (float)totalScore / (float)totalGames;
                    return Mathf.RoundToInt(avgScore).ToString("N0");
                }
                else
                {
                    return "0";
                }
            }
            return "0";
        }
    }

    /// <summary>
    /// Never returns null. Views get an empty sequence before the first parse.
    /// </summary>
    public IEnumerable<StatsBarDto> Last5Games
    {
        get
        {
            if (_lastXGames == null)
            {
                return Enumerable.Empty<StatsBarDto>();
            }
            return _lastXGames.AsEnumerable();
        }
    }

    public IEnumerable<StatsBarDto> HandsPlayedList
    {
        get
        {
            if (_handsPlayedList == null)
            {
                return Enumerable.Empty<StatsBarDto>();
            }
            return _handsPlayedList.AsEnumerable();
        }
    }

    public int PvPWageringTotalGames
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("PvPWageringTotalGames");
            }
            return 0;
        }
    }

    public int PvPWageringTotalScore
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("PvPWageringTotalScore");
            }
            return 0;
        }
    }

    /// <summary>
    /// The integer twin of WageringAvgScore. It uses the same division with the same zero-games
    /// guard but returns the rounded number unformatted.
    /// </summary>
    public int PvPWageringAvgScore
    {
        get
        {
            if (PlayerStatsData != null)
            {
                int totalScore = PlayerStatsData.GetInt("PvPWageringTotalScore");
                int totalGames = PlayerStatsData.GetInt("PvPWageringTotalGames");
                if (totalGames != 0)
                {
                    return Mathf.RoundToInt((float)totalScore / (float)totalGames);
                }
                return 0;
            }
            return 0;
        }
    }

    public int PvPWageringGamesWon
    {
        get
        {
            if (PlayerStatsData != null)
            {
                return PlayerStatsData.GetInt("PvPWageringGamesWon");
            }
            return 0;
        }
    }

    #endregion

    #region Private Functions
    /// <summary>
    /// Starting at 0 means an empty list, or one with only non-positive scores, yields 0. The
    /// result becomes every bar's MaxValue, so the highest recent game fills its bar.
    /// </summary>
    private int MaxScore(List<int> scores)
    {
        int max = 0;
        if (scores != null)
        {
            int count = scores.NullSafeCount();
            for (int i = 0; i < count; i++)
            {
                if (scores[i] > max)
                {
                    max = scores[i];
                }
            }
        }
        return max;
    }

    /// <summary>
    /// The list is cleared and refilled in place rather than replaced, so Last5Games reads the
    /// current contents after the change is raised.
    /// </summary>
    protected void ParseLastTenGames()
    {
        if (_lastXGames == null)
        {
            _lastXGames = new List<StatsBarDto>();
        }
        else
        {
            _lastXGames.Clear();
        }

        if (PlayerStatsData != null && PlayerStatsData.Stats != null)
        {

            string formattedLastTenGamesScores = PlayerStatsData.GetString("LastTenGames");
            List<int> lastXGamesNumeric = new List<int>();
            if (!string.IsNullOrEmpty(formattedLastTenGamesScores))
            {
                int index = 0;
                // A score is read only when a comma follows it, so text after the last comma is
                // not parsed. For example, "120,95,abc,200," yields 120, 95 and 200: "abc" fails
                // to parse and is skipped without using one of the five slots.
                while (formattedLastTenGamesScores.IndexOf(",", index) >= 0)
                {
                    string scoreString = formattedLastTenGamesScores.Substring(index, formattedLastTenGamesScores.IndexOf(",", index) - index);
                    index = formattedLastTenGamesScores.IndexOf(",", index) + 1;

                    int score = 0;
                    // Once five scores are kept, later segments are still scanned but dropped, so
                    // the first five parsed values in the string are the ones shown.
                    if (int.TryParse(scoreString, out score) && lastXGamesNumeric.Count < LastXGamesCount)
                    {
                        lastXGamesNumeric.Add(score);
                    }
                }

                int maxScore = MaxScore(lastXGamesNumeric);
                for (int i = 0; i < lastXGamesNumeric.NullSafeCount(); i++)
                {
                    StatsBarDto bar = new StatsBarDto();
                    bar.CurrentValue = lastXGamesNumeric[i];
                    bar.MaxValue = maxScore;
                    bar.IsPercent = false;
                    _lastXGames.Add(bar);
                }
            }
        }

        RaisePropertyChanged("Last5Games", Last5Games);
    }

    protected void ParseHandsPlayedPerGame()
    {
        if (_handsPlayedList == null)
        {
            _handsPlayedList = new List<StatsBarDto>();
        }
        else
        {
            _handsPlayedList.Clear();
        }

        // Each stat is a fraction scaled to a whole percent against a fixed maximum of 100. For
        // example, 0.237 becomes 24. The seven bars are always added in this order whenever stats
        // exist.
        if (PlayerStatsData != null)
        {
            StatsBarDto bar;

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("UpperSectionBonus", "Upper Section Bonus", "Upper section bonus description on stats screen");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("UpperBonusesPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("ThreeOfAKindSection", "Three of a Kind", "Three of a kind section on stats page");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("ThreeOfAKindsPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("FourOfAKindSection", "Four of a Kind", "Four of a kind section on stats page");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("FourOfAKindsPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("FullHouse", "Full House", "Full House score category");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("FullHousesPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("SmallStraight", "Small Straight", "Small Straight score category");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("SmallStraightsPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("LargeStraight", "Large Straight", "Large Straight score category");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("LargeStraightsPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);

            bar = new StatsBarDto();
            bar.BarHeader = LocalizationManager.GetString("FiveOfAKindSection", "Five of a Kind", "Five of a kind section on stats page");
            bar.CurrentValue = Mathf.RoundToInt(PlayerStatsData.GetFloat("YahtzeesPct") * 100.0f);
            bar.MaxValue = 100;
            bar.IsPercent = true;
            _handsPlayedList.Add(bar);
        }

        RaisePropertyChanged("HandsPlayedList", HandsPlayedList);
    }

    /// <summary>
    /// ContextMenu lets this be run from the Unity inspector. The lists are rebuilt first so that
    /// the broad change raised last is read against fresh data.
    /// </summary>
    [ContextMenu("RefreshAllProperties")]
    protected virtual void RefreshAllProperties()
    {
        LoadHighestDMSImage();
        ParseLastTenGames();
        ParseHandsPlayedPerGame();

        RaisePropertyChanged(null, null);
    }

    /// <summary>
    /// Skips reparsing the bar lists because only XP changed, then raises the same broad change so
    /// XP-derived properties update.
    /// </summary>
    protected virtual void RefreshXPProperties()
    {
        LoadHighestDMSImage();

        RaisePropertyChanged(null, null);
    }

    #endregion

    #region Loading Data from Server
    /// <summary>
    /// StaticImages is fetched here if needed because the PlayerDto setter can call this before
    /// Start has cached it.
    /// </summary>
    protected virtual void SetDefaultImages()
    {
        if (_staticImages == null)
        {
            _staticImages = CommonServiceFactory.GetService<StaticImages>();
        }

        //load from default
        PlayerProfilePicture = _staticImages.GetDefaultProfilePicture(UserId);
        PlayerVanityFrame = _staticImages.DefaultVanityFrameSprite;
        PlayerVanityDice = _staticImages.DefaultDieSprite;
    }

    protected virtual void LoadImages()
    {
        if (_textureManager == null)
        {
            _textureManager = CommonServiceFactory.GetService<TextureManager>();
        }

        if (_vanityItemManager == null)
        {
            _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        }

    
        // The profile picture is requested only when the DTO carries a medium picture URL.
        // Otherwise the default set just before stays in place.
        if (_playerDto != null && !String.IsNullOrEmpty(_playerDto.PictureUrlMedium))
        {
            _textureManager.GetSpriteAsync(_playerDto.PictureUrlMedium, true, (texture) =>
            {
                PlayerProfilePicture = texture;
            });
        }

        // With equipped items on the DTO, the frame and dice come from that data. Without them,
        // only the local player gets a lookup from the domain, so other players keep the default
        // frame and dice.
        if (_playerDto.EquippedVanityItems != null)
        {
            //this happens if we load a vanity item from a list, likely within the same app session

            _vanityItemManager.LoadVanityFrameSprite(_playerDto.EquippedVanityItems, (texture) =>
                {
                    // The field is written directly, so a null texture here is not swapped for the
                    // default frame; the getter still falls back to the default when reading a
                    // null field.
                    _playerVanityFrame = texture;
                    RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
                });

            string commodityKeyForVanityDice = _playerDto.EquippedVanityItems.GetCommodityKeyForVanityDice();

            //for self, avoid the hit of checking all sequences etc, just nab what is equipped vanity item manager said player has    
            if (_playerDto.UserId == _userService.User.Id)
            {
                commodityKeyForVanityDice = _vanityItemManager.GetEquippedVanityItem(VanityItem.VanityItemType.VanityDice.ToString()).CommodityKey;
            }

            CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(commodityKeyForVanityDice, (texture) =>
            {
                PlayerVanityDice = texture;
            });
        }
        else
        {
            //load from domain
            //this happens when we open our own stat page in menu, likely a separate app session than we granted the vanity item, or it has been un-equipped           
            {
                if (_playerDto.UserId == _userService.User.Id)
                {
                    // Each lookup runs as a coroutine on VanityItemManager and resolves a
                    // commodity key before loading the sprite. Frame and dice finish independently
                    // and in any order.
                    _vanityItemManager.StartCoroutine(
                        _vanityItemManager.GetEquippedCommodityKeyFromDomain(VanityItem.VanityItemType.VanityFrames.ToString(), (key) =>
                        {
                            _vanityItemManager.LoadVanityFrameSpriteFromCommodityKey(key, (texture) =>
                            {
                                _playerVanityFrame = texture;
                                RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
                            });
                        }));

                    _vanityItemManager.StartCoroutine(
                        _vanityItemManager.GetEquippedCommodityKeyFromDomain(VanityItem.VanityItemType.VanityDice.ToString(), (key) =>
                        {
                            CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(key, (texture) =>
                            {
                                PlayerVanityDice = texture;
                            });
                        }));
                }
            }
        }
    }

    /// <summary>
    /// The base version does nothing; both refresh paths call it first, so an override is where the
    /// highest-season image gets loaded.
    /// </summary>
    protected virtual void LoadHighestDMSImage()
    {
    }
    #endregion
    #endregion

    #region Navigation 
    public bool HasActiveTournamentSeason
    {
        get { 
            // ServiceExists is checked first so GetService runs only when a TournamentManager is
            // registered.
            return CommonServiceFactory.ServiceExists<TournamentManager>() && CommonServiceFactory.GetService<TournamentManager>().ActiveSeason != null;
        }
    }

    public bool HasActiveDMSSeason
    {
        get { 
            return CommonServiceFactory.ServiceExists<DMSSeasonManager>() && CommonServiceFactory.GetService<DMSSeasonManager>().ActiveSeason != null;
        }
    }

    /// <summary>
    /// For the local player, this opens the awards view on its dice menu. For anyone else, it
    /// offers a compliment on their equipped dice.
    /// </summary>
    public virtual void OpenDice()
    {
        if (_playerDto.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
        {
            var views = CommonServiceFactory.GetService<Views>();
            if (views != null && views.AwardsView != null)
            {
                views.AwardsView.OpenDiceMenu(true);
                CommonServiceFactory.GetService<RootViewStack>().Push(views.AwardsView, false, true);
            }
        }
        else
        {
            ComplimentVanityDice(_playerDto);
        }
    }

    public virtual void OpenFrames()
    {
        if (_playerDto.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
        {
            var views = CommonServiceFactory.GetService<Views>();
            if (views != null && views.AwardsView != null)
            {
                views.AwardsView.OpenFramesMenu();
                CommonServiceFactory.GetService<RootViewStack>().Push(views.AwardsView, false, true);
            }
        }
        else
        {
            ComplimentVanityFrame(_playerDto);
        }
    }

    public void OpenAwards()
    {
        var views = CommonServiceFactory.GetService<Views>();
        if (views != null && views.AwardsView != null)
        {
            views.AwardsView.OpenAwardsMenu();
            CommonServiceFactory.GetService<RootViewStack>().Push(views.AwardsView, false, true);
        }
    }

    public void OpenEvents()
    {
        // The current event is read before the view is pushed, and its details are opened after
        // the push.
        CommunityEventModel currentEvent = CommonServiceFactory.GetService<CommunityEventManager>().CurrentEvent;
        var views = CommonServiceFactory.GetService<Views>();
        if (views != null && views.CommunityEventView != null)
        {
            CommonServiceFactory.GetService<RootViewStack>().Push(views.CommunityEventView, false, true);
            CommonServiceFactory.GetService<CommunityEventManager>().OpenCommunityEventDetails(currentEvent);
        }
    }

    public void OpenWageringLobby()
    {
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().WageringLobbyViewModel, false, true);
    }

    public void OpenDMSTower()
    {
        TowersManager towersManager = CommonServiceFactory.GetService<TowersManager>();
        // Only the first tower is opened. The trigger is raised before the tower is assigned and
        // the view pushed.
        List<TowerInfoModel> towers = new List<TowerInfoModel>(towersManager.Towers);

        if (towers != null && towers.Count > 0)
        {
            TowerInfoModel tower = towers[0];
            if (tower != null)
            {
                RaiseTrigger("OpenTower", null);
                DMSTowerViewModel towerView = CommonServiceFactory.GetService<Views>().DMSTowerView;
                towerView.Tower = tower;
                CommonServiceFactory.GetService<RootViewStack>().Push(towerView, false, true);
            }
        }
    }
    #endregion

    #region Sync Functions
    protected void ComplimentVanityFrame(PlayerDto player)
    {
        // When the frame key is missing, TryGetValue writes null over this empty-string default,
        // so GetVanityItem may receive null. The popup opens only when an item is found.
        string complimentableFrameKey = string.Empty;
        if (player.EquippedVanityItems != null && player.EquippedVanityItems.Items != null)
        {
            player.EquippedVanityItems.Items.TryGetValue("VanityFrames", out complimentableFrameKey);
        }
        VanityItem complimentableFrame = _vanityItemManager.GetVanityItem("VanityFrames", complimentableFrameKey);
        if (complimentableFrame != null)
        {
            ComplimentPopupViewModel complimentPopup = CommonServiceFactory.GetService<ComplimentPopupViewModel>();
            complimentPopup.SetData(new ComplimentPopupViewModel.ComplimentDto()
                {
                    item = complimentableFrame,
                    targetUser = player,
                    itemType = VanityItem.VanityItemType.VanityFrames
                }, false);

            CommonServiceFactory.GetService<RootViewStack>().Push(complimentPopup, true, true);
        }
    }


    protected void ComplimentVanityDice(PlayerDto player)
    {
        // Same lookup as ComplimentVanityFrame, using the dice slot and a dice item type for the
        // popup.
        string complimentableDiceKey = string.Empty;
        if (player.EquippedVanityItems != null && player.EquippedVanityItems.Items != null)
        {
            player.EquippedVanityItems.Items.TryGetValue("VanityDice", out complimentableDiceKey);
        }
        VanityItem complimentableDice = _vanityItemManager.GetVanityItem("VanityDice", complimentableDiceKey);
        if (complimentableDice != null)
        {
            ComplimentPopupViewModel complimentPopup = CommonServiceFactory.GetService<ComplimentPopupViewModel>();
            complimentPopup.SetData(new ComplimentPopupViewModel.ComplimentDto()
                {
                    item = complimentableDice,
                    targetUser = player,
                    itemType = VanityItem.VanityItemType.VanityDice
                }, false);

            CommonServiceFactory.GetService<RootViewStack>().Push(complimentPopup, true, true);
        }
    }
    #endregion

    #region Private Members
    protected UnityEngine.Sprite _playerProfilePicture;
    protected UnityEngine.Sprite _playerVanityFrame;
    protected UnityEngine.Sprite _playerVanityDice;
    /// <summary>
    /// Raw name only; StatsPlayerName adds the presence prefix when it is read.
    /// </summary>
    protected string _playerName; //name of the player whom these stats belong to
    protected UnityEngine.Sprite _highestDMSProfilePicture;
    #endregion
}
