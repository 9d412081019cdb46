/*
 * Keeps the client's ranked-play state: it downloads the season list, makes the season whose date
 * range contains server time the active one, and answers tier, level, rank image and progress
 * questions from the player's wins and master win streak. Awake registers the singleton and a
 * handler that schedules expiry checks for ranked games. Start waits for authentication and config
 * settings before the first forced season fetch, and watches the games list to count unfinished
 * ranked games and refetch seasons when a ranked game is pending completion. Expiry checks are
 * coroutines keyed by game id that refresh game summaries shortly after a turn limit runs out.
 * Creating a ranked game checks the ante, asks for confirmation, posts the request, and on success
 * charges the ante locally and opens the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

[RegisteredSingleton]
public class RankedPlayManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// UpdateSeasons(false) refetches only when more than this many hours of server time have
    /// passed since the last successful fetch.
    /// </summary>
    private const int HoursToRefresh = 1;
    /// <summary>
    /// One pending expiry coroutine per game id; scheduling again for the same game stops the
    /// earlier coroutine first, so only the latest deadline fires.
    /// </summary>
    private readonly Dictionary<string, Coroutine> _gameExpireChecks = new Dictionary<string, Coroutine>();
    private ConfigManager _configManager;
    private GamesManager _gamesManager;
    /// <summary>
    /// Set while a create-ranked-game request is in flight so a second confirmation is ignored.
    /// </summary>
    private bool _isStartingGame;
    private readonly List<RankedPlaySeasonModel> _seasons = new List<RankedPlaySeasonModel>();
    /// <summary>
    /// Replaced only when a fetched season's date range contains the current server time; if none
    /// does, the previous value is kept.
    /// </summary>
    private RankedPlaySeasonModel _activeSeason;
    private int _currentActiveRankedGames;
    /// <summary>
    /// True from when FetchSeasons queues a request until its callback runs; UpdateSeasons does
    /// nothing in that window.
    /// </summary>
    private bool _isUpdating;
    private bool _hasFinishedDownloadingSeasons;
    /// <summary>
    /// Set when the active season's tier index rises between two fetches; nothing in this class
    /// clears it.
    /// </summary>
    private bool _queuedTierUp;
    /// <summary>
    /// Server time of the last successful fetch; null means no fetch has succeeded yet, so the next
    /// UpdateSeasons always fetches.
    /// </summary>
    private DateTime? _lastUpdate;
    /// <summary>
    /// Once the first timed-out ranked summary has been scheduled, the Games handler stops
    /// scheduling timed-out summaries.
    /// </summary>
    private bool _firstTimeExpireCheckRun;

    public RankedPlaySeasonModel ActiveSeason { get { return _activeSeason; } }
    public int CurrentActiveRankedGames { get { return _currentActiveRankedGames; } }

    public bool IsUpdating { get { return _isUpdating; } }
    private bool RankedPlayEnabled { get { return _configManager.RankedPlayEnabled; } }
    public bool HasFinishedDownloadingSeasons { get { return _hasFinishedDownloadingSeasons; } }
    public bool QueuedTierUp { get { return _queuedTierUp; } }

    private void Awake()
    {
        // Registration happens in Awake so other components can look this service up before any
        // Start runs.
        CommonServiceFactory.Register<RankedPlayManager>(this);

        DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<Game>>(evt =>
        {
            // Only unfinished ranked games need a timer; each received update reschedules,
            // replacing the earlier coroutine for that game.
            if (evt.Entity.IsRanked && !evt.Entity.IsGameOver)
                ScheduleGameExpireCheck(evt.Entity);
        });
    }

    IEnumerator Start()
    {
        _configManager = CommonServiceFactory.GetService<ConfigManager>();
        _gamesManager = CommonServiceFactory.GetService<GamesManager>();
        // Each Games change recounts unfinished ranked games from zero and publishes the count
        // only at the end.
        _gamesManager.OnPropertyChanged += propertyName =>
        {
            // parse the game list, look at rankedplay games and make sure we don't have any that are expired
            if (propertyName == "Games")
            {
                int currentRankedGames = 0;
                foreach (GameInfoDto game in _gamesManager.GameSummaries)
                {
                    if (game.IsRanked && !game.IsGameOver)
                    {
                        if (!_firstTimeExpireCheckRun)
                        {
                            // if we get back a timeout game synchronously, we need to schedule ourselves an expire time
                            if (game.Status == GameStatus.TimedOut)
                            {
                                _firstTimeExpireCheckRun = true;
                                ScheduleGameExpireCheck(game);
                            }
                        }

                        currentRankedGames++;
                    }
                }

                // One ranked game among the pending completed games is enough to force a season
                // refetch; the break keeps it to a single request.
                foreach (GameInfoDto gameInfo in _gamesManager.PendingCompletedGames)
                {
                    if (gameInfo.IsRanked)
                    {
                        UpdateSeasons(true);
                        break;
                    }
                }
                
                _currentActiveRankedGames = currentRankedGames;
            }
        };

        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
        {
            // Only host "game" with path /rankedPlay/open, compared case-insensitively, opens the
            // ranked duels menu; other links are left alone here.
            if (evt.Uri.Host == "game" &&
                evt.Uri.AbsolutePath.Equals("/rankedPlay/open", StringComparison.InvariantCultureIgnoreCase))
            {
                CommonServiceFactory.GetService<SceneLoader>()
                    .LoadSceneForViewModel<DiceDuelsMenuViewModel>(
                        duelMenu => { CommonServiceFactory.GetService<RootViewStack>().Push(duelMenu); });
            }
        });
        
        // WaitWhile re-evaluates each frame until the user is ready to play and config settings
        // exist, since FetchSeasons reads RankedPlayEnabled from the config.
        yield return new WaitWhile(() =>
        {
            return !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay ||
                   !_configManager.HasSettings;
        });
            
        UpdateSeasons(true);
    }

    /// <summary>
    /// Installs a season directly and clears the updating flag without a fetch; the season is not
    /// added to the list that Seasons returns.
    /// </summary>
    public void SetTestingData(RankedPlaySeasonModel season)
    {
        _activeSeason = season;
        _isUpdating = false;
    }

    private bool IsActiveSeason(RankedPlaySeasonModel season)
    {
        // Both bounds are exclusive: a season starting exactly at the current server time is not
        // yet active.
        return season.Season.StartDate < NetworkService.ApproximateServerTime &&
               season.Season.EndDate > NetworkService.ApproximateServerTime;
    }

    /// <summary>
    /// Yields the stored seasons one at a time, so callers get an enumeration rather than the list
    /// itself.
    /// </summary>
    public IEnumerable<RankedPlaySeasonModel> Seasons
    {
        get
        {
            foreach (RankedPlaySeasonModel season in _seasons)
                yield return season;
        }
    }

    /// <summary>
    /// Linear search by season key; returns null when ranked play is disabled in config, even if
    /// seasons were loaded earlier, or when no key matches.
    /// </summary>
    public RankedPlaySeasonModel GetSeasonBySeasonId(string seasonId)
    {
        if (RankedPlayEnabled)
        {
            foreach (RankedPlaySeasonModel season in _seasons)
            {
                if (season.Season.SeasonKey == seasonId)
                {
                    return season;
                }
            }
        }
        return null;
    }

    public void UpdateSeasons(bool force)
    {
        if (!IsUpdating)
        {
            // Example: with a last fetch at 10:00 server time, a call at 11:30 (1.5 hours)
            // fetches, while one at 10:45 does not unless force is true. Calls made while a fetch
            // is running are dropped, not queued.
            if (force || !_lastUpdate.HasValue || (NetworkService.ApproximateServerTime - _lastUpdate.Value).TotalHours > HoursToRefresh)
                FetchSeasons();
        }
    }

    private void FetchSeasons()
    {
        // When ranked play is disabled nothing is queued and the updating and downloaded flags are
        // left unchanged.
        if (RankedPlayEnabled)
        {
            _isUpdating = true;
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetRankedSeasons(
                response =>
                {
                    // On success the list is rebuilt in response order, and the last season in
                    // that order whose dates contain server time becomes active.
                    if (response != null && response.Error == null && response.Data.ActiveSeasons != null)
                    {
                        _lastUpdate = NetworkService.ApproximateServerTime;

                        // Captured before the list is rebuilt so CheckDeviceUserTierUp can compare
                        // the old and new player tiers.
                        var oldSeason = ActiveSeason;
                        _seasons.Clear();

                        for (int i = 0; i < response.Data.ActiveSeasons.NullSafeCount(); i++)
                        {
                            if (IsActiveSeason(response.Data.ActiveSeasons[i]))
                                _activeSeason = response.Data.ActiveSeasons[i];

                            _seasons.Add(response.Data.ActiveSeasons[i]);
                        }

                        CheckDeviceUserTierUp(oldSeason);
                        RaisePropertyChanged("SeasonsUpdated");
                    }
                    else if (response != null && response.Error != null)
                    {
                        Debug.LogWarning(response.Error);
                    }
                    else if (response != null && response.Error == null && response.Data.ActiveSeasons.IsNullOrEmpty())
                    {
                        Debug.LogWarning("There are no seasons available right now");
                    }

                    // Runs on every response, errors included, so a failed fetch does not block
                    // later UpdateSeasons calls.
                    _isUpdating = false;
                    _hasFinishedDownloadingSeasons = true;
                });

            NetworkService.QueueNetworkRequest(request);
        }
    }

    /// <summary>
    /// Applies a finished ranked game's result to the cached active season without a fetch: a win
    /// adds one to wins and the master win streak, a loss resets the streak.
    /// </summary>
    public void OnTurnPosted(Game game)
    {
        if (game.IsRanked && game.IsGameOver)
        {
            var season = ActiveSeason;
            if (season != null && season.Player != null)
            {
                var rank = season.Player.Rank;
                if (game.WinningPlayerId == CommonServiceFactory.GetService<UserService>().User.Id)
                {
                    rank.Wins++;
                    rank.MasterWinStreak++;
                }
                else
                {
                    rank.MasterWinStreak = 0;
                }

                // on hitting these wins, we need to reset the masterwin streak
                foreach (var tier in season.Season.Tiers)
                {
                    foreach(var level in tier.Levels)
                    {
                        // Example: if a level needs 10 wins and this win brings wins to 10, the
                        // streak goes back to 0 even though the game was won.
                        if (rank.Wins == level.ThresholdRewards.Threshold.Wins)
                        {
                            rank.MasterWinStreak = 0;
                        }
                    }
                }

                season.Player.Rank = rank;
                // Running average: old average times old game count plus this score, over count
                // plus one. Example: average 200 over 4 games and a score of 300 gives (800 + 300)
                // / 5 = 220. The game count itself is left unchanged here.
                season.Player.AverageScore = (season.Player.AverageScore * season.Player.NumGamesForTotalPoints + game.DevicePlayer.Score) / (season.Player.NumGamesForTotalPoints + 1);
                _activeSeason = season;
            }
        }
    }

    private void ScheduleGameExpireCheck(GameInfoDto game)
    {
        // Vetoed games return before any existing timer for them is touched.
        if (game.Status == GameStatus.VetoedDueToPlayerTimeout)
            return;

        if (_gameExpireChecks.ContainsKey(game.GameId))
            StopCoroutine(_gameExpireChecks[game.GameId]);

        float timeRemaining;
        if (!game.TimeLimitLastTurnDate.HasValue)
            return;

        // Deadline is the last turn time plus the turn limit. Example: last turn at 12:00, a
        // 60-minute limit and server time 12:45 give 900 seconds. TurnTimeLimitMinutes must have a
        // value whenever TimeLimitLastTurnDate does, or .Value throws.
        timeRemaining = 
            (float) (game.TimeLimitLastTurnDate.Value.AddMinutes((double) game.TurnTimeLimitMinutes.Value) 
                     - NetworkService.ApproximateServerTime).TotalSeconds;
        
        // A deadline already in the past schedules nothing.
        if (timeRemaining > 0)
            _gameExpireChecks[game.GameId] = StartCoroutine(CheckRankedGameExpired(game.GameId, timeRemaining));
    }

    /// <summary>
    /// Same scheduling as the summary overload, but for full Game objects and without the
    /// vetoed-status check.
    /// </summary>
    private void ScheduleGameExpireCheck(Game game)
    {
        if (_gameExpireChecks.ContainsKey(game.GameId))
            StopCoroutine(_gameExpireChecks[game.GameId]);

        float timeRemaining;
        if (!game.TimeLimitLastTurnDate.HasValue)
            return;

        timeRemaining = 
            (float) (game.TimeLimitLastTurnDate.Value.AddMinutes((double) game.TurnTimeLimitMinutes.Value) 
                     - NetworkService.ApproximateServerTime).TotalSeconds;
        
        if (timeRemaining > 0)
            _gameExpireChecks[game.GameId] = StartCoroutine(CheckRankedGameExpired(game.GameId, timeRemaining));
    }

    private IEnumerator CheckRankedGameExpired(string gameId, float timeRemaining)
    {
        // Waits two seconds past the deadline, then refreshes summaries; the resulting Games
        // change reaches the handler in Start, which recounts ranked games.
        yield return new WaitForSeconds(timeRemaining + 2);

        _gamesManager.UpdateGameSummaries();
    }

    /// <summary>
    /// Queues a tier-up only when the tier index rises, not the level. Both seasons need player
    /// data, so the first successful fetch, which has no old season, never queues one.
    /// </summary>
    private void CheckDeviceUserTierUp(RankedPlaySeasonModel oldSeason)
    {
        var newSeason = ActiveSeason;
        if (oldSeason != null && oldSeason.Player != null && newSeason != null && newSeason.Player != null)
        {
            var oldTierAndLevel = GetTierAndLevel(oldSeason);
            var newTierAndLevel = GetTierAndLevel(newSeason);
            if (oldTierAndLevel[0] < newTierAndLevel[0])
            {
                _queuedTierUp = true;
                RaisePropertyChanged("QueuedTierUp");
            }
        }
    }

    /// <summary>
    /// Returns {tier, level}: the last tier in array order whose wins and streak thresholds are
    /// both met, then the last level in that tier meeting both, with 0 when none match. Example:
    /// tiers needing 0, 10 and 25 wins, with 12 wins and enough streak, give tier 1.
    /// </summary>
    public int[] GetTierAndLevel(RankedPlaySeasonModel season)
    {
        int tierIndex = 0;
        int levelIndex = 0;

        foreach (var tier in season.Season.Tiers)
        {
            if (season.Player.Rank.Wins >= tier.TierThresholdReward.Threshold.Wins && season.Player.Rank.MasterWinStreak >= tier.TierThresholdReward.Threshold.WinStreak)
            {
                tierIndex = Array.IndexOf(season.Season.Tiers, tier);
            }
        }

        foreach (var level in season.Season.Tiers[tierIndex].Levels)
        {
            if (season.Player.Rank.Wins >= level.ThresholdRewards.Threshold.Wins && season.Player.Rank.MasterWinStreak >= level.ThresholdRewards.Threshold.WinStreak)
            {
                levelIndex = Array.IndexOf(season.Season.Tiers[tierIndex].Levels, level);
            }
        }

        return new[] {tierIndex, levelIndex};
    }

    /// <summary>
    /// Returns the first level, scanning tiers and levels in order, whose wins or streak threshold
    /// is still unmet. Returns null when there is no active season or every level is met, and
    /// callers treat null as the top rank.
    /// </summary>
    public int[] GetNextTierAndLevel()
    {
        var season = ActiveSeason;
        if (season == null)
            return null;

        foreach (var tier in season.Season.Tiers)
        {
            foreach (var level in tier.Levels)
            {
                if (season.Player.Rank.Wins < level.ThresholdRewards.Threshold.Wins || season.Player.Rank.MasterWinStreak < level.ThresholdRewards.Threshold.WinStreak)
                    return new[] { Array.IndexOf(season.Season.Tiers, tier), Array.IndexOf(tier.Levels, level) };
            }
        }

        return null;
    }

    /// <summary>
    /// Flow: check the ante, show the confirm dialog, then on confirmation show a busy indicator
    /// and post the create request. The ante is charged locally only after the server accepts the
    /// game.
    /// </summary>
    public void CreateRankedGame(StartContext startContext)
    {
        if (ActiveSeason == null)
            return;

        var inventory = CommonServiceFactory.GetService<InventoryService>();
        if (inventory.Inventory == null)
            return;

        var currentTier = GetCurrentTier();
        int anteCost = 0;
        string anteKey = null;
        
        // With a free ante, the cost stays 0 and the key null, and those are sent in the request.
        if (!_activeSeason.Player.HasFreeAnte)
        {
            var anteType = GetCurrentTier().AnteCost.CommodityKey;
            var quantity = inventory.Inventory.GetQuantity(anteType);
            var required = GetCurrentTier().AnteCost.Quantity;
            // Example: holding 3 of the ante commodity when the tier needs 5 shows the
            // insufficient-inventory popup asking for 2 more and stops.
            if (quantity < required)
            {
                InsufficientInventoryViewModel.Show(required - quantity, anteType,
                    LocalizationManager.GetString("StartDiceDuel", "start a Dice Duel game",
                        "Shown on the insufficient inventory popup when player doesn't have enough inventory to start a dice duel game"),
                    "BonusRollStore");
                return;
            }

            anteCost = currentTier.AnteCost.Quantity;
            anteKey = currentTier.AnteCost.CommodityKey;
        }

        // The ante values captured above are used when the confirm callback runs, rather than a
        // fresh inventory read.
        ConfirmDiceDuelDialogViewModel.ShowConfirmDialog(ActiveSeason, () =>
        {
            // Ignores a second confirmation while a request is outstanding; the flag is cleared at
            // the start of the response callback.
            if (_isStartingGame)
                return;

            var op = new IndeterminateOperation { Text = string.Empty, CurrentStatus = IndeterminateOperation.Status.Underway };
            DomainEvents.Raise(new IndeterminateOperationChangedEvent(op));

            _isStartingGame = true;

            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateRankedPlayGame(_activeSeason.Season.SeasonKey, anteCost, anteKey, startContext,
                (Response<GameGetResponse> response) =>
                {
                        _isStartingGame = false;

                        if (response != null && response.Error == null)
                        {
                            // Consumes the free ante if one was used; otherwise subtracts the
                            // captured cost from local inventory.
                            if (_activeSeason.Player.HasFreeAnte)
                                _activeSeason.Player.HasFreeAnte = false;
                            else
                                CommonServiceFactory.GetService<InventoryService>()
                                    .AdjustInventoryLocally(anteKey, -anteCost);

                            RaisePropertyChanged("SeasonsUpdated");

                            var game = new Game(response);
                            
                            op.CurrentStatus = IndeterminateOperation.Status.Complete;
                            DomainEvents.Raise(new IndeterminateOperationChangedEvent(op));
                            
                            DiceDuelDetailsViewModel.ShowDetailsView(game, () =>
                            {
                                var pvpgbvm = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                                if (pvpgbvm != null)
                                {
                                    pvpgbvm.Game = game;
                                    pvpgbvm.Show();
                                }
                            });

                            // Updates the summary list and starts an expiry timer for the new
                            // game.
                            _gamesManager.UpdateGameSummary(game);
                            ScheduleGameExpireCheck(game);
                        }
                        else if (response != null && response.Error != null)
                        {
                            // Error responses close the busy indicator and show a localized alert;
                            // a null response takes neither branch.
                            op.CurrentStatus = IndeterminateOperation.Status.Complete;
                            DomainEvents.Raise(new IndeterminateOperationChangedEvent(op));
                            
                            DomainEvents.Raise(new AlertEvent
                            {
                                Title = string.Empty,
                                Message = LocalizationManager.GetString("OpenDiceDuelErrorMessage",
                                    "We ran into an error creating a Dice Duel. Please try again later!",
                                    "Shown as the body of a popup message when there's an error creating a ranked game.")
                            });
                        }
                });

            NetworkService.QueueNetworkRequest(request);
        });
    }

    private string CachedRankedFreePlayIdsFileName
    {
        get
        {
            // Fixed file name placed under the persistent data directory.
            const string FileName = "DiceDuelsFreePlay-v1.dat";
            return Path.Combine(IOUtility.PersistentDataPath, FileName);
        }
    }

    public RankedPlayTierModel GetLastNonMasterTier()
    {
        // Second-to-last tier; needs an active season with at least two tiers, or the indexing
        // throws.
        var length = ActiveSeason.Season.Tiers.Length;
        return ActiveSeason.Season.Tiers[length - 2];
    }

    public RankedPlayTierModel GetMasterTier()
    {
        // Last tier; needs an active season with at least one tier.
        var length = ActiveSeason.Season.Tiers.Length;
        return ActiveSeason.Season.Tiers[length - 1];
    }

    public RankedPlayTierModel GetCurrentTier()
    {
        // Tier the player sits in according to GetTierAndLevel; null when there is no active
        // season or its tier list is empty.
        if (ActiveSeason != null && !ActiveSeason.Season.Tiers.IsNullOrEmpty())
            return ActiveSeason.Season.Tiers[GetTierAndLevel(ActiveSeason)[0]];

        return null;
    }

    public Sprite GetRankImage(int wins, int winStreak)
    {
        // Icon for any given wins and streak pair; with no active season both indices are 0.
        var tierIndex = GetTierIndex(wins, winStreak);
        var levelIndex = GetLevelIndex(wins, winStreak, tierIndex);

        var staticImages = CommonServiceFactory.GetService<StaticImages>();
        return staticImages.GetSeasonIconSprite(tierIndex, levelIndex);
    }

    public Sprite GetNextRankImage(int? wins = null, int? winStreak = null)
    {
        var tierAndLevel = GetNextTierAndLevel();

        // When no unmet level remains, the current rank image is returned; with no active season,
        // the first icon.
        if (ActiveSeason != null && tierAndLevel.IsNullOrEmpty())
            return GetRankImage(ActiveSeason.Player.Rank.Wins, ActiveSeason.Player.Rank.MasterWinStreak);

        var staticImages = CommonServiceFactory.GetService<StaticImages>();

        if (ActiveSeason == null)
            return staticImages.GetSeasonIconSprite(0, 0);

        return staticImages.GetSeasonIconSprite(tierAndLevel[0], tierAndLevel[1]);
    }

    public int GetTierIndex(int wins, int winStreak)
    {
        if (ActiveSeason == null)
            return 0;

        // Scans tiers from the last one down and returns the first whose wins and streak
        // thresholds are both met. Tier 0 matches regardless, so -1 is reached only with an empty
        // tier array. Example: thresholds of 0, 10 and 25 wins with 12 wins give 1.
        for (int i = ActiveSeason.Season.Tiers.Length - 1; i >= 0; i--)
        {
            var currentTier = ActiveSeason.Season.Tiers[i];
            if (i == 0 || 
                (wins >= currentTier.TierThresholdReward.Threshold.Wins &&
                 winStreak >= currentTier.TierThresholdReward.Threshold.WinStreak))
                return i;
        }

        return -1;
    }

    public int GetLevelIndex(int wins, int winStreak, int tierIndex)
    {
        if (ActiveSeason == null)
            return 0;

        var currentTier = ActiveSeason.Season.Tiers[tierIndex];
        // Same downward scan over the given tier's levels, falling back to level 0; tierIndex must
        // be in range.
        for (int j = ActiveSeason.Season.Tiers[tierIndex].Levels.Length - 1; j >= 0; j--)
        {
            var currentLevel = currentTier.Levels[j];
            if (j == 0 ||
                (wins >= currentLevel.ThresholdRewards.Threshold.Wins &&
                 winStreak >= currentLevel.ThresholdRewards.Threshold.WinStreak))
                return j;
        }

        return -1;
    }

    public float GamesToNextRank
    {
        get
        {
            // Progress toward the next level, clamped to 0..1. Example: 3 wins past the current
            // threshold with 5 needed to reach the next gives 0.6.
            var percent = ((float) WinsThisRank()/(float) WinsToProgress());
            percent = Mathf.Clamp(percent, 0.0f, 1.0f);
            return (percent);
        }
    }
    
    /// <summary>
    /// Wins earned beyond the current level's threshold; 0 with no active season.
    /// </summary>
    public int WinsThisRank()
    {
        if (_activeSeason != null)
        {
            var tierAndLevel = GetTierAndLevel(_activeSeason);
            if (tierAndLevel.Length >= 2)
            {
                var tierIndex = tierAndLevel[0];
                var levelIndex = tierAndLevel[1];
                return _activeSeason.Player.Rank.Wins -
                       _activeSeason.Season.Tiers[tierIndex].Levels[levelIndex].ThresholdRewards.Threshold.Wins;
            }
        }
        
        return 0;
    }

    /// <summary>
    /// Win gap between the current level's threshold and the next unmet level's. Returns 0 at the
    /// top rank and 1 with no active season, so GamesToNextRank then divides by 1 and reports 0.
    /// </summary>
    public int WinsToProgress()
    {
        if (_activeSeason != null)
        {
            var tierAndLevel = GetTierAndLevel(_activeSeason);
            if (tierAndLevel.Length >= 2)
            {
                var tierIndex = tierAndLevel[0];
                var levelIndex = tierAndLevel[1];
                var next = GetNextTierAndLevel();
                if (next.IsNullOrEmpty())
                    return 0;

                var nextTierIndex = next[0];
                var nextLevelIndex = next[1];
                return _activeSeason.Season.Tiers[nextTierIndex].Levels[nextLevelIndex].ThresholdRewards.Threshold.Wins - _activeSeason.Season.Tiers[tierIndex].Levels[levelIndex].ThresholdRewards.Threshold.Wins;
            }
        }

        return 1;
    }
}
