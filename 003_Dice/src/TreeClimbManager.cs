/*
 * Tracks one timed tree-climb event on the client and reports every change to bound views through
 * named property-change notifications. Once services and authentication are ready it fetches the
 * event, keeps a local score that game-over events advance ahead of the server, and runs
 * one-second countdowns for the event end and the next free game. The consequence view refreshes
 * the event from the server; each refresh claims milestone rewards already reached and asks for
 * the completion reward once the goal is met. Starting a game takes the free, paid or
 * insufficient-inventory path, and the main menu button is destroyed when the event and any grace
 * period have ended. Most members read _currentTreeClimb without a null check, so they need a
 * successful fetch first; the command handlers change local or server state for testing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.TreeClimb;

/// <summary>
/// The instance also registers itself with CommonServiceFactory in both Awake and Init, which is
/// how ScoreCheat and other callers look it up.
/// </summary>
[RegisteredSingleton("TreeClimb")]
public class TreeClimbManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// CompleteCurrentTreeClimb treats this error code as a completed grant: it still raises
    /// TreeClimbComplete, but it does not touch inventory.
    /// </summary>
    private const int RewardAlreadyGrantedErrorCode = 72009;

    /// <summary>
    /// Null until the first successful fetch. Every refresh or acknowledge response replaces the
    /// whole object, so a reference to an earlier DTO stops being updated.
    /// </summary>
    private TreeClimbDto _currentTreeClimb;
    /// <summary>
    /// The GameOverEvent handler moves this score forward at once, before the server answers.
    /// SetCurrentTreeClimb and RefreshCurrentTreeClimb reset it to the server's CurrentScore;
    /// TreeClimbAcknowledgedScore does not reset it.
    /// </summary>
    private int _realTimeScore;
    private string _currentTreeClimbTimeLeft;
    private string _currentTimeTillFreeGame;
    /// <summary>
    /// UpdateTimeTillFreeplayEnum clears this handle when it finishes. RefreshCurrentTreeClimb
    /// starts a new countdown only while the handle is null.
    /// </summary>
    private Coroutine _freeplayTimerCoroutine;
    /// <summary>
    /// DestroyMenuButtonAfterEndOfTree stops any coroutine held here before it schedules a new one,
    /// so only one timed destruction is pending.
    /// </summary>
    private Coroutine _destroyMainMenuButtonCoroutine;
    private RootViewStack _rootViewStack;
    private Views _views;
    private TreeClimbConsequenceViewModel _consequenceViewModel;

    /// <summary>
    /// Autoplay sets this flag after each submitted turn and waits until the Game-received handler
    /// below clears it, so the next roll starts only after the server's updated game arrives.
    /// </summary>
    private bool _cheat_shouldWaitForTurnFinish;

    #region public interface

    /// <summary>
    /// NewSnowflakes reads this game's Outcome, so both consequence entry points set it before they
    /// show the view.
    /// </summary>
    public Game FinishedGame { get; private set; }

    /// <summary>
    /// Set only through RegisterMainMenuButton while an event is loaded. Every call to
    /// DestroyMenuButtonAfterEndOfTree is guarded by a null check on it.
    /// </summary>
    public TreeClimbButtonViewModel MainMenuButton { get; private set; }

    /// <summary>
    /// The domain handlers are registered here straight away rather than after Init's waits, so
    /// game-over and login events raised during startup are still handled.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(Init());
        CommonServiceFactory.Register<TreeClimbManager>(this);
        RegisterDomainEventHandlers();

        // Resets the autoplay wait state whenever a game is received.
        DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<Game>>(evt =>
        {
            _cheat_shouldWaitForTurnFinish = false;
        });
    }

	/// <summary>
	/// Runs on both gaining and losing focus, because hasFocus is ignored. It re-checks the button
	/// against server time: the button is destroyed at once if the event ended meanwhile, and
	/// otherwise the timer restarts with the remaining time.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
	    if (MainMenuButton != null)
	    {
	        DestroyMenuButtonAfterEndOfTree();
	    }
	}

	/// <summary>
	/// The first yield waits one frame before looking up AuthenticationManager. WaitWhile then
	/// checks its condition every frame until the services are initialized and the player is ready,
	/// and only then fetches the event.
	/// </summary>
	private IEnumerator Init()
    {
        CommonServiceFactory.Register<TreeClimbManager>(this);

        // AuthenticationManager registers in its own Awake, which may come after this one.
        yield return null;
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

        SetCurrentTreeClimb();
    }

    /// <summary>
    /// Network request to populate the CurrentTreeClimb and begins all the necessary calls to populate all the info.
    /// </summary>
    private void SetCurrentTreeClimb()
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTreeClimb(response =>
        {
            if (response.Error == null && response.Data != null && response.Data.Trees.NullSafeCount() > 0)
            {
                // there should only ever been 1...
                _currentTreeClimb = response.Data.Trees[0];
                // Starts the local score at the server's value, discarding any increments added
                // since the last fetch.
                _realTimeScore = _currentTreeClimb.CurrentScore;

                if (_currentTreeClimb != null)
                {
                    RaisePropertyChanged("CurrentTreeName");
                    // This loop runs for as long as _currentTreeClimb is non-null.
                    StartCoroutine(UpdateCurrentTreeClimbRemainingTimeEnum());

                    if (!_currentTreeClimb.Complete)
                    {
                        // Stopping the earlier countdown before starting a new one keeps a single
                        // writer for _currentTimeTillFreeGame.
                        if (_freeplayTimerCoroutine != null)
                        {
                            StopCoroutine(_freeplayTimerCoroutine);
                        }

                        _freeplayTimerCoroutine = StartCoroutine(UpdateTimeTillFreeplayEnum());
                    }

                    // StartCoroutine runs UpdateTimeTillFreeplayEnum up to its first yield. When a
                    // free game is available, FreeplayTime therefore already holds the free-game
                    // text here; otherwise it keeps its previous value until the first one-second
                    // tick.
                    RaisePropertyChanged("TreeClimbLobbyReady");
                    RaisePropertyChanged("FreeplayTime");
                }
            }
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Just like the SetCurrentTreeClimb, but doesn't do things like create a countdown object.
    /// </summary>
    public void RefreshCurrentTreeClimb()
    {
        // Get tree climb info
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTreeClimbByKey(_currentTreeClimb.Key, response =>
        {
            if (response.Error == null)
            {
                if (response.Data != null)
                {
                    _currentTreeClimb = response.Data.Trees[0];
                    RaisePropertyChanged("CurrentTreeClimbUpdate");

                    _realTimeScore = _currentTreeClimb.CurrentScore;
                    // On success each claim calls RefreshCurrentTreeClimb again, so claims repeat
                    // until the server marks every reached milestone as Claimed.
                    CheckForUnclaimedReward();

                    // Unlike SetCurrentTreeClimb, this leaves a running countdown alone and starts
                    // one only when none is recorded.
                    if (_freeplayTimerCoroutine == null && !_currentTreeClimb.Complete)
                    {
                        _freeplayTimerCoroutine = StartCoroutine(UpdateTimeTillFreeplayEnum());
                    }

                    // Example: with goal 100 and score 100 the completion request is sent. Every
                    // later refresh with the goal met sends it again, and a repeat answered with
                    // RewardAlreadyGrantedErrorCode still raises TreeClimbComplete.
                    if (_currentTreeClimb.CurrentScore >= _currentTreeClimb.Goal)
                    {
                        CompleteCurrentTreeClimb();
                    }
                }

                if (MainMenuButton != null)
                {
                    DestroyMenuButtonAfterEndOfTree();
                }
            }
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Sets the string for the time left remaining in the current tree climb and updates every second.
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateCurrentTreeClimbRemainingTimeEnum()
    {
        var endDate = EventEndDate();
        var remainingTime = endDate - NetworkService.ApproximateServerTime;
        var locStr = LocalizationManager.GetString("WeeklyChallengeTimeLeft");

        // setup current countdown time message initially
        if (remainingTime.TotalMinutes <= 0)
        {
            _currentTreeClimbTimeLeft = string.Format(locStr, 0, 0, 0, 0);
            RaisePropertyChanged("TreeClimbTimeLeftUpdate");
        }

        while (_currentTreeClimb != null)
        {
            endDate = EventEndDate();
            remainingTime = endDate - NetworkService.ApproximateServerTime;
			
	        // Example: 2.03:04:05 left gives (2,3,4,5) in the day format; 03:04:05 gives (3,4,5)
	        // in the no-days format; 30 seconds gives (0,0,30); at or after the end every field
	        // shows zero.
	        if (remainingTime.Days > 0)
	        {
	            _currentTreeClimbTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeft"), remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
            }
	        else if (remainingTime.TotalMinutes > 0)
	        {
	            // days.hours:minutes:seconds - > hours:minutes:seconds removing the days.
                _currentTreeClimbTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeftNoDays"), remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
	        }
	        else
	        {
                _currentTreeClimbTimeLeft = string.Format(LocalizationManager.GetString("WeeklyChallengeTimeLeft"), 0, 0, 0, 0);
			}
            RaisePropertyChanged("TreeClimbTimeLeftUpdate");
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// When no free game is available, it recomputes the time to NextEntryDate once a second until
    /// none is left, then writes the free-game footer text. A null NextEntryDate counts as zero
    /// remaining.
    /// </summary>
    private IEnumerator UpdateTimeTillFreeplayEnum()
    {
        if (!FreeGameAvailable)
        {
			var remainingTime = CurrentTreeClimb.NextEntryDate != null ? (TimeSpan)(CurrentTreeClimb.NextEntryDate - NetworkService.ApproximateServerTime) : TimeSpan.Zero;
            RaisePropertyChanged("FreeplayTime");
            while (remainingTime.TotalMinutes > 0)
            {
                yield return new WaitForSeconds(1f);

                remainingTime = CurrentTreeClimb.NextEntryDate != null ? (TimeSpan)(CurrentTreeClimb.NextEntryDate - NetworkService.ApproximateServerTime) : TimeSpan.Zero;
                // Only the Hours, Minutes and Seconds components are formatted, so a whole day
                // inside the span is not shown.
                _currentTimeTillFreeGame = string.Format(LocalizationManager.GetString("TreeClimbFreeGameCountdownInHoursDesc"), remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                RaisePropertyChanged("FreeplayTime");
            }
        }

        // The footer text is given the snowflake sprite string as its {0} argument.
        _currentTimeTillFreeGame = string.Format(LocalizationManager.GetString("TreeClimbFooterTextFreeGame", "Beat your opponent for more{0}", "Text in tree climb lobby footer when next game is free"), CommodityStringHelper.GetSprite("Snowflake"));
        RaisePropertyChanged("FreeplayTime");
        
        // Clearing the handle lets RefreshCurrentTreeClimb start a fresh countdown after the next
        // paid game.
        if (_freeplayTimerCoroutine != null)
        {
            StopCoroutine(_freeplayTimerCoroutine);
            _freeplayTimerCoroutine = null;
        }
    }

    /// <summary>
    /// Determines if any fixed rewards have been earned and claims.  Does not need to finish server update calls.
    /// </summary>
    private void CheckForUnclaimedReward()
    {
        foreach (var reward in _currentTreeClimb.FixedRewards)
        {
            if (_currentTreeClimb.CurrentScore >= reward.Score && !reward.Claimed)
            {
                ClaimReward(reward.Key);
            }
        }
    }

    /// <summary>
    /// On success the granted rewards go through UpdateInventory before TreeClimbComplete is
    /// raised. Any other error is ignored.
    /// </summary>
    private void CompleteCurrentTreeClimb()
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetCompletedTreeClimbReward(_currentTreeClimb.Key, response =>
        {
            if (response.Error == null)
            {
                if (response.Data != null)
                {
                    UpdateInventory(response.Data);
                    RaisePropertyChanged("TreeClimbComplete");
                }
            }
            else if (response.Error.ErrorCode == RewardAlreadyGrantedErrorCode)
            {
                RaisePropertyChanged("TreeClimbComplete");
            }
        });

        NetworkService.QueueNetworkRequest(request);
    }

	/// <summary>
	/// Registers TreeClimb specific domain event handlers. Must be called from Awake method!
	/// </summary>
    private void RegisterDomainEventHandlers()
    {
        DomainEvents.RegisterDomainEventHandler<GameOverEvent>(evt =>
        {
            if (evt.Game.GameMode != GameMode.TreeClimb)
            {
                return;
            }
            if (evt.Game.Status != GameStatus.TreeClimbConsequenceSeen)
            {
                switch (evt.Game.Outcome)
                {
                    case GameOutcome.Win:
                        // Example: WinScore 10 on a local score of 40 gives 50 before the server
                        // confirms it. Outcomes other than Win, Tie or Loss add nothing.
                        _realTimeScore += _currentTreeClimb.WinScore;
                        break;

                    case GameOutcome.Tie:
                        _realTimeScore += _currentTreeClimb.TieScore;
                        break;

                    case GameOutcome.Loss:
                        _realTimeScore += _currentTreeClimb.LossScore;
                        break;
                }
            }
            SwapToTreeClimbConsequence(evt.Game);
        });

        DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt =>
        {
            SetCurrentTreeClimb();
        });
    }

    /// <summary>
    /// Refreshes first and sets FinishedGame before pushing, so the view has the finished game and
    /// a refresh in flight. The view is pushed on top of the current one.
    /// </summary>
    public void EnterTreeClimbConsequence(Game game)
    {
        RefreshCurrentTreeClimb();
        FinishedGame = game;
        RootViewStack.Push(ConsequenceViewModel);
    }

    public void SwapToTreeClimbConsequence(Game game)
    {
        RefreshCurrentTreeClimb();
        FinishedGame = game;
        var screenManager = CommonServiceFactory.GetService<ScreenManager>();
        // Landscape keeps the current view under the consequence view; portrait replaces the
        // current view.
        if(screenManager.IsLandscape)
        {
            RootViewStack.Push(ConsequenceViewModel);
        }
        else
        {
            RootViewStack.Swap(ConsequenceViewModel);
        }
    }

    #region start TreeClimb games

    /// <summary>
    /// A free game is preferred even when the paid cost is affordable. The paid path needs held
    /// quantity greater than or equal to the cost.
    /// </summary>
    public void StartTreeClimbGame()
    {
        if (FreeGameAvailable)
        {
            StartTreeClimbGameFree();
        }
        else if (CanStartPaidGame)
        {
            StartTreeClimbGamePaid();
        }
        else
        {
            HandleStartTreeClimbGameInsufficientInventory();
        }
    }

    private void StartTreeClimbGamePaid()
    {
        // Raised before the request so listeners can show a pending state until the success or
        // failure notification.
        RaisePropertyChanged("TreeClimbGameStartPending");

        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().StartTreeClimbGamePaid(_currentTreeClimb.Key, response =>
        {
            HandleStartTreeClimbGame(response, true);
        });

        NetworkService.QueueNetworkRequest(request);
    }

    private void StartTreeClimbGameFree()
    {
        RaisePropertyChanged("TreeClimbGameStartPending");

        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().StartTreeClimbGameFree(_currentTreeClimb.Key, response =>
        {
            HandleStartTreeClimbGame(response, false);
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Paid starts deduct the entry cost locally only after the server accepts the game. Example:
    /// cost 3 with 10 held leaves 7. The deduction is skipped for a cost of 0 or a missing
    /// commodity key.
    /// </summary>
    private void HandleStartTreeClimbGame(Response<GameGetResponse> response, bool isPaidGame)
    {
        if (response.Error == null && response.Data != null)
        {
            if (isPaidGame)
            {
                if (PaidGameCost > 0 && CurrentTreeClimb.EntryCost.CommodityKey != null)
                {
                    var inventoryService = CommonServiceFactory.GetService<InventoryService>();
                    inventoryService.AdjustInventoryLocally(CurrentTreeClimb.EntryCost.CommodityKey, -1 * PaidGameCost);
                }
            }

            HandleStartTreeClimbGameSuccess(response);
            return;
        }
        HandleStartTreeClimbGameFailure();
    }

    /// <summary>
    /// The board is shown first; a consequence view left on top of the root stack is then popped.
    /// The refresh brings back the server's new NextEntryDate and score.
    /// </summary>
    private void HandleStartTreeClimbGameSuccess(Response<GameGetResponse> response)
    {
        DisplayGameBoard(response);

        if (RootViewStack.Current == ConsequenceViewModel)
        {
            RootViewStack.Pop();
        }
        RefreshCurrentTreeClimb();
        
        RaisePropertyChanged("TreeClimbGameStartSuccess");
    }

    /// <summary>
    /// Shows an alert through a domain event and lets listeners clear their pending state.
    /// </summary>
    private void HandleStartTreeClimbGameFailure()
    {
        var message = new AlertEvent
        {
            Title = LocalizationManager.GetString("CreateGameErrorTitle", "Sorry!", "Shown as the title of a popup message when there's an error creating a game for a particular opponent id"),
            Message = LocalizationManager.GetString("CreateGameErrorMessage", "We ran into an error while creating your game on our servers. Please try again in a moment.", "Shown as the body of a popup message when there's an error creating a game for a particular opponent id")
        };
        DomainEvents.Raise(message);

        RaisePropertyChanged("TreeClimbGameStartFailed");
    }

    /// <summary>
    /// Example: cost 5 with 2 held asks the view for 3 more of the entry commodity.
    /// </summary>
    private void HandleStartTreeClimbGameInsufficientInventory()
    {
        var action = LocalizationManager.GetString("InsufficientTreeClimbInventoryAction", "enter this Tree Climb game", "Shown as the action text when the user doesn't have enough inventory to enter a tree climb game");
        InsufficientInventoryViewModel.Show(PaidGameCost - EntryCostCommodityQuantity, _currentTreeClimb.EntryCost.CommodityKey, action, "BonusRollStore");
    }


    /// <summary>
    /// Builds two separate Game objects from one response, one for the board and one for the games
    /// summary. Nothing is shown when the board view model is null.
    /// </summary>
    private void DisplayGameBoard(GameGetResponse response)
    {
        var gameBoard = CommonServiceFactory.GetService<Views>().TreeClimbGameBoardViewModel;
        if (gameBoard != null)
        {
            gameBoard.Game = new Game(response);
            var gameSummary = new Game(response);
            CommonServiceFactory.GetService<GamesManager>().UpdateGameSummary(gameSummary);
            gameBoard.Show(false);
        }
    }

    #endregion


    /// <summary>
    /// A vanity die or frame reward triggers a full inventory fetch, followed by a vanity item
    /// refresh if that fetch succeeds. Any other reward is added locally by its quantity. Each
    /// vanity reward queues its own fetch.
    /// </summary>
    private void UpdateInventory(TreeClimbRewardResponse data)
    {
        foreach (var reward in data.Rewards)
        {
            // vanity items need us to fetch so we're not using shortlist
            if (StorefrontConstants.Credits.IsVanityDie(reward.CommodityKey) || StorefrontConstants.Credits.IsVanityFrame(reward.CommodityKey))
            {
                var inventoryService = CommonServiceFactory.GetService<InventoryService>();
                var invRequest = inventoryService.UpdateInventory(error =>
                {
                    // update to player inventory was successful, get updated vanity items
                    if (error == null)
                    {
                        var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
                        vanityItemManager.UpdateVanityItems();
                    }
                }, NetworkRequestPriority.High);

                NetworkService.QueueNetworkRequest(invRequest);
            }
            else
            {
                var inventoryService = CommonServiceFactory.GetService<InventoryService>();
                inventoryService.AdjustInventoryLocally(reward.CommodityKey, reward.Quantity);
            }
        }
    }

    /// <summary>
    /// On success it refreshes before applying inventory. Together with CheckForUnclaimedReward
    /// this keeps claiming until nothing reached is left unclaimed.
    /// </summary>
    public void ClaimReward(string rewardKey)
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().ClaimTreeClimbReward(_currentTreeClimb.Key, rewardKey, response =>
        {
            if (response.Error == null)
            {
                if (response.Data != null)
                {
                    RefreshCurrentTreeClimb();
                    UpdateInventory(response.Data);
                }
            }
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Replaces the event with the response's tree. The callback runs only when the response has a
    /// tree. TreeClimbLobbyReady and the button check run in every case, including errors.
    /// </summary>
    public void TreeClimbAcknowledgedScore(Action<Response<TreeClimbAcknowledgeResponse>> callback = null)
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetAcknowledgedCurrentScore(_currentTreeClimb.Key, response =>
        {
            if (response.Error != null)
            {
                Debug.LogWarning(response.Error);
            }
            else if (response.Data != null && response.Data.Tree != null)
            {
                _currentTreeClimb = response.Data.Tree;

                if (callback != null)
                {
                    callback(response);
                }

                if (_currentTreeClimb.CurrentScore >= _currentTreeClimb.Goal)
                {
                    CompleteCurrentTreeClimb();
                }
            }
            RaisePropertyChanged("TreeClimbLobbyReady");

            if (MainMenuButton != null)
            {
                DestroyMenuButtonAfterEndOfTree();
            }
        });

        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Checks if the current server time is past the warning date.
    /// </summary>
    /// <returns></returns>
    public bool IsInWarningPeriod()
    {
        var normalPeriod = IsInNormalPeriod();
        var isAfterWarningDate = _currentTreeClimb.WarningDate != null && NetworkService.ApproximateServerTime > _currentTreeClimb.WarningDate;

        return normalPeriod && isAfterWarningDate;
    }

    /// <summary>
    /// Checks if the server time is within the time frame of the tree climb.
    /// </summary>
    /// <returns>True if in active event, false if event has ended.</returns>
    public bool IsInNormalPeriod()
    {
        var isAfterStartDate = NetworkService.ApproximateServerTime > _currentTreeClimb.StartDate;
        var isBeforeEndDate = NetworkService.ApproximateServerTime < _currentTreeClimb.EndDate;

        return isAfterStartDate && isBeforeEndDate;
    }

    /// <summary>
    /// Because this only negates IsInNormalPeriod, a time before StartDate also counts when
    /// GracePeriodEndDate lies ahead. A null grace end gives false.
    /// </summary>
    public bool IsInGracePeriod()
    {
        var asNotInNormalPeriod = !IsInNormalPeriod();
        var isBeforeGraceDate = _currentTreeClimb.GracePeriodEndDate != null && NetworkService.ApproximateServerTime < _currentTreeClimb.GracePeriodEndDate;

        return asNotInNormalPeriod && isBeforeGraceDate;
    }

    /// <summary>
    /// Destroys the TreeClimb lobby button after the event is over.
    /// </summary>
    private void DestroyMenuButtonAfterEndOfTree()
    {
        if (_destroyMainMenuButtonCoroutine != null)
        {
            StopCoroutine(_destroyMainMenuButtonCoroutine);
        }

        var treeClimbExists = _currentTreeClimb != null;
        var isAfterEndOfClimb = false;
        var endOfClimb = DateTime.Now;

        if (treeClimbExists)
        {
            endOfClimb = _currentTreeClimb.GracePeriodEndDate == null ? _currentTreeClimb.EndDate : (DateTime)_currentTreeClimb.GracePeriodEndDate;
            isAfterEndOfClimb = NetworkService.ApproximateServerTime > endOfClimb;
        }

        // in case the button has been deleted, but the lobby does not yet have a current TC
        if (!treeClimbExists || isAfterEndOfClimb)
        {
            Destroy(MainMenuButton.gameObject);
        }
        else
        {
            var nextFrameDestroyDate = endOfClimb - NetworkService.ApproximateServerTime;
            _destroyMainMenuButtonCoroutine = StartCoroutine(DestroyMenuButtonAfterEndOfTreeEnum(nextFrameDestroyDate));
        }
    }

    /// <summary>
    /// WaitForSeconds counts Unity's scaled game time. The button may already be gone when the wait
    /// ends, hence the null check.
    /// </summary>
    private IEnumerator DestroyMenuButtonAfterEndOfTreeEnum(TimeSpan destroyDate)
    {
        yield return new WaitForSeconds((float)destroyDate.TotalSeconds);

        if (MainMenuButton != null)
        {
            Destroy(MainMenuButton.gameObject);
        }
        _destroyMainMenuButtonCoroutine = null;
    }

    /// <summary>
    /// Returns the first milestone whose score matches exactly, or null when none matches.
    /// </summary>
    public TreeClimbFixedRewardDto GetRewardByScore(int score)
    {
        foreach (var reward in CurrentTreeClimb.FixedRewards)
        {
            if (reward.Score == score)
            {
                return reward;
            }
        }
        return null;
    }

    public void RaiseRewardInfosClosedEvent()
    {
        RaisePropertyChanged("TcRewardInfosClosed");
    }

    public void RaiseBeginClimbingEvent()
    {
        RaisePropertyChanged("TreeClimbBeginClimbing");
    }

    public void RaiseEndClimbingEvent()
    {
        RaisePropertyChanged("TreeClimbEndClimbing");
    }

    /// <summary>
    /// Ignored while no event is loaded; in that case the button is not tracked and
    /// LobbyIsAvailable stays false.
    /// </summary>
    public void RegisterMainMenuButton(TreeClimbButtonViewModel button)
    {
        if (_currentTreeClimb != null)
        {
            MainMenuButton = button;

            DestroyMenuButtonAfterEndOfTree();
        }
    }

    /// <summary>
    /// Returns the grace-period end while in the grace period, otherwise EndDate. The
    /// remaining-time countdown uses this value.
    /// </summary>
    public DateTime EventEndDate()
    {
        var inGrace = IsInGracePeriod();
        var endDate = inGrace ? _currentTreeClimb.GracePeriodEndDate == null ? _currentTreeClimb.EndDate : (DateTime)_currentTreeClimb.GracePeriodEndDate : _currentTreeClimb.EndDate;
        return endDate;
    }

    #endregion public interface

    #region properties

    /// <summary>
    /// Gives an empty string before the first fetch instead of failing.
    /// </summary>
    public string CurrentTreeName
    {
        get
        {
            var treeName = string.Empty;
            if (_currentTreeClimb != null)
            {
                treeName = _currentTreeClimb.Name;
            }

            return treeName;
        }
    }

    /// <summary>
    /// True whenever any NextEntryDate is set, even one already past, provided EndDate is still
    /// ahead of server time.
    /// </summary>
    public bool IsInCooldownTime
    {
        get
        {
            var timeRemaining = _currentTreeClimb.EndDate - NetworkService.ApproximateServerTime;
            if (_currentTreeClimb.NextEntryDate != null && timeRemaining.TotalSeconds > 0)
            {
                return true;
            }
            return false;
        }
    }

    public TreeClimbDto CurrentTreeClimb
    {
        get
        {
            return _currentTreeClimb;
        }
    }

    public string CurrentTreeClimbTimeLeft
    {
        get
        {
            return _currentTreeClimbTimeLeft;
        }
    }

    /// <summary>
    /// This is the server's score; _realTimeScore may already be ahead of it after a game over.
    /// </summary>
    public int CurrentScore
    {
        get
        {
            return _currentTreeClimb.CurrentScore;
        }
    }

    /// <summary>
    /// Looked up once and then cached.
    /// </summary>
    private RootViewStack RootViewStack
    {
        get
        {
            if (_rootViewStack == null)
            {
                _rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
            }

            return _rootViewStack;
        }
    }

    private Views Views
    {
        get
        {
            if (_views == null)
            {
                _views = CommonServiceFactory.GetService<Views>();
            }

            return _views;
        }
    }

    /// <summary>
    /// Taken from Views on first use and then cached.
    /// </summary>
    private TreeClimbConsequenceViewModel ConsequenceViewModel
    {
        get
        {
            if (_consequenceViewModel == null)
            {
                _consequenceViewModel = Views.TreeClimbConsequenceViewModel;
            }

            return _consequenceViewModel;
        }
    }

    /// <summary>
    /// A null NextEntryDate means a free game. At exactly NextEntryDate the game is already free.
    /// </summary>
    public bool FreeGameAvailable
    {
        get {
            return CurrentTreeClimb.NextEntryDate == null || NetworkService.ApproximateServerTime >= CurrentTreeClimb.NextEntryDate;
        }
    }

    public int PaidGameCost
    {
        get
        {
            return CurrentTreeClimb.EntryCost.Quantity;
        }
    }

    /// <summary>
    /// Used for the timer in the lobby
    /// </summary>
    public string FreeplayTime
    {
        get
        {
            return _currentTimeTillFreeGame;
        }
    }

    /// <summary>
    /// Gives 0 for any outcome other than Win, Tie or Loss. FinishedGame must be set first.
    /// </summary>
    public int NewSnowflakes
    {
        get
        {
            var snowFlakes = 0;
            switch (FinishedGame.Outcome)
            {
                case GameOutcome.Win:
                    snowFlakes = CurrentTreeClimb.WinScore;
                    break;

                case GameOutcome.Tie:
                    snowFlakes = CurrentTreeClimb.TieScore;
                    break;

                case GameOutcome.Loss:
                    snowFlakes = CurrentTreeClimb.LossScore;
                    break;
            }
            return snowFlakes;
        }
    }

    /// <summary>
    /// Uses the local score, so it can turn true right after a game over, before the server's
    /// refresh. Reaching the goal gives true whether or not the milestones are claimed.
    /// </summary>
    public bool HasScoreReachedUnclaimedFixedReward
    {
        get
        {
            if (_realTimeScore >= _currentTreeClimb.Goal)
            {
                return true;
            }

            // Returns true on any milestone whose score is reached and which is not yet claimed.
            foreach (var reward in _currentTreeClimb.FixedRewards)
            {
                if (_realTimeScore >= reward.Score && !reward.Claimed)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The float cast prevents integer division. Example: 30/120 gives 0.25 instead of 0. A score
    /// above the goal gives a value above 1.
    /// </summary>
    public float CurrentClimbProgress
    {
        get
        {
            if (_currentTreeClimb != null)
            {
                // x/y gives us 0 or 1, floats work
                return (float)CurrentScore / _currentTreeClimb.Goal;
            }
            return 0.0f;
        }
    }

    public string CurrentClimbFormattedProgress
    {
        get
        {
            if (_currentTreeClimb != null)
            {
                // Example: score 30 and goal 120 give "30/120" followed by the snowflake sprite.
                return string.Format(LocalizationManager.GetString("TreeClimbScoreProgress", "{0}/{1}{2}", "Tree climb score progress"), CurrentScore, _currentTreeClimb.Goal, CommodityStringHelper.GetSprite("Snowflake"));
            }
            return string.Empty;
        }
    }

    public bool CanStartPaidGame
    {
        get
        {
            return EntryCostCommodityQuantity >= PaidGameCost;
        }
    }

    /// <summary>
    /// Gives 0 while the inventory is not loaded, which makes CanStartPaidGame false unless the
    /// cost is 0.
    /// </summary>
    public int EntryCostCommodityQuantity
    {
        get
        {
            var inventory = CommonServiceFactory.GetService<InventoryService>().Inventory;
            if (inventory != null)
            {
                return inventory.GetQuantity(CurrentTreeClimb.EntryCost.CommodityKey);
            }

            return 0;
        }
    }

    public bool LobbyIsAvailable
    {
        get
        {
            return MainMenuButton != null;
        }
    }

    /// <summary>
    /// True for a finished tree-climb game whose status is TreeClimbConsequenceSeen.
    /// </summary>
    public bool IsUnfinalizedTreeClimbGame(GameInfoDto gameInfo)
    {
        if (gameInfo.IsTreeClimb)
        {
            return gameInfo.Status == GameStatus.TreeClimbConsequenceSeen && gameInfo.IsGameOver;
        }

        return false;
    }

    /// <summary>
    /// True for a finished tree-climb game whose status is Complete or Resigned.
    /// </summary>
    public bool IsFinishedTreeClimbGame(GameInfoDto gameInfo)
    {
        if (gameInfo.IsTreeClimb)
        {
            return gameInfo.IsGameOver && (gameInfo.Status == GameStatus.Complete || gameInfo.Status == GameStatus.Resigned);
        }

        return false;
    }

    #endregion

    #region Command Handlers

    /// <summary>
    /// Cheat
    /// </summary>
    [CommandHandler(Name = "GrantFixedrewardsLocally",
        Description = "Grant fixed rewards locally on the client")]
    public void GrantFixedrewardsLocally()
    {
        foreach (var reward in _currentTreeClimb.FixedRewards)
        {
            if (reward.Rewards != null && reward.Rewards[0] != null)
            {
                var r = reward.Rewards[0];
                if (!StorefrontConstants.Credits.IsVanityDie(r.CommodityKey) && !StorefrontConstants.Credits.IsVanityFrame(r.CommodityKey))
                {
                    var inventoryService = CommonServiceFactory.GetService<InventoryService>();
                    inventoryService.AdjustInventoryLocally(r.CommodityKey, r.Quantity);
                }
            }
        }
    }

    /// <summary>
    /// Cheat
    /// </summary>
    [CommandHandler(Name = "tcScore", Description = "Enter the TreeClimb lobby with specific score.  Score is only local.")]
    public void EnterTcLobbyWithPoints(int score)
    {
        if (score < 0)
        {
            Debug.LogWarning("Score must be a positive number.");
            return;
        }

        _currentTreeClimb.CurrentScore = score;

        var lobby = CommonServiceFactory.GetService<Views>().TreeClimbLobbyView;
        if (lobby != null)
        {
            var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
            rootViewStack.Push(lobby);
        }
    }

    /// <summary>
    /// Cheat
    /// </summary>
    [CommandHandler(Name = "tcEnd", Description = "Set the current tree climb to end in X seconds")]
    public void SetTreeEndDate(int seconds)
    {
        if (_currentTreeClimb != null)
        {
            _currentTreeClimb.EndDate = DateTime.Now.AddSeconds(seconds);
        }
    }

    /// <summary>
    /// Cheat
    /// </summary>
    [CommandHandler(Name = "tcGraceEnd", Description = "Set the current tree climb to end in X seconds")]
    public void SetTreeGraceEndDate(int seconds)
    {
        if (_currentTreeClimb != null)
        {
            _currentTreeClimb.GracePeriodEndDate = DateTime.Now.AddSeconds(seconds);
        }
    }

    [CommandHandler(Name = "AutoplayTc", Description = "Autoplay the tree climb game")]
    public void AutoplayTreeClimbGame()
    {
        var gameBoardViewModel = CommonServiceFactory.GetService<Views>().TreeClimbGameBoardViewModel;
        var cells = FindTreeClimbGameCells(gameBoardViewModel);

        StartCoroutine(Autoplay(gameBoardViewModel, cells));
    }

    /// <summary>
    /// Each turn rolls, then scores every unlocked cell with PlayDice for its category and plays
    /// the best one. It stops early when every cell is locked.
    /// </summary>
    private IEnumerator Autoplay(TreeClimbGameBoardViewModel tcGameboard, List<GameBoardCellViewModel> cells)
    {
        foreach (var gameboardCellViewModel in cells)
        {
            // Holds the next roll until the Game-received handler clears the flag set after the
            // previous turn.
            yield return new WaitWhile(() => _cheat_shouldWaitForTurnFinish);
            _cheat_shouldWaitForTurnFinish = true;

            // Rolls, then picks the open cell the roll scores most in; the last one meeting the
            // comparison wins because of the greater-or-equal check.
            tcGameboard.Roll();
            yield return new WaitUntil(() => tcGameboard.DevicePlayerHasRolled);

            var maxValue = -1;
            GameBoardCellViewModel maxValuePlayer = null;

            foreach (var cell in cells)
            {
                if (cell.IsScoreLocked)
                {
                    continue;
                }

                var value = tcGameboard.PlayDice(cell.RollCategory);
                if (value >= maxValue)
                {
                    maxValue = value;
                    maxValuePlayer = cell;
                }
            }

            if (maxValuePlayer == null)
            {
                break;
            }

            // Simulate the player tapping the target cell and submitting the turn.
            maxValuePlayer.PlayDice();
            tcGameboard.SubmitTurn();

            yield return new WaitForEndOfFrame();
        }
    }

    private List<GameBoardCellViewModel> FindTreeClimbGameCells(TreeClimbGameBoardViewModel vm)
    {
        var cells = new List<GameBoardCellViewModel>();
        // Passing false leaves out inactive cells.
        vm.GetComponentsInChildren(false, cells);
        return cells;
    }

    [CommandHandler(Name = "setScoreTc", Description = "Cheat to set your server score")]
    public void ScoreCheat(int score, int acknowledgedScore)
    {
        var tcManager = CommonServiceFactory.GetService<TreeClimbManager>();
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>();

        if (score < 0 || score > tcManager.CurrentTreeClimb.Goal ||
            acknowledgedScore < 0 || acknowledgedScore > tcManager.CurrentTreeClimb.Goal)
        {
            Debug.LogWarning("Values must be between 0 and " + tcManager.CurrentTreeClimb.Goal);
            return;
        }

        var setScoreRequest = request.SetTreeClimbScoreAndAcknowledgedScore(tcManager.CurrentTreeClimb.Key, score, acknowledgedScore,
            response =>
            {
                if (response == null || response.Error != null)
                {
                    Debug.LogWarning(response != null && response.Error != null ? response.Error.ToString() : "Response was null");
                    return;
                }
                Debug.Log("SetScore response.IsSuccess: " + response.IsSuccess);
                tcManager.RefreshCurrentTreeClimb();
            });

        NetworkService.QueueNetworkRequest(setScoreRequest);
    }

    [CommandHandler(Name = "DestroyTcLobbyButton", Description = "Destroys the main menu TreeClimb lobby button")]
    public void DestroyTcMmButton()
    {
        if (MainMenuButton != null)
        {
            StartCoroutine(DestroyMenuButtonAfterEndOfTreeEnum(DateTime.Now.AddSeconds(1) - DateTime.Now));
        }
    }

    [CommandHandler(Name = "TcKey", Description = "Log the tree climb's key")]
    public void DisplayTreeClimbKey()
    {
        var text = _currentTreeClimb != null ? _currentTreeClimb.Key : "No tree climb is available!";
        Debug.Log(text);
    }

    #endregion
}
