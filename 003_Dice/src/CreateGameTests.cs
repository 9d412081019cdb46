/*
 * Integration test that logs in as the unit tester, queues a CreateRandomGame request and polls
 * until its callback runs. An error in the response fails the test, while null or present data is
 * only logged. In every branch the callback clears isRequesting, so the test then passes.
 */
using UnityEngine;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Networking;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class CreateGameTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;

		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		var isRequesting = true;
		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
			.CreateRandomGame(StartContext.Block, true, false, response =>
				{
					if (response.Error != null)
					{
						IntegrationTest.Fail("Error creating game from API: " + response.Error);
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

		IntegrationTest.Pass();
	}
}
