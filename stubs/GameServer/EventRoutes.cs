// Stand-in for the game's server: event lobby, community events, tournaments, fast play (sit-and-go),
// ranked seasons, towers, tree climb, pvp wagering, aid and weekly challenges; leaderboards come from the
// stored scores.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Common.RecurringChallenges;
using TorneVik.Common.TournamentSeasons;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.TreeClimb;

namespace GameServer
{
    public static class EventRoutes
    {
        public static void Register(Router r, State s)
        {
            r.Add("GET", "event-lobby", c =>
            {
                var now = DateTime.UtcNow;
                var events = s.Cat<EventsResponse>("eventLobby") ?? new EventsResponse();
                events.Events = (events.Events ?? new List<EventModel>()).Where(e => e.StartTime <= now && e.EndTime > now).ToList();
                events.Marquees = (events.Marquees ?? new List<MarqueeModel>()).Where(e => e.StartTime <= now && e.EndTime > now).ToList();
                events.Sections = events.Sections ?? new List<SectionModel>();
                return Response.Success(events);
            });

            r.Add("GET", "community-events", c => Response.Success(new CommunityEventsListModel { Events = s.CatList<CommunityEventModel>("communityEvents") }));
            r.Add("GET", "community-events/{key}/leaderboard", c => Response.Success(new SimpleDiceUserInfoLeaderboardResponse(Simple(s, c, "event:" + c["key"], null))));
            r.Add("GET", "community-events/{key}/buddies/leaderboard", c => Response.Success(new BuddiesLeaderboardDiceUserInfoResponse(Simple(s, c, "event:" + c["key"], UserRoutes.Circle(s, c.Me)))));

            // ---- tournaments
            r.Add("GET", "tournaments", c => Response.Success(new TournamentResponseModel { ActiveTournaments = Tournaments(s).Select(t => Tournament(s, c.Me, t)).ToList() }));
            r.Add("GET", "tournaments/{id}", c => Response.Success(Tournament(s, c.Me, FindTournament(s, c["id"]))));
            r.Add("GET", "tournaments/history", c => Response.Success(new TournamentHistoryResponse
            {
                TournamentHistory = s.CatList<TournamentMetadataModel>("tournaments").Where(t => t.End != null && t.End < DateTime.UtcNow && s.Standings(t.Id).Any(e => e.UserId == c.Me.Id))
                    .Select(t => new TournamentHistoryModel { TournamentMetadata = t, TournamentPlayer = new FinishedTournamentPlayerModel { Rank = Rank(s, t.Id, c.Me), Score = Best(s, t.Id, c.Me) } }).ToList()
            }));
            r.Add("GET", "tournaments/seasons/{key}/leaderboard", c => Response.Success(Leaderboard(s, c, "season:" + c["key"], null)));
            r.Add("GET", "tournaments/seasons/{key}/buddies/leaderboard", c => Response.Success(Leaderboard(s, c, "season:" + c["key"], UserRoutes.Circle(s, c.Me))));
            r.Add("POST", "games/tournament", c =>
            {
                // The first entry of a tournament is free; later ones cost its entry fee unless a video paid for them.
                var req = c.Read<DiceCreateTournamentGameRequest>() ?? new DiceCreateTournamentGameRequest();
                var t = FindTournament(s, req.TournamentId);
                if (t.LastEntry == null || t.LastEntry < DateTime.UtcNow) throw new Fail(Errors.Tournaments.TournamentGameNotPlayable);
                if (!req.IncentivizedVideoOverrideCost && TournamentEntries(s, c.Me, t) > 0)
                    foreach (var cost in t.EntryCost ?? new List<TournamentCommodity>()) s.Adjust(c.Me, cost.Key, -cost.Quantity);
                var game = GameRoutes.NewGame(s, c.Me, s.Bot(), (StartContext)(req.StartContext ?? 0));
                game.TournamentId = t.Id;
                game.TournamentType = t.Type;
                game.Expiration = t.End;
                foreach (var season in s.CatList<TournamentSeasonInfoDto>("tournamentSeasons")) s.TournamentSeason[game.GameId] = season.SeasonKey;
                return Response.Success(GameRoutes.View(s, c.Me, game));
            });
            r.Add("POST", "tournaments/invite", c => { var req = c.Read<TournamentInviteRequest>(); FindTournament(s, req?.TournamentId); return Response.Success(); });
            r.Add("GET", "tournaments/me/seasons", c => Response.Success(new TournamentSeasonsResponse
            {
                ActiveSeasons = s.CatList<TournamentSeasonInfoDto>("tournamentSeasons").Select(t => new TournamentSeasonDto
                {
                    Season = t, Community = new TournamentSeasonCommunityDto { TotalMatchesPlayed = s.Scores.Count(e => e.Board == "season:" + t.SeasonKey) },
                    Player = new TournamentSeasonPlayerDto { TotalEntries = s.Scores.Count(e => e.Board == "season:" + t.SeasonKey && e.UserId == c.Me.Id), Rank = Rank(s, "season:" + t.SeasonKey, c.Me) ?? 0 }
                }).ToList()
            }));

            // ---- fast play (sit-and-go)
            r.Add("GET", "sit-and-go", c => Response.Success(new SitAndGoListModel { ActiveTiers = Tiers(s).Select(t => Tier(s, c.Me, t)).ToList() }));
            r.Add("GET", "sit-and-go/entries", c => Response.Success(Entries(s, c.Me, null, false)));
            r.Add("GET", "sit-and-go/entries/recent", c => Response.Success(Entries(s, c.Me, null, true)));
            r.Add("GET", "sit-and-go/rooms/{id}", c => Response.Success(Entries(s, c.Me, c["id"], false)));
            r.Add("POST", "games/sit-and-go", c =>
            {
                // A tier's free entries per day, then its entry fee; the game goes into the tier's open room.
                var req = c.Read<DiceCreateSitAndGoGameRequest>() ?? new DiceCreateSitAndGoGameRequest();
                var tier = Tiers(s).FirstOrDefault(t => t.TierMetadata.TierId == req.SitAndGoTierId);
                if (tier == null) throw new Fail(Errors.General.EntityNotFound);
                if (EntriesToday(s, c.Me, tier.TierMetadata.TierId) >= tier.TierMetadata.NumFreeEntries) s.Adjust(c.Me, tier.TierMetadata.EntryCommodityKey, -tier.TierMetadata.EntryCommodityQuantity);
                var game = GameRoutes.NewGame(s, c.Me, s.Bot(), (StartContext)(req.StartContext ?? 0));
                game.SitAndGoTierId = tier.TierMetadata.TierId;
                game.SitAndGoRoomId = Room(s, tier.TierMetadata.TierId);
                return Response.Success(GameRoutes.View(s, c.Me, game));
            });
            r.Add("POST", "sit-and-go/rooms/{id}/hide", c => { c.Me.HiddenRooms.Add(c["id"]); return Response.Success(); });
            r.Add("GET", "sit-and-go/rooms/{id}/leaderboard", c => Response.Success(new SimpleDiceUserInfoLeaderboardResponse(Simple(s, c, "room:" + c["id"], null))));

            // ---- ranked play
            r.Add("GET", "ranked-play/seasons", c => Response.Success(new RankedPlayActiveSeasonsResponseModel { ActiveSeasons = Seasons(s).Select(m => Season(s, c.Me, m)).ToArray() }));
            r.Add("GET", "ranked-play/leaderboard", c => Response.Success(Simple(s, c, "ranked:" + c.Q("seasonKey"), null)));
            r.Add("GET", "ranked-play/buddies/leaderboard", c => Response.Success(Simple(s, c, "ranked:" + c.Q("seasonKey"), UserRoutes.Circle(s, c.Me))));

            r.Add("POST", "games/ranked", c =>
            {
                var req = c.Read<DiceCreateRankedGameRequest>() ?? new DiceCreateRankedGameRequest();
                var season = Seasons(s).FirstOrDefault(m => m.SeasonKey == req.SeasonKey);
                if (season == null) throw new Fail(Errors.General.EntityNotFound);
                var game = GameRoutes.NewRankedGame(s, c.Me, s.Bot(), season, Season(s, c.Me, season).Player.HasFreeAnte, (StartContext)(req.StartContext ?? 0));
                return Response.Success(GameRoutes.View(s, c.Me, game));
            });

            // ---- towers (master showdown)
            r.Add("GET", "towers", c => Response.Success(new TowersResponse { Towers = s.CatList<TowerModel>("towers").Where(t => t.EndDate == null || t.EndDate > DateTime.UtcNow).Select(t => new TowerInfoModel { Tower = t, Status = TowerRoutes.Current(s, c.Me, t.Id).State.TowerStatus }).ToArray() }));
            r.Add("GET", "dms/me/seasons", c => Response.Success(new DmsSeasonsResponse { ActiveSeasons = new List<DmsSeasonDto>() }));
            r.Add("GET", "dms/seasons/{key}/leaderboard", c => Response.Success(Leaderboard(s, c, "dms:" + c["key"], null)));
            r.Add("GET", "dms/seasons/{key}/buddies/leaderboard", c => Response.Success(new BuddiesLeaderboardResponse<DiceUserInfo> { Leaderboard = UserRoutes.Board(s, c, "dms:" + c["key"], UserRoutes.Circle(s, c.Me), u => UserRoutes.Info<DiceUserInfo>(s, u)), InviteList = new List<PlayerEntry>(), Messages = new List<string>() }));
            r.Add("GET", "me/dms/history/{season}", c => Response.Success(new DefeatedMastersResponse { DefeatedMasters = new List<DefeatedMasterModel>() }));

            // ---- tree climb
            r.Add("GET", "tree-climb", c => Response.Success(new TreeClimbResponse { Trees = Trees(s).Select(t => Tree(c.Me, t)).ToList() }));
            r.Add("GET", "me/tree-climb/{key}", c => Response.Success(new TreeClimbResponse { Trees = new List<TreeClimbDto> { Tree(c.Me, FindTree(s, c["key"])) } }));
            r.Add("PUT", "me/tree-climb/{key}", c =>
            {
                var tree = Tree(c.Me, FindTree(s, c["key"]));
                var previous = tree.AcknowledgedScore;
                c.Me.TreeAcknowledged[tree.Key] = tree.CurrentScore;
                return Response.Success(new TreeClimbAcknowledgeResponse { Tree = Tree(c.Me, tree), LastAcknowledgedScore = previous });
            });
            r.Add("POST", "me/tree-climb/{key}/game", c => Response.Success(TreeGame(s, c.Me, c["key"], false)));
            r.Add("POST", "me/tree-climb/{key}/pay-ahead", c => Response.Success(TreeGame(s, c.Me, c["key"], true)));
            r.Add("POST", "me/tree-climb/{key}/claim/{reward}", c =>
            {
                var tree = Tree(c.Me, FindTree(s, c["key"]));
                var reward = (tree.FixedRewards ?? new List<TreeClimbFixedRewardDto>()).FirstOrDefault(f => f.Key == c["reward"]);
                if (reward == null || reward.Claimed || tree.CurrentScore < reward.Score) throw new Fail(Errors.General.EntityNotFound);
                foreach (var item in reward.Rewards ?? new List<LineItemAdjustmentDto>()) s.Adjust(c.Me, item.CommodityKey, item.Quantity);
                c.Me.TreeClaims.Add(tree.Key + "/" + reward.Key);
                return Response.Success(new TreeClimbRewardResponse { Rewards = reward.Rewards ?? new List<LineItemAdjustmentDto>() });
            });
            r.Add("POST", "me/tree-climb/{key}/complete", c =>
            {
                var tree = Tree(c.Me, FindTree(s, c["key"]));
                if (tree.CurrentScore < tree.Goal || c.Me.TreeClaims.Contains(tree.Key + "/complete")) throw new Fail(Errors.General.EntityNotFound);
                foreach (var item in tree.CompletionRewards ?? new List<LineItemAdjustmentDto>()) s.Adjust(c.Me, item.CommodityKey, item.Quantity);
                c.Me.TreeClaims.Add(tree.Key + "/complete");
                return Response.Success(new TreeClimbRewardResponse { Rewards = tree.CompletionRewards ?? new List<LineItemAdjustmentDto>() });
            });
            r.Add("POST", "me/tree-climb/{key}/debug/score", c =>
            {
                var tree = FindTree(s, c["key"]);
                if (c.Q("score") != null) c.Me.TreeScore[tree.Key] = UserRoutes.ParseInt(c.Q("score"));
                if (c.Q("acknowledged") != null) c.Me.TreeAcknowledged[tree.Key] = UserRoutes.ParseInt(c.Q("acknowledged"));
                return Response.Success();
            });

            // ---- pvp wagering, aid, weekly challenges
            r.Add("GET", "pvp-wagering/config", c => Response.Success(s.Cat<PvPWageringConfigResponse>("pvpWagering") ?? new PvPWageringConfigResponse { Tiers = new List<PvPWageringTierDto>() }));
            r.Add("GET", "pvp-wagering/buddies/{tier}", c => Response.Success(new PvPWageringBuddiesListResponse
            {
                Buddies = UserRoutes.Opponents(s, c.Me).Where(u => u.PvPWageringInvitesEnabled).Select(u => new PvPWageringBuddy
                {
                    Id = u.Id, Name = u.Name, DisplayName = u.DisplayName, PlayerType = u.PlayerType, Level = s.Level(u), TierUnlocked = true, PvPWageringInvitesEnabled = true,
                    LastPlayed = u.LastActive, LastPlayedTogether = UserRoutes.GamesBetween(s, c.Me, u).Max(g => g.CreatedDate), EquippedVanityItems = UserRoutes.Vanity(u)
                }).ToList()
            }));
            r.Add("GET", "aid", c => Response.Success(new AidInboxResponse { AidReceived = new List<AidInboxEntry>(), AidRequested = new List<AidInboxEntry>(), InvitableAidRequested = new List<InvitableAidInboxEntry>() }));
            r.Add("GET", "aid/suggestions", c => Response.Success(new AidSuggestionsResponse { Suggestions = new List<SuggestedUser>(), InvitableSuggestions = new List<InvitableFriendDto>() }));
            r.Add("GET", "aid/sent", c => Response.Success(new AidSentResponse { Sent = new List<AidInboxEntry>() }));
            r.Add("POST", "aid/send", c => Response.Success(AidRequests(c)));
            r.Add("POST", "aid/request", c => Response.Success(AidRequests(c)));
            r.Add("POST", "aid/accept", c =>
            {
                var req = c.Read<AcceptAidRequest>() ?? new AcceptAidRequest();
                // No aid is ever sent through this server (it needs the social network), so every id is unknown.
                return Response.Success(new AcceptAidResults { Results = (req.RequestIds ?? new string[0]).ToDictionary(id => id, id => new AcceptAidResult { Error = Errors.General.EntityNotFound }) });
            });
            r.Add("GET", "me/challenges", c => Response.Success(new RecurringChallengesResponse { Challenges = s.CatList<RecurringChallengeDto>("challenges").Select(x => Challenge(s, c.Me, x)).ToList() }));
            r.Add("GET", "me/challenges/{id}", c =>
            {
                var challenge = s.CatList<RecurringChallengeDto>("challenges").FirstOrDefault(x => x.Id == UserRoutes.ParseInt(c["id"]));
                if (challenge == null) throw new Fail(Errors.General.EntityNotFound);
                return Response.Success(new RecurringChallengeResponse { Challenge = Challenge(s, c.Me, challenge) });
            });
            r.Add("GET", "me/challenges/{id}/buddies", c => Response.Success(new RecurringChallengeBuddiesResponse
            {
                Buddies = UserRoutes.Opponents(s, c.Me).Select(u => new RecurringChallengeBuddyDto { User = UserRoutes.Info<UserInfo>(s, u), Progress = ChallengeScore(s, u) }).ToList()
            }));
        }

