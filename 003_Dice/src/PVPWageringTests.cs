/*
 * Runs as a Unity integration test that drives the PvP wagering flow against the server through
 * coroutines. Start runs the steps in order, and each step waits on its own request callback. The
 * tier config fills _tiers. The buddies step takes the first tier into _wageringTier and fills
 * _buddies. The game step reads both to pick an opponent and create a wager game. Then, whatever
 * the feature flag, the stats header case logs in, forces the feature on and checks that the
 * header raises its wagering property with zero buddies and then with one. Error callbacks fail
 * the test, and Start ends with Pass.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;
using Dice.Client.Modules.Networking;
using TorneVik.Dice.Common;
using System.Collections.Generic;
using System.Reflection;
using TorneVik.Client.Services;
using Dice.Client.Modules.Economy;
using Dice.Client;

public class PVPWageringTests : MonoBehaviour
{
    /// <summary>
    /// Set by GetWageringConfigs only when a response carries a non-null tier list, so a later call
    /// that gets a null list leaves the earlier value in place.
    /// </summary>
    private System.Collections.Generic.List<PvPWageringTierDto> _tiers;
    /// <summary>
    /// Holds the buddies returned for _wageringTier. It stays null when the buddies call is skipped
    /// or gets no data, and CreateWageringGame checks for that before picking an opponent.
    /// </summary>
    private System.Collections.Generic.List<PvPWageringBuddy> _buddies;
    /// <summary>
    /// GetWageringBuddies sets this to the first entry of _tiers; while it is null,
    /// CreateWageringGame only logs and creates no game.
    /// </summary>
    private PvPWageringTierDto _wageringTier;

    /// <summary>
    /// The accounts InitializePlayers walks through; each entry with a non-empty email and password
    /// is registered as a new user.
    /// </summary>
    private List<PlayerInfo> _players = new List<PlayerInfo>();

    private static readonly int TARGET_XP = 40000;
    private static readonly int TARGET_BONUS_ROLLS = 100;

    private enum PlayerId
    {
        DefaultUnitTestPlayer,
        PvPWageringPlayer1
    }

    /// <summary>
    /// Holds the test account settings for one PlayerId. The default player keeps empty
    /// credentials, which InitializePlayers takes as "do not register", and every other id gets a
    /// fresh address, so each run registers a new account.
    /// </summary>
    private struct PlayerInfo
    {
        public PlayerId playerId;
        public string testAccountEmail;
        public string testAccountPassword;

        public PlayerInfo (PlayerId playerId)
        {
            this.playerId = playerId;
            switch (playerId) {
                case PlayerId.DefaultUnitTestPlayer:
                testAccountEmail = string.Empty;
                testAccountPassword = string.Empty;
                break;
                default:
                // The "N" format gives 32 hex digits with no hyphens, so each constructed
                // PlayerInfo gets a distinct address.
                testAccountEmail = "ut"+System.Guid.NewGuid().ToString("N")+"@unittests.example";
                testAccountPassword = "unittester";
                break;
            }
        }
    }

    // Use this for initialization
    IEnumerator Start ()
    {
        // Wait for other tests to complete
        yield return null;

        // When the feature flag is off, the steps of the wagering flow are skipped and the test still
        // passes; the stats header case below turns the feature on itself.
        if (Singleton<FeatureService>.Instance.HasFeature("PvPWagering"))
        {
            // Order matters here, because each step reads the fields the step before it set.
            yield return StartCoroutine(InitializePlayers());

            yield return StartCoroutine(GetWageringConfigs());

            yield return StartCoroutine(GetWageringBuddies());

            yield return StartCoroutine(CreateWageringGame());
        }
        else
        {
            Debug.Log("Skipping PvP Wagering integration tests because the feature is disabled.");
        }

        yield return StartCoroutine(StatsHeaderWithoutOpponent());

        IntegrationTest.Pass();
    }

    /// <summary>
    /// With wagering on, the stats header given no opponent, with no last opponent recorded, still
    /// raises its wagering properties once the buddies arrive: first with no buddies, then with one.
    /// </summary>
    IEnumerator StatsHeaderWithoutOpponent()
    {
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
        // The boot made its managers before the features were known: the wagering one is left out
        // and the buddies one unregistered, so both are set up here with the server's tiers.
        Singleton<FeatureService>.Instance.SetFeature("PvPWagering");
        yield return StartCoroutine(GetWageringConfigs());
        // FindObjectOfType returns a SelectBuddiesChallengeManager already active in the scene, so
        // one has to be loaded before this line runs.
        CommonServiceFactory.Register(FindObjectOfType<SelectBuddiesChallengeManager>());
        var wageringManager = new GameObject("PVPWageringManager").AddComponent<PVPWageringManager>();
        // The manager's _tiers field is private, so it is written by reflection; if that field is
        // renamed, GetField returns null and SetValue throws a NullReferenceException.
        typeof(PVPWageringManager).GetField("_tiers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wageringManager, _tiers);

        yield return StartCoroutine(StatsHeaderRaisesWageringProperties("no buddies"));

        // A game with the seed player 7of9 makes that player a wagering buddy.
        bool isRequesting = true;
        // The callback clears isRequesting whatever the response holds, so the wait below ends
        // even when the game request fails.
        NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame("7of9", StartContext.Standard, false, response => isRequesting = false));
        yield return new WaitWhile(() => isRequesting);

        yield return StartCoroutine(StatsHeaderRaisesWageringProperties("a buddy"));
    }

    /// <summary>
    /// Builds a new stats header with its stats settings on and waits up to 10 real seconds for a
    /// change to WageringEnterLobbyText. The buddies argument only names the case in the failure
    /// message.
    /// </summary>
    IEnumerator StatsHeaderRaisesWageringProperties(string buddies)
    {
        // Clearing the last opponent first means the header is created in its no-opponent state.
        CommonServiceFactory.GetService<PlayerInfoManager>().LastOpponentAdded = null;
        var header = new GameObject("StatsHeader").AddComponent<StatsHeaderViewModel>();
        header.SetStatsSettings(true);
        bool raised = false;
        // The flag is OR-ed, so once that property has been seen, later changes to other
        // properties cannot clear it again.
        header.AddOnPropertyChangedListener((propertyName, value) => raised |= propertyName == "WageringEnterLobbyText");
        // realtimeSinceStartup is not scaled by Time.timeScale, so the limit holds even while the
        // game is paused; the wait ends at the first of a raise or the deadline.
        float giveUpAt = Time.realtimeSinceStartup + 10;
        yield return new WaitWhile(() => !raised && Time.realtimeSinceStartup < giveUpAt);
        IntegrationTest.Assert(raised, "With " + buddies + ", the stats header with no opponent never raised its wagering properties");
    }

    /// <summary>
    /// For each player with credentials, registers a fresh account, tops up its bonus rolls where
    /// the player id calls for it, and logs it out again before moving on.
    /// </summary>
    IEnumerator InitializePlayers()
    {
        foreach (PlayerInfo playerInfo in _players)
        {
            // A session held by any user other than the default unit tester is ended first, so
            // registration does not run on top of another test account.
            if (UserService.Instance.IsLoggedIn && UserService.Instance.User.Id != TestAuthentication.DefaultUserId)
                UserService.Instance.Logout();

            if (playerInfo.testAccountEmail != string.Empty && playerInfo.testAccountPassword != string.Empty)
            {
                //Prepare to purchase gold
                string adjustGoldSource = "UnitTests";
                int adjustGoldAmount = 999;
                bool adjustGoldInFlight = true;

                // Device id and token are new random values for each registration.
                string registrationDeviceId = System.Guid.NewGuid().ToString("N");
                string registrationDeviceToken = System.Guid.NewGuid().ToString("N") + "=";

                bool isRequesting = true;
                NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateRegisterRequest(
                playerInfo.testAccountEmail, playerInfo.testAccountPassword, string.Empty, "PVPWagering",
                    registrationDeviceId, registrationDeviceToken, string.Empty, (loginResponse) =>
                    {
                        if (loginResponse.Error != null)
                        {
                            IntegrationTest.Fail("Error setting session from registration response.");
                        }
                        // On success CreateRegisterRequest has already made the new user the
                        // session's user.
                        // Cleared even on error so the wait below never hangs; the Fail call is
                        // what records the problem.
                        isRequesting = false;
                    });

                NetworkService.QueueNetworkRequest(request);

                yield return new WaitWhile(() => isRequesting);

                // Gold is only adjusted after the purchase manager is ready (it gives up on the
                // store after its own time-out) and the new user's inventory has loaded.
                yield return new WaitWhile(() => !CommonServiceFactory.GetService<InAppPurchaseManager>().IsInitialized);
                yield return new WaitWhile(() => !CommonServiceFactory.GetService<InventoryManager>().IsLoaded);
                // The adjustment is a delta from the starting balance, e.g. with a starting
                // balance of 500 this adds 499 to reach 999. The wagers are placed in bonus rolls.
                int adjustGoldDiff = adjustGoldAmount - CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity("BonusRoll");
                // With nothing to adjust no request is sent, so there is nothing to wait for.
                adjustGoldInFlight = adjustGoldDiff != 0;

                // Only PvPWageringPlayer1 gets an adjustment; any other id matches no case, so no
                // adjust request is sent for it and nothing is awaited.
                switch ((PlayerId)playerInfo.playerId)
                {
                    case PlayerId.PvPWageringPlayer1:
                        NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().AdjustInventory(
                        "BonusRoll",
                        adjustGoldDiff,
                        null,
                        null,
                        (error) =>
                        {
                            if (error != null)
                            {
                                IntegrationTest.Fail("Error adjusting {0}: {1}".Fmt(adjustGoldSource, error));
                            }
                            adjustGoldInFlight = false;
                        }, adjustGoldSource));

                        // Ends once the adjust callback clears the flag, or at once if
                        // adjustGoldInFlight was already false.
                        yield return new WaitWhile(()=>adjustGoldInFlight);
                        break;
                }

                // Ends the new account's session before the next player registers.
                if (UserService.Instance.IsLoggedIn && UserService.Instance.User.Id != TestAuthentication.DefaultUserId)
                    UserService.Instance.Logout();

            }
        }

        yield return null;
    }

    /// <summary>
    /// Fetches the wagering config and keeps its tier list in _tiers. The callback clears
    /// isRequesting on every path, so the final wait also ends on an error or on empty data.
    /// </summary>
    IEnumerator GetWageringConfigs()
    {
        NetworkRequest request = null;

        bool isRequesting = true;

        request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetWageringConfig(configResponse =>
        {
            if (configResponse.Error != null)
            {
                IntegrationTest.Fail("Error getting wagering config from API: {0}".Fmt(configResponse.Error));
            }
            else
            {
                if (configResponse.Data == null)
                {
                    Debug.Log("Got response with null data.");
                }
                else
                {
                    Debug.Log("Got response {0}".Fmt(configResponse.Data));

                    if (configResponse.Data.Tiers != null)
                    {
                        _tiers = configResponse.Data.Tiers;

                        if(_tiers.Count == 0)
                        {
                            Debug.Log("Tier list is empty!");
                        }
                        else
                        {
                            string tierString = string.Empty;

                            foreach (PvPWageringTierDto tier in _tiers)
                            {
                                // Each tier appends ", (name:key)", so two tiers log as "Tier
                                // count = 2, (name1:key1), (name2:key2)".
                                tierString += string.Format(", ({0}:{1})", tier.TierName, tier.TierKey);
                            }

                            Debug.Log(string.Format("Tier count = {0}{1}", _tiers.Count, tierString));
                        }
                    }
                    else
                    {
                        Debug.Log("Tier list is null!");
                    }
                }
            }

            // Set after all branches, so errors and null data still release the wait below.
            isRequesting = false;

            return;
        });

        NetworkService.QueueNetworkRequest(request);

        yield return new WaitWhile(()=>isRequesting);
    }

    /// <summary>
    /// Asks the server for the buddies of the first tier and keeps them in _buddies. Only that tier
    /// is queried, and it becomes _wageringTier for CreateWageringGame.
    /// </summary>
    IEnumerator GetWageringBuddies()
    {
        bool isRequesting = true;

        // With no request queued, the else branch clears isRequesting so the wait at the end of
        // this method finishes in that case.
        if(!_tiers.NullSafeEmpty())
        {
            _wageringTier = _tiers[0];
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetPvPWageringBuddies(_wageringTier.TierKey, buddiesListResponse =>
                 {
                    if (buddiesListResponse.Error != null)
                    {
                        IntegrationTest.Fail("Error getting buddies from API: {0}".Fmt(buddiesListResponse.Error));
                    }
                    else
                    {
                        if (buddiesListResponse.Data == null)
                        {
                            Debug.Log("Got response with null data");
                        }
                        else
                        {
                            Debug.Log("Got response {0}".Fmt(buddiesListResponse.Data));

                            // This is assigned before the null check, so a response with a null
                            // list sets _buddies back to null.
                            _buddies = buddiesListResponse.Data.Buddies;

                            if(_buddies == null)
                            {
                                Debug.Log("Buddy list is null!");
                            }
                            else
                            {
                                string buddyString = string.Empty;

                                foreach (PvPWageringBuddy buddy in _buddies)
                                {
                                    buddyString += string.Format(", ({0}:{1})", buddy.Id, buddy.DisplayName);
                                }

                                Debug.Log(string.Format("Buddy count = {0}{1}", _buddies.Count, buddyString));
                            }
                        }
                    }

                    isRequesting = false;
             });

            NetworkService.QueueNetworkRequest(request);
        }
        else
        {
            Debug.Log("Missing tiers to get buddies.");
            isRequesting = false;
        }

        yield return new WaitWhile(()=>isRequesting);
    }

    /// <summary>
    /// Creates a wager game in _wageringTier against one buddy, staking the BonusRoll wager that
    /// PvpWageringGameRewards gives for that tier.
    /// </summary>
    IEnumerator CreateWageringGame()
    {
        if ( _wageringTier != null )
        {
            PvPWageringBuddy opponent = null;

            // With no buddies, the default unit tester stands in as the opponent, so a game can
            // still be created.
            if (_buddies.NullSafeEmpty())
            {
                opponent = new PvPWageringBuddy()
                {
                    Id = TestAuthentication.DefaultUserId,
                    DisplayName = "UnitTester"
                };
            }
            else
            {
                // Random.Range with int bounds excludes the upper bound, so with 3 buddies the
                // index is 0, 1 or 2.
                opponent = _buddies[UnityEngine.Random.Range(0, _buddies.Count)];
            }

            string expectedEntryCommodityKey = "BonusRoll";
            bool isRequesting = true;
            // The entry commodity and the wager both use BonusRoll, the same item key
            // InitializePlayers adjusts.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePVPWageringGame(_wageringTier.TierKey,
                expectedEntryCommodityKey, PvpWageringGameRewards.GetWager(_wageringTier, "BonusRoll"), opponent, StartContext.Quickmatch, true, (gameResponse) =>
                {
                    if (gameResponse.Error != null)
                    {
                        IntegrationTest.Fail("Error creating pvp wagering game from API: {0}".Fmt(gameResponse.Error));
                    }
                    else
                    {
                        if (gameResponse.Data == null)
                        {
                            Debug.Log("Got response with null data");
                        }
                        else
                        {
                            Debug.Log("Got response {0}".Fmt(gameResponse.Data));
                        }
                    }

                    // Cleared whatever the response holds, so an error cannot leave the wait below
                    // hanging.
                    isRequesting = false;

                    return;
                });
            NetworkService.QueueNetworkRequest(request);
            yield return new WaitWhile(()=>isRequesting);
        }
        else
        {
            Debug.Log("Wagering game couldn't be created because no tier was found!");
        }
    }
}
