/*
 * Game is a client-side game built on GameDto, made either from a server game plus reward context
 * or from a DMS game model plus tower model. The server path caches both players, records the
 * user's latest data, then copies the DTO onto itself. The DMS path fills both players by hand and
 * maps the PvE status. DevicePlayer and OpponentPlayer work out which side is the user. In local
 * games they follow CurrentPlayerId on every read; otherwise they match against the logged-in user
 * and cache the result. Reward methods read the stored EndGameRewardContext.
 */
namespace Dice.Client.Modules.Game
{
    using System;
    using System.Text;
    using Dice.Client.Modules.Localization;
    using TorneVik.Common;
    using TorneVik.Dice.Common;
    using Dice.Client;
    using TorneVik.Client.Services;
    using UnityEngine;

    /// <summary>
    /// Represents everything the client needs to know about a dice game
    /// </summary>
    public class Game : GameDto, INotifyPropertyChanged, IPropertyNotifier
    {
        /// <summary>
        /// Cached results of the DevicePlayer and OpponentPlayer getters; local games overwrite
        /// them on each read.
        /// </summary>
        PlayerDto _devicePlayer;
        PlayerDto _opponentPlayer;
        /// <summary>
        /// Set only by Init with a non-null DTO; while null, both reward computations return 0.
        /// </summary>
        EndGameRewardContext _endGameRewardContext;
        /// <summary>
        /// Set through SetLocalStatus and independent of the GameId prefix test in IsLocalGame().
        /// </summary>
        bool _isLocalGame;
        bool _isDms;

        /// <summary>
        /// Starting with an empty delegate lets RaisePropertyChanged invoke the event without a
        /// null check when nobody has subscribed.
        /// </summary>
        public event Action<string> OnPropertyChanged = delegate { };

