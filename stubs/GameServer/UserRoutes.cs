// Stand-in for the game's server: users, sessions, profile, buddies, block list, suggested users,
// stats, xp and the user leaderboards.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.Presence;
using TorneVik.Dice.Common;

namespace GameServer
{
    public static class UserRoutes
    {
        public static void Register(Router r, State s)
        {
            r.Add("POST", "users", c => Response.Success(Create(s, c.Read<UserCreateRequest>() ?? new UserCreateRequest())));
            r.Add("POST", "sessions", c =>
            {
                var req = c.Read<UserLoginRequest>() ?? new UserLoginRequest();
                var user = s.UserByEmail(req.Email);
                if (user == null || user.Password != req.Password) throw new Fail(Errors.Sessions.InvalidLogin);
                return Response.Success(Login(s, user, false));
            });
            r.Add("POST", "sessions/sso", c =>
            {
                var req = c.Read<UserCreateRequest>() ?? new UserCreateRequest();
                if (string.IsNullOrEmpty(req.SsoToken)) throw new Fail(Errors.Sessions.SsoTokenInvalid);
                var user = s.Users.FirstOrDefault(u => u.SsoToken == req.SsoToken);
                if (user != null) return Response.Success(Login(s, user, false));
                return Response.Success(Create(s, req));
            });
            r.Add("GET", "me", c => Response.Success(Login(s, c.Me, false)));
            r.Add("PUT", "me", c => Response.Success(Update(s, c.Me, c.Read<UserUpdateRequest>() ?? new UserUpdateRequest())));
            r.Add("POST", "me/open", c =>
            {
                var req = c.Read<OpenRequest>() ?? new OpenRequest();
                c.Me.PushToken = req.PushToken ?? c.Me.PushToken;
                c.Me.FacebookToken = req.FacebookAccessToken ?? c.Me.FacebookToken;
                c.Me.LastActive = DateTime.UtcNow;
                return Response.Success(new OpenResponse { ClientUpdate = AppUpdate(s, c.Q("version")), SessionId = c.Me.Token, WhenUserLinkedToGame = c.Me.Created });
            });
            r.Add("POST", "me/sso", c =>
            {
                var req = c.Read<UserLoginRequest>() ?? new UserLoginRequest();
                if (string.IsNullOrEmpty(req.SsoToken)) throw new Fail(Errors.Sessions.SsoTokenInvalid);
                var other = s.Users.FirstOrDefault(u => u.SsoToken == req.SsoToken && u != c.Me);
                if (other != null) return Response.Success(Login(s, other, false));
                c.Me.SsoToken = req.SsoToken;
                if (!string.IsNullOrEmpty(req.Email) && s.UserByEmail(req.Email) == null) c.Me.Email = req.Email;
                c.Me.IsGuest = false;
                return Response.Success(Login(s, c.Me, false));
            });
            // Recovery codes are handed out by customer service: the catalogue's recoveryCodes (code -> user name). An
            // unknown code is an invalid link (code the game checks).
            r.Add("POST", "users/recover", c =>
            {
                var user = s.UserByName(s.Section("recoveryCodes")?.Value<string>(c.Q("s") ?? ""));
                if (user == null) throw new Fail(new Error(2017, "The recovery link is invalid."));
                return Response.Success(Login(s, user, false));
            });
            r.Add("GET", "features", c => Response.Success(new FeatureManifestResponse { Manifest = new HashSet<string>(s.CatList<string>("features")) }));
            r.Add("GET", "me/profile", c => Response.Success(Profile(s, c.Me)));
            r.Add("PUT", "me/picture", c => { c.Me.Picture = (c.Read<ImageUpload>() ?? new ImageUpload()).ImageStream; return Response.Success(); });

            r.Add("GET", "me/buddies", c => Response.Success(new BuddyListItemsResponse
            {
                Items = c.Me.Buddies.Select(s.UserById).Where(u => u != null).Select(u => new BuddyListItem { Id = u.Id, Name = u.Name, PictureUrlLarge = s.Picture(u).Large, EquippedVanityItems = Vanity(u), Presence = Presence(u) }).ToList()
            }));

            r.Add("DELETE", "me/buddies/{id}", c => { int id; int.TryParse(c["id"], out id); c.Me.Buddies.Remove(id); return Response.Success(); });
            r.Add("GET", "rivals/me", c => Response.Success(new GetRivalsResponse { Rivals = Opponents(s, c.Me).Select(u => Info<UserInfo>(s, u)).ToList() }));
            r.Add("GET", "me/blocklist", c => Response.Success(new BlockListItemsResponse { Items = c.Me.Blocked.Select(s.UserById).Where(u => u != null).Select(u => BlockItem(s, u)).ToList() }));
            r.Add("POST", "me/blocklist", c =>
            {
                var req = c.Read<BlockListRequest>() ?? new BlockListRequest();
                var other = req.BuddyName != null ? s.UserByName(req.BuddyName) : s.UserById(req.BuddyId ?? 0);
                if (other == null) throw new Fail(Errors.General.EntityNotFound);
                if (c.Me.Blocked.Contains(other.Id)) throw new Fail(new Error(2001, "Already blocked."));
                c.Me.Blocked.Add(other.Id);
                c.Me.Buddies.Remove(other.Id);
                return Response.Success(BlockItem(s, other));
            });
            r.Add("DELETE", "me/blocklist/{id}", c => { int id; int.TryParse(c["id"], out id); c.Me.Blocked.Remove(id); return Response.Success(); });
            r.Add("GET", "suggested-users", c => Response.Success(Suggested(s, c.Me)));
            r.Add("POST", "suggested-users", c => Response.Success(Suggested(s, c.Me)));
            r.Add("GET", "suggested-users/gifting-game/{key}", c => Response.Success(new TorneVik.Dice.Common.GiftingGame.SuggestedGiftingGameUsersResponse
            {
                SuggestedUsers = Opponents(s, c.Me).Select(u => new TorneVik.Dice.Common.GiftingGame.SuggestedGiftingGameUserDto
                {
                    User = Info<UserInfo>(s, u), GamesPlayed = GamesBetween(s, c.Me, u).Count(), AlreadyOwned = u.Count(c["key"]) > 0
                }).ToList()
            }));
            r.Add("GET", "me/facebook-friends/{token}", c => Response.Success(new FriendListResponse { Friends = new List<FriendDto>(), InvitableFriends = new List<InvitableFriendDto>() }));

            r.Add("GET", "stats", c => Response.Success(new UsersStatsResponse
            {
                StatsResponsesPerUser = (c.Q("userIds") ?? "").Split(',').Select(id => s.UserById(ParseInt(id))).Where(u => u != null).Distinct().ToDictionary(u => (long)u.Id, u => Totals(s, u))
            }));

            r.Add("GET", "stats/pvp", c =>
            {
                var me = s.UserById(ParseInt(c.Q("userId"))) ?? c.Me;
                return Response.Success(Stats(s, me, s.UserById(ParseInt(c.Q("opponentId")))));
            });
            r.Add("GET", "xp", c =>
            {
                var users = (c.Q("ids") ?? "").Split(',').Select(id => s.UserById(ParseInt(id))).Where(u => u != null).Distinct().ToList();
                return Response.Success(new XpResponse { XpByUser = users.ToDictionary(u => u.Id, u => u.Xp), LevelByUser = users.ToDictionary(u => u.Id, u => s.Level(u)) });
            });
            r.Add("GET", "xp/leaderboard", c => Response.Success(new LeaderboardUserInfoResponse { Leaderboard = XpBoard(s, c, s.Users) }));
            r.Add("GET", "xp/buddies/leaderboard", c => Response.Success(new BuddiesLeaderboardUserInfoResponse { Leaderboard = XpBoard(s, c, Circle(s, c.Me)), InviteList = new List<PlayerEntry>(), Messages = new List<string>() }));
            r.Add("GET", "leaderboard/global", c => Response.Success(new LeaderboardUserInfoResponse { Leaderboard = Board(s, c, c.Q("leaderboardId"), null, u => Info<UserInfo>(s, u)).Select(UserEntry).ToList() }));
            r.Add("GET", "leaderboard/buddies", c => Response.Success(new BuddiesLeaderboardUserInfoResponse
            {
                Leaderboard = Board(s, c, c.Q("leaderboardId"), Circle(s, c.Me), u => Info<UserInfo>(s, u)).Select(UserEntry).ToList(), InviteList = new List<PlayerEntry>(), Messages = new List<string>()
            }));
        }

