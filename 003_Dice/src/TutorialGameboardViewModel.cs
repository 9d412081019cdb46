/*
 * Runs the tutorial game board: a local match against a scripted opponent, with the switches a
 * TutorialFlow uses to guide the player step by step. The static TutorialFlow is created in
 * OnWillTransitionIn with this instance. It calls the public setters to stage board contents,
 * dice, scores, arrows, shading, messages and button states. Player actions (Roll, HoldDie,
 * PlayDice, SubmitTurn, taps on locked cells) report back through the flow's current step via
 * RollCheck, AllDiceSelected, OnScoreClicked and ProgressTutorial. Most properties store a field
 * and raise a change notification by name so bound UI updates, and base properties such as
 * CanRoll, CanSubmit and HaveBonusRolls are overridden so the flow can force them. Coroutines
 * drive delayed step callbacks, Next re-enabling and the temporary roll-first message, and
 * ResetProperties stops them all when the tutorial restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TorneVik.Dice.Common;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using RentaFen;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Game board view model used only for the tutorial; every turn submit here passes false for server
/// submission.
/// </summary>
public class TutorialGameboardViewModel : DMSGameBoardViewModel
{
	/// <summary>
	/// Footer buttons that StartBounce and StopBounce can animate.
	/// </summary>
	public enum FooterButtons
	{
		ROLL,
		PLAY,
		NEXT
	}

	[SerializeField]
	private RectTransform _upperShade;

	[SerializeField]
	private RectTransform _lowerShade;

	[SerializeField]
	private RectTransform _totalShadeArea;

    /// <summary>
    /// Static, so the flow outlives this instance; OnWillTransitionIn creates it only once and
    /// later restarts reuse it.
    /// </summary>
    private static TutorialFlow _flow;
	/// <summary>
	/// Die arrow numbers (1 to 5) currently shown; when it empties, ShowDiceArrow hides the shared
	/// ShowDieArrows flag.
	/// </summary>
	private List<int> _shownArrow = new List<int>();
	/// <summary>
	/// True at an index means that die cannot be toggled unless FreePlay is set.
	/// </summary>
	private bool[] _heldDiceLocks;
	/// <summary>
	/// Which dice the current step wants held; CheckAllDiceHeld reports to the step once every
	/// entry is true.
	/// </summary>
	private bool[] _desiredDiceState;
	private bool[] _gameboardLocks;
	private RollCategory[] _animtedCells;
	private List<int> _animatedDie;
	private bool _disableBonusRolls;
	private Coroutine _delayedAction;
	private Action _delayedCallback;
	private Action _hideTutorialCallback;
	public bool HasShownBonusHint;
	public bool FreePlay;

	private bool _showScoreArrows;
	private bool _showRollArrows;
	private bool _showDieArrows;
	private bool _showDie1Arrow;
	private bool _showDie2Arrow;
	private bool _showDie3Arrow;
	private bool _showDie4Arrow;
	private bool _showDie5Arrow;
	private bool _disableSubmitTurns;
	private bool _nextButtonOverlay;
	private bool _rollButtonOverlay;
	private bool _ignoreBaseCanRoll;
	private bool _overrideCanRoll;
	private bool _forceHideRoll;
	private bool _showNext;
	private bool _disableNext;
	private bool _showRoll;
	private bool _showPlay;
	private bool _hideFullButtons;
	private string _currentTutorialMessage;
	private bool _showHeader;
	private bool _showOpponentsRoll;
	private bool _showDiceRoll;
	private bool _showTutorialMessage;
	private bool _showTutorialMessageGameboard;
	private bool _rollBouncing;
	private bool _showSkipDialog;
	protected bool _disableProgressTutorialOnRoll;
	private bool _detectPlayFirstTurn;
	/// <summary>
	/// Starts true. ResetProperties writes it back to true directly, without raising a notification
	/// for it alone.
	/// </summary>
	private bool _scoreboardScrolls = true;
	private bool _showRollCount = true;
	/// <summary>
	/// Seconds the roll-first message stays up before BeforeRollReset restores the previous
	/// message.
	/// </summary>
	private float _beforeRollMsgDuration = 2f;
	private Action _rollReset;
	private Coroutine _rollResetDelay;
	private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

	public TutorialGameboardViewModel()
	{
	}

	protected override void Start()
	{
		base.Start();

        // Keeps the scoreboard focused on the chosen category after a layout change; the handler
        // is unregistered in OnDestroy.
        _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(delegate(ScreenLayoutChangedEvent evt)
		{
			OrientationChange();
		});
	}

    public override bool IsSubmittingTurn
    {
        get
        {
            return base.IsSubmittingTurn;
        }
        // Locks navigation on every set, including when the flag is cleared, so DMSTurnFinished
        // also leaves navigation locked.
        protected set
        {
            base.IsSubmittingTurn = value;
            IsNavigationLocked = true;
        }
    }

	protected override void LoadImages(bool isTutorial = false)
	{
		// Always loads tutorial images, whatever the caller passes.
		base.LoadImages(true);
	}

	public void ClearAllArrows()
	{
		ShowRollArrows = false;
		ShowScoreArrows = false;
		HideAllDieArrows();
	}

	public bool ShowRemainingTurns
	{
		get
		{
			// Hidden while 13 or more turns remain, so a board with no turn played shows no
			// counter.
			return this.TurnsRemaining < 13;
		}
	}

	public bool ShowScoreArrows
	{
		get
		{
			return _showScoreArrows;
		}
		set
		{
			_showScoreArrows = value;
			// Passes the getter's value along with the name to the bound UI; the other Show*
			// setters follow the same pattern.
			RaisePropertyChanged("ShowScoreArrows",ShowScoreArrows);
		}
	}

	public bool ShowRollArrows
	{
		get
		{
			return _showRollArrows;
		}
		set
		{
			_showRollArrows = value;
			RaisePropertyChanged("ShowRollArrows",ShowRollArrows);
		}
	}

	public bool ShowDieArrows
	{
		get
		{
			return _showDieArrows;
		}
		set
		{
			_showDieArrows = value;
			RaisePropertyChanged("ShowDieArrows",ShowDieArrows);
		}
	}

	public bool ShowDie1Arrow
	{
		get
		{
			return _showDie1Arrow;
		}
		set
		{
			_showDie1Arrow = value;
			RaisePropertyChanged("ShowDie1Arrow",ShowDie1Arrow);
		}
	}

	public bool ShowDie2Arrow
	{
		get
		{
			return _showDie2Arrow;
		}
		set
		{
			_showDie2Arrow = value;
			RaisePropertyChanged("ShowDie2Arrow",ShowDie2Arrow);
		}
	}

	public bool ShowDie3Arrow
	{
		get
		{
			return _showDie3Arrow;
		}
		set
		{
			_showDie3Arrow = value;
			RaisePropertyChanged("ShowDie3Arrow",ShowDie3Arrow);
		}
	}

	public bool ShowDie4Arrow
	{
		get
		{
			return _showDie4Arrow;
		}
		set
		{
			_showDie4Arrow = value;
			RaisePropertyChanged("ShowDie4Arrow",ShowDie4Arrow);
		}
	}

	public bool ShowDie5Arrow
	{
		get
		{
			return _showDie5Arrow;
		}
		set
		{
			_showDie5Arrow = value;
			RaisePropertyChanged("ShowDie5Arrow",ShowDie5Arrow);
		}
	}

	public void UpdatePlayerScore()
	{
		RaisePropertyChanged("TotalPlayerScore",TotalPlayerScore);
		RefreshCells();
	}

	public void UpdateOpponentScore()
	{
		RaisePropertyChanged("TotalOpponentScore",TotalOpponentScore);
	}

	public void SetLockCell(RollCategory category, bool isLocked)
	{
		// Changes only the first cell with a matching category.
		foreach (GameBoardCellViewModel cell in _cells)
		{
			if (cell.RollCategory == category)
			{
				cell.SetPendingScoreLock(isLocked);
				break;
			}
		}
	}

	/// <summary>
	/// Cells whose category is listed are unlocked and every other cell is locked; an empty list
	/// locks all cells.
	/// </summary>
	public void LockAllCellsExcept(params RollCategory[] unlockedCategories)
	{
		foreach (var cell in _cells)
		{
			bool found = false;
			foreach(var category in unlockedCategories)
			{
				if(cell.RollCategory == category)
				{
					found = true;
					break;
				}
			}
			if(!found)
				cell.SetPendingScoreLock(true);
			else
				cell.SetPendingScoreLock(false);
		}
	}

	public void SetLockAllCells(bool isLocked)
	{
		foreach (GameBoardCellViewModel cell in _cells)
		{
			cell.SetPendingScoreLock(isLocked);
		}
	}

	public bool SubmitTurnsDisabled
	{
		get
		{
			return _disableSubmitTurns;
		}
		set
		{
			_disableSubmitTurns = value;
			RaisePropertyChanged("SubmitTurnsDisabled",SubmitTurnsDisabled);
			// CanSubmit reads this flag, so its binding is refreshed as well.
			RaisePropertyChanged("CanSubmit",CanSubmit);
		}
	}

	public bool NextButtonOverlay
	{
		get
		{
			return _nextButtonOverlay;
		}
		set
		{
			_nextButtonOverlay = value;
			RaisePropertyChanged("NextButtonOverlay",NextButtonOverlay);
		}
	}

	public bool RollButtonOverlay
	{
		get
		{
			return _rollButtonOverlay;
		}
		set
		{
			_rollButtonOverlay = value;
			RaisePropertyChanged("RollButtonOverlay",RollButtonOverlay);
		}
	}

	public void SetCanRoll(bool ignoreBase, bool canRollOverride)
	{
		_ignoreBaseCanRoll = ignoreBase;
		_overrideCanRoll = canRollOverride;
		RaisePropertyChanged("CanRoll",CanRoll);
		// The overlay ends up equal to the new CanRoll value: the base result when not ignoring
		// it, otherwise the override.
		RollButtonOverlay = (!_ignoreBaseCanRoll && base.CanRoll) || (_ignoreBaseCanRoll && canRollOverride);
	}

	public override bool CanRoll
	{
		get
		{
			// When the flow takes control, the override decides alone and the base rules are not
			// consulted.
			if (_ignoreBaseCanRoll)
			{
				return _overrideCanRoll;
			}
			return base.CanRoll;
		}
	}

	public bool ForceHideRoll
	{
		get
		{
			return this._forceHideRoll;
		}
		set
		{
			_forceHideRoll = value;
			// DevicePlayerHasRolled reads this flag, so that binding is refreshed instead of a
			// ForceHideRoll one.
			RaisePropertyChanged("DevicePlayerHasRolled", DevicePlayerHasRolled);
		}
	}

	public override bool DevicePlayerHasRolled
	{
		get
		{
			if (ForceHideRoll)
			{
			    return false;
			}

			return base.DevicePlayerHasRolled;
		}
	}

	public bool ShowNext
	{
		get
		{
			return this._showNext;
		}
		set
		{
			this._showNext = value;
			RaisePropertyChanged("ShowNext",ShowNext);
		}
	}

	public bool DisableNext
	{
		get
		{
			return _disableNext;
		}
		set
		{
			_disableNext = value;
			RaisePropertyChanged("DisableNext",DisableNext);
			// The Next overlay mirrors the disabled state.
			NextButtonOverlay = value;
		}
	}

	public bool ShowRoll
	{
		get
		{
			return _showRoll;
		}
		set
		{
			_showRoll = value;
			RaisePropertyChanged("ShowRoll",ShowRoll);
		}
	}

	/// <summary>
	/// Last category passed to ScrollToScore, reused by OrientationChange.
	/// </summary>
	public RollCategory _focusCategory { get; set; }

	private void OrientationChange()
	{
		// Matches the state Roll leaves after the last roll when bonus rolls are disabled
		// (sequence number forced to 3), so the board re-scrolls only while the player must pick a
		// score.
		if (this.isActiveAndEnabled && _flow != null && !_disableProgressTutorialOnRoll && _currentRollSequenceNumber == 3 && _disableBonusRolls)
		{
			ScrollToScore (_focusCategory);
		}
	}

	public override void ScrollToScore(RollCategory scoreCategory)
	{
		_focusCategory = scoreCategory;
		base.ScrollToScore(scoreCategory);
	}

	public bool ShowPlay
	{
		get
		{
			return _showPlay;
		}
		set
		{
			_showPlay = value;
			RaisePropertyChanged("ShowPlay",ShowPlay);
		}
	}

	public bool HideFullButtons
	{
		get
		{
			// Same as _hideFullButtons || ShowPlayButton: when the flag is off, the base
			// ShowPlayButton decides.
			return (!_hideFullButtons) ? ShowPlayButton : _hideFullButtons;
		}
		set
		{
			_hideFullButtons = value;
			RaisePropertyChanged("HideFullButtons",HideFullButtons);
		}
	}

	public string CurrentTutorialMessage
	{
		get
		{
			return _currentTutorialMessage;
		}
		set
		{
			_currentTutorialMessage = value;
			RaisePropertyChanged("CurrentTutorialMessage", CurrentTutorialMessage);
		}
	}

	public bool ShowHeader
	{
		get
		{
			return _showHeader;
		}
		set
		{
			if (value)
			{
				// The children are told before the field changes and bindings are refreshed.
				RaiseMessageToChildViewModels("SetForceDisplayPopupEnabled", null);
			}
			_showHeader = value;
			RaisePropertyChanged("ShowHeader",ShowHeader);
		}
	}

	public bool ShowOpponentsRoll
	{
		get
		{
			return _showOpponentsRoll;
		}
		set
		{
			_showOpponentsRoll = value;
			RaisePropertyChanged("ShowOpponentsRoll",ShowOpponentsRoll);
		}
	}

	public bool ShowDiceRoll
	{
		get
		{
			return _showDiceRoll;
		}
		set
		{
			_showDiceRoll = value;
			RaisePropertyChanged("ShowDiceRoll",ShowDiceRoll);
		}
	}

	public bool ShowTutorialMessage
	{
		get
		{
			return _showTutorialMessage;
		}
		set
		{
			_showTutorialMessage = value;
			RaisePropertyChanged("ShowTutorialMessage",ShowTutorialMessage);
		}
	}

	public bool ShowTutorialMessageGameboard
	{
		get
		{
			return _showTutorialMessageGameboard;
		}
		set
		{
			_showTutorialMessageGameboard = value;
			RaisePropertyChanged("ShowTutorialMessageGameboard", ShowTutorialMessageGameboard);
		}
	}

    public override bool CanSubmit
    {
        get
        {
	        if (_disableSubmitTurns)
	        {
		        return false;
	        }

	        return base.CanSubmit;
		}
    }

	public bool ScoreboardScrolls
	{
		get
		{
			return _scoreboardScrolls;
		}
		set
		{
			_scoreboardScrolls = value;
			RaisePropertyChanged("ScoreboardScrolls", ScoreboardScrolls);
		}
	}

	public void ScrollToLowerSection()
	{
		RaiseTrigger("LowerSectionScroll", null);
	}

	public void StartBounce(FooterButtons elemToBounce)
	{
		switch(elemToBounce)
		{
		case FooterButtons.ROLL:
			// Only the roll button's state is tracked, so repeated calls fire RollBounce once;
			// PLAY and NEXT re-fire their trigger on every call.
			if(!_rollBouncing)
			{
				RaiseTrigger("RollBounce", null);
				_rollBouncing = true;
			}
			break;
		case FooterButtons.PLAY:
			RaiseTrigger("PlayBounce", null);
			break;
		case FooterButtons.NEXT:
			RaiseTrigger("NextBounce", null);
			break;
		}
	}

	public void StopBounce(FooterButtons elemToBounce)
	{
		switch(elemToBounce)
		{
		case FooterButtons.ROLL:
			if(_rollBouncing)
			{
				RaiseTrigger("RollNormal", null);
				_rollBouncing = false;
			}
			break;
		case FooterButtons.PLAY:
			RaiseTrigger("PlayNormal", null);
			break;
		case FooterButtons.NEXT:
			RaiseTrigger("NextNormal", null);
			break;
		}
	}

	protected override void OnLoaded()
	{
		// Makes this instance reachable as a service for code that looks up
		// TutorialGameboardViewModel.
		CommonServiceFactory.Register<TutorialGameboardViewModel>(this);
		_dmsConsequenceEnabled = false;
	}

	public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
		// First entry builds the match and the flow. Later entries rebuild the match and reset all
		// UI state, but only once the flow has started.
		if (_flow == null)
		{
			CreateBasicGameData();
			_flow = new TutorialFlow(this);
		}
		else if (_flow.TutorialStarted)
		{
			CreateBasicGameData();
			ResetProperties();
		}
		// Navigation stays locked for the whole tutorial.
		IsNavigationLocked = true;
	}

	/// <summary>
	/// Builds the local match the tutorial plays: the device player against a scripted opponent.
	/// Both boards already hold the five boxes the script's opponent never plays, leaving one open
	/// box per tutorial turn.
	/// </summary>
	private void CreateBasicGameData()
	{
		// GameId "0" keeps the board from caching or restoring rolls for this match.
		var game = new Dice.Client.Modules.Game.Game
		{
			GameId = "0",
			Status = GameStatus.Active,
			Player1 = CreateTutorialPlayer(0, LocalizationManager.GetString("TutorialPlayerName", "You", "The player's name on the tutorial game board")),
			Player2 = CreateTutorialPlayer(-1, LocalizationManager.GetString("TutorialOpponentName", "Dice Master", "The scripted opponent's name on the tutorial game board"))
		};
		// The device player moves first.
		game.CurrentPlayerId = game.Player1.UserId;
		game.DevicePlayer = game.Player1;
		Game = game;
	}

	private static PlayerDto CreateTutorialPlayer(int userId, string name)
	{
		var state = ClientGameState.Initial();
		// Preset boxes, so the tutorial only fills the boxes left open; Score below is computed
		// from these values.
		state.GameBoard[(int)RollCategory.Sixes] = 18;
		state.GameBoard[(int)RollCategory.FullHouse] = 25;
		state.GameBoard[(int)RollCategory.SmallStraight] = 30;
		state.GameBoard[(int)RollCategory.LargeStraight] = 0;
		state.GameBoard[(int)RollCategory.Yahtzee] = 0;
		// Remaining turns equal the number of scripted tutorial turns; e.g. if
		// TutorialCreation.TurnCount were 8, the state would start at turn 5.
		state.TurnCount = 13 - Dice.Common.TutorialCreation.TurnCount;
		state.Rolls = new List<List<Roll>>();
		return new PlayerDto
		{
			UserId = userId,
			Name = name,
			DisplayName = name,
			State = state,
			Score = state.GetScore(),
			LastRoll = new LastRollDto()
		};
	}

	public override void Show (bool ignoreOngoingTransition = false)
	{
		// Pushes this view onto the root stack, then restarts an existing flow from its beginning.
		CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
		IsVisible = true;
		if (_flow != null)
		{
			_flow.Restart(this);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Leaving the board always clears the global tutorial flag.
		NewUserExperienceManager.IsTutorial = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
	}

	private void ResetProperties()
	{
		// Cancels pending delayed step callbacks, the Next re-enable and the roll-first timer
		// before the state is cleared.
		StopAllCoroutines();
		_disableBonusRolls = false;
		HasShownBonusHint = false;
		FreePlay = false;
		ShowScoreArrows = false;
		ShowRollArrows = false;
		ShowDieArrows = false;
		// Backing fields from here on are written directly, without per-property notifications;
		// the single RaisePropertyChanged(null, null) at the end refreshes every binding at once.
		_disableSubmitTurns = false;
		_overrideCanRoll = false;
		_forceHideRoll = false;
		_showNext = false;
		_disableNext = false;
		_showRoll = false;
		_showPlay = false;
		_hideFullButtons = false;
		_currentTutorialMessage = string.Empty;
		_showHeader = false;
		_showOpponentsRoll = false;
		_showDiceRoll = false;
		_showTutorialMessage = false;
		_showTutorialMessageGameboard = false;
		_scoreboardScrolls = true;
		_rollBouncing = false;
		_showSkipDialog = false;
		_showRollCount = false;
		_disableProgressTutorialOnRoll = false;
		_detectPlayFirstTurn = false;
		_delayedAction = null;
		_delayedCallback = null;
		ClearAllScores();
		ClearAllOppScores();
		SetLockAllCells(false);
		HideAllDieArrows();
		RaisePropertyChanged(null, null);
	}

	public bool ShowSkipDialog
	{
		get
		{
			return _showSkipDialog;
		}
		set
		{
			_showSkipDialog = value;
			RaisePropertyChanged("ShowSkipDialog", ShowSkipDialog);
		}
	}

	private void Update()
	{
		// Escape, which Unity also reports for the Android back button, opens or closes the skip
		// dialog.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ShowSkipDialog = !ShowSkipDialog;
		}
	}

	public void TrySkip()
	{
		ShowSkipDialog = true;
	}

	public void Skip()
	{
		ShowSkipDialog = false;
		var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
		var views = CommonServiceFactory.GetService<Views>();

		// The tutorial end-of-game view is dismissed first, with CanDismiss set so it accepts the
		// dismissal.
		var fv = views.TutorialEOGO;
		if (fv != null && fv.IsActiveAndOnTopOfViewStack())
		{
			fv.CanDismiss = true;
			fv.Dismiss();
		}

		// When this board is on top, the stack is popped back to the main menu; otherwise only
		// this view transitions out.
		if (this.IsActiveAndOnTopOfViewStack())
		{
			rootViewStack.Pop(views.MainMenu);
		}
		else
		{
			TransitionOut(false);
		}
		// In the shown code only a logged-out user raises the skipped TutorialCompletedEvent,
		// clears the tutorial flag and goes to login.
		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn)
		{
			LoginViewModel.Show(null, null, true);
			DomainEvents.Raise(new TutorialCompletedEvent
			{
			    Skipped = true
			});
			NewUserExperienceManager.IsTutorial = false;
		} 
	}

	public void CancelSkip()
	{
		ShowSkipDialog = false;
	}

	public void RefreshCells()
	{
		RefreshAllProperties(true);
	}

	public virtual void SetOpponentProfilePicture(Sprite opponentProfilePicture)
	{
		OpponentProfilePicture = opponentProfilePicture;
	}

	public virtual void SetOpponentName(String name)
	{
		Game.OpponentPlayer.Name = name;
		Game.OpponentPlayer.DisplayName = name;
	}

    public virtual void SetPlayerState(ClientGameState playerState)
    {
        Game.DevicePlayer.State = playerState;
        RefreshAllProperties(false);
    }

    public virtual void SetOpponentState(ClientGameState opponentState)
    {
        Game.OpponentPlayer.State = opponentState;
        RefreshAllProperties(false);
    }

	public virtual void SetBonusRollUsed(bool used)
	{
	    _usedBonusRoll = used;
	    RaisePropertyChanged("UsedBonusRoll", UsedBonusRoll);
	}

	public virtual void SetPlayerTurnCount(int turnCount)
	{
		Game.DevicePlayer.State.TurnCount = turnCount;
	}

	public virtual void SetOpponentTurnCount(int turnCount)
	{
		Game.OpponentPlayer.State.TurnCount = turnCount;
	}

	public virtual void SetPlayerRolls(List<List<Roll>> rolls)
	{
		Game.DevicePlayer.State.Rolls = rolls;

		List<Roll[]> arrayRolls = new List<Roll[]> ();
		// Keeps a list form in the state and an array-of-arrays copy on the player, so both views
		// of the rolls agree.
		foreach (List<Roll> roll in rolls) {
			arrayRolls.Add (roll.ToArray());		
		}

		Game.DevicePlayer.Rolls = arrayRolls.ToArray ();
	}

	public virtual void SetOpponentLastRoll(LastRollDto lastRoll)
	{
		Game.OpponentPlayer.LastRoll = lastRoll;
        // Asks child view models to animate the opponent's dice with the opponent's skin, then
        // refreshes the last-move banner.
        RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent()
        {
            Game = this._game,
            DieSkin = this._opponentDieSkin,
            Rolls = this._game.OpponentPlayer.LastRoll.Dice,
            SkipAnimation = false
        });
        RaisePropertyChanged("LastTurnPlayed", LastTurnPlayed);
	}
	 
	public virtual void SetPlayerGameboard(int[] gameboard)
	{
		Game.DevicePlayer.State.GameBoard = gameboard;
		RefreshGameBoard(true);
	}

	public virtual void SetOpponentGameboard(int[] gameboard)
	{
		Game.OpponentPlayer.State.GameBoard = gameboard;
		RefreshGameBoard(true);
	}

	public virtual void SetPlayerGameboardScore(RollCategory scoreCategory,int score)
	{
		Game.DevicePlayer.State.GameBoard[(int)scoreCategory] = score;
		RefreshGameBoard(true);
	}

	public virtual void SetOpponentGameboardScore(RollCategory scoreCategory,int score)
	{
		Game.OpponentPlayer.State.GameBoard[(int)scoreCategory] = score;

		RefreshGameBoard(true);
	}

	public virtual void SetPlayerRolledDie(int[] diceRolled)
	{
		Game.DevicePlayer.RolledDice = diceRolled;
	}

	public virtual void SetDieHeldStates(bool[] heldDice)
	{
		// Goes through HoldDie, so hold locks and the step's all-dice check still apply; entries
		// past the fifth are ignored.
		for(int index = 0; index < heldDice.Length; ++index)
		{
			if(index < 5)
				HoldDie(index,heldDice[index]);
		}
	}

	public bool ShowRollCount
	{
		get
		{
			return this._showRollCount;
		}
		set
		{
			this._showRollCount = value;
			RaisePropertyChanged("ShowRollCount",ShowRollCount);
		}
	}

	public override string RollsRemaining 
	{
		get
		{
			if (_game != null && _game.DevicePlayer.GameBonusRollCount > 0)
			{
				// With bonus rolls: sequence -1, 0 and 1 give 3, 2 and 1; from sequence 2 on, the
				// localized free label is shown.
				return (_currentRollSequenceNumber <= 1) ? string.Format("{0:D}",2-_currentRollSequenceNumber) : LocalizationManager.GetString ("FreeCaps", "FREE", "Shown as the cost on a button when the cost is free should be capitalized");
			}
			// Without bonus rolls, from sequence 2 on the count stays at 0 instead of going
			// negative.
			return (_currentRollSequenceNumber <= 1) ? (2-_currentRollSequenceNumber).ToString() : "0";
		}
	}

	public virtual void SetDieHoldLocks(bool[] holdEnabledDie)
	{
		// Clones are kept so later changes to the caller's array do not affect the locks.
		_heldDiceLocks = (bool[])holdEnabledDie.Clone ();
		_desiredDiceState = (bool[])holdEnabledDie.Clone ();
		// A die already held counts as desired. E.g. locks {T,F,F,F,F} and held {0,0,3,0,0} give
		// desired {T,F,T,F,F}.
		for (int i = 0; i < _heldDice.Length; ++i) 
			if (!_desiredDiceState[i] && _heldDice [i] != 0)
				_desiredDiceState [i] = true;
	}

	public virtual void EnableSubmitTurns()
	{
		SubmitTurnsDisabled = false;
	}

	public virtual void SetGameboardLock(bool[] gameboardLocks)
	{
		_gameboardLocks = gameboardLocks;
	}

	public virtual void SetGameboardLock(RollCategory scoreCategory, bool locked)
	{
		// Needs the array from the other overload to have been set first.
		_gameboardLocks [(int)scoreCategory] = locked;
	}

	public void SetGameboardCellsAnimated(bool animated, params RollCategory[] categories)
	{
		if (animated) 
		{
			// The list is stored so the stop call resets these cells without taking arguments; a
			// trigger is the category name plus Wiggle, e.g. FullHouseWiggle.
			_animtedCells = categories;
			for (int i = 0; i < categories.Length; ++i) 
				RaiseTrigger (categories [i].ToString () + "Wiggle", null);
		}
		else 
		{
			// Stopping uses the categories from the last start call, not the arguments given now.
			for (int i = 0; i < _animtedCells.Length; ++i) 
				RaiseTrigger (_animtedCells [i].ToString () + "Normal", null);
			_animtedCells = new RollCategory[0];
		}
	}

	/// <summary>
	/// Slots are die numbers as shown (HoldDie passes index + 1), giving triggers such as
	/// Die3Wiggle.
	/// </summary>
	public void SetGameboardDieAnimated(bool animated, params int[] slots)
	{
		if (animated) 
		{
			for (int i = 0; i < slots.Length; ++i) 
				RaiseTrigger ("Die" + slots [i] + "Wiggle", null);
		} 
		else 
		{
			for (int i = 0; i < slots.Length; ++i) 
				RaiseTrigger ("Die" + slots [i] + "Normal", null);
		}
	}

	public override void ToggleDieHeld(int index)
	{
		// Locked dice ignore taps unless FreePlay is on; indices past the lock array are not
		// blocked.
		if (!FreePlay && _heldDiceLocks != null && index < _heldDiceLocks.Length && _heldDiceLocks [index])
			return;
		base.ToggleDieHeld (index);
	}

	protected override void RaiseHeldDiceChanged()
	{
		bool[] dieHeld = new bool[_heldDice.Length];
		int i;
		for (i = 0; i < _heldDice.Length; ++i)
		{
			// Any positive held value counts as held.
			dieHeld [i] = _heldDice [i] > 0;
		}
		DomainEvents.Raise(new PlayerHeldDiceChangedEvent
		{
			DiceHeld = dieHeld,
			isTutorial = true,
		});    
	}

	public int[] HeldDice
	{
		get
		{
			// Returns the live array, so callers see and can change the board's held state.
			return _heldDice;
		}
	}

	public void HideAllDieArrows()
	{
		ShowDieArrows = false;
		ShowDie1Arrow = false;
		ShowDie2Arrow = false;
		ShowDie3Arrow = false;
		ShowDie4Arrow = false;
		ShowDie5Arrow = false;
	}

	public void ShowDiceArrow(int arrowIndex, bool show = true)
	{
		// Updates the tracking list first; for numbers outside 1 to 5 only the list changes.
		if (show && !_shownArrow.Contains (arrowIndex))
			_shownArrow.Add (arrowIndex);
		else if(!show && _shownArrow.Contains (arrowIndex))
			_shownArrow.Remove (arrowIndex);

		if (_shownArrow.Count == 0)
			ShowDieArrows = false;

		switch (arrowIndex) 
		{
		case 1:
			ShowDie1Arrow = show;
			break;
		case 2:
			ShowDie2Arrow = show;
			break;
		case 3:
			ShowDie3Arrow = show;
			break;
		case 4:
			ShowDie4Arrow = show;
			break;
		case 5:
			ShowDie5Arrow = show;
			break;
		}
	}

	public void ShowDiceArrows(List<int> arrowsToShow)
	{
		HideAllDieArrows ();
		ShowDieArrows = true;
		foreach(var number in arrowsToShow)
		{
			// Input holds zero-based die slots and arrows are numbered from 1, e.g. [0, 3] shows
			// arrows 1 and 4.
			int dieIndex = number + 1;
			ShowDiceArrow (dieIndex);
		}
	}

	public int GetCurrentRollSequenceNumber()
	{
		return _currentRollSequenceNumber;
	}

	public virtual void SetCurrentRollSequenceNumber(int currentRollSequenceNumber)
	{
		_currentRollSequenceNumber = currentRollSequenceNumber;
	}

	public virtual void SetRollsRemaining(int rollsRemaining)
	{
		// Inverse of RollsRemaining: 2 remaining gives sequence 0, and 0 remaining gives 2.
		_currentRollSequenceNumber = 2 - rollsRemaining;
		RaisePropertyChanged ("RollsRemaining", RollsRemaining);
	}

	public virtual void SetDisableBonusRolls(bool disableBonusRolls)
	{
		_disableBonusRolls = disableBonusRolls;
	}

	public virtual void SetPlayerScore(int score)
	{
		Game.DevicePlayer.Score = score;
	}

	public virtual void SetOpponentScore(int score)
	{
		Game.OpponentPlayer.Score = score;
	}

	public virtual void ProgressTutorial()
	{
		// Steps may leave ProgressTutorial null, in which case nothing advances.
		if (_flow != null && _flow.CurrentStep.ProgressTutorial != null)
		{
			_flow.CurrentStep.ProgressTutorial();
		}
	}

	public virtual void SetNumDieUsed(int numDieUsed)
	{
		_numDieUsed = numDieUsed;
	}

	public override bool HaveBonusRolls
	{
		get
		{
			if (_disableBonusRolls)
			{
				return false;
			}
			return base.HaveBonusRolls;
		}
	}

	public override string LastTurnPlayed
	{
		get
		{
			string lastTurnPlayedMsg = null;
			if (_game != null)
			{
				// Names the player who is not current, i.e. the one who just moved: while the
				// device player is current, the opponent's name is used.
				string playerName = (_game.CurrentPlayerId != _game.DevicePlayer.UserId) ?
									_game.DevicePlayer.DisplayName :
			                        _game.OpponentPlayer.DisplayName;
				string pointsString = _game.LastMove;
				lastTurnPlayedMsg = string.Format (LocalizationManager.GetString ("LastTurnPlayedText", "{0} played {1}", "Shown on the gameboard banner to display the last player's move"), playerName, pointsString);
			}
			return lastTurnPlayedMsg;
		}
	}

	public bool DisableProgressTutorialOnRoll
	{
		get
		{
			return this._disableProgressTutorialOnRoll;
		}
		set
		{
			this._disableProgressTutorialOnRoll = value;
			RaisePropertyChanged ("DisableProgressTutorialOnRoll", DisableProgressTutorialOnRoll);
		}
	}

	public override void Roll()
	{
		// The current step's RollCheck can veto a roll even when CanRoll is true.
		if (CanRoll && (_flow.CurrentStep.RollCheck == null || _flow.CurrentStep.RollCheck()))
		{
			// Clears every hold lock before rolling; SetDieHoldLocks also rebuilds the desired
			// state from the dice already held.
			SetDieHoldLocks(new bool[5]);
			StopBounce(FooterButtons.ROLL);
			DomainEvents.Raise(new PlayerRollsSkipAnimEvent { SkipRollAnimation = false, HeldDice = this._heldDice });
			RollLogic (true);

			if (_currentRollSequenceNumber > -1)
			{
				// Turning this off also ends any pending roll-first message through
				// ClearRollReset.
				DetectGameboardClick = false;
			}

			// With bonus rolls disabled, the third roll ends the roll phase: the sequence jumps to
			// 3, the turn bonus counts as used and all bindings refresh.
			if (_disableBonusRolls && _currentRollSequenceNumber >= 2)
			{
				_currentRollSequenceNumber = 3;
				_usedTurnBonus = true;                
				RaisePropertyChanged(null, null);
			}
						
			if (!_disableProgressTutorialOnRoll)
			{
				ProgressTutorial();
			}

			// One-shot: the hide callback runs after the first successful roll and is then
			// dropped.
			if (_hideTutorialCallback != null)
			{
				_hideTutorialCallback();
				_hideTutorialCallback = null;
			}
		}
	}

	public void ClearDelayedAction()
	{
		if (_delayedAction != null)
		{
			StopCoroutine(_delayedAction);
			_delayedAction = null;
		}
	}

	public void DelayAction(float timeToDelay, Action delayedCallback)
	{
		// Only the latest handle is stored, so ClearDelayedAction stops only the most recent
		// delay.
		_delayedAction = StartCoroutine(Delayed(timeToDelay, delayedCallback));
	}

	public void SetHideAction(Action hideCallback)
	{
		// The first callback registered wins until a roll consumes it.
		if (_hideTutorialCallback == null)
		{
			_hideTutorialCallback = hideCallback;
		}
	}

	private IEnumerator Delayed(float timeToDelay, Action delayedCallback)
	{
		// Stored so AdvanceDelayedAction can run the callback before the wait ends.
		_delayedCallback = delayedCallback;
		yield return new WaitForSeconds(timeToDelay);
		delayedCallback();
		_delayedCallback = null;
		_delayedAction = null;
	}

	public void AdvanceDelayedAction()
	{
		if (_delayedCallback != null)
		{
			// Stops the coroutine and drops the stored callback, then runs it, so it does not run a second time.
			Action callback = _delayedCallback;
			_delayedCallback = null;
			ClearDelayedAction();
			callback();
		}
	}

	public void DelayNextEnable(float delayTime)
	{
		DisableNext = true;
		// Next stays disabled for delayTime seconds; ResetProperties' StopAllCoroutines cancels a
		// pending re-enable.
		StartCoroutine(DelayedNextEnable(delayTime));
	}

	private IEnumerator DelayedNextEnable(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		DisableNext = false;
	}

	public override void SubmitTurn()
	{
		// The turn is scored locally first, then the flow moves to its next step.
		SubmitTurnWithFlag(false, true, null);
		ProgressTutorial();
	}

    public override void SubmitTurnWithFlag(bool submitToServer, bool isTutorial, bool? autoPlayWin)
    {
        //Always pass submit to server as false here.
        base.SubmitTurnWithFlag(false, true, autoPlayWin);
    }

	public virtual void DMSTurnFinished(){
		// Also locks navigation, through the IsSubmittingTurn setter.
		WaitingForDMSTurn = IsSubmittingTurn = false;
		ClearAllScores ();
	}

	public override void HoldDie(int index, bool isHeld)
	{
		int shownIndex = index + 1;
        if (_heldDiceLocks == null)
        {
            // Created lazily with five unlocked slots so the lock check below can run before any
            // locks are set.
            _heldDiceLocks = new bool[5];
        }
        if(!FreePlay && _heldDiceLocks != null && index < _heldDiceLocks.Length && _heldDiceLocks[index])
		{
			return;
		}

		base.HoldDie (index, isHeld);	

		if (!FreePlay)
		{
            // A released die wiggles and shows its arrow to prompt the player to hold it again; a
            // held die stops both.
            if (_heldDiceLocks != null && index < _heldDiceLocks.Length && _desiredDiceState != null && index < _desiredDiceState.Length)
            {
				_desiredDiceState[index] = isHeld;
				if (!isHeld)
				{
					SetGameboardDieAnimated (true, shownIndex);
					ShowDiceArrow(shownIndex);
				}
				else
				{
					SetGameboardDieAnimated (false, shownIndex);
					ShowDiceArrow(shownIndex, false);
				}
			}
			
			CheckAllDiceHeld ();
		}
	}

	private void CheckAllDiceHeld()
	{
		// Expects _desiredDiceState to be set already, by SetDieHoldLocks or by Roll; reports
		// false at the first die still wanted.
		for (int i = 0; i < _desiredDiceState.Length; ++i)
		{
			if (_desiredDiceState[i] == false)
			{
				_flow.CurrentStep.AllDiceSelected (false);
				return;
			}
		}
		
		_flow.CurrentStep.AllDiceSelected (true);
	}

	public virtual void SetHeldDiceArray(int[] heldDice)
	{
		// Replaces the reference; the board then reads and writes the caller's array.
		_heldDice = heldDice;
	}

	public void HighlightRollCategory(RollCategory scoreCategory)
	{
		RectTransform cellRectTransform = GetRectTransformOfScoreCell(scoreCategory);

		// Assumes a cell with a centred pivot and y measured down from the shade area's top. E.g.
		// y = -300, height 80 and area height 1000 give an upper shade of 260 and a lower of 660,
		// leaving an 80-unit gap over the cell.
		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -1f * cellRectTransform.localPosition.y - cellRectTransform.rect.height*.5f);
		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _totalShadeArea.rect.height - (-1f * cellRectTransform.localPosition.y + cellRectTransform.rect.height*.5f));
	}

	[ContextMenu("TestShade")]
	public void TestShade()
	{
		// Editor test: leaves the Fives cell uncovered, the same result as
		// HighlightRollCategory(RollCategory.Fives).
		SetUpperShadeRollCategory (RollCategory.Fives);
		SetLowerShadeRollCategory (RollCategory.Fives);
	}

	public void SetUpperShadeRollCategory(RollCategory scoreCategory)
	{
		RectTransform cellRectTransform = GetRectTransformOfScoreCell(scoreCategory);

		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -1f * cellRectTransform.localPosition.y - cellRectTransform.rect.height*.5f); 
	}

	public void SetLowerShadeRollCategory(RollCategory scoreCategory)
	{
		RectTransform cellRectTransform = GetRectTransformOfScoreCell(scoreCategory);

		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _totalShadeArea.rect.height - (-1f * cellRectTransform.localPosition.y + cellRectTransform.rect.height*.5f)); 
	}

	[ContextMenu("Shade entire board")]
	public void ShadeEntireBoard()
	{
		// The upper shade covers the full area, and the lower one collapses.
		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _totalShadeArea.rect.height);
		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0); 
	}

	[ContextMenu ("Reveal entire board")]
	public void ClearShades()
	{
		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
	}

	protected RectTransform GetRectTransformOfScoreCell(RollCategory scoreCategory)
	{
		int category_index = (int)scoreCategory;
		// Returns null for a category beyond Cells or a cell without a RectTransform; the shade
		// methods need a category that has a cell.
		if (category_index < Cells.Length && Cells [(int)scoreCategory] != null) 
		{
			RectTransform rT = Cells[category_index].GetComponent<RectTransform>();
			if (rT != null)
			{
				return rT;
			}
		}

		return null;
	}

	public void LockedCellClicked(RollCategory category)
	{
		if (_flow != null && _flow.CurrentStep != null && _flow.CurrentStep.OnScoreClicked != null)
		{
			_flow.CurrentStep.OnScoreClicked(category);
		}
	}

	public override int PlayDice(RollCategory category)
	{
		// The step hears about the click before the base scores it.
		if (_flow != null && _flow.CurrentStep != null && _flow.CurrentStep.OnScoreClicked != null)
		{
			_flow.CurrentStep.OnScoreClicked(category);
		}
		return base.PlayDice(category);
	}

	public bool DetectGameboardClick
	{
		get
		{
			return this._detectPlayFirstTurn;
		}
		set
		{
			// Any pending roll-first message is restored before the flag changes.
			ClearRollReset();
			this._detectPlayFirstTurn = value;
			RaisePropertyChanged("DetectGameboardClick", DetectGameboardClick);
		}
	}
	
	public void PlayedDiceBeforeRoll()
	{
		// While a roll-first message is up, further clicks neither stack messages nor restart the
		// timer.
		if (_rollReset != null)
		{
			return;
		}
		// The current message state is captured so BeforeRollReset can put it back.
		var originalMessageShow = _showTutorialMessage;
		var originalGBMessageShow = _showTutorialMessageGameboard;
		var originalText = _currentTutorialMessage;

		ShowRollArrows = true;
		ShowHeader = true;
		// If the gameboard message is already showing, the text is changed there instead of also
		// showing the main panel.
		if (!originalGBMessageShow)
		{
			ShowTutorialMessage = true;
		}
		CurrentTutorialMessage = LocalizationManager.GetString ("PlayBeforeRollText", "Please Roll first in order to unlock the game board", "Shown during the tutorial when the player selects a gameboard cell before rolling.");
		_rollResetDelay = StartCoroutine (BeforeRollReset (originalMessageShow, originalGBMessageShow, originalText));
	}

	private IEnumerator BeforeRollReset(bool origShowingTutorialMessage, bool origShowingGBMessage, string origTextMessage)
	{
		// The restore step is kept as a field so ClearRollReset can run it early.
		_rollReset = () => 
		{
			ShowRollArrows = false;
			// If a message was showing, only its text is restored; otherwise both message panels
			// are hidden.
			if (origShowingTutorialMessage || origShowingGBMessage)
			{
				CurrentTutorialMessage = origTextMessage;
			}
			else
			{
				ShowTutorialMessageGameboard = false;
				ShowTutorialMessage = false;
			}
		};

		yield return new WaitForSeconds (_beforeRollMsgDuration);
		_rollReset();
		ClearRollReset();

	}

	private void ClearRollReset()
	{
		// Runs the restore at once and stops the timer, so the roll-first message ends early.
		if (_rollReset != null)
		{
			_rollReset();
			StopCoroutine (_rollResetDelay);
			_rollReset = null;
			_rollResetDelay = null;
		}
	}

}
