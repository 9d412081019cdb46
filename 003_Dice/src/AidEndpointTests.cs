/*
 * Logs in, then sends five aid requests one after another, each queued only after the previous
 * callback has cleared the shared isRequesting flag. A step fails only when its response carries
 * an error whose code equals PoorFormattedCode; any other error, or none, lets the run go on to
 * the next request and finally to Pass.
 */
using System.Collections;
using UnityEngine;

using Dice.Client;
using Dice.Client.Modules.Networking;
using TorneVik.Common;
using TorneVik.Client.Services;

public class AidEndpointTests : MonoBehaviour
{
    IEnumerator Start()
    {
        //Need to wait a frame before getting authenticated
        yield return null;

        //Log in
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        // Compared against each response's error code; errors with any other code are not checked
        // here, so a request rejected for another reason still lets the step pass.
        int PoorFormattedCode = -14;

        var diceNetworkFactory = CommonServiceFactory.GetService<DiceNetworkRequestFactory>();

        // One flag serves all five steps: it is set true before each queue call and cleared in
        // that step's callback, so a new request is never queued while the previous one is
        // outstanding.
        bool isRequesting = true;
        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.AcceptAid(new string[] { "-1", "-2" }, (gameResponse) =>
            {
                if (gameResponse.Error != null && gameResponse.Error.ErrorCode == PoorFormattedCode)
                    IntegrationTest.Fail("AcceptAid server endpoint is not correct.");

                isRequesting = false;
            })
        );

        yield return new WaitWhile(() => isRequesting);

        isRequesting = true;
        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.GetAidInbox(true, (gameResponse) =>
            {

                if (gameResponse.Error != null && gameResponse.Error.ErrorCode == PoorFormattedCode)
                    IntegrationTest.Fail("GetAidInbox server endpoint is not correct.");

                isRequesting = false;
            })
        );
        yield return new WaitWhile(() => isRequesting);

        isRequesting = true;
        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.GetSuggestedAidReminders((gameResponse) =>
            {

                if (gameResponse.Error != null && gameResponse.Error.ErrorCode == PoorFormattedCode)
                    IntegrationTest.Fail("GetSuggestedAidReminders server endpoint is not correct.");

                isRequesting = false;
            })
        );
        yield return new WaitWhile(() => isRequesting);

        // RequestAid gets an empty array here, unlike the two-element arrays given to AcceptAid
        // and SendAid.
        isRequesting = true;
        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.RequestAid(new string[] {}, "0", (gameResponse) =>
            {

                if (gameResponse.Error != null && gameResponse.Error.ErrorCode == PoorFormattedCode)
                    IntegrationTest.Fail("RequestAid server endpoint is not correct.");

                isRequesting = false;
            })
        );
        yield return new WaitWhile(() => isRequesting);

        isRequesting = true;
        NetworkService.QueueNetworkRequest(
            diceNetworkFactory.SendAid(new string[] { "-1", "-2" }, "-1", (gameResponse) =>
            {
                if (gameResponse.Error != null && gameResponse.Error.ErrorCode == PoorFormattedCode)
                    IntegrationTest.Fail("SendAid server endpoint is not correct.");

                isRequesting = false;
            })
        );

        yield return new WaitWhile(() => isRequesting);

        IntegrationTest.Pass();
    }
}