        // ---- weekly challenges: the catalogue's challenges recur weekly, Monday to Monday (UTC)

        internal static DateTime WeekStart()
        {
            var today = DateTime.UtcNow.Date;
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        }

        /// <summary>The user's score in this week's period: the sum of their scores in the games finished since it began.</summary>
        internal static int ChallengeScore(State s, User u)
        {
            return UserRoutes.Finished(s, u).Where(g => g.GameOverDate >= WeekStart()).Sum(g => g.GetPlayer(u.Id).Score);
        }

        /// <summary>A catalogue challenge in this week's period with the user's score; a reached milestone names the prize box it gave.</summary>
        internal static RecurringChallengeDto Challenge(State s, User u, RecurringChallengeDto challenge)
        {
            challenge.PeriodEndDate = WeekStart().AddDays(7);
            challenge.WarningDate = challenge.PeriodEndDate.AddDays(-1);
            challenge.CurrentScore = ChallengeScore(s, u);
            challenge.Milestones = challenge.Milestones ?? new List<RecurringChallengeMilestoneDto>();
            foreach (var m in challenge.Milestones) m.PrizeBoxId = u.PrizeBoxes.Any(b => b.Id == BoxId(challenge, m)) ? BoxId(challenge, m) : null;
            return challenge;
        }

