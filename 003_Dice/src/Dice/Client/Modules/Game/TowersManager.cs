/*
 * Keeps the player's tower records in memory, keyed by tower id, and mirrors them to a local cache
 * file. Start waits for service initialization and a ready login, registers event handlers, loads
 * the cached list and then asks the server for fresh towers, and that response replaces the
 * dictionary's contents. Rewind, resurrect and reset requests check and spend inventory where
 * needed. On success they store the returned tower status, raise entity events again and rewrite
 * the cache. Tower entity events share a pending-save flag, so a burst of them produces a single
 * cache write on the following frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using TorneVik.Client;

namespace Dice.Client.Modules.Game
{
    [RegisteredSingleton]
    public class TowersManager : PropertyNotifyingMonoBehaviour
    {
        /// <summary>
        /// Paid spends the resurrection option's cost from inventory. AdsVideoFree skips the
        /// inventory check, and only this value makes DmsResurrect receive true.
        /// </summary>
        public enum ResurrectionCostType
        {
            Paid,
            AdsVideoFree
        };

        /// <summary>
        /// Keyed by tower.Tower.Id. It is filled from the cache and the server, and each successful
        /// update prunes it to the server's list.
        /// </summary>
        private Dictionary<string, TowerInfoModel> _towers = new Dictionary<string, TowerInfoModel>();
        /// <summary>
        /// The entity-event handler sets this when it starts SaveTowers, and the flag is cleared
        /// once that coroutine has written. While it is set, further events start no new coroutine.
        /// </summary>
        private bool _hasPendingSaves;
        /// <summary>
        /// UpdateTowers adds callbacks here while a request is pending. ProcessTowersResults runs
        /// them once and then clears the field.
        /// </summary>
        private event Action _onTowersComplete;

        #region Properties

        public bool FinishedOverlayAnimations { get; set; }
        /// <summary>
        /// Becomes true only after a successful response that has data, and this class never sets
        /// it back to false.
        /// </summary>
        public bool AreTowersLoaded { get; private set; }
        /// <summary>
        /// True from DoUpdateTowers until ProcessTowersResults finishes, on failure as well as
        /// success. UpdateTowers checks it, so at most one tower request is in flight.
        /// </summary>
        public bool IsUpdating { get; private set; }

        #endregion

        #region Sub-Systems

        /// <summary>
        /// Registering in Awake lets other components find this service before the Start coroutine
        /// below has finished waiting.
        /// </summary>
        private void Awake()
        {
            CommonServiceFactory.Register<TowersManager>(this);
        }

        /// <summary>
        /// Runs as a coroutine, so nothing below is registered or loaded until services are
        /// initialized and the user is ready to play.
        /// </summary>
        private IEnumerator Start()
        {
            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

            // The first tower entity event starts SaveTowers, and later ones are ignored until it
            // writes. ProcessReceivedTower raises one such event per tower, so a whole server
            // response leads to one save.
            DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>>(evt =>
            {
                if (!_hasPendingSaves)
                {
                    _hasPendingSaves = true;
                    StartCoroutine(SaveTowers());
                }
            });

            // The second login handler below may also reach UpdateTowers through LoadCachedTowers.
            // That call does nothing if this request is still pending.
            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt => UpdateTowers());

            // Handles two deep-link paths on host "game". The lobby path pushes the lobby view,
            // and the open path pushes a tower view for the towerid query value. Paths are
            // compared ignoring case, and any other link is ignored.
            DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
            {
                if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/diceMaster/lobby/open", StringComparison.InvariantCultureIgnoreCase))
                {
                    ServiceUtility.WaitForService<EventsDMSViewmodel>(dmsLobby =>
                    {
                        CommonServiceFactory.GetService<RootViewStack>().Push(dmsLobby);
                    });
                }
                else if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/diceMaster/open", StringComparison.InvariantCultureIgnoreCase))
                {
                    string towerIdStr;
                    if (evt.QueryParameters.TryGetValue("towerid", out towerIdStr))
                    {
                        int towerId;
                        // Parsing and formatting the number again normalizes the id: "007" or "+7"
                        // parse to 7, so the lookup uses "7". A non-numeric value only logs a
                        // warning.
                        if (!Int32.TryParse(towerIdStr, out towerId))
                        {
                            Debug.LogWarning("DMS towerId in deeplink couldn't be parsed as a number");
                        }
                        else
                        {
                            // For an unknown id, GetTowerForId falls back to the first stored
                            // tower. So tower is null here only when no towers are stored, and an
                            // unmatched id opens whichever tower the dictionary enumerates first.
                            var tower = GetTowerForId(towerId.ToString());

                            if (tower == null)
                            {
                                Debug.LogWarning("Deeplink requested for tower that doesn't exist");
                            }
                            else
                            {
                                var dmsViewModel = CommonServiceFactory.GetService<Views>().DMSTowerView;
                                if (dmsViewModel != null)
                                {
                                    dmsViewModel.Tower = tower;
                                    CommonServiceFactory.GetService<RootViewStack>().Push(dmsViewModel);
                                }
                            }
                        }
                    }

                    
                }
            });

            // The handlers are registered before this load, so the entity events raised when the
            // first server update arrives already schedule a cache save.
            LoadCachedTowers();

            // reload tower data when a user logs in
            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt =>
            {
                if (AreTowersLoaded)
                {
                    Debug.Log("Reloading towers due to login...");
                    LoadCachedTowers();    
                }                
            });
        }

        /// <summary>
        /// True as soon as any tower's status has MasterChallengeIndex or TierIndex above zero.
        /// Towers without a status are skipped, and an empty dictionary gives false.
        /// </summary>
        public bool HasAnyProgress
        {
            get
            {
                bool hasProgress = false;
                if(_towers != null)
                {
                    foreach(var tower in _towers.Values)
                    {
                        if(tower.Status != null)
                        {
                            if(tower.Status.MasterChallengeIndex > 0 || tower.Status.TierIndex > 0)
                            {
                                hasProgress = true;
                                break;
                            }
                        }
                    }
                }
                return hasProgress;
            }
        }
        #endregion

        #region Save Local Caches
        /// <summary>
        /// Waits one frame first, so tower events raised during the rest of this frame find the
        /// flag already set and are covered by the same write.
        /// </summary>
        private IEnumerator SaveTowers()
        {
            // wait for additional domain events before writing
            yield return null;

            if (_hasPendingSaves)
            {
                // The cache receives a new list of the current values, so adding or removing
                // towers later does not change that list. The tower objects themselves are still
                // shared.
                LocalStorage.SaveObjectAsync(CachedTowersFilename, new List<TowerInfoModel>( _towers.Values ));
                Debug.Log("Saved towers...");
                _hasPendingSaves = false;
            }

            RaisePropertyChanged("Towers");
        }
        #endregion

        #region Getters
        public IEnumerable<TowerInfoModel> Towers
        {
            get { return _towers.Values.NullSafeEnumerable(); }
        }

        /// <summary>
        /// Returns the exact match, otherwise the first tower the dictionary enumerates, and null
        /// only when it is empty. Example: with towers "3" and "5" stored, id "9" returns one of
        /// them. A null id makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public TowerInfoModel GetTowerForId(string id)
        {
            TowerInfoModel result;
            if (!_towers.TryGetValue(id, out result))
            {
                foreach (var t in _towers.Values)
                {
                    return t;
                }
            }
            return result;
        }
        #endregion

        #region Networking
        /// <summary>
        /// Each cached entry overwrites the in-memory tower with the same id, and stored towers
        /// missing from the cache stay. The callback calls UpdateTowers whether or not a cache was
        /// found.
        /// </summary>
        private void LoadCachedTowers()
        {
            LocalStorage.GetObjectAsync<List<TowerInfoModel>>(CachedTowersFilename,
                cachedTowers =>
                {
                    if (cachedTowers != null)
                    {
                        foreach (TowerInfoModel tower in cachedTowers)
                        {
                            _towers[tower.Tower.Id] = tower;
                        }

                        RaisePropertyChanged("Towers");
                    }

                    UpdateTowers();
                });
        }

        /// <summary>
        /// Callbacks build up in a multicast delegate. Calling with A, then with B before the
        /// response arrives, sends one request and runs A and B once when it completes. A null
        /// callback adds nothing.
        /// </summary>
        public void UpdateTowers(Action onComplete = null)
        {
            _onTowersComplete += onComplete;

            if (!IsUpdating)
            {
                DoUpdateTowers();
            }
        }


        /// <summary>
        /// ProcessTowersResults clears IsUpdating on every outcome.
        /// </summary>
        private void DoUpdateTowers()
        {
            IsUpdating = true;

            NetworkRequest getTowersRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTowers(ProcessTowersResults);
            NetworkService.QueueNetworkRequest(getTowersRequest);
        }

        /// <summary>
        /// Checks inventory locally before sending anything. Example: with a cost of 10 and 3
        /// owned, the shortage screen is shown for 7, onComplete(false, null) runs and no request
        /// is sent. After a response, onComplete gets the success flag and any returned game. The
        /// weekly challenge refresh then runs when that feature is on, including after a server
        /// failure.
        /// </summary>
        public void RequestRewindDMSGame(TowerInfoModel tower, GameModel game, Action<bool, GameModel> onComplete)
        {
            bool isFree = true;
            int inventoryOwned = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(game.RewindCostKey);
            int requiredQuantity = (int)game.RewindCost;

            if (inventoryOwned < requiredQuantity)
            {
                InsufficientInventoryViewModel.Show(requiredQuantity - inventoryOwned,
                    game.RewindCostKey,
                    LocalizationManager.GetString("InsufficientDMSFreshStartInventoryAction",
                        "make a fresh start on this game",
                        "Shown as the action text when the user doesn't have enough inventory to use a fresh start on a DMS game"),
                    "BonusRollStore");
                onComplete(false, null);
                return;
            }

            //We can only say the use was free if the game doesn't have a rewind cost.  So a game that normally requires 10 gems for a restart, but has a promotion this week for a free restart,
            //doesn't count as a free restart.
            if (requiredQuantity > 0)
            {
                isFree = false;
            }

            // Created before the request and released as the first step of the callback, on
            // failure and success alike.
            var indeterminateOperation = new IndeterminateOperationPopup();
            NetworkRequest rewindNReq = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsRewind(tower.Tower.Id, tower.Status.GameId, mutateGameResponse =>
            {
                indeterminateOperation.ReleaseReservation();
                //We will still call the original game StartNewGame even if the operation failed, game will make sure to reload the game if we didn't start a new game
                if (mutateGameResponse == null || mutateGameResponse.Error != null)
                {
                    AlertEvent alert = new AlertEvent();
                    alert.Title = LocalizationManager.GetString("DMSRewindPopupError", "Unable to Restart Game", "This message is called when an error is recieved while trying to fresh start a DMS game before a loss");
                    alert.Message = LocalizationManager.GetString("DMSRewindPopupErrorMessage", "We ran into an error while starting a fresh game. Please try again in a moment.", "This message is called when an error is recieved while trying to fresh start a DMS game before a loss");
                    DomainEvents.Raise(alert);
                }
                else
                {
                    if (!isFree)
                    {
                        // The spend is applied locally only on success, so a failed request leaves
                        // inventory untouched.
                        CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(game.RewindCostKey, -requiredQuantity);
                    }

                    tower.Status = mutateGameResponse.Data.TowerStatus;
                    ProcessReceivedTower(tower);
                    // The cache is written here at once, not through the deferred SaveTowers path.
                    LocalStorage.SaveObjectAsync(CachedTowersFilename, new List<TowerInfoModel>(_towers.Values));
                }

                // Success means a response with no error. The game is passed whenever Data is
                // present and is null otherwise.
                onComplete(mutateGameResponse != null && mutateGameResponse.Error == null,
                    mutateGameResponse != null && mutateGameResponse.Data != null ? mutateGameResponse.Data.Game : null);

                if (Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges"))
                {
                    CommonServiceFactory.GetService<WeeklyChallengeManager>().UpdateCurrentChallenge();
                }
            });

            NetworkService.QueueNetworkRequest(rewindNReq);
        }

        /// <summary>
        /// onComplete has three outcomes: null when the inventory check stops before any request,
        /// true on server success, and false for a missing or failed response.
        /// </summary>
        public void RequestResurrectDMSGame(TowerInfoModel tower, ResurrectionCostType costType, Action<bool?> onComplete)
        {
            // The game is free if it is ad-based, or the status has no resurrection option, a zero
            // cost or an empty cost key. Because of the short-circuit, the Paid branch below runs
            // only with a non-null option.
            bool isFree = (costType == ResurrectionCostType.AdsVideoFree
                || tower.Status.ResurrectionOption == null
                || tower.Status.ResurrectionOption.Cost == 0
                || String.IsNullOrEmpty(tower.Status.ResurrectionOption.CostKey));

            if (!isFree)
            {
                InventoryService inventoryService = CommonServiceFactory.GetService<InventoryService>();

                int inventoryOwned = inventoryService.Inventory.GetQuantity(tower.Status.ResurrectionOption.CostKey);
                int requiredQuantity = tower.Status.ResurrectionOption.Cost;

                if (inventoryOwned < requiredQuantity)
                {
                    InsufficientInventoryViewModel.Show(requiredQuantity - inventoryOwned,
                        tower.Status.ResurrectionOption.CostKey,
                        LocalizationManager.GetString("InsufficientDMSFreshStartInventoryAction",
                            "make a fresh start on this game",
                            "Shown as the action text when the user doesn't have enough inventory to use a fresh start on a DMS game"),
                        "BonusRollStore");
                    onComplete(null);
                    return;
                }
            }

            NetworkRequest rewindNReq = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsResurrect(tower.Tower.Id, costType == ResurrectionCostType.AdsVideoFree, mutateGameResponse =>
            {
                //We will still call the original game StartNewGame even if the operation failed, game will make sure to reload the game if we didn't start a new game
                if (mutateGameResponse == null || mutateGameResponse.Error != null)
                {
                    AlertEvent alert = new AlertEvent();
                    alert.Title = LocalizationManager.GetString("DMSRewindError", "Unable to Restart Game", "This message is called when an error is recieved while trying to fresh start a DMS game after a loss");
                    alert.Message = LocalizationManager.GetString("DMSRewindErrorMessage", "We ran into an error while starting a fresh game. Please try again in a moment.", "This message is called when an error is recieved while trying to fresh start a DMS game after a loss");
                    DomainEvents.Raise(alert);
                }
                else
                {
                    //Adjust purchased items
                    if (!isFree)
                    {
                        // Reads the cost from the old status, so this must stay before
                        // tower.Status is replaced below. Afterwards the option would come from
                        // the new status.
                        CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(tower.Status.ResurrectionOption.CostKey, -tower.Status.ResurrectionOption.Cost);
                    }

                    tower.Status = mutateGameResponse.Data.TowerStatus;
                    ProcessReceivedTower(tower);
                    LocalStorage.SaveObjectAsync(CachedTowersFilename, new List<TowerInfoModel>(_towers.Values));
                }

                onComplete(mutateGameResponse != null && mutateGameResponse.Error == null);
            });

            NetworkService.QueueNetworkRequest(rewindNReq);
        }

        /// <summary>
        /// Does no inventory check and no local spend. On success the returned status is stored and
        /// cached as in the other mutations, and onComplete gets true only for a response with no
        /// error.
        /// </summary>
        public void RequestResetDMSGame(TowerInfoModel tower, bool maintainPosition, Action<bool> onComplete)
        {
            NetworkRequest rewindNReq = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsReset(tower, maintainPosition, mutateGameResponse =>
            {
                //We will still call the original game StartNewGame even if the operation failed, game will make sure to reload the game if we didn't start a new game
                if (mutateGameResponse == null || mutateGameResponse.Error != null)
                {
                    AlertEvent alert = new AlertEvent();
                    alert.Title = LocalizationManager.GetString("DMSLoseProgressError", "Unable to Reset Progress", "This message is called when an error is recieved while trying to reset a DMS game after a loss");
                    alert.Message = LocalizationManager.GetString("DMSLoseProgressErrorMessage", "We ran into an error while resetting the tower. Please try again in a moment.", "This message is called when an error is recieved while trying to reset a DMS game after a loss");
                    DomainEvents.Raise(alert);
                }
                else
                {
                    tower.Status = mutateGameResponse.Data.TowerStatus;
                    ProcessReceivedTower(tower);
                    LocalStorage.SaveObjectAsync(CachedTowersFilename, new List<TowerInfoModel>(_towers.Values));
                }

                onComplete(mutateGameResponse != null && mutateGameResponse.Error == null);
            });

            NetworkService.QueueNetworkRequest(rewindNReq);
        }

        /// <summary>
        /// Inserts or replaces the tower by id, then raises one entity event for the tower and one
        /// for each tier. The tower event is what schedules the deferred cache save. Callers must
        /// pass a tower whose Tower and Id are non-null.
        /// </summary>
        private void ProcessReceivedTower(TowerInfoModel tower)
        {
            _towers[tower.Tower.Id] = tower;
            DomainEvents.Raise(new DomainEntityReceivedEvent<TowerInfoModel> { Entity = tower });
            if (tower.Tower.Tiers != null)
            {
                foreach (var tier in tower.Tower.Tiers)
                {
                    DomainEvents.Raise(new DomainEntityReceivedEvent<TierModel> { Entity = tier });
                }
            }
        }

        private string CachedTowersFilename
        {
            get { return Path.Combine(IOUtility.PersistentDataPath, "Towers-v3.dat"); }
        }

        /// <summary>
        /// When the download succeeds and returns a game, tower.Status is updated in place. The
        /// tower is not stored, no events are raised and the cache is not written. The handler gets
        /// the error and the game, which is null on error or when no game comes back.
        /// </summary>
        public void DownloadTowerGame(TowerInfoModel tower, Action<Error, GameModel> handler)
        {
            NetworkRequest downloadGameRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsGetGame(tower.Tower.Id, response =>
            {
                GameModel game = null;
                if (response.Error == null && response.Data.Game != null)
                {
                    game = response.Data.Game;
                    tower.Status = response.Data.TowerStatus;
                }

                handler(response.Error, game);
            });

            NetworkService.QueueNetworkRequest(downloadGameRequest);
        }
        
        #endregion

        #region Details
        /// <summary>
        /// A failure only logs, and the current towers and AreTowersLoaded stay as they are. A
        /// successful response with null Data changes nothing, and one with a null Towers list
        /// clears all towers. In every case the update flag is cleared and the queued callbacks
        /// run.
        /// </summary>
        private void ProcessTowersResults(Response<TowersResponse> response)
        {
            if (response == null || response.Error != null)
            {
                if (response != null)
                {
                    Debug.LogWarning("Failed to get towers for user: " + response.Error);
                }
                else
                {
                    Debug.LogWarning("Failed to get towers: No response");
                }
            }
            else if (response.Data != null)
            {

                if (response.Data.Towers != null)
                {
                    //flatten data to a string
                    foreach (var tower in response.Data.Towers)
                    {
                        if (tower.Tower != null)
                        {
                            if (tower.Tower.Skin != null)
                            {
                                JsonUtilities.FlattenJValues(tower.Tower.Skin.Properties);
                            }
                            if (tower.Tower.Tiers != null)
                            {
                                foreach (var tier in tower.Tower.Tiers)
                                {
                                    if (tier.Skin != null)
                                    {
                                        JsonUtilities.FlattenJValues(tier.Skin.Properties);
                                    }
                                }
                            }
                        }
                    }

                    var incomingTowerIds = new HashSet<string>();

                    foreach (var tower in response.Data.Towers)
                    {
                        // Entries without a Tower are skipped; the later loop also checks
                        // Tower and Id for null.
                        if (tower.Tower != null)
                        {
                            incomingTowerIds.Add(tower.Tower.Id);
                        }
                    }

                    // The towers to remove are collected first, because removing from _towers
                    // while enumerating its values would throw InvalidOperationException. Example:
                    // with "1" and "2" stored and "2" and "3" received, "1" is removed here, then
                    // "2" is replaced and "3" added below.
                    var removeTowersNoLongerAvailable = new HashSet<TowerInfoModel>();

                    foreach (var currentTower in _towers.Values)
                    {
                        if (!incomingTowerIds.Contains(currentTower.Tower.Id))
                        {
                            removeTowersNoLongerAvailable.Add(currentTower);
                        }
                    }
                    foreach (var removedTower in removeTowersNoLongerAvailable)
                    {
                        _towers.Remove(removedTower.Tower.Id);
                    }

                    // Entries without a Tower or an Id are skipped, so they neither enter the
                    // dictionary nor raise events.
                    foreach (TowerInfoModel towerInfo in response.Data.Towers)
                    {
                        if(towerInfo.Tower != null)
                        {
                            if (towerInfo.Tower.Id != null)
                            {
                                ProcessReceivedTower(towerInfo);
                            }
                        }
                    }
                }
                else
                {
                    _towers.Clear();
                }

                RaisePropertyChanged("Towers");
                AreTowersLoaded = true;
            }
            
            IsUpdating = false;

            // The field is cleared before the callbacks run, and IsUpdating is already false. A
            // callback that calls UpdateTowers therefore starts or joins a new request instead of
            // being dropped with this batch.
            Action handler = _onTowersComplete;
            _onTowersComplete = null;

            if (handler != null)
            {
                handler();
            }
        }
        #endregion
    }
}
