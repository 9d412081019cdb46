/*
 * Checks two network paths for the logged-in test user: fetching the games list with an empty
 * version list, and downloading a game with id "1", which must fail with the EntityNotFound error.
 * It first waits for services to initialize, logs in only if no user is logged in, and waits until
 * the authentication manager is ready to play. Each request's callback clears isRequesting, and
 * the coroutine polls that flag once per frame before moving on, so the two requests run one after
 * the other.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;

public class GamesTests : MonoBehaviour
{
	IEnumerator Start()
	{
		// Wait a frame to let everything initialize
		yield return null;
		
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);
		
		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn)
		{
			yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		}
		
		var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
		
		var isRequesting = true;
		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetGames(new List<GameVersionDto>(), response =>
		{
			if (response.Error != null)
			{
				IntegrationTest.Fail("Error getting games list from API: " + response.Error);
			}
			else if (response.Data == null)
			{
				Debug.Log("Got response with null data");
			}
			else
			{
				Debug.Log("Got response " + response.Data);
			}

			isRequesting = false;
		});
		NetworkService.QueueNetworkRequest(request);
		
		while (isRequesting)
		{
			yield return null;
		}
		
		isRequesting = true;
		CommonServiceFactory.GetService<GamesManager>().DownloadGame("1", delegate(TorneVik.Common.Error error, Game game)
		                                                             {
			isRequesting = false;		
			// Game isn't possible to load from the server - 1 is too small and invalid
			if (error == null || error.ErrorCode != Errors.General.EntityNotFound.ErrorCode)
			{
				IntegrationTest.Fail("Should have successfully received a response and it should have indicated that the game couldn't be found");
			}
		});
		while (isRequesting)
		{
			yield return null;
		}
		
		IntegrationTest.Pass();
	}
}