        private static string BoxId(RecurringChallengeDto challenge, RecurringChallengeMilestoneDto m)
        {
            return challenge.Id + "-" + WeekStart().ToString("yyyyMMdd") + "-" + m.Score;
        }

        /// <summary>After a finished game: each milestone reached this week gives a prize box (its loot drawn and credited), the goal the featured item.</summary>
        internal static void ChallengesFinished(State s, User u)
        {
            foreach (var challenge in s.CatList<RecurringChallengeDto>("challenges").Select(x => Challenge(s, u, x)))
            {
                foreach (var m in challenge.Milestones.Where(m => m.PrizeBoxId == null && challenge.CurrentScore >= m.Score))
                {
                    var loot = s.CatList<PrizeBoxTypeDto>("prizeBoxTypes").Where(t => t.Id == m.PrizeBoxTypeId).SelectMany(t => t.Loot ?? new List<PrizeBoxLootDto>());
                    var box = new PrizeBoxDto { Id = BoxId(challenge, m), PrizeBoxTypeId = m.PrizeBoxTypeId, Date = DateTime.UtcNow, Claimed = true };
                    // Each loot entry drops with its chance (in percent), in a quantity from Min to Max.
                    box.Contents = loot.Where(l => s.Random.Next(10000) < l.Chance * 100).Select(l => new PrizeBoxContentDto { CommodityKey = l.CommodityKey, Quantity = s.Random.Next(l.Min, l.Max + 1) }).ToList();
                    foreach (var item in box.Contents) s.Adjust(u, item.CommodityKey, item.Quantity);
                    u.PrizeBoxes.Add(box);
                }
                if (challenge.CurrentScore >= challenge.Goal && challenge.FeaturedItem != null && u.ClaimedRewards.Add("challenge:" + challenge.Id + ":" + WeekStart().ToString("yyyyMMdd")))
                    s.Adjust(u, challenge.FeaturedItem.CommodityKey, challenge.FeaturedItem.Quantity);
            }
        }

