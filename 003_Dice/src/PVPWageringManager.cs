/*
 * Drives the wagering PvP flow: it loads the tier configuration, picks an opponent and tier,
 * checks the BonusRoll balance, creates or accepts a game, and moves to the game board. It is a
 * registered service and a property-notifying behaviour, and views react to the names it passes to
 * RaisePropertyChanged. Awake registers the service and subscribes to the game-start and game-over
 * events. Start looks up collaborating services and listens for buddy selection. A selection then
 * leads to OnOpponentSelection, a confirmation dialog, OnCreateGameConfirmed, the network create
 * call and HandleCreatePVPWageringGame. A static extension class reads wager and reward amounts
 * from tier data and finished games.
 */
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using System;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using RentaFen;
using Opencoding.CommandHandlerSystem;

[RegisteredSingleton("PvPWagering")]
public class PVPWageringManager : PropertyNotifyingMonoBehaviour
{
    Game _game;
    UserService _userService;
    PlayerInfoManager _playerInfoManager;
    SelectBuddiesChallengeManager _selectBuddyManager;

    /// <summary>
    /// Set only by the property setters and the domain event handlers registered in Awake.
    /// </summary>
    private bool _gameStarted;
    private bool _gameCompleted;

    private PvPWageringConfigDto _configuration;
    private List<PvPWageringTierDto> _tiers;
    private PvPWageringTierDto _selectedTier;
    private PvPWageringBuddy _selectedOpponent;

    private bool _hasPlayedFreeEntry;
    /// <summary>
    /// True when this player picked the opponent from the list. Answering a challenge or starting a
    /// rematch sets it false, and that rules out the free entry.
    /// </summary>
    private bool _isChallenger;
    /// <summary>
    /// Records whether the create request in flight was sent as a free game; its response handler
    /// reads it.
    /// </summary>
    private bool _isFreeGameRequest;

    #region Properties

    public Game Game
    {
        get { return _game; }
        set { _game = value; }
    }

    public UserService UserService
    {
        get { return _userService; }
        set { _userService = value; }
    }

    public PlayerInfoManager PlayerInfoManager
    {
        get { return _playerInfoManager; }
        set { _playerInfoManager = value; }
    }

    public SelectBuddiesChallengeManager SelectBuddyManager
    {
        get { return _selectBuddyManager; }
    }

    public bool GameStarted
    {
        get { return _gameStarted; }
        set
        {
            _gameStarted = value;
            RaisePropertyChanged("GameStarted");
        }
    }

    public bool GameCompleted
    {
        get { return _gameCompleted; }
        set
        {
            _gameCompleted = value;
            RaisePropertyChanged("GameCompleted");
        }
    }

    public PvPWageringConfigDto Configuration
    {
        get { return _configuration; }
        set
        {
            _configuration = value;
            RaisePropertyChanged("Configuration");
        }
    }

    /// <summary>
    /// Has no setter; it is filled only when a configuration response succeeds.
    /// </summary>
    public List<PvPWageringTierDto> Tiers
    {
        get { return _tiers; }
    }

    public PvPWageringTierDto SelectedTier
    {
        get { return _selectedTier; }
        set
        {
            _selectedTier = value;
            RaisePropertyChanged("SelectedTier");
        }
    }

    public PvPWageringBuddy SelectedOpponent
    {
        get { return _selectedOpponent; }
        // Unlike the other setters, this one raises no change notification.
        set { _selectedOpponent = value; }
    }

    public bool HasPlayedFreeEntry
    {
        get { return _hasPlayedFreeEntry; }
        set { _hasPlayedFreeEntry = value; }
    }

    public bool IsFreeEntryAvailable
    {
        // Reads Configuration without a null check, so it needs the configuration to be loaded
        // first.
        get { return Configuration.FreeEntryAvailable && !HasPlayedFreeEntry; }
    }

    public bool IsWageringEnabled
    {
        get
        {
            // Requires a loaded configuration, a tier list that passes the NullSafeEmpty check,
            // Enabled user status and a non-null unlocked flag on the first tier. For example, a
            // first tier whose TierUnlocked is null gives false even for an enabled user.
            if (_configuration != null && !_tiers.NullSafeEmpty() && _configuration.UserStatus == PvPWageringUserStatus.Enabled && _tiers[0].TierUnlocked != null)
                return _tiers[0].TierUnlocked.Value;
            return false;
        }
    }

