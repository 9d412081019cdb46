/*
 * Tracks the player's current weekly challenge. After authentication and service start-up, it
 * fetches the challenge, its buddies, the player's prize boxes and the prize box types, and caches
 * each response in fields. Views listen for property-change notifications such as challenge ready,
 * lobby ready, score update and time-left update, then read the cached data through the public
 * properties and lookup methods. Played turns add their score to a locally kept real-time score
 * while the challenge is fetched again, and claimed rewards become goal-earned or reward-received
 * domain events. Console command handlers can raise these events and set the score by hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Common.RecurringChallenges;

[RegisteredSingleton("RecurringChallenges")]
public class WeeklyChallengeManager : PropertyNotifyingMonoBehaviour
{
    #region Private Members

    /// <summary>
    /// Only the first challenge in the server's list is kept. While this is null, the turn handler
    /// ignores turns and the time-left loop stops.
    /// </summary>
    private RecurringChallengeDto _currentChallenge;
    /// <summary>
    /// Localized countdown text, rewritten once a second by UpdateChallengeRemainingTime. It is
    /// empty until the first challenge arrives.
    /// </summary>
    private string _currentChallengeTimeLeft;
    private string _currentChallengeFormattedProgress;
    private List<RecurringChallengeBuddyDto> _buddies;
    /// <summary>
    /// Prize boxes the player has received, keyed by prize box id. If the server list has duplicate
    /// ids, the later entry wins.
    /// </summary>
    private Dictionary<string, PrizeBoxDto> _prizeBoxReceived;
    /// <summary>
    /// Content lists keyed by prize box id. They are filled from _prizeBoxReceived and also by the
    /// PrizeBoxDto overload of GetMilestonePrizeBoxContent.
    /// </summary>
    private Dictionary<string, List<PrizeBoxContentDto>> _prizeBoxContent;
    /// <summary>
    /// Milestone scores plus the goal, sorted ascending, so that a score's position gives its tier
    /// number in GetPrizeBoxTier.
    /// </summary>
    private List<int> _rewardTiers;
    /// <summary>
    /// Starts from the server's CurrentScore and grows locally with each played turn, so progress
    /// shows before the server copy is fetched again.
    /// </summary>
    private int _realTimeScore;
    /// <summary>
    /// Maps a prize box type id to that type's loot, keyed by commodity key.
    /// </summary>
    private Dictionary<string, Dictionary<string, PrizeBoxLootDto>> _prizeBoxTypes;
    ScoreService _scoreService;
    /// <summary>
    /// Stays null until a reward is claimed without a prize box, which is the goal reward. It then
    /// holds the featured item's commodity key.
    /// </summary>
    string _goalRewardKey;

    #endregion

    void Awake()
    {
        _currentChallengeTimeLeft = string.Empty;
        // The collections are created before any request is queued, so lookups made before the
        // responses arrive find empty dictionaries instead of null.
        _prizeBoxReceived = new Dictionary<string, PrizeBoxDto>();
        _prizeBoxContent = new Dictionary<string, List<PrizeBoxContentDto>>();
        _goalRewardKey = null;
        CommonServiceFactory
            .Register(this);
        RegisterDomainEventHandlers();

        StartCoroutine(SetWCInfo());
    }

    IEnumerator SetWCInfo()
    {
        // AuthenticationManager registers in its own Awake, which may come after this one.
        yield return null;
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        // Blocks until the services are initialized and the player can play, because the requests
        // below need both.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
        // _scoreService supplies the Yahtzee and upper-section bonus values that the turn handler
        // adds to the real-time score.
        ServiceUtility.WaitForService<ScoreService>
        (scoreService =>
        {
            _scoreService = scoreService;
        });
        // These three requests are queued independently, and their responses may arrive in any
        // order.
        SetCurrentChallenge();
        SetPrizeBoxReceived();
        SetPrizeBoxCategory();
    }

    private void SetCurrentChallenge()
    {
        // On a successful, non-empty response, this starts the countdown, requests buddies, builds
        // reward tiers and seeds the real-time score. An error or an empty challenge list raises
        // the no-challenge notification instead.
        var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetWeeklyChallenges((response) =>
                {
                    if (response.Error == null && response.Data != null)
                    {
                        if (response.Data.Challenges.NullSafeCount() > 0)
                        {
                            _currentChallenge = response.Data.Challenges[0];
                            StartCoroutine(UpdateChallengeRemainingTime());
                            SetCurrentChallengeBuddies();
                            SetRewardTiers();
                            _realTimeScore = _currentChallenge.CurrentScore;
                            if (_currentChallenge.CurrentScore == 0)
                            {
                                // A stored value under this key is reset to -1 whenever the
                                // fetched challenge has no score yet.
                                PlayerPrefs.SetInt("_previousWcPlayerIndex", -1);
                            }
                            // Raised once the challenge, tiers and score are set, so listeners
                            // read them.
                            RaisePropertyChanged("WeeklyChallengeReady");
                        }
                        else
                        {
                            RaisePropertyChanged("WeeklyChallengeNoChallengeAvailable");
                        }
                    }
                    else
                    {
                        RaisePropertyChanged("WeeklyChallengeNoChallengeAvailable");
                    }
                });

        NetworkService.QueueNetworkRequest(request);
    }

    private void SetCurrentChallengeBuddies()
    {
        // This is the same request as UpdateCurrentChallengeBuddies, but without a completion
        // callback. It reads CurrentChallenge, so it only runs after _currentChallenge has been
        // set.
        var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetWeeklyChallengeBuddies(CurrentChallenge.Id, (response) =>
                {
                    if (response.Error == null && response.Data != null)
                    {
                        _buddies = response.Data.Buddies;
                        RaisePropertyChanged("WeeklyChallengeLobbyReady");
                    }
                    else
                    {
                        Debug.LogError("Get weekly challenge buddies request error: " + response.Error);
                    }
                });

        NetworkService.QueueNetworkRequest(request);
    }

    public void UpdateCurrentChallengeBuddies(Action<bool> onComplete = null)
    {
        var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetWeeklyChallengeBuddies(CurrentChallenge.Id, (response) =>
                {
                    if (response.Error == null && response.Data != null)
                    {
                        _buddies = response.Data.Buddies;
                        RaisePropertyChanged("WeeklyChallengeLobbyReady");
                    }
                    else
                    {
                        Debug.LogError("Get weekly challenge buddies request error: " + response.Error);
                    }

                    // onComplete receives the same success test that decided whether _buddies was
                    // replaced. On failure the previous buddy list stays in place.
                    if (onComplete != null)
                    {
                        onComplete(response.Error == null && response.Data != null);
                    }
                });

        NetworkService.QueueNetworkRequest(request);
    }

    private void SetPrizeBoxReceived()
    {
        var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetPrizeBoxes((response) =>
                {
                    // Only Data is checked here, not Error. When the list is present, the
                    // dictionary is rebuilt from scratch and the content cache is filled from it.
                    if (response.Data != null && response.Data.PrizeBoxes != null)
                    {
                        _prizeBoxReceived = new Dictionary<string, PrizeBoxDto>();
                        foreach (var pbox in response.Data.PrizeBoxes)
                        {
                            _prizeBoxReceived[pbox.Id] = pbox;
                        }

                        SetPrizeBoxContent();
                    }
                });

        NetworkService.QueueNetworkRequest(request);
    }

    private void SetPrizeBoxCategory()
    {
        // The dictionary is replaced before the request is queued, so it is empty while the
        // response is pending. GetMilestonePrizeBoxPlaceHolderModels then finds no type until it
        // arrives.
        _prizeBoxTypes = new Dictionary<string, Dictionary<string, PrizeBoxLootDto>>();
        var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetPrizeBoxType((response) =>
                {
                    if (response.Error == null && response.Data != null)
                    {
                        foreach (var prizeBoxType in response.Data.PrizeBoxTypes)
                        {
                            var loots = new Dictionary<string, PrizeBoxLootDto>();
                            foreach (var loot in prizeBoxType.Loot)
                            {
                                // When one type lists the same commodity key twice, the last loot
                                // entry for it is kept.
                                loots[loot.CommodityKey] = loot;
                            }
                            _prizeBoxTypes[prizeBoxType.Id] = loots;
                        }
                    }
                });

        NetworkService.QueueNetworkRequest(request);
    }

    private bool IsMilestonePrizeBox(PrizeBoxDto prizeBox)
    {
        // Returns true for exactly the two type ids "Milestone" and "Mega"; any other id returns
        // false.
        return prizeBox.PrizeBoxTypeId == "Milestone" ||
               prizeBox.PrizeBoxTypeId == "Mega";
    }

    private string GetPrizeBoxTier(int score)
    {
        // Tiers are numbered from one by position in the sorted _rewardTiers. For example, with
        // tiers [100, 250, 500], a score of 250 is at index 1 and gives "tier2". A score not in
        // the list gives an index of -1, so the result is "tier0".
        return "tier" + (_rewardTiers.IndexOf(score) + 1);
    }

    private void SetPrizeBoxContent()
    {
        // The existing entries are overwritten per box id and never removed, so ids seen in
        // earlier responses remain.
        foreach (var prizeBoxReceive in _prizeBoxReceived)
        {
            var contents = new List<PrizeBoxContentDto>();
            foreach (var prizeBoxContent in prizeBoxReceive.Value.Contents)
            {
                contents.Add(prizeBoxContent);
            }
            _prizeBoxContent[prizeBoxReceive.Key] = contents;
        }
    }

    private void RegisterDomainEventHandlers()
    {
        DomainEvents.RegisterDomainEventHandler<PlayedTurnEvent>((evt) =>
        {
            // Turns that happen before a challenge is loaded are ignored entirely, including their
            // score.
            if (_currentChallenge != null)
            {
                // The server copy is requested again, while the lines below update the local score
                // straight away.
                RefreshCurrentChallenge();
                int boardScore = 0;
                if (evt.ScoredCell != null)
                {
                    // The cell's score goes in first, then the Yahtzee bonus if the cell earned
                    // one. For example, a 25-point cell with a bonus of 100 adds 125.
                    boardScore += evt.ScoredCell.DevicePlayerScore;
                    if (evt.ScoredCell.HasYahtzeeBonus)
					{
                        boardScore += _scoreService.YahtzeeBonus;
					}
                    _realTimeScore += boardScore;
                    // The upper-section bonus is added at most once per game. The game id is
                    // stored as a PlayerPrefs key to mark it as paid, and the GameOverEvent
                    // handler deletes that key. The bonus applies only when the upper score is
                    // strictly above the threshold.
                    if (!PlayerPrefs.HasKey(evt.Game.GameId) &&
                        evt.ScoredCell.IsUpperCell() &&
                        evt.Game.DevicePlayer.State.GetUpperScoreForBonus() > _scoreService.UpperCellBonusThreshold)
                    {
                        _realTimeScore += _scoreService.UpperCellBonus;
                        PlayerPrefs.SetString(evt.Game.GameId, string.Empty);
                    }
                }
                RaisePropertyChanged("WeeklyChallengeScoreUpdate");
            }
        });

        DomainEvents.RegisterDomainEventHandler<RecurringChallengeRewardClaimed>((data) =>
        {
            // A claim that carries a prize box is a milestone or mega reward. Without one, it is
            // the goal reward for the featured item.
            if (data.PrizeBox != null)
            {
                var prizeReceivedEvent = new WeeklyChallengeRewardReceivedEvent();
                prizeReceivedEvent.PrizeBox = data.PrizeBox;
                prizeReceivedEvent.RewardTier = GetPrizeBoxTier(data.MilestoneScore);
                // A milestone scored above the goal is reported as a mega box. For example, with a
                // goal of 500, a milestone at 750 sets IsMegaBox to true.
                prizeReceivedEvent.IsMegaBox = data.MilestoneScore > _currentChallenge.Goal;
                DomainEvents.Raise(prizeReceivedEvent);
            }
            else
            {
                var goalEarnedEvent = new WeeklyChallengeGoalEarnedEvent();
                goalEarnedEvent.RewardTier = GetPrizeBoxTier(_currentChallenge.Goal);
                goalEarnedEvent.FeaturedItemCommodityKey = _currentChallenge.FeaturedItem.CommodityKey;
                DomainEvents.Raise(goalEarnedEvent);
                _goalRewardKey = _currentChallenge.FeaturedItem.CommodityKey;
            }
        });

        DomainEvents.RegisterDomainEventHandler<GameOverEvent>((evt) =>
        {
            // This clears the once-per-game upper-bonus marker set in the turn handler, so
            // PlayerPrefs does not keep a key for every finished game.
            if (PlayerPrefs.HasKey(evt.Game.GameId))
            {
                PlayerPrefs.DeleteKey(evt.Game.GameId);
            }
        });

        DomainEvents.RegisterDomainEventHandler<FtueLessonPresentedEvent>((evt) =>
        {
            // The lobby opens when the lobby lesson shows its final step, which is when the step
            // number equals the slide count.
            if (evt.Lesson.ScreenTrigger == ScreenTrigger.WeeklyChallengeLobby
                    && evt.CurrentStep == evt.Lesson.Slides.Count)
            {
                WeeklyChallengeLobbyViewModel wcLobbyView = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
                StartCoroutine(wcLobbyView.Show());
            }
        });
    }

    #region Private Helpers

    private void RefreshCurrentChallenge()
    {
        // When a challenge is loaded, only that challenge is fetched again. Otherwise the full
        // list is requested, which restarts the whole setup chain.
        if (CurrentChallenge != null)
        {
            UpdateCurrentChallenge();
        }
        else
        {
            SetCurrentChallenge();
        }
    }

    private IEnumerator UpdateChallengeRemainingTime()
    {
        if (_currentChallenge != null)
        {
            // A deadline that has already passed shows zeros at once. The loop below then keeps
            // writing zeros every second.
            TimeSpan remainingTime = _currentChallenge.PeriodEndDate - NetworkService.ApproximateServerTime;
            if (remainingTime.TotalMinutes <= 0)
            {
                _currentChallengeTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeft"), 0, 0, 0, 0);
                RaisePropertyChanged("WeeklyChallengeTimeLeftUpdate");
            }
            while (_currentChallenge != null)
            {
                remainingTime = _currentChallenge.PeriodEndDate - NetworkService.ApproximateServerTime;
                // TimeSpan.Days covers whole days only, so 1 day 3 hours uses the four-value
                // format. Twenty-three hours, or even 30 seconds (TotalMinutes of 0.5), uses the
                // no-days format. Zero or negative time shows all zeros.
                if (remainingTime.Days > 0)
                {
                    _currentChallengeTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeft"), remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                }
                else if (remainingTime.TotalMinutes > 0)
                {
                    _currentChallengeTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeftNoDays"), remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                }
                else
                {
                    _currentChallengeTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeft"), 0, 0, 0, 0);
                }

                RaisePropertyChanged("WeeklyChallengeTimeLeftUpdate");
                // The loop keeps ticking once per second for as long as a challenge is loaded, and
                // ends when _currentChallenge becomes null.
                yield return new WaitForSeconds(1);
            }
        }
    }

    private void SetRewardTiers()
    {
        _rewardTiers = new List<int>();
        foreach (var milestone in _currentChallenge.Milestones)
        {
            _rewardTiers.Add(milestone.Score);
        }
        // The goal is added alongside the milestones and sorted with them, so it takes its tier
        // number by its position among them.
        _rewardTiers.Add(_currentChallenge.Goal);
        _rewardTiers.Sort();
    }

    #endregion

    public void UpdateCurrentChallenge(Action<bool> onComplete = null)
    {
        // With no challenge loaded, no request is queued and onComplete is never called.
        if (_currentChallenge != null)
        {
            var request =
                CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .GetWeeklyChallenge(_currentChallenge.Id, (response) =>
                {
                    if (response.Error == null && response.Data != null)
                    {
                        // Only the challenge object is replaced. _realTimeScore, the tiers and the
                        // buddies are left as they were.
                        _currentChallenge = response.Data.Challenge;
                        RaisePropertyChanged("WeeklyChallengeUpdate");
                    }

                    if (onComplete != null)
                    {
                        onComplete(response.Error == null && response.Data != null);
                    }
                });

            NetworkService.QueueNetworkRequest(request);
        }
    }

    public RecurringChallengeMilestoneDto GetMilestone(int score)
    {
        // This is an exact-score linear search that returns null when no milestone has that score.
        foreach (var milestone in _currentChallenge.Milestones)
        {
            if (milestone.Score == score)
            {
                return milestone;
            }
        }
        return null;
    }

    public List<WeeklyChallengeMilestonePrizeContentModel> GetMilestonePrizeBoxContent(string prizeBoxId)
    {
        // An unknown id returns null, while a known box with no contents returns an empty list, so
        // callers can tell the two cases apart.
        if (!_prizeBoxContent.ContainsKey(prizeBoxId))
        {
            return null;
        }
        List<WeeklyChallengeMilestonePrizeContentModel> contents = new List<WeeklyChallengeMilestonePrizeContentModel>();
        foreach (var content in _prizeBoxContent[prizeBoxId])
        {
            // The cached DTOs are copied into new view models on every call.
            var weeklyChallengeContent = new WeeklyChallengeMilestonePrizeContentModel(content.Quantity, content.CommodityKey);
            contents.Add(weeklyChallengeContent);
        }
        return contents;
    }
    /// <summary>
    /// Stores the contents of an earned prize box, overwriting any earlier
    /// contents for this box, and returns them as content models.
    /// </summary>
    /// <returns>The milestone prize box content.</returns>
    /// <param name="prizeBox">Prize box.</param>
    public List<WeeklyChallengeMilestonePrizeContentModel> GetMilestonePrizeBoxContent(PrizeBoxDto prizeBox)
    {
        List<PrizeBoxContentDto> contents = new List<PrizeBoxContentDto>();
        foreach (var content in prizeBox.Contents)
        {
            contents.Add(content);
        }

        // The DTO's contents are copied into a new list before caching, and the string overload
        // then converts them.
        _prizeBoxContent[prizeBox.Id] = contents;

        return GetMilestonePrizeBoxContent(prizeBox.Id);
    }

    public RecurringChallengeMilestoneDto GetMilestoneFromPrizeId(string prizeId)
    {
        // Returns the first milestone whose PrizeBoxId matches, or null if none does.
        foreach (var milestone in _currentChallenge.Milestones)
        {
            if (milestone.PrizeBoxId == prizeId)
            {
                return milestone;
            }
        }
        return null;
    }

    public List<WeeklyChallengeMilestonePrizePlaceholderModel> GetMilestonePrizeBoxPlaceHolderModels(RecurringChallengeMilestoneDto milestone)
    {
        // The dictionary indexer throws KeyNotFoundException when the milestone's type id has not
        // been loaded, for example while the type request is still pending.
        var boxTypes = _prizeBoxTypes[milestone.PrizeBoxTypeId];
        var placeHolders = new List<WeeklyChallengeMilestonePrizePlaceholderModel>();
        foreach (var box in boxTypes)
        {
            // This creates one placeholder per distinct commodity key in the type's loot.
            placeHolders.Add(new WeeklyChallengeMilestonePrizePlaceholderModel(box.Value));
        }
        return placeHolders;
    }

    public bool DoesPrizeBoxContainVanityItem(List<WeeklyChallengeMilestonePrizeContentModel> prizeBox)
    {
        // The check stops at the first vanity item. An empty list returns false.
        foreach (var prize in prizeBox)
        {
            if (IsPrizeVanityItem(prize))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Treats a prize as a vanity item when no commodity image is available for it.
    /// </summary>
    /// <returns><c>true</c>, if the prize is a vanity item, <c>false</c> otherwise.</returns>
    /// <param name="content">Content.</param>
    public bool IsPrizeVanityItem(WeeklyChallengeMilestonePrizeContentModel content)
    {
        // A vanity item is any prize whose commodity key has no sprite in StaticImages.
        if (CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(content.CommodityKey) == null)
        {
            return true;
        }
        return false;
    }

    #region Properties

    public RecurringChallengeDto CurrentChallenge
    {
        get
        {
            return _currentChallenge;
        }
    }

    public string CurrentChallengeTimeLeft
    {
        get
        {
            return _currentChallengeTimeLeft;
        }
    }

    public float CurrentChallengeProgress
    {
        get
        {
            if (_currentChallenge != null)
            {
                // This is a fraction of the goal that can exceed 1. For example, 150 of a 600 goal
                // gives 0.25, and 900 of 600 gives 1.5.
                return (float)_realTimeScore / (float)_currentChallenge.Goal;
            }
            else
            {
                return 0;
            }
        }
    }

    public string CurrentChallengeFormattedProgress
    {
        get
        {
            if (_currentChallenge != null)
            {
                // The localized format receives the real-time score and the goal, in that order.
                return string.Format(LocalizationManager.GetString("WeeklyChallengeScoreProgress"), _realTimeScore, _currentChallenge.Goal);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public List<RecurringChallengeBuddyDto> CurrentChallengeBuddies
    {
        get
        {
            return _buddies;
        }
    }

    public string GoalProgressPercentage
    {
        get
        {
            // The result is the same ratio as CurrentChallengeProgress, scaled to a percentage and
            // rounded to no decimals: 150 of 600 gives "25". Unlike that property, this one reads
            // CurrentChallenge without a null check.
            return string.Format("{0:F0}", ((float)_realTimeScore / (float)CurrentChallenge.Goal) * 100);
        }
    }

    public int RealTimeScore
    {
        get
        {
            return _realTimeScore;
        }
        set
        {
            // The setter raises no notification. Callers such as SetWeeklyChallengeScore raise the
            // score update themselves.
            _realTimeScore = value;
        }
    }

    public string GoalRewardKey
    {
        get
        {
            return _goalRewardKey;
        }
    }

    #endregion
    #region CommandHandlers
    [CommandHandler(Name = "wcGoalEarnedEvent", Description = "Raise the weekly challenge goal earned event")]
    public void RaiseGoalEarnedEvent()
    {
        var goalEarnedEvent = new WeeklyChallengeGoalEarnedEvent();
        // This console command always reports "tier1" and the featured item, whatever the actual
        // tiers are, and requires a loaded challenge.
        goalEarnedEvent.RewardTier = "tier1";
        goalEarnedEvent.FeaturedItemCommodityKey = _currentChallenge.FeaturedItem.CommodityKey;
        DomainEvents.Raise(goalEarnedEvent);
    }

    [CommandHandler(Name = "wcMilestoneRewardReceivedEvent", Description = "Raise the weekly challenge Reward received event")]
    public void RaiseMilestoneRewardReceivedEvent()
    {
        var prizeReceivedEvent = new WeeklyChallengeRewardReceivedEvent();
        // The test events carry no prize box, so listeners must handle a null PrizeBox when these
        // commands are used.
        prizeReceivedEvent.PrizeBox = null;
        prizeReceivedEvent.RewardTier = "tier1";
        prizeReceivedEvent.IsMegaBox = false;
        DomainEvents.Raise(prizeReceivedEvent);
    }

    [CommandHandler(Name = "wcMegaRewardReceivedEvent", Description = "Raise the weekly challenge Reward received event")]
    public void RaiseMegaRewardReceivedEvent()
    {
        var prizeReceivedEvent = new WeeklyChallengeRewardReceivedEvent();
        prizeReceivedEvent.PrizeBox = null;
        prizeReceivedEvent.RewardTier = "tier1";
        prizeReceivedEvent.IsMegaBox = true;
        DomainEvents.Raise(prizeReceivedEvent);
    }

    [CommandHandler(Name = "wcSetScore", Description = "Set the WeeklyChallenge realtime and current score")]
    public void SetWeeklyChallengeScore(int score)
    {
        // Zero is accepted, and only negative scores are rejected.
        if (score < 0)
        {
            Debug.LogWarning(@"Score must be a positive number.");
            return;
        }
        // Both the cached server score and the real-time score are set, so progress and formatted
        // text agree immediately.
        CurrentChallenge.CurrentScore = score;
        RealTimeScore = score;
        RaisePropertyChanged("WeeklyChallengeScoreUpdate");
    }

    [CommandHandler(Name = "wcOpenLobbyAtScore", Description = "Open WeeklyChallenge lobby with a specific score")]
    public void ShowWeeklyChallengeLobbyWithScore(int score)
    {
        // A negative score is rejected inside the call above, but the lobby below still opens.
        SetWeeklyChallengeScore(score);
        var lobbyView = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
        if (lobbyView != null)
        {
            var viewStack = CommonServiceFactory.GetService<RootViewStack>();
            // The lobby is pushed only when the Views service has a lobby view.
            viewStack.Push(lobbyView, false, true);
        }
    }
    #endregion

}