        internal static FacebookClientRequestsResponse AidRequests(Call c)
        {
            var req = c.Read<AidRequestCreatedRequest>() ?? new AidRequestCreatedRequest();
            return new FacebookClientRequestsResponse
            {
                Requests = (req.FacebookUserIds ?? new string[0]).Select(id => new FacebookClientRequest { FacebookRequestId = req.RequestId, RecipientFacebookUserId = id, SenderUserId = c.Me.Id, Timestamp = DateTime.UtcNow.Ticks }).ToList()
            };
        }

        // ---- leaderboards

        internal static SimpleLeaderboardResponse<DiceUserInfo> Simple(State s, Call c, string board, List<User> only)
        {
            return new SimpleLeaderboardResponse<DiceUserInfo> { Leaderboard = UserRoutes.Board(s, c, board, only, u => UserRoutes.Info<DiceUserInfo>(s, u)), TotalCount = s.Standings(board).Count };
        }


        internal static LeaderboardResponse<DiceUserInfo> Leaderboard(State s, Call c, string board, List<User> only)
        {
            return new LeaderboardResponse<DiceUserInfo> { Leaderboard = UserRoutes.Board(s, c, board, only, u => UserRoutes.Info<DiceUserInfo>(s, u)) };
        }

        internal static long? Rank(State s, string board, User u)
        {
            var index = s.Standings(board).FindIndex(e => e.UserId == u.Id);
            return index < 0 ? (long?)null : index + 1;
        }