    #endregion

    protected void Awake ()
    {
        // Registers this instance so that CommonServiceFactory.GetService<PVPWageringManager>
        // returns it, as the feature gate does.
        CommonServiceFactory.Register(this);
        GameStarted = false;

        // Hook into a game starting
        DomainEvents.RegisterDomainEventHandler<PvPGameStartedEvent>(evt =>
        {
            _game = evt.Game;
            GameStarted = true;
        });

        // The game-over handler stores the finished game before calling Refresh, because Refresh
        // reads the tier from _game.
        DomainEvents.RegisterDomainEventHandler<GameOverEvent>(evt =>
        {
            _game = evt.Game;
            GameCompleted = true;

            Refresh();
        });

        // Register the test mode command handlers
        CommandHandlers.RegisterCommandHandlers(this);
    }

    private void Start()
    {
        _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
        _selectBuddyManager = CommonServiceFactory.GetService<SelectBuddiesChallengeManager>();
        _userService = CommonServiceFactory.GetService<UserService>();

        // The subscription is added in Start, after _selectBuddyManager has been looked up, so
        // buddy selections reach this manager only once Start has run.
        _selectBuddyManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "PVPWageringBuddySelectedInList")
            {
                // Only the list-selection notification is handled; the newly selected buddy is
                // passed on to OnOpponentSelection.
                OnOpponentSelection(_selectBuddyManager.PVPWageringBuddySelectedInList);
            }
        };
    }

    public void Refresh()
    {
        // Needs _game set and does nothing when the game has no tier. It assigns the field
        // directly, not through SelectedTier, and raises one notification with a null name.
        if (_game.PvPWageringTier != null)
        {
            _selectedTier = _game.PvPWageringTier;
            RaisePropertyChanged(null);
        }
    }

    public void RequestConfiguration()
    {
        // The configuration arrives later through the queued request's callback, not as a return
        // value.
        NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetWageringConfig(response =>
        {
            HandleReceivedWageringConfiguration(response);
        }));
    }

    private void HandleReceivedWageringConfiguration(Response<PvPWageringConfigResponse> response)
    {
        // An error or empty response is ignored, so the earlier configuration and tiers stay and
        // no notification is raised.
        if (response.Error == null && response.Data != null)
        {
            // "Configuration" is raised before the tiers are replaced. "WageringTiers" comes last,
            // after the assets manager is initialised, so listeners to it, such as the feature
            // gate, see both the configuration and the tiers.
            Configuration = response.Data.Configuration;
            _tiers = response.Data.Tiers;
            CommonServiceFactory.GetService<PvpWageringAssetsManager>().Init(_tiers);
            RaisePropertyChanged("WageringTiers");
        }
    }

    public bool CanCreateFreeGame()
    {
        // Free play needs an unused free entry, a selected tier whose name contains Bronze, and
        // this player as challenger. A Bronze tier while answering a challenge therefore returns
        // false.
        return IsFreeEntryAvailable && _selectedTier.TierName.Contains("Bronze") && _isChallenger;
    }

    public void CreatePVPWageringGame(Action onComplete = null)
    {
        // For example, a tier wagering 5 BonusRoll sends commodity BonusRoll with quantity 5,
        // while a free game sends a null commodity with quantity 0.
        var wagerCommodity = "BonusRoll";
        var currencyWager = _selectedTier.GetWager(wagerCommodity);
        // Recorded before the branch below changes HasPlayedFreeEntry, so the response handler
        // still knows this request was free.
        _isFreeGameRequest = CanCreateFreeGame();
        if (CanCreateFreeGame())
        {
            currencyWager = 0;
            wagerCommodity = null;
            // Once this is set, CanCreateFreeGame is false for the rest of this flow, so the later
            // check treats the game as paid.
            HasPlayedFreeEntry = true;
        }

        // Sends the tier key, the chosen opponent and StartContext.Extension; the callback passes
        // onComplete on to the response handler.
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .CreatePVPWageringGame(_selectedTier.TierKey, wagerCommodity, currencyWager, _selectedOpponent,
                StartContext.Extension, true, gameResponse =>
            {
                HandleCreatePVPWageringGame(gameResponse, onComplete);
            });
        NetworkService.QueueNetworkRequest(request);
    }

    private void HandleCreatePVPWageringGame(Response<GameGetResponse> response, Action onComplete = null)
    {
        // A failed create shows an alert and never calls onComplete.
        if (response.Error == null && response.Data != null && response.Data.Game != null)
        {
            // Update XB inv locally
            CommonServiceFactory.GetService<InventoryService>()
                .AdjustInventoryLocally("BonusRoll", _isFreeGameRequest ? 0 : -1 * _selectedTier.GetWager("BonusRoll"));

            // The BonusRoll count was already lowered by the wager, for example by 5 for a tier
            // wagering 5 or by 0 for a free game, before the game is downloaded by its id.
            CommonServiceFactory.GetService<GamesManager>()
                .DownloadGame(response.Data.Game.GameId, (error, game) =>
                {
                    // A download error or a missing game shows the open-game alert, and onComplete
                    // is not called.
                    if (error != null || game == null)
                    {
                        AlertEvent alertEvent = new AlertEvent();
                        alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null);
                        alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null);
                        DomainEvents.Raise(alertEvent);
                    }
                    else
                    {
                        if (CanCreateFreeGame())
                        {
                            HasPlayedFreeEntry = true;
                        }

                        // Switch to PvP GameBoard
                        var pvpGame = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                        // Without a board view nothing switches and onComplete is not called.
                        if (pvpGame != null)
                        {
                            pvpGame.Game = game;

                            // Return to root view stack
                            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
                            // The root stack is popped before the board is shown.
                            pvpGame.Show(false);
                            game = null; // let it go

                            // onComplete runs only after the board is shown. When it comes from
                            // OnCreateGameConfirmed, it is OnPVPGameCreationCompleted, which
                            // transitions the lobby out.
                            if (onComplete != null)
                            {
                                onComplete();
                            }
                        }
                    }
                });
        }
        else
        {
            // Gives back the free entry only if this request used it, so a failed paid game leaves
            // the flag as it was.
            if (_isFreeGameRequest)
            {
                HasPlayedFreeEntry = false;
            }
            // Clears the lobby's loading state before the alert is raised.
            if (CommonServiceFactory.GetService<Views>().WageringLobbyViewModel != null)
            {
                CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.IsLoading = false;
            }
            AlertEvent alertEvent = new AlertEvent();
            alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null);
            alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null);
            DomainEvents.Raise(alertEvent);
        }
    }

    #region Accept / Decline Logic

    public void ShowAcceptOrDeclineChallengeDialog(Game game, PvPWageringTierDto tierDto)
    {
        // Receiving a challenge makes this player the opponent, so CanCreateFreeGame is false for
        // this game.
        _isChallenger = false;
        _game = game;
        _selectedTier = tierDto;
        // The challenger's PlayerDto is converted to the buddy shape used for every selected
        // opponent.
        SelectedOpponent = ConvertPlayerToBuddy(game.OpponentPlayer);

        PVPWageringDialogViewModel dialog = CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel;
        // The dialog calls back into OnChallengeAccepted or OnChallengeDeclined, which rely on the
        // _game and _selectedTier set above.
        dialog.ShowChallengeReceived(OnChallengeAccepted, OnChallengeDeclined);
    }

    private void OnChallengeAccepted()
    {
        // Shortfall is the wager minus the BonusRoll held. For example, a wager of 5 with 3 held
        // gives 2 and opens the purchase prompt. With 5 or more held the value is zero or less and
        // the game is accepted.
        int remainingTierPrice = _selectedTier.GetWager("BonusRoll") - CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity("BonusRoll");
        if (remainingTierPrice > 0)
        {
            // Check to make sure the player can afford to play.
            InsufficientInventoryViewModel.Show(remainingTierPrice, "BonusRoll", LocalizationManager.GetString("PlayPvpWagering", "play this High Rollers game", "Shown in the 'not enough currency' pop up if the player s trying to start a High Rollers game with not enough funds"), "BonusRollStore");
        }
        else
        {
            // Acceptance is recorded on the local game object before the board is pushed; this
            // method makes no network call.
            _game.IsGameAccepted = true;
            _game.Status = GameStatus.Active;
            PVPGameBoardViewModel pvpGame = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
            if (pvpGame != null)
            {
                pvpGame.Game = _game;

                // Push to PvPGame
                CommonServiceFactory.GetService<RootViewStack>().Push(pvpGame, false, true);
            }
        }
    }

    private void OnChallengeDeclined()
    {
        // A decline is sent as a turn submission with true as the first flag. Only the error path
        // changes what the user sees.
        CommonServiceFactory.GetService<GamesManager>().SubmitTurn(_game, true, false, false, false, (error, updatedGame) =>
        {
            if (error != null)
            {
                AlertEvent alertEvent = new AlertEvent();
                alertEvent.Title = LocalizationManager.GetString("DeclineMatchError", "Unable to Decline Game", "Shown when there is a server error declining a game");
                alertEvent.Message = LocalizationManager.GetString("DeclineMatchErrorMEssage", "We ran into an error while declining the game. Please try again in a moment.", "This message is called when an error is recieved while declining a game.");
                DomainEvents.Raise(alertEvent);
                return;
            }
        });
    }

    #endregion

    #region Game Start Confirmation

    /// <summary>
    /// These three forwarders call their view only when the view exists.
    /// </summary>
    public void OnWageringLobbyOpen()
    {
        if (CommonServiceFactory.GetService<Views>().WageringLobbyViewModel == null) { return; }

        CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.OnWageringLobbyOpen();
    }

    public void OnSelectOpponentOpen()
    {
        if (CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView == null) { return; }

        CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView.OnSelectOpponentOpen();
    }

    public void OnPVPGameCreationCompleted()
    {
        if (CommonServiceFactory.GetService<Views>().WageringLobbyViewModel == null) { return; }

        // Used as the onComplete callback after a successful create; it transitions the wagering
        // lobby out.
        CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.TransitionOut(false);
    }

    /// <summary>
    /// A rematch skips the confirmation dialog and goes straight to the balance check and create.
    /// Because _isChallenger is set false, a rematch is always a paid game.
    /// </summary>
    public void Rematch(PlayerDto player)
    {
        _isChallenger = false;
        SelectedOpponent = ConvertPlayerToBuddy(player);
        OnCreateGameConfirmed();
    }

    public void OnOpponentSelection(PvPWageringBuddy user)
    {
        _isChallenger = true;
        // A null user keeps the previously selected opponent.
        if (user != null)
        {
            _selectedOpponent = user;
        }

        if (CanCreateFreeGame())
        {
            // For a free game, the chosen buddy is replaced by the configuration's bot, so free
            // entries are played against it.
            _selectedOpponent = Configuration.FreeEntryBot;
        }

        // Call for the confirmation popup after the opponent is selected.
        var dialog = CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel;
        // Confirming leads to OnCreateGameConfirmed, and cancelling does nothing.
        dialog.ShowGameStart(OnCreateGameConfirmed, OnGameCreationCancelled);
    }

    public void OnCreateGameConfirmed()
    {
        // Uses the same shortfall as accepting a challenge, but a free game skips it. For example,
        // holding 0 BonusRoll against a Bronze wager still creates the game while the free entry
        // is available.
        int remainingTierPrice = _selectedTier.GetWager("BonusRoll") - CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity("BonusRoll");
        if (remainingTierPrice > 0 && !CanCreateFreeGame())
        {
            // Check to make sure the player can afford to play.
            InsufficientInventoryViewModel.Show(remainingTierPrice, "BonusRoll", LocalizationManager.GetString("PlayPvpWagering", "play this High Rollers game", "Shown in the 'not enough currency' pop up if the player s trying to start a High Rollers game with not enough funds"), "BonusRollStore");
            // Skipped if the lobby view is absent, like the null-checked lobby calls above.
            if (CommonServiceFactory.GetService<Views>().WageringLobbyViewModel != null)
            {
                CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.IsLoading = false;
            }
        }
        else
        {
            // On success, OnPVPGameCreationCompleted runs after the board is shown.
            CreatePVPWageringGame(OnPVPGameCreationCompleted);
        }
    }

    private void OnGameCreationCancelled()
    {
        //---No logic, just disappear
    }

    public void OnCancelCounterChallenge()
    {
    }

    public void OnGameConfirmed()
    {
    }

    /// <summary>
    /// Copies display, picture, vanity and id fields into a new buddy; a null player throws on the
    /// first read.
    /// </summary>
    private PvPWageringBuddy ConvertPlayerToBuddy(PlayerDto player)
    {
        PvPWageringBuddy output = new PvPWageringBuddy();
        output.DisplayName = player.DisplayName;
        output.EquippedVanityItems = player.EquippedVanityItems;
        output.Id = player.UserId;
        output.Name = player.Name;
        output.PictureUrlSmall = player.PictureUrlSmall;
        output.PictureUrlMedium = player.PictureUrlMedium;
        output.PictureUrlLarge = player.PictureUrlLarge;
        return output;
    }

    #endregion

    #region TestMode CommandHandlers

    /// <summary>
    /// No-op callback passed to the dialog boxes shown by the test commands.
    /// </summary>
    private Action dummy= delegate ()
    {
    };
    /// <summary>
    /// Each dialog command shows its dialog with no-op callbacks, and only when the dialog view
    /// exists.
    /// </summary>
    [CommandHandler(Name = "showpvpwageringdialog_gamestart", Description = "Show the PVP Wagering Dialog box for game start.")]
    public void TestShow_gameStart()
    {
        if (CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel != null)
        {
            CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowGameStart(dummy, dummy);
        }
    }

    [CommandHandler(Name = "showpvpwageringdialog_rematch", Description = "Show the PVP Wagering Dialog box for rematch confirmation.")]
    public void TestShow_rematch()
    {
        if (CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel != null)
        {
            CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowConfirmRematch(dummy, dummy);
        }
    }

    [CommandHandler(Name = "showpvpwageringdialog_challengereceived", Description = "Show the PVP Wagering Dialog box for accepting challenges.")]
    public void TestShow_challengeReceived()
    {
        if (CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel != null)
        {
            CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowChallengeReceived(dummy, dummy);
        }
    }

    [CommandHandler(Name = "showpvpwageringdialog_challengedeclined", Description = "Show the PVP Wagering Dialog box for finding a lucky match.")]
    public void TestShow_challengeDeclined()
    {
        if (CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel != null)
        {
            CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowChallengeDeclined(dummy, dummy);
        }
    }

    /// <summary>
    /// Uses whichever buddy is currently selected in the list together with the current tier, and
    /// skips both the confirmation dialog and the balance check.
    /// </summary>
    [CommandHandler(Name = "startpvpwageringgame", Description = "This creates a pvp wagering game")]
    public void CreatePVPWageringGame()
    {
        _selectedOpponent = _selectBuddyManager.PVPWageringBuddySelectedInList;
        CreatePVPWageringGame(OnPVPGameCreationCompleted);
    }

    [CommandHandler(Name = "mockpvpwageringchallenge", Description = "This mocks receiving a pvp wagering challenge")]
    public void MockPVPWageringChallenge()
    {
        // Requires the PvPWagering feature and at least one suggested user, then creates a game
        // the same way as the command above.
        if (Singleton<FeatureService>.Instance.HasFeature("PvPWagering") == false) return;
        if (_selectBuddyManager.SuggestedUsers.Count < 1) return;

        _selectedOpponent = _selectBuddyManager.PVPWageringBuddySelectedInList;
        CreatePVPWageringGame(OnPVPGameCreationCompleted);
    }

    #endregion
}