        // ---- accounts

        internal static UserLoginResponse Create(State s, UserCreateRequest req)
        {
            bool sso = !string.IsNullOrEmpty(req.SsoToken);
            if (!string.IsNullOrEmpty(req.Email))
            {
                if (!req.Email.Contains("@")) throw new Fail(Errors.Users.InvalidEmailAddress);
                if (s.UserByEmail(req.Email) != null) throw new Fail(Errors.Users.EmailInUse);
            }
            if (!string.IsNullOrEmpty(req.Name))
            {
                CheckName(req.Name);
                if (s.UserByName(req.Name) != null) throw new Fail(Errors.Users.UsernameInUse);
            }
            var user = s.NewUser(req.Name, req.Email, req.Password, string.IsNullOrEmpty(req.Email) && !sso);
            if (!string.IsNullOrEmpty(req.DisplayName)) user.DisplayName = req.DisplayName;
            user.SsoToken = sso ? req.SsoToken : null;
            return Login(s, user, true);
        }

        internal static void CheckName(string name)
        {
            var trimmed = name.Trim();
            if (trimmed.Length < 4 || trimmed.Length > 20) throw new Fail(Errors.Users.InvalidUsername);
        }

        public static UserLoginResponse Login(State s, User user, bool first)
        {
            user.LastActive = DateTime.UtcNow;
            return new UserLoginResponse
            {
                Id = user.Id, Email = user.Email, Name = user.Name, DisplayName = user.DisplayName, UserPicture = s.Picture(user),
                PlayerType = user.PlayerType, SecretKey = user.Token, IsGuest = user.IsGuest, ShowAds = false,
                HasConnectedFacebook = user.SsoToken != null && user.FacebookToken != null, IsNameAutoGenerated = user.IsNameAutoGenerated,
                FirstLoginDate = user.FirstLoginDate, FirstLoginForGame = first
            };
        }

