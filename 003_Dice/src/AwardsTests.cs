using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using TorneVik.Client.Services;
using TorneVik.Common;

/// <summary>
/// TEST THE AWARDS PAGE UI OBJECTS
/// </summary>
public class AwardsTests : MonoBehaviour
{
    /// <summary>
    /// MAIN TEST METHOD
    /// </summary>
    IEnumerator Start()
    {
        // Services need a frame to start up before login.
        yield return null;   // Wait a frame.

        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        // Steps run in order: player info must be loaded before the awards view models and manager
        // are tested.
        yield return StartCoroutine(TestPlayerInfoManager());

        yield return StartCoroutine(TestAwardsHeaderViewModel());

        yield return StartCoroutine(TestAwardsCellViewModel());

        yield return StartCoroutine(TestAwardsManager());

        IntegrationTest.Pass();
    }




    //TEST THE PLAYERINFO MANAGER
    private IEnumerator TestPlayerInfoManager()
    {
		//Get our PlayerInfoManager
        PlayerInfoManager playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();

        if (playerInfoManager == null)
            IntegrationTest.Fail("Failed to find the PlayerInfoManager service");

		//Set dummy userInfo
        UserGetResponse userInfo = new UserGetResponse
		{
			DisplayName = "FancyTestName"			
		};
        // Sets a stub user and then waits for IsPlayerLoaded; the loop never times out.
        playerInfoManager.UserInfo = userInfo;

		//Wait until we are caught up with our PlayerInfo loading
		while( !playerInfoManager.IsPlayerLoaded )
		{
			yield return null;
		}
    }


    //TEST THE AWARDSHEADERVIEWMODEL
    private IEnumerator TestAwardsHeaderViewModel()
    {
        GameObject go = new GameObject("TestAwardsHeaderObject");
		AwardsHeaderViewModel awardsHeader = go.AddComponent<AwardsHeaderViewModel>();

		UserAchievementsV4Dto userProgress = new UserAchievementsV4Dto
		{
			Stars = 12345,
			StarsInInventory = 1234
		};
		
		awardsHeader.UserProgress = userProgress;

		// The header is expected not to take its name from the stub user, and not to map Stars
		// directly to CurrentXPToNextLevel.
		IntegrationTest.Assert( awardsHeader.PlayerName != "FancyTestName" );
		IntegrationTest.Assert( awardsHeader.CurrentXPToNextLevel != 12345 );
		// StarsInInventory (1234) is expected to come through as the XP earned this level.
		IntegrationTest.Assert( awardsHeader.TotalXPEarnedThisLevel == 1234 );

		yield return null;
    }


    //TEST THE AWARDSCELLVIEWMODEL
    private IEnumerator TestAwardsCellViewModel()
    {
        GameObject go = new GameObject("TestAwardsCellObject");
        AwardsCellViewModel awardsCell = go.AddComponent<AwardsCellViewModel>();

        AchievementWithProgress achievement = new AchievementWithProgress
        {
            Description = "A fake achievement being made for tests",
            Status = AchievementStatus.Complete
        };
        awardsCell.Achievement = achievement;

        IntegrationTest.Assert(awardsCell.AchievementDescription == "A fake achievement being made for tests");
        IntegrationTest.Assert(awardsCell.Status == AchievementStatus.Complete);

        // An award not yet completed has nothing to claim.
        awardsCell.Achievement = new AchievementWithProgress { Status = AchievementStatus.Incomplete };
        IntegrationTest.Assert(!awardsCell.Claimable, "An Incomplete award is claimable");

        yield return null;
    }


    //TEST THE AWARDSMANAGER
    private IEnumerator TestAwardsManager()
    {
        AwardsManager achievementsManager = CommonServiceFactory.GetService<AwardsManager>();

        if (achievementsManager == null)
            IntegrationTest.Fail("Failed to find the AwardsManager service");

        // The manager fills its lists in the background; PopulateInProgress is polled until it
        // finishes.
        achievementsManager.UpdateAwards(true);

        //Wait until we are not populating anymore
        while (achievementsManager.PopulateInProgress)
        {
            yield return null;
        }

        // The minimum counts depend on the award data on the test server.
        IntegrationTest.Assert(achievementsManager.AllAwards.Count >= 11);
        IntegrationTest.Assert(achievementsManager.MetaAwards.Count >= 4);
        // Loaded awards make the cache not empty, so UserAwards is the loaded user progress.
        IntegrationTest.Assert(!achievementsManager.IsEmpty, "IsEmpty is true with awards loaded");
        // The test account is expected to have no completed awards waiting to be claimed.
        IntegrationTest.Assert(achievementsManager.CountReadyForCompletion() <= 0);

        List<AchievementWithProgress> metaAwards = achievementsManager.MetaAwards;
        if (metaAwards.Count > 0)
        {
            foreach (AchievementWithProgress meta in metaAwards)
            {
                IntegrationTest.Assert(meta.Type == AchievementType.MetaAchievement);
            }
        }

        // A daily goal valid until tomorrow is among the active goals; one that ended yesterday is not.
        var cache = (AchievementGetResponse)typeof(AwardsManager).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(achievementsManager);
        var current = new AchievementWithProgress { Id = 901, Type = AchievementType.Goal, Scope = AchievementScope.Daily, Status = AchievementStatus.Incomplete, Metric = "daily.games", MetricQuantity = 3, ValidTo = NetworkService.ApproximateServerTime.AddDays(1) };
        var ended = new AchievementWithProgress { Id = 902, Type = AchievementType.Goal, Scope = AchievementScope.Daily, Status = AchievementStatus.Incomplete, Metric = "daily.wins", MetricQuantity = 3, ValidTo = NetworkService.ApproximateServerTime.AddDays(-1) };
        cache.Achievements[AchievementScope.Daily] = new Dictionary<AchievementType, List<AchievementWithProgress>> { { AchievementType.Goal, new List<AchievementWithProgress> { current, ended } } };
        yield return StartCoroutine((IEnumerator)typeof(AwardsManager).GetMethod("SetShowableAwards", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(achievementsManager, new object[] { null }));
        IntegrationTest.Assert(achievementsManager.ShowableAwards.Contains(current), "A daily goal valid until tomorrow is not among the active goals");
        IntegrationTest.Assert(!achievementsManager.ShowableAwards.Contains(ended), "A daily goal that ended yesterday is among the active goals");

        // The first check of the day is false and records the day; the next check the same day is true.
        IntegrationTest.Assert(!achievementsManager.HasSeenDailyAchievements(), "Daily achievements count as seen before the first check");
        IntegrationTest.Assert(achievementsManager.HasSeenDailyAchievements(), "Daily achievements not seen after the day's first check");
    }
}
