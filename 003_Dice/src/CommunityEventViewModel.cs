/*
 * Drives the community event screen: it waits until the event manager reports its events ready,
 * then loads the current event, its art and colour content, and the dice sprites from the event's
 * completion reward. It shows the help screen the first time a given event name is seen. Bindable
 * getters derive every label, tier window, progress-bar fraction and colour on demand from the
 * shared `_event`, `_content` and inventory state, so they stay current without caching.
 * `OnEnable` re-initialises the event and compares personal currency with the last value seen,
 * queueing a reward toast when a new benchmark is crossed. `Update` pushes the countdown text
 * every frame.
 */
using System.Collections;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;
using RentaFen;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common.Client;

public class CommunityEventViewModel : ViewModel
{
    [SerializeField]
    private HorizontalPageSnapScrollRect scrollRect;

    private CommunityEventManager _eventManager;
    private CommunityEventModel _event;
    private CommunityEventContent _content;
    private InventoryService _inventoryService;

    /// <summary>
    /// Six slots, one per dice face, read by `OneDiceImage` through `SixDiceImage` at indexes 0 to
    /// 5; they stay null until the asset callback in `IntializeEvent` fills them.
    /// </summary>
    private Sprite[] _diceImages = new Sprite[6];

    /// <summary>
    /// Runs as a coroutine. It subscribes to the manager before waiting, so a "CommunityEvents"
    /// change that arrives at any later point re-runs `IntializeEvent`.
    /// </summary>
    IEnumerator Start()
    {
        _inventoryService = CommonServiceFactory.GetService<InventoryService>();
        
        _eventManager = CommonServiceFactory.GetService<CommunityEventManager>();
        _eventManager.OnPropertyChanged += (propertyName) =>
        {
            // Only this property name triggers a reload; every other change notification from the
            // manager is ignored.
            if (propertyName == "CommunityEvents")
            {
                IntializeEvent();
            }
        };

        // Polls once per frame until the manager is ready, so the first initialisation never sees
        // a half-loaded event list.
        while (!_eventManager.CommunityEventsReady)
        {
            yield return null;
        }

        _event = _eventManager.CurrentEvent;
        IntializeEvent();
    }

    /// <summary>
    /// Only the presence of the `name + "Ftue"` key matters, not its stored value; `IntializeEvent`
    /// writes the key right after showing help, so help appears once per event name per device.
    /// </summary>
    private bool FtueViewed(string name)
    {
        if (PlayerPrefs.HasKey(name + "Ftue"))
        {
            return true;
        }

        return false;
    }

