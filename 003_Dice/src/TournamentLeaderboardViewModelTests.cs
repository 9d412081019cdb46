/*
 * Checks a freshly added TournamentLeaderboardViewModel with no data: its tournament name must be
 * empty and it must start on the global list.
 */
using System.Collections;
using UnityEngine;

public class TournamentLeaderboardViewModelTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;
        
        var go = new GameObject("TestLeaderboard", typeof(TournamentLeaderboardViewModel));
        var leaderboardVm = go.GetComponent<TournamentLeaderboardViewModel>();
        
        CheckEmptyViewModel(leaderboardVm);

        IntegrationTest.Pass();
    }

    private void CheckEmptyViewModel(TournamentLeaderboardViewModel leaderboardVm)
    {
        // Holds the expected default for IsGlobalList, which is true.
        var isGlobalList = true;
        IntegrationTest.Assert(leaderboardVm.TournamentName == string.Empty, "Empty leaderboard should have null tournament name text");
        IntegrationTest.Assert(leaderboardVm.IsGlobalList == isGlobalList, "Empty leaderboard should have a true value for the global list so it opens onthe buddy list.");
    }
}
