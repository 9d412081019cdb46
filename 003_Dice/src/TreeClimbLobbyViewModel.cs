/*
 * Drives the tree climb lobby screen. It shows the player's score and goal progress, builds a
 * vertical list of goal, milestone and padding cells, and moves itself onto or off the root view
 * stack. Services arrive asynchronously in OnLoaded, where the manager's property-change events
 * are hooked so that lobby readiness, timers, climbing state and input blocking follow the
 * manager. Show raises a busy indicator, waits for the manager to report the lobby ready, then
 * pushes, pops or swaps the view. Each enable rebuilds the cell list from the current climb's
 * rewards and, one frame later, reports the previous and current snowflake counts and the goal to
 * a listener.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.TreeClimb;

public class TreeClimbLobbyViewModel : ScrollableLobbyViewModel<TreeClimbLobbyCellModel>
{

    /// <summary>
    /// Slider whose value is read and written directly through SliderValue.
    /// </summary>
    [UnityEngine.SerializeField]
    Slider _slider;

    /// <summary>
    /// Assigned in the OnLoaded service callback, and SetListeners runs only after that assignment.
    /// </summary>
    TreeClimbManager _treeClimbManager;
    /// <summary>
    /// Assigned when the view stack service becomes available; Show and the navigation methods use
    /// it.
    /// </summary>
    RootViewStack _rootViewStack;

    /// <summary>
    /// How Show changes the root view stack once the lobby is ready; unrecognized values fall
    /// through to Push as well.
    /// </summary>
    public enum EntryMethod
    {
        Push,
        Pop,
        Swap
    };

    /// <summary>
    /// Score reported by CurrentScore while ScrollingScore is on, written through the CurrentScore
    /// setter.
    /// </summary>
    int _climbingScore;
    TreeClimbStaticImages _tcStaticImages;
    /// <summary>
    /// True between the manager's begin and end climbing events; ShowHelp does nothing while it is
    /// set.
    /// </summary>
    bool _isClimbing;
    bool _isBlockingInput;

    public TreeClimbLobbyViewModel()
    {
    }

    /// <summary>
    /// Registers this view in the Views registry and defers manager-dependent setup until each
    /// service exists. The deep link handler pushes the lobby only for host "game" with path
    /// /treeclimb/lobby/open, compared without regard to case; other links are ignored.
    /// </summary>
    public void OnLoaded()
    {
        var views = CommonServiceFactory.GetService<Views>();
        views.TreeClimbLobbyView = this;

        ServiceUtility.WaitForService<TreeClimbManager>(treemanager =>
        {
            _treeClimbManager = treemanager;
            _textureManager = CommonServiceFactory.GetService<TextureManager>();
            // Listeners need the manager instance, so they are attached inside its callback.
            SetListeners();
        });

        ServiceUtility.WaitForService<RootViewStack>(rootViewStack =>
        {
            _rootViewStack = rootViewStack;
        });
        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
        {
            if (evt.Uri.Host == "game")
            {
                if (evt.Uri.AbsolutePath.Equals("/treeclimb/lobby/open", StringComparison.InvariantCultureIgnoreCase))
                {
                    var viewStack = CommonServiceFactory.GetService<RootViewStack>();
                    viewStack.Push(this);
                }
            }
        });

    }

    protected void Awake()
    {
        GetBaseServices();
        _tcStaticImages = CommonServiceFactory.GetService<TreeClimbStaticImages>();

        // Builds placeholder cells sized from the current climb, then pushes the initial progress
        // and name to bindings.
        InitializeList();
        RaisePropertyChanged("GoalProgress", GoalProgress);
        RaisePropertyChanged("PlayerName", PlayerName);

        // ShowFtue waits 0.1 seconds before checking, so the first-time check runs after Awake has
        // finished.
        StartCoroutine(ShowFtue());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        IsBlockingInput = false;
        RaisePropertyChanged("GoalProgress", GoalProgress);
        // Score text is hidden on every enable; the ShouldHideScore setter raises PlayerScore so
        // bindings clear it at once.
        ShouldHideScore = true;
        SetPlayerVanityFrame(false);
        // Rebuilds the cells from the current climb so reward changes since the last visit are
        // shown.
        UpdateList();

        if (_userService.User != null)
        {
            var playerDto = DataTransferObjectShims.DeviceUserInfoToPlayerDto(_userService.User);

            // The picture is requested only when a medium picture URL exists; the callback stores
            // the sprite and notifies the binding when it arrives.
            if (playerDto != null && !String.IsNullOrEmpty(playerDto.PictureUrlMedium))
            {
                _textureManager.GetSpriteAsync(playerDto.PictureUrlMedium, true,
                    (texture) =>
                    {
                        _playerPicture = texture;
                        RaisePropertyChanged("PlayerPicture", PlayerPicture);
                    });
            }
        }
    }


    /// <summary>
    /// Maps manager property names to lobby state. TreeClimbLobbyReady releases the wait in Show
    /// and marks the busy indicator complete; unknown names are ignored.
    /// </summary>
    void SetListeners()
    {
        _treeClimbManager.OnPropertyChanged += (propertyName) =>
           {
               switch (propertyName)
               {
                   case "TreeClimbLobbyReady":
                       _lobbyReady = true;
                       if (_op != null)
                       {
                           _op.CurrentStatus = IndeterminateOperation.Status.Complete;

                           DomainEvents.Raise(new IndeterminateOperationChangedEvent(_op));
                       }
                       break;
                   case "TreeClimbTimeLeftUpdate":
                       RaisePropertyChanged("RemainingTime", RemainingTime);
                       break;
                   case "TreeClimbBeginClimbing":
                       _isClimbing = true;
                       break;
                   case "TreeClimbEndClimbing":
                       _isClimbing = false;
                       break;
                   case "TreeClimbGameStartPending":
                       // Input is blocked while a game start is pending only in portrait, and
                       // stays unblocked in landscape. A failed start unblocks it again.
                       IsBlockingInput = !AssertedScreenManager.IsLandscape;
                       break;
                   case "TreeClimbGameStartFailed":
                       IsBlockingInput = false;
                       break;
                   default:
                       break;
               }
           };
    }

    IEnumerator ShowFtue()
    {
        yield return new WaitForSeconds(0.1f);

        CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.TreeClimbLobby);
    }

    /// <summary>
    /// Coroutine. With shouldRefresh it clears readiness, raises an underway indicator, requests
    /// the last acknowledged score into PreviousPlayerSnowflakes, and waits until the
    /// TreeClimbLobbyReady event sets readiness; without it the stack change happens at once. Pop
    /// removes the top view rather than showing this one.
    /// </summary>
    public IEnumerator Show(EntryMethod method = EntryMethod.Push, bool shouldRefresh = true)
    {
        if (shouldRefresh)
        {
            _lobbyReady = false;
            _op = new IndeterminateOperation
            {
                // empty text so that the indeterminate operation does not show 
                Text = string.Empty,

                CurrentStatus = IndeterminateOperation.Status.Underway
            };
            DomainEvents.Raise(new IndeterminateOperationChangedEvent(_op));
            
            _treeClimbManager.TreeClimbAcknowledgedScore(
                response =>
                {
                    PreviousPlayerSnowflakes = response.Data.LastAcknowledgedScore;
                });
            
            //wait for the lobby data to be ready.
            yield return new WaitWhile(() => !_lobbyReady);
        }
        switch (method)
        {
            case EntryMethod.Pop:
                _rootViewStack.Pop(null);
                break;

            case EntryMethod.Swap:
                _rootViewStack.Swap(this, false, true);
                break;

            case EntryMethod.Push:
            default:
                _rootViewStack.Push(this);
                break;
        }
    }

    /// <summary>
    /// Grand prize data is set before the early return, so a vanity view that is already visible
    /// still receives the current climb. If the reward info view is on top it is popped first, so
    /// the vanity view replaces it instead of stacking above it.
    /// </summary>
    public void ShowMilestonePrize()
    {
        var view = CommonServiceFactory.GetService<Views>();
        var currentView = CommonServiceFactory.GetService<RootViewStack>().Current;
        var vanityView = view.TreeClimbVanityDiceRewardInfosViewModel;
        vanityView.SetGrandPrizeRewardData(_treeClimbManager.CurrentTreeClimb);

        if (currentView == vanityView)
            return;

        if (currentView == view.TreeClimbRewardInfosViewModel)
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        }

        _rootViewStack.Push(vanityView);
    }

    /// <summary>
    /// Preallocates one empty cell per fixed reward plus two, which UpdateList later fills. For
    /// example, three fixed rewards give five cells.
    /// </summary>
    void InitializeList()
    {
        int numCells = 2; // Start/End goal

        if (_treeClimbManager.CurrentTreeClimb.FixedRewards != null)
            numCells += _treeClimbManager.CurrentTreeClimb.FixedRewards.Count;

        _cells = new List<TreeClimbLobbyCellModel>(numCells);

        for (var n = 0; n < numCells; ++n)
            _cells.Add(new TreeClimbLobbyCellModel());
    }


    /// <summary>
    /// Builds one milestone cell per fixed reward, an end-goal cell and a zero-score padding cell,
    /// then sorts by score descending so the goal comes first. With rewards at 100 and 300 and goal
    /// 500 the order is EndGoal 500, Milestone 300, Milestone 100, Padding 0; indexes 0 and 2
    /// anchor left, and the 300 milestone at index 1 takes ornament position 1 % numPositions and
    /// color 1 % numColors.
    /// </summary>
    void UpdateList()
    {
        var sortedList = new List<TreeClimbLobbyCellModel>(_cells.Capacity);

        if (_treeClimbManager.CurrentTreeClimb.FixedRewards != null)
        {
            foreach (var reward in _treeClimbManager.CurrentTreeClimb.FixedRewards)
            {
                sortedList.Add(new TreeClimbLobbyCellModel(TreeClimbLobbyCellModel.CellType.Milestone, reward.Score));
            }
        }
        sortedList.Add(new TreeClimbLobbyCellModel(TreeClimbLobbyCellModel.CellType.EndGoal, _treeClimbManager.CurrentTreeClimb.Goal));
        sortedList.Add(new TreeClimbLobbyCellModel(TreeClimbLobbyCellModel.CellType.Padding, 0));
        sortedList = sortedList.OrderByDescending(o => o.Score).ToList();

        int numColors = _tcStaticImages.GetTreeClimbOrnamentColorsCount();
        int numPositions = _tcStaticImages.GetTreeClimbOrnamentPositionCount();

        // Alternate between left and right anchor and assign detail images.
        for (int i = 0, pos = 0; i < sortedList.Count; ++i, ++pos)
        {
            // Only even indexes are set here; odd cells keep whatever AnchorLeft value their
            // constructor leaves.
            if (i % 2 == 0)
                sortedList[i].AnchorLeft = true;

            switch (sortedList[i].Type)
            {
                case TreeClimbLobbyCellModel.CellType.Milestone:
                    sortedList[i].Ornament = _tcStaticImages.Ornament;
                    sortedList[i].OrnamentHook = _tcStaticImages.OrnamentHook;
                    // Modulo wraps the index around the available positions and colors, so lists
                    // longer than the image sets reuse them in order.
                    sortedList[i].CaretPosition = _tcStaticImages.GetTreeClimbOrnamentPositions(i % numPositions);

                    sortedList[i].OrnamentColor = _tcStaticImages.GetTreeClimbOrnamentColors(i % numColors);
                    break;
                default:
                    break;
            }
        }

        // Results are copied into _cells rather than replacing the list, so the cell objects
        // already in _cells are reused.
        CopySortedListToDisplayedList(sortedList);
        SetCellIndexes();

        RaiseAllPropertiesChanged();
        StartCoroutine(ListUpdatedCallback());
    }

    /// <summary>
    /// Yields one frame so the callback runs after this frame's property notifications. It then
    /// passes the previous acknowledged score, the current score and the goal, if a listener is
    /// set.
    /// </summary>
    IEnumerator ListUpdatedCallback()
    {
        yield return null;

        if (OnListUpdatedCallback != null)
        {
            OnListUpdatedCallback.Invoke(PreviousPlayerSnowflakes, PlayerSnowflakes, _treeClimbManager.CurrentTreeClimb.Goal);
        }
    }

    /// <summary>
    /// Applies IsBlockingInput after delaySeconds of scaled game time.
    /// </summary>
    IEnumerator SetIsBlockingInputAfterDelay(bool isBlockingInput, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        IsBlockingInput = isBlockingInput;
        RaisePropertyChanged("IsBlockingInput", IsBlockingInput);
    }

    /// <summary>
    /// Grows _cells with null slots when the sorted list is longer, then fills each slot or creates
    /// a cell for it from the matching sorted entry, and trims any surplus past the sorted count.
    /// FixedReward is looked up by each cell's score, including the end-goal and padding cells.
    /// </summary>
    void CopySortedListToDisplayedList(List<TreeClimbLobbyCellModel> sortedList)
    {
        if (sortedList.Count > _cells.Count)
        {
            _cells.Capacity = sortedList.Count;
            _cells.AddRange(new TreeClimbLobbyCellModel[sortedList.Count - _cells.Count]);
        }

        var count = sortedList.Count;

        for (var i = 0; i < count; ++i)
        {
            if (_cells[i] == null)
                _cells[i] = new TreeClimbLobbyCellModel();

            _cells[i].AnchorLeft = sortedList[i].AnchorLeft;
            _cells[i].CaretPosition = sortedList[i].CaretPosition;
            _cells[i].Score = sortedList[i].Score;
            _cells[i].Type = sortedList[i].Type;
            _cells[i].Ornament = sortedList[i].Ornament;
            _cells[i].OrnamentHook = sortedList[i].OrnamentHook;
            _cells[i].OrnamentColor = sortedList[i].OrnamentColor;
            _cells[i].FixedReward = _treeClimbManager.GetRewardByScore(sortedList[i].Score);
        }
        _cells.RemoveRange(sortedList.Count, _cells.Count - sortedList.Count);
    }


    /// <summary>
    /// Each Index matches the cell's position in _cells after the copy; null slots are skipped.
    /// </summary>
    void SetCellIndexes()
    {
        for (var i = 0; i < _cells.Count; ++i)
        {
            if (_cells[i] != null)
            {
                _cells[i].Index = i;
            }
        }
    }

    /// <summary>
    /// Raises the navigation triggers before popping back to the main menu view.
    /// </summary>
    public void NavigateBack()
    {
        RaiseTrigger("NavigateBack", null);
        RaiseTrigger("HeaderButton");
        _rootViewStack.Pop(CommonServiceFactory.GetService<Views>().MainMenu);
    }

    /// <summary>
    /// Opens help only when the help screen service is registered and no climb is in progress.
    /// </summary>
    public void ShowHelp()
    {
        if (CommonServiceFactory.ServiceExists<TreeClimbHelpScreenViewModel>() && !_isClimbing)
        {
            _rootViewStack.Push(CommonServiceFactory.GetService<TreeClimbHelpScreenViewModel>());
        }
    }

    /// <summary>
    /// Does nothing when no stats view is registered.
    /// </summary>
    public void OpenMeStats()
    {
        var views = CommonServiceFactory.GetService<Views>();
        if (views.StatsView != null)
        {
            views.StatsView.SetStatsSettings(false, false);
            _rootViewStack.Push(views.StatsView, false, true);
        }
    }

    public IEnumerable<TreeClimbLobbyCellModel> TreeClimbLobbyCellsData { get { return _cells; } }

    /// <summary>
    /// False when no climb is loaded; true once the current score reaches or passes the goal.
    /// </summary>
    public bool GoalMet
    {
        get { return _treeClimbManager.CurrentTreeClimb != null && _treeClimbManager.CurrentTreeClimb.CurrentScore >= _treeClimbManager.CurrentTreeClimb.Goal; }
    }

    /// <summary>
    /// Empty while hidden or when no climb is loaded; otherwise the localized format is filled with
    /// CurrentScore and the snowflake sprite, with "{0}{1}" as the fallback.
    /// </summary>
    public string PlayerScore
    {
        get
        {
            var scoreString = string.Empty;

            if (_treeClimbManager.CurrentTreeClimb != null && !ShouldHideScore)
                scoreString = string.Format(LocalizationManager.GetString("TreeClimbScore", "{0}{1}", "Scores shown in tree climb to display a number for the score, and the commodity next to it"), CurrentScore, CommodityStringHelper.GetSprite("Snowflake"));

            return scoreString;
        }
    }

    bool _shouldHideScore;

    public bool ShouldHideScore { 
        get { return _shouldHideScore; } 
        set
            {
                _shouldHideScore = value;
                RaisePropertyChanged("PlayerScore", PlayerScore);
            }
    }

    public bool ScrollingScore { get; set; } // This is a hack to stop the player score from updating until we are ready
   
    /// <summary>
    /// While ScrollingScore is on, this returns the value last set here instead of the manager's
    /// live score; the setter stores that value and refreshes PlayerScore.
    /// </summary>
    public int CurrentScore
    {
        get 
        {
            int score;
            if (ScrollingScore)
            {
                score = _climbingScore;
            }
            else
            {
                score = _treeClimbManager.CurrentScore;
            }
            return score;
        }

        set
        {
            _climbingScore = value;
            RaisePropertyChanged("PlayerScore", PlayerScore);
        }
    }

    public string RemainingTime
    {
        get
        {
            // Formats the manager's remaining time into the localized text; the
            // TreeClimbTimeLeftUpdate event refreshes it.
            return string.Format(LocalizationManager.GetString("TreeClimbEventEndsIn"), _treeClimbManager.CurrentTreeClimbTimeLeft);
        }
    }

    public string EndGoalScore
    {
        get
        {
            var scoreString = string.Empty;

            if (_treeClimbManager.CurrentTreeClimb != null)
                scoreString = string.Format(LocalizationManager.GetString("TreeClimbScore", "{0}{1}", "Scores shown in tree climb to display a number for the score, and the commodity next to it"), _treeClimbManager.CurrentTreeClimb.Goal, CommodityStringHelper.GetSprite("Snowflake"));
            
            return scoreString;
        }
    }

    /// <summary>
    /// Fraction of the goal reached. The float cast avoids integer division, so a score of 150 with
    /// a goal of 600 gives 0.25. With no climb loaded it is 0.
    /// </summary>
    public float GoalProgress
    {
        get
        {
            var endGoalProgress = 0.0f;

            if (_treeClimbManager.CurrentTreeClimb != null)
                endGoalProgress = (float)_treeClimbManager.CurrentTreeClimb.CurrentScore / _treeClimbManager.CurrentTreeClimb.Goal;

            return endGoalProgress;
        }
    }

    public ScrollRect ViewPort
    {
        get
        {
            return Scrollrect;
        }
    }

    /// <summary>
    /// Live score from the manager, which ScrollingScore does not affect.
    /// </summary>
    public int PlayerSnowflakes { get { return _treeClimbManager.CurrentScore; } }

    /// <summary>
    /// Last acknowledged score, filled by the request in Show.
    /// </summary>
    int PreviousPlayerSnowflakes { get; set; }
    
    public float PlayerProgression
    {
        get { return _treeClimbManager.CurrentClimbProgress; }
        set { /* For Slider Setting */ }
    }

    public float SliderValue
    {
        get { return _slider.value; }
        set {_slider.value = value; }
    }


    public string TreeClimbLobbyTitle { get { return _treeClimbManager.CurrentTreeName; } }

    /// <summary>
    /// The setter raises IsBlockingInput on every assignment.
    /// </summary>
    public bool IsBlockingInput
    {
        get { return _isBlockingInput; }
        private set { 
            _isBlockingInput = value;
            RaisePropertyChanged("IsBlockingInput", _isBlockingInput);
        }
    }

    private ScreenManager AssertedScreenManager { get { var service = CommonServiceFactory.GetService<ScreenManager>(); return service; } }
    
}
