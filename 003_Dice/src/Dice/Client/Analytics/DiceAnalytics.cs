/*
 * Forwards the game's domain events and app lifecycle to the analytics platform as custom events,
 * profile properties, payments and game transactions. The Start coroutine first installs load and
 * save hooks for experiment user attributes. It then waits for services and authentication before
 * tracking the app open and tagging the profile and crash reporter with the user. It waits again
 * for the experiments service before registering one handler per domain event type. Most handlers
 * flatten their event into alternating name/value pairs for TrackEvent, and OnApplicationPause
 * tracks a fresh app open only after a long enough pause.
 */
using Dice.Client.LocalDtos;
using Opencoding.CommandHandlerSystem;
using Cymetec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.Analytics
{
    /// <summary>
    /// Registers itself with CommonServiceFactory in Start, which is how other code reaches
    /// TrackEvent and SetProfileProperty.
    /// </summary>
    [RegisteredSingleton]
    public class DiceAnalytics : MonoBehaviour
    {
        /// <summary>
        /// File under the persistent data path holding the experiment user attributes between runs;
        /// the retriever and persister both build their path from this same name.
        /// </summary>
        private const string _userAttributesFilename = "UserAttributes-v1.dat";

        /// <summary>
        /// Set on every pause and read on resume to measure time spent in the background; null
        /// until the first pause.
        /// </summary>
        private DateTime? _whenAppClosed;
        /// <summary>
        /// Shared by every TrackEvent call that has parameters; it is cleared and refilled each
        /// time instead of being allocated anew.
        /// </summary>
        private Dictionary<string, object> _eventParms = new Dictionary<string, object>();
        /// <summary>
        /// Passed for events without parameters; nothing in this class adds entries to it.
        /// </summary>
        private Dictionary<string, object> _emptyEventParms = new Dictionary<string, object>();
        private UserAttributes _userAttributes;

        /// <summary>
        /// Runs as a coroutine, and the two WaitWhile yields split it into stages; the domain event
        /// handlers below are registered only after both waits have finished.
        /// </summary>
        private IEnumerator Start()
        {
            CommonServiceFactory.Register<DiceAnalytics>(this);

            // Installed before any wait, so the experiments service can load attributes as soon as
            // it asks for them.
            CymetecPlatform.Instance.experimentsService.UserAttributesRetriever = (attributes, callback) =>
            {
                LocalStorage.GetObjectAsync<UserAttributes>(System.IO.Path.Combine(IOUtility.PersistentDataPath, _userAttributesFilename), (loadedAttributes) =>
               {
                   // When no saved file loads, the passed-in attributes are left unchanged.
                   if (loadedAttributes != null)
                   {
                        // Merge loaded attributes to passed-in attributes
                        foreach(KeyValuePair<string, object> kvp in loadedAttributes.Attributes)
                       {
                           // Saved values overwrite passed-in ones with the same key. For example,
                           // passed {a:1, b:2} and file {b:5} give {a:1, b:5}.
                           attributes[kvp.Key] = kvp.Value;
                       }
                   }

                   // Runs whether or not a file was loaded, so the service is not left waiting
                   // when none exists.
                   callback();
               });
            };

            // Saves the whole attribute set, wrapped in UserAttributes, to the same file the
            // retriever reads; the empty completion callback means the save's result is not
            // observed.
            CymetecPlatform.Instance.experimentsService.UserAttributesPersister = (attributes) =>
            {
                LocalStorage.SaveObjectAsync(System.IO.Path.Combine(IOUtility.PersistentDataPath, _userAttributesFilename), new UserAttributes(attributes), () => { });
            };

            // Started without waiting on it, so device token forwarding runs alongside the rest of
            // this setup.
            StartCoroutine(LogDeviceToken());
            UserService userService = CommonServiceFactory.GetService<UserService>();
            AuthenticationManager authenticationManager = CommonServiceFactory.GetService<AuthenticationManager>();

            // The steps after this read userService.User, so they run only once the TorneVik
            // services are initialized and the authentication manager reports ready.
            yield return new WaitWhile(() => { return !AppConfig.IsTorneVikServicesInitialized || !authenticationManager.IsReadyToPlay; });

            CymetecPlatform.Instance.TrackAppOpen();

            // Turns off in-app purchase tracking through both attribution integrations in one
            // chained assignment.
            AttributionWrapper.Instance.TrackIapWithAdjust = AttributionWrapper.Instance.TrackIapWithMat = false;
            // Invariant culture keeps the numeric id formatted the same under every device locale.
            CymetecPlatform.Instance.SetProfileUserId(userService.User.Id.ToString(CultureInfo.InvariantCulture));
            
            Bugsnag.SetUser(userService.User.Id.ToString(CultureInfo.InvariantCulture), userService.User.DisplayName, userService.User.Email);
            // Second stage: the store and custom properties on the experiments service are set
            // only after it reports started.
            yield return new WaitWhile(() => { return !CymetecPlatform.Instance.experimentsService.IsStarted; });
            CymetecPlatform.Instance.SetProfileStore(Store.Google);
            CymetecPlatform.Instance.experimentsService.SetProfileCustom("sys.store", "google");
            // First app_active of the run; OnApplicationPause sends the later ones.
            TrackEvent("app_active", isMarketing: true);

            // Covers users already connected at launch; connections made later reach the
            // FacebookConnectedEvent handler instead.
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected)
            {
                SetProfileProperty("fb_connected", true, isMarketing: true);
            }

            DomainEvents.RegisterDomainEventHandler<TutorialCompletedEvent>((evt) =>
            {
                TrackEvent("fte_complete", isMarketing: true, parms: new object[] { "skipped", evt.Skipped });
            });

            DomainEvents.RegisterDomainEventHandler<AchievementClaimedEvent>((evt) =>
            {
                TrackEvent("achievement_claimed", isMarketing: true, parms: new object[] { "reward_key", evt.RewardKey });
            });

            DomainEvents.RegisterDomainEventHandler<TournamentEnteredEvent>((evt) =>
            {
                // When the inventory is not loaded, -1 is sent as new_currency_balance, which
                // keeps it apart from a real zero balance.
                int newBalance = -1;
                InventoryService inventoryService = CommonServiceFactory.GetService<InventoryService>();
                if (inventoryService.Inventory != null)
                {
                    newBalance = inventoryService.Inventory.GetQuantity("BonusRoll");
                }
                TrackEvent("tournament_enter", isMarketing: true, parms: new object[] {
                    "cost_key", evt.CostKey,
                    "cost_quantity", evt.CostQuantity,
                    "start_context", evt.StartContext,
                    "tournament_id", evt.TournamentId,
                    "tournament_type", evt.TournamentType,
                    "new_currency_balance", newBalance
                });
            });

            DomainEvents.RegisterDomainEventHandler<FastPlayEnteredEvent>((evt) =>
            {
                TrackEvent("fastplay_enter", isMarketing: true, parms: new object[] {
                    "cost", evt.Cost });
            });

            DomainEvents.RegisterDomainEventHandler<PvPGameStartedEvent>((evt) =>
            {
                TrackEvent("pvp_game_started", isMarketing: true);
            });

            DomainEvents.RegisterDomainEventHandler<PurchaseCreditedEvent>(evt =>
            {
                TrackEvent("purchase_credited", isMarketing: true, parms: new object[]
                {
                    "price_in_cents", evt.PriceInCents,
                    "storefront_name", evt.StorefrontName,
                    "product_id", evt.ProductId,
                    "store_sku_id", evt.StoreSkuId
                });
            });

            // Purchase attempts go to the platform's payment tracker rather than TrackEvent.
            // special is "sale" only for items on sale, and specialId and paymentId are always
            // null here.
            DomainEvents.RegisterDomainEventHandler<PurchaseAttemptedEvent>((evt) =>
            {
                CymetecPlatform.Instance.TrackPayment(
                    evt.Success,
                    error: evt.Error,
                    amountLocal: evt.AmountLocal,
                    amountUs: evt.AmountUs,
                    localCurrencyType: evt.LocalCurrencyType,
                    special: evt.IsOnSale ? "sale" : null,
                    specialId: null,
                    storeSku: evt.StoreSku,
                    gameSku: evt.GameSku,
                    paymentId: null,
                    context: evt.Context);
            });

            DomainEvents.RegisterDomainEventHandler<AwardClaimedEvent>((evt) =>
            {
                TrackEvent("award_claimed", isMarketing: true, parms: new object[] {
                    "type", evt.Type });
            });

            DomainEvents.RegisterDomainEventHandler<LeftStoreWithoutPurchasingEvent>((evt) =>
            {
                TrackEvent("left_store_without_purchasing", isMarketing: true, parms: new object[] {
                    "storefront_name", evt.StorefrontName });
            });

            DomainEvents.RegisterDomainEventHandler<LeveledUpEvent>((evt) =>
            {
                TrackEvent("level_up", isMarketing: true, parms: new object[] {
                    "level_reached", evt.LevelReached });
            });

            DomainEvents.RegisterDomainEventHandler<PlayedTurnEvent>((evt) =>
            {
                TrackEvent("turn_submitted", isMarketing: true, parms: new object[] {
                    "turn_number", evt.TurnNumber,
                    "is_losing", !evt.IsWinning
                });
            });

            DomainEvents.RegisterDomainEventHandler<EventNeedsInventoryEvent>((evt) =>
            {
                TrackEvent("insufficient_currency_for_action", isMarketing: true, parms: new object[] {
                    "context", evt.Context,
                    "cost_key", evt.CostKey,
                    "cost_quantity", evt.CostQuantity,
                    "cost_short_by", evt.CostShortBy
                });
            });

            DomainEvents.RegisterDomainEventHandler<BonusRollUsedEvent>((evt) =>
            {
                // Both branches send the same first four values; only events with a Tower add
                // is_dms true and the dms_* fields from the tower status. is_tournament needs a
                // Game with a non-empty TournamentId, and is_premium_tournament also needs
                // TournamentType.Premium.
                if (evt.Tower == null)
                {
                    TrackEvent("bonus_roll_button", isMarketing: false, parms: new object[] {
                    "action", evt.WasFree ? "use_free" : "use_inventory",
                    "is_tournament", evt.Game != null && !String.IsNullOrEmpty(evt.Game.TournamentId),
                    "is_premium_tournament", evt.Game != null && !String.IsNullOrEmpty(evt.Game.TournamentId) && evt.Game.TournamentType == TournamentType.Premium,
                    "is_dms", false
                    });
                }
                else
                {
                    // dms_master_id is the master challenge index written as an invariant-culture
                    // string.
                    TrackEvent("bonus_roll_button", isMarketing: false, parms: new object[] {
                    "action", evt.WasFree ? "use_free" : "use_inventory",
                    "is_tournament", evt.Game != null && !String.IsNullOrEmpty(evt.Game.TournamentId),
                    "is_premium_tournament", evt.Game != null && !String.IsNullOrEmpty(evt.Game.TournamentId) && evt.Game.TournamentType == TournamentType.Premium,
                    "is_dms", true,
                    "dms_tier", evt.Tower.Status.TierIndex,
                    "dms_level", evt.Tower.Status.MasterChallengeIndex,
                    "dms_tower_id", evt.Tower.Tower.Id,
                    "dms_master_id", evt.Tower.Status.MasterChallengeIndex.ToString(CultureInfo.InvariantCulture)
                    });
                }
            });

            DomainEvents.RegisterDomainEventHandler<GamesListUpdatedEvent>((evt) =>
            {
                TrackEvent("games_list_updated", isMarketing: false, parms: new object[] {
                    "pvp_your_turn", evt.NumPvPYourTurnGames,
                    "pvp_their_turn", evt.NumPvPTheirTurnGames,
                    "tournament_your_turn", evt.NumTournamentYourTurnGames
                });
            });

            DomainEvents.RegisterDomainEventHandler<FtueLessonPresentedEvent>((evt) =>
            {
                // screen_trigger is the enum name lowercased with invariant culture, and
                // fte_complete is the inverse of WasSkipped.
                TrackEvent("dynamic_fte_flow", isMarketing: false, parms: new object[] {
                    "lesson_id", evt.Lesson.Id,
                    "screen_trigger", evt.Lesson.ScreenTrigger.ToString().ToLower(CultureInfo.InvariantCulture),
                    "step", evt.CurrentStep,
                    "fte_complete", !evt.WasSkipped
                });
            });

            // Mirrors the BonusRoll and DiamondDice quantities into profile properties on each
            // inventory change; it does nothing while the inventory is null.
            DomainEvents.RegisterDomainEventHandler<TorneVik.Client.Services.InventoryUpdatedEvent>((evt) =>
            {
                InventoryService inventoryService = CommonServiceFactory.GetService<InventoryService>();
                if (inventoryService.Inventory != null)
                {
                    CymetecPlatform.Instance.SetProfileCustomProperty("bonus_roll_balance", inventoryService.Inventory.GetQuantity("BonusRoll"), true);
                    CymetecPlatform.Instance.SetProfileCustomProperty("diamond_balance", inventoryService.Inventory.GetQuantity("DiamondDice"), true);
                }
            });

            DomainEvents.RegisterDomainEventHandler<RivalryStatsOpenedEvent>((evt) =>
            {
                TrackEvent("rivalry_stats_screen", isMarketing: false, parms: new object[] {
                    "action", evt.IsOpen ? "open" : "close"
                });
            });

            DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>((evt) =>
            {
                SetProfileProperty("fb_connected", true, isMarketing: true);
            });

            DomainEvents.RegisterDomainEventHandler<FacebookCanceledEvent>((evt) =>
            {
                TrackEvent("facebook_upsale_prompt", isMarketing: true);
            });

            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt) =>
            {
                // Tracked only when the login carried Facebook connect incentives and the user is
                // connected at that moment.
                if (evt.FacebookConnectIncentives != null && CommonServiceFactory.GetService<FacebookManager>().IsConnected)
                {
                    TrackEvent("facebook_connected_rewards_received", isMarketing: true);
                }
            });

            DomainEvents.RegisterDomainEventHandler<StoreShownEvent>((evt) =>
            {
                TrackEvent("store_shown", isMarketing: false, parms: new object[] {
                    "context", evt.Storefront
                });
            });

            DomainEvents.RegisterDomainEventHandler<UserPromisedToApprovePushEvent>((evt) =>
            {
                TrackEvent("request_push_permission", isMarketing: false, parms: new object[] {
                    "user_promises_access", evt.DidAccept,
                    "context", GetPushContextName(evt.Context)
                });
            });

            DomainEvents.RegisterDomainEventHandler<TournamentLobbyShownEvent>((evt) =>
            {
                TrackEvent("tournament_lobby_shown", isMarketing: false, parms: new object[] {
                    "context", evt.Context
                });
            });

            DomainEvents.RegisterDomainEventHandler<VanityItemEquippedEvent>((evt) =>
            {
                string domain = evt.VanityDomain;
                // Drops one trailing "s" so that plural domain names become singular, for example
                // "skins" becomes "skin"; a null domain is sent as null.
                if (domain != null && domain.EndsWith("s"))
                {
                    domain = domain.Substring(0, domain.Length - 1);
                }
                TrackEvent("vanity_item_equipped", isMarketing: false, parms: new object[] {
                    "commodity_key", evt.CommodityKey,
                    "collection_size", evt.CollectionSize,
                    "is_standard", evt.IsStandard,
                    "vanity_equip_domain", domain
                });
            });

            DomainEvents.RegisterDomainEventHandler<EndOfTurnoverlayShownEvent>((evt) =>
            {
                TrackEvent("end_of_turn_overlay", isMarketing: false, parms: new object[] {
                    "action", GetEndOfTurnActionName(evt.Action),
                    "turns_waiting_on_me", evt.NumTurnsWaitingOnMe,
                });
            });

            DomainEvents.RegisterDomainEventHandler<WeeklyChallengeRewardReceivedEvent>((evt) =>
            {
                // No transaction is recorded when there is no prize box. Otherwise the box id is
                // logged with quantity 1 and the reward tier as an extra name/value pair.
                if (evt.PrizeBox != null)
                {
                    CymetecPlatform.Instance.TrackGameTransaction(
                        "game_transaction_item",
                        evt.Context,
                        string.Empty,
                        evt.PrizeBox.Id,
                        1,
                        "tier", evt.RewardTier);
                }

            });

            DomainEvents.RegisterDomainEventHandler<WeeklyChallengeGoalEarnedEvent>((evt) =>
            {
                CymetecPlatform.Instance.TrackGameTransaction(
                    "game_transaction_item",
                    evt.Context,
                    string.Empty,
                    evt.FeaturedItemCommodityKey,
                    1,
                    "tier", evt.RewardTier);

            });

            // Unlike the two weekly challenge handlers, this one passes the event's own quantity
            // and no tier pair.
            DomainEvents.RegisterDomainEventHandler<DuplicateDiceGiftEvent>((evt) =>
            {
                CymetecPlatform.Instance.TrackGameTransaction(
                "game_transaction_item",
                transactionDescription: evt.Context,
                transactionId: string.Empty,
                itemId: evt.DuplicateDiceItem,
                quanity: evt.Quantity);

            });
        }

        
        /// <summary>
        /// Maps each end-of-turn action to its snake_case event value; any action without a case
        /// yields "unknown".
        /// </summary>
        string GetEndOfTurnActionName(EndOfTurnoverlayShownEvent.EndOfTurnAction action)
        {
            string actionName = "unknown";
            switch (action)
            {
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.AidInbox:
                    actionName = "aid_inbox";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.BuddyList:
                    actionName = "buddy_list";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.Challenge:
                    actionName = "challenge";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.EnterTournament:
                    actionName = "enter_tournament";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.NewGameMenu:
                    actionName = "new_game_menu";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.Nudge:
                    actionName = "nudge";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.PlayPvpTurn:
                    actionName = "play_pvp_turn";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.PlaySinglePlayerTurn:
                    actionName = "play_single_player_turn";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.PlayTournamentTurn:
                    actionName = "play_tournament_turn";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.Rematch:
                    actionName = "rematch";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.SmartMatch:
                    actionName = "smart_match";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.StartSinglePlayer:
                    actionName = "start_single_player";
                    break;
                case EndOfTurnoverlayShownEvent.EndOfTurnAction.Store:
                    actionName = "store";
                    break;
            }
            return actionName;
        }
        
        /// <summary>
        /// Three triggers have names of their own, and every other trigger value is reported as
        /// "first_tournament_entry".
        /// </summary>
        string GetPushContextName(PushPromptTrigger trigger)
        {
            if (trigger == PushPromptTrigger.AfterPurchase)
            {
                return "first_purchase";
            }
            else if (trigger == PushPromptTrigger.FirstTurnPlayed)
            {
                return "first_turn";
            }
            else if (trigger == PushPromptTrigger.FirstGameCompleted)
            {
                return "first_win";
            }

            // All other usages...
            return "first_tournament_entry";
        }

        /// <summary>
        /// Polls once per frame until the platform has a device token, then hands it to
        /// TorneVikServices.
        /// </summary>
        IEnumerator LogDeviceToken()
        {
            while (string.IsNullOrEmpty(CymetecPlatform.Instance.DeviceToken))
            {
                yield return null;
            }

            // Also need to pass the device token on to the [legacy] TorneVik object...
            TorneVikServices.SetTitanToken(CymetecPlatform.Instance.DeviceToken);
            Debug.Log("Titan Token: " + CymetecPlatform.Instance.DeviceToken);
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and with false when it
        /// returns.
        /// </summary>
        void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                Bugsnag.LeaveBreadcrumb("App paused");
                _whenAppClosed = DateTime.Now;
            }
            else
            {
                // Make sure we cannot accidentally spam sessions -- only mark a new session if we really think we've been closed for some time.
                if (Application.isPlaying && _whenAppClosed.HasValue)
                {
                    // Resumes under 90 seconds send nothing. For example, a 60 s pause is ignored,
                    // while a 120 s pause sends a new app open plus app_active. The stored pause
                    // time is kept until the next pause overwrites it.
                    if (DateTime.Now.Subtract(_whenAppClosed.Value).TotalSeconds >= 90)
                    {
                        Bugsnag.LeaveBreadcrumb("App unpaused");
                        CymetecPlatform.Instance.TrackAppOpen();
                        TrackEvent("app_active", isMarketing: true);
                    }
                }
            }
        }

        /// <summary>
        /// parms must alternate string names and values with an even count, because an odd count
        /// makes parms[i + 1] run past the end. For example, ("level_up", true, "level_reached", 5)
        /// sends {level_reached: 5}, and a repeated name keeps its last value.
        /// </summary>
        public void TrackEvent(string name, bool isMarketing, params object[] parms)
        {
            if (parms != null && parms.Length > 0)
            {
                // Clearing first stops pairs from the previous event leaking into this one, since
                // the dictionary is shared across calls.
                _eventParms.Clear();
                for (int i = 0; i < parms.Length; i += 2)
                {
                    _eventParms[(string)parms[i]] = parms[i + 1];
                }
                CymetecPlatform.Instance.TrackCustomEvent(name, _eventParms, trackMarketing: isMarketing);
            }
            else
            {
                CymetecPlatform.Instance.TrackCustomEvent(name, _emptyEventParms, trackMarketing: isMarketing);
            }
        }

        /// <summary>
        /// Always sets the property on the platform profile; marketing properties are also copied
        /// to the experiments service profile.
        /// </summary>
        public void SetProfileProperty(string name, object val, bool isMarketing)
        {
            CymetecPlatform.Instance.SetProfileCustomProperty(name, val, false);
            if (isMarketing)
            {
                CymetecPlatform.Instance.experimentsService.SetProfileCustom(name, val);
            }
        }


        /// <summary>
        /// Exposed as the "flushevents" console command, which sends queued events at once.
        /// </summary>
        [CommandHandler(Name = "flushevents", Description = "Immediately flush all Titan events")]
        public void FlushEvents()
        {
            AnalyticsService.Instance.Flush();
            Debug.Log("Events flushed");
        }
    }
}