        /// <summary>
        /// The update prompt for the app version the open request carries: the catalogue's appUpdate (title, message,
        /// link) when it is older than LatestVersion, required when older than RequiredVersion; none otherwise.
        /// </summary>
        internal static ClientUpdate AppUpdate(State s, string version)
        {
            var update = s.Cat<ClientUpdate>("appUpdate");
            var current = new ClientVersion(version);
            if (string.IsNullOrEmpty(version) || update == null || current >= new ClientVersion((string)s.Section("appUpdate")["LatestVersion"])) return null;
            update.IsRequired = current < new ClientVersion((string)s.Section("appUpdate")["RequiredVersion"]);
            return update;
        }

        internal static UserUpdateResponse Update(State s, User me, UserUpdateRequest req)
        {
            if (!string.IsNullOrEmpty(req.Name) && !string.Equals(req.Name, me.Name, StringComparison.OrdinalIgnoreCase))
            {
                CheckName(req.Name);
                if (s.UserByName(req.Name) != null) throw new Fail(Errors.Users.UsernameInUse);
                me.Name = req.Name.Trim();
                me.IsNameAutoGenerated = false;
            }
            if (!string.IsNullOrEmpty(req.Email) && !string.Equals(req.Email, me.Email, StringComparison.OrdinalIgnoreCase))
            {
                if (!req.Email.Contains("@")) throw new Fail(Errors.Users.InvalidEmailAddress);
                if (s.UserByEmail(req.Email) != null) throw new Fail(Errors.Users.EmailInUse);
                me.Email = req.Email;
                me.IsGuest = false;
            }
            if (!string.IsNullOrEmpty(req.DisplayName)) me.DisplayName = req.DisplayName;
            if (!string.IsNullOrEmpty(req.Password)) me.Password = req.Password;
            if (!string.IsNullOrEmpty(req.FacebookAccessToken)) me.FacebookToken = req.FacebookAccessToken;
            me.PromotedBuddiesEnabled = req.PromotedBuddiesEnabled ?? me.PromotedBuddiesEnabled;
            me.PresenceEnabled = req.PresenceEnabled ?? me.PresenceEnabled;
            me.PvPWageringInvitesEnabled = req.PvPWageringInvitesEnabled ?? me.PvPWageringInvitesEnabled;
            return new UserUpdateResponse();
        }

