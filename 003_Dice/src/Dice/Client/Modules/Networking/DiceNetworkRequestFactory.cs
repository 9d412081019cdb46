/*
 * Builds the client's REST calls to the game server. Each public method turns its arguments into a
 * relative path, an HTTP verb, an optional body object and an optional query-string dictionary. It
 * hands these to the inherited CreateNetworkRequest and returns the resulting NetworkRequest with
 * the caller's typed callback attached. The methods keep no per-call state; the shared pieces are
 * a static UserService, read for the current user's id, and one StringBuilder field that
 * ToQueryParams reuses when it flattens request objects for GetMessage and GetStore. Some path
 * segments, such as most tower ids and vanity domains, pass through Uri.EscapeDataString, while
 * others are formatted in as given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Dice.Client.Modules.Game;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Common.TournamentSeasons;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.GiftingGame;
using TorneVik.Dice.Common.TreeClimb;
using WWW = UnityEngine.WWW;


namespace Dice.Client.Modules.Networking
{

    /// <summary>
    /// Extends NetworkRequestFactory. What varies from method to method is the path, the verb, the
    /// body, the query dictionary, the priority and the shouldCache flag passed to
    /// CreateNetworkRequest.
    /// </summary>
    public class DiceNetworkRequestFactory : NetworkRequestFactory
    {
        /// <summary>
        /// ToQueryParams reuses this builder to comma-join List&lt;string&gt; values. It is cleared
        /// with Length = 0 at each use instead of being reallocated, so a single instance must not
        /// serve two ToQueryParams calls at once.
        /// </summary>
        private StringBuilder _singleThreadedBuilder = new StringBuilder();
        /// <summary>
        /// Static, so it is resolved once through CommonServiceFactory for the whole class.
        /// GetGames and the buddies leaderboard calls read UserService.User.Id each time they run,
        /// so a user must be set by then.
        /// </summary>
        private static readonly UserService UserService = TorneVik.Common.CommonServiceFactory.GetService<UserService>();

        public NetworkRequest GetSettings(Action<Response<SettingGetResponse>> callback)
        {
            // Configuration fetch with no body and no query, at Normal priority, unlike the Low
            // priority used for most list and leaderboard fetches here.
            return CreateNetworkRequest("config", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Normal);
        }

        public NetworkRequest GetGames(IEnumerable<GameVersionDto> existingGames, Action<Response<GameListResponse>> callback)
        {
            // Copies the enumerable into a new List, so the body holds its own list even if the
            // caller's sequence changes later. The current user's id travels in the body, not the
            // path.
            var request = new GameListRequest { ExistingGames = new List<GameVersionDto>(existingGames), UserId = UserService.User.Id };

            // The positional arguments map to path, verb, body, callback and priority. Low
            // priority marks the game list as background work.
            return CreateNetworkRequest("games", HttpMethod.POST, request, callback, NetworkRequestPriority.Low);
        }

        public NetworkRequest GetGame(string gameId, Action<Response<GameGetResponse>> callback)
        {
            // The game id is formatted into the path unescaped. shouldCache is set to true, as it
            // is for the game-creating and turn-submitting calls.
            return CreateNetworkRequest(string.Format("games/{0}", gameId), HttpMethod.GET, callback: callback,
                shouldCache: true);
        }

        public NetworkRequest HideGame(string gameId, Action<Response> callback)
        {
            // Same path as GetGame but with DELETE, so the verb alone decides between fetching a
            // game and hiding it.
            return CreateNetworkRequest(string.Format("games/{0}", gameId), HttpMethod.DELETE, callback: callback);
        }

        /// <summary>
        /// Targets the opponent by user name; the overload further down targets by numeric id. The
        /// StartContext enum is sent as its int value.
        /// </summary>
        public NetworkRequest CreatePvpBuddyGame(string opponentUsername, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            var request = new DiceCreatePvPGameRequest
            {
                StartContext = (int)startContext,
                OpponentName = opponentUsername
            };
            // Both CreatePvpBuddyGame overloads post to "games/pvp". They differ only in which
            // opponent field they fill.
            return CreateNetworkRequest("games/pvp", HttpMethod.POST, request, callback, shouldCache: true);
        }

        public NetworkRequest CreatePhantomGame(string phantomUserId, PhantomUserType phantomType, StartContext startContext,
            Action<Response<GameGetResponse>> callback)
        {
            // Phantom opponent: its type and id are sent as given, together with the start context
            // as an int.
            var request = new DiceCreatePhantomGameRequest
            {
                PhantomUserType = phantomType,
                PhantomUserId = phantomUserId,
                StartContext = (int)startContext
            };
            return CreateNetworkRequest("games/phantom", HttpMethod.POST, request, callback, shouldCache: true);
        }


        /// <summary>
        /// Numeric-id overload. OpponentName is left at the request type's default, so only
        /// OpponentUserId names the opponent.
        /// </summary>
        public NetworkRequest CreatePvpBuddyGame(int opponentId, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            var request = new DiceCreatePvPGameRequest
            {
                StartContext = (int)startContext,
                OpponentUserId = opponentId
            };
            return CreateNetworkRequest("games/pvp", HttpMethod.POST, request, callback, shouldCache: true);
        }

        public NetworkRequest CreateRandomGame(StartContext startContext, bool againstBot, bool isTutorial, Action<Response<GameGetResponse>> callback)
        {
            // Each optional flag on the random-game request is assigned only when its argument is
            // true; otherwise it keeps the request type's default value.
            DiceCreateRandomGameRequest request = new DiceCreateRandomGameRequest
            {
                StartContext = (int)startContext
            };
            if (againstBot)
            {
                // A bot opponent is requested by setting the request's FembotLust field.
                request.FembotLust = true;
            }
            if (isTutorial)
            {
                // This assignment runs only inside the true check, so it always stores true.
                request.IsTutorialGame = isTutorial;
            }

            // Random games are posted with shouldCache true, like the other game-creation calls.
            return CreateNetworkRequest("games/random", HttpMethod.POST, request, callback, shouldCache: true);
        }

        public NetworkRequest CreateTournamentGame(string tournamentId, string expectedEntryCommodityKey, int expectedEntryCost, bool incentivizedVideoOverrideCost, StartContext startContext, bool againstBot, bool isTutorial, Action<Response<GameGetResponse>> callback)
        {
            // The expected entry commodity key and cost go in the body next to the tournament id.
            // incentivizedVideoOverrideCost is passed through unchanged.
            var request = new DiceCreateTournamentGameRequest
            {
                StartContext = (int)startContext,
                TournamentId = tournamentId,
                ExpectedEntryCommodityKey = expectedEntryCommodityKey,
                ExpectedEntryCost = expectedEntryCost,
                IncentivizedVideoOverrideCost = incentivizedVideoOverrideCost,
            };

            // Posted without shouldCache, unlike the PvP, phantom and random creation calls.
            return CreateNetworkRequest("games/tournament", HttpMethod.POST, request, callback);
        }

        public NetworkRequest CreateFastPlayGame(int fastPlayTierId, int expectedEntryCost, string expectedCommodityKey, StartContext startContext, Action<Response<GameGetResponse>> callback)
        {
            // The server calls fast play "sit-and-go": fastPlayTierId fills SitAndGoTierId, and
            // the path is "games/sit-and-go".
            var request = new DiceCreateSitAndGoGameRequest
            {
                StartContext = (int)startContext,
                SitAndGoTierId = fastPlayTierId,
                ExpectedEntryCommodityKey = expectedCommodityKey,
                ExpectedEntryCost = expectedEntryCost,
            };

            return CreateNetworkRequest("games/sit-and-go", HttpMethod.POST, request, callback);
        }

        public NetworkRequest CreateRankedPlayGame(string seasonKey, int expectedEntryCost, string expectedCommodityKey, StartContext startContext, Action<Response<GameGetResponse>> callback)
        {
            // Ranked match keyed by season, carrying the entry commodity key and cost the client
            // expects to pay.
            var request = new DiceCreateRankedGameRequest
            {
                StartContext = (int)startContext,
                SeasonKey = seasonKey,
                ExpectedEntryCommodityKey = expectedCommodityKey,
                ExpectedEntryCost = expectedEntryCost,
            };
            return CreateNetworkRequest("games/ranked", HttpMethod.POST, request, callback);
        }

        public NetworkRequest GetAidInbox(bool includeInvitableAid, Action<Response<AidInboxResponse>> callback)
        {
            // bool.ToString() yields "True" or "False", so the flag reaches the query string
            // capitalized.
            return CreateNetworkRequest("aid", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low
                , queryStringParams: new Dictionary<string, string>
                {
                    {"includeInvitableAid", includeInvitableAid.ToString()}
                });
        }

        public NetworkRequest GetAidSuggestions(bool includeInvitableSuggestions, Action<Response<AidSuggestionsResponse>> callback)
        {
            // Same pattern as GetAidInbox: one bool query value, Low priority, no body.
            return CreateNetworkRequest("aid/suggestions", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low
                , queryStringParams: new Dictionary<string, string>
                {
                    {"includeInvitableSuggestions", includeInvitableSuggestions.ToString()}
                });
        }

        public NetworkRequest SendAid(string[] facebookUserIds, string facebookRequestId, Action<Response<FacebookClientRequestsResponse>> callback)
        {
            // SendAid and RequestAid build the same body type with the same fields. Only the path,
            // "aid/send" or "aid/request", tells the server the direction.
            var request = new AidRequestCreatedRequest
            {
                FacebookUserIds = facebookUserIds,
                RequestId = facebookRequestId
            };

            return CreateNetworkRequest("aid/send", HttpMethod.POST, request, callback);
        }

        public NetworkRequest RequestAid(string[] facebookUserIds, string facebookRequestId, Action<Response<FacebookClientRequestsResponse>> callback)
        {
            var request = new AidRequestCreatedRequest
            {
                FacebookUserIds = facebookUserIds,
                RequestId = facebookRequestId
            };

            // Mirror of SendAid posting to "aid/request".
            return CreateNetworkRequest("aid/request", HttpMethod.POST, request, callback);
        }

        public NetworkRequest AcceptAid(string[] requestIds, Action<Response<AcceptAidResults>> callback)
        {
            // Accepts several pending aid requests in one call, identified by their request ids.
            var request = new AcceptAidRequest { RequestIds = requestIds };

            return CreateNetworkRequest("aid/accept", HttpMethod.POST, request, callback);
        }

        public NetworkRequest GetSuggestedAidReminders(Action<Response<AidSentResponse>> callback)
        {
            // Plain GET on "aid/sent". Its AidSentResponse is what this factory exposes as the
            // suggested reminders.
            return CreateNetworkRequest("aid/sent", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetWageringConfig(Action<Response<PvPWageringConfigResponse>> callback)
        {
            // Fetches the PvP wagering configuration with default priority.
            return CreateNetworkRequest("pvp-wagering/config", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest ActivatePvPTripleReplay(string gameId, int bonusRollsSpent, Action<Response<GameGetResponse>> callback)
        {
            // Triple replay in a PvP game: the game id goes in the path, and the number of bonus
            // rolls spent goes in the body.
            var parameter = new DoOverRequest
            {
                BonusRollsSpent = bonusRollsSpent
            };
            
            return CreateNetworkRequest(string.Format("games/{0}/do-over", gameId), HttpMethod.POST, parameter, callback);
        }
        
        public NetworkRequest ActivateDMSTripleReplay(string towerId, string gameId, int bonusRollsSpent, Action<Response<MutateGameResponse>> callback)
        {
            // Tower variant of the triple replay: the game id moves into the body, and the tower
            // id is formatted into the path as given. The response is a MutateGameResponse, not a
            // full game.
            var parameter = new DoOverMutateGameRequest
            {
                GameId = gameId,
                BonusRollsSpent = bonusRollsSpent
            };
            
            return CreateNetworkRequest(string.Format("me/towers/{0}/do-over", towerId), HttpMethod.POST, parameter, callback);
        }

        public NetworkRequest SubmitTurn(Modules.Game.Game game, ClientGameState state, ulong stateVersion, bool accepted, bool declined, bool resigned, bool usedBonusRoll, bool disableRollValidation, Action<Response<GameGetResponse>> callback)
        {
            // stateVersion is a ulong sent as an invariant-culture string, so 42 always becomes
            // "42" whatever the device locale.
            var submitTurnRequest = new TurnCreateRequest
            {
                GameId = game.GameId,
                State = state,
                StateVersion = stateVersion.ToString(CultureInfo.InvariantCulture),
                Accepted = accepted,
                Declined = declined,
                Resigned = resigned,
                UsedBonusRoll = usedBonusRoll,
                DisableRollValidation = disableRollValidation
            };

            // Rolls come from the device player's own state. They are attached only when game,
            // DevicePlayer and its State are all present; otherwise Rolls keeps its default.
            if (game != null && game.DevicePlayer != null && game.DevicePlayer.State != null)
            {
                submitTurnRequest.Rolls = game.DevicePlayer.State.Rolls;
            }

            // Turn submissions are posted with shouldCache true.
            return CreateNetworkRequest("games/turn", HttpMethod.POST, submitTurnRequest, callback, shouldCache: true);
        }

        public NetworkRequest GetSuggestedUsers(Action<Response<SuggestedUsersResponse>> callback)
        {
            // Suggested-user list at Low priority.
            return CreateNetworkRequest("suggested-users", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low);
        }

        public NetworkRequest RefreshSuggestedUsers(Action<Response<SuggestedUsersResponse>> callback)
        {
            // The refresh is signalled only by the refresh=true query value; there is no body.
            var queryStringParams = new Dictionary<string, string>
            {
                { "refresh", "true" }
            };

            // null fills the body slot, because the call is positional up to priority, which is
            // given before the query dictionary.
            return CreateNetworkRequest("suggested-users", HttpMethod.POST, null, callback, NetworkRequestPriority.Normal, queryStringParams);
        }

        public NetworkRequest GetTowers(Action<Response<TowersResponse>> callback)
        {
            // Tower list at Low priority.
            return CreateNetworkRequest("towers", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low);
        }

        public NetworkRequest DmsGetGame(string towerId, Action<Response<GameResponse>> callback)
        {
            // The tower id is escaped with Uri.EscapeDataString so that it stays inside one path
            // segment; for example "a b" becomes "a%20b".
            var uri = String.Format("me/towers/{0}", Uri.EscapeDataString(towerId));

            return CreateNetworkRequest(uri, HttpMethod.GET, callback: callback);
        }

        public NetworkRequest DmsPayAhead(TowerInfoModel tower, Action<Response<MutateGameResponse>> callback)
        {
            // The game id comes from tower.Status and the tower id (below) from tower.Tower, so
            // both members must be set on the model passed in.
            var submitTurnRequest = new PayAheadRequest()
            {
                GameId = tower.Status.GameId
            };

            var uri = String.Format("me/towers/{0}/pay-ahead", Uri.EscapeDataString(tower.Tower.Id));

            return CreateNetworkRequest(uri, HttpMethod.POST, submitTurnRequest, callback);
        }

        public NetworkRequest DmsResurrect(string towerId, bool incentivizedVideoOverrideCost, Action<Response<MutateGameResponse>> callback)
        {
            var uri = String.Format("me/towers/{0}/resurrect", Uri.EscapeDataString(towerId));

            // The video-override flag travels as a query value ("True" or "False"), not in a body,
            // and the call runs at Low priority.
            var queryStringParams = new Dictionary<string, string>
            {
                { "incentivizedVideoOverrideCost", incentivizedVideoOverrideCost.ToString() }
            };
            
            return CreateNetworkRequest(uri, HttpMethod.POST, callback: callback, priority: NetworkRequestPriority.Low, queryStringParams:queryStringParams);
        }

        public NetworkRequest DmsRewind(string towerId, string gameId, Action<Response<MutateGameResponse>> callback)
        {
            // Rewind names the game to rewind in the body; the escaped tower id goes in the path.
            var submitTurnRequest = new RewindGameRequest()
            {
                GameId = gameId
            };

            var uri = String.Format("me/towers/{0}/rewind", Uri.EscapeDataString(towerId));

            return CreateNetworkRequest(uri, HttpMethod.POST, submitTurnRequest, callback);
        }

        public NetworkRequest DmsSubmitTurn(string towerId, string gameId, int turnNumber, Roll[][] rolls, int categoryId, bool disableRollValidation, Action<Response<PlayTurnResponse>> callback)
        {
            // A tower turn sends the turn number, the rolls as an array of roll arrays, the chosen
            // category id and the validation switch. It is cached like SubmitTurn.
            var submitTurnRequest = new PlayTurnRequest
            {
                GameId = gameId,
                TurnNumber = turnNumber,
                Rolls = rolls,
                CategoryId = categoryId,
                DisableRollValidation = disableRollValidation
            };

            var uri = String.Format("me/towers/{0}/turns", Uri.EscapeDataString(towerId));

            return CreateNetworkRequest(uri, HttpMethod.POST, submitTurnRequest, callback, shouldCache: true);
        }

        public NetworkRequest DmsAutoPlay(string towerId, bool? win, Action<Response<PlayTurnResponse>> callback)
        {
            // When win is null, no query dictionary is passed at all. Otherwise "win" is "True" or
            // "False", taken from bool?.ToString().
            var queryStringParams = win != null
                ? new Dictionary<string, string> {{"win", win.ToString()}}
                : null;

            var uri = String.Format("me/towers/{0}/autoplay", Uri.EscapeDataString(towerId));
            return CreateNetworkRequest(uri, HttpMethod.POST, callback: callback, queryStringParams: queryStringParams);
        }

        public NetworkRequest DmsReset(TowerInfoModel tower, bool maintainPosition, Action<Response<MutateGameResponse>> callback)
        {
            // Reset sends MaintainPosition together with the tower's current game id from
            // tower.Status.
            var resetExpirationRequest = new ResetExpirationRequest {
                MaintainPosition = maintainPosition,
                GameId = tower.Status.GameId
            };
            var uri = String.Format("me/towers/{0}/reset", Uri.EscapeDataString(tower.Tower.Id));

            return CreateNetworkRequest(uri, HttpMethod.POST, resetExpirationRequest, callback);
        }

        public NetworkRequest GetFacebookFriends(string facebookAccessToken, Action<Response<FriendListResponse>> callback)
        {
            // The access token is both formatted into the path and sent as the FacebookAccessToken
            // query value, and invitable friends are always requested.
            var queryStringParams = new Dictionary<string, string>
            {
                { "FacebookAccessToken", facebookAccessToken },
                { "IncludeInvitableFriends", "true" }
            };

            return CreateNetworkRequest(string.Format("me/facebook-friends/{0}", facebookAccessToken), HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low, queryStringParams: queryStringParams);
        }

        public NetworkRequest GetBuddies(Action<Response<BuddyListItemsResponse>> callback)
        {
            // Current user's buddy list, with default priority.
            return CreateNetworkRequest("me/buddies", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest RemoveBuddy(string userId, Action<Response> callback)
        {
            // Removing a buddy is a DELETE on that user's id under me/buddies, formatted in
            // unescaped.
            return CreateNetworkRequest(String.Format("me/buddies/{0}", userId), HttpMethod.DELETE, callback: callback);
        }

        public NetworkRequest GetRivals(Action<Response<GetRivalsResponse>> callback)
        {
            // Rivals of the current user.
            return CreateNetworkRequest("rivals/me", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetContent(FormFactor formFactor, FidelityType fidelity, string version,
            Action<Response<GetContentResponse>> callback)
        {
            // The version query is added only when version is non-null; an empty string is still
            // sent.
            var queryParam = version == null
                ? null
                : new Dictionary<string, string>
                {
                    { "version", version }
                };

            // Form factor and fidelity are enums formatted into two path segments by their default
            // ToString, giving "content/{formFactor}/{fidelity}".
            return CreateNetworkRequest(
                string.Format("content/{0}/{1}", formFactor, fidelity),
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParam
            );
        }

        public NetworkRequest GetAwards(Action<Response<AchievementGetResponse>> callback)
        {
            // Achievements of the current user.
            return CreateNetworkRequest("me/achievements", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetCommodityList(string domain, Action<Response<CommoditiesResponse>> callback)
        {
            // The category filter is added only for a non-empty domain. null or "" fetches the
            // list without commodityCategoryKeys.
            Dictionary<string, string> queryParameters = null;
            if (!String.IsNullOrEmpty(domain))
            {
                queryParameters = new Dictionary<string, string>
                {
                    { "commodityCategoryKeys", domain }
                };
            }

            return CreateNetworkRequest(String.Format("commodities", domain), HttpMethod.GET, callback: callback,
                queryStringParams: queryParameters);
        }

        public NetworkRequest GetEquippedItems(Action<Response<EquippedVanityItems>> callback)
        {
            // Vanity items the current user has equipped.
            return CreateNetworkRequest("me/vanity-items", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest EquipItem(string domain, VanityItem item, Action<Response> callback)
        {
            // Only the item's CommodityKey is sent. The slot, given as domain, is escaped into the
            // path, and the call is a PUT.
            var equipRequest = new DiceEquipVanityItemRequest { CommodityKey = item.CommodityKey };

            return CreateNetworkRequest("me/vanity-items/" + Uri.EscapeDataString(domain), HttpMethod.PUT,
                equipRequest, callback);
        }

        public NetworkRequest UnEquipItem(string domain, Action<Response> callback)
        {
            // DELETE on the same escaped slot path that EquipItem PUTs to clears that slot.
            string uri = String.Format("me/vanity-items/{0}", Uri.EscapeDataString(domain));
            return CreateNetworkRequest(uri, HttpMethod.DELETE, callback: callback);
        }

        public NetworkRequest GetVanityItemInventory(long userId, string domain, Action<Response<InventoryGetResponse>> callback)
        {
            // For a non-empty domain, the filter is written into the path string itself as
            // ?commodityCategoryKey=…, escaped, instead of going through queryStringParams.
            var url = !String.IsNullOrEmpty(domain)
                ? String.Format("inventory?commodityCategoryKey={0}", Uri.EscapeDataString(domain))
                : "inventory";

            return CreateNetworkRequest(url, HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetAwardsManifest(Action<Response<AchievementManifestResponse>> callback)
        {
            // Achievement manifest at Low priority.
            return CreateNetworkRequest("achievements", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low);
        }

        public NetworkRequest GetCommunityEventLeaderboardEntries(string eventKey, long start, int pageSize, Action<Response<SimpleDiceUserInfoLeaderboardResponse>> callback)
        {
            // Paged slice of an event board: start is the offset and pageSize the count, both as
            // invariant-culture digits.
            var queryParams = new Dictionary<string, string>
            {
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };
            var url = String.Format("community-events/{0}/leaderboard", eventKey);

            return CreateNetworkRequest(
                url,
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParams
            );
        }

        public NetworkRequest GetCommunityEventNearbyLeaderboardEntries(string eventKey, int aroundUser, int pageSize, Action<Response<SimpleDiceUserInfoLeaderboardResponse>> callback)
        {
            // Nearby slice: aroundUser takes the place of start on the same path, so the query
            // keys alone decide which part of the board returns.
            var queryParams = new Dictionary<string, string>
            {
                { "aroundUser", aroundUser.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };
            var url = String.Format("community-events/{0}/leaderboard", eventKey);
            return CreateNetworkRequest(
                url,
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParams
            );
        }

        public NetworkRequest GetCommunityEventBuddiesLeaderboardEntries(string eventKey, Action<Response<BuddiesLeaderboardDiceUserInfoResponse>> callback)
        {
            // An empty dictionary is passed rather than null, so the buddies board gets no query
            // values.
            var queryParams = new Dictionary<string, string>();

            var url = String.Format("community-events/{0}/buddies/leaderboard", eventKey);
            return CreateNetworkRequest(
                url,
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParams
            );
        }

        public NetworkRequest GetFastPlayLeaderboardEntries(string roomId, long start, int pageSize, Action<Response<SimpleDiceUserInfoLeaderboardResponse>> callback)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(
                String.Format("sit-and-go/rooms/{0}/leaderboard", roomId.ToString(CultureInfo.InvariantCulture)),
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParams
            );
        }

        public NetworkRequest GetFastPlayNearbyLeaderboardEntries(string roomId, int aroundUser, int pageSize, Action<Response<SimpleDiceUserInfoLeaderboardResponse>> callback)
        {
            // Nearby variant of the room leaderboard, with aroundUser in place of start.
            var queryParams = new Dictionary<string, string>
            {
                { "aroundUser", aroundUser.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(
                String.Format("sit-and-go/rooms/{0}/leaderboard", roomId.ToString(CultureInfo.InvariantCulture)),
                HttpMethod.GET,
                callback: callback,
                priority: NetworkRequestPriority.Low,
                queryStringParams: queryParams
            );
        }

        public NetworkRequest GetAwardsLeaderboardEntries(LeaderboardLoadBehavior loadBehavior, long start, int pageSize, Action<Response<LeaderboardUserInfoResponse>> callback)
        {
            // initialLoad carries the LeaderboardLoadBehavior enum's name; start and pageSize page
            // through the XP board.
            var queryParams = new Dictionary<string, string>
            {
                { "initialLoad", loadBehavior.ToString() },
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("xp/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetAwardsNearbyLeaderboardEntries(LeaderboardLoadBehavior loadBehavior, int aroundUser, int pageSize, Action<Response<LeaderboardUserInfoResponse>> callback)
        {
            // Same XP board, centred on a user rank or id given by aroundUser.
            var queryParams = new Dictionary<string, string>
            {
                { "initialLoad", loadBehavior.ToString() },
                { "aroundUser", aroundUser.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("xp/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetAwardsBuddiesLeaderboardEntries(LeaderboardLoadBehavior loadBehavior, Action<Response<BuddiesLeaderboardUserInfoResponse>> callback)
        {
            // The buddies XP board names the current user through UserService rather than through
            // a parameter.
            var queryParams = new Dictionary<string, string>
            {
                { "initialLoad", loadBehavior.ToString() },
                { "userId", UserService.User.Id.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("xp/buddies/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetLeaderboardEntries(string leaderboardId, LeaderboardLoadBehavior initialLoad, long start, int pageSize, Action<Response<LeaderboardUserInfoResponse>> callback)
        {
            // Global leaderboard chosen by id. leaderboardId is a string, so its culture-aware
            // ToString returns it unchanged.
            var queryParams = new Dictionary<string, string>
            {
                { "leaderboardId", leaderboardId.ToString(CultureInfo.InvariantCulture) },
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) },
                { "initialLoad", initialLoad.ToString() }
            };

            return CreateNetworkRequest("leaderboard/global", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetLeaderboardEntries(string leaderboardId, long start, int pageSize,
            Action<Response<LeaderboardUserInfoResponse>> callback)
        {
            // Convenience overload that fixes initialLoad to LeaderboardLoadBehavior.Auto.
            return GetLeaderboardEntries(leaderboardId, LeaderboardLoadBehavior.Auto, start, pageSize, callback);
        }

        public NetworkRequest GetBuddiesLeaderboardEntries(string leaderboardId, LeaderboardLoadBehavior initialLoad, long start, long end, Action<Response<BuddiesLeaderboardUserInfoResponse>> callback)
        {
            // The buddies board takes a start and end range instead of a page size, and adds the
            // current user's id from UserService.
            var queryParams = new Dictionary<string, string>
            {
                { "leaderboardId", leaderboardId.ToString(CultureInfo.InvariantCulture) },
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "end", end.ToString(CultureInfo.InvariantCulture) },
                { "initialLoad", initialLoad.ToString() },
                { "userId", UserService.User.Id.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("leaderboard/buddies", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetBuddiesLeaderboardEntries(string leaderboardId, long start, long end,
            Action<Response<BuddiesLeaderboardUserInfoResponse>> callback)
        {
            // Convenience overload that fixes initialLoad to Auto.
            return GetBuddiesLeaderboardEntries(leaderboardId, LeaderboardLoadBehavior.Auto, start, end, callback);
        }

        public NetworkRequest GetNearbyLeaderboardEntries(string leaderboardId, int userId, int pageSize, Action<Response<LeaderboardUserInfoResponse>> callback)
        {
            // Nearby global slice: the userId argument is sent under the aroundUser key.
            var queryParams = new Dictionary<string, string>
            {
                { "leaderboardId", leaderboardId.ToString(CultureInfo.InvariantCulture) },
                { "aroundUser", userId.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("leaderboard/global", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetRankedPlayLeaderboardEntries(string seasonKey, long start, int pageSize, Action<Response<SimpleLeaderboardResponse<DiceUserInfo>>> callback)
        {
            // Ranked leaderboard paged by start and pageSize for one season.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("ranked-play/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetBuddiesRankedPlayLeaderboardEntries(string seasonKey, Action<Response<SimpleLeaderboardResponse<DiceUserInfo>>> callback)
        {
            // Only the season key is sent, as a query value; the buddies set is resolved by the
            // server.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
            };

            return CreateNetworkRequest(String.Format("ranked-play/buddies/leaderboard", seasonKey), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetNearbyRankedPlayLeaderboardEntries(string seasonKey, long userId, int pageSize, Action<Response<SimpleLeaderboardResponse<DiceUserInfo>>> callback)
        {
            // Nearby ranked slice for one season, centred on userId.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "aroundUser", userId.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(String.Format("ranked-play/leaderboard", seasonKey), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetTournamentSeasonLeaderboardEntries(string seasonKey, long start, int pageSize, Action<Response<LeaderboardResponse<DiceUserInfo>>> callback)
        {
            // Tournament season boards carry the season key both in the path and in the query.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "start", start.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(String.Format("tournaments/seasons/{0}/leaderboard", seasonKey), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetBuddiesTournamentSeasonLeaderboardEntries(string seasonKey, Action<Response<LeaderboardResponse<DiceUserInfo>>> callback)
        {
            // The buddies tournament board also sends the current user's id from UserService.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "userId",  UserService.User.Id.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(String.Format("tournaments/seasons/{0}/buddies/leaderboard", seasonKey), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetNearbyTournamentSeasonLeaderboardEntries(string seasonKey, long userId, int pageSize, Action<Response<LeaderboardResponse<DiceUserInfo>>> callback)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "aroundUser", userId.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest(String.Format("tournaments/seasons/{0}/leaderboard", seasonKey), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetDMSLeaderboardEntries(string seasonKey, long? start, int? aroundUser, int pageSize, Action<Response<LeaderboardResponse<DiceUserInfo>>> callback)
        {
            // All four keys are always added. start and aroundUser hold null values when not
            // supplied, so one dictionary serves both the paged and the nearby form.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) },
                { "start", start == null ? null : start.Value.ToString(CultureInfo.InvariantCulture) },
                { "aroundUser", aroundUser == null ? null : aroundUser.Value.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest($"dms/seasons/{seasonKey}/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetDMSBuddyLeaderboardEntries(string seasonKey, Action<Response<BuddiesLeaderboardResponse<DiceUserInfo>>> callback)
        {
            // DMS buddies board with the season key in both the path and the query.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonKey", seasonKey.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest($"dms/seasons/{seasonKey}/buddies/leaderboard", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetInventoryInfo(Action<Response<InventoryGetResponse>> callback)
        {
            // The current user's inventory without any category filter.
            return CreateNetworkRequest("inventory", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest CompleteAward(List<AchievementWithProgress> achievements,
            Action<Response<AchievementGetResponse>> callback)
        {

            // Collects the achievement ids in list order. An empty list sends an empty Ids list,
            // not null.
            var completionRequest = new AchievementCompleteRequest();
            completionRequest.Ids = new List<int>();

            foreach (var achievement in achievements)
            {
                completionRequest.Ids.Add(achievement.Id);
            }

            return CreateNetworkRequest("me/achievements/complete", HttpMethod.POST, completionRequest, callback);
        }

        public NetworkRequest CompleteAward(List<int> ids, Action<Response<AchievementGetResponse>> callback)
        {
            // Overload that uses the caller's id list directly as the body's Ids.
            var completionRequest = new AchievementCompleteRequest {Ids = ids};

            return CreateNetworkRequest("me/achievements/complete", HttpMethod.POST, completionRequest, callback);
        }

        public NetworkRequest GetStatsForUser(long userId, Action<Response<UsersStatsResponse>> callback)
        {
            // Stats for one user, sent under the plural "userIds" key.
            var queryParams = new Dictionary<string, string>
            {
                { "userIds", userId.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("stats", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetPvPStatsForUsers(long userId, long opponentId, Action<Response<DicePvPStatisticsDocument>> callback)
        {
            // Head-to-head PvP statistics between two users, both ids given as invariant-culture
            // digits.
            var queryParams = new Dictionary<string, string>
            {
                { "userId", userId.ToString(CultureInfo.InvariantCulture) },
                { "opponentId", opponentId.ToString(CultureInfo.InvariantCulture) }
            };

            return CreateNetworkRequest("stats/pvp", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetXPForUser(long userId, bool includeLevels, Action<Response<XpResponse>> callback)
        {
            // XP for one user under the "ids" key. includeLevels is converted with the AsString
            // extension rather than bool.ToString.
            var queryParams = new Dictionary<string, string>
            {
                { "ids", userId.ToString(CultureInfo.InvariantCulture) },
                { "includeLevels", includeLevels.AsString() }
            };

            return CreateNetworkRequest("xp", HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: queryParams);
        }

        public NetworkRequest GetTournament(string tournamentId, Action<Response<TournamentModel>> callback)
        {
            // A single tournament, its id formatted into the path unescaped.
            return CreateNetworkRequest(String.Format("tournaments/{0}", tournamentId), HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetTournaments(List<TournamentRequestHolder> holders, Action<Response<TournamentResponseModel>> callback)
        {
            // Each holder becomes three indexed keys. For example, two holders yield
            // filters[0].type, filters[0].subtype, filters[0].count, then the same three for
            // filters[1], six entries in all. Type and Subtype go out as their int values, and an
            // empty list sends an empty dictionary.
            var queryParams = new Dictionary<string, string>();
            for (int i = 0; i < holders.Count; i++)
            {
                TournamentRequestHolder holder = holders[i];
                queryParams.Add("filters[" + i + "].type", ((int)holder.Type).ToString(CultureInfo.InvariantCulture));
                queryParams.Add("filters[" + i + "].subtype", ((int)holder.Subtype).ToString(CultureInfo.InvariantCulture));
                queryParams.Add("filters[" + i + "].count", holder.Count.ToString(CultureInfo.InvariantCulture));
            }

            return CreateNetworkRequest("tournaments", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low, queryStringParams:queryParams);
        }

        public NetworkRequest GetTournamentSeasons(Action<Response<TournamentSeasonsResponse>> callback)
        {
            // Tournament seasons of the current user.
            return CreateNetworkRequest("tournaments/me/seasons", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetDMSSeasons(Action<Response<DmsSeasonsResponse>> callback)
        {
            // DMS seasons of the current user.
            return CreateNetworkRequest("dms/me/seasons", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest SendTournamentInvite(List<int> ids, string tournamentId, Action<Response> callback)
        {
            // Invites the given user ids to a tournament through a body built by
            // TournamentInviteRequest's constructor.
            var request = new TournamentInviteRequest(ids, tournamentId);

            return CreateNetworkRequest("tournaments/invite", HttpMethod.POST, request, callback);
        }

        public NetworkRequest GetTournamentHistory(Action<Response<TournamentHistoryResponse>> callback)
        {
            // Tournament history of the current user.
            return CreateNetworkRequest("tournaments/history", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetDMSHistory(string seasonId, int pageSize, DateTime? before, Action<Response<DefeatedMastersResponse>> callback)
        {
            // seasonId goes both in the path and in the query. before is optional: when present it
            // uses the invariant culture's general date format, otherwise the key holds null.
            var queryParams = new Dictionary<string, string>
            {
                { "seasonId", seasonId.ToString(CultureInfo.InvariantCulture) },
                { "pageSize", pageSize.ToString(CultureInfo.InvariantCulture) },
                { "before", before == null ? null : before.Value.ToString(CultureInfo.InvariantCulture) },
            };

            return CreateNetworkRequest(String.Format("me/dms/history/{0}", seasonId), HttpMethod.GET, callback: callback,
                queryStringParams: queryParams);
        }

        public NetworkRequest GetRankedSeasons(Action<Response<RankedPlayActiveSeasonsResponseModel>> callback)
        {
            // Active ranked-play seasons.
            return CreateNetworkRequest("ranked-play/seasons", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetUnclaimedRewards(string version, Action<Response<UnclaimedRewardsResponse>> callback)
        {
            // version is always added, even when null, unlike in GetFastPlayRecentPlayerEntries.
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            queryParams.Add("version", version);

            return CreateNetworkRequest("reward-inbox", HttpMethod.GET, callback: callback, queryStringParams: queryParams);
        }

        public NetworkRequest GetEvents(string version, Action<Response<EventsResponse>> callback)
        {
            // Same unconditional version key as GetUnclaimedRewards, here for the event lobby.
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            queryParams.Add("version", version);

            return CreateNetworkRequest("event-lobby", HttpMethod.GET, callback: callback, queryStringParams: queryParams);
        }

        public NetworkRequest GetCommunityEvents(Action<Response<CommunityEventsListModel>> callback)
        {
            // List of community events.
            return CreateNetworkRequest("community-events", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetFastPlayTiers(Action<Response<SitAndGoListModel>> callback)
        {
            // The fast-play tiers come from the server's "sit-and-go" listing.
            return CreateNetworkRequest("sit-and-go", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetFastPlayPlayerEntries(string roomId, Action<Response<SitAndGoPlayerEntriesModel>> callback)
        {
            // A null roomId fetches the player's entries across rooms; otherwise one room is
            // fetched by id.
            if(roomId == null)
                return CreateNetworkRequest("sit-and-go/entries", HttpMethod.GET, callback: callback);
            else
                return CreateNetworkRequest(string.Format("sit-and-go/rooms/{0}", roomId), HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetFastPlayRecentPlayerEntries(string version, Action<Response<SitAndGoPlayerEntriesModel>> callback)
        {
            Dictionary<string, string> queryParams = null;
            // The version query is added only when version is non-null.
            if (version != null)
            {
                queryParams = new Dictionary<string, string>();
                queryParams.Add("version", version);
            }
            return CreateNetworkRequest("sit-and-go/entries/recent", HttpMethod.GET, callback: callback, queryStringParams: queryParams);
        }

        public NetworkRequest HideStandings(string roomId, Action<Response> callback)
        {
            // POST that hides a room's standings, the room id formatted into the path.
            return CreateNetworkRequest(string.Format("sit-and-go/rooms/{0}/hide", roomId), HttpMethod.POST, callback: callback);
        }

        public NetworkRequest CreateMatchOfTheDayGame(string opponentUserName, int opponentId, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            // Match of the day sends both the opponent's id and name. The ?? null leaves the name
            // unchanged, so a null name stays null.
            var request = new DiceCreatePvPGameRequest
            {
                StartContext = (int)startContext,
                OpponentUserId = opponentId,
                OpponentName = opponentUserName ?? null,
            };

            return CreateNetworkRequest("games/motd", HttpMethod.POST, request, callback, shouldCache: true);
        }

        public NetworkRequest CreatePromotedBuddyGame(string opponentUserName, int opponentId, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            // Promoted games are requested with no body, so the opponent and context arguments
            // never reach the server.
            return CreateNetworkRequest("games/promoted", HttpMethod.POST, callback: callback, shouldCache: true);
        }

        public NetworkRequest ClaimReward(string rewardId, Action<Response<ClaimRewardResponse>> callback)
        {
            // Claims one inbox reward by id; there is no body.
            return CreateNetworkRequest(string.Format("reward-inbox/{0}/claim", rewardId), HttpMethod.POST, callback: callback);
        }

        public NetworkRequest GetMessage(string gameId, MessageConversationRequest request, Action<Response<MessageDtosResponse>> callback)
        {
            // The query values start as the request's own properties via ToQueryParams.
            var parameters = ToQueryParams(request);

            // BeforeDate is then written with an explicit pattern in the invariant culture:
            // abbreviated English weekday and month, day, four-digit year and 24-hour time. It
            // replaces any entry the reflection pass made under that key.
            if (request.BeforeDate.HasValue)
            {
                parameters["BeforeDate"] = request.BeforeDate.Value.ToString("ddd MMM d yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return CreateNetworkRequest(string.Format("messages/{0}", gameId), HttpMethod.GET, callback: callback,
                priority: NetworkRequestPriority.Low, queryStringParams: parameters);
        }

        public NetworkRequest SendMessage(string gameId, TorneVik.Dice.Common.MessageCreateRequest request, Action<Response<MessageDto>> callback)
        {
            // Sends the message create request as the body to the game's message thread.
            return CreateNetworkRequest(string.Format("messages/{0}", gameId), HttpMethod.POST, request, callback);
        }

        public NetworkRequest ClearMessages(string gameId, MessagesUpdateRequest request, Action<Response> callback)
        {
            // PUT with an update request on the same message path, used to clear messages.
            return CreateNetworkRequest(string.Format("messages/{0}", gameId), HttpMethod.PUT, request, callback);
        }

        public NetworkRequest GetProducts(StorefrontVariablesRequest request, Action<Response<CommodityListAllResponse>> callback)
        {
            // Product list requested by POST so the storefront variables travel as a body.
            return CreateNetworkRequest("iap/all", HttpMethod.POST, request, callback);
        }

        public NetworkRequest GetStore(string version, StoreListRequest request, Action<Response<StoreResponseDto>> callback)
        {
            // version is assigned after the reflection pass, so it wins over any property named
            // version, and a null version is still stored.
            var parameters = ToQueryParams(request);
            parameters["version"] = version;
            return CreateNetworkRequest("store", HttpMethod.GET, callback: callback, priority: NetworkRequestPriority.Low,
                queryStringParams: parameters);
        }

        public NetworkRequest GetScratchersManifest(Action<Response<ScratcherManifestResponse>> callback)
        {
            // Manifest of scratchers.
            return CreateNetworkRequest("scratchers/manifest", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest RedeemScratcher(string commodityKey, Action<Response<RedeemScratcherResponse>> callback)
        {
            // The commodity key is appended to the path unescaped, and the body is an explicit
            // null.
            return CreateNetworkRequest("scratchers/redeem/" + commodityKey, HttpMethod.POST, null, callback);
        }

        public NetworkRequest Purchase(PurchaseRequest request, Action<Response<PurchaseResponse>> callback)
        {
            // Posts the caller's purchase request as given.
            return CreateNetworkRequest("store/purchase", HttpMethod.POST, request, callback);
        }

        public NetworkRequest PurchaseInternal(string storeListingName, Action<Response<PurchaseResponse>> callback)
        {
            // Internal purchase by listing name; both receipt fields carry the fixed text "_".
            var request = new PurchaseRequest()
            {
                StoreListingName = storeListingName,
                StoreReceiptData = "_",
                StoreReceiptSignature = "_"
            };

            return CreateNetworkRequest("store/internal/purchase", HttpMethod.POST, request, callback);
        }

        private Dictionary<string, string> ToQueryParams(object o)
        {
            // Empty argument array, because the getters read here take no index.
            object[] noArgs = {};
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            var properties = o.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            foreach (var propertyInfo in properties)
            {
                // Write-only properties are skipped because they have no getter to read.
                if (propertyInfo.CanRead)
                {
                    var value = propertyInfo.GetValue(o, noArgs);

                    // Null values are left out entirely, so no key with an empty value is
                    // produced.
                    if (value != null) {
                        if (value is int) {
                            parameters[propertyInfo.Name] = ((int)value).ToString(CultureInfo.InvariantCulture);
                        } else if (value is long) {
                            parameters[propertyInfo.Name] = ((long)value).ToString(CultureInfo.InvariantCulture);
                        } else if (value is List<string>) {
                            var values = (List<string>)value;
                            // Resets the shared builder so that text from an earlier list does not
                            // carry over.
                            _singleThreadedBuilder.Length = 0;
                            // A comma follows every element except the last: ["a","b","c"] becomes
                            // "a,b,c", one item stays as is, and an empty list gives "".
                            for (int i = 0; i<values.Count; i++)
                            {
                                _singleThreadedBuilder.Append(values[i]);
                                if (i < values.Count-1)
                                {
                                    _singleThreadedBuilder.Append(",");
                                }
                            }
                            parameters[propertyInfo.Name] = _singleThreadedBuilder.ToString();
                        } else {
                            // Reads the property again and escapes its text. A bool, for instance,
                            // becomes "True" and is unchanged by escaping.
                            var stringValue = propertyInfo.GetValue(o, noArgs).ToString();
                            parameters[propertyInfo.Name] = WWW.EscapeURL(stringValue);
                        }
                    }
                }
            }

            // Keys follow the property names exactly, so callers such as GetMessage and GetStore
            // overwrite entries by those same names.
            return parameters;
        }

        public NetworkRequest GetFtueLessons(Action<Response<FtueLessonsResponse>> callback)
        {
            // Lessons for the first-time user experience.
            return CreateNetworkRequest("ftue-lessons", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetBlockList(long userId, Action<Response<BlockListItemsResponse>> callback)
        {
            // The block list is read from the me path, so the current user's own list is returned.
            return CreateNetworkRequest("me/blocklist", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest BlockBuddy(int userId, string buddyName, Action<Response<BlockListItem>> callback)
        {
            // Blocks by name. The next overload blocks by id; both post a BlockListRequest to the
            // same path.
            var request = new BlockListRequest { BuddyName = buddyName };

            return CreateNetworkRequest("me/blocklist", HttpMethod.POST, request, callback);
        }

        public NetworkRequest BlockBuddy(int userId, int buddyId, Action<Response<BlockListItem>> callback)
        {
            // Id overload: BuddyName is left at the request type's default.
            var request = new BlockListRequest { BuddyId = buddyId };

            return CreateNetworkRequest("me/blocklist", HttpMethod.POST, request, callback);
        }

        public NetworkRequest NudgeUser(string gameId, Action<Response> callback)
        {
            // Nudges the other player of a game, with no body.
            var uri = String.Format("games/{0}/nudge", gameId);
            return CreateNetworkRequest(uri, HttpMethod.POST, callback: callback);
        }

        public NetworkRequest UnblockBuddy(long userId, long buddyId, Action<Response> callback)
        {
            // Unblocking is a DELETE on the buddy's id under me/blocklist.
            var uri = String.Format("me/blocklist/{0}", buddyId);
            return CreateNetworkRequest(uri, HttpMethod.DELETE, callback: callback);
        }

        public NetworkRequest UpdateProfilePicture(long userId, UnityEngine.Texture2D image, Action<Response> callback)
        {
            // The texture is encoded to JPEG bytes by Unity before upload. This needs a readable
            // texture, and the bytes are sent as an ImageUpload body with PUT.
            var upload = new ImageUpload
            {
                ImageStream = image.EncodeToJPG(),
            };

            return CreateNetworkRequest("me/picture", HttpMethod.PUT, upload, callback);
        }

        public NetworkRequest LoadProfileSettings(Action<Response<UserGetResponse>> callback)
        {
            // Profile of the current user.
            return CreateNetworkRequest("me/profile", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetWeeklyChallenges(Action<Response<TorneVik.Common.RecurringChallenges.RecurringChallengesResponse>> callback)
        {
            // Recurring challenges of the current user; GetPVPWageringChallenges calls the same
            // path.
            return CreateNetworkRequest("me/challenges", HttpMethod.GET, callback: callback);
        }
        
        public NetworkRequest GetWeeklyChallenge(int challengeId, Action<Response<TorneVik.Common.RecurringChallenges.RecurringChallengeResponse>> callback)
        {
            // One challenge by its numeric id.
            return CreateNetworkRequest($"me/challenges/{challengeId}", HttpMethod.GET, callback: callback);
        }
        
        public NetworkRequest GetWeeklyChallengeBuddies(int challengeId, Action<Response<TorneVik.Common.RecurringChallenges.RecurringChallengeBuddiesResponse>> callback)
        {
            // Buddies' progress in one challenge.
            return CreateNetworkRequest($"me/challenges/{challengeId}/buddies", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetSuggestedBuddies(string commodityKey, Action<Response<SuggestedGiftingGameUsersResponse>> callback, bool bypassSignature = false)
        {
            // The bypass flag is written into the path string as query text; false becomes
            // "?BypassSignature=False".
            return CreateNetworkRequest($"suggested-users/gifting-game/{commodityKey}?BypassSignature={bypassSignature}", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetPrizeBoxes(Action<Response<PrizeBoxesResponse>> callback)
        {
            // Prize boxes owned by the current user.
            return CreateNetworkRequest("me/prize-boxes", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetPrizeBoxType(Action<Response<PrizeBoxTypesResponse>> callback)
        {
            // This path starts with a slash, unlike most paths here, and ends with one.
            return CreateNetworkRequest("/prize-box-types/", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetPrizeBoxType(int prizeBoxTypeId, Action<Response<PrizeBoxTypeResponse>> callback)
        {
            // One prize-box type, with its numeric id formatted into the path.
            return CreateNetworkRequest(string.Format("/prize-box-types/{0}", prizeBoxTypeId), HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetTreeClimb(Action<Response<TreeClimbResponse>> callback)
        {
            // Tree-climb state without a key.
            return CreateNetworkRequest("tree-climb", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetTreeClimbByKey(string treeClimbKey, Action<Response<TreeClimbResponse>> callback)
        {
            // Tree-climb state for one key under the current user.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetAcknowledgedCurrentScore(string treeClimbKey, Action<Response<TreeClimbAcknowledgeResponse>> callback)
        {
            // PUT on the same path that GetTreeClimbByKey reads, which returns an acknowledge
            // response.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}", HttpMethod.PUT, callback: callback);
        }

        public NetworkRequest StartTreeClimbGameFree(string treeClimbKey, Action<Response<GameGetResponse>> callback)
        {
            // Free and paid starts differ only by path: "/game" here, "/pay-ahead" in
            // StartTreeClimbGamePaid.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}/game", HttpMethod.POST, callback: callback);
        }

        public NetworkRequest StartTreeClimbGamePaid(string treeClimbKey, Action<Response<GameGetResponse>> callback)
        {
            // The paid start shares the tower pay-ahead naming and returns a game.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}/pay-ahead", HttpMethod.POST, callback: callback);
        }

        public NetworkRequest ClaimTreeClimbReward(string treeClimbKey, string rewardKey, Action<Response<TreeClimbRewardResponse>> callback)
        {
            // Both the tree-climb key and the reward key go into the path.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}/claim/{rewardKey}", HttpMethod.POST, callback: callback);
        }

        public NetworkRequest GetCompletedTreeClimbReward(string treeClimbKey, Action<Response<TreeClimbRewardResponse>> callback)
        {
            // POST to "complete" that returns the tree-climb reward.
            return CreateNetworkRequest($"me/tree-climb/{treeClimbKey}/complete", HttpMethod.POST, callback: callback);
        }

        public NetworkRequest HeartbeatTimeSync()
        {
            // No callback is passed, and the interpolated string has no holes, so the path is
            // fixed.
            return CreateNetworkRequest($"heartbeat/object", HttpMethod.GET);
        }

        public NetworkRequest CreateGiftGame(string commodityKey, int? opponentId, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            // Gifting game: opponentId is nullable, so the request can be made without an
            // opponent.
            var request = new DiceCreateGiftingGameRequest
            {
                CommodityKey = commodityKey,
                OpponentUserId = opponentId
            };
            return CreateNetworkRequest("games/gifting-game", HttpMethod.POST, request, callback, shouldCache: true);
        }

        public NetworkRequest GetPvPWageringBuddies(string wageringTierKey, Action<Response<PvPWageringBuddiesListResponse>> callback)
        {
            return CreateNetworkRequest($"pvp-wagering/buddies/{wageringTierKey}", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest CreatePVPWageringGame(string wageringTierKey, string expectedEntryCommodityKey, int cost, PvPWageringBuddy opponent, StartContext startContext, bool againstBot, Action<Response<GameGetResponse>> callback)
        {
            // Three body shapes. When cost is 0 and the key is null, only the tier and the
            // opponent are sent. When the opponent is null, only the tier, key and cost are sent.
            // Otherwise every field is sent.
            DiceCreatePvPWageringGameRequest request;
            // For example, cost 0 with a null key takes this first branch, which reads
            // opponent.DisplayName and opponent.Id, so a non-null opponent is required here.
            if (cost == 0 && expectedEntryCommodityKey == null)
            {
                request = new DiceCreatePvPWageringGameRequest
                {
                    WageringTierKey = wageringTierKey,
                    OpponentName = opponent.DisplayName,
                    OpponentUserId = opponent.Id
                };
            } else if (opponent == null)
            {
                request = new DiceCreatePvPWageringGameRequest()
                {
                    WageringTierKey = wageringTierKey,
                    ExpectedEntryCommodityKey = expectedEntryCommodityKey,
                    ExpectedEntryCost = cost,
                };
            }
            else
            {
                request = new DiceCreatePvPWageringGameRequest
                {
                    WageringTierKey = wageringTierKey,
                    ExpectedEntryCommodityKey = expectedEntryCommodityKey,
                    ExpectedEntryCost = cost,
                    OpponentName = opponent.DisplayName,
                    OpponentUserId = opponent.Id,
                };
            }
       
            // Wagering games are posted with shouldCache true, like the other PvP creation calls.
            return CreateNetworkRequest("games/pvp-wagering", HttpMethod.POST, request, callback, shouldCache: true);

        }

        public NetworkRequest GetPVPWageringChallenges(Action<Response<TorneVik.Common.RecurringChallenges.RecurringChallengesResponse>> callback)
        {
            // Same "me/challenges" path and response type as GetWeeklyChallenges.
            return CreateNetworkRequest("me/challenges", HttpMethod.GET, callback: callback);
        }
        
        public NetworkRequest GetPVPWageringChallenge(int challengeId, Action<Response<TorneVik.Common.RecurringChallenges.RecurringChallengeResponse>> callback)
        {
            // Same path as GetWeeklyChallenge, for a wagering challenge id.
            return CreateNetworkRequest($"me/challenges/{challengeId}", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest GetMyInventory(Action<Response<InventoryResponse>> callback)
        {
            // Leading-slash path for the current user's inventory, returning InventoryResponse
            // rather than InventoryGetResponse.
            return CreateNetworkRequest("/inventory/me/inventory", HttpMethod.GET, callback: callback);
        }

        public NetworkRequest AutoplayPvpGame(string gameId, int minScore, int maxScore, int opponentMinScore, int opponentMaxScore, Action<Response<GameGetResponse>> callback)
        {
            // Autoplay sends the game id and score bounds for both sides in the body.
            var request = new AutoplayRequest()
            {
                GameId = gameId,
                MinScore = minScore,
                MaxScore = maxScore,
                OpponentMinScore = opponentMinScore,
                OpponentMaxScore = opponentMaxScore,
            };
            return CreateNetworkRequest("/games/autoplay", HttpMethod.POST, request, callback);
        }

        public NetworkRequest TestGiftingGameAvailableEvent(string commodityKey, Action<Response> callback)
        {
            // The query key is written in lowercase as "commoditykey".
            var queryParams = new Dictionary<string, string>
            {
                { "commoditykey", commodityKey },
            };
            return CreateNetworkRequest("debug-menu/test-gifting-game", HttpMethod.POST, callback: callback, queryStringParams: queryParams);
        }

        public NetworkRequest SetTreeClimbScoreAndAcknowledgedScore(string key, int score = -1, int acknowledgedScore = -1, Action<Response> callback = null)
        {
            // A negative value leaves its key out, and both default to -1. For example, score 5
            // with acknowledgedScore -1 sends only score=5, while 0 is still sent.
            var queryParams = new Dictionary<string, string>();
            if (score >= 0)
                queryParams["score"] = score.ToString();
            if (acknowledgedScore >= 0)
                queryParams["acknowledged"] = acknowledgedScore.ToString();
            // POST with only query values and no body, at the key's debug score path.
            return CreateNetworkRequest($"me/tree-climb/{key}/debug/score", HttpMethod.POST, callback: callback, queryStringParams: queryParams);
        }
    }
}
