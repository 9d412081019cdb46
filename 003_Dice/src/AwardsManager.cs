/*
 * Keeps the client's copy of the player's achievements and of the full achievement list, refreshes
 * both from the server, and derives levels, goals and the list of awards to show. Once services,
 * authentication and game summaries are ready, Start calls UpdateAwards, which queues one request
 * for the player's awards and one for the full list. The awards response replaces _cache, rebuilds
 * _showableAwards through a background job and a coroutine, recomputes the level and may start the
 * level-up flow. Most read properties filter _cache again on every access instead of storing
 * results. Completing achievements sends them to the server, credits rewards locally, swaps in the
 * returned data and can call itself again for further completed items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TorneVik.Common;
using TorneVik.Client.Services;
using Opencoding.CommandHandlerSystem;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Achievements;
using Dice.Client;
using TorneVik.Dice.Common;

/// <summary>
/// Awake registers the instance with CommonServiceFactory, which is how Start and other code reach
/// the services by type.
/// </summary>
[RegisteredSingleton]
public class AwardsManager : PropertyNotifyingMonoBehaviour
{
    #region Fields

    /// <summary>
    /// Minutes of approximate server time after _lastUpdate before a non-forced UpdateAwards
    /// fetches again.
    /// </summary>
    private const long MinMinutesToRefreshAwards = 30;
    /// <summary>
    /// Caps how many goals ActiveGoals reaches by adding career goals; active daily goals are added
    /// before this cap is checked, so four active daily goals give four goals.
    /// </summary>
    private const int ActiveGoalsAmount = 3;
    /// <summary>
    /// Last successful awards response; null until the first one, and the filter-based properties
    /// pass it straight to AwardsFilterBuilder.
    /// </summary>
    private AchievementGetResponse _cache = null;
    /// <summary>
    /// Written when a refresh starts rather than when it succeeds, so a failed fetch still delays
    /// the next non-forced refresh.
    /// </summary>
    private DateTime _lastUpdate = DateTime.MinValue;
    /// <summary>
    /// Cleared in the awards callback on any response, including errors.
    /// </summary>
    private bool _populateAwardsInProgress = false;
    /// <summary>
    /// Cleared in the manifest callback only after a successful response has been sorted and
    /// stored.
    /// </summary>
    private bool _populateAwardManifestInProgress = false;
    /// <summary>
    /// Replaced as a whole once sorted on the background worker, so readers never see a list that
    /// is partly sorted.
    /// </summary>
    private List<Achievement> _allAwards = new List<Achievement>();
    /// <summary>
    /// Reset when a refresh or a completion starts; set again when the manifest is stored or when
    /// the level recompute after a completion finishes.
    /// </summary>
    private bool _awardsPopulated = false;

    /// <summary>
    /// Active goals first, followed by one award per metric suffix; SetShowableAwards clears and
    /// refills this same list object.
    /// </summary>
    private List<AchievementWithProgress> _showableAwards = new List<AchievementWithProgress>();

    /// <summary>
    /// CompareTo tries these in order and the first non-zero result decides, so type outranks
    /// scope, scope outranks status and so on. A goal against a non-goal is settled by TypeCompare
    /// alone; progress ratios matter only when every earlier comparer ties.
    /// </summary>
    private List<Func<AchievementWithProgress, AchievementWithProgress, int>> compareAchievementWithProgressMethods = new List<Func<AchievementWithProgress, AchievementWithProgress, int>>()
    {
        TypeCompare,
        ScopeCompare,
        StatusCompare,
        GroupCompare,
        OrderCompare,
        ShowProgressCompare,
        ProgressCompare
    };

    /// <summary>
    /// The same chain without the status and progress steps, used to sort the full list from the
    /// manifest response.
    /// </summary>
    private List<Func<Achievement, Achievement, int>> compareAchievementMethods = new List<Func<Achievement, Achievement, int>>()
    {
        TypeCompare,
        ScopeCompare,
        GroupCompare,
        OrderCompare,
        ShowProgressCompare
    };

    /// <summary>
    /// Commodity keys from completed vanity-item-awarding achievements; entries pile up until
    /// ClearQueuedUnlockedVanityItems is called.
    /// </summary>
    private List<VanityItem> _queuedUnlockedVanityItems = new List<VanityItem>();

    /// <summary>
    /// Null means stale: it is nulled each time _cache is replaced and recomputed lazily by Level
    /// or by ComputeLevelAsync.
    /// </summary>
    private int? _level;

    #endregion

    #region Properties

    /// <summary>
    /// Null when nothing has been loaded, unlike UserAwards, which returns an empty object.
    /// </summary>
    public UserAchievementsV4Dto UserProgress
    {
        get
        {
            return _cache?.UserAchievements;
        }
    }

    public bool AwardsPopulated { get { return _awardsPopulated; } }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        CommonServiceFactory.Register(this);
    }

    /// <summary>
    /// Runs as a coroutine so it can wait for the other services before the first fetch.
    /// </summary>
    private IEnumerator Start()
    {
        var gamesManager = CommonServiceFactory.GetService<GamesManager>();
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        // WaitWhile checks the condition once per frame until all three services are ready.
        yield return new WaitWhile(() => {return !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay || !gamesManager.SummariesLoaded; });
        // Not forced; with _cache still null the first call fetches anyway.
        UpdateAwards(false);
    }

    #endregion

    #region PersistedData

    /// <summary>
    /// Reports unseen only on the first call of a server day and records that call, so later calls
    /// the same day return true. Example: saved time yesterday 23:00, now today 08:00; the dates
    /// differ, so it returns false and saves 08:00, and the next call returns true.
    /// </summary>
    public bool HasSeenDailyAchievements()
    {
        // Do we have no cached value, or one That is NOT today...
        var cached = LocalStorage.GetObject<DateTime>(DailyAchievementCacheFileName);
        // Only the date parts are compared, so the time of day never matters.
        if (cached.Date != NetworkService.ApproximateServerTime.Date)
        {
            // Cache current time for next time
            CacheDailyAchievementSeen(NetworkService.ApproximateServerTime);
            // DailyAchievements not seen today.
            return false;
        }
        // The user has seen them.  
        return true;
    }

    private void CacheDailyAchievementSeen(DateTime time)
    {
        // The save is started without waiting for it to finish.
        LocalStorage.SaveObjectAsync(DailyAchievementCacheFileName, time);
    }

    string DailyAchievementCacheFileName
    {
        // Changing this file name makes every user's daily achievements count as unseen once.
        get { return System.IO.Path.Combine(IOUtility.PersistentDataPath, "DailyAchievementSeenCache-v2.dat"); }
    }

    #endregion

    #region GetAchievements

    #region Level Achievements

    /// <summary>
    /// Get queued unlocked Taunt Achievements
    /// </summary>
    public List<VanityItem> QueuedUnlockedVanityItems { get { return _queuedUnlockedVanityItems != null ? _queuedUnlockedVanityItems : null; } }
    /// <summary>
    /// Threshold of the lowest level not yet reached, or 0 when no incomplete level exists.
    /// </summary>
    public int XpForNextLevel
    {
        get
        {
            AchievementWithProgress nextAward = NextLevel;
            if (nextAward != null)
            {
                return nextAward.MetricQuantity;
            }
            return 0;
        }
    }
    public AchievementWithProgress NextLevel
    {
        get
        {
            // LevelAwards is sorted by ascending level, so the first incomplete entry is the next
            // level to reach.
            foreach (AchievementWithProgress achievement in LevelAwards)
            {
                if (achievement.Status == AchievementStatus.Incomplete)
                {
                    return achievement;
                }
            }
            return null;
        }
    }
    public UserAchievementsV4Dto UserAwards
    {
        get
        {
            // Each empty call builds a new object, so values written to it are not kept.
            if (IsEmpty)
            {
                return new UserAchievementsV4Dto();
            }

            return _cache.UserAchievements;
        }
    }
    public List<Achievement> AllAwards
    {
        get
        {
            // Returns the live list; when a new manifest arrives the field points to a new list,
            // and old references keep the earlier data.
            return _allAwards;
        }
    }
    public List<AchievementWithProgress> MetaAwards
    {
        get
        {
            // Each access builds a new filtered list from the current cache.
            AwardsFilterBuilder filter = new AwardsFilterBuilder();
            return filter.SetType(AchievementType.MetaAchievement).Filter(_cache);
        }
    }
    public List<AchievementWithProgress> LevelAwards
    {
        get
        {
            AwardsFilterBuilder filter = new AwardsFilterBuilder();
            List<AchievementWithProgress> awards = filter.SetType(AchievementType.Level).Filter(_cache);

            // Sorts by the level number in each item's metadata; a null entry compares as equal to
            // anything. The filter and sort run again on every access, including inside the loops
            // of NextLevel, CurrentLevel and XpForCurrentLevel.
            awards.Sort((s1, s2) => {
                if (s1 != null && s2 != null)
                {
                    return s1.GetLevelAchievementMetadataDto().Level.CompareTo(s2.GetLevelAchievementMetadataDto().Level);
                }
                
                return 0;
            });

            return awards;
        }
    }
    public List<AchievementWithProgress> DailyAwards
    {
        get
        {
            AwardsFilterBuilder filter = new AwardsFilterBuilder();
            // Only the scope is set, so daily awards of every type and status are returned.
            return filter.SetScope(AchievementScope.Daily).Filter(_cache);
        }
    }
    public List<AchievementWithProgress> AllAwardsInProgress
    {
        get
        {
            AwardsFilterBuilder filter = new AwardsFilterBuilder();
            // A builder with no type, scope or status set, passed the whole cache;
            // SetShowableAwards sorts the returned list in place.
            return filter.Filter(_cache);
        }
    }

    public int XpForCurrentLevel
    {
        get
        {
            int currentLevel = Level;
            int xpForCurrentLevel = 0;
            // Keeps the threshold of the last entry whose level equals Level; stays 0 if none
            // matches, for example when Level falls back to 1 and no level-1 entry exists.
            foreach (AchievementWithProgress achievement in LevelAwards)
            {
                LevelAchievementMetadataDto metadata = achievement.GetLevelAchievementMetadataDto();
                if(metadata.Level == currentLevel)
                {
                    xpForCurrentLevel = achievement.MetricQuantity;
                }
            }

            return xpForCurrentLevel;
        }
    }

    public int Level
    {
        get
        {
            if (!_level.HasValue)
            {
                ComputeLevel();
            }

            // Falls back to 1 if ComputeLevel still left no value.
            return _level ?? 1;
        }
    }

    private void ComputeLevel()
    {
        // Level comes from the highest level not marked Incomplete; no such level, or one without
        // metadata, gives 1.
        AchievementWithProgress currentLevel = CurrentLevel;
        int level = 1;
        if (currentLevel != null)
        {
            if (!string.IsNullOrEmpty(currentLevel.Metadata))
            {
                LevelAchievementMetadataDto metadata = currentLevel.GetLevelAchievementMetadataDto();
                // Clamped so a metadata level of 0 or below still yields 1.
                level = Mathf.Max(metadata.Level, 1);
            }
            else
            {
                level = 1;
            }
        }
        else
        {
            level = 1;
        }
        _level = level;
    }
    public AchievementWithProgress CurrentLevel
    {
        get
        {
            AchievementWithProgress current = null;
            // Keeps overwriting, so the result is the last entry in ascending level order whose
            // status is anything other than Incomplete.
            foreach (AchievementWithProgress achievement in LevelAwards)
            {
                if (achievement.Status != AchievementStatus.Incomplete)
                {
                    current = achievement;
                }

            }
            return current;
        }
    }

    #endregion

    #region Random Achievements
    public List<AchievementWithProgress> ShowableAwards
    {
        get
        {
            // Between the clear in SetShowableAwards and the later appends, this list holds only
            // goals for at least one frame.
            return _showableAwards;
        }
    }

    /// <summary>
    /// Sorting and grouping run as a background job; its completion callback puts the active goals
    /// in place, and after the coroutine sees isRunning false it appends the per-metric awards and
    /// calls onComplete.
    /// </summary>
    IEnumerator SetShowableAwards(Action onComplete = null)
    {
        // Flipped by the completion callback; the coroutine polls it each frame.
        bool isRunning = true;
        List<AchievementWithProgress> activeGoals = null;
        Dictionary<string, AchievementWithProgress> achievementLookupTable = null;

        CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(() =>
        {
            achievementLookupTable = new Dictionary<string, AchievementWithProgress>();
            var allAwardsInProgress = AllAwardsInProgress;
           
            // The sort sets which award per metric suffix is met first, since the lookup below
            // keeps the earliest one unless that one is expired or daily.
            allAwardsInProgress.Sort(CompareTo);
            

            foreach (AchievementWithProgress award in allAwardsInProgress)
            {
                switch (award.Type)
                {
                    case AchievementType.Goal:
                        break;
                    case AchievementType.Level:
                        break;
                    default:
                        string metricWithoutPrefix = GetMetricWithoutPrefix(award.Metric);

                        // Later awards replace a stored one only if it is missing, expired or
                        // daily. Example: sorted daily "a.wins" then default "b.wins"; the daily
                        // one is stored first and then replaced because its scope is Daily.
                        if (!achievementLookupTable.ContainsKey(metricWithoutPrefix) ||
                            achievementLookupTable[metricWithoutPrefix].Status == AchievementStatus.Expired ||
                            achievementLookupTable[metricWithoutPrefix].Scope == AchievementScope.Daily)
                        {
                            achievementLookupTable[metricWithoutPrefix] = award;
                        }
                        break;
                }
            }
            // ActiveGoals also runs inside the background job, reading _cache there.
            activeGoals = this.ActiveGoals;
        }, () =>
        {

            _showableAwards.Clear();
            _showableAwards.AddRange(activeGoals);
            isRunning = false;
        });

        yield return new WaitWhile(() => { return isRunning; });


        // Goals and levels never enter the lookup table, so they appear only through ActiveGoals.
        foreach (var key in achievementLookupTable.Keys)
        {
            _showableAwards.Add(achievementLookupTable[key]);
        }

        if (onComplete != null)
            onComplete();
    }

    #endregion

    public void UpdateAwards(bool force)
    {
        // Refreshes when nothing is loaded, when forced, or when the cache is older than
        // MinMinutesToRefreshAwards.
        if (_cache == null ||
            force ||
            (NetworkService.ApproximateServerTime - _lastUpdate).TotalMinutes > MinMinutesToRefreshAwards)
        {
            if (!_populateAwardsInProgress || !_populateAwardManifestInProgress)
            {
                _populateAwardsInProgress = true;
                _populateAwardManifestInProgress = true;
                // Both flags are raised and _awardsPopulated dropped before the requests are
                // queued.
                _awardsPopulated = false;
                PopulateFromServer();
            }
        }
    }

    public bool IsEmpty
    {
        get
        {
            // Both a missing response and a response with no achievements count as empty.
            return _cache == null || _cache.Achievements.Count == 0;
        }
    }

    private List<AchievementWithProgress> ActiveGoals
    {
        get
        {
            Dictionary<string, AchievementWithProgress> goalTable = new Dictionary<string, AchievementWithProgress>();
            AwardsFilterBuilder goalExistence = new AwardsFilterBuilder().SetType(AchievementType.Goal);

            //If there are no goals, return an empty list
            if (goalExistence.Filter(_cache).Count == 0)
            {
                return new List<AchievementWithProgress>();
            }

            // Daily goals that are incomplete, sorted by the comparer chain.
            AwardsFilterBuilder filter = new AwardsFilterBuilder().SetScope(AchievementScope.Daily).SetStatus(AchievementStatus.Incomplete).SetType(AchievementType.Goal);
            var goals = filter.Filter(_cache);
            goals.Sort(CompareTo);

            //Check if any Daily Goals are active.
            foreach (AchievementWithProgress goal in goals)
            {
                // A goal with no ValidTo has no end; one whose ValidTo has passed by approximate
                // server time is left out.
                if (goal.Status == AchievementStatus.Incomplete && (!goal.ValidTo.HasValue || goal.ValidTo > TorneVik.Client.Services.NetworkService.ApproximateServerTime))
                {
                    // Dictionary.Add throws when two active daily goals share a metric suffix.
                    goalTable.Add(GetMetricWithoutPrefix(goal.Metric), goal);
                }
            }

            //Get Career Goals
            var careerGoalsFilter = goalExistence.SetScope(AchievementScope.Default).SetStatus(AchievementStatus.Incomplete);
            // goalExistence already has the Goal type set, so this selects incomplete
            // default-scope goals; the builder itself is changed by these setters.
            var careerGoals = careerGoalsFilter.Filter(_cache);
            careerGoals.Sort(CompareTo);

            //If less than three goals are active want to start adding career goals
            foreach (AchievementWithProgress careerGoal in careerGoals)
            {
                // Career goals fill free slots and skip suffixes already taken. Example: two
                // active daily goals leave room for one career goal; three or more leave none.
                if (goalTable.Count < ActiveGoalsAmount && !goalTable.ContainsKey(GetMetricWithoutPrefix(careerGoal.Metric)))
                {
                    goalTable.Add(GetMetricWithoutPrefix(careerGoal.Metric), careerGoal);
                    if (goalTable.Count == ActiveGoalsAmount)
                    {
                        break;
                    }
                }
            }

            //Get List of Goals
            List<AchievementWithProgress> goalsList = new List<AchievementWithProgress>();

            foreach (string key in goalTable.Keys)
            {
                goalsList.Add(goalTable[key]);
            }

            // The table's order is not used; the final list is sorted again by the comparer chain.
            goalsList.Sort(CompareTo);

            return goalsList;
        }
    }

    #region Comparing

    private int CompareTo(AchievementWithProgress x, AchievementWithProgress y)
    {

        // Returns the first non-zero result, or 0 when every comparer ties.
        foreach (Func<AchievementWithProgress, AchievementWithProgress, int> comparer in compareAchievementWithProgressMethods)
        {
            int resolution = comparer(x, y);
            if (resolution != 0)
            {
                return resolution;
            }
        }

        return 0;
    }

    private int CompareTo(Achievement x, Achievement y)
    {
        foreach (var comparer in compareAchievementMethods)
        {
            int resolution = comparer(x, y);
            if (resolution != 0)
            {
                return resolution;
            }
        }

        return 0;
    }


    /// <summary>
    /// Goals sort before any other type; two different non-goal types tie.
    /// </summary>
    private static int TypeCompare(Achievement x, Achievement y)
    {
        if (x.Type == y.Type)
        {
            return 0;
        }

        if (x.Type == AchievementType.Goal)
        {
            return -1;
        }

        if (y.Type == AchievementType.Goal)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Daily scope sorts first; two different non-daily scopes tie.
    /// </summary>
    private static int ScopeCompare(Achievement x, Achievement y)
    {
        if (x.Scope == y.Scope)
        {
            return 0;
        }

        if (x.Scope == AchievementScope.Daily)
        {
            return -1;
        }

        if (y.Scope == AchievementScope.Daily)
        {
            return 1;
        }

        return 0;
    }
    
    /// <summary>
    /// Ranks ClientMarkedReadyForCompletion first, then Complete, then Incomplete, then other
    /// statuses. Example: Complete against Incomplete gives -1; Expired against Incomplete falls
    /// through to 1.
    /// </summary>
    private static int StatusCompare(AchievementWithProgress x, AchievementWithProgress y)
    {
        if (x.Status == y.Status)
        {
            return 0;
        }

        if (x.Status == AchievementStatus.ClientMarkedReadyForCompletion)
        {
            return -1;
        }
        
        if(x.Status == AchievementStatus.Complete && y.Status != AchievementStatus.ClientMarkedReadyForCompletion)
        {
            return -1;
        }

        if (x.Status == AchievementStatus.Incomplete && y.Status != AchievementStatus.ClientMarkedReadyForCompletion && y.Status != AchievementStatus.Complete)
        {
            return -1;
        }

        return 1;
    }

    private static int GroupCompare(Achievement x, Achievement y)
    {
        // Items without metadata tie here, leaving the decision to the later comparers.
        if(string.IsNullOrEmpty(x.Metadata) || string.IsNullOrEmpty(y.Metadata))
        {
            return 0;
        }

        AchievementGroupMetadata xGroupMetaData = x.GetAchievementGroupMetaData();
        AchievementGroupMetadata yGroupMetaData = y.GetAchievementGroupMetaData();

        if (xGroupMetaData == null || yGroupMetaData == null)
        {
            return 0;
        }
        xGroupMetaData.GroupSortOrder.CompareTo(yGroupMetaData.GroupSortOrder);

        return 0;
    }

    private static int OrderCompare(Achievement x, Achievement y)
    {
        // Ascending by Order: orders 2 and 5 give -3, so the first item sorts first.
        return x.Order - y.Order;
    }

    private static int ShowProgressCompare(Achievement x, Achievement y)
    {
        // Items that show progress come before those that do not.
        if (x.ShowProgress == y.ShowProgress)
        {
            return 0;
        }

        if (x.ShowProgress)
        {
            return -1;
        }

        return 1;
    }

    private static int ProgressCompare(AchievementWithProgress x, AchievementWithProgress y)
    {
        // Ratios are compared only when both items show progress.
        if (!x.ShowProgress || !y.ShowProgress) {
            return 0;
        }
        
        // Float division, so a MetricQuantity of 0 gives Infinity or NaN rather than an exception.
        float progressOne = (float)x.MetricProgress / x.MetricQuantity;
        float progressTwo = (float)y.MetricProgress / y.MetricQuantity;

        if (progressOne == progressTwo)
        {
            return 0;
        }

        // Higher ratio sorts first: 3/10 against 5/10 returns 1, putting the second item ahead.
        if (progressOne < progressTwo)
        {
            return 1;
        }

        return -1;
    }
    #endregion

    public string GetMetricWithoutPrefix(string metric)
    {
        // Keeps the segment after the last dot: "game.dice.wins" gives "wins", and a metric
        // without dots comes back whole. An empty string, or one made only of dots, leaves no
        // segments and the index throws.
        var names = metric.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
        return names[names.Length - 1];
    }

    public Dictionary<int, int> GetAchievementProgressMap()
    {
        var awards = ShowableAwards;

        // Null rather than an empty map when there is nothing to show.
        if (awards != null && awards.Count > 0)
        {
            var progressMap = new Dictionary<int, int>();

            foreach (var award in awards)
            {
                // Progress is truncated to int, and a repeated Id makes Add throw.
                progressMap.Add(award.Id, (int)award.MetricProgress);
            }
            return progressMap;
        }

        return null;
    }

    private void CreditRewards(List<AchievementWithProgress> achievements)
    {
        // These are nullable, so a null counter stays null through the additions and is written
        // back as 0.
        int? starsInInventory = UserAwards.StarsInInventory;
        int? totalStarsEarned = UserAwards.TotalStarsEarned;
        foreach (AchievementWithProgress achievement in achievements)
        {
            IList<AchievementReward> rewards = achievement.AchievementRewards;
            foreach (AchievementReward reward in rewards.NullSafeEnumerable())
            {
                // Only rewards keyed exactly "Stars" change the star counters; every reward still
                // adjusts the local inventory below.
                if (reward.CommodityKey != null && "Stars" == reward.CommodityKey)
                {
                    starsInInventory = starsInInventory + reward.Quantity;
                    totalStarsEarned = totalStarsEarned + reward.Quantity;
                }

                // Quantity.Value throws if a reward has no quantity.
                CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(reward.CommodityKey, reward.Quantity.Value);
            }
        }
        UserAwards.StarsInInventory = starsInInventory.GetValueOrDefault();
        UserAwards.Stars = totalStarsEarned.GetValueOrDefault();
    }

    public int CountReadyForCompletion()
    {
        int count = 0;
        foreach(AchievementWithProgress achievement in this.ShowableAwards)
        {
            // Counts only Complete, not ClientMarkedReadyForCompletion.
            if(achievement.Status == AchievementStatus.Complete)
            {
                count++;
            }
        }
        return count;
    }
    public void RecordAchievementCompletion(AchievementWithProgress achievement)
    {
        List<AchievementWithProgress> achievementList = new List<AchievementWithProgress>();
        // Wraps the single item so both overloads share one request path.
        achievementList.Add(achievement);

        RecordAchievementCompletion(achievementList);

    }
    private bool SetAchievementProgress(AchievementWithProgress achievement, int progressQuantity)
    {

        achievement.MetricProgress = progressQuantity;
        // Reaching the quantity exactly counts: progress 10 of 10 sets the status to Complete and
        // returns true.
        bool complete = achievement.MetricProgress >= achievement.MetricQuantity;
        if (complete)
            achievement.Status = achievement.Type != AchievementType.Goal ? AchievementStatus.Complete : AchievementStatus.Complete;
        return complete;
    }

    public void RecordAchievementCompletion(List<AchievementWithProgress> achievements)
    {
        // An empty list sends nothing and leaves _awardsPopulated as it was.
        if (achievements.Count == 0)
        {
            return;
        }

        bool levelUp = false;

        _awardsPopulated = false;

        List<AchievementWithProgress> completedLevels = new List<AchievementWithProgress>();

        NetworkRequest request = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().CompleteAward(achievements, (response) =>
        {
            // On an error the cache is kept, but the level recompute below still runs and sets
            // _awardsPopulated.
            if (response.Error == null && response.Data.Achievements != null)
            {
               

                // Rewards are credited from the list that was sent, before _cache is swapped for
                // the response.
                CreditRewards(achievements);

                // I hate having to do this, but it's the only way to 
                // keep stars in sync until we refactor how these items are displayed
                CommonServiceFactory.GetService<Dice.Client.Modules.Economy.InventoryManager>().ForceUpdate();

                AwardsFilterBuilder filter = new AwardsFilterBuilder().SetType(AchievementType.Goal);

                // Completed goals are read from the old cache before it is replaced, so they can
                // be matched in the new data.
                List<AchievementWithProgress> completedGoals = filter.SetStatus(AchievementStatus.Complete).Filter(_cache);

                _cache = response.Data;
                _level = null;

                if (!completedGoals.IsNullOrEmpty())
                {
                    // SetStatus(null) clears the status on the same builder, giving every goal in
                    // the new cache. Contains uses the item type's equality, and a match still
                    // reported Incomplete is marked ClientMarkedReadyForCompletion.
                    List<AchievementWithProgress> allAwardsInProgress = filter.SetStatus(null).Filter(_cache);

                    foreach (AchievementWithProgress currentAchievementWithProgress in allAwardsInProgress)
                    {
                        AchievementWithProgress completedAchievementWithProgress = completedGoals.Contains(currentAchievementWithProgress)
                                ? currentAchievementWithProgress
                                : null;

                        if (completedAchievementWithProgress != null && completedAchievementWithProgress.Status == AchievementStatus.Incomplete)
                        {
                            completedAchievementWithProgress.Status = AchievementStatus.ClientMarkedReadyForCompletion;
                        }
                    }

                }

                bool containsGoalsAlreadyRewarded = true;
                filter = new AwardsFilterBuilder();
                // Any Complete level in the new data triggers the level-up flow once the level
                // recompute has finished.
                completedLevels = filter.SetStatus(AchievementStatus.Complete).SetType(AchievementType.Level).Filter(_cache);
                if (!completedLevels.IsNullOrEmpty())
                {
                    levelUp = true;
                    containsGoalsAlreadyRewarded = false;
                }

                // Show Taunts
                filter = new AwardsFilterBuilder();

                // Every Complete award in the new cache; those not awarding a vanity item are
                // dropped, and the first reward of each remaining one is queued.
                List<AchievementWithProgress> completedAchievementsToSend = filter.SetStatus(AchievementStatus.Complete).Filter(_cache);
                for (int i = 0; i < completedAchievementsToSend.Count; i++)
                {
                    if (CommonServiceFactory.GetService<VanityItemManager>().IsVanityItemAwardingAchievement(completedAchievementsToSend[i]))
                    {
                       
                        // If this "vanity item" has a valid reward, add it to the queue
                        if (completedAchievementsToSend[i].AchievementRewards != null &&
                            completedAchievementsToSend[i].AchievementRewards.Count > 0 &&
                            completedAchievementsToSend[i].AchievementRewards[0] != null)
                        {
                            _queuedUnlockedVanityItems.Add(new VanityItem(completedAchievementsToSend[i].AchievementRewards[0].CommodityKey));
                        }

                        
                    }
                    else
                    {
                        // Otherwise remove it since we don't want the user to lose their "unlocked" achievement 
                        completedAchievementsToSend.RemoveAt(i);
                        // Stepping back after RemoveAt makes the loop check the item that moved
                        // into this index.
                        i--;
                    }
                }
                if (completedAchievementsToSend.NullSafeCount() > 0)
                {
                    // Sends the remaining completed items again; that call's own callback carries
                    // on from there, so showable awards are not rebuilt on this pass.
                    RecordAchievementCompletion(completedAchievementsToSend);
                }
                else if (containsGoalsAlreadyRewarded)
                {
                    // Only when nothing was resent and no level completed are the showable awards
                    // rebuilt and listeners told through "AwardCompleted" and "Awards".
                    StartCoroutine(SetShowableAwards(() =>
                    {
                        RaisePropertyChanged("AwardCompleted");
                        RaisePropertyChanged("Awards");
                    }));
                }
            }


            // Runs whether or not the response succeeded; after an error completedLevels is empty
            // and levelUp stays false.
            ComputeLevelAsync(() =>
            {
                _awardsPopulated = true;

                if (levelUp)
                {
                    LeveledUpProcess(completedLevels);
                }
            });
        });
        NetworkService.QueueNetworkRequest(request);
    }

    private void LeveledUpProcess(List<AchievementWithProgress> completedLevels)
    {
        int levelReached = 1;
        LevelAchievementMetadataDto metadata;

        // The last element supplies the reached level and the event's achievement; an empty list
        // would throw, and both callers pass a non-empty one.
        if (!string.IsNullOrEmpty(completedLevels[completedLevels.Count - 1].Metadata))
        {
            metadata = completedLevels[completedLevels.Count - 1].GetLevelAchievementMetadataDto();
            levelReached = Mathf.Max(metadata.Level, 1);
        }

        LeveledUpEvent leveledUpEvent = new LeveledUpEvent();
        leveledUpEvent.LevelReached = levelReached;
        leveledUpEvent.Achievement = completedLevels[completedLevels.Count - 1];
        DomainEvents.Raise(leveledUpEvent);

        // Check for a VanityFrame in level rewards
        var service = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
        foreach (var completedLevel in completedLevels)
        {
            // Every completed level is scanned, and each reward in the "VanityFrames" category is
            // unlocked for the local session only.
            foreach (var reward in completedLevel.AchievementRewards)
            {
                var commodity = service.CommodityManifest.GetCommodity(reward.CommodityKey);
                if (commodity.CategoryKey == "VanityFrames")
                {
                    //A frame was added to this level! Unlock the item for this session
                    var vanityItemManager = TorneVik.Common.CommonServiceFactory.GetService<VanityItemManager>();
                    vanityItemManager.UnlockItemForLocalSession(VanityItemManager.VanityFrameDomain, vanityItemManager.GetVanityItem(VanityItemManager.VanityFrameDomain, reward.CommodityKey));
                }
            }
        }

        // Re-record completed levels in case user "missed" the Soft "you leveled up"
        // This incriment on the server will throw an error which is OK
        // we'll get new achievements back that we'll show the I leveled up for.
        RecordAchievementCompletion(completedLevels);

        // A completed level may have different
        // rewards, including taunts.
        CommonServiceFactory.GetService<VanityItemManager>().ClaimPendingVanityItemAchievements();
    }

    private void ComputeLevelAsync(Action onComplete)
    {
        // ComputeLevel reads _cache inside the background job; onComplete runs from the job's
        // completion callback.
        CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(() => { ComputeLevel(); }, () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void ClearQueuedUnlockedVanityItems()
    {
        // Called by consumers after they have shown the queued items.
        _queuedUnlockedVanityItems.Clear();
    }

    private void PopulateFromServer()
    {
        // Recorded before the requests are queued, which is why a failed fetch still counts as
        // recent.
        _lastUpdate = NetworkService.ApproximateServerTime;

        NetworkRequest request;
        request = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetAwards((response =>
        {
            if(response.Error == null && response.Data.Achievements != null)
            {
                // Replacing the cache invalidates _level; the showable list is rebuilt before the
                // level is recomputed and "Awards" is raised.
                _cache = response.Data;
                _level = null;
                StartCoroutine(SetShowableAwards (() =>
                {
                    ComputeLevelAsync(() => {
                        RaisePropertyChanged("Awards");
                        AwardsFilterBuilder builder = new AwardsFilterBuilder();
                        // Any Complete level found after loading starts the level-up flow,
                        // covering level-ups the player has not yet been shown.
                        var awardsReady = builder.SetStatus(AchievementStatus.Complete).SetType(AchievementType.Level).Filter(_cache);
                        if (!awardsReady.IsNullOrEmpty())
                        {
                            LeveledUpProcess(awardsReady);
                        }

                    });
                }));
                
            }
            // Cleared for errors too, so UpdateAwards can try again.
            _populateAwardsInProgress = false;
            
        }));
        NetworkService.QueueNetworkRequest(request);

        // Queued independently of the awards request, so either response may arrive first.
        request = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetAwardsManifest((response) =>
        {
            if (response.Error == null && response.Data.Achievements != null)
            {
                var allAwards = response.Data.Achievements;
                CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(() =>
                {
                    // Sorting runs off the main path; the field is assigned only in the completion
                    // callback.
                    allAwards.Sort(CompareTo);

                }, () =>
                {
                    _allAwards = allAwards;
                    _awardsPopulated = true;
                    _populateAwardManifestInProgress = false;
                });

            }

        });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Indicates awards are being updated.  If user swipes then new results should be expected. 
    /// </summary>
    public bool PopulateInProgress
    {
        // True while either request is still open.
        get { return _populateAwardsInProgress || _populateAwardManifestInProgress; }
    }

    /// <summary>
    /// Debug command: raises the level-up event for an existing level achievement without changing
    /// any stored data.
    /// </summary>
    [CommandHandler(Name = "levelUp", Description = "Shows the level up overlay")]
    public void ShowLevelUpOverlay(int newLevel)
    {
        if (newLevel < 1) 
        {
            Debug.Log("This new level does not exist");
            return;
        }

        // Matches the title against this exact string, and the last match in the filtered list
        // wins.
        string levelAchievementTitle = "Level  "+newLevel;
        AchievementWithProgress levelAchievement = null; // this is the achievement rewarded by reaching the level
        

        AwardsFilterBuilder builder = new AwardsFilterBuilder();
        List<AchievementWithProgress> levels = builder.SetType(AchievementType.Level).Filter(_cache);
            foreach (var current in levels)
            {
                if (current != null && current.Title == levelAchievementTitle)
                {
                    levelAchievement = current;
                }
            }

        if (levelAchievement != null)
        {
            LeveledUpEvent leveledUpEvent = new LeveledUpEvent();
            leveledUpEvent.LevelReached = newLevel;
            leveledUpEvent.Achievement = levelAchievement;
            DomainEvents.Raise(leveledUpEvent);
        }
        else
        {
            Debug.Log("Couldn't find the level");
            return; //Couldnt find the level
        }
    }

    #endregion
}