        internal static UserGetResponse Profile(State s, User me)
        {
            if (me.FirstLoginDate == null) me.FirstLoginDate = DateTime.UtcNow;
            var picture = s.Picture(me);
            return new UserGetResponse
            {
                UserId = me.Id, Name = me.Name, DisplayName = me.DisplayName, Email = me.Email, PictureUrlSmall = picture.Small, PictureUrlMedium = picture.Medium,
                PictureUrlLarge = picture.Large, BonusRollCount = me.Count("BonusRoll"), IsGuest = me.IsGuest, IsNameAutoGenerated = me.IsNameAutoGenerated,
                PromotedBuddiesEnabled = me.PromotedBuddiesEnabled, PresenceEnabled = me.PresenceEnabled, FirstLoginDate = me.FirstLoginDate,
                Behaviors = new List<UserBehaviorDto>()
            };
        }

        // ---- people

        public static T Info<T>(State s, User u) where T : UserInfo, new()
        {
            return new T
            {
                UserId = u.Id, Name = u.Name, DisplayName = u.DisplayName, UserPicture = s.Picture(u), Level = s.Level(u), PlayerType = u.PlayerType,
                EquippedVanityItems = Vanity(u), Behaviors = new List<UserBehaviorDto>(), Presence = Presence(u)
            };
        }

        public static EquippedVanityItems Vanity(User u)
        {
            return new EquippedVanityItems { UserId = u.Id, Items = new Dictionary<string, string>(u.Equipped) };
        }

        public static PresenceDto Presence(User u)
        {
            if (!u.PresenceEnabled) return null;
            var idle = DateTime.UtcNow - u.LastActive;
            return new PresenceDto { LastActivity = u.LastActive, Status = idle < TimeSpan.FromMinutes(5) ? PresenceStatus.Available : PresenceStatus.Away };
        }

        internal static BlockListItem BlockItem(State s, User u)
        {
            return new BlockListItem { Id = u.Id, Name = u.Name, PictureUrlMedium = s.Picture(u).Medium };
        }


        public static IEnumerable<GameDto> GamesBetween(State s, User a, User b)
        {
            return s.Games.Values.Where(g => (g.Player1.UserId == a.Id && g.Player2.UserId == b.Id) || (g.Player1.UserId == b.Id && g.Player2.UserId == a.Id));
        }

        /// <summary>People the user has played, most recent first.</summary>
        public static List<User> Opponents(State s, User me)
        {
            return s.Games.Values.Where(g => g.Player1.UserId == me.Id || g.Player2.UserId == me.Id)
                .OrderByDescending(g => g.LastMoveDate ?? g.CreatedDate)
                .Select(g => s.UserById(g.Player1.UserId == me.Id ? g.Player2.UserId : g.Player1.UserId))
                .Where(u => u != null && u.PlayerType == PlayerType.Player && !me.Blocked.Contains(u.Id)).Distinct().ToList();
        }

        /// <summary>The user and the buddies (people played or added).</summary>
        public static List<User> Circle(State s, User me)
        {
            var list = new List<User> { me };
            list.AddRange(me.Buddies.Select(s.UserById).Where(u => u != null));
            list.AddRange(Opponents(s, me));
            return list.Distinct().ToList();
        }

        internal static SuggestedUsersResponse Suggested(State s, User me)
        {
            var played = new HashSet<int>(Opponents(s, me).Select(u => u.Id));
            var users = s.Users.Where(u => u != me && u.PlayerType == PlayerType.Player && !me.Blocked.Contains(u.Id) && !u.Blocked.Contains(me.Id))
                .OrderByDescending(u => played.Contains(u.Id)).ThenByDescending(u => u.LastActive).Take(20);
            return new SuggestedUsersResponse
            {
                NextRefresh = DateTime.UtcNow.AddHours(1),
                SuggestedUsers = users.Select(u => new SuggestedUser
                {
                    Id = u.Id, Name = u.Name, DisplayName = u.DisplayName, LastLoginDate = u.LastActive, StarLevel = s.Level(u),
                    Type = played.Contains(u.Id) ? SuggestedUserType.Buddy : SuggestedUserType.PromotedBuddy,
                    EquippedVanityItems = Vanity(u), Behaviors = new List<UserBehaviorDto>(), Presence = Presence(u),
                    Stats = new SuggestedUserStatsDto { AverageScore = AverageScore(s, u) }
                }).ToList()
            };
        }