        internal static long? Best(State s, string board, User u)
        {
            return s.Standings(board).Where(e => e.UserId == u.Id).Select(e => (long?)e.Score).FirstOrDefault();
        }

        // ---- tournaments

        internal static List<TournamentMetadataModel> Tournaments(State s)
        {
            var now = DateTime.UtcNow;
            return s.CatList<TournamentMetadataModel>("tournaments").Where(t => t.Start <= now && (t.End == null || t.End > now)).ToList();
        }

        internal static TournamentMetadataModel FindTournament(State s, string id)
        {
            var t = s.CatList<TournamentMetadataModel>("tournaments").FirstOrDefault(x => x.Id == id);
            if (t == null) throw new Fail(Errors.General.EntityNotFound);
            return t;
        }

        /// <summary>A tournament with the user's entries; its leaderboard is named by its id, as the game asks for it (Tournament.cs).</summary>
        internal static TournamentModel Tournament(State s, User me, TournamentMetadataModel t)
        {
            var entries = TournamentEntries(s, me, t);
            return new TournamentModel
            {
                TournamentMetadata = t, LeaderboardId = t.Id, BuddiesLeaderboardId = t.Id,
                Standings = new List<TournamentRankStanding>(),
                PlayerData = new ActiveTournamentV4PlayerModel { HighScore = Best(s, t.Id, me), HasFreeEntry = entries == 0, NumEntries = entries }
            };
        }

