using System.Collections;
using UnityEngine;

using Dice.Client;
using Dice.Client.Modules.Networking;

using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// TESTING RIVALS.
/// </summary>
public class BuddiesRivalsTests : MonoBehaviour
{
    /// <summary>
    /// Fetches buddies, removes one buddy and fetches rivals, one after another; any server error
    /// fails the test.
    /// </summary>
    IEnumerator Start()
    {
        //Need to wait a frame before getting authenticated
        yield return null;

        //Log in
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        bool waiting = true;
        var diceNetworkFactory = CommonServiceFactory.GetService<DiceNetworkRequestFactory>();

        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.GetBuddies((buddiesResponse) =>
            {
                if (buddiesResponse.Error != null)
                    IntegrationTest.Fail("GetBuddies has failed: " + buddiesResponse.Error.Message);

                waiting = false;
            })
        );
        yield return new WaitWhile(() => waiting);

		waiting = true;
		// Remove failed because it couldn't find any row corresponding to "-1", so I created fake rival #0 from another account in its database
		NetworkService.QueueNetworkRequest(
			diceNetworkFactory.RemoveBuddy("0", (buddiesResponse) => 
		{
			if (buddiesResponse.Error != null)
				IntegrationTest.Fail("Remove Buddy has failed: " + buddiesResponse.Error.Message);

			waiting = false;
		})
		);
		yield return new WaitWhile(() => waiting);

		waiting = true;
		NetworkService.QueueNetworkRequest(
			diceNetworkFactory.GetRivals( (response) => 
		{
			if(response.Error != null)
				IntegrationTest.Fail("GetRivals has failed: " + response.Error.Message);

			waiting = false;
		})
		);
		yield return new WaitWhile(() => waiting);

		IntegrationTest.Pass();
	}
}
