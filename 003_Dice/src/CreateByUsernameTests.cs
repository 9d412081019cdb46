/*
 * Integration test that drives SearchBuddyUsernameViewModel through creating a game by username.
 * After logging in as the unit tester, it checks that the view model starts with no username and
 * no search running. It then sets the username "7of9", pushes the view model onto the root view
 * stack and calls CreateGame. Finally it waits for CreatedGame to be filled and checks that the
 * second player's display name equals the searched username.
 */
using UnityEngine;
using System.Collections;
using Dice.Client;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;

public class CreateByUsernameTests : MonoBehaviour
{
	/// <summary>
	/// Assigned in the inspector; Start activates its GameObject before any property is read.
	/// </summary>
	[SerializeField]
	private SearchBuddyUsernameViewModel _searchBuddyUsernameViewModel;

	private IEnumerator Start()
	{
		// Need to let RentaFen take care of destroying its views and view models (Should they be instanced) from previous tests.
		yield return null;

		_searchBuddyUsernameViewModel.gameObject.SetActive(true);

		yield return null;

		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		IntegrationTest.Assert(!_searchBuddyUsernameViewModel.HasUsernameToSearchFor, "ViewModel should indicate no username has been provided yet");
		IntegrationTest.Assert(!_searchBuddyUsernameViewModel.IsSearching, "ViewModel should indicate that a search has not yet begun");

		_searchBuddyUsernameViewModel.UsernameToSearchFor = "7of9";
		IntegrationTest.Assert(_searchBuddyUsernameViewModel.HasUsernameToSearchFor, "ViewModel should indicate that a search can now be performed");

		CommonServiceFactory.GetService<RootViewStack>().Push(_searchBuddyUsernameViewModel, false, true);

		_searchBuddyUsernameViewModel.CreateGame();
		IntegrationTest.Assert(_searchBuddyUsernameViewModel.IsSearching, "ViewModel should indicate that a search has begun");

		// There is no timeout here; the test waits until the view model reports a created game.
		yield return new WaitWhile(() => _searchBuddyUsernameViewModel.CreatedGame == null);

		IntegrationTest.Assert(_searchBuddyUsernameViewModel.CreatedGame.Player2 != null, "Should have created a new game against 7of9");
		IntegrationTest.Assert(_searchBuddyUsernameViewModel.CreatedGame.Player2.DisplayName == "7of9", "Should have created a new game against 7of9");

		yield return null;

		IntegrationTest.Pass();
	}
}
