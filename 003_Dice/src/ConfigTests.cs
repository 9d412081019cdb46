/*
 * Integration test that asks the server for its settings through the network request factory and
 * queues the request. The callback checks that the response has no error and carries a non-empty
 * settings map that contains "ranked_play_enabled", then sets a local flag. The coroutine polls
 * that flag each frame and passes only after the callback has run.
 */
using UnityEngine;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Networking;
using TorneVik.Client.Services;
using TorneVik.Common;

public class ConfigTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;

		var requestComplete = false;
		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
			.GetSettings(response =>
			{
				IntegrationTest.Assert(response != null, "Should have a non null response");
				IntegrationTest.Assert(response.Error == null, "Response had error: " + response.Error);
				IntegrationTest.Assert(response.Data != null, "Response data was null!");
				IntegrationTest.Assert(response.Data.Settings != null, "Got null settings");
				IntegrationTest.Assert(response.Data.Settings.Count > 0, "Got empty settings");
				IntegrationTest.Assert(response.Data.Settings.ContainsKey("ranked_play_enabled"), "Should have found ranked_play_enabled in config settings");

				requestComplete = true;
			});

		NetworkService.QueueNetworkRequest(request);

		while (!requestComplete)
		{
			yield return null;
		}

		IntegrationTest.Pass();
	}
}