        internal static int TournamentEntries(State s, User me, TournamentMetadataModel t)
        {
            return s.Games.Values.Count(g => g.TournamentId == t.Id && g.Player1.UserId == me.Id);
        }

        // ---- fast play

        internal static List<SitAndGoTierModel> Tiers(State s) { return s.CatList<SitAndGoTierModel>("sitAndGoTiers"); }

        internal static SitAndGoTierModel Tier(State s, User me, SitAndGoTierModel tier)
        {
            var id = tier.TierMetadata.TierId;
            var today = EntriesToday(s, me, id);
            var scores = s.Scores.Where(e => e.Board.StartsWith("room:") && s.Games.Values.Any(g => g.SitAndGoTierId == id && "room:" + g.SitAndGoRoomId == e.Board)).Select(e => e.Score).ToList();
            tier.NumUserEntriesToday = today;
            tier.AverageScore = scores.Count == 0 ? tier.AverageScore : (long)scores.Average();
            bool free = today < tier.TierMetadata.NumFreeEntries;
            tier.NextEntryCommodityKey = free ? null : tier.TierMetadata.EntryCommodityKey;
            tier.NextEntryCommodityQuantity = free ? 0 : tier.TierMetadata.EntryCommodityQuantity;
            return tier;
        }

        internal static int EntriesToday(State s, User me, int tierId)
        {
            return s.Games.Values.Count(g => g.SitAndGoTierId == tierId && g.Player1.UserId == me.Id && g.CreatedDate.Date == DateTime.UtcNow.Date);
        }