        public static int? AverageScore(State s, User u)
        {
            var scores = Finished(s, u).Select(g => g.GetPlayer(u.Id).Score).ToList();
            return scores.Count == 0 ? (int?)null : (int)scores.Average();
        }

        public static IEnumerable<GameDto> Finished(State s, User u)
        {
            return s.Games.Values.Where(g => g.GameOverDate != null && (g.Player1.UserId == u.Id || g.Player2.UserId == u.Id));
        }

        /// <summary>Statistics of a user's finished games, against one opponent if given.</summary>
        internal static DicePvPStatisticsDocument Stats(State s, User u, User opponent)
        {
            var games = Finished(s, u).Where(g => opponent == null || g.Player1.UserId == opponent.Id || g.Player2.UserId == opponent.Id).ToList();
            var doc = new DicePvPStatisticsDocument { RivalsSince = games.Select(g => g.CreatedDate).DefaultIfEmpty(DateTime.UtcNow).Min() };
            foreach (var g in games)
            {
                var mine = g.GetPlayer(u.Id);
                var theirs = g.Player1.UserId == u.Id ? g.Player2 : g.Player1;
                doc.TotalPlayed++;
                if (g.WinningPlayerId == u.Id) doc.Wins++;
                else if (g.WinningPlayerId == null) doc.Ties++;
                else doc.Losses++;
                if (g.ResigningPlayerId == u.Id) doc.Forfeits++;
                if (g.ResigningPlayerId == theirs.UserId) doc.OpponentForfeits++;
                doc.HighScore = Math.Max(doc.HighScore, mine.Score);
                doc.LowScore = doc.TotalPlayed == 1 ? mine.Score : Math.Min(doc.LowScore, mine.Score);
                doc.TotalScore += mine.Score;
                doc.OpponentHighScore = Math.Max(doc.OpponentHighScore, theirs.Score);
                doc.OpponentLowScore = doc.TotalPlayed == 1 ? theirs.Score : Math.Min(doc.OpponentLowScore, theirs.Score);
                doc.OpponentTotalScore += theirs.Score;
                doc.HighCombinedScore = Math.Max(doc.HighCombinedScore, mine.Score + theirs.Score);
            }
            return doc;
        }

        // ---- leaderboards