    public void EnterLeaderboards()
    {
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().CommunityEventLeaderboardView, false, true);
    }

    /// <summary>
    /// The FTUE check for `CommunityEventRoad` runs only when this view is active and enabled once
    /// the transition finishes.
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        if (isActiveAndEnabled)
        {
            // ReSharper disable once Unity.PerformanceCriticalCodeInvocation
            CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.CommunityEventRoad);
        }
    }
    
    /// <summary>
    /// Called from `Start`, from the manager's "CommunityEvents" handler and from `OnEnable`. If
    /// `OnEnable` runs before `Start` has fetched `_eventManager`, `_event` keeps its previous
    /// value (null on the first pass), and only the final refresh is raised.
    /// </summary>
    private void IntializeEvent()
    {
        if (_eventManager != null)
        {
            _event = _eventManager.CurrentEvent;
        }

        if (_event != null)
        {
            // `_content` may come back null; the sprite and colour getters then fall back to null
            // sprites and default colours.
            _content = _eventManager.GetEventContent(_event.Key);
            if (_content != null)
            {
                // Both colour calls run only when content exists, default colours first and then
                // the event's own colours.
                _content.EventColors.SetDefaultColors();
                _content.EventColors.SetEventColors();
            }
            
            var diceCommodityKey = string.Empty;

            // Takes the first completion reward whose category is "VanityDice". If there is none,
            // the key stays empty, no dice are loaded, and `_diceImages` keeps whatever sprites it
            // already had.
            foreach (var reward in _event.CommunityGoalConfig.CompletionRewards)
            {
                if (reward.CategoryKey == "VanityDice")
                {
                    diceCommodityKey = reward.CommodityKey;
                    break;
                }
            }

            if (diceCommodityKey != string.Empty)
            {
                var commodityAssetManager = CommonServiceFactory.GetService<CommodityAssetManager>();
                // The loading coroutine is started on the asset manager rather than on this view.
                // The callback copies each returned texture into its slot in order, then raises
                // each dice property and a general refresh.
                commodityAssetManager.StartCoroutine(commodityAssetManager.GetCommunityDice(diceCommodityKey, textures =>
                {
                    for (var i = 0; i < textures.Length; i++)
                    {
                        _diceImages[i] = textures[i];
                    }
                    RaisePropertyChanged(Property.For(() => OneDiceImage), OneDiceImage);
                    RaisePropertyChanged(Property.For(() => TwoDiceImage), TwoDiceImage);
                    RaisePropertyChanged(Property.For(() => ThreeDiceImage), ThreeDiceImage);
                    RaisePropertyChanged(Property.For(() => FourDiceImage), FourDiceImage);
                    RaisePropertyChanged(Property.For(() => FiveDiceImage), FiveDiceImage);
                    RaisePropertyChanged(Property.For(() => SixDiceImage), SixDiceImage);
                    RaisePropertyChanged(Property.None);
                }));
            }

            // The help screen only receives the event and content when it is registered as a
            // service.
            if (CommonServiceFactory.ServiceExists<CommunityEventHelpScreenViewModel>())
            {
                CommonServiceFactory.GetService<CommunityEventHelpScreenViewModel>().UpdateCommunityEventData(_event, _content);
            }

            // Dealing with the help screen
            if (!FtueViewed(_event.Name))
            {
                // The "Viewed" key is written right after `ShowHelp`, so the next call to
                // `FtueViewed` for this event name returns true.
                ShowHelp();
                PlayerPrefs.SetString(_event.Name + "Ftue", "Viewed");
            }
        }

        // Raised even when `_event` is null, so bindings are notified after every initialisation
        // attempt.
        RaisePropertyChanged(Property.None);
    }

    void Update()
    {
        // Raised every frame so the remaining-time text keeps moving; the localised string is
        // rebuilt on each call.
        RaisePropertyChanged(Property.For(() => CountdownText), CountdownText);
    }

    private void OnLoaded()
    {
        // Registers this instance as a service and as the `Views` entry for the community event
        // view, so other code can look it up.
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().CommunityEventView = this;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-initialising here picks up an event change that happened while the view was disabled,
        // before the progress comparison reads `_event`.
        IntializeEvent();

        if(_event?.PersonalGoalConfig != null)
        {
            var oldCurrency = CommonServiceFactory.GetService<CommunityEventManager>().GetLastSeenPersonalProgress(_event.Key);
            var newCurrency = PlayerEventCurrency;

            // The new value is stored before the comparison. A later enable with no further
            // currency gain then shows no toast again, even if this call returns early.
            CommonServiceFactory.GetService<CommunityEventManager>().SetLastSeenPersonalProgress(_event.Key, newCurrency);

            if (newCurrency > oldCurrency)
            {
                // Example: if last seen was 40 and the current value is 130, and the benchmark
                // counts returned are 1 and 2, the toast uses `ThresholdRewards[1]`. Only the
                // highest newly passed benchmark is toasted, even if several were crossed at once.
                var oldBenchMarks = _event.PersonalGoalConfig.GetBenchMarksPassed(oldCurrency);
                var newBenchMarks = _event.PersonalGoalConfig.GetBenchMarksPassed(newCurrency);

                if (newBenchMarks > oldBenchMarks)
                {
                    // When more benchmarks are passed than rewards exist, the method returns
                    // without a toast.
                    if (_event.PersonalGoalConfig.ThresholdRewards.Count < newBenchMarks)
                        return;

                    var reward = new RewardModel
                    {
                        CommodityKey = _event.PersonalGoalConfig.ThresholdRewards[newBenchMarks - 1].CommodityKey,
                        Quantity = _event.PersonalGoalConfig.ThresholdRewards[newBenchMarks - 1].Quantity
                    };

                    // Rewards with a quantity of zero or less produce no toast.
                    if (reward.Quantity > 0)
                    {
                        CommonServiceFactory.GetService<ToasterManager>().Enqueue(new EventRewardToast(_event, reward));
                    }
                }
            }
        }
    }

    public void ShowHelp()
    {
        // Does nothing when no help screen service is registered.
        if (CommonServiceFactory.ServiceExists<CommunityEventHelpScreenViewModel>())
        {
            CommonServiceFactory.GetService<RootViewStack>().Push(
                CommonServiceFactory.GetService<CommunityEventHelpScreenViewModel>(),
                true);
        }
    }

    public void NextPage()
    {
        scrollRect.NextPage();
    }

    public void PreviousPage()
    {
        scrollRect.PreviousPage();
    }

    #region UI Objects

    /// <summary>
    /// Null while no event is loaded.
    /// </summary>
    public string Name
    {
        get => _event?.Name;
    }

    /// <summary>
    /// Remaining time is the event end date minus the approximate server time, rendered by
    /// `FriendlyText` into the localised template's `{0}` slot. Null without an event.
    /// </summary>
    public string CountdownText
    {
        get
        {
            if (_event == null)
            {
                return null;
            }
            
            var timeLeft = _event.EndDate - NetworkService.ApproximateServerTime;
            return string.Format(LocalizationManager.GetString("CommunityEventEnds", "Current Event Ends: {0}", "Countdown timer shown on community event."), timeLeft.FriendlyText());
        }
    }

    #region Assets

    /// <summary>
    /// Every sprite getter in this region returns null when there is no content or no content
    /// dictionary; otherwise it looks the sprite up by its `CommunityEventContentStrings` key.
    /// </summary>
    public Sprite TopBannerTextImage
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.TopBannerTextImage] : null;
    }

    public Sprite TopBannerBackgroundImage
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.TopBannerBackgroundImage] : null;
    }

    public Sprite CommunityEnabledImage
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.CommunityEnabledImage] : null;
    }

    public Sprite CommunityDisabledImage
    {
        get => _content != null && _content.Content != null? _content.Content[CommunityEventContentStrings.CommunityDisabledImage] : null;
    }

    public Sprite HeaderBackgroundTitleImage
    {
        get => _content != null && _content.Content != null? _content.Content[CommunityEventContentStrings.HeaderBackgroundTitleImage] : null;
    }

    public Sprite SectionHeaderBackgroundImage
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.SectionHeaderBackgroundImage] : null;
    }

    public Sprite EventLobbyIcon
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.EventLobbyIcon] : null;
    }

    public Sprite CommunityEventBubble
    {
        get => _content != null && _content.Content != null?_content.Content[CommunityEventContentStrings.CommunityEventBubble] : null;
    }

    public Sprite CommunityEventHollowBubble
    {
        get => _content != null && _content.Content != null ?_content.Content[CommunityEventContentStrings.CommunityEventHollowBubble] : null;
    }

    #endregion

    public string CommodityKey
    {
        get => _event?.CommodityKey;
    }

    /// <summary>
    /// A sprite string appended after numbers in the labels below, e.g. the quantity followed by
    /// this string in `PlayerCurrencyString`.
    /// </summary>
    public string EventCurrencySprite
    {
        get =>_event != null?CommodityKey.GetSprite() : null;
    }

    /// <summary>
    /// Reads the player's inventory quantity of the event's commodity; 0 when the inventory service
    /// is missing.
    /// </summary>
    public int PlayerEventCurrency
    {
        get
        {
            var currency = 0;
            if (_inventoryService != null)
            {
                currency = _inventoryService.Inventory.GetQuantity(CommodityKey);
            }

            return currency;
        }
    }

    public string PlayerCurrencyString
    {
        // Concatenates the player's raw quantity and the currency sprite, with no thousands
        // formatting.
        get => _event != null?string.Format("{0}{1}", PlayerEventCurrency, EventCurrencySprite) : null;
    }

    /// <summary>
    /// Shows the personal threshold from `GetThresholdCurrency` followed by the currency sprite;
    /// null when the event has no personal goal.
    /// </summary>
    public string PlayerCurrencyNeededString
    {
        get
        {
            if (_event?.PersonalGoalConfig == null)
            {
                return null;
            }

            return _event != null?string.Format(LocalizationManager.GetString("PlayerNeededString", "{0}{1} to qualify for rewards!", "Showed in player progress on community event screen"), _event.PersonalGoalConfig.GetThresholdCurrency(), EventCurrencySprite) : null;
        }
    }

    /// <summary>
    /// Once `GetUntilNextReward` returns 0 for the player's currency, the "all rewards earned" text
    /// replaces the progress text.
    /// </summary>
    public string ScratcherCurrencyNeededString
    {
        get
        {
            if (_event?.PersonalGoalConfig == null)
            {
                return null;
            }

            if (_event.PersonalGoalConfig.GetUntilNextReward(PlayerEventCurrency) == 0)
            {
                return LocalizationManager.GetString("AllCommunityRewardsEarned", "You have earned all rewards for this event!", "Shown in player progress on community event if there are no further rewards");
            }

            // The localised template is filled by `LeanFormat` with three values in order: the
            // amount still needed, the event currency sprite and the scratcher sprite.
            return _event != null?string.Format(StringExtensions.LeanFormat(LocalizationManager.GetString("ScratcherNeededString", "~~ left to earn 1~", "Shown in player progress on community event screen once goal is met"),
                _event.PersonalGoalConfig.GetUntilNextReward(PlayerEventCurrency), EventCurrencySprite, "Scratcher".GetSprite())) : null;
        }
    }

    public string PlayerNeededForCommunity
    {
        // The amount comes from `PlayerCurrencyUntilCommunity`, so it is 0 when the event has no
        // personal goal.
        get =>_event != null?string.Format(LocalizationManager.GetString("PlayerNeedsForCommunity", "Earn {0}{1} more to qualify for:", "Shown at bottom of community event screen"), PlayerCurrencyUntilCommunity.ThousandsFormattedString(), EventCurrencySprite) : null;
    }

    /// <summary>
    /// `TierOne`, `TierTwo` and `TierThree` form a three-tier window over `Tiers`. Normally it
    /// starts at the last tier passed. When the last passed tier is the final or second-to-last
    /// tier, the window pins to the last three tiers. Example with five tiers, indexes 0 to 4: last
    /// passed 1 gives 1, `GetNext`, 3; last passed 3 gives 2, 3, 4. The pinned branch needs at
    /// least three tiers.
    /// </summary>
    public CommunityTierModel TierOne
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            // The tier count is used for the pinned indexes `communityTierCount - 2` and `- 3`
            // below.
            var communityTierCount = _event.CommunityGoalConfig.Tiers.NullSafeCount();

            if (_event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.GetLastTier() ||
                _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.Tiers[communityTierCount - 2])
            {
                return _event.CommunityGoalConfig.Tiers[communityTierCount - 3];
            }

            return _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency);
        }
    }

    public CommunityTierModel TierTwo
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            // Same pinning test as `TierOne`; when it applies, this getter returns the
            // second-to-last tier, otherwise whatever `GetNext` returns.
            var communityTierCount = _event.CommunityGoalConfig.Tiers.NullSafeCount();

            if (_event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.GetLastTier() ||
                _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.Tiers[communityTierCount - 2])
            {
                return _event.CommunityGoalConfig.Tiers[communityTierCount - 2];
            }

            return _event.CommunityGoalConfig.GetNext(CommunityEventCurrency);
        }
    }

    public CommunityTierModel TierThree
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            var communityTierCount = _event.CommunityGoalConfig.Tiers.NullSafeCount();

            // Same pinning test; when it applies, this getter returns the final tier.
            if (_event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.GetLastTier() ||
                _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency) == _event.CommunityGoalConfig.Tiers[communityTierCount - 2])
            {
                return _event.CommunityGoalConfig.GetLastTier();
            }

            
            // Finds the last passed tier's index and returns the tier two places after it. `i + 2`
            // stays in range because the last two positions were handled by the pinned branch.
            // Returns null if the last passed tier is not in the list.
            for (var i = 0; i < communityTierCount; i++)
            {
                if (_event.CommunityGoalConfig.Tiers[i] == _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency))
                {
                    return _event.CommunityGoalConfig.Tiers[i + 2];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Personal bar fill in twentieths. It is 1/20 with no personal goal and 19/20 at or past the
    /// threshold. Otherwise it is 1/20 plus 3/20 for each benchmark passed plus 3/20 scaled by
    /// progress inside the current segment.
    /// </summary>
    public float PlayerPercentage
    {
        get
        {
            if (_event?.PersonalGoalConfig == null)
            {
                return 1f / 20f;
            }

            if (PlayerEventCurrency >= _event.PersonalGoalConfig.GetThresholdCurrency())
            {
                return 19f / 20f;
            }

            var goal = _event.PersonalGoalConfig;
            var tier = goal.GetBenchMarksPassed(PlayerEventCurrency);
            var benchmarks = goal.GetBenchmarks();
            var multiplier = (3f / 20f) * tier;

            // Example: tier 1, benchmarks[1] = 100 and benchmarks[2] = 250, so the range is 150.
            // With 90 until the next reward, 60 falls in this segment, giving 0.05 + 0.15 + 3/20 ×
            // 0.4 = 0.26.
            var currentTierMax = benchmarks[tier + 1];
            var currentTierMin = benchmarks[tier];
            var currentTierRange = currentTierMax - currentTierMin;
            var currentTierPlayerCurrency = currentTierRange - goal.GetUntilNextReward(PlayerEventCurrency);
            var percentageScale = (3f / 20f) * (currentTierPlayerCurrency / (float) currentTierRange);

            var totalPercentage = multiplier + percentageScale + (1f / 20f);
            // Floors the result at 1/20 so the bar never shows less than its base.
            return Mathf.Max(1f / 20f, totalPercentage);
        }
        // The empty setter lets bindings assign to this property without any effect.
        set { }
    }

    /// <summary>
    /// Fill of the post-threshold reward bar, scaled to at most 19/20. It is 0 with no personal
    /// goal and 19/20 when nothing more remains to earn.
    /// </summary>
    public float ScratcherPercentage
    {
        get
        {
            if (_event?.PersonalGoalConfig == null)
            {
                return 0;
            }

            if (_event.PersonalGoalConfig.GetUntilNextReward(PlayerEventCurrency) == 0)
            {
                return 19f / 20f;
            }

            var goal = _event.PersonalGoalConfig;
            var max = 0f;
            
            var playerCurrency = PlayerEventCurrency;
            var currentGoal = goal.GetThresholdCurrency();
            // Counts the benchmarks passed beyond those reached at the threshold, then walks
            // forward from the threshold by one `GetUntilNextReward` step per rung to find where
            // the current rung starts.
            var rungsCleared = goal.GetBenchMarksPassed(playerCurrency) - goal.GetBenchMarksPassed(currentGoal);
            var lastRungSurpassed = currentGoal;
            for (var i = 0; i < rungsCleared; i++)
            {
                lastRungSurpassed += goal.GetUntilNextReward(lastRungSurpassed);
            }

            var totalAmountUntilNextReward = goal.GetUntilNextReward(lastRungSurpassed);
            // Example: threshold 500, player 730, one rung cleared. If `GetUntilNextReward(500)`
            // returns 200, the rung starts at 700. If `GetUntilNextReward(700)` returns 150, the
            // fill is 19/20 × 30/150 = 0.19.
            max = (19f / 20f) * ((playerCurrency - lastRungSurpassed) / (float)totalAmountUntilNextReward);

            return max;
        }
    }

    /// <summary>
    /// Community bar fill. It starts at 3/20 and adds up to 7/20 of progress past the last passed
    /// tier. While the next tier is the final one, it uses the top window segment (`TierThree`
    /// minus `TierTwo`) and an extra 7/20 offset, so the base becomes 10/20.
    /// </summary>
    public float CommunityPercentage
    {
        get
        {
            if(_event?.CommunityGoalConfig == null)
            {
                return 0;
            }
            
            const float
                min = 3f/20f,
                max = 7f / 20f;
            float multiplier = min, range;
            // Last Tier
            if(_event.CommunityGoalConfig.GetNext(CommunityEventCurrency) == _event.CommunityGoalConfig.Tiers[_event.CommunityGoalConfig.Tiers.Count - 1])
            {
                range = TierThree.EventCurrencyQuantity - TierTwo.EventCurrencyQuantity;
                multiplier += max;
            }
            else
                range = TierTwo.EventCurrencyQuantity - TierOne.EventCurrencyQuantity;

            // Example: last passed at 1000, `TierTwo` at 3000 with `TierOne` at 1000, community
            // total 2000: 7/20 × 1000 / 2000 = 0.175, for a total of 0.325. The multiplication
            // happens first, in float, so the division is not integer division.
            var percentage = max * (CommunityEventCurrency - _event.CommunityGoalConfig.GetLastPassed(CommunityEventCurrency).EventCurrencyQuantity) / range;

            return multiplier + percentage;
        }
        // Empty setter, as on `PlayerPercentage`; assigned values are discarded.
        set { }
    }

    /// <summary>
    /// Community total from the event, 0 without one.
    /// </summary>
    public int CommunityEventCurrency
    {
        get => _event?.CommunityEventCurrency ?? 0;
    }

    public int PlayerCurrencyUntilNextReward
    {
        get => _event?.PersonalGoalConfig != null?_event.PersonalGoalConfig.GetUntilNextReward(PlayerEventCurrency) : 0;
    }

    public int PlayerCurrencyUntilCommunity
    {
        // Becomes negative once the player passes the threshold; 0 when the event has no personal
        // goal.
        get =>_event?.PersonalGoalConfig != null?_event.PersonalGoalConfig.GetThresholdCurrency() - PlayerEventCurrency : 0;
    }

    public bool PersonalGoalMet
    {
        get => _event?.PersonalGoalConfig != null && PlayerEventCurrency >= _event.PersonalGoalConfig.GetThresholdCurrency();
    }

    /// <summary>
    /// Joins each tier reward as its thousands-formatted quantity plus its commodity sprite, with
    /// "\n+\n" between entries. `TierOne` is re-derived on every access inside the loop.
    /// </summary>
    public string CommunityTierOneReward
    {
        get
        {
            if (_event == null || TierOne == null)
            {
                return null;
            }

            var text = string.Empty;

            for (var i = 0; i < TierOne.Rewards.Count; i++)
            {
                if (i > 0)
                {
                    text += "\n+\n";
                }

                text += TierOne.Rewards[i].Quantity.ThousandsFormattedString() +
                        TierOne.Rewards[i].CommodityKey.GetSprite();
            }

            return text;
        }
    }

    /// <summary>
    /// Same joining as the tier-one reward, applied to `TierTwo`.
    /// </summary>
    public string CommunityTierTwoReward
    {
        get
        {
            if (_event == null || TierTwo == null)
            {
                return null;
            }

            var text = string.Empty;

            for (var i = 0; i < TierTwo.Rewards.Count; i++)
            {
                if (i > 0)
                {
                    text += "\n+\n";
                }

                text += TierTwo.Rewards[i].Quantity.ThousandsFormattedString() +
                        TierTwo.Rewards[i].CommodityKey.GetSprite();
            }

            return text;
        }
    }

    /// <summary>
    /// Same joining as the tier-one reward, applied to `TierThree`, which can be null when the last
    /// passed tier is not found.
    /// </summary>
    public string CommunityTierThreeReward
    {
        get
        {
            if (_event == null || TierThree == null)
            {
                return null;
            }

            var text = string.Empty;

            for (var i = 0; i < TierThree.Rewards.Count; i++)
            {
                if (i > 0)
                {
                    text += "\n+\n";
                }

                text += TierThree.Rewards[i].Quantity.ThousandsFormattedString() +
                        TierThree.Rewards[i].CommodityKey.GetSprite();
            }

            return text;
        }
    }

    /// <summary>
    /// These three currency getters return 0 instead of throwing when the tier or event is missing.
    /// </summary>
    public int CommunityTierOneCurrency
    {
        get => _event != null && TierOne != null? TierOne.EventCurrencyQuantity : 0;
    }

    public int CommunityTierTwoCurrency
    {
        get => _event != null && TierTwo != null? TierTwo.EventCurrencyQuantity : 0;
    }

    public int CommunityTierThreeCurrency
    {
        get => _event != null && TierThree != null? TierThree.EventCurrencyQuantity : 0;
    }

    /// <summary>
    /// Null without a community goal; otherwise the goal's title.
    /// </summary>
    public string CommunityGoalText
    {
        get => _event?.CommunityGoalConfig != null?_event.CommunityGoalConfig.Title: null;
    }

    /// <summary>
    /// Strictly greater than: a community total exactly equal to the tier quantity, e.g. 1000
    /// against 1000, does not count as reached.
    /// </summary>
    public bool CommunityTierOneReached
    {
        get => _event?.CommunityGoalConfig != null && _event.CommunityEventCurrency > TierOne.EventCurrencyQuantity;
    }

    public bool CommunityTierTwoReached
    {
        get => _event?.CommunityGoalConfig != null && _event.CommunityEventCurrency > TierTwo.EventCurrencyQuantity;
    }

    public bool CommunityTierThreeReached
    {
        get => _event?.CommunityGoalConfig != null && _event.CommunityEventCurrency > TierThree.EventCurrencyQuantity;
    }

    /// <summary>
    /// The six personal flags light up cumulatively: flag N is true once more than N−1 benchmarks
    /// are passed.
    /// </summary>
    public bool PersonalTierOne
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 0;
    }

    public bool PersonalTierTwo
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 1;
    }

    public bool PersonalTierThree
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 2;
    }

    public bool PersonalTierFour
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 3;
    }

    public bool PersonalTierFive
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 4;
    }

    public bool PersonalTierSix
    {
        get => _event?.PersonalGoalConfig != null && _event.PersonalGoalConfig.GetBenchMarksPassed(PlayerEventCurrency) > 5;
    }

    /// <summary>
    /// The goal strings use the thousands-formatted tier quantities, which are 0 when the tier is
    /// missing, followed by the event currency sprite.
    /// </summary>
    public string CommunityTierOneGoal
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            return string.Format("{0}{1}", CommunityTierOneCurrency.ThousandsFormattedString(), EventCurrencySprite);
        }
    }

    public string CommunityTierTwoGoal
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            return string.Format("{0}{1}", CommunityTierTwoCurrency.ThousandsFormattedString(), EventCurrencySprite);
        }
    }

    public string CommunityTierThreeGoal
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            return string.Format("{0}{1}", CommunityTierThreeCurrency.ThousandsFormattedString(), EventCurrencySprite);
        }
    }

    public string CommunityCompletionText
    {
        get
        {
            if (_event?.CommunityGoalConfig == null)
            {
                return null;
            }

            // The completion amount is always taken from the final entry in `Tiers`, regardless of
            // the displayed window.
            return string.Format(LocalizationManager.GetString("CommunityCompletionv2", "Completion reward becomes available \nwhen Community collects {0}{1}", "Shown on community event details screen"),
                _event.CommunityGoalConfig.Tiers[_event.CommunityGoalConfig.Tiers.Count - 1].EventCurrencyQuantity.ThousandsFormattedString(), EventCurrencySprite);
        }
    }

    /// <summary>
    /// Slots stay null until the dice asset callback has run.
    /// </summary>
    public Sprite OneDiceImage
    {
        get => _diceImages?[0];
    }

    public Sprite TwoDiceImage
    {
        get => _diceImages?[1];
    }

    public Sprite ThreeDiceImage
    {
        get => _diceImages?[2];
    }

    public Sprite FourDiceImage
    {
        get => _diceImages?[3];
    }

    public Sprite FiveDiceImage
    {
        get => _diceImages?[4];
    }

    public Sprite SixDiceImage
    {
        get => _diceImages?[5];
    }

    /// <summary>
    /// Every colour getter uses the event's own colour when content is loaded and falls back to the
    /// matching `CommunityEventColors` default only when `_content` is null.
    /// </summary>
    public Color HeaderTextColor
    {
        get => _content?.EventColors.HeaderTextColor ?? CommunityEventColors.DefaultHeaderTextColor;
    }

    public Color TimerBackgroundColor
    {
        get => _content?.EventColors.TimerBackgroundColor ?? CommunityEventColors.DefaultTimerBackgroundColor;
    }

    public Color TimerTextColor
    {
        get => _content?.EventColors.TimerTextColor ?? CommunityEventColors.DefaultTimerTextColor;
    }

    public Color TopBannerBackgroundColor
    {
        get => _content?.EventColors.TopBannerBackgroundColor ?? CommunityEventColors.DefaultTopBannerBackgroundColor;
    }

    public Color BarColor
    {
        get => _content?.EventColors.BarColor ?? CommunityEventColors.DefaultBarColor;
    }

    public Color BarFillColor
    {
        get => _content?.EventColors.BarFillColor ?? CommunityEventColors.DefaultBarFillColor;
    }

    public Color ProgressEnabledColor
    {
        get => _content?.EventColors.ProgressEnabledColor ?? CommunityEventColors.DefaultProgressEnabledColor;
    }

    public Color ProgressDisabledColor
    {
        get => _content?.EventColors.ProgressDisabledColor ?? CommunityEventColors.DefaultProgressDisabledColor;
    }

    public Color TextColor
    {
        get => _content?.EventColors.TextColor ?? CommunityEventColors.DefaultTextColor;
    }

    public Color CommodityInlineColor
    {
        get => _content?.EventColors.CommodityInlineColor ?? CommunityEventColors.DefaultCommodityInlineColor;
    }

    public Color CommunityBubbleTextColor
    {
        get => _content?.EventColors.CommunityBubbleTextColor ?? CommunityEventColors.DefaultCommunityBubbleTextColor;
    }

    public Color CommunityBubbleSubtextColor
    {
        get => _content?.EventColors.CommunityBubbleSubtextColor ?? CommunityEventColors.DefaultCommunityBubbleSubtextColor;
    }

    public Color BubbleFillColor
    {
        get => _content?.EventColors.BubbleFillColor ?? CommunityEventColors.DefaultBubbleFillColor;
    }

    public Color BubbleOutlineColor
    {
        get => _content?.EventColors.BubbleOutlineColor ?? CommunityEventColors.DefaultBubbleOutlineColor;
    }

    public Color LeaderboardButtonStrokeColor
    {
        get => _content?.EventColors.LeaderboardButtonStrokeColor ?? CommunityEventColors.DefaultLeaderboardButtonStrokeColor;
    }

    public Color LeaderboardButtonPressedStrokeColor
    {
        get => _content?.EventColors.LeaderboardButtonPressedStrokeColor ?? CommunityEventColors.DefaultLeaderboardButtonPressedStrokeColor;
    }

    public Color ButtonFillColor
    {
        get => _content?.EventColors.ButtonFillColor ?? CommunityEventColors.DefaultButtonFillColor;
    }

    public Color ButtonTextColor
    {
        get => _content?.EventColors.ButtonTextColor ?? CommunityEventColors.DefaultButtonTextColor;
    }

    public Color LeaderboardButtonPressedFillColor
    {
        get => _content?.EventColors.LeaderboardButtonPressedFillColor ?? CommunityEventColors.DefaultLeaderboardButtonPressedFillColor;
    }

    public Color LeaderboardButtonPressedTextColor
    {
        get => _content?.EventColors.LeaderboardButtonPressedTextColor ?? CommunityEventColors.DefaultLeaderboardButtonPressedTextColor;
    }

    public Color BackgroundColor
    {
        get => _content?.EventColors.BackgroundColor ?? CommunityEventColors.DefaultBackgroundColor;
    }

    public Color CellBackgroundColor
    {
        get => _content?.EventColors.CellBackgroundColor ?? CommunityEventColors.DefaultCellBackgroundColor;
    }

    public Color DividerColor
    {
        get => _content?.EventColors.DividerColor ?? CommunityEventColors.DefaultDividerColor;
    }

    public Color CommunityDisabledTextColor
    {
        get => _content?.EventColors.CommunityDisabledTextColor ?? CommunityEventColors.DefaultCommunityDisabledTextColor;
    }

    public Color RewardBlockColor
    {
        get => _content?.EventColors.RewardBlockColor ?? CommunityEventColors.DefaultRewardBlockColor;
    }

    public Color RewardBlockTextColor
    {
        get => _content?.EventColors.RewardBlockTextColor ?? CommunityEventColors.DefaultRewardBlockTextColor;
    }

    public Color SectionHeaderTextColor
    {
        get => _content?.EventColors.SectionHeaderTextColor ?? CommunityEventColors.DefaultSectionHeaderTextColor;
    }

    public Color EventLobbyFillColor
    {
        get => _content?.EventColors.EventLobbyFillColor ?? CommunityEventColors.DefaultEventLobbyFillColor;
    }

    public Color EventLobbyStrokeColor
    {
        get => _content?.EventColors.EventLobbyStrokeColor ?? CommunityEventColors.DefaultEventLobbyStrokeColor;
    }
    #endregion

    //Button Actions
    public void ClickBackButton()
    {
        // The trigger is raised before popping, while this view is still the top of the stack.
        RaiseTrigger("HeaderButton");
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }
}
