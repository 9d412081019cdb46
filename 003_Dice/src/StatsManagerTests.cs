using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.StatsResponseExtensions;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.LocalDtos;

/// <summary>
/// Fetches stats twice, once with the flag set to true and once with it set to false, and checks
/// that each response contains stats and a LastUpdated entry; then that XP data shows as progress
/// through the level.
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

        // XP data for a player at 4,500 XP, between the catalogue's level 5 (4,000 XP) and level 6
        // (5,000 XP), is half way through the level, with 500 XP to go.
        var awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        awardsManager.UpdateAwards(true);
        yield return new WaitWhile(() => awardsManager.LevelAwards.Count == 0);
        var statsViewModel = new GameObject("PlayerStats").AddComponent<PlayerStatsViewModel>();
        yield return null;
        statsViewModel.PlayerXPData = new XP(4500);
        IntegrationTest.Assert(statsViewModel.PlayerXPProgress == 0.5f, "XP progress is " + statsViewModel.PlayerXPProgress + ", not 0.5");
        IntegrationTest.Assert(statsViewModel.XpUntillNextLevel == 500, "XP until next level is " + statsViewModel.XpUntillNextLevel + ", not 500");

        IntegrationTest.Pass();
        yield return null;
    }
}