        /// <summary>The lifetime stats the game reads by key (StatsResponseExtensions), from the finished games.</summary>
        internal static StatsResponse Totals(State s, User u)
        {
            var games = Finished(s, u).Where(g => g.Status == GameStatus.Complete).ToList();
            var boards = games.Select(g => g.GetPlayer(u.Id).State.GameBoard).ToList();
            Func<Func<int[], bool>, string> pct = test => boards.Count == 0 ? "0" : (100f * boards.Count(test) / boards.Count).ToString(System.Globalization.CultureInfo.InvariantCulture);
            var stats = new Dictionary<string, string>
            {
                { "TotalGames", games.Count.ToString() }, { "Wins", games.Count(g => g.WinningPlayerId == u.Id).ToString() },
                { "TotalScore", games.Sum(g => g.GetPlayer(u.Id).Score).ToString() }, { "HighestScore", games.Select(g => g.GetPlayer(u.Id).Score).DefaultIfEmpty(0).Max().ToString() },
                { "AverageScore", (AverageScore(s, u) ?? 0).ToString() },
                { "WinTournament", games.Count(g => g.TournamentId != null && g.WinningPlayerId == u.Id).ToString() },
                { "WinFastPlay", games.Count(g => g.SitAndGoRoomId != null && g.WinningPlayerId == u.Id).ToString() },
                { "PvPWageringTotalGames", games.Count(g => g.PvPWageringTier != null).ToString() },
                { "PvPWageringGamesWon", games.Count(g => g.PvPWageringTier != null && g.WinningPlayerId == u.Id).ToString() },
                { "PvPWageringTotalScore", games.Where(g => g.PvPWageringTier != null).Sum(g => g.GetPlayer(u.Id).Score).ToString() },
                { "MultiFiveOfAKindGames", boards.Count(b => b.Any(v => v >= 100) || b.Count(v => v >= 50) > 1).ToString() },
                { "YahtzeesPct", pct(b => b[11] > 0) }, { "FullHousesPct", pct(b => b[8] > 0) }, { "SmallStraightsPct", pct(b => b[9] > 0) },
                { "LargeStraightsPct", pct(b => b[10] > 0) }, { "ThreeOfAKindsPct", pct(b => b[6] > 0) }, { "FourOfAKindsPct", pct(b => b[7] > 0) },
                { "UpperBonusesPct", pct(b => new ClientGameState { GameBoard = b }.GetUpperScoreForBonus() >= 63) },
                { "LastUpdated", games.Select(g => g.LastMoveDate ?? u.Created).DefaultIfEmpty(u.Created).Max().ToString("o") }
            };
            return new StatsResponse { StatsStrings = stats, Stats = stats.Where(kv => !kv.Key.EndsWith("Pct") && kv.Key != "LastUpdated").ToDictionary(kv => kv.Key, kv => long.Parse(kv.Value)), Behaviors = new List<UserBehaviorDto>() };
        }

        public static int ParseInt(string text) { int v; return int.TryParse(text, out v) ? v : 0; }

        /// <summary>
        /// A leaderboard window over the stored best scores of a board: "start"/"pageSize", or "aroundUser"/"pageSize";
        /// limited to the given users when a list is passed.
        /// </summary>
        public static List<LeaderboardEntry<T>> Board<T>(State s, Call c, string board, List<User> only, Func<User, T> info) where T : UserInfo
        {
            var standings = s.Standings(board).Where(e => only == null || only.Any(u => u.Id == e.UserId)).ToList();
            return Window(c, standings.Select(e => Tuple.Create(s.UserById(e.UserId), e.Score)).Where(t => t.Item1 != null).ToList(), info);
        }

        public static List<LeaderboardEntry<T>> Window<T>(Call c, List<Tuple<User, long>> ranked, Func<User, T> info) where T : UserInfo
        {
            // "start" and "end" are ranks from 1, as every caller sends them (rank 1 first): start is an index here.
            long start = Math.Max(0, c.QLong("start", 1) - 1);
            int pageSize = (int)c.QLong("pageSize", c.QLong("end", start + 50) - start);
            if (pageSize <= 0) pageSize = 50;
            var around = c.Q("aroundUser");
            if (!string.IsNullOrEmpty(around))
            {
                int index = ranked.FindIndex(t => t.Item1.Id == ParseInt(around));
                start = Math.Max(0, index - pageSize / 2);
            }
            var list = new List<LeaderboardEntry<T>>();
            for (long i = start; i < ranked.Count && i < start + pageSize; i++)
            {
                list.Add(new LeaderboardEntry<T> { UserId = ranked[(int)i].Item1.Id, Rank = i + 1, DisplayRank = i + 1, Score = ranked[(int)i].Item2, Player = info(ranked[(int)i].Item1) });
            }
            return list;
        }

        internal static List<LeaderboardUserInfoEntry> XpBoard(State s, Call c, List<User> users)
        {
            var ranked = users.Where(u => u.PlayerType == PlayerType.Player).OrderByDescending(u => u.Xp).Select(u => Tuple.Create(u, (long)u.Xp)).ToList();
            return Window(c, ranked, u => Info<UserInfo>(s, u)).Select(UserEntry).ToList();
        }

        internal static LeaderboardUserInfoEntry UserEntry(LeaderboardEntry<UserInfo> e)
        {
            return new LeaderboardUserInfoEntry { UserId = e.UserId, Rank = e.Rank, DisplayRank = e.DisplayRank, Score = e.Score, Player = e.Player };
        }
    }
}
