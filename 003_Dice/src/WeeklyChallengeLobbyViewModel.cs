/*
 * Drives the weekly challenge lobby, a vertical ladder of cells for buddies with progress,
 * milestones, the end goal and the local player, ordered by score from top to bottom. OnLoaded
 * waits for the WeeklyChallengeManager service and subscribes to its property events, which
 * refresh the remaining time and score and mark the lobby ready. InitializeList, run from Awake,
 * reads the manager that OnLoaded's callback stored. OnEnable re-sorts the ladder through
 * UpdateList each time the view shows: tiles, sides and ranks are assigned, copied into the bound
 * _cells instances, and a frame later the player's old and new index go to OnListUpdatedCallback.
 * The previous player index is kept in PlayerPrefs so movement can be measured between visits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Localization;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.RecurringChallenges;
using TorneVik.Dice.Common;

public class WeeklyChallengeLobbyViewModel : ScrollableLobbyViewModel<WeeklyChallengeLobbyCellModel>
{
    /// <summary>
    /// HasTextRank turns true only when the player's rank exceeds this value, so ranks 1 to 3 keep
    /// it false.
    /// </summary>
    public const int TextRankStart = 3;

    /// <summary>
    /// PlayerPrefs key written each time PreviousPlayerIndex is set; Awake reads it back into both
    /// index fields, defaulting to -1.
    /// </summary>
    public const string PreviousPlayerIndexKey = "_previousWcPlayerIndex";

    private WeeklyChallengeManager _weeklyChallengeManager;
    private Sprite _playerRankSprite;
    private int _playerRank;
    /// <summary>
    /// -1 means no index is known yet; ListUpdatedCallback replaces a previous index of -1 with the
    /// last cell index.
    /// </summary>
    private int _previousPlayerIndex = -1;
    private int _playerIndex = -1;
    protected bool _playerAnchorLeft;


    /// <summary>
    /// Minimum whole minutes between two passed-buddy toasts, read from ConfigManager in Awake.
    /// </summary>
    private int _passedBuddyToastCooldown;
    private DateTime _lastBuddyToastDateTime;

    /// <summary>
    /// Receives the scroll rect's verticalNormalizedPosition on every scroll change; in Unity's
    /// ScrollRect that is 1 at the top and 0 at the bottom.
    /// </summary>
    public Action<float> OnSliderValueChangedCallback;
    private WeeklyChallengeStaticImages _wcStaticImages;

    public WeeklyChallengeLobbyViewModel()
    {
    }

    public void OnLoaded()
    {
        var views = CommonServiceFactory.GetService<Views>();
        views.WeeklyChallengeLobbyView = this;

        // The subscription is made only once the manager service exists, so manager events raised
        // before then are not seen here.
        ServiceUtility.WaitForService<WeeklyChallengeManager>(weeklyManager =>
        {
            _weeklyChallengeManager = weeklyManager;
            _textureManager = CommonServiceFactory.GetService<TextureManager>();
            //Update list view model if Score and time left is updated
            _weeklyChallengeManager.OnPropertyChanged += propertyName =>
            {
                // Only these three event names are handled; any other property name is ignored.
                if (propertyName == "WeeklyChallengeTimeLeftUpdate")
                {
                    RaisePropertyChanged("RemainingTime", RemainingTime);
                }
                else if (propertyName == "WeeklyChallengeScoreUpdate")
                {
                    RaisePropertyChanged("PlayerScore", PlayerScore);
                }
                else if (propertyName == "WeeklyChallengeLobbyReady")
                {
                    // Setting the flag ends the wait in Show, and the pending operation is
                    // completed only if Show created one.
                    _lobbyReady = true;
                    if (_op != null)
                    {
                        _op.CurrentStatus = IndeterminateOperation.Status.Complete;
                        DomainEvents.Raise(new IndeterminateOperationChangedEvent(_op));
                    }
                }
            };
        });
    }

    protected void Awake()
    {
        GetBaseServices();
        _wcStaticImages = CommonServiceFactory.GetService<WeeklyChallengeStaticImages>();
        // InitializeList dereferences _weeklyChallengeManager, so the callback in OnLoaded must
        // already have run.
        InitializeList();
        RaisePropertyChanged("GoalProgress", GoalProgress);
        RaisePropertyChanged("PlayerName", PlayerName);

        var configManager = CommonServiceFactory.GetService<ConfigManager>();
        _passedBuddyToastCooldown = configManager.PassedBuddyToastCoolDown;
        // Backdating the last toast by two cooldowns lets the time test in CanShowPassedBuddyToast
        // pass on first use; with a 5 minute cooldown the stamp is set 10 minutes ago.
        _lastBuddyToastDateTime = DateTime.Now.AddMinutes(-2 * _passedBuddyToastCooldown);

        Scrollrect.onValueChanged.AddListener(a => OnSliderValueChangedInvokeCallback());
        // Both indexes start equal, so PlayerHasAdvancedRank stays false until UpdateList assigns
        // a new PlayerIndex.
        _previousPlayerIndex = _playerIndex = PlayerPrefs.GetInt(PreviousPlayerIndexKey, -1);
        StartCoroutine(ShowFtue());
    }

	private IEnumerator ShowFtue()
	{
		// Waits 0.1 seconds before the CheckFtue call for the lobby screen trigger.
		yield return new WaitForSeconds(0.1f);
		CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.WeeklyChallengeLobby);
	}

    public IEnumerator Show()
    {
        // If the manager has not reported ready, an underway IndeterminateOperation is raised; the
        // coroutine then waits until OnLoaded's handler sets _lobbyReady and completes it, and
        // only then pushes this view onto the RootViewStack.
        if (!_lobbyReady)
        {
            _op = new IndeterminateOperation()
            {
                Text = string.Empty,
                CurrentStatus = IndeterminateOperation.Status.Underway
            };
            DomainEvents.Raise(new IndeterminateOperationChangedEvent(_op));
        }
        yield return new WaitWhile(() => !_lobbyReady);
        CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        RaisePropertyChanged("GoalProgress", GoalProgress);
        // Runs on every enable, so the ladder is rebuilt from the latest real-time score and buddy
        // progress each time the lobby appears.
        SetPlayerVanityFrame(false);
        UpdateList();

        if (_userService.User != null)
        {
            var playerDto = DataTransferObjectShims.DeviceUserInfoToPlayerDto(_userService.User);
            // The picture loads asynchronously, and PlayerPicture is raised again only when the
            // sprite arrives.
            if (playerDto != null && !string.IsNullOrEmpty(playerDto.PictureUrlMedium))
            {
                _textureManager.GetSpriteAsync(playerDto.PictureUrlMedium, true, texture =>
                {
					_playerPicture = texture;
					RaisePropertyChanged("PlayerPicture", PlayerPicture);
                });
            }
        }
    }
	
	private void ShowMilestonePrize(RecurringChallengeMilestoneDto milestone)
	{
		// Pushes the milestone popup only if it has registered itself as a service, which
		// WeeklyChallengeMilestoneInfosViewModel does in OnLoaded; SetScore runs first so the
		// popup's content is set before it is pushed.
		if (CommonServiceFactory.ServiceExists<WeeklyChallengeMilestoneInfosViewModel>())
		{
			CommonServiceFactory.GetService<WeeklyChallengeMilestoneInfosViewModel>().SetScore(milestone.Score);
			CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<WeeklyChallengeMilestoneInfosViewModel>(), true, true);
		}
	}

    /// <summary>
    /// Sets up the initial list for the view
    /// </summary>
    private void InitializeList()
    {
        // This count is only a starting size; CopySortedListToDisplayedList later grows or trims
        // _cells to the sorted list's length.
        var cellCount = 2; //account for  PlayerCell and EndGoalCell

        if (_weeklyChallengeManager.CurrentChallengeBuddies != null)
        {
            cellCount += _weeklyChallengeManager.CurrentChallengeBuddies.Count;
        }

        if (_weeklyChallengeManager.CurrentChallenge.Milestones != null)
        {
            cellCount += _weeklyChallengeManager.CurrentChallenge.Milestones.Count;
        }
        _cells = new List<WeeklyChallengeLobbyCellModel>(cellCount);

        for (var i = 0; i < cellCount; ++i)
        {
            _cells.Add(new WeeklyChallengeLobbyCellModel());
        }
    }

    private void UpdateList()
    {
        // Buddies with zero progress get no cell, every milestone gets one, and the EndGoal and Me
        // cells are always added.
        var scoreList = new List<WeeklyChallengeLobbyCellModel>(_cells.Capacity);
        if (_weeklyChallengeManager.CurrentChallengeBuddies != null) //FB takes a while to retrieve the buddies user so this check is needed
        {
            foreach (var buddyUserDto in _weeklyChallengeManager.CurrentChallengeBuddies)
            {
                if (buddyUserDto.Progress > 0)
                    scoreList.Add(new WeeklyChallengeLobbyCellModel(WeeklyChallengeLobbyCellModel.CellType.Buddy,
                                    buddyUserDto.Progress, buddyUserDto.User));
            }
        }

        if (_weeklyChallengeManager.CurrentChallenge.Milestones != null)
        {
            foreach (var milestoneScore in _weeklyChallengeManager.CurrentChallenge.Milestones)
            {
                scoreList.Add(new WeeklyChallengeLobbyCellModel(WeeklyChallengeLobbyCellModel.CellType.Milestone, milestoneScore.Score));
            }
        }
        scoreList.Add(new WeeklyChallengeLobbyCellModel(WeeklyChallengeLobbyCellModel.CellType.EndGoal, _weeklyChallengeManager.CurrentChallenge.Goal));
        //use realtime score instead of the score sent by the server
        scoreList.Add(new WeeklyChallengeLobbyCellModel(WeeklyChallengeLobbyCellModel.CellType.Me, _weeklyChallengeManager.RealTimeScore));
        // OrderByDescending is stable, so equal scores keep insertion order: buddies, then
        // milestones, then the end goal, then the player. A player tied with the goal therefore
        // sits just below the EndGoal cell.
        scoreList = scoreList.OrderByDescending(o => o.Score).ToList();

        int mountainTileCount = _wcStaticImages.GetWeeklyChallengeMountainTilesCount();
        int skyTileCount = _wcStaticImages.GetWeeklyChallengeSkyTilesCount();
        int rainbowTileCount = _wcStaticImages.GetWeeklyChallengeRainbowTilesCount();

        // Only Me and Buddy cells consume a rank. Example with goal 1000, buddies at 1200 and 800,
        // a milestone at 500 and the player at 900: the order is buddy 1200 (rank 1), goal, player
        // (rank 2, index 2), buddy 800 (rank 3), milestone.
        var rank = 0;

        //remove the items that are above the goal.. we will add the items back after we calculated the ranks below the goal
        List<WeeklyChallengeLobbyCellModel> extraList = new List<WeeklyChallengeLobbyCellModel>();
        int index;
        for (index = 0; index < scoreList.Count; index++)
        {
            // Cells strictly above the goal skip the mountain tile here and get sky tiles in the
            // second loop, but they still take part in the ranking below.
            if (scoreList[index].Score > _weeklyChallengeManager.CurrentChallenge.Goal)
            {
                extraList.Add(scoreList[index]);
            }
            else
            {
                // The tile index wraps with modulo so the mountain art repeats down the ladder;
                // cells at even indexes are placed on the left.
                scoreList[index].BackgroundTile = _wcStaticImages.GetWeeklyChallengeMountainTile(index % mountainTileCount);
                scoreList[index].CaretPosition = _wcStaticImages.GetWeeklyChallengeMountainTileCaretPosition(index % mountainTileCount);
                if (index % 2 == 0)
                {
                    scoreList[index].AnchorLeft = true;
                }
            }

            // Ranks past the last rank sprite reuse the final sprite.
            var clampedRank = Mathf.Clamp(rank, 0, _wcStaticImages.WeeklyChallengeRankCount - 1);
            if (scoreList[index].Type == WeeklyChallengeLobbyCellModel.CellType.Me)
            {
                _playerAnchorLeft = scoreList[index].AnchorLeft;
                _playerRank = rank + 1;
                _playerRankSprite = _wcStaticImages.GetWeeklyChallengeRank(clampedRank);
                RaisePropertyChanged("PlayerRank", PlayerRank);
                RaisePropertyChanged("HasTextRank", HasTextRank);
                rank++;
                // Setting PlayerIndex also moves the old value into PreviousPlayerIndex and saves
                // it to PlayerPrefs.
                PlayerIndex = index;
            }
            else if (scoreList[index].Type == WeeklyChallengeLobbyCellModel.CellType.Buddy)
            {
                scoreList[index].Rank = _wcStaticImages.GetWeeklyChallengeRank(clampedRank);
                scoreList[index].CellRank = rank + 1;
                rank++;
            }
        }

        //re-calculate the tile sky backgrounds and ranks for the extra tiles past the goal
        int extraTilesCount = extraList.Count;
        // Because the list is sorted in descending order, the first extraList.Count entries of
        // scoreList are exactly the cells above the goal. They get rainbow tiles only once the
        // player's real-time score reaches the goal. Tiles count from the bottom of this block:
        // with 3 extra cells, i = 0, 1, 2 use tiles 3, 2, 1 modulo the tile count.
        bool playerAbovePassedGoal = _weeklyChallengeManager.RealTimeScore >= _weeklyChallengeManager.CurrentChallenge.Goal;
        for (int i = 0; i < extraList.Count; i++)
        {
            if (playerAbovePassedGoal)
            {
                scoreList[i].RainbowTile = _wcStaticImages.GetWeeklyChallengeRainbowTile((extraTilesCount - i) % rainbowTileCount);
                scoreList[i].CaretPosition = _wcStaticImages.GetWeeklyChallengeRainbowTileCaretPosition((extraTilesCount - i) % rainbowTileCount);
                scoreList[i].IsRainbow = true;
            }
            else
            {
                scoreList[i].IsRainbow = false;
            }

            scoreList[i].BackgroundTile = _wcStaticImages.GetWeeklyChallengeSkyTile((extraTilesCount - i) % skyTileCount);
            if (i % 2 == 0)
            {
                scoreList[i].AnchorLeft = true;
            }
            // A player above the goal had no side assigned when the first loop read it, so the
            // side is read again here.
            if (scoreList[i].Type == WeeklyChallengeLobbyCellModel.CellType.Me)
            {
                _playerAnchorLeft = scoreList[i].AnchorLeft;
            }
        }

        // Fields are copied into _cells first, SetCellIndexes then numbers the cells, and bindings
        // are refreshed only after that.
        CopySortedListToDisplayedList(scoreList);
        SetCellIndexes();
        RaiseAllPropertiesChanged();
        StartCoroutine(ListUpdatedCallback());
    }

    private IEnumerator ListUpdatedCallback()
    {
        // Runs one frame after UpdateList, once the property changes have been raised.
        yield return null;
        if (OnListUpdatedCallback != null)
        {
            // With no saved previous index, the player is treated as coming from the last, lowest
            // cell. Afterwards the current index becomes the saved previous one, so the next
            // update reports movement relative to this one.
            if (PreviousPlayerIndex == -1)
            {
                PreviousPlayerIndex = _cells.Count - 1;
            }
            OnListUpdatedCallback(PreviousPlayerIndex, PlayerIndex, _cells.Count);
            PreviousPlayerIndex = PlayerIndex;
        }
    }

    #region [Utilities Methods]

    private void SetPlayerIndexByList(List<WeeklyChallengeLobbyCellModel> scoreList)
    {
        // Takes the first Me cell and shifts the old index into _previousPlayerIndex; both fields
        // stay untouched if there is no Me cell.
        for (int i = 0; i < scoreList.Count; i++)
        {
            if (scoreList[i].Type == WeeklyChallengeLobbyCellModel.CellType.Me)
            {
                _previousPlayerIndex = _playerIndex;
                _playerIndex = i;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the number of players that the player has passed
    /// </summary>
    /// <returns></returns>
    private int GetNumberOfBuddiesPassed()
    {
        //inverted for the list
        return _previousPlayerIndex - _playerIndex;
    }

    /// <summary>
    /// Copy the sorted list to the we use in the view model
    /// </summary>
    /// <param name="sortedList"></param>
    /// <remarks>Reason we do not just copy the list is because we need to do transitions when items are moved to a different index.</remarks>
    private void CopySortedListToDisplayedList(List<WeeklyChallengeLobbyCellModel> sortedList)
    {
        // Grows _cells with null slots so the indexes line up. Each slot is filled by copying
        // fields into the existing cell object, with a new one created only for a null slot, and
        // any surplus is then trimmed. Index is not copied here; SetCellIndexes sets it
        // afterwards.
        if (sortedList.Count > _cells.Count)
        {
            _cells.Capacity = sortedList.Count;
			WeeklyChallengeLobbyCellModel[] cells = new WeeklyChallengeLobbyCellModel[sortedList.Count - _cells.Count];
			_cells.AddRange(cells);
		}
        var sortCount = sortedList.Count;
        for (var i = 0; i < sortCount; i++)
        {
            if (_cells[i] == null)
                _cells[i] = new WeeklyChallengeLobbyCellModel();

            _cells[i].AnchorLeft = sortedList[i].AnchorLeft;
            _cells[i].Buddy = sortedList[i].Buddy;
            _cells[i].CaretPosition = sortedList[i].CaretPosition;
            _cells[i].RainbowTile = sortedList[i].RainbowTile;
            _cells[i].IsRainbow = sortedList[i].IsRainbow;
            _cells[i].Rank = sortedList[i].Rank;
            _cells[i].Score = sortedList[i].Score;
            _cells[i].Type = sortedList[i].Type;
            _cells[i].BackgroundTile = sortedList[i].BackgroundTile;
            _cells[i].CellRank = sortedList[i].CellRank;
        }

        // Removes cells beyond the sorted count; when the two counts match, nothing is removed.
        _cells.RemoveRange(sortedList.Count, (_cells.Count - sortedList.Count));
    }

    private void SetCellIndexes()
    {
        for (var index = 0; index < _cells.Count; index++)
        {
            if (_cells[index] != null)
            {
                _cells[index].Index = index;
            }
        }
    }
    #endregion

    #region [Navigation Methods]
    public void NavigateBack()
    {
        RaiseTrigger("NavigateBack", null);
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }
    #endregion

    #region [Popup Methods]
    public void ShowHelp()
    {
        if (CommonServiceFactory.ServiceExists<WeeklyChallengeHelpScreenViewModel>())
        {
            CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<WeeklyChallengeHelpScreenViewModel>(), true, true);
        }
    }

    public void ShowWeeklyChallengeInfos()
    {
        // The static MilestonePressed flag blocks a second push while a popup is open;
        // WeeklyChallengeMilestoneInfosViewModel clears it in OnDisable and HidePopup.
        if (!WeeklyChallengeLobbyCellViewModel.MilestonePressed)
        {
            WeeklyChallengeLobbyCellViewModel.MilestonePressed = true;
            if (CommonServiceFactory.ServiceExists<WeeklyChallengeInfosViewModel>())
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<WeeklyChallengeInfosViewModel>(), true, true);
            }
        }
    }
    #endregion

    #region [Camera Button Pressed Methods]
    public void OpenMeStats()
    {
		var views = CommonServiceFactory.GetService<Views>();
		if (views.StatsView != null)
		{
			views.StatsView.SetStatsSettings(false, false, null, null, 0, false, true);
			CommonServiceFactory.GetService<RootViewStack>().Push(views.StatsView, false, true);
		}
	}
    #endregion

	#region [OnSliderValueChanged Methods]
    private void OnSliderValueChangedInvokeCallback()
    {
        if (OnSliderValueChangedCallback != null)
        {
            OnSliderValueChangedCallback(Scrollrect.verticalNormalizedPosition);
        }
    }
    #endregion

    #region [Command Handler Methods]

    [CommandHandler(Name = "reset_toast_cooldown", Description = "Reset the cooldown of the Passed Buddy Toast")]
    public void ResetToastCooldown()
    {
        // Backdates the stamp by exactly one cooldown; the elapsed minutes then truncate to at
        // least the cooldown, so the next CanShowPassedBuddyToast check passes the time test.
        _lastBuddyToastDateTime = DateTime.Now.AddMinutes(-1 * _passedBuddyToastCooldown);
    }
    #endregion

    #region [Getter Methods]

    private bool PlayerHasAdvancedRank
    {
        get
        {
            // A lower index means higher on the ladder, since the list is sorted by descending
            // score.
            return (_playerIndex < _previousPlayerIndex);
        }
    }

    private bool CanShowPassedBuddyToast
    {
        get
        {
            // TotalMinutes counts the whole gap, so a gap of 1 hour 2 minutes reads as 62.
            var canShow = (int)(DateTime.Now - _lastBuddyToastDateTime).TotalMinutes >= _passedBuddyToastCooldown && PlayerHasAdvancedRank;
            // Reading this property has a side effect: a true result restarts the cooldown, so two
            // reads in a row give true and then false.
            if (canShow)
            {
                _lastBuddyToastDateTime = DateTime.Now;
            }
            return canShow;
        }
    }

    public IEnumerable<WeeklyChallengeLobbyCellModel> WeeklyChallengeLobbyCellsData
    {
        get { return _cells; }
    }

    public bool GoalMet
    {
        // Uses the server's CurrentScore, whereas PlayerScore and the Me cell use RealTimeScore.
        get { return _weeklyChallengeManager.CurrentChallenge != null && _weeklyChallengeManager.CurrentChallenge.CurrentScore >= _weeklyChallengeManager.CurrentChallenge.Goal; }
    }


    public Sprite PlayerRankSprite
    {
        get { return _playerRankSprite; }
    }


    public string PlayerScore
    {
        get
        {
            var playerScore = string.Empty;
            if (_weeklyChallengeManager.CurrentChallenge != null)
            {
                playerScore = string.Format(LocalizationManager.GetString("WeeklyChallengeScore", "{0} pts", "Scores shown in the weekly challenge lobby."), _weeklyChallengeManager.RealTimeScore);
            }
            return playerScore;
        }
    }


    public string RemainingTime
    {
        get
        {
            var remainingTime = string.Empty;
            if (_weeklyChallengeManager.CurrentChallenge != null)
            {
                remainingTime = string.Format(LocalizationManager.GetString("WcWeekEnds"), _weeklyChallengeManager.CurrentChallengeTimeLeft);
            }
            return remainingTime;
        }
    }

    public string EndGoalScore
    {
        get
        {
            var endGoalScore = string.Empty;
            if (_weeklyChallengeManager.CurrentChallenge != null)
            {
                endGoalScore = string.Format(LocalizationManager.GetString("WeeklyChallengeScore", "{0} pts", "Scores shown in the weekly challenge lobby."), _weeklyChallengeManager.CurrentChallenge.Goal);
            }
            return endGoalScore;
        }
    }


    public string GoalProgress
    {
	    get
	    {
		    // Three states: zero score, below the goal with GoalProgressPercentage inserted into
		    // the format, and goal reached or passed.
		    if (_weeklyChallengeManager.CurrentChallenge.CurrentScore == 0)
			    return LocalizationManager.GetString("WeeklyChallengeGoalProgressZero");

		    if (_weeklyChallengeManager.CurrentChallenge.CurrentScore < _weeklyChallengeManager.CurrentChallenge.Goal)
			    return string.Format(LocalizationManager.GetString("WeeklyChallengeGoalProgress"), _weeklyChallengeManager.GoalProgressPercentage);

			return LocalizationManager.GetString("WeeklyChallengeKeepRolling");
	    }
    }

    public int PlayerIndex
    {
        get { return _playerIndex; }
        set
        {
            // Every assignment pushes the old value into PreviousPlayerIndex, which also writes to
            // PlayerPrefs.
            PreviousPlayerIndex = _playerIndex;
            _playerIndex = value;
        }
    }

    public bool HasTextRank
    {
        get
        {
            return _playerRank > TextRankStart;
        }
    }

    public string PlayerRank
    {
        get { return _playerRank.ToString(); }
    }

    public bool PlayerAnchorLeft
    {
        get { return _playerAnchorLeft; }
    }

    private int PreviousPlayerIndex
    {
        get { return _previousPlayerIndex; }
        set
        {
            _previousPlayerIndex = value;
            // Written on every set so the value outlives the current session.
            PlayerPrefs.SetInt(PreviousPlayerIndexKey, _previousPlayerIndex);
        }
    }
    #endregion
}
