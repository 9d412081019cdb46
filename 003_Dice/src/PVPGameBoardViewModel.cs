/*
 * View model for the player-versus-player dice gameboard, built on the base gameboard and adding
 * local games, ranked turn time limits, a wagering chat bubble and a challenge-accept dialog.
 * Assigning Game derives the local, wagering and ranked flags and may raise the challenge dialog.
 * A turn goes from Roll to SubmitTurn, which writes the move into the device player's client
 * state. A local game then finishes the turn on the device, either right away or after a delay
 * coroutine; any other game is sent to the games manager, and the local state is rolled back if
 * that fails. HandleSegueComplete runs each time the board comes into view and handles segue
 * enabling, ranked auto-forfeit, the FTUE check and daily achievement toasts.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using Opencoding.CommandHandlerSystem;

public class PVPGameBoardViewModel : BaseGameBoardViewModel
{
    /// <summary>
    /// PlayerPrefs key for a comma-separated list of game ids whose challenge dialog has already
    /// been shown. HasSeenConfirmationForGame reads it and MarkGameShownConfirmation writes it.
    /// </summary>
    private const string gameIdsShownConfirmationKey = "Cymetec.GameIdsShownConfirmation";

    /// <summary>
    /// Set by the Game setter and PrepareLocalGame and cleared in OnDisable. It switches
    /// HaveBonusRolls, PlayerName, TurnsRemaining, OpenPlayerStats and the end of SubmitTurn to
    /// their local-game behaviour.
    /// </summary>
    protected bool _isLocalGame;
    
    protected bool _isPvpWagering;
    
    /// <summary>
    /// Backing field for PvpWageringChatBubble. In this class it is only set to true, by the Game
    /// setter or the BubbleOn command.
    /// </summary>
    protected bool _isPvpWageringChatBubble;

    /// <summary>
    /// Recomputed from Game.IsRanked in the Game setter and in HandleSegueComplete, and cleared in
    /// OnDisable.
    /// </summary>
    protected bool _isRankedGame;
    
    /// <summary>
    /// Combined turn count of both players in a local game. It is seeded in PrepareLocalGame,
    /// raised by one after each local submit, and read by TurnsRemaining.
    /// </summary>
    protected int _localTurnCount;
    
    /// <summary>
    /// Set by Roll and cleared at the end of HandleSegueComplete. While it is false, assigning a
    /// wagering game may turn the chat bubble on.
    /// </summary>
    protected bool _hasRolledInSession;

    // We can only show the next games button when this view is active to avoid other views
    // (i.e. Next Games View from Play A Game tab) from showing up in our segues chain
    public ActiveBinding[] useSegueOnlyWhenActive;
    
    /// <summary>
    /// True only while DelayForLocalGameSubmitEffect waits for the dice animation. It stops a
    /// second delayed update from starting, and SubmitTurn returns early while it is set.
    /// </summary>
    private bool _isWaitingForLocalGameSubmitTurn;

    public PVPGameBoardViewModel() : base()
    {

    }

    /// <summary>
    /// PlayerPrefs key that stores, as invariant-culture ticks, the server time when the daily
    /// achievement toasts were last queued.
    /// </summary>
    private static readonly string _dailiesDisplayedDatekey = "LastDailiesToastDate";

    /// <summary>
    /// The handler registered here refreshes scratchers for every GameOverEvent, including the ones
    /// this class raises after declines, submits and local game ends.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        DomainEvents.RegisterDomainEventHandler<GameOverEvent>((evt) =>
            {
                //Updated the scratchers since this gameboard is the source of game overs
                CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
            }
        );
    }

    /// <summary>
    /// The order in the setter matters: base.Game is assigned first, so every later read of Game
    /// below sees the new game.
    /// </summary>
    public override Game Game
    {
        get { return base.Game; }
        set 
        {
            base.Game = value;
            if (Game != null && Game.IsLocalGame())
            {
                _isLocalGame = true;
            }
            else
            {
                _isLocalGame = false;
            }

            // A game counts as wagering when it carries a wagering tier; the property setter
            // raises a change notification only when the value flips.
            IsPvpWagering = Game != null && Game.PvPWageringTier != null;

            // IsPvpWagering being true already implies Game is non-null here. The bubble turns on
            // for a pending game created by the device player (as Player1) or for any active game,
            // but only before the player has rolled in this session.
            if (_hasRolledInSession == false && IsPvpWagering)
            {
                if ((Game.Status == GameStatus.Pending && Game.Player1.UserId == Game.DevicePlayer.UserId)
                    || Game.Status == GameStatus.Active)
                {
                    PvpWageringChatBubble = true;
                }
            }

            // IsRankedGame has no setter, so the change notification is raised by hand after the
            // field is updated.
            _isRankedGame = (Game != null) && Game.IsRanked;
            RaisePropertyChanged("IsRankedGame", IsRankedGame);

            // The unread count is reloaded from the games manager on every assignment, and is 0
            // when there is no game.
            UnreadMessageCount = Game != null ? _gamesManager.GetUnreadMessageCount(_game.GameId) : 0;

            //if game is in a pending state, device player is player2 and the user hasn't seen the challenge dialog for this game...
            if (Game != null && Game.Status == GameStatus.Pending && Game.Player2.UserId == Game.DevicePlayer.UserId && !HasSeenConfirmationForGame(Game))
            {
                MarkGameShownConfirmation(Game);
                AlertEvent evt = new AlertEvent()
                {
                    Title = LocalizationManager.GetString("ChallengeConfirmDialogTitle", "Challenge!", "Shown as the title of the confirm dialog to accept a match"),
                    Message = string.Format(
                        LocalizationManager.GetString("ChallengeConfirmDialogMessage", "{0} has challenged you to a game of Dice! Do you accept?", "Shown as the message of the confirm dialog to accept a match"), 
                        Game.OpponentPlayer.DisplayName
                    ),
                    ActionLabel = LocalizationManager.GetString("Yes", "Yes", "Used on confirm dialogs to accept"),
                    DeclineLabel = LocalizationManager.GetString("No", "No", "Used on confirm dialogs to decline"),
                    DisableBackButtonDismiss = true,
                    OnAccept = () => { 
                        // Accepting only changes the local game object; no request is sent from
                        // this handler.
                        Game.IsGameAccepted = true; 
                        Game.Status = GameStatus.Active;
                    },
                    OnDismiss = () => 
                    {
                        // Declining is sent as a turn submission with the declined flag set. On
                        // success the returned game is assigned back through this setter and a
                        // game-over event is raised; on failure an alert is shown.
                        // IsSubmittingTurn is reset in both cases.
                        CommonServiceFactory.GetService<GamesManager>().SubmitTurn(Game, true, false, _usedBonusRoll, false, (Error error, Game updatedGame) =>
                        {
                            if (error != null)
                            {
                                AlertEvent declineMatchAlert = new AlertEvent()
                                {
                                    Title = LocalizationManager.GetString("DeclineMatchError", "Unable to Decline Game", "Shown when there is a server error declining a game"),
                                    Message = LocalizationManager.GetString("DeclineMatchErrorMEssage", "We ran into an error while declining the game. Please try again in a moment.", "This message is called when an error is recieved while declining a game.")
                                };        
                                DomainEvents.Raise(declineMatchAlert);
                            }
                            else
                            {
                                Game = updatedGame;
                                RaiseGameOverEvent();
                            }
                            IsSubmittingTurn = false;
                        });
                    },

                    IsConfirm = true,
                };
                DomainEvents.Raise(evt);
            }
        }
    }

    protected override void OnGameSet()
    {
        base.OnGameSet();

        // Opponent dice are only replayed when the board is visible and the base class has already
        // shown the opponent's rolls.
        if (IsVisible && _hasShownOpponentRolls)
        {
            // Start rolling the opponent's dice
            StartCoroutine(RollOpponentDiceDefferred());
        }
    }

    public void OnConsequenceShown()
    {
        //Lock down the navigation panel when a consequence is shown

        IsNavigationLocked = true;
    }

    public void OnConsequenceClosed()
    {
        //Allow the user to access the nav panel again

        IsNavigationLocked = false;
    }
    
    /// <summary>
    /// Returns true when the game id exactly matches one of the comma-separated entries stored
    /// under the confirmation key.
    /// </summary>
    private bool HasSeenConfirmationForGame(Dice.Client.Modules.Game.Game game)
    {
        var gameIdsString = PlayerPrefs.GetString(gameIdsShownConfirmationKey);
        var gameIds = gameIdsString.Split(',');
        var index = Array.IndexOf(gameIds, game.GameId);
        
        return index >= 0;
    }
    
    /// <summary>
    /// Keeps a bounded first-in-first-out list: when 10 or more ids are stored, the oldest is
    /// dropped before the new id is appended. For example, with ids A through J stored, marking K
    /// leaves B through K. It is only called after HasSeenConfirmationForGame returned false, so
    /// the id is not already in the list.
    /// </summary>
    private void MarkGameShownConfirmation(Dice.Client.Modules.Game.Game game)
    {
        var gameIdsString = PlayerPrefs.GetString(gameIdsShownConfirmationKey);
        var gameIds = new Queue<string>(gameIdsString.Split(','));
        
        // Only 10, loss may be acceptable
        if (gameIds.Count >= 10)
        {
            gameIds.Dequeue();
        }
        
        gameIds.Enqueue(game.GameId);   
        
        PlayerPrefs.SetString(gameIdsShownConfirmationKey, string.Join(",",gameIds.ToArray()));
    }

    /// <summary>
    /// Publishes this instance through Views and the service factory so other code can reach the
    /// live gameboard.
    /// </summary>
    protected override void OnLoaded()
    {
        //Views.PVPGameBoardView is the reference to the instance currently alive in the scene
        CommonServiceFactory.GetService<Views>().PVPGameBoardView = this;
        CommonServiceFactory.Register<PVPGameBoardViewModel>(this);

        DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>((PushMessageReceivedEvent evt) => 
        {
            // Only new-message pushes for the game on this board count, and only while the board
            // is visible, active and enabled. The Max call keeps the resulting count at 1 or
            // higher.
            if (IsVisible && 
                isActiveAndEnabled && 
                evt.Message.Type == PushMessageType.MessageNew && 
                _game != null &&
                evt.Message.GameId == _game.GameId)
            {
                UnreadMessageCount = Mathf.Max(UnreadMessageCount + 1, 1);
            }
        });
    }

    public override bool HaveBonusRolls
    {
        get
        {
            // Local games never offer bonus rolls, whatever the base class would report.
            if (IsLocalGame)
            {
                return false;
            }
            return base.HaveBonusRolls;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing these flags keeps a disabled board from carrying the local or ranked mode into
        // the next game. The Game setter or PrepareLocalGame sets them again.
        _isLocalGame = false;
        _isRankedGame = false;
    }

    public override void Show(bool ignoreOngoingTransition = false)
    {
        // In portrait the base transition runs and ends in HandleSegueComplete. In landscape no
        // transition runs, so the board is marked visible and the completion logic is called
        // directly.
        if (!CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
        {
            base.Show(ignoreOngoingTransition);
        }
        else
        {
            // In landscape the gameboard is ready to be shown right away.

            IsVisible = true;
            HandleSegueComplete();
        }
    }

    public override void Roll()
    {
        _hasRolledInSession = true;
        // If the device player has used his triple replay, this is where we need to make sure the backend knows about it
        if (ShowTripleReplayButton == true && _isUsingTripleReplay == false)
        {
            _isUsingTripleReplay = true;
            _gamesManager.ActivatePvPTripleReplay(_game, OnSuccessfulTripleReplay);
        }
        else
        {
            base.Roll();

            // In a local game, once the base roll leaves the sequence at 2 or higher, it is forced
            // to 3 and the turn bonus is marked used, so no further roll is offered in that turn.
            if (IsLocalGame && _currentRollSequenceNumber >= 2)
            {
                //Special case: the second consecutive roll in a local game should use a 'turn bonus' as it's the last possible roll
                _currentRollSequenceNumber = 3;
                _usedTurnBonus = true;
                RaisePropertyChanged();
            }
        }
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        if (!CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
        {
            // In portrait, each binding has its segues enabled only while this board is the
            // current entry of the root view stack; otherwise they are disabled.
            foreach (ActiveBinding ab in useSegueOnlyWhenActive)
            {
                // Enable the segues only while this view is on top of the view stack
                if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
                {
                    ab.EnableSegues();
                }
                else
                {
                    ab.DisableSegues();
                }
            }
        }

        //Updating the ranked state of the game view model
        _isRankedGame = (Game != null) && Game.IsRanked;
        RaisePropertyChanged("IsRankedGame", IsRankedGame);
        
        //Only check rank up ftue when the player is back in a fresh interface. 
        //Note: The rank up screen may be behind the active view stack or isActiveAndEnabled may be false as well
        //Also check if we're in landscape, since the transition in isn't getting called
        if (this.IsActiveAndOnTopOfViewStack() || (CommonServiceFactory.GetService<ScreenManager>().IsLandscape && IsVisible))
        {
            //Automatic Forfeit if this is a Ranked Game and the Time Limit per turn is not null.
            if (IsRankedGame && Game.Status != GameStatus.ProposedTie && Game.TimeLimitLastTurnDate != null && NetworkService.ApproximateServerTime >= Game.TimeLimitLastTurnDate.Value.AddMinutes(Game.TurnTimeLimitMinutes.Value))
            {
                if (Game.Status == GameStatus.Active && IsPlayerTurn)
                {
                    Game.ResigningPlayerId = Game.DevicePlayer.UserId;
                    Game.Status = GameStatus.Resigned;
                    Game.GameOverDate = NetworkService.ApproximateServerTime;
                    RaisePropertyChanged("CanRoll", CanRoll);
                    RaisePropertyChanged("ShowPromos", ShowPromos);
                    RaisePropertyChanged("ShowNextGames", ShowNextGames);
                    RaiseGameOverEvent();
                }
            }
            else
            {
                CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.NavigateToGameboard);
            }
			
            // Toasts are queued when no date is stored, or when the stored ticks parse and more
            // than one full day has passed. For example, 25 hours later they show, but 23 hours
            // later they don't. A stored value that doesn't parse blocks the toasts.
            var lastShownDateString = PlayerPrefs.GetString(_dailiesDisplayedDatekey, string.Empty);
            long lastShownTicks = 0;
			
            if (lastShownDateString == string.Empty || (long.TryParse(lastShownDateString, out lastShownTicks) && (NetworkService.ApproximateServerTime - new System.DateTime(lastShownTicks)).TotalDays > 1.0))
            {
                var awardsManager = CommonServiceFactory.GetService<AwardsManager>();

                // The date is only written after the awards have been populated and queued. If
                // they aren't ready yet, the check runs again on the next segue completion.
                if (awardsManager.AwardsPopulated)
                {
                    foreach (var achievement in awardsManager.DailyAwards)
                    {
                        CommonServiceFactory.GetService<ToasterManager>().Enqueue(new DailyAchievementToast(achievement));
                    }

                    PlayerPrefs.SetString(_dailiesDisplayedDatekey, NetworkService.ApproximateServerTime.Ticks.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        // Resetting this at the end of each segue lets the next Game assignment turn the wagering
        // bubble on again.
        _hasRolledInSession = false;
    }

    /// <summary>
    /// Puts a new local game on this board: with restart the current local game starts over under
    /// its own id, otherwise the game gets the next local game id.
    /// </summary>
    public void PrepareLocalGame(bool restart = false)
    {
        // A restart reuses the current id only when the board already holds a local game; in every
        // other case a fresh local id is taken from the games manager.
        var gameId = restart && _isLocalGame && _game != null ? _game.GameId : CommonServiceFactory.GetService<GamesManager>().GetNextLocalGameID();
        PrepareLocalGame(LocalGameDataExtensions.CreateLocalGame(gameId));
    }

    public void PrepareLocalGame(Dice.Client.Modules.Game.Game game)
    {
        // The turn count must be seeded before Game is assigned, because the setter raises
        // notifications and the setter also recomputes _isLocalGame from Game.IsLocalGame().
        _isLocalGame = true;
        game.SetLocalStatus(true);
        _localTurnCount = game.Player1.State.TurnCount + game.Player2.State.TurnCount;
        Game = game;
    }

    protected override void LoadImages(bool isTutorial = false)
    {
        // The tutorial flag is ignored; images are always loaded with false.
        base.LoadImages(false);
    }

    public bool IsLocalGame { get { return _isLocalGame; } }

    public bool IsRankedGame { get { return _isRankedGame; } }

    public bool IsPvpWagering
    {
        get
        {
            return _isPvpWagering;
        }

        set
        {
            if (_isPvpWagering != value)
            {
                _isPvpWagering = value;
                RaisePropertyChanged("IsPvpWagering", IsPvpWagering);
            }
        }
    }
    
    public bool PvpWageringChatBubble
    {
        get
        {
            return _isPvpWageringChatBubble;
        }

        set
        {
            if (_isPvpWageringChatBubble != value)
            {
                _isPvpWageringChatBubble = value;
                RaisePropertyChanged("PvpWageringChatBubble", PvpWageringChatBubble);
            }
        }
    }

    public override string PlayerName
    {
        get 
        {
            if (IsLocalGame)
            {
                // A local game shows the device player's Name, not the base display name; with no
                // game it returns null.
                return _game != null ? _game.DevicePlayer.Name : null;
            }
            return base.PlayerName;
        }
    }

    public override int TurnsRemaining
    {
        get 
        { 
            if (IsLocalGame)
            {
                // Both players' turns count here, so each pair of turns uses up one of the 13. For
                // example, a count of 5 gives floor(13 - 2.5) = 10.
                return Mathf.FloorToInt(13f - (_localTurnCount * 0.5f));
            }
            return base.TurnsRemaining;
        }
    }

    public virtual void OpenPlayerStats()
    {
        if (_game != null)
        {
            // The trigger fires even for local games, which then stop here without opening any
            // stats view.
            RaiseTrigger("HeaderButton");

            if (IsLocalGame)
                {
                   return;
                }

            var views = CommonServiceFactory.GetService<Views>();
            if (views.StatsView != null)
            {
                // The two calls differ only in the first argument, which is true only when the
                // opponent has a positive user id.
                if (Game.OpponentPlayer.UserId > 0)
                {
                    views.StatsView.SetStatsSettings(true, true, null, null, 0, false, true, 0, 0f);
                }
                else
                {
                    views.StatsView.SetStatsSettings(false, true, null, null, 0, false, true, 0, 0f);
                }

                var stack = CommonServiceFactory.GetService<RootViewStack>();
                // Removing the view before pushing it leaves the stats view on the stack once, at
                // the top.
                stack.Remove(views.StatsView, false);
                stack.Push(views.StatsView, false, true);
            }
        }
    }

    public virtual void OpenRivalStats()
    {
        // Rival stats open only for non-local games. The view is pushed without first being
        // removed, and with different trailing settings than OpenPlayerStats.
        if (_game != null && !IsLocalGame)
        {
            var views = CommonServiceFactory.GetService<Views>();
            views.StatsView.SetStatsSettings(true, true, null, null, 0, false, true, 1, 0.1f);

            var stack = CommonServiceFactory.GetService<RootViewStack>();
            stack.Push(views.StatsView, false, true);
        }
    }
    
    private IEnumerator DelayForLocalGameSubmitEffect()
    {
        // Runs only for local games and only when no delayed update is already waiting.
        if (_isLocalGame == false || _isWaitingForLocalGameSubmitTurn)
        {
            yield break;
        }
        
        _isWaitingForLocalGameSubmitTurn = true;
        
        //Wait for the die roll effect to end before updating the game.
        yield return new WaitForSeconds(_dieRollAnimationDuration);
        
        // The flag is cleared once the wait ends, so it blocks new submits only during the
        // animation delay and not while the local update below runs.
        _isWaitingForLocalGameSubmitTurn = false;
        
        //Local Game Update
        for (int i = 0; i < _game.DevicePlayer.RolledDice.Length; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so each die gets a value from
            // 1 to 6.
            _game.DevicePlayer.RolledDice[i] = UnityEngine.Random.Range(1, 7);
        }

        _game.DevicePlayer.LastRoll = new LastRollDto();
        _game.DevicePlayer.LastRoll.Category = (RollCategory)_scoreType;
        // The last roll's five dice are taken from the final entry of DevicePlayer.Rolls, which
        // SubmitTurn filled from the client state before starting this coroutine.
        _game.DevicePlayer.LastRoll.Dice = new int[] { Game.DevicePlayer.Rolls[Game.DevicePlayer.Rolls.Length - 1][0].Die, 
                                                        Game.DevicePlayer.Rolls[Game.DevicePlayer.Rolls.Length - 1][1].Die,
                                                        Game.DevicePlayer.Rolls[Game.DevicePlayer.Rolls.Length - 1][2].Die,
                                                        Game.DevicePlayer.Rolls[Game.DevicePlayer.Rolls.Length - 1][3].Die,
                                                        Game.DevicePlayer.Rolls[Game.DevicePlayer.Rolls.Length - 1][4].Die
                                                        };
        _game.DevicePlayer.LastRoll.Points = _score;
        _game.LastRoll = _game.DevicePlayer.LastRoll;
        _game.LastMoveDate = NetworkService.ApproximateServerTime;
        // The game ends only when both players have reached MaxTurns. Equal Player1 and Player2
        // scores give Tied, and any other result gives Complete.
        if (_game.DevicePlayer.State.TurnCount == MaxTurns && _game.OpponentPlayer.State.TurnCount == MaxTurns)
        {
            _game.GameOverDate = NetworkService.ApproximateServerTime;

            if (_game.Player1.Score == _game.Player2.Score)
            {
                _game.Status = GameStatus.Tied;
            }
            else
            {
                _game.Status = GameStatus.Complete;
            }

            _game.WinningPlayerId = _game.DevicePlayer.Score <= _game.OpponentPlayer.Score ? _game.OpponentPlayer.UserId : _game.DevicePlayer.UserId;//attributes tie winners to the opponent for some reason...
            _game.DevicePlayer.State.GameOver = true;
            _game.OpponentPlayer.State.GameOver = true;

            GameOverEvent gameOverEvent = new GameOverEvent();
            gameOverEvent.Game = _game;
            TorneVik.Client.Services.DomainEvents.Raise(gameOverEvent);
        }

        // The count is raised here, after the game-over check, so TurnsRemaining drops only once
        // the turn has been applied.
        _localTurnCount++;
        _game.LastMove = LocalizationManager.GetString("LastRollString", "~, ~", "String to show for last roll").LeanFormat(
            _game.LastRoll.Points, 
            Dice.Client.Modules.Localization.RollCategoryLocalizedNames.GetLocalizedName((RollCategory)_game.LastRoll.CategoryOrdinal));

        // Handing the turn to the opponent and resetting the roll sequence, used dice and score
        // type gets the board ready for the next local player.
        _game.CurrentPlayerId = _game.OpponentPlayer.UserId;
        _game.DevicePlayer.GameBonusRollCount = 1;
        _currentRollSequenceNumber = -1;
        _numDieUsed = 0;
        _scoreType = null;
        IsSubmittingTurn = false;
        ClearAllScores();
        RefreshAllProperties(false);

        // delete the state since it's not needed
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
        RefreshAllProperties(false);

        // Writes the finished local turn to the games manager's local game cache.
        _gamesManager.UpdateCachedLocalGame(Game, false);
    }
    
    public override void SubmitTurn()
    {
        base.SubmitTurn();
        
        //Don't allow submission of a ranked game if the time limit has passed. Base.IsPlayerTurn checks that flag, and that is used by Base.CanRoll
        if (IsRankedGame && Game.TimeLimitLastTurnDate != null && NetworkService.ApproximateServerTime >= Game.TimeLimitLastTurnDate.Value.AddMinutes(Game.TurnTimeLimitMinutes.Value))
        {
            if (Game.Status == GameStatus.Active && IsPlayerTurn)
            {
                Game.ResigningPlayerId = Game.DevicePlayer.UserId;
                Game.Status = GameStatus.Resigned;
                _gamesManager.UpdateGameSummary(Game);

                AlertEvent evt = new AlertEvent()
                {
                    Title = LocalizationManager.GetString("NoLongerPlayTitle", "Can No Longer Play", "Title shown when the user tries to play a turn after a ranked game has expired"),
                    Message = LocalizationManager.GetString("NoLongerPlayErrorMessage", "This game has been closed and can't be continued", "Message shown when the user tries to play a turn after a ranked game has expired")
                };
            
                DomainEvents.Raise(evt);
                
                IsSubmittingTurn = false;
                return;
            }
        }

        // Continues only when a submission is in progress and no delayed local update is pending.
        if (!IsSubmittingTurn || _isWaitingForLocalGameSubmitTurn)
        {
            return;
        }

        // The previous turn count, timestamp and cell score are captured here, so a failed server
        // submit can restore the client state below.
        Game backupGame = Game;

        ClientGameState clientState = _game.DevicePlayer.State;
        var previousTurnCount = clientState.TurnCount;
        var previousTimestamp = clientState.Timestamp;
        int scoreIndex = (int)_scoreType;
        var previousCellScore = clientState.GameBoard[scoreIndex];

        // Update the timestamp to indicate that a change has been made.
        clientState.NeedsToPlay = true;
        clientState.TurnOver = true;
        clientState.TurnCount++;
        // The timestamp is treated as an 8-byte counter. ToUInt64 and GetBytes use the same byte
        // order, so the increment round-trips; a null timestamp starts at 0 and becomes 1.
        UInt64 timestampValue = clientState.Timestamp != null ? BitConverter.ToUInt64(clientState.Timestamp, 0) : 0;
        clientState.Timestamp = BitConverter.GetBytes(++timestampValue);

        clientState.GameBoard[(int)_scoreType] = _score;

        Game.DevicePlayer.State = clientState;

        // When the device player is Player2, submitting a turn also marks the game as accepted.
        if (_game.DevicePlayer == _game.Player2)
        {
            Game.IsGameAccepted = true;
        }

        Game.LastMoveDate = NetworkService.ApproximateServerTime;

        // The total adds each cell's device score plus 50 for every cell flagged with the bonus.
        // For example, cells summing to 200 with one flagged cell give 250, and reaching 63 in the
        // upper section makes it 285.
        int total = 0;
        for (int i = 0; i < Cells.Length; i++)
        {
            var cellScore = Cells[i].DevicePlayerScore;
            var bonusScore = Cells[i].HasYahtzeeBonus ? 50 : 0;
            total += cellScore + bonusScore;
        }
        // Upper-section bonus: 35 points are added when the upper score is 63 or more.
        total += clientState.GetUpperScoreForBonus() >= 63 ? 35 : 0;
        Game.DevicePlayer.Score = total;

        // Each list of rolls in the client state is copied into its own array for
        // DevicePlayer.Rolls.
        Roll [][]rollsCopy = new Roll[clientState.Rolls.Count][];
        for (int i = 0; i < rollsCopy.Length; i++)
        {
            rollsCopy[i] = clientState.Rolls[i].ToArray();
        }
        

        Game.DevicePlayer.Rolls = rollsCopy;

        // The current turn holds the NumDice values of the last roll in the client state.
        int[] currentTurn = new int[NumDice];

        for (int i = 0; i < NumDice; i++)
        {
            currentTurn[i] = Game.DevicePlayer.State.Rolls[Game.DevicePlayer.State.Rolls.Count - 1][i].Die;
        }

        Game.DevicePlayer.State.CurrentTurn = currentTurn;

        if (_isLocalGame)
        {
            IsSubmittingTurn = false;
            
            // The delayed path is used only when the GameObject is active in the hierarchy, since
            // a coroutine cannot start otherwise. The branch below does the same local update at
            // once, with no animation delay.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayForLocalGameSubmitEffect());
            }
            else
            {
                //Local Game Update
                for (int i = 0; i < _game.DevicePlayer.RolledDice.Length; i++)
                {
                    _game.DevicePlayer.RolledDice[i] = UnityEngine.Random.Range(1, 7);
                }
                
                _game.DevicePlayer.LastRoll = new LastRollDto();
                _game.DevicePlayer.LastRoll.Category = (RollCategory)_scoreType;
                // These dice come from the rolls array just copied. They match DevicePlayer.Rolls,
                // which the coroutine reads.
                _game.DevicePlayer.LastRoll.Dice = new int[] { rollsCopy[rollsCopy.Length - 1][0].Die, 
                                                            rollsCopy[rollsCopy.Length - 1][1].Die,
                                                            rollsCopy[rollsCopy.Length - 1][2].Die,
                                                            rollsCopy[rollsCopy.Length - 1][3].Die,
                                                            rollsCopy[rollsCopy.Length - 1][4].Die
                                                            };
                _game.DevicePlayer.LastRoll.Points = _score;
                _game.LastRoll = _game.DevicePlayer.LastRoll;
                _game.LastMoveDate = NetworkService.ApproximateServerTime;
                if (_game.DevicePlayer.State.TurnCount == MaxTurns && _game.OpponentPlayer.State.TurnCount == MaxTurns)
                {
                    _game.GameOverDate = NetworkService.ApproximateServerTime;

                    if (_game.Player1.Score == _game.Player2.Score)
                    {
                        _game.Status = GameStatus.Tied;
                    }
                    else
                    {
                        _game.Status = GameStatus.Complete;
                    }

                    _game.WinningPlayerId = _game.DevicePlayer.Score <= _game.OpponentPlayer.Score ? _game.OpponentPlayer.UserId : _game.DevicePlayer.UserId;//attributes tie winners to the opponent for some reason...
                    _game.DevicePlayer.State.GameOver = true;
                    _game.OpponentPlayer.State.GameOver = true;

                    GameOverEvent gameOverEvent = new GameOverEvent();
                    gameOverEvent.Game = _game;
                    TorneVik.Client.Services.DomainEvents.Raise(gameOverEvent);
                }

                _localTurnCount++;
                _game.LastMove = LocalizationManager.GetString("LastRollString", "~, ~", "String to show for last roll").LeanFormat(
                                               _game.LastRoll.Points, 
                                               Dice.Client.Modules.Localization.RollCategoryLocalizedNames.GetLocalizedName((RollCategory)_game.LastRoll.CategoryOrdinal));
                
                _game.CurrentPlayerId = _game.OpponentPlayer.UserId;
                _game.DevicePlayer.GameBonusRollCount = 1;
                _currentRollSequenceNumber = -1;
                _numDieUsed = 0;
                _scoreType = null;
                ClearAllScores();
                RefreshAllProperties(false);

                // delete the state since it's not needed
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
                RefreshAllProperties(false);

                _gamesManager.UpdateCachedLocalGame(Game, false);
            }

            return;
        }
        // It's important to send the "old" turn data to the server, otherwise the model may
        // detect that the game is over before rescoring is done (if any).

        CommonServiceFactory.GetService<GamesManager>().SubmitTurn(Game, false /*declined*/, false /*resigned*/, _usedBonusRoll /*bonus*/, _disableRollValidation /*skip roll validation*/, (Error error, Game updatedGame) =>
        {
                _disableRollValidation = false;  // reset toggle after validation is done

                if (error != null)
                {
                    // On failure the turn count, timestamp and chosen cell score go back to their
                    // values from before the submit. An expired game gets its own alert; every
                    // other error gets the generic submit alert.
                    _game = backupGame;
                    clientState.TurnCount = previousTurnCount;
                    clientState.Timestamp = previousTimestamp;
                    clientState.GameBoard[scoreIndex] = previousCellScore;
                    ClearAllScores();
                    IsSubmittingTurn = false;

                    if (error.ErrorCode == Errors.Turns.GameExpired.ErrorCode)
                    {
                        AlertEvent evt = new AlertEvent()
                        {
                            Title = LocalizationManager.GetString("GameExpiredErrorTitle", "This game has expired.", "Shown when the PvP game the user is trying to submit a turn for has expired."),
                            Message = LocalizationManager.GetString("GameExpiredErrorMessage", "The game you are trying to play has expired.", "This message is shown when the PvP game the user is trying to submit a turn for has expired."),
                        };

                        DomainEvents.Raise(evt);
                    }
                    else
                    {
                        AlertEvent evt = new AlertEvent()
                        {
                            Title = LocalizationManager.GetString("SubmitTurnError", "Unable to Submit Turn", "Shown when there is a server error submitting a turn from the game board"),
                            Message = LocalizationManager.GetString("SubmitTurnErrorMessage", "We ran into an error while submitting your turn. Please try again in a moment.", "This message is called when an error is recieved while submitting a turn.")
                        };
                        DomainEvents.Raise(evt);
                    }
                }
                else
                {
                    // Sequence -1 marks the board as back at the start of a turn, not yet rolled.
                    _currentRollSequenceNumber = -1; // reset the state of the game boared before we fetch the new outcome tree from the game manager

                    // we got outcome tree, update inventory, which will trigger the score popup
                    NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().UpdateInventory((inventoryError) =>
                        {
                            if (inventoryError != null)
                            {
                                var evt = new AlertEvent()
                                    {
                                        Title = LocalizationManager.GetString("InventoryRefreshError", "Sorry!", "Shown as the title of a popup message when there's an error refreshing the player's inventory"),
                                        Message = LocalizationManager.GetString("InventoryRefreshErrorMessage", "We ran into an error while updating your account. Please try again in a moment.", "Shown as the body of a popup message when there's an error refreshing the player's inventory")
                                    };
                                TorneVik.Client.Services.DomainEvents.Raise(evt);
                            }
                        }));

                    // Ranked games notify the ranked-play manager after each posted turn.
                    if (Game.IsRanked)
                    {
                        //rank the player if needed
                        CommonServiceFactory.GetService<RankedPlayManager>().OnTurnPosted(Game);
                    }

                    RaiseGameOverEvent();

                    var turnOverRet = new EndOfTurnoverlayShownEvent();
                    // The end-of-turn overlay event carries how many games are waiting on this
                    // player, using a null-safe count.
                    turnOverRet.NumTurnsWaitingOnMe = YourTurnGames.NullSafeCount();
                    turnOverRet.Action = EndOfTurnoverlayShownEvent.EndOfTurnAction.PlayPvpTurn;
                    DomainEvents.Raise(turnOverRet);
                }
                // Runs after both the success and the failure branch, so the board can accept
                // input again.
                IsSubmittingTurn = false;
                RaisePropertyChanged();
        });
    }

    /// <summary>
    /// With no game, these fall back to a null sprite, level 1 and a white badge title color.
    /// </summary>
    public Sprite LevelImage { get { return _game != null ? CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_game.DevicePlayer.Level) : null; } }
    public int Level { get { return _game != null ? _game.DevicePlayer.Level : 1; } }
    public Color BadgeTitleColor { get { return _game != null ? CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_game.DevicePlayer.Level) : Color.white; } }


    /// <summary>
    /// The bubble text depends on Game.Status. It is empty when there is no wagering game, or when
    /// the status or current player matches none of the cases below.
    /// </summary>
    public virtual string PvpWageringBubbleText
    {
        get
        {
            if (Game == null || Game.PvPWageringTier == null)
            {
                return string.Empty;
            }

            if (Game.Status == GameStatus.Pending)
            {
                // The pending text names the opponent and the Bonus Roll wager read from the
                // game's wagering tier.
                return string.Format(LocalizationManager.GetString(
                    "WaitingToJoin",
                    "Waiting for {0} to join. Your bet of {1} Bonus Rolls will be returned if {0} declines.",
                    "Details the escrow refunding mechanism in the high rollers gameboard"),
                    Game.OpponentPlayer.DisplayName,
                    PvpWageringGameRewards.GetWager(
                        Game.PvPWageringTier,
                        "BonusRoll"
                        )
                    );
            }
            else if (Game.Status == GameStatus.Active)
            {
                int player1TurnCount = 0;
                int player2TurnCount = 0;

                if (Game.Player1.State != null)
                {
                    player1TurnCount = Game.Player1.State.TurnCount;
                }

                // Pending games have a null player2.state
                if (Game.Player2.State != null)
                {
                    player2TurnCount = Game.Player2.State.TurnCount;
                }

                // Turn counts default to 0 when a player's state is missing, so a game where
                // neither side has played shows the game-started text.
                if (player1TurnCount == 0 && player2TurnCount == 0)
                {
                    return string.Format(
                        LocalizationManager.GetString(
                        "GameStarted",
                        "Game on! {0} has 24 hours to call your bet.",
                        "In the high rollers gameboard chat bubble, informs the playerthat the other player has accepted and the game has started"),
                            Game.OpponentPlayer.DisplayName
                        );
                }
                else if (Game.CurrentPlayerId == Game.DevicePlayer.UserId)
                {
                    return string.Format(
                        LocalizationManager.GetString(
                        "ActivePlayerTurn",
                        "It’s your turn to roll! {0} has 24 hours to play their turn.",
                        "Shown on the high rollers gameboard chat bubble to remind the player to play their turn"),
                            Game.OpponentPlayer.DisplayName
                        );
                }
                else if (Game.CurrentPlayerId == Game.OpponentPlayer.UserId)
                {
                    // Max TTL is 24h
                    TimeSpan maxTimeLimit = new TimeSpan(0, 23, 59, 59);
                    // The opponent's deadline is the last move plus 23:59:59. For example, a last
                    // move at 08:00 checked at 20:00 leaves about 11:59:59, which FriendlyText
                    // turns into display text.
                    DateTime? gameLimitTime = Game.LastMoveDate + maxTimeLimit;
                    TimeSpan timeRemainingForOpponent = gameLimitTime.Value - NetworkService.ApproximateServerTime;
                    string tryAgainText = timeRemainingForOpponent.FriendlyText();

                    return string.Format(
                        LocalizationManager.GetString(
                        "WaitingForPlayerTurn",
                        "Waiting {0} for {1} to play their turn, check back soon!",
                        "Shown on the high rollers gameboard chat bubble. tells the player how long to wait for their opponent's turn"),
                            tryAgainText, Game.OpponentPlayer.DisplayName);
                }
            }
            else if (Game.Status == GameStatus.Resigned)
            {
                //we don't know which side resigned
                string resignerDisplayName = Game.CurrentPlayerId != Game.DevicePlayer.UserId ?
                    Game.DevicePlayer.DisplayName : Game.OpponentPlayer.DisplayName;

                return string.Format(
                    LocalizationManager.GetString(
                    "PlayerResigned",
                    "{0} resigned!",
                    "Shown on the gameboard banner to display if one of the players resigned"),
                        resignerDisplayName);

            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Console command that writes the game's status, wagering flag, id and creation date to the
    /// log.
    /// </summary>
    [CommandHandler(Name = "ShowGameStatus", Description = "Logs the game status")]
    public void ShowGameStatus()
    {
        Debug.Log("Game status: " + Game.Status);
        Debug.Log("IsPvpWagering: " + IsPvpWagering);
        Debug.Log("GameId: " + Game.GameId);
        Debug.Log("CreatedDate: " + Game.CreatedDate);
    }

    [CommandHandler(Name = "Bubbleon", Description = "Shows a chat bubble")]
    public void BubbleOn()
    {
        // Console command that forces the wagering bubble on, whatever the game state.
        PvpWageringChatBubble = true;
    }

    [CommandHandler(Name = "recvchat", Description = "Pretend to receive a chat push message")]
    public void ReceiveTestChat()
    {
        // Console command that raises a new-message push for the current game. It goes through the
        // handler registered in OnLoaded, so the unread count only rises while the board is
        // visible and enabled.
        if (Game != null)
        {
            var evt = new PushMessageReceivedEvent()
            {
                Message =
                    new Dice.Client.PushMessage()
                {
                    GameId = Game.GameId,
                    Type = PushMessageType.MessageNew,
                }
            };

            DomainEvents.Raise<PushMessageReceivedEvent>(evt);

        }
    }

}
