using System.Collections;
using UnityEngine;

/// <summary>
/// Integration tests to assess the appearance of an empty tournament view model.
/// </summary>
public class TournamentViewModelTests : MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        yield return null;
        // The component is attached when the object is created, so the view model starts with no
        // tournament set.
        GameObject go = new GameObject("TestTournament", new System.Type[]
        {
            typeof(TournamentViewModel)
        });
        TournamentViewModel tournamentVm = go.GetComponent<TournamentViewModel>();
        CheckEmptyViewModel(tournamentVm);
        IntegrationTest.Pass();
    }
    
    /// <summary>
    /// Checks the empty view model.
    /// </summary>
    /// <param name="tournamentVm">TournamentViewModel.</param>
    private void CheckEmptyViewModel(TournamentViewModel tournamentVm)
    {
        // Countdown and enter text stay null when empty, while name and score fall back to fixed
        // text.
        IntegrationTest.Assert(tournamentVm.CountdownText == null, "Empty tournament should have null countdown text");
        IntegrationTest.Assert(tournamentVm.TournamentName == "No Current Tournament", "Empty tournament should have TournamentName 'No Current Tournament' but instead has " + tournamentVm.TournamentName);
        IntegrationTest.Assert(tournamentVm.PlayerScore == "Tournament not Entered", "Empty tournament should have localized Tournament not Entered text");
        IntegrationTest.Assert(tournamentVm.EnterTournamentText == null, "Empty tournament should have null Enter Tournament text");
        // Entering and opening leaderboards with no tournament must not throw.
        tournamentVm.EnterTournament();
        tournamentVm.EnterLeaderboards();
    }
}