        public Conversation Conversation
        {
            // Looked up again on every read rather than stored on the game.
            get { return Conversation.GetForGame(this); }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Game()
        {
        }

        /// <summary>
        /// Construct a Game from a GameGetResponse
        /// </summary>
        /// <param name="response">A response containing a game from the server</param>
        public Game(GameGetResponse response)
        {
            // If the response carries no game, Init does nothing and the reward context is not
            // kept either.
            Init(response.Game, response.EndGameRewardContext);
        }

        /// <summary>
        /// Initialize a game from a game transfer model
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rewardContext"></param>
        public Game(GameDto dto, EndGameRewardContext rewardContext)
        {
            Init(dto, rewardContext);
        }

        public Game(GameModel dmsGameModel, TowerInfoModel towerModel)
        {
            _isDms = true;

            // Player1 in a DMS game always takes its profile from the logged-in user; the game
            // state comes from the model only when the model has a Player1.
            var user = CommonServiceFactory.GetService<UserService>().User;

            // Populate Player1
            Player1 = new PlayerDto();
            Player1.DisplayName = user.DisplayName;
            Player1.PictureUrlSmall = user.UserPicture != null ? user.UserPicture.Small : null;
            Player1.PictureUrlMedium = user.UserPicture != null ? user.UserPicture.Medium : null;
            Player1.PictureUrlLarge = user.UserPicture != null ? user.UserPicture.Large : null;
            Player1.UserId = user.Id;
            Player1.Name = user.Name;
            if (dmsGameModel.Player1 != null)
            {
                Player1.Score = dmsGameModel.Player1.Score;
                Player1.RolledDice = dmsGameModel.Player1.RolledDice;
                // State and LastRoll are created only inside this branch, so without a model
                // Player1 they stay unset.
                Player1.State = new ClientGameState();
                Player1.State.GameBoard = dmsGameModel.Player1.State.GameBoard;
                Player1.State.GameOver = dmsGameModel.Player1.State.GameOver;
                Player1.State.TurnCount = dmsGameModel.Player1.State.TurnCount;
                Player1.StateVersion = (ulong)dmsGameModel.Player1.StateVersion;
                Player1.DoOverStatus = dmsGameModel.Player1.DoOverStatus;
                Player1.LastRoll = new TorneVik.Dice.Common.LastRollDto();
                if (dmsGameModel.Player1.LastRoll != null)
                {
                    Player1.LastRoll.Category = dmsGameModel.Player1.LastRoll.Category;
                    Player1.LastRoll.Dice = dmsGameModel.Player1.LastRoll.Dice;
                    Player1.LastRoll.Points = dmsGameModel.Player1.LastRoll.Points;
                }
                if (dmsGameModel.Player1.EquippedVanityItems != null)
                {
                    Player1.EquippedVanityItems = new TorneVik.Common.EquippedVanityItems();
                    Player1.EquippedVanityItems.Items = dmsGameModel.Player1.EquippedVanityItems.Items;
                }
                Player1.GameBonusRollCount = dmsGameModel.Player1.GameBonusRollCount;
            }
            // Player type always comes from the user, whether or not the model had a Player1.
            Player1.PlayerType = user.PlayerType;

            //Populate Player2 (Opponent)
            Player2 = new PlayerDto();
            // The opponent's picture is the avatar of the master at the tower's current tier and
            // challenge index; that one path is reused for all three sizes.
            Player2.PictureUrlSmall = towerModel.Tower.Tiers[towerModel.Status.TierIndex].MasterChallenges[towerModel.Status.MasterChallengeIndex].Master.AvatarPathLarge;
            Player2.PictureUrlMedium = Player2.PictureUrlSmall;
            Player2.PictureUrlLarge = Player2.PictureUrlSmall;
            // Player2 always gets a State and LastRoll, even when the model has no Player2, so
            // readers find empty objects rather than null.
            Player2.State = new ClientGameState();
            Player2.LastRoll = new LastRollDto();
            if (dmsGameModel.Player2 != null)
            {
                Player2.DisplayName = dmsGameModel.Player2.DisplayName;
                Player2.UserId = dmsGameModel.Player2.UserId;
                Player2.Name = dmsGameModel.Player2.Name;
                Player2.Score = dmsGameModel.Player2.Score;
                Player2.State.GameBoard = dmsGameModel.Player2.State.GameBoard;
                Player2.State.GameOver = dmsGameModel.Player2.State.GameOver;
                Player2.State.TurnCount = dmsGameModel.Player2.State.TurnCount;
                Player2.StateVersion = (ulong)dmsGameModel.Player2.StateVersion;
                Player2.DoOverStatus = dmsGameModel.Player2.DoOverStatus;
                if (dmsGameModel.Player2.LastRoll != null)
                {
                    Player2.LastRoll.Category = dmsGameModel.Player2.LastRoll.Category;
                    Player2.LastRoll.Dice = dmsGameModel.Player2.LastRoll.Dice;
                    Player2.LastRoll.Points = dmsGameModel.Player2.LastRoll.Points;
                }
                if (dmsGameModel.Player2.EquippedVanityItems != null)
                {
                    Player2.EquippedVanityItems = new TorneVik.Common.EquippedVanityItems();
                    Player2.EquippedVanityItems.Items = dmsGameModel.Player2.EquippedVanityItems.Items;
                    // The opponent is added to the known-players cache only when vanity items are
                    // present.
                    AddPlayerToKnownPlayersCache(Player2);
                }
            }

            GameOverDate = dmsGameModel.GameOverDate;

            LastMoveDate = dmsGameModel.LastMoveDate;
            if (dmsGameModel.LastRoll != null)
            {
                // The banner uses the localized format with points and the localized category
                // name; with the default "{0:n0} on {1}", 1500 points shows as "1,500 on " plus
                // the name in an English culture.
                LastMove = string.Format(LocalizationManager.GetString("DMSLastMoveText", "{0:n0} on {1}", "Shown as the banner text on the gameboard for each player's previous move"), dmsGameModel.LastRoll.Points, RollCategoryLocalizedNames.GetLocalizedName(dmsGameModel.LastRoll.Category));
            }

            // LastRoll is always non-null; its fields stay default when the model has no last
            // roll.
            LastRoll = new LastRollDto();
            if (dmsGameModel.LastRoll != null)
            {
                LastRoll.Category = dmsGameModel.LastRoll.Category;
                LastRoll.Dice = dmsGameModel.LastRoll.Dice;
                LastRoll.Points = dmsGameModel.LastRoll.Points;
            }

            CurrentPlayerId = dmsGameModel.CurrentPlayerId;
            // Copied before the status switch, which can overwrite it for Lost and Won.
            WinningPlayerId = dmsGameModel.WinningPlayerId;

            switch (dmsGameModel.Status)
            {
                case PvEGameStatus.Lost:
                    Status = GameStatus.Complete;
                    // A loss is stored as Complete with winner 0 instead of the DMS opponent's id.
                    WinningPlayerId = 0; // Close enough
                    break;
                case PvEGameStatus.Playing:
                    Status = GameStatus.Active;
                    break;
                case PvEGameStatus.NotStarted:
                    Status = GameStatus.Waiting;
                    break;
                case PvEGameStatus.Resigned:
                    Status = GameStatus.Resigned;
                    break;
                case PvEGameStatus.Won:
                    Status = GameStatus.Complete;
                    // A win makes the logged-in user the winner no matter what the model reported.
                    WinningPlayerId = user.Id;
                    break;
                default:
                    // Any other status leaves Status at its default and only logs a warning.
                    Debug.LogWarning("Unhandled game status [" + dmsGameModel.Status + "]");
                    break;
            }
        }

        void Init(GameDto dto, EndGameRewardContext rewardContext)
        {
            // A null DTO leaves the game with all default values.
            if (dto != null)
            {
                _endGameRewardContext = rewardContext;
                // Both players are cached before the code decides which of them is the user.
                AddPlayerToKnownPlayersCache(dto.Player1);
                AddPlayerToKnownPlayersCache(dto.Player2);

                var userService = CommonServiceFactory.GetService<UserService>();
                // Latest player data is recorded only when logged in and outside the tutorial. If
                // Player1 is not the user, Player2 is taken to be the user without checking.
                if (userService.IsLoggedIn && !NewUserExperienceManager.IsTutorial)
                {
                    var playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
                    if (userService.User.Id == dto.Player1.UserId)
                    {
                        playerInfoManager.LatestPlayerData = dto.Player1;
                        playerInfoManager.LastOpponentAdded = dto.Player2;
                    }
                    else
                    {
                        playerInfoManager.LatestPlayerData = dto.Player2;
                        playerInfoManager.LastOpponentAdded = dto.Player1;
                    }
                }

                // Copies the DTO's fields onto this instance, which is what fills in players,
                // status and ids for the server path.
                dto.MemberwiseCloneTo(this);
            }
        }

        void AddPlayerToKnownPlayersCache(PlayerDto player)
        {
            var service = CommonServiceFactory.GetService<PlayerInfoManager>();
            service.AddPlayerToCache(player);
        }

        public EndGameRewardContext EndGameReward
        {
            get { return _endGameRewardContext; }
        }

        public void SetLocalStatus(bool isLocal)
        {
            _isLocalGame = isLocal;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Passes the name straight to OnPropertyChanged subscribers.
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// When Game is used in a sandbox context, the current player cannot be dynamically determined.  This accessor allows the Page class to statically
        /// populate this information at time of creation
        /// </summary>
        public PlayerDto DevicePlayer
        {
            get
            {
                // In a local game, the device player is whoever's turn it is; if neither id
                // matches CurrentPlayerId, the previous cached value is returned.
                if (_isLocalGame)
                {
                    if (Player1.UserId == CurrentPlayerId)
                    {
                        _devicePlayer = Player1;
                    }
                    else if (Player2.UserId == CurrentPlayerId)
                    {
                        _devicePlayer = Player2;
                    }

                    return _devicePlayer;
                }

                // Online, the user's player is found once and cached. It stays null when logged
                // out or when neither id matches, so a later read tries again.
                if (_devicePlayer == null)
                {
                    var userService = CommonServiceFactory.GetService<UserService>();
                    if (userService.IsLoggedIn)
                    {
                        int me = userService.User.Id;
                        if (Player1.UserId == me)
                        {
                            _devicePlayer = Player1;
                        }
                        else if (Player2.UserId == me)
                        {
                            _devicePlayer = Player2;
                        }
                    }
                }

                return _devicePlayer;
            }
            set
            {
                _devicePlayer = value;
                // The opponent is the other player by reference; if the value is neither player,
                // the opponent becomes Player1.
                _opponentPlayer = Player1 != _devicePlayer ? Player1 : Player2;
            }
        }

        /// <summary>
        /// When Game is used in a sandbox context, the opponent cannot be dynamically determined.  This accessor allows the Page class to statically
        /// populate this information at time of creation
        /// </summary>
        public PlayerDto OpponentPlayer
        {
            get
            {
                if (_isLocalGame)
                {
                    // In a local game, the opponent is the first player whose turn it is not.
                    if (Player1.UserId != CurrentPlayerId)
                    {
                        _opponentPlayer = Player1;
                    }
                    else if (Player2.UserId != CurrentPlayerId)
                    {
                        _opponentPlayer = Player2;
                    }

                    return _opponentPlayer;
                }

                // The logged-in case picks the first non-null player that is not the user. The
                // logged-out case can only use a device player set earlier.
                if (_opponentPlayer == null)
                {
                    var userService = CommonServiceFactory.GetService<UserService>();
                    if (userService.IsLoggedIn)
                    {
                        int me = userService.User.Id;
                        if (Player1 != null && Player1.UserId != me)
                        {
                            _opponentPlayer = Player1;
                        }
                        else if (Player2 != null && Player2.UserId != me)
                        {
                            _opponentPlayer = Player2;
                        }
                    }
                    else if (_devicePlayer != null)
                    {
                        _opponentPlayer = Player1 != _devicePlayer ? Player1 : Player2;
                    }
                }

                return _opponentPlayer;
            }
            set
            {
                // Swaps a player in the game's data and does not update the cached
                // _opponentPlayer; it does nothing when logged out. Player2 is replaced unless
                // Player2 is the user, in which case Player1 is replaced.
                var userService = CommonServiceFactory.GetService<UserService>();
                if (userService.IsLoggedIn)
                {
                    int me = userService.User.Id;
                    if (Player2 == null || Player2.UserId != me)
                    {
                        Player2 = value;
                    }
                    else if (Player2 != null && Player2.UserId == me)
                    {
                        Player1 = value;
                    }
                }
            }
        }

        public bool IsLocalGame()
        {
            // Same hyphen-prefix test as the GameInfoDto extension, applied to this game's id.
            return GameId != null && GameId.StartsWith("-", StringComparison.InvariantCulture);
        }

        public bool IsGameOver
        {
            // Five terminal statuses count as over; Active and Waiting do not.
            get { return Status == GameStatus.TimedOut || Status == GameStatus.Declined || Status == GameStatus.Complete || Status == GameStatus.Resigned || Status == GameStatus.Cancelled; }
        }

        /// <summary>
        /// Threshold must be nonzero, or the integer division throws. Example: Score 250, Threshold
        /// 100, RewardAmount 5, Multiplier 2 gives 250/100 = 2, times 10 = 20, plus WinningBonus if
        /// playerId won.
        /// </summary>
        public int ComputeRewardAmount(int playerId)
        {
            int reward = 0;
            if (_endGameRewardContext != null)
            {
                if (WinningPlayerId == playerId && WinningPlayerId != null)
                {
                    reward += _endGameRewardContext.WinningBonus;
                }

                // Player2 is used whenever Player1 is null or not playerId, even if Player2 is not
                // playerId either.
                PlayerDto player = (Player1 == null || Player1.UserId != playerId) ? Player2 : Player1;
                if (player != null)
                {
                    reward += (player.Score / _endGameRewardContext.Threshold) * (_endGameRewardContext.RewardAmount * _endGameRewardContext.Multiplier);
                }
            }

            return reward;
        }

        /// <summary>
        /// Compute the number of scratchers for the end-game screen
        /// This is different than ComputeRewardAmount.
        /// The RewardAmount takes the 'Adjustments' object and simply sums the total
        /// For scratchers we need to add in other values (currently the Scratchers.Total is the sum of that and EndGameRewardContext.RewardAmount
        /// </summary>
        /// <returns></returns>
        public int ComputeScratchersRewardAmount()
        {
            int reward = 0;
            // Returns 0 when there is no context, no Scratchers, or no adjustments. Otherwise it
            // sums each adjustment's Quantity; for example, quantities 2 and 3 give 5.
            if (_endGameRewardContext != null && _endGameRewardContext.Scratchers != null)
            {
                if (_endGameRewardContext.Scratchers.Adjustments.NullSafeCount() > 0)
                {
                    foreach (var item in _endGameRewardContext.Scratchers.Adjustments)
                    {
                        reward += item.Quantity;
                    }
                }
            }

            return reward;
        }

        public bool IsDms
        {
            get { return _isDms; }
        }

        public bool IsTournament
        {
            get { return TournamentId != null; }
        }

        public bool IsFastPlay
        {
            // Fast play requires a tier id that is set and not -1.
            get { return SitAndGoTierId.HasValue && (SitAndGoTierId.Value != -1); }
        }
    }
}
