/*
 * A Unity component that, only when the "RecurringChallenges" feature is on, registers itself as a
 * service and holds the sprites, names and ids shown on gifting-game screens. Start wires it up:
 * it obtains the vanity, texture and player-info services, listens for opponent and
 * buddy-selection changes, registers domain event handlers, then waits for services and
 * authentication before handling push messages. Sprite loads are asynchronous, and each completion
 * assigns the sprite and raises a property change so bound views refresh. Starting a gift game
 * queues a create request, downloads the created game and pushes the board view, with a localized
 * alert on failure. Console command handlers drive these paths for testing.
 */
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.GiftingGame;

[RegisteredSingleton()]
public class GiftDuplicateManager : PropertyNotifyingMonoBehaviour {

    private PlayerInfoManager _playerInfoManager;
    /// <summary>
    /// Assigned through a WaitForService callback in Start, so it can still be null for a while
    /// after Start has begun.
    /// </summary>
    private VanityItemManager _vanityItemManager;
    private Dice.Client.TextureManager _textureManager;

    #region Opponent Picture/Frame

    /// <summary>
    /// Falls back to the default frame sprite until an opponent frame has been loaded.
    /// </summary>
    public Sprite OpponentVanityFrame {
        get {
            return _opponentVanityFrame != null ? _opponentVanityFrame : CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        }
    }

    /// <summary>
    /// Key of the opponent frame last loaded. Start's handler compares against it so the same frame
    /// is not loaded twice.
    /// </summary>
    private string _opponentVanityFrameCommodityKey;
    private Sprite _opponentVanityFrame;

    private Sprite _opponentProfilePicture;

    public Sprite OpponentProfilePicture {
        get {
            const int DefaultOpponentAvatarId = -1;
            // The default picture is chosen by the opponent's UserId, or by -1 when no opponent
            // has been added. This reads _playerInfoManager, so it needs Start to have set that
            // field.
            var opponentAvatarId = _playerInfoManager.LastOpponentAdded != null ? _playerInfoManager.LastOpponentAdded.UserId : DefaultOpponentAvatarId;
            return _opponentProfilePicture != null ? _opponentProfilePicture : CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(opponentAvatarId);
        }
    }

    #endregion

    #region Player Picture/Frame

    public Sprite PlayerProfilePicture {
        get;
        private set;
    }

    /// <summary>
    /// Key of the player frame last loaded successfully. LoadPlayerVanityFramePicture compares
    /// against it to skip reloading the same frame.
    /// </summary>
    private string _playerFrameCommodityKey;

    public Sprite PlayerVanityFramePicture {
        get;
        private set;
    }

    #endregion

    #region SelectedFriend Picture/Frame

    public Sprite SelectedFriendProfilePicture {
        get;
        private set;
    }

    public Sprite SelectedFriendFramePicture {
        get;
        private set;
    }

    #endregion

    #region User Display Name