public static class PvpWageringGameRewards
{
    /// <summary>
    /// Returns the quantity of the first winner-reward adjustment whose key matches the commodity,
    /// or 0 when none matches. For example, the adjustments [A 10, BonusRoll 4] with BonusRoll give
    /// 4.
    /// </summary>
    public static int GetWinnerReward(this PvPWageringTierDto tierDto, string commodity)
    {
        int reward = 0;
        for (int i = 0; i < tierDto.WinnerRewards.Adjustments.Count; i++)
        {
            if (tierDto.WinnerRewards.Adjustments[i].CommodityKey == commodity)
            {
                reward = tierDto.WinnerRewards.Adjustments[i].Quantity;
                break;
            }
        }

        return reward;
    }

    /// <summary>
    /// Uses the same first-match lookup over the wager adjustments, so an unknown commodity gives a
    /// wager of 0. The manager relies on it for prices and shortfalls.
    /// </summary>
    public static int GetWager(this PvPWageringTierDto tierDto, string wagerCommodity)
    {
        int value = 0;
        for (int i = 0; i < tierDto.Wager.Adjustments.Count; i++)
        {
            if (tierDto.Wager.Adjustments[i].CommodityKey == wagerCommodity)
            {
                value = tierDto.Wager.Adjustments[i].Quantity;
                break;
            }
        }

        return value;
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated commodity key, so each key may appear only once in the
    /// wager list.
    /// </summary>
    public static Dictionary<string, int> GetWagers(this PvPWageringTierDto tierDto)
    {
        var wagers = new Dictionary<string, int>();
        for (int i = 0; i < tierDto.Wager.Adjustments.Count; i++)
        {
            wagers.Add(tierDto.Wager.Adjustments[i].CommodityKey, tierDto.Wager.Adjustments[i].Quantity);
        }

        return wagers;
    }

    /// <summary>
    /// Returns 0 when the game has no tier or is not over. Otherwise Win and QuitLoss read the
    /// winner rewards, Loss and QuitWin read the loser rewards, and any other outcome reads the tie
    /// rewards; the first matching commodity's quantity is returned.
    /// </summary>
    public static int GetPvPWageringCurrentPlayerGameOverReward(this Game game, string commodity)
    {
        if (game.PvPWageringTier == null || !game.IsGameOver) { return 0; }

        InventoryAdjustmentDto outcomeRewards;
        if (game.Outcome == GameOutcome.Win || game.Outcome == GameOutcome.QuitLoss)
        {
            outcomeRewards = game.PvPWageringTier.WinnerRewards;
        }
        else if (game.Outcome == GameOutcome.Loss || game.Outcome == GameOutcome.QuitWin)
        {
            outcomeRewards = game.PvPWageringTier.LoserRewards;
        }
        else
        {
            outcomeRewards = game.PvPWageringTier.TieRewards;
        }

        int reward = 0;
        for (int i = 0; i < outcomeRewards.Adjustments.Count; i++)
        {
            if (outcomeRewards.Adjustments[i].CommodityKey == commodity)
            {
                reward = outcomeRewards.Adjustments[i].Quantity;
                break;
            }
        }

        return reward;
    }

    /// <summary>
    /// Uses the same outcome mapping but returns every commodity in the chosen list. It returns an
    /// empty dictionary when the game has no tier or is not over, and throws on a repeated key.
    /// </summary>
    public static Dictionary<string, int> GetPvPWageringCurrentPlayerGameOverRewards(this Game game)
    {
        var wagers = new Dictionary<string, int>();
        if (game.PvPWageringTier == null || !game.IsGameOver) { return wagers; }

        InventoryAdjustmentDto outcomeRewards;
        if (game.Outcome == GameOutcome.Win || game.Outcome == GameOutcome.QuitLoss)
        {
            outcomeRewards = game.PvPWageringTier.WinnerRewards;
        }
        else if (game.Outcome == GameOutcome.Loss || game.Outcome == GameOutcome.QuitWin)
        {
            outcomeRewards = game.PvPWageringTier.LoserRewards;
        }
        else
        {
            outcomeRewards = game.PvPWageringTier.TieRewards;
        }

        for (int i = 0; i < outcomeRewards.Adjustments.Count; i++)
        {
            wagers.Add(outcomeRewards.Adjustments[i].CommodityKey, outcomeRewards.Adjustments[i].Quantity);
        }

        return wagers;
    }
}
