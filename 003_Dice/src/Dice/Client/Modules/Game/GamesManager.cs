/*
 * Keeps the client's in-memory and on-disk caches of game summaries, device-only local games and
 * per-game roll data, and merges server updates into them. Start waits until services are
 * initialized and authentication is ready, then calls ReloadData to start three asynchronous disk
 * loads. The summaries load finishes by polling the server for changed games. Each store has its
 * own loaded flag, and accessors called before that flag is set retry from a coroutine once per
 * frame. Create, download, submit-turn and forfeit paths queue network requests and fold returned
 * games back in through UpdateGameSummary, which saves the summaries and raises a "Games" change
 * notification. The filtered, date-ordered lists that views read are computed from the summary
 * cache each time they are enumerated.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;
using Dice.Client.Modules;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Dice.Client.LocalDtos;
using Opencoding.CommandHandlerSystem;

namespace Dice.Client.Modules.Game
{
    /// <summary>
    ///   Class that provides an API for the creation of Game instances.
    ///   
    ///   Works in conjuction with the EventManager to maintain a valid game list
    ///   at all times.
    /// </summary>
    [RegisteredSingleton]
    public class GamesManager : PropertyNotifyingMonoBehaviour
    {
        #region [Fields (Public)]

        /// <summary>
        ///   This is the key we use in PlayerPrefs to access the most recent ID
        ///   used for a local game. This ID will always be a negative number as to
        ///   not collide with a PvP game ID, which will always be a postive integer
        ///   assigned by the server. When tracking local games on a per-device basis
        ///   we get around this issue by always choosing unused negative numbers as
        ///   game IDs.
        /// </summary>
        private static readonly string localGameLatestIdPrefsKey = "GAME_LOCALID_KEY";
        #endregion


        #region [Fields (Private)]

        /// <summary>
        ///   Flag stating whether or not a request to refresh the game summaries from
        ///   the server is already underway.
        /// </summary>
        private bool _isRefreshing;

        /// <summary>Cached reference to the EventManager instance.</summary>
        private EventManager _eventManager;
        /// <summary>
        /// Assigned only when the "TreeClimb" feature is present and the service becomes available,
        /// so it can stay null for the object's whole life; TheirTurnGames and FinishedGames check
        /// it for null before calling into it.
        /// </summary>
        private TreeClimbManager _tcManager;

        /// <summary>Whether the collection of games has been loaded.</summary>
        private bool _summariesLoaded;

        /// <summary>Whether the local games have been loaded.</summary>
        private bool _localGamesLoaded;

        /// <summary>Whether the game rolls have been loaded.</summary>
        private bool _gameRollsLoaded;

        /// <summary>Cache of the active games.</summary>
        private Dictionary<string, GameInfoDto> _gameSummariesById = new Dictionary<string, GameInfoDto>();
        
        /// <summary>Cache of the active local games.</summary>
        private Dictionary<string, LocalGameData> _localGamesById = new Dictionary<string, LocalGameData>();

        /// <summary>
        ///   Cache of the active rolls for the game
        /// </summary>
        private Dictionary<string, GameRollData> _gameRollsById = new Dictionary<string, GameRollData>();

        /// <summary>Number of local games allowed to be saved to device</summary>
        private int _maxLocalSavedGames = 20;
        #endregion


        #region [Properties (Public)]

        /// <summary>
        /// Reports true only after a successful server refresh in UpdateGameSummaries(callback);
        /// reading the summaries from disk does not set it, and LoadCachedGameSummaries resets it
        /// to false at the start of every reload.
        /// </summary>
        public virtual bool SummariesLoaded
        {
            get { return _summariesLoaded; }
        }

        #endregion

        #region [Events (Unity)]

        /// <summary>
        /// Registering in Awake makes this instance reachable through CommonServiceFactory before
        /// any Start runs, so components that look it up during their own Start find it.
        /// </summary>
        private void Awake()
        {
            CommonServiceFactory.Register(this);
        }

        // Initialize
        private IEnumerator Start()
        {
            // Looked up directly with no waiting, unlike the tree-climb manager below;
            // FinishedGames and the wagering and pending lists dereference it, so EventManager
            // must already be registered when this Start runs.
            _eventManager = CommonServiceFactory.GetService<EventManager>();

            // The tree-climb manager arrives through a callback rather than a yield, so Start
            // continues at once and _tcManager may be assigned only some frames later.
            if (TorneVik.Common.Singleton<FeatureService>.Instance.HasFeature("TreeClimb"))
            {
                ServiceUtility.WaitForService<TreeClimbManager>(tcManager =>
                {
                    _tcManager = tcManager;
                });
            }

            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
            // Suspends the coroutine frame by frame until both conditions hold. Data loading and
            // the three event handlers below are set up only afterwards, so push messages, deep
            // links or logins raised before that point do not reach these handlers.
            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

            ReloadData();

            // Push messages do two things: a new chat message bumps the unread count of an already
            // cached summary (unknown game ids are ignored), and any game-related push may trigger
            // a download of that game.
            DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>(evt =>
            {
                if (evt.Message.Type == PushMessageType.MessageNew)
                {
                    GameInfoDto gameInfoDto;
                    if (_gameSummariesById.TryGetValue(evt.Message.GameId, out gameInfoDto))
                    {
                        gameInfoDto.UnreadMessageCount += 1;
                    }
                }
                if (IsGamePushMessage(evt.Message.Type))
                {
                    // This condition reduces to "not a chat message, or opened from the app".
                    // Example: a Turn push while the app is running downloads the game to refresh
                    // its summary but opens nothing; a MessageNew push while running causes no
                    // download; a MessageNew push that launched the app downloads the game and
                    // opens it with chat.
                    if (evt.Message.Type != PushMessageType.MessageNew ||
                        (evt.IsFromAppOpen && evt.Message.Type == PushMessageType.MessageNew))
                    {
                        // DownloadGame already merges the game into the summary cache and saves
                        // it, so this callback only decides whether to open the board; forChat is
                        // true only for chat-message pushes.
                        DownloadGame(evt.Message.GameId, (err, game) =>
                        {
                            if (evt.IsFromAppOpen)
                            {
                                StartCoroutine(OpenGame<PVPGameBoardViewModel>(game, evt.Message.Type == PushMessageType.MessageNew));
                            }
                        });
                    }
                }
            });

            // Deep links are matched only when the host is "game" and the path is "/random/start"
            // (compared case-insensitively); other paths under that host are ignored here.
            DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
            {
                if (evt.Uri.Host == "game")
                {
                    if (evt.Uri.AbsolutePath.Equals("/random/start", StringComparison.OrdinalIgnoreCase))
                    {
                        // Passes -1 as the opponent id with the Challenge context, and the result
                        // is shown directly on the PVP board below.
                        CreateGame(-1, StartContext.Challenge, (err, newGame) =>
                        {
                            if (newGame != null)
                            {
                                // Unlike OpenGame, this does not wait for the view to appear: if
                                // the PVP board view is not available yet, the created game is
                                // cached but not shown.
                                var pvpView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                                if (pvpView != null)
                                {
                                    pvpView.Game = newGame;
                                    pvpView.Show(false);
                                }
                            }
                        });
                    }
                }
            });

            // Reloads only when a server refresh has already finished once; before that, the
            // ReloadData call earlier in Start is still loading.
            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt =>
            {
                if (_summariesLoaded)
                {
                    UnityEngine.Debug.Log("Reloading games due to login...");
                    ReloadData();
                }
            });

			// Set as the last step so OnApplicationPause refreshes the games only after the
			// services, data loading and handlers above are in place.
			_isStarted = true;
        }

        /// <summary>
        /// Only these five push types lead to a game download in the push handler; all other types
        /// only get the unread-count check.
        /// </summary>
        private bool IsGamePushMessage(PushMessageType type)
        {
            return (type == PushMessageType.Turn ||
                    type == PushMessageType.Nudge ||
                    type == PushMessageType.Invite ||
                    type == PushMessageType.Forfeit ||
                    type == PushMessageType.MessageNew);
        }

        /// <summary>
        /// Starts three independent asynchronous loads; their completion order is not fixed by this
        /// call order. The summaries callback calls UpdateGameSummaries(), which itself calls
        /// LoadCachedLocalGames again, so local games are read from disk twice on each reload.
        /// </summary>
        private void ReloadData()
        {
            LoadCachedGameSummaries();
            LoadCachedLocalGames();
            LoadCachedGameRolls();
        }

        /// <summary>
        /// Waits as many frames as needed until a view of type T is registered, then hands it the
        /// game and shows it, optionally opening chat.
        /// </summary>
        private IEnumerator OpenGame<T>(Game game, bool forChat = false) where T : BaseGameBoardViewModel
        {
            // Wait for view to be available
            T gameboardView = null;
            while (gameboardView == null)
            {
                gameboardView = CommonServiceFactory.GetService<T>();
                if (gameboardView == null)
                {
                    yield return null;
                }
            }

            // Set game
            gameboardView.Game = game;

            // Show the view
            RootViewStack rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
            // If the board is already the current root view, only its Game is replaced: Show is
            // skipped and chat is not opened even when forChat is true.
            if (rootViewStack.Current != gameboardView)
            {
                gameboardView.Show(false);

				if(forChat)
					gameboardView.OpenChat();
            }
        }

        #endregion


        #region [Methods (Private)]

        /*
         *  Saving and loading from disk
         */

        #region [Caching from Disk]

        /// <summary>
        /// Asynchronously loads the cached games list from disk.
        /// </summary>
        private void LoadCachedGameSummaries()
        {
            // Resetting both the flag and the cache first means that, while the disk read runs,
            // GameSummaries enumerates nothing and SummariesLoaded reports false.
            _summariesLoaded = false;
            _gameSummariesById.Clear();

            // When the callback gets null, the cache stays empty, but the change notification and
            // the server refresh still run, so a device with no cached file still fetches its
            // games.
            LocalStorage.GetObjectAsync<List<GameInfoDto>>(GameSummariesFilename, cachedGameSummaries => {
                if (cachedGameSummaries != null)
                {
                    foreach (var game in cachedGameSummaries)
                    {
                        // The indexer overwrites, so if the stored list holds the same GameId
                        // twice, the later entry wins.
                        _gameSummariesById[game.GameId] = game;
                    }
                }
                RaisePropertyChanged("Games");

                // Runs after the cache is filled so the version list sent to the server holds
                // every cached game; an empty cache sends an empty list.
                UpdateGameSummaries();
            });
        }
        #endregion

        /// <summary>
        /// Each call builds a fresh Game from the stored data. If the store is loaded but has no
        /// entry for id, callback is not called at all, so callers must not rely on it firing.
        /// </summary>
        public void GetLocalGame(string id, Action<Game> callback)
        {
            if (_localGamesLoaded)
            {
                LocalGameData localGameData;
                if (_localGamesById.TryGetValue(id, out localGameData))
                {
                    Game game = localGameData.GenerateLocalGameFromData();
                    callback(game);
                }
            }
            else
            {
                // Before local games are loaded, the request is parked in a coroutine rather than
                // answered from a partial cache.
                StartCoroutine(GetLocalGameDeferred(id, callback));
            }
        }

        /// <summary>
        /// Polls once per frame until the local-games flag is set, then re-enters GetLocalGame,
        /// which now takes the loaded branch.
        /// </summary>
        private IEnumerator GetLocalGameDeferred(string id, Action<Game> callback)
        {
            while (!_localGamesLoaded)
            {
                yield return null;
            }
            GetLocalGame(id, callback);
        }

        /// <summary>
        /// Unlike GetLocalGame, this always answers: it passes null for a null or empty id, null
        /// for an id with no stored rolls, and the stored object otherwise, after deferring if the
        /// rolls are still loading.
        /// </summary>
        public void GetGameRollsData(string id, Action<GameRollData> callback)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (_gameRollsLoaded)
                {
                    GameRollData gameRollData;
                    if (_gameRollsById.TryGetValue(id, out gameRollData))
                    {
                        callback(gameRollData);
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    StartCoroutine(GetGameRollDataDeferred(id, callback));
                }
            }
            else
            {
                callback(null);
            }
        }

        /// <summary>
        /// Waits frame by frame for the rolls to load, then repeats the lookup through
        /// GetGameRollsData so the same null and empty-id rules apply.
        /// </summary>
        private IEnumerator GetGameRollDataDeferred(string id, Action<GameRollData> callback)
        {
            while (!_gameRollsLoaded)
            {
                yield return null;
            }
            GetGameRollsData(id, callback);
        }
        /// <summary> Async Load our Local Games </summary>
        private void LoadCachedLocalGames()
        {
            // The dictionary is not cleared, so entries already in memory survive a reload and
            // file entries replace any with the same gameIdString. Clearing the flag makes
            // UpdateCachedLocalGame and GetLocalGame defer while the read is in progress.
            _localGamesLoaded = false;

            LocalStorage.GetObjectAsync<List<LocalGameData>>(LocalGamesFilename, cachedLocalGames =>
            {
                if (cachedLocalGames != null)
                {
                    foreach (var game in cachedLocalGames)
                    {
                        // Overwrite-or-insert keyed by gameIdString, so a duplicated id in the
                        // file leaves only its last entry.
                        if (_localGamesById.ContainsKey(game.gameIdString))
                        {
                            _localGamesById[game.gameIdString] = game;
                        }
                        else
                        {
                            _localGamesById.Add(game.gameIdString, game);
                        }
                    }

                    // Runs only when the file produced a list, and pushes each local game's
                    // generated summary into the summary cache so local games show up in the game
                    // lists.
                    UpdateLocalGameCells();
                }
                // Set even when the read returned null, so deferred callers go ahead with whatever
                // is already in memory instead of waiting forever.
                _localGamesLoaded = true;
            });
        }

        /// <summary> Update our local game cells with up to date Game data </summary>
        private void UpdateLocalGameCells()
        {
            // Enumerates the dictionary's keys while reading values by key; the dictionary itself
            // is not modified inside this loop.
            foreach (var id in _localGamesById.Keys)
            {
                UpdateGameSummary(_localGamesById[id].GenerateGameSummary());
            }
        }

        /// <summary>
        /// Returns 0 both for a game with no unread messages and for a game id that is not in the
        /// summary cache.
        /// </summary>
        public int GetUnreadMessageCount(string gameId)
        {
            int unreadCount = 0;

            GameInfoDto gameInfoDto;
            if (_gameSummariesById.TryGetValue(gameId, out gameInfoDto))
            {
                unreadCount = gameInfoDto.UnreadMessageCount;
            }

            return unreadCount;
        }

        /// <summary>
        /// Scans the summary values for the first match and stops there. The GameInfoDto overload
        /// of UpdateGameSummary that it calls neither saves to disk nor raises "Games", so the
        /// zeroed count is not persisted by this call.
        /// </summary>
        public void MarkMessagesRead(string id)
        {
            foreach (var game in _gameSummariesById.Values.NullSafeEnumerable())
            {
                if (game.GameId == id)
                {
                    game.UnreadMessageCount = 0;
                    UpdateGameSummary(game);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the summaries load, the roll cache is replaced only when the file yields a list.
        /// Entries are added with Add; the file is always written from this dictionary's values, so
        /// its game ids are unique when read back.
        /// </summary>
        private void LoadCachedGameRolls()
        {
            _gameRollsLoaded = false;

            LocalStorage.GetObjectAsync<List<GameRollData>>(GameRollsDataFilename, cachedGameRolls =>
            {
                if (cachedGameRolls != null)
                {
                    _gameRollsById.Clear();
                    foreach (var gameRollData in cachedGameRolls)
                    {
                        _gameRollsById.Add(gameRollData.gameId, gameRollData);
                    }
                }
                // Set whether or not the file produced data, which releases any roll requests
                // deferred in GetGameRollDataDeferred, AddGameRollDataDeferred or
                // RemoveGameRollDataDeferred.
                _gameRollsLoaded = true;
            });
        }

        /// <summary>
        /// Gets a unique ID for a local game by decrementing a negative number
        /// and saving the number locally.
        /// </summary>
        public virtual string GetNextLocalGameID()
        {
            // The stored value defaults to 0 when the key is absent, so the very first id handed
            // out is "-1".
            int id = PlayerPrefs.GetInt(localGameLatestIdPrefsKey, 0);

            // IDs will range from '-1' to '_maxLocalSavedGames' to stay as small
            // a number as possible
            id--;
            // Trace with _maxLocalSavedGames at 20: stored -5 gives -6; stored -20 gives -21,
            // which is below -20 and wraps to -1. Ids therefore cycle through the 20 values -1 to
            // -20, and the 21st new local game gets an id that was used before.
            if (id < (-1 * _maxLocalSavedGames))
            {
                id = -1;
            }

            PlayerPrefs.SetInt(localGameLatestIdPrefsKey, id);
            // Writes the preferences to disk straight away, so the latest id persists even if the
            // app is closed before Unity's next automatic save.
            PlayerPrefs.Save();
            
            // Formatting with the invariant culture keeps the id string, for example "-7", the
            // same on every device locale, which matters because the string is used as a
            // dictionary key.
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        #region [Updating the Cache]

        /// <summary>
        /// Reloads local games from disk first, then asks the server for changed games with a no-op
        /// callback; this is the overload used after the disk load, on resume and on login.
        /// </summary>
        public virtual void UpdateGameSummaries()
        {
            LoadCachedLocalGames();

            UpdateGameSummaries(response => { });
        }

        private bool _isStarted;
        /// <summary>
        /// Unity calls this with pauseStatus false when the app returns to the foreground; that is
        /// when the game list is refreshed, and only once Start has finished.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (_isStarted && !pauseStatus)
                UpdateGameSummaries();
        }

		/// <summary>Update local game data </summary>
		/// <param name="localGame"> Game received </param>
		public void UpdateCachedLocalGame(Game localGame, bool didForfiet = false)
        {
            // Both branches build a LocalGameData from the game and mark forfeits the same way;
            // they differ only in replacing an existing entry or adding a new one. After either,
            // the whole local-game dictionary is written to disk.
            if (_localGamesLoaded)
            {
                if (_localGamesById.ContainsKey(localGame.GameId))
                {
                    var localGameData = localGame.Create();
                    if (didForfiet)
                    {
                        localGameData.wasForfiet = true;
                        // player1Forfiet is true only when a resigning player is set and equals
                        // the device user's id. ForfeitGame sets ResigningPlayerId to the user's
                        // id or to -1 before calling here, so for example -1 yields false.
                        localGameData.player1Forfiet = localGame.ResigningPlayerId == CommonServiceFactory.GetService<UserService>()
                          .User.Id && localGame.ResigningPlayerId != null;

                    }
                    _localGamesById[localGame.GameId] = localGameData;
                }
                else
                {
                    var localGameData = localGame.Create();
                    if (didForfiet)
                    {
                        localGameData.wasForfiet = true;
                        localGameData.player1Forfiet = localGame.ResigningPlayerId == CommonServiceFactory.GetService<UserService>()
                            .User.Id && localGame.ResigningPlayerId != null;

                    }
                    _localGamesById.Add(localGame.GameId, localGameData);
                }
                // Saves the complete set every time rather than a single entry, with no completion
                // callback, so the file always mirrors the dictionary as of this call.
                LocalStorage.SaveObjectAsync(LocalGamesFilename, new List<LocalGameData>(_localGamesById.Values), null);
            }
            else
            {
                // Called before local games finish loading, the update waits in a coroutine so it
                // is applied on top of the loaded data rather than being overwritten by it.
                StartCoroutine(AddLocalGameDeferred(localGame));
            }
        }

        private IEnumerator AddLocalGameDeferred(Game localGame)
        {
            while (!_localGamesLoaded)
            {
                yield return null;
            }
            UpdateCachedLocalGame(localGame, false);
        }

        /// <summary> Update  </summary>
        /// <param name="gameRollData"> Game roll data received </param>
        public void UpdateCachedGameRolls(GameRollData gameRollData)
        {
            // Roll data with a null or empty gameId is silently dropped: it is neither cached nor
            // saved, and no deferral happens.
            if (!string.IsNullOrEmpty(gameRollData.gameId))
            {
                if (_gameRollsLoaded)
                {
                    // An existing entry is removed and re-added, so each game id maps to exactly
                    // one roll record.
                    if (_gameRollsById.ContainsKey(gameRollData.gameId))
                    {
                        _gameRollsById.Remove(gameRollData.gameId);
                        _gameRollsById.Add(gameRollData.gameId, gameRollData);
                    }
                    else
                    {
                        _gameRollsById.Add(gameRollData.gameId, gameRollData);
                    }
                    // The full roll cache is rewritten after each change, keeping the file's ids
                    // unique for LoadCachedGameRolls.
                    LocalStorage.SaveObjectAsync(GameRollsDataFilename, new List<GameRollData>(_gameRollsById.Values), null);
                }
                else
                {
                    StartCoroutine(AddGameRollDataDeferred(gameRollData));
                }
            }
        }

        /// <summary>
        /// An id of exactly "0" is ignored. Otherwise the entry is removed if present, and the file
        /// is rewritten even when nothing was removed.
        /// </summary>
        public void RemoveCachedGameRolls(string gameId)
        {
            if (gameId != "0")
            {
                if (_gameRollsLoaded)
                {
                    if (_gameRollsById.ContainsKey(gameId))
                    {
                        _gameRollsById.Remove(gameId);
                    }
                    LocalStorage.SaveObjectAsync(GameRollsDataFilename, new List<GameRollData>(_gameRollsById.Values), null);
                }
                else
                {
                    StartCoroutine(RemoveGameRollDataDeferred(gameId));
                }
            }
        }
        /// <summary>
        /// Waits frame by frame for the roll cache to load, then applies the update so it is not
        /// lost when the load replaces the dictionary.
        /// </summary>
        private IEnumerator AddGameRollDataDeferred(GameRollData gameRollData)
        {
            while (!_gameRollsLoaded)
            {
                yield return null;
            }
            UpdateCachedGameRolls(gameRollData);
        }

        /// <summary>
        /// Same deferral for removals: the removal runs only after the load, so a just-loaded entry
        /// is actually removed.
        /// </summary>
        private IEnumerator RemoveGameRollDataDeferred(string gameId)
        {
            while (!_gameRollsLoaded)
            {
                yield return null;
            }
            RemoveCachedGameRolls(gameId);
        }

        /// <summary>
        ///   Asynchronously updates the canonical local cache of games by polling the
        ///   server for any games that have been modified since the last check.
        ///   
        ///   Games are saved to disk after a successful call to the server. 
        /// </summary>
        public virtual void UpdateGameSummaries(Action<Response<GameListResponse>> callback)
        {
            // When a refresh is already in flight, the call returns at once and callback is never
            // invoked for it.
            if (!_isRefreshing)
            {
                // Build update request
                var versions = new List<GameVersionDto>();
				// Only server games are reported with their cached version; local games are
				// skipped because they have no server copy.
				foreach (var game in _gameSummariesById.Values)
				{
                    if (!game.IsLocalGame())
					{
                        game.FetchClientFields();
						versions.Add(new GameVersionDto {
							GameId = game.GameId,
							Version = game.Version
						});
					}
				}

                // Create and execute a networking action that will asynchronously request
                // the changed games from the server
                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetGames(versions,
                    (response) => {
                    // Cleared before the success or error handling, so both outcomes allow the
                    // next refresh to start.
                    _isRefreshing = false;
                    // On a null or failed response the cache is left exactly as it was and
                    // SummariesLoaded is not changed; only a warning is logged.
                    if (response == null || response.Error != null)
                    {
                        if (response == null)
                        {
                            UnityEngine.Debug.LogWarning("Null response getting games from server");
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning("Error getting games from server: " + response.Error);
                        }
                    }
                    else
                    {
                        // ShowGames holds games that are new or changed on the server.
                        foreach (var game in response.Data.ShowGames.NullSafeEnumerable())
                        {
                            GameInfoDto gameInfoDto = null;
                            // A new id stores the server's object; for a known id the dictionary
                            // keeps its existing instance and the server's fields are copied into
                            // it, so code holding that instance keeps the same reference.
                            if (!_gameSummariesById.TryGetValue(game.GameId, out gameInfoDto))
                            {
                                gameInfoDto = game;
                                _gameSummariesById[game.GameId] = gameInfoDto;
                            }
                            // Clone fields from the one off the server (master) to the local (slave)
                            else
                            {
                                game.MemberwiseCloneTo(gameInfoDto);
                            }

                            game.FetchClientFields();
                        }

                        // Hidden games are removed after the shown ones are merged, so a game
                        // listed in both ends up removed.
                        foreach (var game in response.Data.HideGames.NullSafeEnumerable())
                        {
                            _gameSummariesById.Remove(game.GameId);
                        }

                        // Save cache to disk asynchronously
                        LocalStorage.SaveObjectAsync(GameSummariesFilename,
                            new List<GameInfoDto>(_gameSummariesById.Values), null);

                        // This is the only place SummariesLoaded becomes true, and it happens
                        // after the merged cache has been queued for saving.
                        _summariesLoaded = true;
                        RaisePropertyChanged("Games");

                        // The counts are taken from the list properties, so they use the same
                        // filters and tree-climb rules the views use.
                        GamesListUpdatedEvent gamesEvent = new GamesListUpdatedEvent();
                        // Counts games waiting on the opponent that are neither ranked nor local;
                        // tree-climb games that the tree-climb manager reports as unfinalized can
                        // also be counted here, since TheirTurnGames includes them.
                        gamesEvent.NumPvPTheirTurnGames = TheirTurnGames.Where(x => !x.IsRanked && !x.IsLocalGame()).Count();
                        // Your-turn games with a non-empty TournamentId count as tournament games;
                        // the next count covers unranked, non-local your-turn games, which can
                        // include tournament games too.
                        gamesEvent.NumTournamentYourTurnGames = YourTurnGames.Where(x => !string.IsNullOrEmpty(x.TournamentId)).Count();
                        gamesEvent.NumPvPYourTurnGames = YourTurnGames.Where(x => !x.IsRanked && !x.IsLocalGame()).Count();

                        DomainEvents.Raise(gamesEvent);
                    }
                    // Invoked for both failed and successful responses, after the cache and events
                    // are updated on success.
                    callback(response);
                });

                // Set after the request is built and just before it is queued, so a second call
                // made before the response arrives returns without sending anything.
                _isRefreshing = true;
                NetworkService.QueueNetworkRequest(request);
            }
        }

        #endregion

        #region [Creation]

        /// <summary>
        /// Downloads one game and, on success, merges it into the summary cache (saving it and
        /// raising "Games") before raising the game's own change event.
        /// </summary>
        public virtual void DownloadGame(string id, Action<Error, Game> handler)
        {
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetGame(id, response =>
            {
               Game game = null;
               // A game is built only when there is no error and the response carries game data;
               // otherwise handler gets the response's error and a null game, which can mean a
               // null error with a null game.
               if (response.Error == null && response.Data != null && response.Data.Game != null)
               {
                   response.Data.Game.FetchClientFields();
                   game = new Game(response);
                   
                   UpdateGameSummary(game);
                   game.RaiseEntityChanged();
               }
               
               handler(response.Error, game);
           });

            NetworkService.QueueNetworkRequest(request);
        }

        /// <summary>
        /// Builds and queues the nudge request; the callback goes straight to the request factory,
        /// and the caches are not touched.
        /// </summary>
        public void NudgeUser(string gameId, Action<Response> callback)
        {
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().NudgeUser(gameId, callback);
            NetworkService.QueueNetworkRequest(request);
        }

        /// <summary>
        /// Nothing happens once the daily achievements have been seen; otherwise one toast per
        /// daily award is built.
        /// </summary>
        public virtual void ShowDailyAchievement()
        {
            var achievementsManager = CommonServiceFactory.GetService<AwardsManager>();
            // If Daily Achievements haven't been downloaded, try again.
            if (!achievementsManager.HasSeenDailyAchievements())
            {
                var dailyAchievements = achievementsManager.DailyAwards;

                var dailyAchievementToasts = new List<Toast>();

                // With no daily awards the toast list stays empty, and that empty list is still
                // handed to the toaster manager.
                if (!dailyAchievements.IsNullOrEmpty())
                {
                    foreach (var achievement in dailyAchievements)
                    {
                        var dailyAchievementToast = new DailyAchievementToast(achievement);
                        dailyAchievementToasts.Add(dailyAchievementToast);
                    }
                }

                // Enqueue daily achievement toasts
                var toastManger = CommonServiceFactory.GetService<ToasterManager>();
                toastManger.Enqueue(dailyAchievementToasts);
            }
        }

        /// <summary>
        /// Triple Replay costs currency only when no free do-over is left: DoOverStatus must exist,
        /// FreeNumberAvailable must be 0 and no global free do-over may be available. Example:
        /// FreeNumberAvailable 1 sends cost 0 and touches no inventory.
        /// </summary>
        public void ActivatePvPTripleReplay(Game game, Action<GameGetResponse, Error> callback)
        {
            var loadingPopup = new IndeterminateOperationPopup(LocalizationManager.GetString(
                "TripleReplayLoading", "Replay...", "Shown as indeterminate progress while activating Triple Replay"));

            int cost = 0;

            if (game.DevicePlayer.DoOverStatus != null &&
                game.DevicePlayer.DoOverStatus.FreeNumberAvailable == 0 &&
                !game.DevicePlayer.DoOverStatus.HasGlobalFreeDoOver)
            {
                // The cost is taken from local inventory before the server call, passing the
                // negated cost. On an inventory error the method releases the popup, reports the
                // error and returns without sending a request.
                var inventoryError = CommonServiceFactory.GetService<InventoryService>()
                    .AdjustInventoryLocally(game.DevicePlayer.DoOverStatus.CostCommodityKey,
                        -game.DevicePlayer.DoOverStatus.Cost);

                if (inventoryError != null)
                {
                    loadingPopup.ReleaseReservation();
                    callback(null, inventoryError);
                    return;
                }

                // Only after a successful local deduction is the real cost sent, so the server is
                // told what was charged; in every other case it gets 0.
                cost = game.DevicePlayer.DoOverStatus.Cost;
            }
            // The loading popup is released in the response handler on every outcome, and
            // TripleReplayUsedEvent is raised only when the response exists and has no error.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().ActivatePvPTripleReplay(game.GameId, cost, response =>
            {
                loadingPopup.ReleaseReservation();

                if (response != null && response.Error == null)
                {
                    DomainEvents.Raise<TripleReplayUsedEvent>(new TripleReplayUsedEvent());
                }
                // A null response reaches the caller as a null result with a null error.
                callback(response != null ? response.Data : null, response != null ? response.Error : null);
            });
			NetworkService.QueueNetworkRequest(request);
        }

        /// <summary>
        /// Same cost and inventory rules as the PvP version, but the request targets towerId and
        /// the separately passed gameId, while the do-over status and cost are read from game.
        /// </summary>
        public void ActivateDMSTripleReplay(string towerId,
			Game game, string gameId, Action<MutateGameResponse, TorneVik.Common.Error> callback)
        {
            var loadingPopup = new IndeterminateOperationPopup(LocalizationManager.GetString(
                "TripleReplayLoading", "Replay...", "Shown as indeterminate progress while activating Triple Replay"));

            int cost = 0;

            if (game.DevicePlayer.DoOverStatus != null &&
                game.DevicePlayer.DoOverStatus.FreeNumberAvailable == 0 &&
                !game.DevicePlayer.DoOverStatus.HasGlobalFreeDoOver)
            {
                var inventoryError = CommonServiceFactory.GetService<InventoryService>()
                    .AdjustInventoryLocally(game.DevicePlayer.DoOverStatus.CostCommodityKey,
                        -game.DevicePlayer.DoOverStatus.Cost);

                if (inventoryError != null)
                {
                    loadingPopup.ReleaseReservation();
                    callback(null, inventoryError);
                    return;
                }

                cost = game.DevicePlayer.DoOverStatus.Cost;
            }

			// The request uses the gameId parameter, not game.GameId, so the caller must pass the
			// id that belongs to the tower game.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().ActivateDMSTripleReplay(towerId,
				gameId, cost, response =>
				{
					loadingPopup.ReleaseReservation();
					if (response != null && response.Error == null)
					{
						DomainEvents.Raise<TripleReplayUsedEvent>(new TripleReplayUsedEvent());
					}
					callback(response != null ? response.Data : null, response != null ? response.Error : null);
				});
			NetworkService.QueueNetworkRequest(request);
        }


		/// <summary>
		/// <para>Submits the turn that has just occurred to the server, and creates a
		/// job in the queue to do so.</para>
		///
		/// </summary>
		/// <param name='game'>The Game instance to submit the last turn from.</param>
		public virtual void SubmitTurn(Game game, bool declined, bool resigned, bool usedBonusRoll, bool disableRollValidation, Action<Error, Game> handler)
		{
            // Sends the device player's state along with its version, using 0 when StateVersion is
            // null, plus whether the game was accepted and the declined, resigned, bonus-roll and
            // validation flags.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().SubmitTurn(game,
                game.DevicePlayer.State, game.DevicePlayer.StateVersion ?? 0, game.IsGameAccepted, declined, resigned,
                usedBonusRoll, disableRollValidation, response => {

				// Trophy notifications are queued as toasts before the returned game is processed,
				// for each of the two notification lists that is present.
				if (response != null && response.Error == null && response.Data.TrophyAwards != null)
				{
					if (response.Data.TrophyAwards.ProcessNotifications != null)
					{
						CommonServiceFactory.GetService<ToasterManager>().Enqueue(response.Data.TrophyAwards.ProcessNotifications);
					}
					if (response.Data.TrophyAwards.GameCompleteNotifications != null)
					{
						CommonServiceFactory.GetService<ToasterManager>().Enqueue(response.Data.TrophyAwards.GameCompleteNotifications);
					}
				}

				// Only a successful response with game data produces a Game, which is merged into
				// the summary cache and then raises its change event; otherwise handler receives a
				// null game.
				Game submittedGame = null;
				if (response != null && response.Error == null && response.Data != null && response.Data.Game != null)
				{
                    submittedGame = new Game(response);
					UpdateGameSummary(submittedGame);
					submittedGame.RaiseEntityChanged();
				}

				//We are done with the network call, and we can send along the response back to the game board and it will show a toast in its
				//context, which is cleaner
				handler(response.Error, submittedGame);
			});

			NetworkService.QueueNetworkRequest(request);
		}
		#endregion

        #region [Access]

        // Get all game summaries
        public virtual IEnumerable<GameInfoDto> GameSummaries
        {
            // Returns the dictionary's live value collection, not a copy, so enumerating it while
            // the cache is changed throws InvalidOperationException; every list below builds on
            // this.
            get
            {
                return _gameSummariesById.Values;
            }
        }

        // Get all games where it is the user's turn
        public IEnumerable<GameInfoDto> YourTurnGames
        {
            get
            {
                // Each list is a deferred LINQ query, so it is re-filtered against the current
                // cache on every enumeration and ordered newest last move first.
                return GameSummaries.Where(game => !game.IsGameOver && game.IsYourTurn).OrderByDescending(game => game.LastMoveDate);
            }
        }

        public IEnumerable<GameInfoDto> YourTurnPVPGames
        {
            get
            {
                // Narrows your-turn games to plain PvP by excluding tree-climb games and any game
                // with a tournament id or a sit-and-go tier id.
                return GameSummaries.Where(game => !game.IsGameOver && !game.IsTreeClimb && game.IsYourTurn &&
																							game.TournamentId == null && game.SitAndGoTierId == null)
									.OrderByDescending(game => game.LastMoveDate);
            }
        }

        // Get all games where its not the user's turn
        public IEnumerable<GameInfoDto> TheirTurnGames
        {
            get
            {
                // The OR lets a tree-climb game appear here whenever the tree-climb manager calls
                // it unfinalized, whatever its turn or game-over flags; without a tree-climb
                // manager, tree-climb games never appear.
                return GameSummaries.Where(game => (!game.IsGameOver && !game.IsYourTurn && !game.IsTreeClimb) ||
                						(_tcManager != null && _tcManager.IsUnfinalizedTreeClimbGame(game))
                	).OrderByDescending(game => game.LastMoveDate);
            }
        }

        // Get all finished games the user has not seen
        public IEnumerable<GameInfoDto> FinishedGames
        {
            get
            {
                // Finished games that EventManager still lists as unclaimed are left out here and
                // appear in PendingCompletedGames; finished tree-climb games come only from the
                // tree-climb manager's check.
                return GameSummaries.Where(game => (game.IsGameOver && !_eventManager.IsUnclaimedGame(game.GameId) && !game.IsTreeClimb) ||
													(_tcManager != null && _tcManager.IsFinishedTreeClimbGame(game))
					).OrderByDescending(game => game.LastMoveDate);
            }
        }

        // Get all *finished* games the user has not seen AND have placed a wager
        public IEnumerable<GameInfoDto> FinishedWageringGames
        {
            get
            {
                // Picks finished games that EventManager lists as unclaimed and that carry a
                // wagering tier.
                return GameSummaries.Where(game => game.IsGameOver && _eventManager.IsUnclaimedGame(game.GameId) &&
                                                   game.PvPWageringTier != null).OrderByDescending(game => game.LastMoveDate);
            }
        }

        // Get all the *finished* games the user has not seen AND have placed a wager suitable for PendingWins
        public IEnumerable<GameInfoDto> CompletedWageringGames
        {
            get
            {
                // Filters on the Resigned status rather than IsGameOver, and requires the game to
                // be claimed and to have a wagering tier.
                return GameSummaries.Where(game => game.Status == GameStatus.Resigned &&
                                                    !_eventManager.IsUnclaimedGame(game.GameId) && 
                                                    game.PvPWageringTier != null).OrderByDescending(game => game.LastMoveDate);
            }
        }

        // Get games that are pending completion
        public IEnumerable<GameInfoDto> PendingCompletedGames
        {
            get
            {
                // Every unclaimed game, whatever its status or game-over flag.
                return GameSummaries.Where(game => _eventManager.IsUnclaimedGame(game.GameId)).OrderByDescending(game => game.LastMoveDate);
            }
        }


        /// <summary>
        /// The gameId argument is not used; raising "Games" makes bound views re-read the lists,
        /// which pick up the changed unclaimed state from EventManager.
        /// </summary>
        public void ViewedGameEnd(string gameId)
        {
            RaisePropertyChanged("Games");
        }
        #endregion

        #region [Creation]

        /// <summary>
        /// Creates a game against a user id, passing AppConfig.PreferBots to the request factory;
        /// successful results are merged into the summary cache.
        /// </summary>
        public virtual void CreateGame(int opponentUserId, StartContext startContext, Action<Error, Game> onComplete, string opponentName = null)
        {
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame(opponentUserId, startContext, AppConfig.PreferBots, 
                gameResponse => {
            
                    if (gameResponse.Error != null)
                    {
                        // For the blocked-user error, onComplete is deferred until the alert is
                        // dismissed and then receives UserHasBlockedYou.
                        if (gameResponse.Error.ErrorCode == Errors.Games.UserHasBlockedYou.ErrorCode)
                        {
            	            AlertEvent evt = new AlertEvent();
            	            evt.Title = LocalizationManager.GetString("CannotPlayBlockedTitle", "Blocked Request",
                                "Shown when a game has failed to be created after the user tries to play against a user who has blocked him.");
            	            evt.Message = LocalizationManager.GetString("CannotPlayBlockedMessage", "~ has blocked game requests from you.",
                                "Shown when a game has failed to be created after the user tries to start a game with a user who has blocked him.").LeanFormat(opponentName);
            	            evt.OnDismiss = () => {
                                onComplete(Errors.Games.UserHasBlockedYou, null);
                            };
            	            DomainEvents.Raise(evt);
            	        }
                        else
                        {
            		        AlertEvent evt = new AlertEvent();
            		        evt.Title = LocalizationManager.GetString("CreateGameErrorTitle", "Sorry!",
                                "Shown as the title of a popup message when there's an error creating a game for a particular opponent id");
            		        evt.Message = LocalizationManager.GetString("CreateGameErrorMessage", "We ran into an error while creating your game on our servers. Please try again in a moment.",
                                "Shown as the body of a popup message when there's an error creating a game for a particular opponent id");
            		        DomainEvents.Raise(evt);
            		     }
                    }
                    else
                    {
                        // PvPGameStartedEvent is raised before the game is built; the summary is
                        // updated only when the response carries a game, and onComplete can
                        // therefore receive a null error with a null game.
                        DomainEvents.Raise(new PvPGameStartedEvent());

						Game game = null;
						if (gameResponse.Data.Game != null){
							game = new Game(gameResponse);
							UpdateGameSummary(game);
						}
                		onComplete(gameResponse.Error, game);
            		}
				});
			
			NetworkService.QueueNetworkRequest(request);
		}
        
        // Create new game with [Username]
        public virtual void CreateGame(string usernameToSearchFor, Action<Error, Game> onComplete)
        {
            // Searches by username in the Friendly context and passes false where the user-id
            // overload passes AppConfig.PreferBots.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame(usernameToSearchFor, StartContext.Friendly, false,
                gameResponse => {

                    if (gameResponse.Error != null)
                    {
                        // Every error path here completes through the alert's OnDismiss: playing
                        // yourself and being blocked map to their own errors, and any other error
                        // is reported as the user not being found.
                        if (gameResponse.Error.ErrorCode == Errors.Games.CannotPlaySelf.ErrorCode)
                        {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("CannotPlaySelfTitle", "Unable to Start Game",
                                "Shown when a game has failed to be created after the user tries to play himself.");
                            evt.Message = LocalizationManager.GetString("CannotPlaySelfMessage", "You cannot start a game with yourself.",
                                "Shown when a game has failed to be created after the user tries to start a game with himself.");
                            evt.OnDismiss = () => {
                                onComplete(Errors.Games.CannotPlaySelf, null);
                            };
                            DomainEvents.Raise(evt);

                        }
                        else if (gameResponse.Error.ErrorCode == Errors.Games.UserHasBlockedYou.ErrorCode)
                        {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("CannotPlayBlockedTitle", "Blocked Request",
                                "Shown when a game has failed to be created after the user tries to play against a user who has blocked him.");
                            evt.Message = LocalizationManager.GetString("CannotPlayBlockedMessage", "~ has blocked game requests from you.",
                                "Shown when a game has failed to be created after the user tries to start a game with a user who has blocked him.").LeanFormat(usernameToSearchFor);
                            evt.OnDismiss = () => {
                                onComplete(Errors.Games.UserHasBlockedYou, null);
                            };
                            DomainEvents.Raise(evt);
                        }
                        else 
                        {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("FindUsernameErrorTitle", "User Not Found",
                                "Shown when a game has failed to be created after a username is inputted");
                            evt.Message = LocalizationManager.GetString("FindUsernameErrorMessage", "We could not find a user named: {0}. Please check spelling and try again.", 
                                "Shown when a game has failed to be created after a username is inputted.").Fmt(usernameToSearchFor);

                            evt.OnDismiss = () =>
                            {
                                onComplete(Errors.Games.OpponentNameNotFound, null);
                            };
                            DomainEvents.Raise(evt);
                        }
                    }
                    else if (gameResponse.Data != null)
                    {
                        // A response with data is treated as a started game, merged into the
                        // summaries and returned with a null error.
                        DomainEvents.Raise(new PvPGameStartedEvent());

                        var game = new Game(gameResponse);
                        UpdateGameSummary(game);
                        onComplete(null, game);
                    }
                    else
                    {
                        // A response with neither an error nor data completes with DoesntHaveGame,
                        // without showing an alert.
                        UnityEngine.Debug.LogWarning("Got response with null data");
                        onComplete(Errors.Games.DoesntHaveGame, null);
                    }

                });
            
            NetworkService.QueueNetworkRequest(request);
        }

        public virtual void CreateMatchOfTheDayGame(int opponentUserId, StartContext startContext, Action<Error, Game> onComplete, string opponentName = null)
        {
			// Passes null as the first argument and false for the flag that the user-id CreateGame
			// fills from AppConfig.PreferBots; response handling mirrors that overload, including
			// the blocked-user alert.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateMatchOfTheDayGame(null,
				opponentUserId, startContext, false, response => {

                    if (response.Error != null)
                    {
                        if (response.Error.ErrorCode == Errors.Games.UserHasBlockedYou.ErrorCode)
                        {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("CannotPlayBlockedTitle", "Blocked Request",
                                "Shown when a game has failed to be created after the user tries to play against a user who has blocked him.");
                            evt.Message = LocalizationManager.GetString("CannotPlayBlockedMessage", "~ has blocked game requests from you.",
                                "Shown when a game has failed to be created after the user tries to start a game with a user who has blocked him.").LeanFormat(opponentName);
                            evt.OnDismiss = () => {
                                onComplete(Errors.Games.UserHasBlockedYou, null);
                            };
                            DomainEvents.Raise(evt);
                        }
                        else
                        {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("CreateGameErrorTitle", "Sorry!",
                                "Shown as the title of a popup message when there's an error creating a game for a particular opponent id");
                            evt.Message = LocalizationManager.GetString("CreateGameErrorMessage", "We ran into an error while creating your game on our servers. Please try again in a moment.",
                                "Shown as the body of a popup message when there's an error creating a game for a particular opponent id");
                            DomainEvents.Raise(evt);
                        }
                    }
                    else
                    {
                        DomainEvents.Raise(new PvPGameStartedEvent());

						Game game = null;
						if (response.Data.Game != null){
                            game = new Game(response);
							UpdateGameSummary(game);
						}
                        onComplete(response.Error, game);
                    }
				});

			NetworkService.QueueNetworkRequest(request);
        }

        public virtual void CreateRandomGame(StartContext startContext, bool isBot, bool isTutorial, Action<Error, Game> onComplete)
        {
			// Requests a random opponent game with the given start context and bot and tutorial
			// flags.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateRandomGame(startContext, isBot, isTutorial, response => {

                // Any error shows the generic creation alert; there is no per-error handling here,
                // unlike the other creation paths.
                if (response.Error != null)
                {
                    AlertEvent evt = new AlertEvent();
                    evt.Title = LocalizationManager.GetString("CreateGameErrorTitle", "Sorry!",
                        "Shown as the title of a popup message when there's an error creating a game for a particular opponent id");
                    evt.Message = LocalizationManager.GetString("CreateGameErrorMessage", "We ran into an error while creating your game on our servers. Please try again in a moment.",
                        "Shown as the body of a popup message when there's an error creating a game for a particular opponent id");
                    DomainEvents.Raise(evt);
                }
                else
                {
                    DomainEvents.Raise(new PvPGameStartedEvent());

					Game game = null;
					if (response.Data.Game != null){
						game = new Game(response);
						UpdateGameSummary(game);
					}
            		onComplete(response.Error, game);
				}

			});

			NetworkService.QueueNetworkRequest(request);
		}

        /// <summary>
        /// Public merge of a full Game into the summary cache. Both branches end by writing the
        /// whole cache to disk and raising "Games", so every create, download and submit path
        /// persists its result here.
        /// </summary>
        public void UpdateGameSummary(Game game)
        {
            GameInfoDto gameSummary = null;
            // A known summary keeps its instance and gets each listed field copied from the game,
            // so references held elsewhere stay current.
            if (_gameSummariesById.TryGetValue(game.GameId, out gameSummary))
            {
                gameSummary.CreatedDate = game.CreatedDate;
                gameSummary.LastMove = game.LastMove;
                gameSummary.LastMoveDate = game.LastMoveDate;
                gameSummary.Expiration = game.Expiration;
                gameSummary.GameOverDate = game.GameOverDate;
                gameSummary.IsRanked = game.IsRanked;
                gameSummary.LastRoll = game.LastRoll;
                gameSummary.PhantomUserId = game.PhantomUserId;
                gameSummary.PhantomUserType = game.PhantomUserType;
                gameSummary.ResigningPlayerId = game.ResigningPlayerId;
                gameSummary.SitAndGoRoomId = game.SitAndGoRoomId;
                gameSummary.SitAndGoTierId = game.SitAndGoTierId;
                gameSummary.Status = game.Status;
                gameSummary.TimeLimitLastTurnDate = game.TimeLimitLastTurnDate;
                gameSummary.TurnTimeLimitMinutes = game.TurnTimeLimitMinutes;
                gameSummary.WinningPlayerId = game.WinningPlayerId;
                gameSummary.EndGameRewardContext = game.EndGameReward;

                // Player1's turn count is copied only when the summary's Player1, the game's
                // Player1 and its State all exist.
                if (gameSummary.Player1 != null && game.Player1 != null && game.Player1.State != null)
                {
                    gameSummary.Player1.TurnCount = game.Player1.State.TurnCount;
                }

                // Turn ownership is recomputed locally: for example, CurrentPlayerId 42 with a
                // device user id of 42 gives true, and any other current player gives false.
                gameSummary.IsYourTurn = (game.CurrentPlayerId == CommonServiceFactory.GetService<UserService>().User.Id);
                gameSummary.FetchClientFields();

                //Raise a more local event that the game summary updated
                gameSummary.RaiseEntityChanged();
            }
            else
            {
                // A new summary is built from the game; tournament type and id are copied only
                // when TournamentType has a value, then the summary is populated and stored under
                // the game's id.
                var gameInfoDto = new GameInfoDto(game);
                if (game.TournamentType.HasValue)
                {
                    gameInfoDto.TournamentType = game.TournamentType;
                    gameInfoDto.TournamentId = game.TournamentId;
                }
                
                gameInfoDto.CreatedDate = game.CreatedDate;
                gameInfoDto.EndGameRewardContext = game.EndGameReward;
                gameInfoDto.IsYourTurn = (game.CurrentPlayerId == CommonServiceFactory.GetService<UserService>().User.Id);

                gameInfoDto.Populate();
                gameInfoDto.FetchClientFields();
                
                _gameSummariesById[game.GameId] = gameInfoDto;
            }
            
            // Save cache to disk asynchronously
            LocalStorage.SaveObjectAsync(GameSummariesFilename, new List<GameInfoDto>(_gameSummariesById.Values), null);
            
            // VERBOSE - Raise a more global event that the games list updated
            RaisePropertyChanged("Games");
        }

        /// <summary>
        /// Private merge for a ready-made summary: it inserts a new one or copies into the existing
        /// instance, and it neither saves to disk nor raises "Games", so callers that need
        /// persistence must save separately.
        /// </summary>
        private void UpdateGameSummary(GameInfoDto gameSummary)
        {
            if (_gameSummariesById == null)
            {
                _gameSummariesById = new Dictionary<string, GameInfoDto>();
            }
            GameInfoDto currInfo = null;
            
            // The first time a GameId is seen, the passed object itself is stored; after that its
            // fields are copied into the stored instance.
            if (!_gameSummariesById.TryGetValue(gameSummary.GameId, out currInfo))
            {
                currInfo = gameSummary;
                _gameSummariesById[gameSummary.GameId] = currInfo;
            }
            // Clone fields from the one off the server (master) to the local (slave)
            else
            {
                gameSummary.MemberwiseCloneTo(currInfo);
            }
        }

		/// <summary>
		/// Each cache lives in its own file under the persistent data path, so summaries, local
		/// games and rolls load and save independently.
		/// </summary>
		private string GameSummariesFilename
		{
			get { return System.IO.Path.Combine(IOUtility.PersistentDataPath, "GameSummaries-v3.dat"); }
		}

        private string LocalGamesFilename
        {
            get { return System.IO.Path.Combine(IOUtility.PersistentDataPath, "LocalGames-v4.dat"); }
        }

        private string GameRollsDataFilename
        {
            get { return System.IO.Path.Combine(IOUtility.PersistentDataPath, "GameRollsData-v3.dat"); }
        }
        #endregion
        
        #region [Deletion]

        /// <summary>
        /// Removes the game from the in-memory summaries only when the server call succeeds; the
        /// file on disk is not rewritten here and still holds the entry until the next summary
        /// save.
        /// </summary>
        public void HideGame(string gameId, Action<Response> callback)
        {
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().HideGame(gameId, response => {
                // A failed hide leaves the cache untouched, and the optional callback receives the
                // response in both cases.
                if (response.Error == null)
                {
                    _gameSummariesById.Remove(gameId);
					RaisePropertyChanged("Games");
                }
                if (callback != null)
                    callback(response);
            });
            NetworkService.QueueNetworkRequest(request);
        }

        #endregion


        #region [Debugging Commands]

        /// <summary>
        /// Console commands for debugging; this one only logs an error-level message and throws
        /// nothing.
        /// </summary>
        [CommandHandler(Name = "error", Description = "Simulate an exception")]
        public void TestError()
        {
            UnityEngine.Debug.LogError("Something bad happened!");
        }

        /// <summary>
        /// Logs one line per cached summary, in the dictionary's enumeration order.
        /// </summary>
        [CommandHandler(Name = "logallgames", Description = "Print all game summaries to the console")]
        public void LogAllGames()
        {
            foreach (var gameInfoKvp in _gameSummariesById)
            {
                var gameInfoDto = gameInfoKvp.Value;
                UnityEngine.Debug.Log(string.Format("[GameInfoDto] GameId={0} OpponentName={1} IsGameOver={2} " +
                    "LastMove={3} LastMoveDate={4}", gameInfoDto.GameId, 
                    gameInfoDto.OpponentName, gameInfoDto.IsGameOver, 
                    gameInfoDto.LastMove, gameInfoDto.LastMoveDate));
            }
        }

        /// <summary>
        /// Downloads a server game by id and shows it on the PVP board, with no wait if the view is
        /// missing.
        /// </summary>
        [CommandHandler(Name = "loadpvpgame", Description = "load the pvp game of the given id, NOTE: Only works on pvp games")]
        public void LoadPVPGame(string gameId)
        {
            DownloadGame(gameId, (error, game) => {
                // An error, or a null game without an error, shows the same generic alert, whose
                // localized strings are requested with null fallbacks.
                if (error != null || game == null)
                {
                    if (game == null)
                    {
                        UnityEngine.Debug.LogWarning("Null received for GetGame even though there was no error reported");
                    }
                    DomainEvents.Raise(new AlertEvent {
                        Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null),
                        Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null)
                    });
                }
                else
                {
                    var gameboardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                    if (gameboardView != null)
                    {
                        gameboardView.Game = game;
                        gameboardView.Show(false);
                    }
                }
            });
        }

        #endregion

        #region [Actions]

        /// <summary>
        /// Forfeits after a confirmation dialog. Local games are finished on the device and saved;
        /// server games are resigned through SubmitTurn. The optional callbacks report the result
        /// or a dismissal.
        /// </summary>
        public void ForfeitGame(Game _game, Action<Game> callback = null, System.Action callbackDismiss = null, bool isGiftRecipientPlayer1stForfeitDialog = false)
        {
            // A pending game counts as an unanswered invite unless the gift-recipient flag is set.
            // Example: a Pending game with the flag true passes this check and reaches the
            // confirmation dialog.
            bool inviteIsPending = _game.Status == GameStatus.Pending && !isGiftRecipientPlayer1stForfeitDialog;

            // Forfeiting is refused when either player is missing, the game is Incomplete or an
            // invite is pending; the refusal alert is shown and only callbackDismiss runs.
            if (_game.Player1 == null || _game.Player2 == null || _game.Status == GameStatus.Incomplete || inviteIsPending)
            {
                DomainEvents.Raise(new AlertEvent
                {
                    Title = LocalizationManager.GetString("CantForfeitYetTitle", "Oops...", 
                        "The title of an alert dialog that is shown when the user tries to forfeit prematurely"),
                    Message = LocalizationManager.GetString("CantForfeitYetMessage", "You cannot forfeit until both parties have accepted the game", 
                        "The body of an alert dialog that is shown when the user tries to forfeit prematurely")
                });
                
                if (callbackDismiss != null)
                {
                    callbackDismiss();
                }
            }
            else
            {
                // The confirmation alert carries a payload marking gifting games as GiftForfeit
                // and recording whether the device user is not Player1, which the dialog receives
                // through CustomData.
                DomainEvents.Raise(new AlertEvent
                {
                    Title = LocalizationManager.GetString("ForfeitConfirmDialogTitle", "Forfeiting", 
                        "Shown as the title of the confirm dialog to forfeit a match"),
                    Message = LocalizationManager.GetString("ForfeitConfirmDialogMessage", "Are you sure you want to forfeit the game?",
                        "Shown as the message of the confirm dialog to forfeit a match"),
                    ActionLabel = LocalizationManager.GetString("Yes", "Yes", 
                        "Used on confirm dialogs to accept"),
                    DeclineLabel = LocalizationManager.GetString("No", "No", 
                        "Used on confirm dialogs to decline"),
                    OnAccept = () =>
                    {
                        int userId = CommonServiceFactory.GetService<UserService>().User.Id;
                        _game.ResigningPlayerId = userId;
                        _game.LastMoveDate = NetworkService.ApproximateServerTime;
                        _game.Status = GameStatus.Forfeit;
                        // The winner is whichever player is not the device user. Example: user 7,
                        // Player1 7, Player2 9 gives winner 9; Player1 9 gives winner 9 as well.
                        _game.WinningPlayerId = (_game.Player1.UserId != userId) ? _game.Player1.UserId : _game.Player2.UserId;

                        // For local games the resigning and winning ids set above are replaced
                        // based on whose turn it is, and the game is saved locally instead of
                        // being sent to the server.
                        if (_game.IsLocalGame())
                        {
                            _game.GameOverDate = NetworkService.ApproximateServerTime;
                            
                            // Example with device user 7: current player 9 gives ResigningPlayerId
                            // -1 and WinningPlayerId 7; current player 7 gives ResigningPlayerId 7
                            // and WinningPlayerId -1.
                            _game.ResigningPlayerId = 
                                (_game.CurrentPlayerId != Singleton<UserService>.Instance.User.Id) ? -1 : Singleton<UserService>.Instance.User.Id;

                            _game.WinningPlayerId = 
                                (_game.CurrentPlayerId != Singleton<UserService>.Instance.User.Id) ? Singleton<UserService>.Instance.User.Id: -1;
                            
                            // Passing true marks the stored local game as forfeited and sets
                            // player1Forfiet from the resigning id chosen just above.
                            UpdateCachedLocalGame(_game, true);
                            
                            if (callback != null)
                            {
                                callback(_game);
                            }
                        }
                        else
                        {
                            // The resignation goes to the server as a turn with resigned set to
                            // true and all other flags false.
                            SubmitTurn(_game, false, true, false, false, (error, updatedGame) => {
                                if (error != null)
                                {
                                    // An unplayable-game error gets the expired-game alert; every
                                    // other error gets the generic submit alert.
                                    if (error.ErrorCode == Errors.Turns.GameNotPlayable.ErrorCode)
                                    {
                                        DomainEvents.Raise(new AlertEvent
                                        {
                                            Title = LocalizationManager.GetString("GameExpiredErrorTitle", "This game has expired.",
                                                "Shown when the PvP game the user is trying to submit a turn for has expired."),
                                            Message = LocalizationManager.GetString("GameExpiredErrorMessage", "The game you are trying to play has expired.",
                                                "This message is shown when the PvP game the user is trying to submit a turn for has expired.")
                                        });
                                    }
                                    else
                                    {
                                        DomainEvents.Raise(new AlertEvent
                                        {
                                            Title = LocalizationManager.GetString("SubmitTurnError", "Unable to Submit Turn",
                                                "Shown when there is a server error submitting a turn from the game board"),
                                            Message = LocalizationManager.GetString("SubmitTurnErrorMessage", "We ran into an error while submitting your turn. Please try again in a moment.",
                                                "This message is called when an error is recieved while submitting a turn.")
                                        });
                                    }
                                    // After either error alert, callback receives null so the
                                    // caller knows no updated game exists.
                                    if (callback != null)
                                    {
                                        callback(null);
                                    }
                                }
                                else
                                {
                                    // SubmitTurn's own response handler has already merged this
                                    // game, so on this path the summary is merged and saved a
                                    // second time.
                                    UpdateGameSummary(updatedGame);

                                    if (callback != null)
                                    {
                                        callback(updatedGame);
                                    }
                                }
                            });
                        }
                    },
                    OnDismiss = () =>
                    {
                        // Runs when the confirmation dialog is dismissed rather than accepted,
                        // leaving the game unchanged.
                        if (callbackDismiss != null)
                        {
                            callbackDismiss();
                        }
                    },
                    IsConfirm = true,
                    CustomData = new CustomAlertPayload(_game.IsGiftingGame ? CustomAlertPayload.AlertType.GiftForfeit : CustomAlertPayload.AlertType.Default,
                                                        new Dictionary<string, object>() { {"IsGiftGameForfeit", _game.IsGiftingGame},
                                                                                           {"IsGiftGameRecipientPlayer", !(_game.Player1.UserId == CommonServiceFactory.GetService<UserService>().User.Id)} }) 
                });
            }
        }
        #endregion
    }
    #endregion
}
