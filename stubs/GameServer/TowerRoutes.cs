// Stand-in for the game's server: the towers (master showdown): a solo game against each master of a tower in
// turn; the master's score is drawn from its range when the game starts and compared at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace GameServer
{
    public static class TowerRoutes
    {
        private const int MasterId = -1;

        /// <summary>A user's progress up one tower.</summary>
        public class Climb
        {
            public GameStateModel State;
            public int TierIndex, MasterIndex, Streak, Completions;
            public TowerPositionModel Highest;
        }

        public static void Register(Router r, State s)
        {
            r.Add("GET", "me/towers/{tower}", c => Response.Success(View(s, c.Me, c["tower"])));
            r.Add("POST", "me/towers/{tower}/turns", c =>
            {
                var req = c.Read<PlayTurnRequest>() ?? new PlayTurnRequest();
                var climb = Current(s, c.Me, c["tower"]);
                var game = climb.State.Game;
                if (game.Id != req.GameId || game.Status != PvEGameStatus.Playing || req.TurnNumber != game.Player1.State.TurnCount) throw new Fail(Errors.MasterShowdown.ChallengeExpired);
                var rolls = (req.Rolls ?? new Roll[0][]).Where(x => x != null && x.Length == 5).Select(x => x.ToList()).ToList();
                if (rolls.Count == 0 || req.CategoryId < 0 || req.CategoryId > 12 || game.Player1.State.GameBoard[req.CategoryId] >= 0
                    || (!req.DisableRollValidation && !GameRoutes.Drawn(rolls, game.Player1.RolledDice))) throw new Fail(Errors.Turns.GameNotPlayable);
                var played = climb.State;
                var granted = Play(s, c.Me, c["tower"], climb, req.CategoryId, rolls.Last().Select(d => d.Die).ToArray());
                return Response.Success(Turn(played, climb, granted));
            });
            r.Add("POST", "me/towers/{tower}/autoplay", c =>
            {
                var climb = Current(s, c.Me, c["tower"]);
                var played = climb.State;
                var granted = new List<RewardModel>();
                var win = c.Q("win");
                while (played.Game.Status == PvEGameStatus.Playing)
                {
                    var p = climb.State.Game.Player1;
                    var dice = p.RolledDice.Take(5).ToArray();
                    var open = Enumerable.Range(0, 13).Where(i => p.State.GameBoard[i] < 0).OrderByDescending(i => GameRoutes.Points(i, dice)).First();
                    if (p.State.TurnCount == 12 && win != null) climb.State.Game.Player2.Score = bool.Parse(win) ? 0 : 9999;
                    granted.AddRange(Play(s, c.Me, c["tower"], climb, open, dice));
                }
                return Response.Success(Turn(played, climb, granted.ToArray()));
            });
            r.Add("POST", "me/towers/{tower}/do-over", c =>
            {
                var climb = Current(s, c.Me, c["tower"]);
                var req = c.Read<DoOverMutateGameRequest>() ?? new DoOverMutateGameRequest();
                s.Adjust(c.Me, "BonusRoll", -Math.Max(0, req.BonusRollsSpent));
                climb.State.Game.Player1.RolledDice = GameRoutes.Pool(s);
                return Response.Success(Mutate(climb));
            });
            r.Add("POST", "me/towers/{tower}/pay-ahead", c => Response.Success(Restart(s, c.Me, c["tower"], true, 1)));
            r.Add("POST", "me/towers/{tower}/rewind", c => Response.Success(Restart(s, c.Me, c["tower"], true, 1)));
            r.Add("POST", "me/towers/{tower}/resurrect", c => Response.Success(Restart(s, c.Me, c["tower"], true, c.Q("incentivizedVideoOverrideCost") == "True" ? 0 : 1)));
            r.Add("POST", "me/towers/{tower}/reset", c =>
            {
                var req = c.Read<ResetExpirationRequest>() ?? new ResetExpirationRequest();
                return Response.Success(Restart(s, c.Me, c["tower"], req.MaintainPosition, 0));
            });
        }

        private static TowerModel Tower(State s, string id)
        {
            var tower = s.CatList<TowerModel>("towers").FirstOrDefault(t => t.Id == id);
            if (tower == null) throw new Fail(Errors.General.EntityNotFound);
            if (tower.EndDate != null && tower.EndDate < DateTime.UtcNow) throw new Fail(Errors.MasterShowdown.TowerExpired);
            return tower;
        }

        internal static Climb Current(State s, User me, string towerId)
        {
            Climb climb;
            if (!s.Climbs.TryGetValue(me.Id + "/" + towerId, out climb)) s.Climbs[me.Id + "/" + towerId] = climb = new Climb();
            if (climb.State == null) NewGame(s, me, Tower(s, towerId), climb);
            return climb;
        }

        private static GameResponse View(State s, User me, string towerId)
        {
            var climb = Current(s, me, towerId);
            return new GameResponse { Game = climb.State.Game, TowerStatus = climb.State.TowerStatus, GlobalBonusRollCount = me.Count("BonusRoll") };
        }

        /// <summary>
        /// The turn's states: after the player's turn, then after the master's, which the board reads (the master's score
        /// is drawn when the game starts, so its turn changes nothing); a finished game adds the climb's state after it.
        /// </summary>
        private static PlayTurnResponse Turn(GameStateModel played, Climb climb, RewardModel[] granted)
        {
            var states = played.Game.Status == PvEGameStatus.Playing ? new[] { played, played } : new[] { played, played, climb.State };
            return new PlayTurnResponse { States = states, RewardsGranted = granted };
        }

        private static MutateGameResponse Mutate(Climb climb)
        {
            return new MutateGameResponse { Game = climb.State.Game, TowerStatus = climb.State.TowerStatus, GlobalBonusRollCount = climb.State.GlobalBonusRollCount };
        }

        private static MutateGameResponse Restart(State s, User me, string towerId, bool keepPosition, int cost)
        {
            var climb = Current(s, me, towerId);
            s.Adjust(me, "DiamondDice", -cost);
            if (!keepPosition) { climb.TierIndex = 0; climb.MasterIndex = 0; climb.Streak = 0; }
            NewGame(s, me, Tower(s, towerId), climb);
            return Mutate(climb);
        }

        private static void NewGame(State s, User me, TowerModel tower, Climb climb)
        {
            var challenge = tower.Tiers[climb.TierIndex].MasterChallenges[climb.MasterIndex];
            var now = DateTime.UtcNow;
            var board = Enumerable.Repeat(-1, 13).ToArray();
            var game = new GameModel
            {
                Id = s.NextGameId(), CurrentPlayerId = me.Id, Status = PvEGameStatus.Playing, LastMoveDate = now, Expiration = tower.EndDate,
                Player1 = new GameChallengerModel { UserId = me.Id, Name = me.Name, DisplayName = me.DisplayName, State = new ClientGameStateModel { GameBoard = board }, RolledDice = GameRoutes.Pool(s) },
                Player2 = new GamePlayerModel { UserId = MasterId, Name = challenge.Master?.Name, DisplayName = challenge.Master?.Name, Score = s.Random.Next(challenge.MinScore, challenge.MaxScore + 1), ProjectedScore = (challenge.MinScore + challenge.MaxScore) / 2,
                    State = new ClientGameStateModel { GameBoard = Enumerable.Repeat(-1, 13).ToArray() } },
                CurrentPosition = new TowerPositionModel { TierIndex = climb.TierIndex, MasterChallengeIndex = climb.MasterIndex },
                WinPosition = Next(tower, climb.TierIndex, climb.MasterIndex), LossPosition = new TowerPositionModel { TierIndex = climb.TierIndex, MasterChallengeIndex = climb.MasterIndex }
            };
            climb.State = new GameStateModel
            {
                Game = game, GlobalBonusRollCount = me.Count("BonusRoll"),
                TowerStatus = new TowerStatusModel
                {
                    TierIndex = climb.TierIndex, MasterChallengeIndex = climb.MasterIndex, MasterChallengeStatus = MasterChallengeStatus.InProgress, GameId = game.Id,
                    GameCreatedDate = now, CurrentTime = now, EntryStartTime = tower.StartDate, EntryEndTime = tower.EndDate, StreakCount = climb.Streak,
                    HighestDefeatedChallenge = climb.Highest, TowerCompletionCount = climb.Completions, PayAheadCost = 1, PayAheadCostKey = "DiamondDice",
                    ResurrectionOption = new ResurrectionOptionModel { TierIndex = climb.TierIndex, MasterChallengeIndex = climb.MasterIndex, Cost = 1, CostKey = "DiamondDice" }
                }
            };
        }

        private static TowerPositionModel Next(TowerModel tower, int tier, int master)
        {
            if (master + 1 < tower.Tiers[tier].MasterChallenges.Length) return new TowerPositionModel { TierIndex = tier, MasterChallengeIndex = master + 1 };
            return tier + 1 < tower.Tiers.Length ? new TowerPositionModel { TierIndex = tier + 1, MasterChallengeIndex = 0 } : new TowerPositionModel();
        }

        /// <summary>Scores one turn of the tower game; after the 13th, compares with the master and, on a win, moves the climber to the next master's game.</summary>
        private static RewardModel[] Play(State s, User me, string towerId, Climb climb, int category, int[] dice)
        {
            var game = climb.State.Game;
            var p = game.Player1;
            var board = p.State.GameBoard;
            var points = GameRoutes.Points(category, dice, board);
            board[category] = points;
            p.State.TurnCount++;
            p.StateVersion++;
            p.Score = new ClientGameState { GameBoard = board }.GetScore();
            p.LastRoll = game.LastRoll = new TurnModel { Category = (RollCategory)category, Points = points, Dice = dice };
            p.RolledDice = GameRoutes.Pool(s);
            game.LastMoveDate = DateTime.UtcNow;
            if (board.Any(v => v < 0)) return new RewardModel[0];
            p.State.GameOver = true;
            game.GameOverDate = DateTime.UtcNow;
            var tower = Tower(s, towerId);
            var challenge = tower.Tiers[climb.TierIndex].MasterChallenges[climb.MasterIndex];
            game.Status = p.Score > game.Player2.Score ? PvEGameStatus.Won : p.Score == game.Player2.Score ? PvEGameStatus.Tied : PvEGameStatus.Lost;
            game.WinningPlayerId = game.Status == PvEGameStatus.Won ? me.Id : game.Status == PvEGameStatus.Lost ? MasterId : (int?)null;
            s.AddScore("dms:" + towerId, me.Id, p.Score);
            if (game.Status != PvEGameStatus.Won) { climb.Streak = 0; return new RewardModel[0]; }
            var rewards = challenge.Rewards ?? new RewardModel[0];
            foreach (var reward in rewards) s.Adjust(me, reward.CommodityKey, reward.Quantity);
            climb.Streak++;
            climb.Highest = new TowerPositionModel { TierIndex = climb.TierIndex, MasterChallengeIndex = climb.MasterIndex };
            if (game.WinPosition.TierIndex == 0 && game.WinPosition.MasterChallengeIndex == 0) climb.Completions++;
            climb.TierIndex = game.WinPosition.TierIndex;
            climb.MasterIndex = game.WinPosition.MasterChallengeIndex;
            climb.State.TowerStatus.StreakCount = climb.Streak;
            climb.State.TowerStatus.HighestDefeatedChallenge = climb.Highest;
            climb.State.TowerStatus.TowerCompletionCount = climb.Completions;
            NewGame(s, me, tower, climb);
            return rewards;
        }
    }
}
