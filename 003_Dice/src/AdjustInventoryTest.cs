/*
 * Logs in, waits for the inventory manager to finish loading, then queues one adjustment of one
 * "BonusRoll" and passes once its callback has run, failing first if the callback reports an
 * error.
 */
using Dice.Client.Modules.Economy;
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

/// <summary>
/// GET THE INVENTORY REFRESH
/// </summary>
public class AdjustInventoryTest : MonoBehaviour
{
    IEnumerator Start()
    {
        //Need to wait a frame before getting authenticated
        yield return null;

        //Log in
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        InventoryManager invManager = CommonServiceFactory.GetService<InventoryManager>();

        yield return new WaitWhile(() => !invManager.IsLoaded);



        bool isRequesting = true;

        var request = CommonServiceFactory.GetService<InventoryService>().AdjustInventory("BonusRoll", 1, LedgerEntryType.IncentivizedVideoWatched, ReferenceType.Game, (Error error) =>
        {
            if (error != null)
                IntegrationTest.Fail("Error adjusting inventory: " + error);

            // Cleared whether or not an error came back, so the wait below ends as soon as the
            // callback runs, on failure too.
            isRequesting = false;
        });

        NetworkService.QueueNetworkRequest(request);

        yield return new WaitWhile(() => isRequesting);

        IntegrationTest.Pass();
    }
}
