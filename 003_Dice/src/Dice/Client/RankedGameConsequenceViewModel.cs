/*
 * Drives the end-of-game overlay for ranked matches. It starts hidden and, when a ranked
 * GameOverEvent arrives while it is inactive, stores that game in the shared _game field, opens,
 * and computes the rank sprites that the getters expose. Rematch either prepares a local board or
 * queues a buddy-game request. When that request succeeds, it downloads the new game and hands it
 * to the board view. The reward strings pick ante or win rewards for each side from the stored
 * game, and a hardware back press dismisses the overlay only while it is visible.
 */
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
    public class RankedGameConsequenceViewModel : GameConsequenceViewModel
    {
        /// <summary>
        /// Fetched in Start and again in Initialize if still null; it supplies rank sprites and the
        /// progress values.
        /// </summary>
        private RankedPlayManager _rankedPlayManager;
        /// <summary>
        /// Rank sprites cached by Initialize, so the getters below return whatever the last
        /// Initialize computed.
        /// </summary>
        private Sprite _playerRank;
        private Sprite _opponentRank;
        private Sprite _nextRank;

        protected override void Start()
        {
            // The base setup runs before any handler is registered.
            base.Start();
            DomainEvents.RegisterDomainEventHandler((GameOverEvent evt) =>
            {
                // A game-over event is taken only while the overlay is hidden, so a second result
                // arriving while it is shown does not replace _game mid-display.
                if (!gameObject.activeSelf && evt.Game.IsRanked)
                {
                    // _game must be set before Initialize, which reads the opponent's rank from
                    // it.
                    _game = evt.Game;
                    Transition(null, false);
                    CommonServiceFactory.GetService<GamesManager>().ViewedGameEnd(_game.GameId);
                    Initialize();
                    // Scratchers are refreshed only when this game yields a positive reward
                    // amount.
                    if (_game != null && ScratchersRewardAmount > 0)
                    {
                        CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
                    }
                }
            });

            // Hiding here puts the overlay into the inactive state that the GameOverEvent handler
            // above requires before it will accept a ranked result.
            gameObject.SetActive(false);
            _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
            _rankedPlayManager.OnPropertyChanged += HandleRankedPlayManagerPropertyChange;
            DomainEvents.RegisterDomainEventHandler((HardwareBackEvent evt) =>
            {
                // Back presses are ignored unless the overlay is active and enabled.
                if(isActiveAndEnabled)
                {
                    Dismiss();    
                }
            });
        }

        private void HandleRankedPlayManagerPropertyChange(string propertyName)
        {
            // Season updates re-run Initialize only while visible, so rank sprites follow new
            // season data without work when hidden.
            if (isActiveAndEnabled)
            {
                if (propertyName == "SeasonsUpdated")
                {
                    Initialize();
                }
            }
        }
        
        /// <summary>
        /// Recomputes the player, next and opponent rank sprites and then raises a change
        /// notification. It needs _game to be set, since the opponent lookup reads from it.
        /// </summary>
        private void Initialize()
        {
            // Lazy lookup so Initialize does not depend on Start having assigned the field.
            if (_rankedPlayManager == null)
            {
                _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
            }
            
            if (_rankedPlayManager.ActiveSeason != null)
            {
                _playerRank = _rankedPlayManager.GetRankImage(_rankedPlayManager.ActiveSeason.Player.Rank.Wins,
                    _rankedPlayManager.ActiveSeason.Player.Rank.MasterWinStreak);
            }
            else
            {
                // With no active season, the player's sprite comes from GetRankImage with zero
                // wins and zero streak.
                _playerRank = _rankedPlayManager.GetRankImage(0, 0);
            }
            
            _nextRank = _rankedPlayManager.GetNextRankImage();

            // An opponent with no ranked rank gets the same zero-wins, zero-streak sprite.
            if (_game.OpponentPlayer != null && _game.OpponentPlayer.RankedPlayRank != null)
            {
                _opponentRank = _rankedPlayManager.GetRankImage(_game.OpponentPlayer.RankedPlayRank.Wins,
                    _game.OpponentPlayer.RankedPlayRank.MasterWinStreak);
            }
            else
            {
                _opponentRank = _rankedPlayManager.GetRankImage(0, 0);
            }

            RaisePropertyChanged();
        }

        /// <summary>
        /// True while a rematch request is in flight; it is set and announced before queuing and
        /// cleared first thing in the response callback, whatever the outcome.
        /// </summary>
        public bool IsRequestingRematch { get; set; }

        public void Rematch()
        {
            // When Player2's UserId is -1 no network request is made; the board view prepares a
            // local game and the overlay leaves only if that view exists.
            if (_game.Player2.UserId == -1)
            {
                PVPGameBoardViewModel pvpGameBoardViewModel = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                if (pvpGameBoardViewModel != null)
                {
                    pvpGameBoardViewModel.PrepareLocalGame();
                    TransitionOut();
                }

                return;
            }


            IsRequestingRematch = true;
            RaisePropertyChanged("IsRequestingRematch", IsRequestingRematch);
            // The request targets the opponent's UserId with the Rematch start context.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                .CreatePvpBuddyGame(_game.OpponentPlayer.UserId, StartContext.Rematch, false, gameResponse =>
                {
                    IsRequestingRematch = false;
                    RaisePropertyChanged("IsRequestingRematch", IsRequestingRematch);
                    // There are three outcomes: an error shows a game-not-found alert, data
                    // triggers a download, and a response with neither is only logged.
                    if (gameResponse.Error != null)
                    {
                        Debug.LogWarning("Error creating game from API: " + gameResponse.Error);
                        AlertEvent evt = new AlertEvent();
                        evt.Title = LocalizationManager.GetString("GameNotFoundErrorTitle", "Game Not Found", "Shown when a game has failed to be created when requesting a random game");
                        evt.Message = LocalizationManager.GetString("GameNotFoundErrorMessage", "We could not find a game at this time. Please try again in a moment.", "Shown when a game has failed to be created when requesting a random game");
                        DomainEvents.Raise(evt);
                    }
                    else if (gameResponse.Data != null)
                    {
                        // The creation response carries only the game id, so the full game is
                        // downloaded before the board is given it.
                        CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, (error, game) =>
                        {
                            // Either a download error or a null game shows the open-game alert and
                            // leaves the overlay in place.
                            if (error != null || game == null)
                            {
                                var alert = new AlertEvent();
                                alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
                                alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
                                DomainEvents.Raise(alert);
                            }
                            else
                            {
                                PVPGameBoardViewModel boardViewModel = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                                if (boardViewModel != null)
                                {
                                    boardViewModel.Game = game;
                                    // The overlay transitions out only once a board view exists to
                                    // receive the game.
                                    TransitionOut();
                                }
                            }
                        });
                    }
                    else
                    {
                        Debug.LogError("Got response with null data");
                    }
                });

            // The request built above is sent only here; nothing is sent if building it throws.
            NetworkService.QueueNetworkRequest(request);
        }
        
        /// <summary>
        /// Recomputed from _game on every read, so it needs _game to be set.
        /// </summary>
        public int ScratchersRewardAmount
        {
            get { return _game.ComputeScratchersRewardAmount(); }
        }

        public void EnterDiceDuels()
        {
            // The overlay leaves and the duels menu is pushed only after the scene for that menu
            // finishes loading.
            CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<DiceDuelsMenuViewModel>(duelMenu =>
            {
                TransitionOut();
                CommonServiceFactory.GetService<RootViewStack>().Push(duelMenu, false, true);
            });
        }

        public Sprite PlayerRank
        {
            get { return _playerRank; }
        }

        public Sprite OpponentRank
        {
            get { return _opponentRank; }
        }

        public Sprite NextRank
        {
            get { return _nextRank; }
        }

        /// <summary>
        /// Formatted as wins-this-rank over wins-needed, for example 3 and 5 give "3/5"; it is
        /// empty without a manager.
        /// </summary>
        public string RankProgress
        {
            get
            {
                if (_rankedPlayManager != null)
                {
                    return _rankedPlayManager.WinsThisRank()  + "/" + _rankedPlayManager.WinsToProgress();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns GamesToNextRank as is, or 0 when no manager is available.
        /// </summary>
        public float RankProgressPercentage
        {
            get
            {
                if (_rankedPlayManager == null)
                {
                    return 0;
                }

                return _rankedPlayManager.GamesToNextRank;
            }
            set
            {
            }
        }

        /// <summary>
        /// The device player's prize. On a tie it shows that player's ante cost, taken from
        /// Player2's ante rewards when the device player is not Player1 and otherwise from the
        /// creator's. On a device-player win it shows the winner's first win reward. A loss gives
        /// an empty string. For example, when Player2 is on the device and wins, it shows
        /// Player2RankedPlayAnteRewards.WinRewards[0].
        /// </summary>
        public string WinRewardLeftSide
        {
            get
            {
                CommodityAndQuantityModel winReward;
                if (_game !=null && _game.Status == GameStatus.Tied && _game.PlayerCreatedRankedPlayAnteRewards !=null)
                {
                    winReward = _game.DevicePlayer.UserId != _game.Player1.UserId ? _game.Player2RankedPlayAnteRewards.AnteCost : _game.PlayerCreatedRankedPlayAnteRewards.AnteCost;    
                } 
                else if(_game != null && _game.WinningPlayerId == _game.DevicePlayer.UserId && _game.PlayerCreatedRankedPlayAnteRewards != null)
                {
                    winReward = _game.WinningPlayerId == _game.Player1.UserId ? _game.PlayerCreatedRankedPlayAnteRewards.WinRewards[0] : _game.Player2RankedPlayAnteRewards.WinRewards[0];
                }
                else
                {
                    return string.Empty;
                }
                // The localized "+ ~~" pattern is filled with the reward quantity and its
                // commodity sprite.
                return LocalizationManager.GetString("RankedEndOfGameOverlayWinnerPrize", "+ ~~",
                    "Prize shown on the Ranked End of Game Overlay").LeanFormat(winReward.Quantity, CommodityStringHelper.GetSprite(winReward.CommodityKey));
            }
        }

        /// <summary>
        /// Mirror of WinRewardLeftSide for the opponent: ante cost on a tie, the winner's first win
        /// reward when the opponent won, and otherwise empty.
        /// </summary>
        public string WinRewardRightSide
        {
            get
            {
                CommodityAndQuantityModel winReward;
                if (_game !=null && _game.Status == GameStatus.Tied)
                {
                    winReward = _game.OpponentPlayer.UserId != _game.Player1.UserId ? _game.Player2RankedPlayAnteRewards.AnteCost : _game.PlayerCreatedRankedPlayAnteRewards.AnteCost;                
                }
                else if(_game != null  && _game.WinningPlayerId == _game.OpponentPlayer.UserId)
                {
                    winReward = _game.WinningPlayerId == _game.Player1.UserId ? _game.PlayerCreatedRankedPlayAnteRewards.WinRewards[0] : _game.Player2RankedPlayAnteRewards.WinRewards[0];
                }
                else
                {
                    return string.Empty;
                }
                return LocalizationManager.GetString("RankedEndOfGameOverlayWinnerPrize", "+ ~~",
                    "Prize shown on the Ranked End of Game Overlay").LeanFormat(winReward.Quantity, CommodityStringHelper.GetSprite(winReward.CommodityKey));
            }
        }
        
        /// <summary>
        /// A tie counts as both won-or-tied and lost-or-tied, so both sides' tie visuals can show
        /// at once.
        /// </summary>
        public bool DevicePlayerWonOrTied
        {
            get { return DevicePlayerWonGame || IsTiedGame; }
        }
        
        public bool DevicePlayerLostOrTied
        {
            get { return DevicePlayerLostGame || IsTiedGame; }
        }

    }
}
