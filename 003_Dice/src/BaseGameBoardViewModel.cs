/*
 * Drives the dice game board screen. It holds the device player's in-turn dice state, turns roll,
 * hold and score actions into changes on the shared Game object, and exposes many properties that
 * the bound UI reads after RaisePropertyChanged. Assigning Game resets all turn state, subscribes
 * to the new game and asks GamesManager for cached roll data; LoadGameRollData then restores a
 * half-played turn and only then allows rolling. Each roll reads values from the player's
 * pre-rolled RolledDice pool at the _numDieUsed offset, records the roll in the client game state,
 * notifies child view models and writes a copy back to the roll cache. Scoring runs a judge from
 * _categoryJudges, and ScoreTurn animates the chosen cell while IsSubmittingTurn locks input and
 * raises PlayedTurnEvent when it is released.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using RentaFen;
using TorneVik.Dice.Common;
using TorneVik.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Economy;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.LocalDtos;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;
using Dice.Client.DiceMasters;

public class BaseGameBoardViewModel : ViewModel
{
    /// <summary>
    /// Number of scoring turns in a game. TurnsRemaining subtracts the device player's TurnCount
    /// from it, and the IsSubmittingTurn setter derives the reported turn number from it.
    /// </summary>
    protected const int MaxTurns = 13;
    /// <summary>
    /// Dice per roll. Every per-die array here is sized by it, and RollLogic, the judges and the
    /// five-of-a-kind checks index all five dice directly.
    /// </summary>
    protected const int NumDice = 5;

    /// <summary>
    /// Skin passed to child view models with the device player's dice. LoadImages replaces its
    /// sprites once the equipped dice skin has loaded.
    /// </summary>
    [SerializeField]
    protected DieSkinHolder _dieSkin;

    /// <summary>
    /// Opponent skin. LoadImages creates a holder with the default sprites when none is assigned in
    /// the inspector.
    /// </summary>
    [SerializeField]
    protected DieSkinHolder _opponentDieSkin;

    /// <summary>
    /// Receives state names such as RollFull, RollPlay, BonusRoll, BuyWatch or PlayFull from
    /// UpdateRollPlayAnimationState. When unassigned, those updates are skipped.
    /// </summary>
    [SerializeField]
    protected RollPlayAnimationViewModel _rollPlayAnimationVM;

    /// <summary>
    /// The Game setter sets its vertical position to 1 whenever a different real game id is shown.
    /// </summary>
    [SerializeField]
    protected ScrollRect _gameboardScrollRect;

	/// <summary>
	/// Seconds that WaitForPlayerRollAnim keeps rolling blocked after each roll.
	/// </summary>
	[SerializeField]
	protected float _dieRollAnimationDuration = 0.2f;

    /// <summary>
    /// Seconds that DisableRollsForTripleReplay keeps rolling blocked after a successful triple
    /// replay.
    /// </summary>
    [SerializeField]
    protected float _tripleReplayAnimationDuration = 3.0f;

    /// <summary>
    /// Index of the last roll this turn: -1 before any roll, 0 to 2 for the normal rolls, and 3
    /// after the extra bonus roll. RollLogic never goes past 3, and the button state,
    /// remaining-roll text and triple replay checks are all derived from it.
    /// </summary>
    protected int _currentRollSequenceNumber = -1;
    /// <summary>
    /// Per die, the held face value, or 0 when the die is free. RollLogic copies held values into
    /// the new roll, and RaiseHeldDiceChanged turns them into booleans by testing for values above
    /// 0.
    /// </summary>
    protected int[] _heldDice = new int[NumDice];
    /// <summary>
    /// Face values currently showing. All zeros means nothing has been rolled this turn, which
    /// DevicePlayerHasRolled and the deferred replay both test.
    /// </summary>
    protected int[] _currentValues = new int[NumDice];
    /// <summary>
    /// Whether each die is already counted into _numDieUsed through a hold. Holding the same die
    /// twice counts it once, and releasing it uncounts it.
    /// </summary>
    protected bool[] _heldCountedDice = new bool[NumDice];

    protected Sprite _opponentProfilePicture = null;
    protected Sprite _opponentVanityFrame = null;

    protected GameBoardCellViewModel[] _cells;
    protected Game _game;
    protected Sprite _playerProfilePicture;
    protected Sprite _playerVanityFrame;
    protected RollCategory? _scoreType;
    protected int _score;
    protected bool _usedBonusRoll;
    /// <summary>
    /// Offset into DevicePlayer.RolledDice of the next unused pre-rolled value. Holds and each
    /// re-rolled free die move it forward, so successive rolls read fresh values.
    /// </summary>
    protected int _numDieUsed;
    /// <summary>
    /// Changed only through IsSubmittingTurn. While true, CanRoll and CanSubmit are false and
    /// navigation is locked.
    /// </summary>
    protected bool _isSubmittingTurn;
    protected bool _isBonusRoll;
    /// <summary>
    /// Set once the turn goes past its third roll, or when a cached snapshot says a bonus roll was
    /// used. UsedBonusRoll reports it.
    /// </summary>
    protected bool _usedTurnBonus;
    /// <summary>
    /// Set when five equal dice are rolled after the five-of-a-kind category already holds a
    /// positive score. PlayDice then adds 50 to whichever category is chosen.
    /// </summary>
    protected bool _hasYahtzeeBonus;
    protected bool _isUsingTripleReplay;
    /// <summary>
    /// False from the moment a game is assigned until LoadGameRollData runs. CanRoll stays false
    /// meanwhile, and the deferred replay waits on it.
    /// </summary>
    protected bool _loadedCachedRolls;
    protected bool _hasLoadedOpponentDieSkin;
    protected bool _hasLoadedPlayerDieSkin;
    /// <summary>
    /// Guards RollOpponentDiceDefferred against running twice at the same time.
    /// </summary>
    protected bool _waitingForOpponentRollAnim;
    /// <summary>
    /// Set by HandleSegueComplete and cleared by OnWillTransitionIn. The opponent replay waits for
    /// it, so dice are not shown during a transition.
    /// </summary>
    protected bool _transitionSegueComplete;
    /// <summary>
    /// Blocks rolling while the dice animation plays. It is cleared by a timed coroutine, or by
    /// OnDisable when the object goes inactive.
    /// </summary>
    protected bool _waitingForPlayerRollAnim;
    protected GamesManager _gamesManager;
    protected RankedPlayManager _rankedPlayManager;
    protected TournamentManager _tournamentManager;
    protected TowersManager _towersManager;
    protected SuggestedUsersManager _suggestedUsersManager;
    protected AdsManager _adsManager;
    protected bool _showHelpDropDown;
    protected Views _views;
    /// <summary>
    /// Game id used for cache reads and writes. It is taken only from games whose id is neither
    /// null nor "0", so a tutorial game keeps the last real id.
    /// </summary>
    protected string _universalGameID;
    private int _unreadMessageCount;
    /// <summary>
    /// Id seen on the previous Game assignment, compared so that the scroll position is reset only
    /// when the game changes.
    /// </summary>
    protected string _previousGameID;
    private bool _hasRaisedGameOver;
    /// <summary>
    /// Set by the console roll overrides after they rewrite RolledDice.
    /// </summary>
    protected bool _disableRollValidation;
    private bool _isModalActive;
    private bool _isTransitioningOut;
    private GameBoardCellViewModel _scoredCell;
    protected bool _hasShownOpponentRolls;
    private InvitableFriendDto _invitableFriend;
    /// <summary>
    /// Set by ScrollToUpperSectionOnNextEnable.
    /// </summary>
    protected bool _scrollToUpperOnNextEnable;

	/// <summary>
	/// Maps each scoring category to a judge that scores _currentValues. Start fills it, and
	/// PlayDice looks the chosen category up, so a category missing from the map throws there.
	/// </summary>
	protected Dictionary<RollCategory, Func<int>> _categoryJudges = new Dictionary<RollCategory, Func<int>>();

    /// <summary>
    /// Level shown on the badge properties. It is copied from the device player whenever a non-null
    /// game is assigned, and stays unchanged when Game becomes null.
    /// </summary>
    protected int _playerLevel = 1;

    // controls visiblity of role/other player's dice rolls
    private bool _showPlayerDice = true;

	public BaseGameBoardViewModel()
        : base()
    {
    }

    /// <summary>
    /// Registers this instance in CommonServiceFactory so that other code can fetch it as a
    /// service.
    /// </summary>
    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

	protected override void Start()
	{
		// Judges are built here rather than at the field so they bind to this instance's scoring
		// methods. The following RefreshGameBoard(false) only rebinds cells and, when a game is
		// already set, reloads images; neither reads the manager fields fetched below.
		base.Start();

        // initialize category judges
        _categoryJudges = new Dictionary<RollCategory, Func<int>>()
            {
                { RollCategory.Ones, () => ScoreTop(1) },
                { RollCategory.Twos, () => ScoreTop(2) },
                { RollCategory.Threes, () => ScoreTop(3) },
                { RollCategory.Fours, () => ScoreTop(4) },
                { RollCategory.Fives, () => ScoreTop(5) },
                { RollCategory.Sixes, () => ScoreTop(6) },
                { RollCategory.ThreeOfAKind, ScoreThreeOfAKind },
                { RollCategory.FourOfAKind, ScoreFourOfAKind },
                { RollCategory.Yahtzee, ScoreFiveOfAKind },
                { RollCategory.Chance, ScoreChance },
                { RollCategory.FullHouse, ScoreFullHouse },
                { RollCategory.LargeStraight, ScoreLargeStraight },
                { RollCategory.SmallStraight, ScoreSmallStraight }
            };

		// Populate the data!
		RefreshGameBoard(false);

        _gamesManager = CommonServiceFactory.GetService<GamesManager>();
        _views = CommonServiceFactory.GetService<Views>();
		_adsManager = CommonServiceFactory.GetService<AdsManager>();
        _suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
        // Only this subscription uses a named method, which lets OnDestroy detach it. The manager
        // handlers below are lambdas.
        _suggestedUsersManager.OnPropertyChanged += HandleSuggestedUsersPropertyChanged;
        _tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
        // Each manager handler re-raises just its own promo flag, and only for its matching
        // property name while this board is active and visible.
        _tournamentManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Tournaments" && isActiveAndEnabled && IsVisible)
            {
                RaisePropertyChanged("ShowTournamentPromo", ShowTournamentPromo);
            }
        };
        _towersManager = CommonServiceFactory.GetService<TowersManager>();
        _towersManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Towers" && isActiveAndEnabled && IsVisible)
            {
                RaisePropertyChanged("ShowDMSPromo", ShowDMSPromo);
            }
        };
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _rankedPlayManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "SeasonsUpdated" && isActiveAndEnabled && IsVisible)
            {
                RaisePropertyChanged("ShowDiceDuelsPromo", ShowDiceDuelsPromo);
            }
        };

        // A freshly received copy of the shown game replaces Game, which resets the turn state and
        // rebinds the cells; RaiseGameOverEvent then runs in case the update ended the game.
        // Updates for other games, or updates arriving while hidden or transitioning out, are
        // ignored.
        DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<Game>>((evt) =>
        {
            if (_game != null && evt.Entity.GameId == _game.GameId && isActiveAndEnabled && IsVisible && !_isTransitioningOut)
            {
                Game = evt.Entity;
                RaiseGameOverEvent();
            }
        });

        // The hardware back button navigates only outside the tutorial, and only when this board
        // is active and on top of the view stack.
        DomainEvents.RegisterDomainEventHandler<Dice.Client.Modules.UI.HardwareBackEvent>((evt) =>
            {
                if (!NewUserExperienceManager.IsTutorial && this.IsActiveAndOnTopOfViewStack())
                {
                    NavigateBack();
                }
            });

        // A change in ad availability can switch the watch-video state, so every property is
        // re-raised while this board is on top.
        DomainEvents.RegisterDomainEventHandler<Dice.Client.AdsAvailabilityChangedEvent>((evt) =>
            {
                if (this.IsActiveAndOnTopOfViewStack())
                {
                    RaiseAllPropertiesChanged();
                }
            });

        // Inventory changes can alter bonus roll and triple replay counts, so every property that
        // reads the inventory is re-raised and the roll button state is recomputed.
        DomainEvents.RegisterDomainEventHandler<InventoryItemUpdatedEvent>((evt) =>
            {
                if (IsVisible)
                {
                    RaisePropertyChanged("TripleReplayRollsRemaining", TripleReplayRollsRemaining);
                    RaisePropertyChanged("HaveBonusRolls", HaveBonusRolls);
                    RaisePropertyChanged("ShowBonusRollButtons", ShowBonusRollButtons);
                    RaisePropertyChanged("RollsRemaining", RollsRemaining);
                    RaisePropertyChanged("ShowNoRollsButtons", ShowNoRollsButtons);

                    UpdateRollPlayAnimationState(true);
                }
            });

        // After a turn is played, the ads manager decides from the game's ad context and the
        // device player's turn count whether to show an interstitial. For a phantom game with a
        // friend to invite, the invite-sent screen opens.
        DomainEvents.RegisterDomainEventHandler<PlayedTurnEvent>((evt) =>
            {
                if (IsVisible && isActiveAndEnabled)
                {
                    if (_game != null && !NewUserExperienceManager.IsTutorial && _game.DevicePlayer != null && _game.DevicePlayer.State != null)
                    {
                        var ctx = _adsManager.GetInterstitialAdContextFromGame(_game);
                        if (_adsManager.ShouldShowInterstitialAd(ctx, _game.DevicePlayer.State.TurnCount))
                        {
                            _adsManager.ShowInterstitial();
                        }
                    }

                    if (_game != null)
                    {
                        if (_game.IsPhantom &&
                            _invitableFriend != null)
                        {
                            InviteSentViewModel.Show(_invitableFriend);
                        }
                    }
                }
            });                

        // A version change alters the presence text, so only OpponentNameWithPresence is
        // re-raised.
        RegisterVersionChangeHandler((evt) =>
            {
                RaisePropertyChanged("OpponentNameWithPresence", OpponentNameWithPresence);
            });
        
        // Mirrors modal state into IsModalActive so bindings can react to open modals.
        DomainEvents.RegisterDomainEventHandler<ModalActiveEvent>((evt) => IsModalActive = evt.IsActive);

        // On login the shown game is dropped by assigning null, which clears the dice, the cells
        // and the turn state.
        DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt) =>
            {
                if (this.gameObject.activeInHierarchy && this.IsVisible && (_game != null))
                {
                    Game = null;
                }
            });
	}

    public bool IsModalActive
    {
        get
        {
            return _isModalActive;
        }

        set
        {
            _isModalActive = value;
            RaisePropertyChanged("IsModalActive", value);
        }
    }

    /// <summary>
    /// Pushes this board onto the root view stack before marking it visible. Most event handlers
    /// above do nothing until IsVisible is true.
    /// </summary>
    public virtual void Show(bool ignoreOngoingTransition = false)
    {
        CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true, ignoreOngoingTransition);
        IsVisible = true;
    }

	/// <summary>
	/// Found lazily among child objects and cached. An empty result is queried again on the next
	/// access.
	/// </summary>
	protected GameBoardCellViewModel[] Cells
	{
		get
		{
			if (_cells == null || _cells.Length == 0)
			{
				_cells = GetComponentsInChildren<GameBoardCellViewModel>();
			}

			return _cells;
		}
	}

    public InvitableFriendDto InvitableFriend
    {
        get
        {
            return _invitableFriend;
        }

        set
        {
            _invitableFriend = value;
        }
    }

	/// <summary>
	/// Replacing the game is the reset point for all turn state. The setter also triggers the
	/// cached roll load, image loads and a full refresh, so assigning the same game again still
	/// starts a fresh turn view.
	/// </summary>
	public virtual Game Game
	{
		get
		{
			return _game;
		}

		set
		{
            // The old game is detached first so its later property changes no longer refresh this
            // board.
            if (_game != null)
            {
                _game.OnPropertyChanged -= HandleGamePropertyChanged;
            }

            // Children receive OnGameChanged only when switching between two non-null games with
            // different ids. Changes to or from null do not send it.
            if (_game != null && value != null && _game.GameId != value.GameId)
            {
                BroadcastMessage("OnGameChanged", null, SendMessageOptions.DontRequireReceiver);
            }

			_game = value;

			if (_game != null)
			{
				_game.OnPropertyChanged += HandleGamePropertyChanged;
                if (_game.GameId != null && _game.GameId != "0") _universalGameID = _game.GameId; // only set this for real games or else tutorial might rongly restore a game
            }

            // Example: after showing game A, assigning game B has a different id and scrolls to
            // the top. Assigning A again leaves the scroll position alone.
            if (_universalGameID != _previousGameID && _gameboardScrollRect != null)
            {
                _gameboardScrollRect.verticalNormalizedPosition = 1;
            }
            _previousGameID = _universalGameID;

            // Every assignment clears rolls, holds, the chosen category and bonus flags, then
            // publishes the now-empty held state.
            _showHelpDropDown = false;
			_usedBonusRoll = false;
			_isBonusRoll = false;
            _usedTurnBonus = false;
			_currentRollSequenceNumber = -1;
			_numDieUsed = 0;

			Array.Clear(_heldDice, 0, _heldDice.Length);
			Array.Clear(_currentValues, 0, _currentValues.Length);
			Array.Clear(_heldCountedDice, 0, _heldCountedDice.Length);

            RaiseHeldDiceChanged();

			_scoreType = null;

            if (_game != null)
            {
                _playerLevel = _game.DevicePlayer.Level;
            }

			CommonServiceFactory.GetService<CommodityAssetManager>().ReleaseDiceTextures(true);

            // Player dice are made visible again only when the board is already shown. Otherwise
            // HandleSegueComplete does this later.
            if (this.gameObject.activeInHierarchy && IsVisible)
            {
                UpdatePlayerDice();
            }

			if (_gamesManager == null)
			{
				_gamesManager = CommonServiceFactory.GetService<GamesManager>();
			}

			// Rolling stays disabled until LoadGameRollData runs from the cache request. With no
			// game, no request is made and the flag stays false.
			_loadedCachedRolls = false;
            if (_game != null)
            {
                _gamesManager.GetGameRollsData(_universalGameID, LoadGameRollData);
            }

            // clear the scores of cells
			ClearAllScores();

            if (isActiveAndEnabled && _game != null)
            {
                LoadImages();
            }

			// Refreshes the roll button state, all bound properties and every cell. The OnGameSet
			// hook then runs last for subclasses.
			RefreshAllProperties();

			OnGameSet();
		}
	}

    /// <summary>
    /// Empty hook called at the end of the Game setter, after state is reset and properties are
    /// refreshed.
    /// </summary>
    protected virtual void OnGameSet()
    {
    }

    /// <summary>
    /// Replays the opponent's last roll and then the device player's restored roll, both without
    /// animation, once the needed skins, the segue and the cached rolls are ready. The opponent's
    /// dice are shown only when nobody is logged in or when it is the logged-in user's turn.
    /// </summary>
    protected IEnumerator RollOpponentDiceDefferred()
    {
        if (_waitingForOpponentRollAnim)
        {
            yield break;
        }

        _waitingForOpponentRollAnim = true; // block any calls to this until we can actually roll the player's dice

        // Both the opponent skin load started by LoadImages and the incoming segue must finish.
        // The loop yields one frame at a time.
        while (!_hasLoadedOpponentDieSkin || !_transitionSegueComplete)
        {
            yield return null; // wait for the opponent's dice skin to load before animation roll!
        }

        if (_game != null)
        {
            if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn || _game.CurrentPlayerId == CommonServiceFactory.GetService<UserService>().User.Id)
            {
                if (_game.OpponentPlayer != null && _game.OpponentPlayer.LastRoll != null && _game.OpponentPlayer.LastRoll.Dice != null)
                {
                    RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent()
                        {
                            Game = _game,
                            DieSkin = _opponentDieSkin,
                            Rolls = _game.OpponentPlayer.LastRoll.Dice,
                            SkipAnimation = true
                        });
                }
            }
        }

        // The guard is released before waiting for the player's dice, so a later call can replay
        // the opponent again.
        _waitingForOpponentRollAnim = false;
        _hasShownOpponentRolls = true;

        // Waits for the player's skin, the cached-roll callback and an assigned skin holder, so
        // restored dice are drawn with the right sprites.
        while (!_hasLoadedPlayerDieSkin || !_loadedCachedRolls || _dieSkin == null)
        {
            yield return null;
        }

        // A nonzero first die means a roll exists this turn, either restored from the cache or
        // rolled already, so it is shown without animation.
        if (_currentValues != null && _currentValues[0] != 0)
        {
            DomainEvents.Raise(new PlayerRollsSkipAnimEvent
            {
                SkipRollAnimation = true,
                HeldDice = _heldDice,
                GameID = Game.GameId
            });

            RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent()
                {
                    IsDevicePlayer = true,
                    Game = _game,
                    DieSkin = _dieSkin,
                    Rolls = _currentValues,
                    SkipAnimation = true
                });
        }
    }

    /// <summary>
    /// False while dice are hidden after a submit (see DelayForSubmitTurnEffect). Otherwise true as
    /// soon as any die shows a face value.
    /// </summary>
    public virtual bool DevicePlayerHasRolled
    {
        get
        {
            if (!_showPlayerDice)
            {
                return false;
            }

            foreach (var v in _currentValues)
            {
                if (v > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }

	public virtual bool IsGameOver
	{
		get
		{
		    return _game != null && _game.IsGameOver;
		}
	}

    /// <summary>
    /// Counts both tournament and sit-and-go games. Game-over events and promos are handled
    /// differently for them.
    /// </summary>
    public bool IsTournament
    {
        get
        {
            return _game != null && (_game.TournamentId != null || _game.SitAndGoTierId != null);
        }
    }

    public bool HasRaisedGameOver
    {
        get
        {
            return _hasRaisedGameOver;
        }

        set
        {
            _hasRaisedGameOver = value;
        }
    }

	/// <summary>
	/// Only a null property name, meaning everything changed, triggers a full refresh. Named
	/// changes on the game are ignored here.
	/// </summary>
	protected void HandleGamePropertyChanged(string propertyName)
	{
		if (propertyName == null)
		{
			RefreshAllProperties();
		}
	}

	private void HandleSuggestedUsersPropertyChanged(string propertyName)
	{
		if (propertyName == "MatchOfTheDayUser" && isActiveAndEnabled && IsVisible)
		{
			RaisePropertyChanged("ShowMatchOfTheDayPromo", ShowMatchOfTheDayPromo);
		}

		if (propertyName == "SuggestedUsers")
		{
			RaisePropertyChanged("ShowRematchPromo", ShowRematchPromo);
		}
	}

	/// <summary>
	/// Detaches the only named subscription. The lambda handlers registered in Start are not
	/// removed here.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_suggestedUsersManager != null)
		{
			_suggestedUsersManager.OnPropertyChanged -= HandleSuggestedUsersPropertyChanged;
		}
	}

	/// <summary>
	/// Runs when the incoming transition finishes. It marks the segue done for the deferred replay,
	/// resets the game-over flag, rebinds cells, starts the replay and raises every property.
	/// </summary>
	public override void HandleSegueComplete()
	{
		base.HandleSegueComplete();
        _transitionSegueComplete = true;

        if (this.gameObject.activeInHierarchy && IsVisible)
        {
            UpdatePlayerDice();
            _hasRaisedGameOver = false;
            if (_game != null)
            {
                RefreshGameBoard();
                StartCoroutine(RollOpponentDiceDefferred());
            }

            RaisePropertyChanged(null, null);

            // For finished non-tournament games, the game-over event is raised one second later.
            // RaiseGameOverEvent itself guards against raising twice.
            if (IsGameOver && !IsTournament)
            {
                Invoke("RaiseGameOverEvent", 1f);
            }
        }
	}

    /// <summary>
    /// Shows the player's dice again and updates the roll button state after a 0.2 second delay, so
    /// the change lands after the current frame's updates.
    /// </summary>
    public void UpdatePlayerDice()
    {
        StartCoroutine(UpdateRollPlayAnimationStateDeferred(0.2f));
        _showPlayerDice = true;
        RaisePropertyChanged("DevicePlayerHasRolled", DevicePlayerHasRolled);
    }
    
    public void ScrollToUpperSectionOnNextEnable()
    {
        _scrollToUpperOnNextEnable = true;
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        // Clearing both flags on entry makes the replay wait for this transition's segue, and lets
        // game updates be accepted again.
        _transitionSegueComplete = _isTransitioningOut = false;
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        _isTransitioningOut = true;
    }

    /// <summary>
    /// Raises at most once until HasRaisedGameOver or HandleSegueComplete clears the flag. It
    /// queues a high-priority inventory refresh, raises GameOverEvent and updates awards; an
    /// inventory error is only logged.
    /// </summary>
    protected virtual void RaiseGameOverEvent()
    {
        if (IsGameOver && !_hasRaisedGameOver)
        {
            var updateInventoryRequest = CommonServiceFactory.GetService<InventoryService>().UpdateInventory((error) =>
            {
                if (error != null)
                {
                    Debug.LogWarning("Failed to update inventory from PvP Game Consequence view:" + error);
                }
            }, NetworkRequestPriority.High);

            TorneVik.Client.Services.NetworkService.QueueNetworkRequest(updateInventoryRequest);

            DomainEvents.Raise(new GameOverEvent { Game = _game });

            CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);

            _hasRaisedGameOver = true;
        }
    }

	/// <summary>
	/// With cellsOnly false and a game present, images are reloaded as well. In every case each
	/// cell is bound to the current game and its pending score cleared.
	/// </summary>
	protected virtual void RefreshGameBoard(bool cellsOnly = false)
	{
        if (!cellsOnly && _game != null)
        {
			LoadImages();
        }

		// Note that we can't just call RaisePropertyChanged(null) because the
		// items of the scoreboard are child view models, not properties of
		// this view model.
		for (int ii = 0; ii < Cells.Length; ii++)
		{
			Cells[ii].Game = _game;
			Cells[ii].ClearScore();
		}
	}

    public bool HasGame
    {
        get
        {
            return (_game != null);
        }
    }

    /// <summary>
    /// Sets each picture, frame and skin to a default first, so nothing from the previous opponent
    /// stays visible. It then starts loads that replace them as callbacks arrive. A non-null game
    /// with device and opponent players is required.
    /// </summary>
    protected virtual void LoadImages(bool isTutorial = false)
    {
        // Cleared so that RollOpponentDiceDefferred waits for the opponent skin load started
        // below.
        _hasLoadedOpponentDieSkin = false;

        _playerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_game.DevicePlayer.UserId);
        RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
        StartCoroutine(LoadPlayerProfilePicture(_game.DevicePlayer, (texture) =>
            {
                _playerProfilePicture = texture;
                RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
            }));

        _playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
        var vim = CommonServiceFactory.GetService<VanityItemManager>();
        // The equipped frame key is fetched first, and its sprite is loaded only when the key
        // arrives.
        StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", key =>
            {
                vim.LoadVanityFrameSpriteFromCommodityKey(key, (texture) =>
                {
                    _playerVanityFrame = texture;
                    RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
                });
            }));

        string commodityKey = CommonServiceFactory.GetService<VanityItemManager>().GetEquippedVanityItem("VanityDice").CommodityKey;
        StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(commodityKey, false, (textures) =>
        {
            // A sprite with an 8 by 8 texture is treated as a failed load, and the skin keeps its
            // previous sprites. The load still counts as finished, so code waiting on
            // _hasLoadedPlayerDieSkin proceeds.
            bool invalidTexture = false;
            foreach (Sprite t in textures)
            {
                if (t.texture.height == 8 && t.texture.width == 8)
                {
                    Debug.LogWarning("Failed to load texture " + t.texture.name + " so vanity dice won't be visible");
                    invalidTexture = true;
                    break;
                }
            }

            if (!invalidTexture && null != _dieSkin)
            {
                _dieSkin.SetSkin(textures);
            }

            _hasLoadedPlayerDieSkin = true;
        }));

        // if we don't set these images to defaults before loading from bundle, they might still be the images of the previous opponent
        if (!isTutorial) // keep tutorial oppent's pictures (from RefreshGameBoard) so android cache won't break
        {
            _opponentProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_game.OpponentPlayer.UserId);
            RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
            StartCoroutine(LoadPlayerProfilePicture(_game.OpponentPlayer, (texture) =>
                {
                    _opponentProfilePicture = texture;
                    RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
                }));

            _opponentVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
            RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);

            // Without an assigned holder, one with the default dice sprites is created, so the
            // opponent skin is usable before the bundle arrives.
            if (_opponentDieSkin == null)
            {
                _opponentDieSkin = new DieSkinHolder();
                _opponentDieSkin.SetSkin(CommonServiceFactory.GetService<StaticImages>().DefaultDiceSkinSprite);
            }

            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_game.OpponentPlayer.EquippedVanityItems, (texture) =>
                {
                    _opponentVanityFrame = texture;
                    RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
                });

            commodityKey = _game.OpponentPlayer.EquippedVanityItems.GetCommodityKeyForVanityDice();
            StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(commodityKey, true, (textures) =>
                {
                    // Same 8 by 8 check as for the player, with null checks on the sprite and
                    // texture. The loop keeps going after a match, but the result is the same.
                    bool invalidTexture = false;
                    foreach (Sprite t in textures)
                    {
                        var texture = t as Sprite;
                        if (texture != null && texture.texture != null && texture.texture.height == 8 && texture.texture.width == 8)
                        {
                            invalidTexture = true;
                        }
                    }

                    if (!invalidTexture && null != _opponentDieSkin)
                    {
                        _opponentDieSkin.SetSkin(textures);
                    }

                    _hasLoadedOpponentDieSkin = true;
                }));
        }
    }

	/// <summary>
	/// Pops to the main menu only when no turn is being submitted. An open five-of-a-kind overlay
	/// is told to keep playing in either case.
	/// </summary>
	public virtual void NavigateBack()
	{
		RaiseTrigger("HeaderButton", null);
		if (!_isSubmittingTurn)
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop(_views.MainMenu);
		}

		var fiveOfKindOverlayVM = GetComponentInChildren<FiveOfKindOverlayViewModel>();
		if (fiveOfKindOverlayVM != null && fiveOfKindOverlayVM.isActiveAndEnabled)
		{
			fiveOfKindOverlayVM.KeepPlaying();
		}
	}

    public bool ShowHelpDropDown
    {
		get
		{
			return _showHelpDropDown;
		}
	}

	/// <summary>
	/// A head-to-head opponent exists only for games that are not tournament, fast play or tree
	/// climb games, and whose second player has a user id other than -1 or that are local games.
	/// </summary>
	public bool HasOpponent
	{
		get
		{
            return _game != null && !_game.IsTournament && !_game.IsFastPlay && !_game.IsTreeClimb && _game.Player2 != null && (_game.Player2.UserId != -1 || _game.IsLocalGame());
		}
	}

    /// <summary>
    /// Holds a free die (held value 0) and frees a held one.
    /// </summary>
    public virtual void ToggleDieHeld(int index)
    {
        HoldDie(index, _heldDice[index] == 0);
    }

    /// <summary>
    /// Holding copies the current face into _heldDice. The die counts into _numDieUsed only once,
    /// and only after at least one roll this turn. Example, starting from 0: after the first roll,
    /// holding dice 0 and 1 makes it 2; the next roll adds 3 for the free dice, so those read
    /// RolledDice[5], [6] and [7].
    /// </summary>
    public virtual void HoldDie(int index, bool isHeld)
    {
        if (isHeld)
        {
            _heldDice[index] = _currentValues[index];
            if (_heldCountedDice[index] == false)
            {
                if (_currentRollSequenceNumber != -1)
                {
                    _numDieUsed++;
                }

                _heldCountedDice[index] = true;
            }
        }
        else
        {
            _heldDice[index] = 0;
            if (_heldCountedDice[index] == true)
            {
                if (_currentRollSequenceNumber != -1)
                {
                    _numDieUsed--;
                }

                _heldCountedDice[index] = false;
            }
        }

        // Fires Select0 to Select4 for the touched die, then a generic HoldDie trigger, then
        // publishes the new held pattern.
        RaiseTrigger("Select" + index.ToString(CultureInfo.InvariantCulture), null);
        RaiseTrigger("HoldDie", null);
        RaiseHeldDiceChanged();
    }

    /// <summary>
    /// Publishes which dice are held, taken as positions whose held value is above 0.
    /// </summary>
    protected virtual void RaiseHeldDiceChanged()
    {
        var isHeld = new bool[_heldDice.Length];
        for (var i = 0; i < _heldDice.Length; i++)
        {
            isHeld[i] = _heldDice[i] > 0;
        }

        DomainEvents.Raise(new PlayerHeldDiceChangedEvent { DiceHeld = isHeld, isTutorial = false });
    }

    /// <summary>
    /// Sets a face value without touching holds, counters or the cache.
    /// </summary>
    public virtual void SetValue(int index, int roll)
    {
        _currentValues[index] = roll;
    }

	/// <summary>
	/// Any change from true to false raises PlayedTurnEvent, carrying the turn number, whether the
	/// device player leads on score and the cell just scored. Each assignment also locks or unlocks
	/// navigation and re-raises roll and submit availability.
	/// </summary>
	public virtual bool IsSubmittingTurn
	{
		get
		{
			return _isSubmittingTurn;
		}

		protected set
		{
			if (_isSubmittingTurn && value == false)
			{
                // Example: with TurnCount 4, TurnsRemaining is 9, so TurnNumber is 13 - 9 + 1 = 5.
                var args = new PlayedTurnEvent
                {
                    TurnNumber = MaxTurns - TurnsRemaining + 1,
                    Game = Game
                };

				if (_game.DevicePlayer != null && _game.OpponentPlayer != null)
				{
					args.IsWinning = _game.DevicePlayer.Score > _game.OpponentPlayer.Score;
					args.ScoredCell = _scoredCell;
				}

				DomainEvents.Raise(args);
			}

			_isSubmittingTurn = value;
			IsNavigationLocked = value;
			RaisePropertyChanged("IsSubmittingTurn", IsSubmittingTurn);
			RaisePropertyChanged("CanRoll", CanRoll);
			RaisePropertyChanged("CanSubmit", CanSubmit);
		}
	}

	public virtual bool IsBonusRoll
    {
        get
        {
            return _isBonusRoll;
        }
    }

    /// <summary>
    /// Triple replays share the bonus roll flag. When do-over status exists, none may be left
    /// available either.
    /// </summary>
    public virtual bool UsedTripleReplay
    {
        get
        {
            if (_game == null || _game.DevicePlayer.DoOverStatus == null)
            {
                return UsedBonusRoll;
            }

            // Using the same usage tracking as bonus rolls, we don't 
            // differentiate between a triple replay or a bonus roll
            return UsedBonusRoll && _game.DevicePlayer.DoOverStatus.NumberAvailable == 0;
        }
    }

    /// <summary>
    /// True after the fourth roll (sequence 3), or after the third (sequence 2) when no bonus rolls
    /// are owned, because no further roll can be bought at that point.
    /// </summary>
    public virtual bool IsTripleReplayTurn
    {
        get
        {
            return _currentRollSequenceNumber == 3 || (!HaveBonusRolls && _currentRollSequenceNumber == 2);
        }
    }

    /// <summary>
    /// Needs do-over status, owned bonus rolls or a global free do-over, a triple replay turn, and
    /// at least one replay left both in the game and available.
    /// </summary>
    public bool ShowTripleReplayButton
    {
        get
        {
            var should = _game != null &&
                        _game.DevicePlayer.DoOverStatus != null &&
                        (HaveBonusRolls || _game.DevicePlayer.DoOverStatus.HasGlobalFreeDoOver) && // Always offer triple replay if global free is set
                        IsTripleReplayTurn &&
                        _game.DevicePlayer.DoOverStatus.NumberRemainingInGame >= 1 && 
                        _game.DevicePlayer.DoOverStatus.NumberAvailable > 0;
            return should;
        }
    }

    /// <summary>
    /// Bonus roll buttons and the triple replay button are mutually exclusive, with the triple
    /// replay taking precedence.
    /// </summary>
    public bool ShowBonusRollButtons
    {
        get
        {
            return HaveBonusRolls && !ShowTripleReplayButton;
        }
    }

    /// <summary>
    /// Shown when the player has neither bonus rolls nor a triple replay offer.
    /// </summary>
    public bool ShowNoRollsButtons
    {
        get
        {
            return !HaveBonusRolls && !ShowTripleReplayButton;
        }
    }

    /// <summary>
    /// Rolling needs no submit in progress, the device player's turn in an unfinished game, cached
    /// rolls loaded and no running roll animation.
    /// </summary>
    public virtual bool CanRoll
    {
        get
        {
            return !IsSubmittingTurn && IsGamePlayable && _loadedCachedRolls && !_waitingForPlayerRollAnim;
        }
    }

    /// <summary>
    /// Buying is offered at the bonus roll stage, before the fourth roll is used.
    /// </summary>
    public virtual bool OfferBuyBonusRolls
    {
        get
        {
            return IsBonusRoll && _currentRollSequenceNumber < 3;
        }
    }

    /// <summary>
    /// Submitting additionally needs a chosen scoring category.
    /// </summary>
    public virtual bool CanSubmit
	{
		get
		{
            return !IsSubmittingTurn && IsGamePlayable  && _scoreType != null;
		}
	}

	/// <summary>
	/// Board entries are -1 when unscored, so -1 or 0 both count as first, and only a positive
	/// stored score means one was already scored. Without board data it answers true.
	/// </summary>
	public virtual bool IsFirstFiveOfKind
	{
		get
		{
			var ret = true;
            if (_game != null && _game.DevicePlayer != null && _game.DevicePlayer.State != null && _game.DevicePlayer.State.GameBoard != null && _game.DevicePlayer.State.GameBoard.Length > 0)
            {
                ret = _game.DevicePlayer.State.GameBoard[(int)RollCategory.Yahtzee] <= 0;
            }
            return ret;
		}
	}

    public Sprite PlayerLevel
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_playerLevel);
        }
    }

    public int DevicePlayerLevelNumber
    {
        get
        {
            return _playerLevel;
        }
    }

    public Color DevicePlayerBadgeTitleColor
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_playerLevel);
        }
    }

    public virtual Sprite PlayerProfilePicture
    {
        get 
        { 
            return _playerProfilePicture;
        }
    }

    public virtual Sprite PlayerVanityFrame
    {
        get
        {
            return _playerVanityFrame;
        }
    }

    /// <summary>
    /// Prefers the logged-in user's name over the device player's display name.
    /// </summary>
    public virtual string PlayerName
    {
        get
        {
            if (_game == null)
            {
                return null;
            }
            UserService userService = CommonServiceFactory.GetService<UserService>();
            if (userService != null && userService.IsLoggedIn)
            {
                return userService.User.Name;
            }
            else
            {
                return _game.DevicePlayer.DisplayName;
            }
        }
    }

    public virtual bool IsPlayerTurn
    {
        get
        {
            // The turn belongs to the device when the current player id matches its user id and
            // the game is not over.
            return _game != null && _game.CurrentPlayerId == _game.DevicePlayer.UserId && !IsGameOver;
        }
    }

    public virtual bool IsGamePlayable
    {
        get
        {
            // Also requires no game-over date, even when IsGameOver is false.
            return _game != null && IsPlayerTurn && _game.GameOverDate == null;
        }
    }

    public virtual int TotalPlayerScore
    {
        get
        {
            return _game != null ? _game.DevicePlayer.Score : 0;
        }
    }

    public string OpponentName
    {
        get
        {
            if (_game == null)
            {
                return null;
            }

            return LocalizationManager.SwapSearchingText(_game.OpponentPlayer.Name);
        }
    }

    public string OpponentNameWithPresence
    {
        get
        {
            if (_game == null)
            {
                return null;
            }

            return LocalizationManager.SwapSearchingText(_game.OpponentPlayer.GetPresenceString() + _game.OpponentPlayer.Name);
        }
    }

    public virtual int OpponentUpperSubtotal
    {
        get
        {
            // Zero with no game or no opponent state. Otherwise it uses the subtotal counted
            // toward the upper bonus.
            if (_game == null)
            {
                return 0;
            }

            return _game.OpponentPlayer.State == null ? 0 : _game.OpponentPlayer.State.GetUpperScoreForBonus();
        }
    }

    /// <summary>
    /// A 35 point bonus needs an upper subtotal above 62. Example: 63 gives 35, while 62 gives 0.
    /// </summary>
    public virtual int OpponentUpperBonus
    {
        get
        {
            if (_game == null || _game.OpponentPlayer.State == null || _game.OpponentPlayer.State.GetUpperScoreForBonus() <= 62)
            {
                return 0;
            }

            return 35;
        }
    }

    /// <summary>
    /// Upper score plus the bonus, or 0 when there is no game or opponent state.
    /// </summary>
    public virtual int OpponentUpperTotal
    {
        get
        {
            if (_game == null || _game.OpponentPlayer.State == null)
            {
                return 0;
            }

            return _game.OpponentPlayer.State.GetUpperScore() + OpponentUpperBonus;
        }
    }

    public virtual int OpponentLowerTotal
    {
        get
        {
            if (_game == null || _game.OpponentPlayer.State == null)
            {
                return 0;
            }

            return _game.OpponentPlayer.State.GetLowerScore();
        }
    }

	public virtual int TotalOpponentScore
	{
		get
		{
			return _game != null ? _game.OpponentPlayer.Score : 0;
		}
	}

    public Sprite OpponentProfilePicture
    {
		get
		{
			return _opponentProfilePicture;
		}

        protected set
        {
            _opponentProfilePicture = value;
            RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
        }
	}

    public Sprite OpponentVanityFrame
    {
		get
		{
			return _opponentVanityFrame;
		}
	}

    /// <summary>
    /// Waits a second on the application-wide coroutine runner rather than this component, then
    /// opens chat only if this board is still the current top view and active.
    /// </summary>
    public void OpenChat()
    {
        MojoApplication.StartApplicationCoroutine(OpenChatDeferred());
    }

    IEnumerator OpenChatDeferred()
    {
        yield return new WaitForSeconds(1.0f);

        if (CommonServiceFactory.GetService<RootViewStack>().Current == this && this.gameObject.activeInHierarchy)
        {
            ChatButton();
        }
    }

    /// <summary>
    /// Clears the unread count, marks the game's messages read through GamesManager, then pushes
    /// the chat view bound to this game.
    /// </summary>
    public void ChatButton()
    {
        UnreadMessageCount = 0;
        _gamesManager.MarkMessagesRead(_game.GameId);
        _views.ChatView.Game = Game;
        CommonServiceFactory.GetService<RootViewStack>().Push(_views.ChatView);
    }

    public int UnreadMessageCount
	{
        get
        {
			return _unreadMessageCount;
        }

		// Re-raises the derived unread flag and text together with the count.
		set
		{
			_unreadMessageCount = value;
			RaisePropertyChanged("HasUnreadMessages", HasUnreadMessages);
			RaisePropertyChanged("UnreadMessages", UnreadMessages);
			RaisePropertyChanged("UnreadMessageCount", value);
		}
    }

    public bool HasUnreadMessages
    {
        get 
        {
        	return _unreadMessageCount > 0;
        }
    }

    public string UnreadMessages
    {
        get 
        {
        	return _unreadMessageCount.ToString();
        }
    }

    public bool ShowForfeitButton
    {
        get
        {
			return _game != null && HasOpponent && !_game.IsGameOver;
        }
    }

    /// <summary>
    /// Marks the turn as submitting so input is blocked while the forfeit request runs. Both
    /// callbacks release it, which raises PlayedTurnEvent through the setter. On success, a
    /// returned game replaces Game before the game-over event is raised.
    /// </summary>
    public void ForfeitButton()
    {
		RaiseTrigger("HeaderButton", null);

        if (_game.IsGameOver)
        {
			return;
        }

		// Disable actions while it is processing the resign action
		IsSubmittingTurn = true;

		_gamesManager.ForfeitGame(_game, (game) =>
            {
                if (game != null)
				{

                    Game = game;
				}

				RaisePropertyChanged(null, null);
	            RaiseGameOverEvent();
			IsSubmittingTurn = false;
            },
            () =>
			{
				IsSubmittingTurn = false;
			});
    }

    public void InfoButton()
    {
        RaiseTrigger("HeaderButton", null);
        RaiseMessageToChildViewModels("ToggleHelpDropDown", null); 
    }

    public void ShowChat()
    {      
    }

    /// <summary>
    /// Example: one your-turn game that is this game gives false, and one that is another game
    /// gives true. Two or more give true without checking ids.
    /// </summary>
    public bool HasOtherGames
    {
        get
        {
            var count = _gamesManager == null ? 0 : _gamesManager.YourTurnPVPGames.NullSafeCount();

			if (count == 0 || _game == null)
            {
                return false;
            }
            else if (count == 1)
            {
                foreach (var pvpGame in _gamesManager.YourTurnPVPGames)
                {
                    if (pvpGame.GameId == _game.GameId)
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// An empty sequence stands in when GamesManager is missing or the list is null.
    /// </summary>
    public virtual IEnumerable<GameInfoDto> YourTurnGames
    {
		get
		{
			if (_gamesManager == null)
			{
				return Enumerable.Empty<GameInfoDto>();
			}

			return _gamesManager.YourTurnPVPGames.NullSafeEnumerable();
		}
    }

    /// <summary>
    /// Promos show only while waiting on the opponent in an unfinished non-tournament game with no
    /// other game to play.
    /// </summary>
    public bool ShowPromos
    {
        get
        {
            return _game != null && !IsGamePlayable && !HasOtherGames && !IsTournament && !_game.IsGameOver;
        }
    }
    public bool ShowDMSPromo
    {
        get
        {
            return _towersManager != null && _towersManager.Towers.NullSafeEnumerable().Any(x => x.IsActive());
        }
    }
    public bool ShowDiceDuelsPromo
    {
        get
        {
            return _rankedPlayManager != null && _rankedPlayManager.ActiveSeason != null && _rankedPlayManager.ActiveSeason.Player.HasFreeAnte;
        }
    }

    public bool ShowTournamentPromo
    {
        get
        {
            return _tournamentManager != null && _tournamentManager.GetFreeDaily() != null;
        }
    }

    public bool ShowMatchOfTheDayPromo
    {
        get
        {
            return _suggestedUsersManager != null && _suggestedUsersManager.MatchOfTheDayUser != null;
        }
    }

    public bool ShowRematchPromo
    {
        get
        {
            return _suggestedUsersManager != null && _suggestedUsersManager.NonPromotedUsers.NullSafeCount() > 0;
        }
    }

    /// <summary>
    /// The counterpart of ShowPromos for when other your-turn games exist.
    /// </summary>
    public bool ShowNextGames
    {
        get
        {
            return _game != null && !IsGamePlayable && HasOtherGames && !IsTournament;
        }
    }

    /// <summary>
    /// Counts down from 13 as the device player's TurnCount grows. Without state it reports all 13.
    /// </summary>
    public virtual int TurnsRemaining
    {
        get
        {
            if (_game == null || _game.DevicePlayer.State == null)
            {
                return MaxTurns;
            }

            return MaxTurns - _game.DevicePlayer.State.TurnCount;
        }
    }

    public virtual string TurnsRemainingText
    {
        get
        {
            // Fills the localized template with the current TurnsRemaining value.
            return LocalizationManager.GetString("TurnsRemainingText", "~ turns left", "Turns remaining text shown on gameboard").LeanFormat(TurnsRemaining);
        }
    }

    /// <summary>
    /// Picks the banner text in order: a searching or no-moves message, a resignation, nothing for
    /// a remote game without last roll data, and finally the last mover with their play.
    /// </summary>
    public virtual string LastTurnPlayed
    {
        get
        {
            if (_game == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(_game.LastMove))
            {
                if (_game.Status == GameStatus.Searching)
                {
                    return LocalizationManager.GetString("FindingOpponent", "Currently finding you an opponent", "Detail text in game cells in the main menu");
                }

                return LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
            }

            // If the game was resigned, display it with a different message format
            if (_game.Status == GameStatus.Resigned)
            {
                // Whoever is not the current player is named. When the current player is not the
                // device player, the device player is shown.
                var opponentName = _game.CurrentPlayerId != _game.DevicePlayer.UserId ? _game.DevicePlayer.DisplayName : _game.OpponentPlayer.DisplayName;
                return String.Format(LocalizationManager.GetString("PlayerResigned", "{0} resigned!", "Shown on the gameboard banner to display if one of the players resigned"), opponentName);
            }

            // we don't want to block local games' last game play banner
            if (!_game.IsLocalGame() && _game.LastRoll == null)
            {
                return null;
            }

            var playerName = _game.CurrentPlayerId != _game.DevicePlayer.UserId ? _game.DevicePlayer.DisplayName : _game.OpponentPlayer.DisplayName;
            // Remote games describe the last roll as points plus the localized category name,
            // while local games show LastMove unchanged.
            var turnText = !_game.IsLocalGame() ? LocalizationManager.GetString("LastRollString", "~, ~", "String to show for last roll").LeanFormat(_game.LastRoll.Points, RollCategoryLocalizedNames.GetLocalizedName((RollCategory)_game.LastRoll.CategoryOrdinal)) : _game.LastMove;

            return String.Format(LocalizationManager.GetString("LastTurnPlayedText", "{0} played {1}", "Shown on the gameboard banner to display the last player's move"), playerName, turnText);
        }
    }

    public virtual int PlayerUpperSubtotal
    {
        get
        {
            if (_game == null || _game.DevicePlayer.State == null)
            {
                return 0;
            }

            return _game.DevicePlayer.State.GetUpperScoreForBonus();
        }
    }

    /// <summary>
    /// Same threshold as the opponent: an upper subtotal above 62 earns 35.
    /// </summary>
    public virtual int PlayerUpperBonus
    {
        get
        {
            if (_game == null || _game.DevicePlayer.State == null || _game.DevicePlayer.State.GetUpperScoreForBonus() <= 62)
            {
                return 0;
            }

            return 35;
        }
    }

    public virtual int PlayerUpperTotal
    {
        get
        {
            if (_game == null || _game.DevicePlayer.State == null)
            {
                return 0;
            }

            return _game.DevicePlayer.State.GetUpperScore() + PlayerUpperBonus;
        }
    }

    public virtual int PlayerLowerTotal
    {
        get
        {
            if (_game == null || _game.DevicePlayer.State == null)
            {
                return 0;
            }

            return _game.DevicePlayer.State.GetLowerScore();
        }
    }

    /// <summary>
    /// Empty for local games or without do-over status. Otherwise the button reads the triple
    /// replay label followed by either FREE or the cost with its currency sprite.
    /// </summary>
    public virtual string TripleReplayCost
    {
        get
        {
            string cost = string.Empty;

            if (_game != null && !_game.IsLocalGame() && _game.DevicePlayer.DoOverStatus != null)
            {
                var costStr = HasFreeTripleReplay ? LocalizationManager.GetString("FreeCaps", "FREE", "Shown as the cost on a button when the cost is free should be capitalized") : _game.DevicePlayer.DoOverStatus.Cost + CommodityStringHelper.GetSprite(_game.DevicePlayer.DoOverStatus.CostCommodityKey);
                cost = String.Format("{0} {1}", LocalizationManager.GetString("TripleReplay", "Triple Replay", "Triple Replay Button Text"), costStr);
            }

            return cost;
        }
    }

    /// <summary>
    /// Free when the cost is 0, a global free do-over is set, or free uses remain.
    /// </summary>
    public virtual bool HasFreeTripleReplay 
    {
        get
        {
            return _game != null && 
                !_game.IsLocalGame() &&
                _game.DevicePlayer.DoOverStatus != null && 
                (_game.DevicePlayer.DoOverStatus.Cost == 0 || _game.DevicePlayer.DoOverStatus.HasGlobalFreeDoOver || _game.DevicePlayer.DoOverStatus.FreeNumberAvailable > 0);
        }
    }

    /// <summary>
    /// Shows how much of the triple replay cost currency the player holds, or an empty string for
    /// local games, missing data or an unloaded inventory.
    /// </summary>
    public virtual string TripleReplayRollsRemaining
    {
        get
        {
			var numCommodity = string.Empty;

            var inventory = CommonServiceFactory.GetService<InventoryService>();
            if (_game != null && !_game.IsLocalGame() && _game.DevicePlayer.DoOverStatus != null && 
                !string.IsNullOrEmpty(_game.DevicePlayer.DoOverStatus.CostCommodityKey) && 
                inventory.Inventory != null)
			{
                var youHave = LocalizationManager.GetString("YouHave", "You have: ", "Shown as the message on the Triple Replay button showing how many bonus rolls are left.");
				youHave += inventory.Inventory.GetQuantity(_game.DevicePlayer.DoOverStatus.CostCommodityKey) + CommodityStringHelper.GetSprite(_game.DevicePlayer.DoOverStatus.CostCommodityKey);
                numCommodity = youHave;
			}

            return numCommodity;
        }
    }

    /// <summary>
    /// Example: sequence -1 gives "3", 0 gives "2" and 1 gives "1". At sequence 2 or more it shows
    /// FREE when the game grants bonus rolls, the owned bonus roll count when the inventory has
    /// any, and otherwise "0".
    /// </summary>
    public virtual string RollsRemaining
    {
		get
		{
            if (_game == null)
            {
                return null;
            }

            var inventory = CommonServiceFactory.GetService<InventoryService>();
            if (inventory.Inventory == null)
            {
                return _currentRollSequenceNumber <= 1 ? (2 - _currentRollSequenceNumber).ToString() : "0";
            }

            // use game rolls before prerolls
            int numBonusRolls = inventory.Inventory.GetQuantity("BonusRoll");
            // Game-granted bonus rolls are checked before the inventory, in the same order
            // RollLogic spends them.
            if (_game.DevicePlayer.GameBonusRollCount > 0)
            {
                return _currentRollSequenceNumber <= 1 ? string.Format("{0:D}", (2 - _currentRollSequenceNumber)) : LocalizationManager.GetString("FreeCaps", "FREE", "Shown as the cost on a button when the cost is free should be capitalized");
            }
            else if (numBonusRolls >= 1)
            {
                int count = _currentRollSequenceNumber <= 1 ? (2 - _currentRollSequenceNumber) : numBonusRolls;
                return string.Format("{0:D}", count);
            }
            else
            {
                return _currentRollSequenceNumber <= 1 ? (2 - _currentRollSequenceNumber).ToString() : "0";
            }
        }
    }
        
    /// <summary>
    /// Play is possible once at least one roll exists up to sequence 2, or on a triple replay turn
    /// with replays available.
    /// </summary>
    public virtual bool ShowPlayButton
    {
        get
        {
            if (_game == null)
            {
                return false;
            }

            return ((_currentRollSequenceNumber >= 0 && _currentRollSequenceNumber <= 2) || 
                (_game.DevicePlayer.DoOverStatus != null && IsTripleReplayTurn && _game.DevicePlayer.DoOverStatus.NumberAvailable > 0));
        }
    }
        
    public virtual bool UsedBonusRoll
    {
        get
        {
            return _usedTurnBonus;
        }
    }
    
    /// <summary>
    /// Game-granted bonus rolls count even when logged out. Inventory bonus rolls need a loaded
    /// inventory and a logged-in user.
    /// </summary>
    public virtual bool HaveBonusRolls
    {
        get
        {
            if (_game != null && _game.DevicePlayer.GameBonusRollCount > 0)
            {
                return true;
            }

            var inventory = CommonServiceFactory.GetService<InventoryService>();
            return (inventory.Inventory != null && Singleton<UserService>.Instance.IsLoggedIn && inventory.Inventory.GetQuantity("BonusRoll") > 0);
        }
    }
        
    /// <summary>
    /// Opens the storefront tagged with the Gameboard source, if the view exists.
    /// </summary>
    public virtual void BuyMoreRolls()
    {
        var w = CommonServiceFactory.GetService<Views>().StorefrontView;
        if (w != null)
        {
            w.Show("Gameboard");
        }
    }

    /// <summary>
    /// Every property is re-raised after the ad callback, whether or not a reward was granted.
    /// </summary>
    public virtual void WatchVideo()
    {
        CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll, delegate(bool rewarded)
        {
            RaiseAllPropertiesChanged();
        });
    }

    public bool HasScored
    {
		get
		{
			return _scoreType != null;
		}
	}
        
    /// <summary>
    /// Completion callback for a triple replay request. On failure it shows the
    /// insufficient-inventory screen with the shortfall (a cost of 3 with 1 held asks for 2), or
    /// else a retry alert. On success it plays the animation, drops cached rolls, rebuilds Game
    /// from the response to reset the turn, and blocks rolling for the animation.
    /// </summary>
    public virtual void OnSuccessfulTripleReplay(GameGetResponse gameResponse, Error error)
    {
        _isUsingTripleReplay = false;

        if (gameResponse == null || error != null)
        {
            int numCurrency = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(_game.DevicePlayer.DoOverStatus.CostCommodityKey);

            if (numCurrency < _game.DevicePlayer.DoOverStatus.Cost)
            {
                InsufficientInventoryViewModel.Show(_game.DevicePlayer.DoOverStatus.Cost - numCurrency, _game.DevicePlayer.DoOverStatus.CostCommodityKey, LocalizationManager.GetString("InsufficientTripleReplayCommodity", "use a Triple Replay!", "Shown as the action text when the user doesn't have enough inventory to use a Triple Replay"), "BonusRollStore");
            }
            else
            {
                DomainEvents.Raise(new AlertEvent
                {
                    Title = string.Empty,
                    Message = LocalizationManager.GetString("TripleReplayFailed", "Using Triple Replay failed. Please try again.", "This message is called when a user tries to use the Triple Replay feature but something goes wrong on the server call.")
                });
            }
        }
        else
        {
            ShowTripleReplay();

            _gamesManager.RemoveCachedGameRolls(gameResponse.Game.GameId);

            Game = new Game(gameResponse);
            ClearAllScores();
            RefreshAllProperties(false);
            RaisePropertyChanged(null, null);
            // Runs on the application-wide runner rather than on this component.
            MojoApplication.StartApplicationCoroutine(DisableRollsForTripleReplay());
        }
    }

    /// <summary>
    /// Blocks rolling for the triple replay animation's length, then re-enables it.
    /// </summary>
    IEnumerator DisableRollsForTripleReplay()
    {
        _waitingForPlayerRollAnim = true;
        RaisePropertyChanged("CanRoll", CanRoll);
        yield return new WaitForSeconds(_tripleReplayAnimationDuration);
        _waitingForPlayerRollAnim = false;
        RaisePropertyChanged("CanRoll", CanRoll);
    }

    protected virtual void RaiseBonusRollUsedEvent(bool isFree)
    {
        DomainEvents.Raise(new BonusRollUsedEvent {
            Game = _game,
            WasFree = isFree
        });
    }

    public virtual void Roll()
    {
        RollLogic();
    }

	/// <summary>
	/// Performs one roll of the free dice. It guards against repeats and exhausted rolls, spends a
	/// bonus roll for the fourth roll, fills _currentValues from RolledDice, records the roll in
	/// the client state history, auto-holds a five-of-a-kind, notifies the UI and caches a
	/// snapshot.
	/// </summary>
	public void RollLogic(bool isTutorial = false)
    {
        // A repeat tap during the animation is dropped before any state changes.
        if (_waitingForPlayerRollAnim)
        {
            return;
        }

        _showPlayerDice = true;
        RaisePropertyChanged("DevicePlayerHasRolled", DevicePlayerHasRolled);

        _waitingForPlayerRollAnim = true;
        RaisePropertyChanged("CanRoll", CanRoll);
        // The unblocking coroutine can only run on an active object, so otherwise the block is
        // lifted at once.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitForPlayerRollAnim());
        }
        else
        {
            _waitingForPlayerRollAnim = false;
            RaisePropertyChanged("CanRoll", CanRoll);
        }

        // Try to load the interstitial, which will be ready to play if the user rolls three times
        if (!_adsManager.IsInterstitialAdLoaded)
        {
            _adsManager.LoadInterstitial();
        }

        if (_currentRollSequenceNumber > 2) // max is 2, 3 is treated as a 2 too with extra kept dice (explodable dice)
        {
            return;
        }

		_scoreType = null;
		RaisePropertyChanged("HasScored", HasScored);
		
		// Rolling with all five dice held is refused with an alert. The test reads
		// _heldCountedDice rather than _heldDice.
		if (_heldCountedDice[0] && _heldCountedDice[1] && _heldCountedDice[2] && _heldCountedDice[3] && _heldCountedDice[4])
		{
			DomainEvents.Raise(new AlertEvent
			{
				Title = string.Empty,
				Message = LocalizationManager.GetString("TurnWithAllHeld", "You cannot roll with all dice selected!", "This message is called when a user tries roll when they have all 5 dice held")
			});
			
			return;
		}

        _hasYahtzeeBonus = false;

        // The roll that takes the sequence from 2 to 3 is paid for. A game-granted bonus roll is
        // used free, otherwise one BonusRoll is taken from the local inventory, and otherwise
        // nothing happens. Without inventory data the roll proceeds and is only marked as a bonus
        // roll.
        if (_currentRollSequenceNumber > 1) // do this only for 3rd roll, 2nd roll is free
        {
            var inventory = CommonServiceFactory.GetService<InventoryService>();
            if (inventory.Inventory != null)
            {
                if (_game.DevicePlayer.GameBonusRollCount > 0)
                {
					_usedBonusRoll = true;
                    RaiseBonusRollUsedEvent(true);
                }
                else if (inventory.Inventory.GetQuantity("BonusRoll") > 0)
                {
					_usedBonusRoll = true;
                    CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally("BonusRoll", -1);
                    RaiseBonusRollUsedEvent(false);
                }
                else
                {
                    return;
                }
            }
            else
            {
                _usedBonusRoll = true;
            }
        }

        // After the increment, 3 marks the turn bonus as used and 2 flags the bonus roll stage.
        // Outside tutorial and local games, both start the matching new-user prompt.
        _currentRollSequenceNumber++;
        if (_currentRollSequenceNumber > 2)
        {
            _usedTurnBonus = true;

            // NUX callback for use bonus rolls.
            if (!isTutorial && !_game.IsLocalGame())
            {
                NewUserExperienceManager.StartPostBonusRollNUX();
            }
        }
        else if (_currentRollSequenceNumber == 2)
        {
            _isBonusRoll = true;

            // NUX callback for use bonus rolls.
            if (!isTutorial && !_game.IsLocalGame())
            {
                NewUserExperienceManager.StartBonusRollNUX();
            }
        }

        /*
         * heldDice array is not managed normally. UI side of the game controls what is in the heldDice array. 
         * When end device pressed, and clicks on heldDice[i], the heldDice[i] stores the value of the die to keep.
         * 
         * Map from heldDice array to state/currTurn array.
         * state/currTurn array stores '0' for normal dice, actual value for held dice.
         */
        // not first roll
        for (int k = 0; k < _heldDice.Length; k++)
        {
            // From the second roll on, every free die advances _numDieUsed before values are read,
            // so this roll's free dice start after all values already consumed.
            if (_currentRollSequenceNumber > 0)
            {
                if (_heldDice[k] == 0)
                {
                    _numDieUsed++;
                }
            }
        }

		// Missing client state is created with an unscored board (-1 in all 13 slots), all dice
		// set to roll and an empty history. Missing parts of existing state are filled the same
		// way below.
		var cs = _game.DevicePlayer.State;
				
		if (cs == null)
		{
			cs = new ClientGameState();
			_game.DevicePlayer.State = cs;
            cs.GameBoard = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
			cs.CurrentTurn = new int[NumDice];
			cs.RollDice = new bool[] { true, true, true, true, true };
			cs.Rolls = new List<List<Roll>>();
		}

        if (cs.GameBoard == null) {
            cs.GameBoard = new int[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
        }

        if (cs.CurrentTurn == null) {
            cs.CurrentTurn = new int[NumDice];
        }

        if (cs.RollDice == null) {
            cs.RollDice = new bool[]{true, true, true, true, true};
        }

        // The roll history restarts on the first roll of a turn.
        if (cs.Rolls == null || _currentRollSequenceNumber == 0) {
            cs.Rolls = new List<List<Roll>>();
        }

        if (_currentRollSequenceNumber == -1) {
            for (int k = 0; k < NumDice; k++) {
                _currentValues[k] = 0;
            }
        } else {
            int index = 0;

            // Free dice read consecutive RolledDice entries starting at _numDieUsed, and held dice
            // keep their held value. Example: with _numDieUsed at 5 and dice 1 and 3 free, die 1
            // gets RolledDice[5] and die 3 gets RolledDice[6].
            for (int j = 0; j < NumDice; j++) {
                if (_heldDice[j] == 0) {
                    _currentValues[j] = _game.DevicePlayer.RolledDice[_numDieUsed + index];
                    index++;
                } else {
                    _currentValues[j] = _heldDice[j];
                }
            }
        }
        
        for (int k = 0; k < _currentValues.Length; k++) {
            cs.CurrentTurn[k] = _currentValues[k];
        }

        // Each new roll is stored with every die marked kept, and the step below then unmarks dice
        // of the previous roll.
        var newRoll = new List<Roll>(NumDice);
        for (var j = 0; j < NumDice; j++)
        {
            newRoll.Add(new Roll() { Die = _currentValues[j], Kept = true });
        }
        cs.Rolls.Add(newRoll);

        // Each previous die with a face value is compared with _heldDice at the same position. Any
        // mismatch, including a die that is now free, marks it as not kept.
        if (cs.Rolls.Count > 1)
        {
            List<Roll> lastRoll = cs.Rolls[cs.Rolls.Count - 2];
            int index = 0;
            foreach (var item in lastRoll)
            {
                if (item.Die > 0)
                {
                    if (_heldDice[index] != item.Die)
                    {
                        item.Kept = false;
                    }
                    index++;
                }
            }
        }

        cs.Move = cs.Move = cs.Move + 1;

        // The history is copied into a jagged array that replaces the device player's Rolls.
        var rolls = new Roll[cs.Rolls.Count][];
        for (var i = 0; i < rolls.Length; i++)
        {
            rolls[i] = cs.Rolls[i].ToArray();
        }

        _game.DevicePlayer.Rolls = rolls;

		RefreshGameBoard(true);
        
        // Five equal nonzero dice hold all dice automatically, unless the five-of-a-kind category
        // was scored as 0. If that category already has a positive score, the 50 point bonus is
        // flagged for PlayDice. Both paths raise the same trigger.
        if ((_currentValues[0] > 0) && (_currentValues[0] == _currentValues[1]) && (_currentValues[1] == _currentValues[2]) && (_currentValues[2] == _currentValues[3]) && (_currentValues[3] == _currentValues[4])
                && _game.DevicePlayer.State.GameBoard[(int)RollCategory.Yahtzee] != 0) {

            HoldDie(0, true);
            HoldDie(1, true);
            HoldDie(2, true);
            HoldDie(3, true);
            HoldDie(4, true);
            // Reset after the holds so every die counts as held and counted, whatever HoldDie did
            // before.
            _heldCountedDice = new bool[NumDice] { true, true, true, true, true };

            if (!IsFirstFiveOfKind)
            {
                _hasYahtzeeBonus = true;
                RaiseTrigger("RolledFirstYahtzee", null);
            }
            else
            {
                RaiseTrigger("RolledFirstYahtzee", null);
            }
        }

        UpdateRollPlayAnimationState(true);
        RaisePropertyChanged(null, null);

        // The animated path: SkipRollAnimation and SkipAnimation are both false here, unlike the
        // restore paths.
        DomainEvents.Raise(new PlayerRollsSkipAnimEvent { SkipRollAnimation = false, HeldDice = _heldDice, GameID = Game.GameId });

        RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent()
        {
            IsDevicePlayer = true,
            Game = _game,
            DieSkin = _dieSkin,
            Rolls = _currentValues,
            SkipAnimation = false,
        });

        RaiseTrigger("DevicePlayerRolled", null);

        // Copies are cached so later holds and rolls cannot change the stored snapshot through
        // shared arrays.
        var dupHeldDice = new int[_heldDice.Length];
        _heldDice.CopyTo(dupHeldDice, 0);

        var dupCurrValues = new int[_currentValues.Length];
        _currentValues.CopyTo(dupCurrValues, 0);

        var dupHeldCount = new bool[_heldCountedDice.Length];
        _heldCountedDice.CopyTo(dupHeldCount, 0);

        var gameRollData = new GameRollData(_universalGameID, _currentRollSequenceNumber, _usedBonusRoll, _game.DevicePlayer, dupHeldDice, dupCurrValues,
                                            dupHeldCount, _numDieUsed);
        _gamesManager.UpdateCachedGameRolls(gameRollData);
    }

    /// <summary>
    /// A coroutine on this object stops when the object is deactivated, so WaitForPlayerRollAnim
    /// could not clear the block itself.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (_waitingForPlayerRollAnim)
        {
            _waitingForPlayerRollAnim = false; // paranoia failsafe, see BGCURRENT-5923, Fixed in BGCURRENT-5624
            RaisePropertyChanged("CanRoll", CanRoll);
        }
    }

    /// <summary>
    /// Clears the roll block after the configured animation time.
    /// </summary>
    protected IEnumerator WaitForPlayerRollAnim()
    {
        yield return new WaitForSeconds(_dieRollAnimationDuration);
        _waitingForPlayerRollAnim = false;
        RaisePropertyChanged("CanRoll", CanRoll);
    }

    /// <summary>
    /// Callback from GamesManager.GetGameRollsData. A null result just enables rolling. A result
    /// for the current game restores the sequence, bonus flags, dice arrays, the used-dice offset
    /// and, when present, the player's rolls and state. A result for another game is ignored, but
    /// the rest still runs.
    /// </summary>
    public void LoadGameRollData(GameRollData gameRollData)
    {
        if (gameRollData == null)
        {
            _loadedCachedRolls = true;
            RaisePropertyChanged("CanRoll", CanRoll);
            return;
        }

        if (gameRollData.gameId == _universalGameID)
        {
            _currentRollSequenceNumber = gameRollData.currentRollSequence;
            _usedBonusRoll = gameRollData.didUseBonusRoll;
            if (_usedBonusRoll)
            {
                _usedTurnBonus = true;
            }
            
            // A restored sequence of 2 or 3 means the bonus roll stage was reached.
            if (_currentRollSequenceNumber > 1)
            {
                _isBonusRoll = true;
            }

            gameRollData.currentValues.CopyTo(_currentValues, 0);
            gameRollData.heldDice.CopyTo(_heldDice, 0);
            gameRollData.heldCountedDice.CopyTo(_heldCountedDice, 0);
            _numDieUsed = gameRollData.numDieUsed;

            if (gameRollData.player != null)
            {
                _game.DevicePlayer.Rolls = gameRollData.player.Rolls;
                _game.DevicePlayer.State = gameRollData.player.State;
            }
        }
            
        // make sure first Yahtzee is asked when restoring game in middle of a roll
        if (_currentValues[0] > 0 && (_currentValues[0] == _currentValues[1]) && (_currentValues[1] == _currentValues[2]) && (_currentValues[2] == _currentValues[3]) && (_currentValues[3] == _currentValues[4])
            && !IsFirstFiveOfKind && _game.DevicePlayer.State.GameBoard[(int)RollCategory.Yahtzee] != 0)
        {
            _hasYahtzeeBonus = true;
        }

        UpdateRollPlayAnimationState(true);
        RaisePropertyChanged(null, null);

        // A restored roll is shown without animation, so the dice appear as they were left.
        if (DevicePlayerHasRolled)
        {
            DomainEvents.Raise(new PlayerRollsSkipAnimEvent { SkipRollAnimation = true, HeldDice = _heldDice, GameID = Game.GameId });

            RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent()
            {
                IsDevicePlayer = true,
                Game = _game,
                DieSkin = _dieSkin,
                Rolls = _currentValues,
                SkipAnimation = true
            });
        }

        _loadedCachedRolls = true;
        RaisePropertyChanged("CanRoll", CanRoll);

        return;
    }

    /// <summary>
    /// Delays the button state update by the given seconds, as used by UpdatePlayerDice.
    /// </summary>
    protected IEnumerator UpdateRollPlayAnimationStateDeferred(float delay, bool useTransitions = true)
    {
        yield return new WaitForSeconds(delay);
        UpdateRollPlayAnimationState(useTransitions);
    }

    /// <summary>
    /// Chooses the roll/play button state from the roll sequence. At 3 it shows triple replay or
    /// play; at 2 the options depend on bonus use, local play, owned rolls, offers and free
    /// replays; otherwise it shows roll with play, or roll only before the first roll. Example: at
    /// 2 with no bonus used, a remote game, nothing owned, no replay button and a video ready, the
    /// state is BuyWatch.
    /// </summary>
    protected void UpdateRollPlayAnimationState(bool useTransitions = true)
    {
        if (_rollPlayAnimationVM != null)
        {
            if (_currentRollSequenceNumber == 3)
            {
                if (ShowTripleReplayButton && !_game.IsLocalGame() && !UsedTripleReplay)
                {
                    _rollPlayAnimationVM.SetState("TripleReplay", useTransitions);
                }
                else
                {
                    _rollPlayAnimationVM.SetState("PlayFull", useTransitions);
                }
            }
            else if (_currentRollSequenceNumber == 2)
            {
                if (_usedBonusRoll || _game.IsLocalGame())
                {
                    _rollPlayAnimationVM.SetState("PlayFull", useTransitions);
                }
                else if (ShowNoRollsButtons)
                {
                    if (OfferBuyBonusRolls && IsIncentivizedVideoAvailable)
                    {
                        _rollPlayAnimationVM.SetState("BuyWatch", useTransitions);
                    }
                    else if (OfferBuyBonusRolls)
                    {
                        _rollPlayAnimationVM.SetState("BuyPlay", useTransitions);
                    }
                    else
                    {
                        _rollPlayAnimationVM.SetState("PlayFull", useTransitions);
                    }
                }
                else if (!HaveBonusRolls && HasFreeTripleReplay)
                {
                    _rollPlayAnimationVM.SetState("TripleReplay", useTransitions);
                }
                else
                {
                    _rollPlayAnimationVM.SetState("BonusRoll", useTransitions);
                }
            }
            else if (_currentRollSequenceNumber >= 0)
            {
                _rollPlayAnimationVM.SetState("RollPlay", useTransitions);
            }
            else if (_currentRollSequenceNumber < 0)
            {
                // Before the first roll (sequence -1) only the full roll state applies.
                _rollPlayAnimationVM.SetState("RollFull", useTransitions);
            }
        }
    }

	/// <summary>
	/// Does nothing for a null player or an empty medium picture URL, so the default set by the
	/// caller stays.
	/// </summary>
	protected virtual IEnumerator LoadPlayerProfilePicture(PlayerDto player, Action<Sprite> handler)
	{
		if (player != null && !String.IsNullOrEmpty(player.PictureUrlMedium))
        {
            yield return StartCoroutine(CommonServiceFactory.GetService<Dice.Client.TextureManager>().GetSprite(player.PictureUrlMedium, true, sprite => handler(sprite)));
        }
	}

	/// <summary>
	/// Without cellsOnly it also updates the roll button state and raises every property. Each cell
	/// is then bound to the current game and refreshed.
	/// </summary>
	protected virtual void RefreshAllProperties(bool cellsOnly = false)
	{
		if (!cellsOnly)
		{
			UpdateRollPlayAnimationState();
			// Note that we can't just call RaisePropertyChanged(null) because the
			// items of the scoreboard are child view models, not properties of
			// this view model.
			RaisePropertyChanged(null, null);
		}

		for (int ii = 0; ii < Cells.Length; ii++)
		{
			Cells[ii].Game = _game;
			Cells[ii].RefreshAllProperties();
		}
	}

	/// <summary>
	/// Rebinds each cell to the current game before clearing its pending score.
	/// </summary>
	public virtual void ClearAllScores()
	{
		for (int ii = 0; ii < Cells.Length; ii++)
		{
			Cells[ii].Game = _game;
			Cells[ii].ClearScore();
		}
	}
	
	/// <summary>
	/// Clears only the opponent side of each cell, without rebinding.
	/// </summary>
	public virtual void ClearAllOppScores()
	{
		for (int ii = 0; ii < Cells.Length; ii++)
		{
			Cells[ii].ClearOppScore();
		}
	}

    /// <summary>
    /// Example: five 3s scored as Threes after an earlier five-of-a-kind already scored gives 15
    /// from the judge plus the 50 bonus, so 65.
    /// </summary>
    public virtual int PlayDice(RollCategory category)
	{
		_scoreType = category;
		RaisePropertyChanged("HasScored", HasScored);
		RaisePropertyChanged("CanSubmit", CanSubmit);

        int yahtzeeScore = _hasYahtzeeBonus ? 50 : 0;
		
		// Judges also set _scoreType and _score. PlayDice then replaces _score with the value
		// including the bonus.
		_score = _categoryJudges[category]();
        _score += yahtzeeScore;

		return _score;
	}

	/// <summary>
	/// Sums dice equal to number; for example [3,3,5,3,1] scored for 3 gives 9. The category cast
	/// assumes Ones to Sixes are enum values 0 to 5.
	/// </summary>
	protected virtual int ScoreTop(int number)
	{
		var score = 0;
		foreach (var v in _currentValues)
		{
			if (v == number)
			{
				score += v;
			}
		}

        _scoreType = (RollCategory)(number - 1);
		_score = score;

		return score;
	}

	/// <summary>
	/// After sorting, any three equal dice sit in positions 0 to 2, 1 to 3 or 2 to 4, and a match
	/// scores the sum of all five. Example: [6,3,2,3,3] sorts to [2,3,3,3,6] and scores 17.
	/// </summary>
	protected virtual int ScoreThreeOfAKind()
	{
		var ret = 0;
		var dice = new int[] { _currentValues[0], _currentValues[1], _currentValues[2], _currentValues[3], _currentValues[4] };
		var sum = dice[0] + dice[1] + dice[2] + dice[3] + dice[4];
		Array.Sort(dice);

		if (dice[0] == dice[1] && dice[1] == dice[2])
		{
			ret = sum;
		}
		else if (dice[1] == dice[2] && dice[2] == dice[3])
		{
			ret = sum;
		}
		else if (dice[2] == dice[3] && dice[3] == dice[4])
		{
			ret = sum;
		}

		_scoreType = RollCategory.ThreeOfAKind;
		_score = ret;

		return ret;
	}

    /// <summary>
    /// After sorting, four equal dice sit in positions 0 to 3 or 1 to 4. Example: [5,5,2,5,5] sorts
    /// to [2,5,5,5,5] and scores 22.
    /// </summary>
    protected virtual int ScoreFourOfAKind()
    {
        var ret = 0;
        var dice = new int[] { _currentValues[0], _currentValues[1], _currentValues[2], _currentValues[3], _currentValues[4] };
        var sum = dice[0] + dice[1] + dice[2] + dice[3] + dice[4];
        Array.Sort(dice);
		
        if (dice[0] == dice[1] && dice[1] == dice[2] && dice[2] == dice[3])
        {
            ret = sum;
        }
		else if (dice[1] == dice[2] && dice[2] == dice[3] && dice[3] == dice[4])
		{
			ret = sum;
		}

		_scoreType = RollCategory.FourOfAKind;
		_score = ret;

		return ret;
    }

    /// <summary>
    /// Scores 50 for five equal faces and 0 otherwise. An unrolled first die (0) scores 0 at once.
    /// </summary>
    protected virtual int ScoreFiveOfAKind()
    {
        var score = 0;
        if (_currentValues[0] == 0)
        {
            return score;
        }

        if ((_currentValues[0] == _currentValues[1]) && (_currentValues[1] == _currentValues[2]) && (_currentValues[2] == _currentValues[3]) && (_currentValues[3] == _currentValues[4]))
        {
            score = 50;
        }

		_scoreType = RollCategory.Yahtzee;
        _score = score;

        return score;
    }

    /// <summary>
    /// A pair and a triple in either sorted order score 25. The dice[0] != dice[3] test rules out
    /// five equal dice, so [4,4,4,4,4] scores 0 here.
    /// </summary>
    protected virtual int ScoreFullHouse()
    {
        var score = 0;
        var dice = new int[] { _currentValues[0], _currentValues[1], _currentValues[2], _currentValues[3], _currentValues[4] };
        Array.Sort(dice);

        if ((dice[0] == dice[1]) && (dice[2] == dice[3]) && (dice[3] == dice[4]) && (dice[0] != dice[3]))
        {
            score = 25;
        }
        else if ((dice[0] == dice[1]) && (dice[1] == dice[2]) && (dice[3] == dice[4]) && (dice[0] != dice[3]))
        {
            score = 25;
        }

        _scoreType = RollCategory.FullHouse;
        _score = score;

        return score;
    }

    /// <summary>
    /// Each duplicate is moved to the end of the sorted dice, then the first four or last four are
    /// checked for a run. Example: [1,2,2,3,4] becomes [1,2,3,4,2], the first four form 1 to 4, and
    /// it scores 30.
    /// </summary>
    protected virtual int ScoreSmallStraight()
    {
        var score = 0;
        var dice = new int[] { _currentValues[0], _currentValues[1], _currentValues[2], _currentValues[3], _currentValues[4] };
        Array.Sort(dice);
		
        for (int i = 0; i < 4; i++)
        {
            var current = 0;
            if (dice[i] == dice[i + 1])
            {
                current = dice[i];
                for (var j = i; j < 4; j++)
                {
                    dice[j] = dice[j + 1];
                }
                dice[4] = current;
            }
        }

        if ((dice[0] + 1 == dice[1]) && (dice[1] + 1 == dice[2]) && (dice[2] + 1 == dice[3]))
        {
            score = 30;
        }

		else if ((dice[1] + 1 == dice[2]) && (dice[2] + 1 == dice[3]) && (dice[3] + 1 == dice[4]))
		{
			score = 30;
		}

        _scoreType = RollCategory.SmallStraight;
		_score = score;

        return score;
    }

    /// <summary>
    /// Five consecutive sorted values, either 1 to 5 or 2 to 6, score 40.
    /// </summary>
    protected virtual int ScoreLargeStraight()
    {
        var score = 0;
        var dice = new int[] { _currentValues[0], _currentValues[1], _currentValues[2], _currentValues[3], _currentValues[4] };
        Array.Sort(dice);

        if ((dice[0] + 1 == dice[1]) && (dice[1] + 1 == dice[2]) && (dice[2] + 1 == dice[3]) && (dice[3] + 1 == dice[4]))
        {
            score = 40;
        }

        _scoreType = RollCategory.LargeStraight;
        _score = score;

        return score;
    }

    /// <summary>
    /// The sum of all faces; unrolled dice add 0.
    /// </summary>
    protected virtual int ScoreChance()
    {
        var score = 0;
        foreach (var v in _currentValues)
        {
            score += v;
        }

        _scoreType = RollCategory.Chance;
        _score = score;

        return score;
    }

    /// <summary>
    /// Needs the bonus roll stage before the fourth roll, plus an incentivized ad ready for the
    /// bonus roll context.
    /// </summary>
    public bool IsIncentivizedVideoAvailable
    {
        get 
        {
            return IsBonusRoll && _currentRollSequenceNumber < 3 && CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll);
        }
    }

    /// <summary>
    /// The label offers one free bonus roll when an ad is ready, and otherwise says none are
    /// available.
    /// </summary>
    public virtual string WatchVideoLabel
    {
		get
		{
            var adsManager = CommonServiceFactory.GetService<AdsManager>();
            if (adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll))
			{ 
				return string.Format(LocalizationManager.GetString("WatchInventivizedForRoll", "Watch Video\nFor {0:n0} Free {1}", "The watch video button label on the gameboard"), 1, CommodityStringHelper.GetSprite("BonusRoll"));
			}
			else
			{
				return LocalizationManager.GetString("NoInventivizedVideosAvailable", "No videos available right now", "Shown when no incentivized ads are ready to be shown");
			}
        }
    }

    /// <summary>
    /// Large screens, tournaments and fast play games show two columns, which
    /// GameBoardFontSizeState maps to the smaller font.
    /// </summary>
    public bool DoesGameBoardDisplayDoubleColumns
    { 
        get
        {
            return CommonServiceFactory.GetService<ScreenManager>().IsLargeScreen || (_game != null && (_game.IsTournament || _game.IsFastPlay));
        }
    }

    public string GameBoardFontSizeState
    {
        get
        {
			return DoesGameBoardDisplayDoubleColumns ? "Small" : "Medium";
        }
    }

    public virtual void SubmitTurn()
    {
        ScoreTurn();
    }

    /// <summary>
    /// Locks input first, and refuses with an alert when no category is chosen. Otherwise it drops
    /// the cached roll snapshot outside the tutorial and animates the first cell with a pending
    /// score, which remote games also remember as _scoredCell for PlayedTurnEvent.
    /// </summary>
    public void ScoreTurn(bool isTutorial = false)
    {
		IsSubmittingTurn = true;

        if (_scoreType == null)
        {
			DomainEvents.Raise(new AlertEvent
			{
				Title = string.Empty,
				Message = LocalizationManager.GetString("TurnWithNoScore", "Tap on a score combination on the scoreboard before playing your dice", "This message is called when a user tries to submit their turn without playing any die.")
			});
			
			IsSubmittingTurn = false;
			return;
        }

        if (!isTutorial)
        {
            _gamesManager.RemoveCachedGameRolls(_universalGameID);
        }

        // Reads the cached _cells field directly, so it relies on Cells having been read before.
        // Only the first pending cell is handled.
        for (int i = 0; i < _cells.Length; i++)
        {
            var pendingScore = _cells[i];
            if (pendingScore.HasPendingScore)
            {
				if (!_game.IsLocalGame())
				{
					_scoredCell = pendingScore;
				}
				
				if (!IsTournament)
				{
	                pendingScore.BeginScrollTo(0.1f);
				}

                if (this.gameObject.activeInHierarchy)
                {
                    if (isTutorial)
                    {
                        RaiseTrigger("DevicePlayerSubmittedTurn", pendingScore.ScoreTargetTransform);
                    }
                    else
                    {
                        // Outside the tutorial, the trigger fires 0.2 seconds later through
                        // DelayForSubmitTurnEffect, which also hides the player's dice.
                        StartCoroutine(DelayForSubmitTurnEffect(0.2f, pendingScore));
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Hides the player's dice before firing the submit trigger toward the cell's score target.
    /// </summary>
    protected IEnumerator DelayForSubmitTurnEffect(float delay, GameBoardCellViewModel cell)
    {
        yield return new WaitForSeconds(delay);
        _showPlayerDice = false;
        RaisePropertyChanged("DevicePlayerHasRolled", DevicePlayerHasRolled);
        RaiseTrigger("DevicePlayerSubmittedTurn", cell.ScoreTargetTransform);
    }

    /// <summary>
    /// The cell index is the category's enum value. Out-of-range or missing cells are skipped.
    /// </summary>
    public virtual void ScrollToScore(RollCategory scoreCategory)
    {
        var sectionIndex = (int)scoreCategory;
        if (sectionIndex < Cells.Length && Cells[sectionIndex] != null)
        {
            Cells[sectionIndex].BeginScrollTo(1.0f);
        }
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "yahtzee", Description = "Make the next roll be 5 of a kind")]
    public void MakeNextRollYahtzee()
    {
        MakeNextRollYahtzee(4);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "custom_yahtzee", Description = "Make the next roll be 5 of a kind for whatever value you want")]
    public void MakeNextRollYahtzee(int value)
    {
        for (int i = 0; i < _game.DevicePlayer.RolledDice.Length; ++i)
        {
            _game.DevicePlayer.RolledDice[i] = value;
        }
        _disableRollValidation = true;
        Debug.LogFormat("Yahtzee of {0}s locked & loaded", value);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "custom_roll", Description = "Customize the next roll to have any combination of dice you want")]
    public void CustomizeNextRoll(string diceForNextTurn)
    {
        int[] diceInt = new int[NumDice];
        bool invalidDice = false;
        if (diceForNextTurn.Length == NumDice)
        {
            try
            {
                for (int i = 0; i < diceForNextTurn.Length; ++i)
                {
                    diceInt[i] = int.Parse(diceForNextTurn[i].ToString());
                    if (diceInt[i] < 1 || diceInt[i] > 6)
                    {
                        invalidDice = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                invalidDice = true;
            }
        }
        else
        {
            invalidDice = true;
        }
        

        if (!invalidDice)
        {
            for (int i = 0; i < _game.DevicePlayer.RolledDice.Length; ++i)
            {
                _game.DevicePlayer.RolledDice[i] = diceInt[i % 5];
            }
            _disableRollValidation = true;
            Debug.LogFormat("Custom roll of {0} locked & loaded", diceForNextTurn);
        }
        else
        {
            Debug.LogWarning("Please provide 5 numbers ranging from 1 to 6 (no spaces)");
        }
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "loggameinfo", Description = "logs game Id, player IDs, and player Names to the console")]
    public void LogGameInfo()
    {
        string message = string.Empty;
        message += "GameId:" + _universalGameID + "\n";
        message += "Player1Id:" + _game.Player1.UserId + "\n";
        message += "Player1Name:" + _game.Player1.Name + "\n";
        message += "Player2Id:" + _game.Player2.UserId + "\n";
        message += "Player2Name:" + _game.Player2.Name + "\n";
        Debug.Log(message);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "downloadgame", Description = "Force a fresh download of the current game as if a push turn update had been received")]
    public void ForceDownloadGame()
    {
        GamesManager gm = CommonServiceFactory.GetService<GamesManager>();
        gm.DownloadGame(_game.GameId, delegate(Error err, Game newGame)
        {
            return;
        });
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "showtriplereplay", Description = "Show the triple replay animation. Does NOT actually use a triple replay, just for display.")]
    public void ShowTripleReplay()
    {
        RaiseTrigger("TripleReplay", null);
    }
}
