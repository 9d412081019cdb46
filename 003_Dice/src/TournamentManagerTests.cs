using System;
using System.Collections;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;

/// <summary>
/// Tournament manager tests.
/// </summary>
public class TournamentManagerTests : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        yield return null;

        // The store's first listing request carries the mapping name the experiment variables
        // give (StorefrontTests needs a scene view, so the store is checked here).
        Cymetec.CymetecPlatform.Instance.AddExperimentVariable("StorefrontMapping", "TestMapping");
        string storeMapName = null;
        bool storeRequested = false;
        Action<NetworkRequestStartedEventArgs> onRequest = args =>
        {
            if (args.Request.MethodName == "GET store" && !storeRequested)
            {
                storeRequested = true;
                args.Request.QueryStringParams.TryGetValue("StoreMapName", out storeMapName);
            }
        };
        NetworkService.NetworkRequestStarted += onRequest;
        // Views that show the listings hear when the fetched listings are in.
        bool storefrontsRaised = false;
        ServiceUtility.WaitForService<StorefrontsManager>(sm => sm.OnPropertyChanged += name => storefrontsRaised |= name == StorefrontsManager.StoreFrontProperty);

        // The manager needs a logged-in session, so login finishes before the service is fetched.
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        yield return new UnityEngine.WaitUntil(() => storeRequested);
        NetworkService.NetworkRequestStarted -= onRequest;
        IntegrationTest.Assert(storeMapName == "TestMapping", "The first store request should carry the mapping name but carried " + (storeMapName ?? "none"));
        yield return new UnityEngine.WaitWhile(() => CommonServiceFactory.GetService<StorefrontsManager>().IsUpdatingStoreListings);
        IntegrationTest.Assert(storefrontsRaised, "The store should raise Storefronts once the fetched listings are in");

        TournamentManager tm = CommonServiceFactory.GetService<TournamentManager>();
        
        // Polls once per frame until the manager's update ends, so a stuck update shows up as a
        // test timeout.
        while (tm.isUpdating)
        {
            yield return null;
        }

        // A non-forced update within thirty minutes of the last one keeps the tournaments ready.
        yield return new UnityEngine.WaitWhile(() => !tm.TournamentsReady || tm.isUpdating);
        tm.UpdateTournaments(false);
        IntegrationTest.Assert(tm.TournamentsReady, "A non-forced update within thirty minutes should leave the tournaments ready");

        // A deep link to the free daily while none is listed (the server's only tournament is not a
        // daily) enters nothing and does not throw.
        bool deepLinkFailed = false;
        UnityEngine.Application.LogCallback onLog = (condition, stackTrace, type) => deepLinkFailed |= condition.Contains("DeepLinkRequestedEvent failed");
        UnityEngine.Application.logMessageReceived += onLog;
        DomainEvents.Raise(new DeepLinkRequestedEvent { Uri = new Uri("dice://game/tournament/enter?tournamenttype=1") });
        UnityEngine.Application.logMessageReceived -= onLog;
        IntegrationTest.Assert(tm.GetFreeDaily() == null && !deepLinkFailed, "A free daily deep link with no free daily listed should not throw");

        IntegrationTest.Pass();
        yield return null;
    }
}
