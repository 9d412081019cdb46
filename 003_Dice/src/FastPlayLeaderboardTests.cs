/*
 * Logs in as the unit tester, then builds a leaderboard entries request through
 * DiceNetworkRequestFactory and queues it on NetworkService. The coroutine ends after queueing,
 * and the callback decides the result, passing only when the response has no Error and non-null
 * Data.
 */
using System.Collections;
using Dice.Client.Modules.Networking;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class FastPlayLeaderboardTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		yield return null;
		yield return StartCoroutine (TestAuthentication.LoginAsUnitTester ());

		FastPlayManager fpManager = CommonServiceFactory.GetService<FastPlayManager>();

		while (fpManager == null) {
			yield return null;
		}

		NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayLeaderboardEntries(
			"e1752137-2731-49c1-b980-b8d1bf07b73c",
			1, 10,
			(response) => {
				if (response.Error == null && response.Data != null) {
					IntegrationTest.Pass();
				} else {
					IntegrationTest.Fail();
				}
			}
		);

		NetworkService.QueueNetworkRequest (request);
	}
}