        /// <summary>The open room of a tier (seeded rooms first), a new one when it is full.</summary>
        internal static string Room(State s, int tierId)
        {
            var tier = Tiers(s).First(t => t.TierMetadata.TierId == tierId);
            var rooms = (s.Cat<Dictionary<string, int>>("sitAndGoRooms") ?? new Dictionary<string, int>()).Where(kv => kv.Value == tierId).Select(kv => kv.Key).ToList();
            rooms.AddRange(s.Games.Values.Where(g => g.SitAndGoTierId == tierId).Select(g => g.SitAndGoRoomId).Distinct());
            var open = rooms.Distinct().FirstOrDefault(id => s.Games.Values.Count(g => g.SitAndGoRoomId == id) < Math.Max(1, tier.TierMetadata.MaxPlayers));
            return open ?? Guid.NewGuid().ToString();
        }


        /// <summary>The user's fast play entries (or every player's entry of one room), ranked by score within each room.</summary>
        internal static SitAndGoPlayerEntriesModel Entries(State s, User me, string roomId, bool recent)
        {
            var games = s.Games.Values.Where(g => g.SitAndGoRoomId != null && (roomId == null ? g.Player1.UserId == me.Id && !me.HiddenRooms.Contains(g.SitAndGoRoomId) : g.SitAndGoRoomId == roomId))
                .Where(g => !recent || g.CreatedDate > DateTime.UtcNow.AddDays(-1)).ToList();
            var tiers = Tiers(s);
            return new SitAndGoPlayerEntriesModel
            {
                Version = s.Games.Values.Where(g => g.SitAndGoRoomId != null).Select(g => g.Version).DefaultIfEmpty(0UL).Max().ToString(),
                Entries = games.Select(g => new SitAndGoPlayerModel
                {
                    UserId = g.Player1.UserId, RoomId = g.SitAndGoRoomId, SitAndGoTier = tiers.FirstOrDefault(t => t.TierMetadata.TierId == g.SitAndGoTierId)?.TierMetadata,
                    Status = g.GameOverDate == null ? SitAndGoStatus.Active : SitAndGoStatus.Finished, EntryDate = g.CreatedDate, Score = g.Player1.Score,
                    Rank = (int)(Rank(s, "room:" + g.SitAndGoRoomId, s.UserById(g.Player1.UserId)) ?? 0), NumEntries = s.Games.Values.Count(x => x.SitAndGoRoomId == g.SitAndGoRoomId)
                }).ToList()
            };
        }

        // ---- ranked

        internal static List<RankedPlaySeasonMetadataModel> Seasons(State s)
        {
            var now = DateTime.UtcNow;
            return s.CatList<RankedPlaySeasonMetadataModel>("rankedSeasons").Where(m => m.StartDate <= now && m.EndDate > now).ToList();
        }

