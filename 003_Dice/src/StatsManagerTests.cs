using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.StatsResponseExtensions;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

/// <summary>
/// Fetches stats twice, once with the flag set to true and once with it set to false, and checks
/// that each response contains stats and a LastUpdated entry.
/// </summary>
public class StatsManagerTests : MonoBehaviour {
    private IEnumerator Start()
    {
        yield return null;
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        var user = CommonServiceFactory.GetService<UserService>().User;
        var userId = user.Id;

        var manager = CommonServiceFactory.GetService<StatsManager>();

        bool isFetching = true;
        
        manager.FetchStatsAndXp(userId, true, response =>
        {
            // The flag is cleared before the asserts so that a failing assertion cannot leave the
            // wait loop spinning.
            isFetching = false;
            IntegrationTest.Assert(response.Stats != null);
            IntegrationTest.Assert(response.StatsStrings.ContainsKey("LastUpdated"));

            var totalGames = response.GetInt("TotalGames");
            
        }, xp => { });
        while (isFetching)
        {
            yield return null;
        }
        
        // The flag has to be reset before the second fetch, or its loop would exit straight away.
        isFetching = true;
        manager.FetchStatsAndXp(userId, false, response =>
        {
            isFetching = false;
            IntegrationTest.Assert(response.Stats != null);
            IntegrationTest.Assert(response.StatsStrings.ContainsKey("LastUpdated"));

            var totalGames = response.GetInt("TotalGames");
            
        }, xp => { });
        while (isFetching)
        {
            yield return null;
        }

        IntegrationTest.Pass();
        yield return null;
    }
}
