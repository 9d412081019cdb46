/*
 * Checks that the logged-in test user owns at least one DiamondDice item. It waits for services to
 * initialize, logs in only if needed, and polls InventoryManager.IsLoaded each frame before
 * reading from InventoryService. A missing item and a quantity below 1 fail with different
 * messages.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Economy;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;

public class InventoryTests : MonoBehaviour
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
		
		var inventoryManager = CommonServiceFactory.GetService<InventoryManager>();
		while (!inventoryManager.IsLoaded)
		{
			yield return null;
		}
		var service = CommonServiceFactory.GetService<InventoryService>();
		
		var item = service.Inventory.Get("DiamondDice");
		if (item == null)
		{
			IntegrationTest.Fail("Should have had diamonds in our inventory");
		}
		else if (item.Quantity < 1)
		{
			IntegrationTest.Fail("Should have had at least 1 diamond in our inventory for the test user");
		}
		
		IntegrationTest.Pass();
	}
}