        internal static RankedPlaySeasonModel Season(State s, User me, RankedPlaySeasonMetadataModel m)
        {
            var games = s.Games.Values.Where(g => g.IsRanked && g.GameOverDate != null && s.RankedSeason.ContainsKey(g.GameId) && s.RankedSeason[g.GameId] == m.SeasonKey).ToList();
            var mine = games.Where(g => g.Player1.UserId == me.Id || g.Player2.UserId == me.Id).ToList();
            var seeded = s.Section("rankedCommunity")?[m.SeasonKey];
            return new RankedPlaySeasonModel
            {
                Season = m,
                Player = new RankedPlaySeasonPlayerModel
                {
                    Rank = GameRoutes.Rank(s, me.Id, m),
                    Losses = mine.Count(g => g.WinningPlayerId != null && g.WinningPlayerId != me.Id), Ties = mine.Count(g => g.WinningPlayerId == null),
                    AverageScore = mine.Count == 0 ? 0 : (int)mine.Average(g => g.GetPlayer(me.Id).Score), HasFreeAnte = mine.Count == 0
                },
                Community = new RankedPlaySeasonCommunityStatsModel
                {
                    TotalMatchesPlayed = games.Count + (seeded?.Value<int?>("TotalMatchesPlayed") ?? 0), NumMasters = seeded?.Value<int?>("NumMasters") ?? 0
                }
            };
        }

        // ---- tree climb

        internal static List<TreeClimbDto> Trees(State s)
        {
            var now = DateTime.UtcNow;
            return s.CatList<TreeClimbDto>("treeClimbs").Where(t => t.StartDate <= now && (t.GracePeriodEndDate ?? t.EndDate) > now).ToList();
        }

        internal static TreeClimbDto FindTree(State s, string key)
        {
            var tree = s.CatList<TreeClimbDto>("treeClimbs").FirstOrDefault(t => t.Key == key);
            if (tree == null) throw new Fail(Errors.General.EntityNotFound);
            return tree;
        }

        internal static TreeClimbDto Tree(User me, TreeClimbDto tree)
        {
            int score, acknowledged;
            me.TreeScore.TryGetValue(tree.Key, out score);
            me.TreeAcknowledged.TryGetValue(tree.Key, out acknowledged);
            tree.CurrentScore = score;
            tree.AcknowledgedScore = acknowledged;
            tree.NextEntryDate = me.TreeNextEntry.ContainsKey(tree.Key) ? me.TreeNextEntry[tree.Key] : (DateTime?)null;
            tree.Complete = me.TreeClaims.Contains(tree.Key + "/complete");
            foreach (var f in tree.FixedRewards ?? new List<TreeClimbFixedRewardDto>()) f.Claimed = me.TreeClaims.Contains(tree.Key + "/" + f.Key);
            return tree;
        }

        internal static GameGetResponse TreeGame(State s, User me, string key, bool paid)
        {
            var tree = Tree(me, FindTree(s, key));
            if (tree.EndDate < DateTime.UtcNow) throw new Fail(Errors.Turns.GameExpired);
            var open = s.Games.Values.FirstOrDefault(g => g.TreeClimbKey == tree.Key && g.Player1.UserId == me.Id && g.GameOverDate == null);
            if (open != null) return GameRoutes.View(s, me, open);
            if (paid && tree.EntryCost != null) s.Adjust(me, tree.EntryCost.CommodityKey, -tree.EntryCost.Quantity);
            if (!paid) me.TreeNextEntry[tree.Key] = DateTime.UtcNow.AddMinutes(s.Section("treeClimbCooldownMinutes")?.Value<int?>(tree.Key) ?? 0);
            var game = GameRoutes.NewGame(s, me, s.Bot(), StartContext.Standard);
            game.TreeClimbKey = tree.Key;
            return GameRoutes.View(s, me, game);
        }

        /// <summary>Moves the player up (or down) the tree by the game's result.</summary>
        public static void TreeClimbFinished(State s, User user, GameDto game, PlayerDto player)
        {
            var tree = s.CatList<TreeClimbDto>("treeClimbs").FirstOrDefault(t => t.Key == game.TreeClimbKey);
            if (tree == null) return;
            int score;
            user.TreeScore.TryGetValue(tree.Key, out score);
            score += game.WinningPlayerId == null ? tree.TieScore : game.WinningPlayerId == user.Id ? tree.WinScore : tree.LossScore;
            user.TreeScore[tree.Key] = Math.Max(0, score);
        }
    }
}