    /// <summary>
    /// Empty when the feature is off or no user is signed in.
    /// </summary>
    public string PlayerDisplayName {
        get {
            if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
                return string.Empty;
            }
            var user = CommonServiceFactory.GetService<UserService>();
            return user.User == null ? string.Empty : user.User.DisplayName;
        }
    }

    #endregion

    /// <summary>
    /// Set by the gifting event, the test commands and the duplicate-panel command, and read by the
    /// parameterless StartGiftGame.
    /// </summary>
    public string DuplicateItemCommodityKey {
        get;
        set;
    }

    /// <summary>
    /// -1 means no friend is selected. LoadSelectedFriendPicture treats any value of -1 or below
    /// that way, and the buddy-selection listener in Start sets it.
    /// </summary>
    private int _selectedFriendId = -1;

    public int SelectedFriendId {
        get { return _selectedFriendId; }
        set {
            _selectedFriendId = value;
        }
    }



    /// <summary>
    /// Starts from the default frame, then loads the equipped frame only when it is not the classic
    /// frame and its key differs from the key last loaded.
    /// </summary>
    public void LoadPlayerVanityFramePicture() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        PlayerVanityFramePicture = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;

        // Uses _vanityItemManager, which Start assigns asynchronously, so this needs that service
        // to have arrived.
        var vanityFrameItem = _vanityItemManager.GetEquippedVanityItemForCurrentPlayer(VanityItemManager.VanityFrameDomain);
        var frameCommodityKey = vanityFrameItem.CommodityKey;

        if (frameCommodityKey != VanityItemManager.ClassicVanityFrameCommodityKey && _playerFrameCommodityKey != frameCommodityKey) {
            // The key is recorded only when a texture arrives, so a failed load is attempted again
            // on the next call.
            _vanityItemManager.LoadVanityFrameSpriteFromCommodityKey(frameCommodityKey, (texture) => {
                if (texture != null) {
                    _playerFrameCommodityKey = frameCommodityKey;
                    PlayerVanityFramePicture = texture;
                    RaisePropertyChanged("PlayerVanityFramePicture");
                }
            });
        }

        // This fires before the async load completes; the loaded sprite raises its own change
        // notification when assigned.
        RaisePropertyChanged("PlayerVanityFramePicture");
    }

    /// <summary>
    /// Does nothing until Start has set the texture manager. The default picture is keyed by the
    /// user Id, or by -1 when there is no user, and is announced at once so views show something
    /// before the real picture arrives.
    /// </summary>
    public void LoadPlayerProfilePicture() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        if (_textureManager == null) return;
        var user = CommonServiceFactory.GetService<UserService>();
        PlayerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(user.User != null ? user.User.Id : -1);
        RaisePropertyChanged("PlayerProfilePicture");
        // With no user or no medium picture URL, the default picture stays.
        if (user.User == null || user.User.UserPicture.Medium == null) return;
        _textureManager.GetSpriteAsync(user.User.UserPicture.Medium, true, (texture) => {
            PlayerProfilePicture = texture;
            RaisePropertyChanged("PlayerProfilePicture");
        });

    }

    /// <summary>
    /// Assigns the default picture only when no friend is selected. Otherwise the picture property
    /// is left as it was, and the change notification is raised in both cases.
    /// </summary>
    public void LoadSelectedFriendPicture() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        if (SelectedFriendId <= -1) {
            SelectedFriendProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(-1);
        }
        RaisePropertyChanged("SelectedFriendProfilePicture");
    }

    public void TestSetDuplicateItem() {
        // The left operand is a non-null literal, so the key is always set to
        // "Rainbow.VanityDice".
        DuplicateItemCommodityKey = "Rainbow.VanityDice" ?? "SkyBlue.VanityDice";
    }

    /// <summary>
    /// Registering in Awake, which Unity runs before any Start, lets other components find this
    /// service from their own Start. With the feature off, it is never registered.
    /// </summary>
    private void Awake() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        CommonServiceFactory.Register<GiftDuplicateManager>(this);
    }

    /// <summary>
    /// Runs as a coroutine so it can pause until authentication is ready without blocking the
    /// frame.
    /// </summary>
    IEnumerator Start() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            yield break;
        }
        Opencoding.CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(this);

        // The callback may run later, so _vanityItemManager can still be null right after this
        // line.
        ServiceUtility.WaitForService<VanityItemManager>(vanityItemManager => _vanityItemManager = vanityItemManager);
        _textureManager = CommonServiceFactory.GetService<Dice.Client.TextureManager>();
        _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();

        //Load opponent picture/frame
        _playerInfoManager.OnPropertyChanged += (propertyName) => {
            // Notifications are ignored while no opponent exists, and only "LastOpponentAdded"
            // triggers loading.
            if (_playerInfoManager.LastOpponentAdded == null) return;

            if (propertyName == "LastOpponentAdded") {
                var opponentVanityFrameCommodity = _playerInfoManager.LastOpponentAdded.EquippedVanityItems.GetCommodityKeyForVanityFrame();
                // A new opponent who has the same frame as the last one keeps the frame already
                // loaded.
                if (opponentVanityFrameCommodity != _opponentVanityFrameCommodityKey) {
                    _vanityItemManager.LoadVanityFrameSprite(_playerInfoManager.LastOpponentAdded.EquippedVanityItems, (texture) => {
                        // The key is recorded even when the texture is null, in which case
                        // OpponentVanityFrame returns the default frame.
                        _opponentVanityFrameCommodityKey = opponentVanityFrameCommodity;
                        _opponentVanityFrame = texture;
                        RaisePropertyChanged("OpponentVanityFrame");
                    });
                }

                // The large picture is fetched only when a URL exists, and a null texture is
                // ignored.
                if (_playerInfoManager.LastOpponentAdded.PictureUrlLarge != null) {

                    _textureManager.GetSpriteAsync(_playerInfoManager.LastOpponentAdded.PictureUrlLarge, true, (texture) => {
                        if (texture != null) {
                            _opponentProfilePicture = texture;
                            RaisePropertyChanged("OpponentProfilePicture");
                        }
                    });
                }
            } else if (propertyName == "LatestPlayerData") {
            }
        };

        CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().OnPropertyChanged += (propertyName) => {
            if (propertyName == "BuddySelectedInTheBuddiesList") {
                // Copies the user id of the buddy picked in the list, which the parameterless
                // StartGiftGame then uses as the opponent.
                SelectedFriendId = CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().GiftDuplicateBuddySelectedInList.User.UserId;
            }
        };

        // This handler is registered at once, before the authentication wait below.
        DomainEvents.RegisterDomainEventHandler<GiftingGameAvailableEvent>((evt) => {
            HandlerGiftingGameAvailableEvent(evt);
        });

        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        // WaitWhile is checked each frame until services are initialized and the player is ready
        // to play.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
        DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>((evt) => {
            // Only gift-challenge pushes that opened the app are handled, by downloading the game
            // named in the message.
            if (evt.IsFromAppOpen && evt.Message.Type == PushMessageType.GiftGameChallengeForRecipient) {
                CommonServiceFactory.GetService<GamesManager>().DownloadGame(evt.Message.GameId, HandlerNewGiftingGameForRecipient);
            }
        });
    }

    /// <summary>
    /// Called after a download. It finds the game's summary by GameId, fills the challenge-request
    /// view model and transitions to it. A download error, a null game or a missing summary all
    /// raise the same localized alert.
    /// </summary>
    private void HandlerNewGiftingGameForRecipient(Error error, Game game) {
        if (error == null && game != null) {
            // FirstOrDefault gives null when no summary matches, which selects the alert branch.
            GameInfoDto gameSummaryInfo = CommonServiceFactory.GetService<GamesManager>().GameSummaries.Where(gameInSummary => gameInSummary.GameId == game.GameId).FirstOrDefault();
            if (gameSummaryInfo != null) {
                CommonServiceFactory.GetService<Views>().RecurringChallengeGiftingGameChallengeRequestViewModel.SetDataVM(gameSummaryInfo, null, null, null, true);
                CommonServiceFactory.GetService<Views>().RecurringChallengeGiftingGameChallengeRequestViewModel.Transition();
            } else {
                var alert = new AlertEvent();
                alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
                alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
                DomainEvents.Raise(alert);
            }
        } else {
            var alert = new AlertEvent();
            alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
            alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
            DomainEvents.Raise(alert);
        }
    }

    /// <summary>
    /// Stores the duplicated item's key so that the parameterless StartGiftGame can use it, then
    /// shows the gift-duplicate view.
    /// </summary>
    private void HandlerGiftingGameAvailableEvent(GiftingGameAvailableEvent evt) {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        DuplicateItemCommodityKey = evt.CommodityKey;        
        RecurringChallengeGiftDuplicateViewModel.Show();
    }

    /// <summary>
    /// Uses the stored friend id and item key, so both must be set before this call.
    /// </summary>
    public void StartGiftGame(bool feelingLuckyGame = false) {
        StartGiftGame(SelectedFriendId, DuplicateItemCommodityKey, feelingLuckyGame);
    }

    public void StartGiftGame(int opponentIdValue, string commodityKey, bool feelingLuckyGame = false) {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        // A feeling-lucky game sends a null opponent id, so opponentIdValue is ignored. For
        // example, StartGiftGame(42, "k", true) sends null.
        int? opponentId = null;
        if (!feelingLuckyGame)
            opponentId = opponentIdValue;
        NetworkRequest gameCreateRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateGiftGame(commodityKey, opponentId, StartContext.Default, true, gameResponse => {
            // A null response or a server error raises the alert. Data without a game falls to the
            // last branch, which only logs.
            if (gameResponse == null || gameResponse.Error != null) {
                var alert = new AlertEvent();
                alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
                alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
                DomainEvents.Raise(alert);
                Debug.Log("Failed");
            } else if (gameResponse.Data != null && gameResponse.Data.Game != null) {
                // The create response holds only the game's id, so the full game is downloaded
                // before it is shown.
                CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, (error, game) => {
                    if (error != null || game == null) {
                        var alert = new AlertEvent();
                        alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
                        alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
                        DomainEvents.Raise(alert);
                    } else {
                        var gameView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                        // If the board view is null, nothing is shown and no alert is raised.
                        if (gameView != null) {
                            gameView.Game = game;
                            CommonServiceFactory.GetService<RootViewStack>().Push(gameView, false, true);
                            game = null;
                        }
                    }
                });
            } else {
                Debug.LogError("Got response with null data");
            }
        });
        // Queued only; the callbacks above run when the response arrives.
        NetworkService.QueueNetworkRequest(gameCreateRequest);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "startgiftgame", Description = "Start gigting game")]
    public void TestStartGiftGame(int opponentID) {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        // Sets the test key first, so the game always starts with "Rainbow.VanityDice".
        TestSetDuplicateItem();
        var opponentIdValue = opponentID;
        StartGiftGame(opponentIdValue, DuplicateItemCommodityKey, false);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "loadgiftcompletepanel", Description = "Just opens panel")]
    public void LoadGiftCompletePanel() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        TestSetDuplicateItem();
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "loadgiftduplicatepanel", Description = "Opens gift duplicate panel. Tap duplicated commodity key, i.e: Social.VanityDice")]
    public void LoadGiftDuplicatePanel(string commodityKeyDuplicatedDiceToGive) {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        DuplicateItemCommodityKey = commodityKeyDuplicatedDiceToGive;
        RecurringChallengeGiftDuplicateViewModel.Show();
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "getgames", Description = "get games list - debug")]
    public void GetGames() {
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges")) {
            return;
        }
        // Sends an empty version list, and the result is only logged. An error is reported through
        // IntegrationTest.Fail.
        NetworkRequest gameListRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetGames(new List<GameVersionDto>(), gamesListResponse => {
            if (gamesListResponse.Error != null) {
                IntegrationTest.Fail("Error getting games list from API: " + gamesListResponse.Error);
            } else if (gamesListResponse.Data == null) {
                Debug.Log("Got response with null data");
            } else {
                Debug.Log("Got response " + gamesListResponse.Data);
            }
        });
        NetworkService.QueueNetworkRequest(gameListRequest);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "setselectedfriendid", Description = "setselectedfriendid")]
    public void TestSetSelectedFriendId() {
        // Sets a fixed id without the feature check that the other commands use.
        SelectedFriendId = 60977216;
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "loadmisterydiceanim", Description = "")]
    public void LoadMisteryDice() {
        CommonServiceFactory.GetService<Views>().RecurringChallengeMisteryDiceSequenceViewModel.Show();
    }

    /// <summary>
    /// Asks the server to finish the game within the given score ranges. The outcome is only
    /// logged, and nothing is refreshed locally.
    /// </summary>
    private void AutoplayGame(GameInfoDto game, int minScore, int maxScore, int opponentMinScore, int opponentMaxScore) {
        var autoplayRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().AutoplayPvpGame(game.GameId, minScore, maxScore, opponentMinScore, opponentMaxScore, response => {
            if (response == null || response.Error != null) {
                // Guards against a null response before reading Error, so a missing response logs
                // a message instead of throwing.
                Debug.LogError("Autoplay PVP game response error: " + (response != null ? response.Error.ToString() : "Response is null"));
            } else {
                Debug.Log("Game completed!");
            }
        });

        NetworkService.QueueNetworkRequest(autoplayRequest);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "AutoplayPvp", Description = "Autoplay a PVP game (except for gifting games)")]
    public void AutoplayPvpGame(int minScore, int maxScore, int opponentMinScore, int opponentMaxScore) {
        var gamesService = CommonServiceFactory.GetService<GamesManager>();

        if (gamesService.YourTurnPVPGames == null) {
            Debug.LogWarning("Your turn pvp games list does not exist");
            return;
        }

        var game = SelectMostRecentGame(gamesService.YourTurnPVPGames, false);

        if (game != null) {
            AutoplayGame(game, minScore, maxScore, opponentMinScore, opponentMaxScore);
        } else {
            Debug.LogWarning("No PVP games were found, will not autoplay");
        }
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "AutoplayGG", Description = "Autoplay a Gifting Game")]
    public void AutoplayGiftingGame(int minScore, int maxScore, int opponentMinScore, int opponentMaxScore) {
        var gamesService = CommonServiceFactory.GetService<GamesManager>();

        if (gamesService.YourTurnPVPGames == null) {
            Debug.LogWarning("Your turn pvp games list does not exist");
            return;
        }

        var game = SelectMostRecentGame(gamesService.YourTurnPVPGames, true);

        if (game != null) {
            AutoplayGame(game, minScore, maxScore, opponentMinScore, opponentMaxScore);
        } else {
            Debug.LogWarning("No gifting games were found, will not autoplay");
        }
    }

    /// <summary>
    /// Keeps the games whose IsGiftingGame equals onlyGiftingGame, so false selects only
    /// non-gifting games, then returns the one with the latest LastMoveDate. Ties keep the earlier
    /// game because the comparison is strict: dates A=10, B=30, C=30 give B. An empty result gives
    /// null.
    /// </summary>
    private GameInfoDto SelectMostRecentGame(IEnumerable<GameInfoDto> games, bool onlyGiftingGame) {
        var filteredGames = new List<GameInfoDto>();

        foreach (var game in games) {
            if (game.IsGiftingGame == onlyGiftingGame) {
                filteredGames.Add(game);
            }
        }

        GameInfoDto curGame = null;

        foreach (var game in filteredGames) {
            if (curGame == null) {
                curGame = game;
            } else if (game.LastMoveDate > curGame.LastMoveDate) {
                curGame = game;
            }
        }

        return curGame;
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "ggEvent", Description = "Trigger a GiftingGameAvailable event with the specified vanity dice")]
    public void TriggerGiftingGameAvailableEvent(string vanityDice) {

        // Sends the vanity dice name to the test endpoint. The response is only logged, and
        // nothing is stored here.
        NetworkRequest CreateDebugInfoRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().TestGiftingGameAvailableEvent(vanityDice, response => {
            if (response == null) {
                Debug.LogWarning("Empty response");
            } else if (response.Error != null) {
                Debug.LogWarning(response.Error);
            } else {
                Debug.Log("response.IsSuccess = " + response.IsSuccess);
            }
        });
        NetworkService.QueueNetworkRequest(CreateDebugInfoRequest);
    }
}
