using System.Collections;
using TorneVik.Common;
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
        // The manager needs a logged-in session, so login finishes before the service is fetched.
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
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

        IntegrationTest.Pass();
        yield return null;
    }
}
