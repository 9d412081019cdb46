using UnityEngine;
using System.Collections;
using Dice.Client;
using RentaFen;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;

public class CreateRandomGameTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Need to let RentaFen take care of destroying its views and view models (Should they be instanced) from previous tests.
		yield return null;

		// Need to let services initialize for any background worker
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);

		// Login is skipped when an earlier test left the user logged in.
		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn)
		{
			yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		}

		// Create a new ViewModel, as if it were placed on an object in the graph
		var go = new GameObject("CreateRandomGameTestsViewModels", typeof(CreateGameViewModel));
		var vm = go.GetComponent<CreateGameViewModel>();
		IntegrationTest.Assert(!vm.IsSearching, "ViewModel should indicate that a search has not yet begun");

		// Test creating a new game against 7of9
		vm.PlayWithNewBuddy();
		IntegrationTest.Assert(vm.IsSearching, "ViewModel should indicate that a search has begun");
		while (vm.CreatedGame == null)
		{
			yield return null;
		}

		IntegrationTest.Assert(vm.CreatedGame.Player2 != null, "Should have created a new game against 7of9");

		// Clean up the view model we played with
		Destroy(go);

		yield return null;

		IntegrationTest.Pass();
	}
}
