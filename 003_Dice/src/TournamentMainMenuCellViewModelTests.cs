/*
 * Builds a bare TournamentMainMenuCellViewModel on a new GameObject without giving it any
 * tournament data, and checks that its three text properties equal string.Empty and its two image
 * properties are null. It then calls OpenTournament on that empty cell and reports a pass once the
 * checks are done.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Integration tests to assess the appearance of an empty tournament main menu cell.
/// </summary>
public class TournamentMainMenuCellViewModelTests : MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        // Yields once, so the test body runs on the frame after Start begins.
        yield return null;
        GameObject go = new GameObject("TestTournamentMainMenuCell", new System.Type[]
        {
            typeof(TournamentMainMenuCellViewModel)
        });
        // The GameObject constructor's type array already attached the component, so GetComponent
        // finds it without AddComponent.
        TournamentMainMenuCellViewModel tournamentMainMenuCellVm = go.GetComponent<TournamentMainMenuCellViewModel>();
        CheckEmptyViewModel(tournamentMainMenuCellVm);
        IntegrationTest.Pass();
    }
    
    /// <summary>
    /// Checks the empty view model.
    /// </summary>
    /// <param name="tournamentMainMenuCellVm">TournamentMainMenuCellViewModel.</param>
    private void CheckEmptyViewModel(TournamentMainMenuCellViewModel tournamentMainMenuCellVm)
    {
        IntegrationTest.Assert(tournamentMainMenuCellVm.TournamentName == string.Empty, "Empty tournament main menu cell should have empty tournament name text");
        IntegrationTest.Assert(tournamentMainMenuCellVm.SubText == string.Empty, "Empty tournament main menu cell should have empty sub text");
        IntegrationTest.Assert(tournamentMainMenuCellVm.TimeRemaining == string.Empty, "Empty tournament main menu cell should have empty time remaining text");
        IntegrationTest.Assert(tournamentMainMenuCellVm.SideImage == null, "Empty tournament main menu cell should have null texture");
        IntegrationTest.Assert(tournamentMainMenuCellVm.TournamentAvatar == null, "Empty tournament main menu cell should have null texture");
        // Called while no tournament is set. Pass is reached afterwards only if this call returns
        // without throwing.
        tournamentMainMenuCellVm.OpenTournament();
    }
}
