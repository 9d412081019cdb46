using System.Collections;
using UnityEngine;

/// <summary>
/// Integration tests to assess the appearance of an empty tournament lobby main menu cell.
/// </summary>
public class TournamentLobbyMainMenuCellViewModelTests : MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        // Waits one frame so the component and the services it reads are started before the view
        // model is built.
        yield return null;
        GameObject go = new GameObject("TestTournamentLobbyMainMenuCell", new System.Type[]
        {
            typeof(TournamentLobbyMainMenuCellViewModel)
        });
        // The component was attached through the GameObject constructor, so GetComponent finds it
        // without an AddComponent call.
        TournamentLobbyMainMenuCellViewModel tournamentLobbyMainMenuCellVm = go.GetComponent<TournamentLobbyMainMenuCellViewModel>();
        CheckEmptyViewModel(tournamentLobbyMainMenuCellVm);
        IntegrationTest.Pass();
    }
    
    /// <summary>
    /// Checks the empty view model.
    /// </summary>
    /// <param name="tournamentLobbyMainMenuCellVm">TournamentLobbyMainMenuCellViewModel.</param>
    private void CheckEmptyViewModel(TournamentLobbyMainMenuCellViewModel tournamentLobbyMainMenuCellVm)
    {
        // With no active season, the cell falls back to fixed generic text instead of empty
        // strings.
        IntegrationTest.Assert(tournamentLobbyMainMenuCellVm.SeasonsTournamentName == "Tournament Lobby", "Inactive season should display generic title tournament lobby");
        IntegrationTest.Assert(tournamentLobbyMainMenuCellVm.SeasonsTournamentSubtitle == "Play Now!", "Inactive season should display play now");
    }
}
