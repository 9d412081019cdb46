// Stand-in for the game's server: games (create, list, get, hide, nudge), turns with server-owned dice and
// scoring, the bot's turns and autoplay, do-over, ranked games, and the chat between two players.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace GameServer
{
    public static class GameRoutes
    {
        private const int Categories = 13, FiveOfAKindSlot = 11;

        public static void Register(Router r, State s)
        {
            r.Add("POST", "games", c => Response.Success(List(s, c.Me, c.Read<GameListRequest>() ?? new GameListRequest())));
            r.Add("GET", "games/{id}", c => Response.Success(View(s, c.Me, Mine(s, c.Me, c["id"]))));
            r.Add("DELETE", "games/{id}", c => { c.Me.HiddenGames.Add(Mine(s, c.Me, c["id"]).GameId); return Response.Success(); });
            r.Add("POST", "games/random", c =>
            {
                // Against the bot when asked (or for the tutorial), else a random opponent.
                var req = c.Read<DiceCreateRandomGameRequest>() ?? new DiceCreateRandomGameRequest();
                var game = NewGame(s, c.Me, RandomOpponent(s, c.Me, req.FembotLust || req.IsTutorialGame), (StartContext)(req.StartContext ?? 0));
                game.IsRandom = true;
                return Response.Success(View(s, c.Me, game));
            });
            Func<Call, Response> pvp = c =>
            {
                var req = c.Read<DiceCreatePvPGameRequest>();
                var opponent = Opponent(s, c.Me, req);
                return Response.Success(View(s, c.Me, NewGame(s, c.Me, opponent, (StartContext)(req.StartContext ?? 0))));
            };
            r.Add("POST", "games/pvp", pvp);
            r.Add("POST", "games/motd", pvp);
            r.Add("POST", "games/promoted", c =>
            {
                var pick = UserRoutes.Opponents(s, c.Me).FirstOrDefault() ?? s.Bot();
                return Response.Success(View(s, c.Me, NewGame(s, c.Me, pick, StartContext.Standard)));
            });
            r.Add("POST", "games/phantom", c =>
            {
                var req = c.Read<DiceCreatePhantomGameRequest>() ?? new DiceCreatePhantomGameRequest();
                var game = NewGame(s, c.Me, s.Bot(), (StartContext)(req.StartContext ?? 0));
                game.PhantomUserType = req.PhantomUserType;
                game.PhantomUserId = req.PhantomUserId;
                return Response.Success(View(s, c.Me, game));
            });
            r.Add("POST", "games/gifting-game", c =>
            {
                var req = c.Read<DiceCreateGiftingGameRequest>() ?? new DiceCreateGiftingGameRequest();
                var opponent = req.OpponentUserId != null ? s.UserById(req.OpponentUserId.Value) : s.Bot();
                if (opponent == null) throw new Fail(Errors.Games.OpponentNameNotFound);
                var game = NewGame(s, c.Me, opponent, (StartContext)(req.StartContext ?? 0));
                game.Player1Gift = new TorneVik.Dice.Common.GiftingGame.GiftRewardDto { CommodityKey = req.CommodityKey, Quantity = 1 };
                return Response.Success(View(s, c.Me, game));
            });
            r.Add("POST", "games/pvp-wagering", c =>
            {
                var req = c.Read<DiceCreatePvPWageringGameRequest>() ?? new DiceCreatePvPWageringGameRequest();
                var tier = s.Cat<PvPWageringConfigResponse>("pvpWagering")?.Tiers?.FirstOrDefault(t => t.TierKey == req.WageringTierKey);
                if (tier == null) throw new Fail(Errors.General.EntityNotFound);
                var opponent = req.OpponentUserId != null ? s.UserById(req.OpponentUserId.Value) : req.OpponentName != null ? s.UserByName(req.OpponentName) : s.Bot();
                if (opponent == null) throw new Fail(Errors.Games.OpponentNameNotFound);
                foreach (var wager in tier.Wager?.Adjustments ?? new List<LineItemAdjustmentDto>()) s.Adjust(c.Me, wager.CommodityKey, -wager.Quantity);
                var game = NewGame(s, c.Me, opponent, (StartContext)(req.StartContext ?? 0));
                game.PvPWageringTier = tier;
                return Response.Success(View(s, c.Me, game));
            });
            r.Add("POST", "games/autoplay", c =>
            {
                var req = c.Read<AutoplayRequest>() ?? new AutoplayRequest();
                var game = Mine(s, c.Me, req.GameId);
                // Each side with score bounds plays to a final score drawn within them, the others as the bot plays.
                var mine = Target(s, req.MinScore, req.MaxScore);
                var theirs = Target(s, req.OpponentMinScore, req.OpponentMaxScore);
                while (game.GameOverDate == null)
                {
                    var p = game.GetCurrentPlayer();
                    var target = p.UserId == c.Me.Id ? mine : theirs;
                    if (target == null) BotTurn(s, game, p);
                    else SteeredTurn(s, game, p, target.Value);
                }
                return Response.Success(View(s, c.Me, game));
            });
            r.Add("POST", "games/turn", c => Response.Success(View(s, c.Me, Turn(s, c.Me, c.Read<TurnCreateRequest>()))));
            r.Add("POST", "games/{id}/do-over", c =>
            {
                var game = Mine(s, c.Me, c["id"]);
                var me = game.GetPlayer(c.Me.Id);
                var status = DoOverStatus(s, game, me);
                if (game.GameOverDate != null || game.CurrentPlayerId != c.Me.Id || status.NumberAvailable == 0) throw new Fail(Errors.Turns.GameNotPlayable);
                // One use on this turn: a free one while any is left, else paid at the turn's cost.
                var used = s.DoOvers[game.GameId + ":" + c.Me.Id];
                if (status.FreeNumberAvailable > 0) used.FreeUsedByTurn[me.State.TurnCount]++;
                else
                {
                    s.Adjust(c.Me, status.CostCommodityKey, -status.Cost);
                    used.PaidUsedByTurn[me.State.TurnCount]++;
                }
                me.RolledDice = Pool(s);
                me.StateVersion = s.NextVersion();
                game.Version = s.NextVersion();
                return Response.Success(View(s, c.Me, game));
            });
            r.Add("POST", "games/{id}/nudge", c =>
            {
                var game = Mine(s, c.Me, c["id"]);
                if (game.GameOverDate != null || game.CurrentPlayerId == c.Me.Id) throw new Fail(Errors.Turns.GameNotPlayable);
                return Response.Success();
            });

            r.Add("GET", "messages/{id}", c =>
            {
                var game = Mine(s, c.Me, c["id"]);
                var list = Conversation(s, game, c.Me).AsEnumerable();
                long afterId;
                if (long.TryParse(c.Q("AfterId"), out afterId)) list = list.Where(m => m.MessageId > afterId);
                DateTime before;
                if (DateTime.TryParseExact(c.Q("BeforeDate"), "ddd MMM d yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out before))
                    list = list.Where(m => m.CreatedDate < before);
                var result = list.ToList();
                if (string.Equals(c.Q("ClearUnreadCount"), "true", StringComparison.OrdinalIgnoreCase) && result.Count > 0)
                    c.Me.ReadUpTo[PairKey(game)] = result.Max(m => m.MessageId);
                return Response.Success(new MessageDtosResponse { Messages = result });
            });
            r.Add("POST", "messages/{id}", c =>
            {
                var game = Mine(s, c.Me, c["id"]);
                var req = c.Read<TorneVik.Dice.Common.MessageCreateRequest>() ?? new TorneVik.Dice.Common.MessageCreateRequest();
                if (string.IsNullOrEmpty(req.Message)) throw new Fail(Errors.General.EntityNotFound);
                var other = game.Player1.UserId == c.Me.Id ? game.Player2 : game.Player1;
                var message = new MessageDto { MessageId = s.NextMessageId(), FromPlayerId = c.Me.Id, ToPlayerId = other.UserId, IsSystem = req.IsSystem, Text = req.Message, CreatedDate = DateTime.UtcNow };
                Thread(s, game).Add(message);
                c.Me.ReadUpTo[PairKey(game)] = message.MessageId;
                return Response.Success(message);
            });
            r.Add("PUT", "messages/{id}", c =>
            {
                var game = Mine(s, c.Me, c["id"]);
                var req = c.Read<MessagesUpdateRequest>() ?? new MessagesUpdateRequest();
                var mine = Conversation(s, game, c.Me);
                var cutoff = req.Cutoff ?? DateTime.UtcNow;
                c.Me.ClearedBefore[PairKey(game)] = mine.Where(m => m.CreatedDate <= cutoff).Select(m => m.MessageId).DefaultIfEmpty(0).Max();
                c.Me.ReadUpTo[PairKey(game)] = Thread(s, game).Select(m => m.MessageId).DefaultIfEmpty(0).Max();
                return Response.Success();
            });
        }

        // ---- creating games

        /// <summary>A random opponent: the bot when asked, else a recently active player, else the bot.</summary>
        internal static User RandomOpponent(State s, User me, bool bot)
        {
            var humans = s.Users.Where(u => u != me && u.PlayerType == PlayerType.Player && !u.Blocked.Contains(me.Id) && !me.Blocked.Contains(u.Id)
                && u.LastActive > DateTime.UtcNow.AddDays(-1)).ToList();
            return bot || humans.Count == 0 ? s.Bot() : humans[s.Random.Next(humans.Count)];
        }

        internal static User Opponent(State s, User me, DiceCreatePvPGameRequest req)
        {
            if (req == null) throw new Fail(Errors.Games.OpponentNameNotFound);
            // OpponentUserId -1: no chosen opponent (GamesManager's game/random/start).
            if (req.OpponentUserId == -1) return RandomOpponent(s, me, false);
            var opponent = req.OpponentUserId != null && req.OpponentUserId.Value != 0 ? s.UserById(req.OpponentUserId.Value) : s.UserByName(req.OpponentName);
            if (opponent == null) throw new Fail(Errors.Games.OpponentNameNotFound);
            if (opponent == me) throw new Fail(Errors.Games.CannotPlaySelf);
            if (opponent.Blocked.Contains(me.Id)) throw new Fail(Errors.Games.UserHasBlockedYou);
            return opponent;
        }

        /// <summary>A new game; the creator plays first.</summary>
        public static GameDto NewGame(State s, User me, User opponent, StartContext context)
        {
            var now = DateTime.UtcNow;
            var game = new GameDto
            {
                GameId = s.NextGameId(), CreatedDate = now, CurrentPlayerId = me.Id, Status = GameStatus.Active, LastMoveDate = now,
                Player1 = Player(s, me), Player2 = Player(s, opponent), IsGameAccepted = opponent.PlayerType == PlayerType.Bot,
                Version = s.NextVersion(), StartContext = context
            };
            if (game.IsGameAccepted) game.AcceptedDate = now;
            s.Games[game.GameId] = game;
            if (opponent.PlayerType == PlayerType.Player)
            {
                me.Buddies.Add(opponent.Id);
                opponent.Buddies.Add(me.Id);
            }
            me.HiddenGames.Remove(game.GameId);
            return game;
        }

        internal static PlayerDto Player(State s, User u)
        {
            var picture = s.Picture(u);
            return new PlayerDto
            {
                UserId = u.Id, Name = u.Name, DisplayName = u.DisplayName, PictureUrlSmall = picture.Small, PictureUrlMedium = picture.Medium, PictureUrlLarge = picture.Large,
                State = ClientGameState.Initial(), StateVersion = s.NextVersion(), RolledDice = Pool(s), Level = s.Level(u), PlayerType = u.PlayerType,
                EquippedVanityItems = UserRoutes.Vanity(u), Presence = UserRoutes.Presence(u)
            };
        }

        /// <summary>The dice a turn draws from, in order: five for the first roll, then one per re-rolled die.</summary>
        internal static int[] Pool(State s)
        {
            return Enumerable.Range(0, 25).Select(i => s.Random.Next(1, 7)).ToArray();
        }

        public static GameDto Mine(State s, User me, string gameId)
        {
            GameDto game;
            if (gameId == null || !s.Games.TryGetValue(gameId, out game)) throw new Fail(Errors.General.EntityNotFound);
            if (game.Player1.UserId != me.Id && game.Player2.UserId != me.Id) throw new Fail(Errors.Games.DoesntHaveGame);
            return game;
        }

        // ---- views

        public static GameGetResponse View(State s, User me, GameDto game)
        {
            var messages = Conversation(s, game, me);
            foreach (var p in new[] { game.Player1, game.Player2 }) p.DoOverStatus = DoOverStatus(s, game, p);
            return new GameGetResponse
            {
                Game = game, Messages = messages, MessageCount = messages.Count, BonusRollCount = me.Count("BonusRoll"), GlobalBonusRollCount = me.Count("BonusRoll"),
                ProjectedScore = game.GetPlayer(me.Id).State?.GetScore()
            };
        }

        /// <summary>A player's Triple Replays on this turn, from the catalogue's do-over config, the player's uses in this game
        /// (State.DoOvers, recorded from the first look) and inventory: left in the game, free ones left, the turn's cost, and
        /// how many can be used now.</summary>
        internal static DoOverStatusModel DoOverStatus(State s, GameDto game, PlayerDto p)
        {
            var config = s.Cat<DoOverConfig>("doOver") ?? new DoOverConfig();
            DoOverState used;
            if (!s.DoOvers.TryGetValue(game.GameId + ":" + p.UserId, out used)) s.DoOvers[game.GameId + ":" + p.UserId] = used = new DoOverState(config);
            int turn = Math.Min(p.State.TurnCount, Categories - 1);
            var cost = config.HasCost() ? config.CostByTurn[turn] : new DoOverCost();
            int remaining = config.GameLimit - used.GetNumberUsed(), free = config.FreeLimit - used.GetFreeUsed();
            int payable = free > 0 || cost.Cost == 0 ? remaining : s.UserById(p.UserId).Count(cost.CostCommodityKey) / cost.Cost;
            return new DoOverStatusModel
            {
                CostCommodityKey = cost.CostCommodityKey, Cost = cost.Cost, NumberRemainingInGame = remaining, FreeNumberAvailable = free,
                NumberAvailable = new[] { remaining, config.TurnLimit - used.GetUsedOnTurn(turn), payable }.Min()
            };
        }

        internal static GameListResponse List(State s, User me, GameListRequest req)
        {
            var known = (req.ExistingGames ?? new List<GameVersionDto>()).Where(v => v.GameId != null).GroupBy(v => v.GameId).ToDictionary(g => g.Key, g => g.First().Version);
            var mine = s.Games.Values.Where(g => g.Player1.UserId == me.Id || g.Player2.UserId == me.Id).ToList();
            var response = new GameListResponse();
            foreach (var game in mine.Where(g => !me.HiddenGames.Contains(g.GameId)))
            {
                ulong version;
                if (!known.TryGetValue(game.GameId, out version) || version != game.Version) response.ShowGames.Add(Info(s, me, game));
            }
            foreach (var id in known.Keys)
            {
                var game = mine.FirstOrDefault(g => g.GameId == id);
                if (game == null || me.HiddenGames.Contains(id))
                    response.HideGames.Add(game != null ? Info(s, me, game) : new GameInfoDto { GameId = id, Version = known[id] });
            }
            return response;
        }

        internal static GameInfoDto Info(State s, User me, GameDto game)
        {
            var other = game.Player1.UserId == me.Id ? game.Player2 : game.Player1;
            var info = new GameInfoDto(game)
            {
                CreatedDate = game.CreatedDate, OpponentUserId = other.UserId, OpponentName = other.Name, OpponentDisplayName = other.DisplayName,
                OpponentPictureUrlSmall = other.PictureUrlSmall, OpponentPictureUrlMedium = other.PictureUrlMedium, IsYourTurn = game.GameOverDate == null && game.CurrentPlayerId == me.Id,
                StartContext = game.StartContext, UsersTurn = game.CurrentPlayerId, Version = game.Version, TournamentId = game.TournamentId, TournamentType = game.TournamentType
            };
            long read;
            me.ReadUpTo.TryGetValue(PairKey(game), out read);
            info.UnreadMessageCount = Conversation(s, game, me).Count(m => m.MessageId > read && m.FromPlayerId != me.Id);
            return info;
        }

        // ---- chat: one thread per pair of players, shown in every game between them

        internal static string PairKey(GameDto game)
        {
            return Math.Min(game.Player1.UserId, game.Player2.UserId) + ":" + Math.Max(game.Player1.UserId, game.Player2.UserId);
        }

        internal static List<MessageDto> Thread(State s, GameDto game)
        {
            List<MessageDto> list;
            if (!s.Messages.TryGetValue(PairKey(game), out list)) s.Messages[PairKey(game)] = list = new List<MessageDto>();
            return list;
        }

        internal static List<MessageDto> Conversation(State s, GameDto game, User me)
        {
            long cleared;
            me.ClearedBefore.TryGetValue(PairKey(game), out cleared);
            return Thread(s, game).Where(m => m.MessageId > cleared).ToList();
        }

        // ---- turns

        internal static GameDto Turn(State s, User user, TurnCreateRequest req)
        {
            if (req == null) throw new Fail(Errors.Turns.GameNotPlayable);
            var game = Mine(s, user, req.GameId);
            if (game.GameOverDate != null) throw new Fail(game.Expiration != null && game.Expiration < DateTime.UtcNow ? Errors.Turns.GameExpired : Errors.Turns.GameNotPlayable);
            var me = game.GetPlayer(user.Id);
            var other = game.Player1 == me ? game.Player2 : game.Player1;
            var now = DateTime.UtcNow;
            if (req.Declined || req.Resigned)
            {
                game.Status = req.Declined ? GameStatus.Declined : GameStatus.Resigned;
                if (req.Resigned) { game.ResigningPlayerId = user.Id; game.WinningPlayerId = other.UserId; }
                Finish(s, game, now);
                return game;
            }
            if (req.Accepted && !game.IsGameAccepted) { game.IsGameAccepted = true; game.AcceptedDate = now; }
            var board = req.State?.GameBoard;
            var old = me.State.GameBoard;
            var filled = board == null ? new List<int>() : Enumerable.Range(0, Categories).Where(i => i < board.Length && old[i] < 0 && board[i] >= 0).ToList();
            if (filled.Count == 0)
            {
                game.Version = s.NextVersion();
                return game;
            }
            if (game.CurrentPlayerId != user.Id || filled.Count != 1) throw new Fail(Errors.Turns.GameNotPlayable);
            ulong sentVersion;
            if (ulong.TryParse(req.StateVersion, out sentVersion) && sentVersion != 0 && sentVersion != me.StateVersion) throw new Fail(Errors.Turns.GameNotPlayable);
            var rolls = (req.Rolls ?? req.State.Rolls ?? new List<List<Roll>>()).Where(roll => roll != null && roll.Count == 5).ToList();
            if (rolls.Count == 0 || (!req.DisableRollValidation && !Drawn(rolls, me.RolledDice))) throw new Fail(Errors.Turns.GameNotPlayable);
            if (rolls.Count >= 4)
            {
                // Three rolls are free; a fourth is paid with a bonus roll of the game if any, else of the inventory.
                if (me.GameBonusRollCount > 0) me.GameBonusRollCount--;
                else s.Adjust(user, "BonusRoll", -1);
            }
            var dice = rolls[rolls.Count - 1].Select(d => d.Die).ToArray();
            Score(s, game, me, filled[0], dice, rolls.Select(roll => roll.ToArray()).ToArray(), now);
            if (game.GameOverDate == null && other.UserId != 0 && s.UserById(other.UserId)?.PlayerType == PlayerType.Bot) BotTurn(s, game, other);
            return game;
        }

        /// <summary>Checks the rolls against the pool: kept dice keep their value, the others come from the pool in order.</summary>
        internal static bool Drawn(List<List<Roll>> rolls, int[] pool)
        {
            int next = 0;
            for (int i = 0; i < rolls.Count; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    var die = rolls[i][j].Die;
                    if (i > 0 && rolls[i - 1][j].Kept && rolls[i - 1][j].Die == die) continue;
                    if (pool == null || next >= pool.Length || pool[next++] != die) return false;
                }
            }
            return true;
        }

        /// <summary>Scores one category by the game's rules and passes the turn; the game ends when both boards are full.</summary>
        internal static void Score(State s, GameDto game, PlayerDto me, int category, int[] dice, Roll[][] rolls, DateTime now)
        {
            var points = Points(category, dice, me.State.GameBoard);
            me.State.GameBoard[category] = points;
            me.State.TurnCount++;
            me.State.CurrentTurn = dice;
            me.State.Rolls = rolls.Select(roll => roll.ToList()).ToList();
            me.State.GameOver = Done(me);
            me.Score = me.State.GetScore();
            me.Rolls = rolls;
            me.RolledDice = Pool(s);
            me.StateVersion = me.StateVersion + 1;
            me.LastRoll = new LastRollDto { Category = (RollCategory)category, Points = points, Dice = dice };
            game.LastRoll = me.LastRoll;
            game.LastMove = me.DisplayName + " scored " + points;
            game.LastMoveDate = now;
            var other = game.Player1 == me ? game.Player2 : game.Player1;
            if (!Done(other)) game.CurrentPlayerId = other.UserId;
            game.Version++;
            if (Done(me) && Done(other)) Finish(s, game, now);
        }

        internal static bool Done(PlayerDto p) { return p.State.GameBoard.All(v => v >= 0); }

        /// <summary>The points of a category on a board: a repeat five of a kind (the five-of-a-kind box already scored) adds 50.</summary>
        internal static int Points(int category, int[] dice, int[] board)
        {
            bool five = dice[0] > 0 && dice.All(d => d == dice[0]);
            return Points(category, dice) + (five && category != FiveOfAKindSlot && board[FiveOfAKindSlot] > 0 ? 50 : 0);
        }

        public static int Points(int category, int[] dice)
        {
            var sorted = dice.OrderBy(d => d).ToArray();
            var counts = Enumerable.Range(1, 6).Select(v => dice.Count(d => d == v)).ToArray();
            var distinct = new HashSet<int>(dice);
            int sum = dice.Sum(), most = counts.Max();
            switch (category)
            {
                case 6: return most >= 3 ? sum : 0;
                case 7: return most >= 4 ? sum : 0;
                case 8: return counts.Contains(3) && counts.Contains(2) ? 25 : 0;
                case 9: return new[] { new[] { 1, 2, 3, 4 }, new[] { 2, 3, 4, 5 }, new[] { 3, 4, 5, 6 } }.Any(run => run.All(distinct.Contains)) ? 30 : 0;
                case 10: return distinct.Count == 5 && sorted[4] - sorted[0] == 4 ? 40 : 0;
                case 11: return dice[0] > 0 && most == 5 ? 50 : 0;
                case 12: return sum;
                default: return dice.Where(d => d == category + 1).Sum();
            }
        }

        /// <summary>The bot's turn: up to three rolls from its pool keeping its most common value, then its best open category.</summary>
        public static void BotTurn(State s, GameDto game, PlayerDto bot)
        {
            var pool = bot.RolledDice;
            int next = 0;
            var dice = pool.Take(5).ToArray();
            next = 5;
            var rolls = new List<Roll[]> { dice.Select(d => new Roll { Die = d, Kept = true }).ToArray() };
            var open = Enumerable.Range(0, Categories).Where(i => bot.State.GameBoard[i] < 0).ToList();
            for (int roll = 1; roll < 3; roll++)
            {
                var keep = dice.GroupBy(d => d).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).First().Key;
                if (dice.All(d => d == keep)) break;
                var previous = rolls[rolls.Count - 1];
                for (int j = 0; j < 5; j++)
                {
                    previous[j].Kept = dice[j] == keep;
                    if (dice[j] != keep) dice[j] = pool[next++];
                }
                rolls.Add(dice.Select(d => new Roll { Die = d, Kept = true }).ToArray());
            }
            // Each category's points against a typical score for it, so the bot does not waste Chance or the big boxes.
            var par = new[] { 2, 5, 8, 11, 14, 17, 15, 8, 15, 20, 12, 5, 22 };
            var best = open.OrderByDescending(i => Points(i, dice) - par[i]).First();
            Score(s, game, bot, best, dice, rolls.ToArray(), DateTime.UtcNow);
        }

        /// <summary>A final score drawn within the bounds, none without them.</summary>
        private static int? Target(State s, int? min, int? max)
        {
            return min == null || max == null ? (int?)null : s.Random.Next(min.Value, max.Value + 1);
        }

        /// <summary>Every hand of five dice once (in ascending order), and the points each category can score.</summary>
        private static readonly int[][] Hands = Enumerable.Range(0, 7776).Select(n => Enumerable.Range(0, 5).Select(i => n / (int)Math.Pow(6, 4 - i) % 6 + 1).ToArray())
            .Where(h => h.SequenceEqual(h.OrderBy(d => d))).ToArray();
        private static readonly int[][] Values = Enumerable.Range(0, Categories).Select(i => Hands.Select(h => Points(i, h)).Distinct().ToArray()).ToArray();

        /// <summary>An autoplayed turn played to a final score: the least flexible open category first (Chance last), with
        /// the hand whose points keep the rest of the target reachable and come nearest an even share of it.</summary>
        internal static void SteeredTurn(State s, GameDto game, PlayerDto p, int target)
        {
            var board = p.State.GameBoard;
            var open = new[] { 11, 10, 9, 8, 5, 4, 3, 2, 1, 0, 7, 6, 12 }.Where(i => board[i] < 0).ToList();
            var rest = open.Skip(1).ToList();
            // What the other open categories can add: upper points toward the bonus (up to 63) * 1000 + points.
            var reach = new HashSet<int> { 0 };
            foreach (var i in rest) reach = new HashSet<int>(reach.SelectMany(k => Values[i].Select(v => i < 6 ? Math.Min(63, k / 1000 + v) * 1000 + k % 1000 + v : k + v)));
            int score = p.State.GetScore(), share = (target - score) / open.Count;
            var hands = Hands.GroupBy(h => Points(open[0], h, board)).OrderBy(g =>
            {
                var after = new ClientGameState { GameBoard = (int[])board.Clone() };
                after.GameBoard[open[0]] = g.Key;
                int need = target - after.GetScore(), upper = after.GetUpperScoreForBonus();
                return reach.Min(k => Math.Abs(need - k % 1000 - (upper < 63 && upper + k / 1000 >= 63 ? 35 : 0))) * 100 + Math.Abs(g.Key - share);
            }).ThenBy(g => s.Random.Next()).First().ToList();
            var dice = hands[s.Random.Next(hands.Count)];
            Score(s, game, p, open[0], dice, new[] { dice.Select(d => new Roll { Die = d, Kept = true }).ToArray() }, DateTime.UtcNow);
        }

        // ---- ranked

        /// <summary>A player's rank in a season as RankedPlayManager.OnTurnPosted counts it over the player's finished games
        /// of the season: wins, and wins in a row since the last level reached.</summary>
        internal static RankedPlayRankModel Rank(State s, int userId, RankedPlaySeasonMetadataModel season)
        {
            var rank = new RankedPlayRankModel();
            var levels = season.Tiers.SelectMany(t => t.Levels).Select(l => l.ThresholdRewards.Threshold.Wins).ToList();
            foreach (var g in s.Games.Values.Where(g => g.GameOverDate != null && (g.Player1.UserId == userId || g.Player2.UserId == userId)
                && s.RankedSeason.ContainsKey(g.GameId) && s.RankedSeason[g.GameId] == season.SeasonKey).OrderBy(g => g.GameOverDate))
            {
                if (g.WinningPlayerId == userId) { rank.Wins++; rank.MasterWinStreak++; }
                else rank.MasterWinStreak = 0;
                if (levels.Contains(rank.Wins)) rank.MasterWinStreak = 0;
            }
            return rank;
        }

        /// <summary>A new game of a ranked season: each player's rank, and the ante and rewards of the player's tier (the last
        /// whose threshold the rank meets, as RankedPlayManager.GetTierAndLevel finds it); the creator pays the ante unless free.</summary>
        internal static GameDto NewRankedGame(State s, User me, User opponent, RankedPlaySeasonMetadataModel season, bool freeAnte, StartContext context)
        {
            var ranks = new[] { Rank(s, me.Id, season), Rank(s, opponent.Id, season) };
            var tiers = ranks.Select(rank => season.Tiers.LastOrDefault(t => rank.Wins >= t.TierThresholdReward.Threshold.Wins
                && rank.MasterWinStreak >= t.TierThresholdReward.Threshold.WinStreak) ?? season.Tiers[0]).ToArray();
            var ante = freeAnte ? new CommodityAndQuantityModel { CommodityKey = tiers[0].AnteCost.CommodityKey } : tiers[0].AnteCost;
            s.Adjust(me, ante.CommodityKey, -ante.Quantity);
            var game = NewGame(s, me, opponent, context);
            game.IsRanked = true;
            s.RankedSeason[game.GameId] = season.SeasonKey;
            game.Player1.RankedPlayRank = ranks[0];
            game.Player2.RankedPlayRank = ranks[1];
            game.PlayerCreatedRankedPlayAnteRewards = new RankedPlayAnteRewardData { AnteCost = ante, WinRewards = tiers[0].WinRewards, CompleteGameIncentive = tiers[0].CompleteGameIncentive };
            game.Player2RankedPlayAnteRewards = new RankedPlayAnteRewardData { AnteCost = tiers[1].AnteCost, WinRewards = tiers[1].WinRewards, CompleteGameIncentive = tiers[1].CompleteGameIncentive };
            return game;
        }

        /// <summary>Ends a game: winner, date, and the scores that feed the leaderboards, xp and the tree climb.</summary>
        internal static void Finish(State s, GameDto game, DateTime now)
        {
            if (game.GameOverDate != null) return;
            game.GameOverDate = now;
            game.LastMoveDate = now;
            if (game.Status == GameStatus.Active)
            {
                game.Status = GameStatus.Complete;
                game.WinningPlayerId = game.Player1.Score == game.Player2.Score ? (int?)null : game.Player1.Score > game.Player2.Score ? game.Player1.UserId : game.Player2.UserId;
            }
            game.Outcome = game.WinningPlayerId == null ? GameOutcome.Tie : game.WinningPlayerId == game.Player1.UserId ? GameOutcome.Win : GameOutcome.Loss;
            game.Version = s.NextVersion();
            var events = s.CatList<CommunityEventModel>("communityEvents");
            foreach (var p in new[] { game.Player1, game.Player2 })
            {
                var user = s.UserById(p.UserId);
                if (user == null || user.PlayerType != PlayerType.Player) continue;
                user.Xp += p.Score;
                EventRoutes.ChallengesFinished(s, user);
                if (game.Status != GameStatus.Complete) continue;
                s.AddScore("pvp", user.Id, p.Score);
                if (game.TournamentId != null) s.AddScore(game.TournamentId, user.Id, p.Score);
                if (s.TournamentSeason.ContainsKey(game.GameId)) s.AddScore("season:" + s.TournamentSeason[game.GameId], user.Id, p.Score);
                if (game.SitAndGoRoomId != null) s.AddScore("room:" + game.SitAndGoRoomId, user.Id, p.Score);
                string season;
                if (game.IsRanked && s.RankedSeason.TryGetValue(game.GameId, out season))
                {
                    s.AddScore("ranked:" + season, user.Id, Rank(s, user.Id, s.CatList<RankedPlaySeasonMetadataModel>("rankedSeasons").First(m => m.SeasonKey == season)).Wins);
                    // The player's side: the win rewards to the winner, the ante back on a tie, and to both the rewards for finishing.
                    var side = p == game.Player1 ? game.PlayerCreatedRankedPlayAnteRewards : game.Player2RankedPlayAnteRewards;
                    var won = game.WinningPlayerId == null ? new[] { side.AnteCost } : game.WinningPlayerId == p.UserId ? side.WinRewards : new CommodityAndQuantityModel[0];
                    foreach (var reward in won.Concat(side.CompleteGameIncentive)) s.Adjust(user, reward.CommodityKey, reward.Quantity);
                }
                if (game.TreeClimbKey != null) EventRoutes.TreeClimbFinished(s, user, game, p);
                foreach (var e in events) s.AddScore("event:" + e.Key, user.Id, p.Score);
            }
        }
    }
}
