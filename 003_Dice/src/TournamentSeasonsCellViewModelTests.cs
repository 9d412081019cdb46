/*
 * Logs in as the unit tester, loads leaderboard entries from a JSON test data file, and gives the
 * first two entries to two separate SeasonsTournamentLeaderboardCellViewModel components. After a
 * fixed three-second wait it checks each cell's rank, user name, level icon, profile picture,
 * vanity frame and score text against the values expected for that data, then passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// Integration tests to assess the visual appearance when given both unavailable and available leaderboard data.
/// </summary>
public class TournamentSeasonsCellViewModelTests : MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        yield return null;
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        var testEntries = new List<LeaderboardEntry<DiceUserInfo>>();
        var globalEntries = TestData.GetTestObject<List<LeaderboardEntry<DiceUserInfo>>>("TestTournamentSeasonsLeaderboardsGlobal.json");
        // Reports a failure when the test data file could not be loaded into a list.
        if (globalEntries == null)
        {
            IntegrationTest.Fail("Global Entries Data came back null. Check that the Test Data has not been deleted.");
        }
        foreach (var entry in globalEntries)
        {
            testEntries.Add(entry);
        }
        var go = new GameObject("SeasonsLeaderboardEntry1");
        var cell = go.AddComponent<SeasonsTournamentLeaderboardCellViewModel>();
        // Indexes 0 and 1 need the data file to hold at least two entries; the first is expected
        // to show rank 1 and the second rank 2.
        cell.SetData(testEntries[0]);
        var go2 = new GameObject("SeasonsLeaderboardEntry2");
        var cell2 = go2.AddComponent<SeasonsTournamentLeaderboardCellViewModel>();
        cell2.SetData(testEntries[1]);

        // The checks run after a fixed three-second wait rather than on any completion signal from
        // the cells.
        yield return new WaitForSeconds(3);
        IntegrationTest.Assert(cell.RankText == "1", "RankText should have been 1 but was " + cell.RankText);
        IntegrationTest.Assert(cell.UserNameText == "testplayer01", "UserNameText should have been testplayer01 but was " + cell.UserNameText);
        IntegrationTest.Assert(cell.UserLevelIcon.name == "level-badge-bronze-Circle-large@2x", "UserLevelIcon was [" + cell.UserLevelIcon.name + "]");
        IntegrationTest.Assert(cell.UserProfilePicture != null, "UserProfilePicture should not have been null");
        // The first cell accepts either an empty frame name or the default frame, while the second
        // cell's check accepts only the default frame.
        IntegrationTest.Assert(cell.UserVanityFrame.name == string.Empty || cell.UserVanityFrame.name == "vanity-frame-default-xlarge@2x", "UserVanityFrame was wrong");
        // StartsWith accepts any suffix, so score text such as "250" or "25,000" would also pass
        // this check.
        IntegrationTest.Assert(cell.ScoreText.StartsWith("25", System.StringComparison.OrdinalIgnoreCase), "ScoreText should have started with 25 but was " + cell.ScoreText);
        IntegrationTest.Assert(cell2.RankText == "2", "RankText should have been 2 but was " + cell2.RankText);
        IntegrationTest.Assert(cell2.UserNameText == "testplayer02", "UserNamText should have been testplayer02 but was " + cell2.UserNameText);
        IntegrationTest.Assert(cell2.UserLevelIcon.name == "level-badge-bronze-Circle-large@2x", "UserLevelIcon was [" + cell2.UserLevelIcon.name + "]");
        IntegrationTest.Assert(cell2.UserProfilePicture != null, "cell2.UserProfilePicture should not have been null");
        IntegrationTest.Assert(cell2.UserVanityFrame.name == "vanity-frame-default-xlarge@2x", "cell2.UserVanityFrame should have been vanity-frame-default-xlarge@2x but was " + cell2.UserVanityFrame.name);
        IntegrationTest.Assert(cell2.ScoreText.StartsWith("15", System.StringComparison.OrdinalIgnoreCase), "ScoreText should have started with 15 but was " + cell2.ScoreText);

        IntegrationTest.Pass();
    }
}
