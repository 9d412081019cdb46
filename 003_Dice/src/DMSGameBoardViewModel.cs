/*
 * Runs the game board for a tower master challenge. SetDMSGame loads a GameModel and a
 * TowerInfoModel, wraps them in a Game and, on initial loads, fills the shared
 * DMSPrePostViewModel. Turns go through SubmitTurnWithFlag. It scores and changes the device
 * player's state locally, then queues a submit or autoplay request whose callback either restores
 * the saved values on error or refreshes inventory, awards, tower status and the game through
 * SetDMSGame. Rolling may start a triple replay instead, and RequestRewindDMSGame reloads the game
 * as a fresh start. Services come from CommonServiceFactory, where this view model also registers
 * itself when loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Dice.Client;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;

using RentaFen;

using Opencoding.CommandHandlerSystem;

using UnityEngine;

using TorneVik.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// Game board view model for tower challenges. It keeps the raw GameModel and the tower next to the
/// base class's Game and adds rewind, triple replay and fresh start handling.
/// </summary>
public class DMSGameBoardViewModel : BaseGameBoardViewModel
{
    /// <summary>
    /// Raw server model behind Game. Rewind cost, the rewind prompt flag and Player1's board are
    /// read from it, and outside tutorials SubmitTurnWithFlag copies the turn count and board into
    /// it.
    /// </summary>
    private GameModel _DMSGameModel;
    /// <summary>
    /// Tower being played. It is null until SetDMSGame runs, and outside tutorials
    /// SubmitTurnWithFlag returns early while it is null. Its Status is replaced from server
    /// responses.
    /// </summary>
    private TowerInfoModel _tower;
    private bool _waitingForDMSTurn;
    /// <summary>
    /// Looked up per tower in SetDMSGame. BlurColor and DifficultyContainerBackgroundColor read it,
    /// so they only have a value after the first load.
    /// </summary>
    private TowerSkinColorSettings _colorSettings;
    /// <summary>
    /// Built once by the MasterBackgroundTexture getter and reused after that; this class never
    /// clears it.
    /// </summary>
    private Sprite _masterBackgroundTexture;
    /// <summary>
    /// Keeps RequestRewindDMSGame to one request at a time; the rewind callback sets it back to
    /// false.
    /// </summary>
    private bool _isRequestingRewind;

    /// <summary>
    /// Set only when SetDMSGame runs with isInitialState, so both indexes keep describing the
    /// starting challenge after later reloads move the tower status on.
    /// </summary>
    private int _currentGameInitialMasterTierIndex;
    private int _currentGameInitialMasterIndex;

    /// <summary>
    /// Gives MasterBackgroundTexture its gradient colours; LoadImages passes it the tower.
    /// </summary>
    private TowerMasterImages _masterImages = new TowerMasterImages();

    /// <summary>
    /// Fresh start prompt view. OnLoaded hides it without animation, and TransitionFreshStartNux
    /// moves it in and out.
    /// </summary>
    [SerializeField]
    private ViewModel _freshStartNux;

    /// <summary>
    /// Controls whether HandleSegueComplete pushes DMSPrePostViewModel. OnLoaded sets it to true
    /// and this class never clears it.
    /// </summary>
    protected bool _dmsConsequenceEnabled;

    public DMSGameBoardViewModel() { }

    /// <summary>
    /// Registers this instance as a service and as the Views entry for the DMS game board so other
    /// code can reach it. It then adds a property-change listener and a hardware-back handler, and
    /// starts with the prompt out of view.
    /// </summary>
    protected override void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().DMSGameBoardView = this;
        _dmsConsequenceEnabled = true;

        // Runs on every property change, so the check repeats whenever any bound value is raised,
        // for example CanRewind after PressRiskIt. It starts the NUX only while a rewind is
        // offered and the prompt isn't active.
        AddOnPropertyChangedListener((prop, obj) =>
        {
            if (!_freshStartNux.gameObject.activeInHierarchy && CanRewind)
            {
                NewUserExperienceManager.StartDMSGameboardFreshStartNUX();
            }
        });

        // A hardware back press completes the fresh start NUX, but only while this board is active
        // in the hierarchy.
        DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
        {
            if (this.gameObject.activeInHierarchy)
            {
                NewUserExperienceManager.CompleteDMSGameboardFreshStartNUX();
            }
        });
        _freshStartNux.TransitionOut(false);
    }

    public override void Show(bool ignoreOngoingTransition = false)
    {
        // force instant transitions in landscape
        if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
        {
            // Activating the object, setting IsVisible and calling HandleSegueComplete directly
            // takes the place of the end of an animated segue, so the post-segue checks still run.
            this.gameObject.SetActive(true);
            this.IsVisible = true;
            HandleSegueComplete();
        }
        else
        {
            base.Show(ignoreOngoingTransition);
        }
    }

    /// <summary>
    /// Does nothing when the board is inactive or the prompt is mid-transition, so a call made
    /// during an animation is dropped rather than queued.
    /// </summary>
    public void TransitionFreshStartNux(bool transitionIn)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if(_freshStartNux.IsTransitioning)
        {
            return;
        }

        if (transitionIn)
        {
            _freshStartNux.Transition();
        }
        else
        {
            _freshStartNux.TransitionOut();
        }
    }

    /// <summary>
    /// After the base handling, and only while the board is active and visible, checks FTUE for the
    /// DMS screen. At the start of a game (TurnsRemaining equals MaxTurns) it pushes the shared
    /// DMSPrePostViewModel, which SetDMSGame has filled with Pre or PostWinMaster data.
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        if (this.isActiveAndEnabled && IsVisible)
        {
            var ftueManager = CommonServiceFactory.GetService<FtueManager>();
            ftueManager.CheckFtue(ScreenTrigger.DMS);

            if (_dmsConsequenceEnabled && TurnsRemaining == MaxTurns)
            { 
                // In landscape the push waits one frame in a coroutine. Show calls this method
                // synchronously in landscape, so the push happens after that call returns.
                if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
                {
                    MojoApplication.StartApplicationCoroutine(PushDMSPrePostDeferred());
                }
                else
                {
                    var rootVS = CommonServiceFactory.GetService<RootViewStack>();
                    rootVS.Push(CommonServiceFactory.GetService<DMSPrePostViewModel>());
                }
            }

            // FTUE is checked a second time once the gameboard NUX has finished; the first check
            // above runs either way.
            if (NewUserExperienceManager.HasFinishedDMSGameboardNUX)
            {
                var ftue_ = CommonServiceFactory.GetService<FtueManager>();
                ftue_.CheckFtue(ScreenTrigger.DMS);
            }
        }
    }

    private IEnumerator PushDMSPrePostDeferred()
    {
        // Waits one frame before resolving the view stack and pushing the pre/post screen.
        yield return null;
        var rootVS = CommonServiceFactory.GetService<RootViewStack>();
        rootVS.Push(CommonServiceFactory.GetService<DMSPrePostViewModel>());
    }

    /// <summary>
    /// Call this method to load a dice master challenge into the gameboard.
    /// </summary>
    /// <param name="gameModel">The game model to use</param>
    /// <param name="towerModel">The playable tower to use</param>
    public void SetDMSGame(GameModel gameModel, TowerInfoModel towerModel, bool isInitialState = false, bool isFreshStart = false)
    {
        // Stores both models, reads the colour settings for the tower and replaces Game with a new
        // Game whose GameId is the tower status's game id. This also runs after every submitted
        // turn, triple replay and rewind, so Game is rebuilt each time.
        _DMSGameModel = gameModel;
        _tower = towerModel;
        _colorSettings = TowerSkinColorSettings.Get(towerModel);
        _universalGameID = towerModel.Status.GameId;
        Game = new Game(gameModel, towerModel);
        Game.GameId = _universalGameID;

        // Only an initial load caches the tier and master indexes and preloads the post screen. A
        // fresh start preloads PostWinMaster; a first load preloads Pre.
        if (isInitialState)
        {
            // cache the current tier and master index so we know how to set the icon when this game is done
            _currentGameInitialMasterTierIndex = towerModel.Status.TierIndex;
            _currentGameInitialMasterIndex = towerModel.Status.MasterChallengeIndex;

            // Preload the post screen
            var prevMod = CommonServiceFactory.GetService<DMSPrePostViewModel>();

            // Tier and master are looked up by the tower status's own indexes; for example
            // TierIndex 1 and MasterChallengeIndex 2 select Tiers[1].MasterChallenges[2]. An index
            // outside either collection throws here.
            var dto = new DMSPrePostViewModel.DMSPrePostDto
            {
                state = isFreshStart ? DMSPrePostViewModel.DMSPrePostDto.DisplayState.PostWinMaster : DMSPrePostViewModel.DMSPrePostDto.DisplayState.Pre,
                tower = _tower,
                gameModel = _DMSGameModel,
                tier = _tower.Tower.Tiers[_tower.Status.TierIndex],
                master = _tower.Tower.Tiers[_tower.Status.TierIndex].MasterChallenges[_tower.Status.MasterChallengeIndex],
            };

            // Replaces the pre/post screen's data. At game over, SubmitTurnWithFlag later edits
            // the gameModel and state of that same data.
            prevMod.SetData(dto);
        }
    }

    /// <summary>
    /// After the base images load, points the master image helper at the current tower and raises
    /// MasterBackgroundTexture. This happens only when the current master has theme settings; with
    /// no tower nothing more is done.
    /// </summary>
    protected override void LoadImages(bool isTutorial = false)
    {
        base.LoadImages(isTutorial);
        if (_tower != null && _tower.Tower.Tiers[_tower.Status.TierIndex].MasterChallenges[_tower.Status.MasterChallengeIndex].Master.ThemeSettings != null)
        {
            _masterImages.Tower = _tower;
            RaisePropertyChanged("MasterBackgroundTexture", MasterBackgroundTexture);
        }
    }

    public override bool IsGamePlayable
    {
        get
        {
            // Playable when the base says so, or when the approximate server time is strictly
            // after EntryStartTime and at or before EntryEndTime. A time equal to the start is not
            // playable; a time equal to the end is.
            return base.IsGamePlayable || (_tower != null && _tower.Status != null &&
                   NetworkService.ApproximateServerTime.CompareTo(_tower.Status.EntryStartTime) > 0 &&
                   NetworkService.ApproximateServerTime.CompareTo(_tower.Status.EntryEndTime) <= 0);
        }
    }

    public virtual Color BlurColor
    {
        get
        {
            return _colorSettings.EndGameBlurTintColor;
        }
    }

    public virtual Color DifficultyContainerBackgroundColor
    {
        get
        {
            return _colorSettings.DifficultyContainerBackgroundColor;
        }
    }

    public virtual string DiceMasterIsPlaying
    {
        get
        {
            // Returns null before a game is loaded; otherwise it joins a player's display name and
            // the localised "is playing..." text with one space.
            if (_game == null) { return null; }

            var diceMasterName = _game.CurrentPlayerId != _game.DevicePlayer.UserId ? _game.DevicePlayer.DisplayName : _game.OpponentPlayer.DisplayName;

            var strPartOne = LocalizationManager.GetString("IsPlaying", "is playing...", "Shown after the player submits a turn to a DMS Game");

            return diceMasterName + " " + strPartOne;
        }
    }

    public virtual bool WaitingForDMSTurn
    {
        get
        {
            return _waitingForDMSTurn;
        }
        // Raises a change on every set, even when the value is the same. The submit callback
        // clears it when the server answers.
        set
        {
            _waitingForDMSTurn = value;

            RaisePropertyChanged("WaitingForDMSTurn", WaitingForDMSTurn);
        }
    }

    public GameModel DMSGameModel
    {
        get
        {
            return _DMSGameModel;
        }
    }

    public virtual bool CanRewind
    {
        get
        {
            // True only while the raw model asks for the rewind prompt; PressRiskIt clears that
            // flag.
            return _DMSGameModel != null && _DMSGameModel.ShowRewindPrompt;
        }
    }

    public int CurrentGameInitialMasterTierIndex
    {
        get
        {
            return _currentGameInitialMasterTierIndex;
        }
    }

    public int CurrentGameInitialMasterIndex
    {
        get
        {
            return _currentGameInitialMasterIndex;
        }
    }

    public Sprite MasterBackgroundTexture
    {
        get
        {
            // Builds a 1×256 vertical gradient once. Row i gets Lerp(bottom, top, i/256), so row 0
            // is the bottom colour and row 255 is 255/256 of the way to the top colour; the top
            // colour itself is never quite reached. Colours are taken from _masterImages at the
            // first read.
            if (_masterBackgroundTexture == null)
            {
                var c1 = _masterImages.MasterBottomColor;
                var c2 = _masterImages.MasterTopColor;
                var height = 256;

                Texture2D texture;
                texture = new Texture2D(1, height);

                for (int i = 0; i < texture.height; i++)
                {
                    var lerpValue = ((float)i) / texture.height;
                    var color = Color.Lerp(c1, c2, lerpValue);
                    texture.SetPixel(0, i, color);
                }
                // Apply uploads the SetPixel changes to the texture; without it the pixel edits
                // are not used when the sprite is drawn.
                texture.Apply();
                
                _masterBackgroundTexture = TextureManager.BuildSprite(texture, Vector4.zero);
            }
            return _masterBackgroundTexture;
        }
    }

    public virtual bool FreeRewindAvailable
    {
        // Free when the rewind cost is absent or zero, or when no cost key is set. It also needs a
        // loaded game, so it is false before SetDMSGame.
        get { return _game != null && (!_DMSGameModel.RewindCost.HasValue || _DMSGameModel.RewindCost == 0 || _DMSGameModel.RewindCostKey == null || _DMSGameModel.RewindCostKey.Length == 0); }
    }

    public virtual string StreakText
    {
        get { return _game == null ? null : CommonServiceFactory.GetService<DMSPrePostViewModel>().StreakText; }
    }
    
    public virtual Sprite StreakPrizeBannerTexture
    {
        get { return _game == null ? null : CommonServiceFactory.GetService<DMSPrePostViewModel>().StreakPrizeBannerTexture; }
    }

    public virtual string FreshStartCost
    {
        get
        {
            // Three outputs: label and the localised "Free" when free; label, cost and commodity
            // sprite when both key and cost are set; otherwise the bare label.
            if (FreeRewindAvailable)
            {
                return "~:~".LeanFormat(LocalizationManager.GetString("LabelFreshStart", null, null),
                    LocalizationManager.GetString("Free", null, null));
            }

            if (_DMSGameModel.RewindCostKey != null && _DMSGameModel.RewindCost != null)
            {
                string icon = CommodityStringHelper.GetSprite(_DMSGameModel.RewindCostKey);
                return "~:~ ~".LeanFormat(LocalizationManager.GetString("LabelFreshStart", null, null),
                    _DMSGameModel.RewindCost.Value, icon);
            }

            return LocalizationManager.GetString("LabelFreshStart", null, null);
        }
    }

    protected virtual int GetTurnCount()
    {
        // Counts Player1 board cells on the raw model that are not -1, which are the cells already
        // scored. It is zero before a game is loaded. SubmitTurnWithFlag copies the board in
        // first, so after a game's first scored turn this returns 1 and the request sends 0.
        int turnCount = 0;
        if (_game != null)
        {
            for (int i = 0; i < _DMSGameModel.Player1.State.GameBoard.Length; i++)
            {
                if (_DMSGameModel.Player1.State.GameBoard[i] != -1)
                {
                    turnCount++;
                }
            }
        }
        return turnCount;
    }

    public virtual void PressRiskIt()
    {
        // Declines the fresh start: completes the NUX, clears ShowRewindPrompt on the raw model
        // and raises CanRewind so bindings and the OnLoaded listener see false.
        NewUserExperienceManager.CompleteDMSGameboardFreshStartNUX();
        _DMSGameModel.ShowRewindPrompt = false;
        RaisePropertyChanged("CanRewind", CanRewind);
    }

    public override void SubmitTurn()
    {
        // Normal submit: sent to the server, not a tutorial, no autoplay result.
        SubmitTurnWithFlag(true, false, null);
    }

    [CommandHandler(Name = "dmsautoplaywin", Description = "Automatically win the dms match. Must be used before first turn.")]
    public virtual void DmsAutoplayWin()
    {
        // Debug command. A non-null autoplayWin makes SubmitTurnWithFlag send DmsAutoPlay instead
        // of DmsSubmitTurn.
        SubmitTurnWithFlag(true, false, true);
    }

    [CommandHandler(Name = "dmsautoplaylose", Description = "Automatically loses the dms match. Must be used before first turn.")]
    public virtual void DmsAutoplayLose()
    {
        SubmitTurnWithFlag(true, false, false);
    }

    [CommandHandler(Name = "showfreshstart", Description = "Show the fresh start animation. Does NOT actually use a fresh start, just for display.")]
    public virtual void ShowFreshStart()
    {
        // Only plays the animation trigger; it sends no request and changes no model.
        RaiseTrigger("FreshStart", null);
    }

    /// <summary>
    /// Scores the turn, then, outside tutorials, stops if no submission is under way or no tower is
    /// loaded. Otherwise it updates the device player's state locally, copies it into the raw model
    /// and recomputes the total score. When submitToServer is set it queues a request with a
    /// callback that undoes or applies the result; if not, it only clears IsSubmittingTurn.
    /// </summary>
    public virtual void SubmitTurnWithFlag(bool submitToServer, bool isTutorial, bool? autoplayWin)
    {
        // ScoreTurn runs before the guard below, so it also runs on the early-return path.
        ScoreTurn(isTutorial);

        if (!isTutorial && (!IsSubmittingTurn || _tower == null))
        {
            return;
        }

        // Save off the live game in case there was a server error
        var backupGame = _game;

        // These values are read before any change so the error path in the callback can restore
        // the turn count, timestamp and scored cell. scoreIndex is the board slot for the chosen
        // score type.
        var gameState = _game.DevicePlayer.State;
        var previousTurnCount = gameState.TurnCount;
        var previousTimestamp = gameState.Timestamp;
        int scoreIndex = (int)_scoreType;
        var previousCellScore = gameState.GameBoard[scoreIndex];
        // Marks the turn over locally and advances the turn count before the server answers.
        gameState.NeedsToPlay = true;
        gameState.TurnOver = true;
        gameState.TurnCount++;

        // Adjust the Turn Count on the model
        if (!isTutorial)
        {
            _DMSGameModel.Player1.State.TurnCount = gameState.TurnCount;
        }

        // Stomp the local timestamp value with the previous timestamp +1
        // This will let us deep compare to the server's version of the game to see if we have missed an update
        var temp_timestamp = (gameState.Timestamp != null ? BitConverter.ToUInt64(gameState.Timestamp, 0) : 0) + 1;
        // Reads the first 8 bytes as a UInt64 and adds one, so a stored value of 41 becomes 42 and
        // a null timestamp becomes 1. BitConverter uses the platform byte order both ways.
        gameState.Timestamp = BitConverter.GetBytes(temp_timestamp);

        // Update the player score
        gameState.GameBoard[(int)_scoreType] = _score;

        if (!isTutorial)
        {
            // Copies the whole local board onto Player1's board from index 0, so GetTurnCount
            // below counts the cell just scored.
            gameState.GameBoard.CopyTo(_DMSGameModel.Player1.State.GameBoard, 0);
        }

        // When the device plays as Player2, submitting a turn marks the game accepted.
        if (_game.DevicePlayer == _game.Player2)
        {
            Game.IsGameAccepted = true;
        }

        // Update the date of the last turn
        Game.LastMoveDate = NetworkService.ApproximateServerTime;

        // Update the score on the actual player that matters
        var score = 0;
        // Total is each cell's device score plus 50 per cell with a Yahtzee bonus, plus 35 when
        // the upper score for the bonus is over 62. For example, cells summing to 180 with one
        // bonus cell and an upper score of 63 give 180 + 50 + 35 = 265; at 62 the 35 is not added.
        for (var i = 0; i < Cells.Length; i++)
        {
            var cellScore = Cells[i].DevicePlayerScore;
            var yahtzeebonus = Cells[i].HasYahtzeeBonus ? 50 : 0;
            score += cellScore + yahtzeebonus;
        }
        if (_game.DevicePlayer.State.GetUpperScoreForBonus() > 62)
        {
            score += 35;
        }
        _game.DevicePlayer.Score = score;

        // Set up the network call
        var allRolls = new Roll[gameState.Rolls.Count][];
        // Turns each roll list into an array, giving one row per roll in the order of
        // gameState.Rolls.
        for (var i = 0; i < allRolls.Length; i++)
        {
            allRolls[i] = gameState.Rolls[i].ToArray();
        }
        _game.DevicePlayer.Rolls = allRolls;
        if (submitToServer)
        {
            // Set before queuing so the "is playing" state shows while the request is pending.
            WaitingForDMSTurn = true;
            
            // Runs when the request finishes. It clears the roll-validation override, the waiting
            // flag and the submitting flag, then takes the error path or the success path.
            var dmsRequestCallback = new System.Action<Response<PlayTurnResponse>>(
                (PlayTurnResponse) =>
                    {
                        _disableRollValidation = false;
                        WaitingForDMSTurn = false;
                        this.IsSubmittingTurn = false;

                        // Only a response with a non-empty error message counts as a failure; any
                        // other response takes the success branch.
                        if (PlayTurnResponse != null && PlayTurnResponse.Error != null && !string.IsNullOrEmpty(PlayTurnResponse.Error.Message))
                        {
                            // put the game back to the state it was before the turn happened
                            _game = backupGame;
                            // _game goes back to the saved reference, and the turn count,
                            // timestamp and scored cell return to their pre-submit values before
                            // the scores are cleared.
                            gameState.TurnCount = previousTurnCount;
                            gameState.Timestamp = previousTimestamp;
                            gameState.GameBoard[scoreIndex] = previousCellScore;
                            ClearAllScores();
                            // Expired challenge or expired tower errors get their own alert; any
                            // other error shows the generic submit failure.
                            if (PlayTurnResponse.Error.ErrorCode == Errors.MasterShowdown.ChallengeExpired.ErrorCode ||
                                PlayTurnResponse.Error.ErrorCode == Errors.MasterShowdown.TowerExpired.ErrorCode)
                            {
                                var message = new AlertEvent
                                {
                                    Title = LocalizationManager.GetString("ChallengeExpiredTitle",
                                        "This challenge has expired",
                                        "Shown when a DMS game has expired and the player tries to play a turn."),
                                    Message = LocalizationManager.GetString("ChallengeExpiredMessage",
                                        "The game you are trying to play is no longer playable.",
                                        "This message is shown when a DMS game has expired and the player tries to play a turn.")
                                };
                                DomainEvents.Raise(message);
                            }
                            else
                            {
                                var message = new AlertEvent
                                {
                                    Title = LocalizationManager.GetString("SubmitTurnError", "Unable to Submit Turn",
                                        "Shown when there is a server error submitting a turn from the game board"),
                                    Message =
                                        LocalizationManager.GetString("SubmitTurnErrorMessage",
                                            "We ran into an error while submitting your turn. Please try again in a moment.",
                                            "This message is called when an error is recieved while submitting a turn.")
                                };
                                DomainEvents.Raise(message);
                            }
                            RaisePropertyChanged(null, null);
                        }
                        else
                        {
                            // On success an inventory refresh is queued first. If it fails, only
                            // an alert is shown; the turn result is not affected.
                            NetworkService.QueueNetworkRequest(
                                CommonServiceFactory.GetService<InventoryService>().UpdateInventory(inventoryError =>
                                {
                                    if (inventoryError != null)
                                    {
                                        var message = new AlertEvent
                                        {
                                            Title =
                                                LocalizationManager.GetString("InventoryRefreshError",
                                                    "Sorry!",
                                                    "Shown as the title of a popup message when there's an error refreshing the player's inventory"),
                                            Message =
                                                LocalizationManager.GetString(
                                                    "InventoryRefreshErrorMessage",
                                                    "We ran into an error while updating your account. Please try again in a moment.",
                                                    "Shown as the body of a popup message when there's an error refreshing the player's inventory")
                                        };
                                        DomainEvents.Raise(message);
                                    }
                                }));

                            // A null or empty States array is logged and otherwise ignored, so the
                            // tower and game stay unchanged.
                            if (PlayTurnResponse.Data.States == null || PlayTurnResponse.Data.States.Length == 0)
                            {
                                Debug.LogWarning("Response from DmsSubitTurn contained no updated games - ignoring");
                            }
                            else
                            {
                                var rewards = new List<RewardModel>(PlayTurnResponse.Data.RewardsGranted.NullSafeEnumerable());
                                var newAchievementsEarned = new List<AchievementWithProgress>(
                                    PlayTurnResponse.Data.CompletedAchievements.NullSafeEnumerable());

                                // Awards are refreshed when anything was granted. Only Daily or
                                // vanity-dice achievements are recorded as completions.
                                if ((rewards != null && rewards.Count > 0) ||
                                    (newAchievementsEarned != null && newAchievementsEarned.Count > 0))
                                {
                                    CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);

                                    if (newAchievementsEarned != null &&
                                        newAchievementsEarned.Count > 0)
                                    {
                                        foreach (var newAchievement in newAchievementsEarned)
                                        {
                                            if (newAchievement.Scope == AchievementScope.Daily ||
                                                CommonServiceFactory.GetService<VanityItemManager>().IsVanityDiceAwardingAchievement(newAchievement))
                                            {
                                                CommonServiceFactory.GetService<AwardsManager>().RecordAchievementCompletion(newAchievement);
                                            }
                                        }

                                        // max number of achievement toasts to show
                                        int maxNumberAchievementsToast = 3;
                                        // Toasts are limited to the first three achievements. If
                                        // five were earned, only the first three get toasts,
                                        // though the loop above already recorded all five where
                                        // their scope qualified.
                                        if (newAchievementsEarned.Count > maxNumberAchievementsToast)
                                        {
                                            newAchievementsEarned = newAchievementsEarned.GetRange(0, maxNumberAchievementsToast);
                                        }

                                        List<Toast> achieveToasts = new List<Toast>();

                                        foreach (var achievement in newAchievementsEarned)
                                        {
                                            if (achievement == null)
                                            {
                                                continue;
                                            }

                                            // Vanity-dice achievements get their own toast, whose
                                            // callback passes its toasts to ToasterManager. Daily,
                                            // Default and Seasonal ones are batched into one
                                            // Enqueue call; other scopes get no toast.
                                            if (CommonServiceFactory.GetService<VanityItemManager>().IsVanityDiceAwardingAchievement(achievement))
                                            {
                                                new VanityItemUnlockedToast(achievement, VanityItemManager.VanityDiceDomain, toasts => CommonServiceFactory.
                                                    GetService<ToasterManager>().Enqueue(toasts));
                                            }
                                            else if (achievement.Scope == AchievementScope.Daily)
                                            {
                                                var multiMatchQueueEntry = new DailyAchievementToast(achievement);
                                                achieveToasts.Add(multiMatchQueueEntry);
                                            }
                                            else if (achievement.Scope == AchievementScope.Default ||
                                                     achievement.Scope == AchievementScope.Seasonal)
                                            {
                                                var dmsQueueEntry = new AchievementToast(achievement);
                                                achieveToasts.Add(dmsQueueEntry);
                                            }
                                        }

                                        if (achieveToasts.Count > 0)
                                        {
                                            CommonServiceFactory.GetService<ToasterManager>().Enqueue(achieveToasts);
                                        }
                                    }
                                }

                                // Resets the roll sequence for the next turn. Tower status comes
                                // from the last state in the response and the game from States[1],
                                // then SetDMSGame reloads the board as a non-initial load, so the
                                // pre/post data is not rebuilt here.
                                _currentRollSequenceNumber = 0;
                                _tower.Status = PlayTurnResponse.Data.States[PlayTurnResponse.Data.States.Length - 1].TowerStatus;
                                var newGame = PlayTurnResponse.Data.States[1].Game;
                                SetDMSGame(newGame, _tower);

                                // Tells listeners on the tower entity that its status changed.
                                Entities<TowerInfoModel>.RaiseEntityChanged(_tower);

                                // If the returned game's Id matches the id just taken from the
                                // tower status, child view models are told the opponent rolled,
                                // using the opponent's last roll.
                                if (_universalGameID == newGame.Id)
                                {
                                    this.RaiseMessageToChildViewModels("PlayerRolled", new PlayerRolledEvent
                                    {
                                        Game = _game,
                                        DieSkin = _opponentDieSkin,
                                        Rolls = _game.OpponentPlayer.LastRoll.Dice,
                                        IsDevicePlayer = false,
                                    }); 
                                }

                                // At game over the shared pre/post screen gets the new model and,
                                // for Lost or Won, a PostLoss or PostWinMaster state. It is then
                                // pushed and Game is cleared; any other status keeps the state the
                                // screen already had.
                                if (IsGameOver)
                                {
                                    var previousModel = CommonServiceFactory.GetService<DMSPrePostViewModel>();

                                    previousModel._data.gameModel = _DMSGameModel;

                                    // Otherwise this is normal win or lose state
                                    if (_DMSGameModel.Status == PvEGameStatus.Lost)
                                    {
                                        previousModel._data.state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.PostLoss;
                                    }
                                    // Check to see if this is a master win state
                                    else if (_DMSGameModel.Status == PvEGameStatus.Won)
                                    {
                                        previousModel._data.state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.PostWinMaster;
                                    }

                                    var rootModel = CommonServiceFactory.GetService<RootViewStack>();
                                    rootModel.Push(previousModel);

                                    this.Game = null;
                                }

                                // A response with exactly three states raises DMSGameOverEvent
                                // with _game and the tower.
                                if (PlayTurnResponse.Data.States.Length == 3)
                                {
                                    // game over!
                                    var evt = new DMSGameOverEvent
                                    {
                                        Game = _game,
                                        Tower = _tower
                                    };
                                    DomainEvents.Raise(evt);
                                }
                            }
                        }
                    });

            // Autoplay sends only the tower id and the wanted result. A normal submit sends the
            // tower's game id, the zero-based turn index (GetTurnCount() - 1), all rolls, the
            // score slot and the roll-validation flag.
            if (autoplayWin != null)
            {
                NetworkService.QueueNetworkRequest(
                    CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsAutoPlay(_tower.Tower.Id, autoplayWin, dmsRequestCallback));
            }
            else
            {
                NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().
                    DmsSubmitTurn(_tower.Tower.Id, _tower.Status.GameId, GetTurnCount() - 1, _game.DevicePlayer.Rolls, (int)_scoreType, _disableRollValidation, dmsRequestCallback));
            }
        }
        else
        {
            // A local-only turn ends here, with no request and no callback.
            IsSubmittingTurn = false;
        }
    }

    public bool IsRequestingRewind
    {
        // This is exposed on the view model so that we can handle the async
        // nature of the rewind in the constructor for the DMSGameboardView
        get
        {
            return _isRequestingRewind;
        }

        set
        {
            _isRequestingRewind = value;
            // Raised on every set so the view can follow the state of the rewind request.
            RaisePropertyChanged("IsRequestingRewind", IsRequestingRewind);
        }
    }

    /// <summary>
    /// Always completes the fresh start NUX, then starts a rewind only if none is pending. On
    /// success the FreshStart trigger plays and the returned game loads as an initial fresh start,
    /// which caches the tier and master indexes again and preloads PostWinMaster. On failure only
    /// the flag is cleared.
    /// </summary>
    public void RequestRewindDMSGame()
    {
        NewUserExperienceManager.CompleteDMSGameboardFreshStartNUX();
        
        if (!IsRequestingRewind)
        {
            IsRequestingRewind = true;
            CommonServiceFactory.GetService<TowersManager>().RequestRewindDMSGame(_tower, DMSGameModel, (success, game) =>
            {
                IsRequestingRewind = false;
                if (success)
                {
                    RaiseTrigger("FreshStart", null);
                    SetDMSGame(game, _tower, isInitialState: true, isFreshStart: true);
                }
            });
        }
    }

    /// <summary>
    /// Callback for a triple replay. On success the tower status and game come from the response,
    /// cached rolls for this game are dropped and the board reloads with a full property refresh.
    /// </summary>
    public void OnSuccessfulTripleReplay(MutateGameResponse game, Error error)
    {
        // Cleared first so another triple replay can be requested whatever the outcome.
        _isUsingTripleReplay = false;

        // show insufficient currency dialog
        if (game == null || error != null)
        {
            // unfortunate hack... MutateGame never gets called so we need to guess what was the reason it was not called was
            int inventoryQuantity = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(_game.DevicePlayer.DoOverStatus.CostCommodityKey);
            // If the player holds less of the cost commodity than the cost, the dialog asks for
            // the difference; a cost of 3 with 1 held asks for 2. Otherwise a generic failure
            // alert is shown.
            if (inventoryQuantity < _game.DevicePlayer.DoOverStatus.Cost)
            {
                InsufficientInventoryViewModel.Show(
                    _game.DevicePlayer.DoOverStatus.Cost - inventoryQuantity,
                    _game.DevicePlayer.DoOverStatus.CostCommodityKey,
                    LocalizationManager.GetString("InsufficientTripleReplayCommodity", "use a Triple Replay!", "Shown as the action text when the user doesn't have enough inventory to use a Triple Replay"),
                    "BonusRollStore"
                );
            }
            else
            {
                var alertEvent = new AlertEvent
                {
                    Title = string.Empty,
                    Message = LocalizationManager.GetString("TripleReplayFailed", "Using Triple Replay failed. Please try again.",
                        "This message is called when a user tries to use the Triple Replay feature but something goes wrong on the server call.")
                };
                DomainEvents.Raise(alertEvent);
            }
            return;
        }

        RaiseTrigger("TripleReplay", null);

        _tower.Status = game.TowerStatus;
        // Drops cached rolls for this game id before SetDMSGame rebuilds Game from the response.
        _gamesManager.RemoveCachedGameRolls(_universalGameID);
        SetDMSGame(game.Game, _tower);
        RaisePropertyChanged(null, null);
    }

    public override void Roll()
    {
        DMSRollLogic();
    }

    public void DMSRollLogic()
    {
        // Every roll completes the gameboard NUX. A triple replay replaces the normal roll when
        // its button shows, uses remain in this game and none is in flight; otherwise the base
        // roll logic runs without the tutorial flag.
        NewUserExperienceManager.CompleteDMSGameboardNUX(true);

        if (ShowTripleReplayButton && _game.DevicePlayer.DoOverStatus.NumberRemainingInGame > 0 && !_isUsingTripleReplay)
        {
            _isUsingTripleReplay = true;
            _gamesManager.ActivateDMSTripleReplay(_tower.Tower.Id, _game, _tower.Status.GameId, OnSuccessfulTripleReplay);
        }
        else
        {
            RollLogic(false);
        }
    }

    public TowerInfoModel GameboardTower
    {
        get
        {
            return _tower;
        }
    }

    public string FreshStartNuxText
    {
        get
        {
            // OpponentName fills the {0} in the localised template; string.Format throws if a
            // translation uses a higher placeholder index.
            string texFormat = LocalizationManager.GetString("FreeFreshStartTextBolded", "Oh no, <b>{0}</b> is pulling ahead! Use a <b>Fresh Start!</b> to save your Streak Chest!", "Shown during fresh start, when free");
            
            return string.Format(texFormat, OpponentName);
        }
    }

    public string FreshStartText
    {
        get
        {
            return LocalizationManager.GetString("PayFreshStartText", "Don't risk your Streak Chest! Fresh Start now for another chance to win!", "Shown during fresh start when it costs something.");
        }
    }

    protected override void RaiseBonusRollUsedEvent(bool isFree)
    {
        // The raised event carries the game, the tower and whether the bonus roll was free.
        BonusRollUsedEvent eventInfo = new BonusRollUsedEvent
        {
            Game = _game,
            Tower = _tower,
            WasFree = isFree,
        };

        DomainEvents.Raise(eventInfo);
    }
}
