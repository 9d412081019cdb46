/*
 * Logs in as the unit tester, requests unclaimed rewards through the network service and waits for
 * the callback, then binds the first reward to a new reward cell view model. An API error fails
 * the test, while null data or a null reward list leaves the list empty. In that case a blank
 * entry is added, so SetData always receives an entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dice.Client.Modules.Networking;
using TorneVik.Common;
using TorneVik.Client.Services;

public class RewardsTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;

		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		List<RewardInboxEntryModel> rewards = new List<RewardInboxEntryModel>();
		var isRequesting = true;
		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetUnclaimedRewards("1", rewardResponse =>
		{
			if (rewardResponse.Error != null)
			{
				IntegrationTest.Fail("Error getting unclaimed rewards list from API: " + rewardResponse.Error);
			}
			else if (rewardResponse.Data == null)
			{
				Debug.Log("Got response with null data");
			}
			else
			{
				if (rewardResponse.Data.UnclaimedRewards != null)
				{
					rewards = new List<RewardInboxEntryModel>(rewardResponse.Data.UnclaimedRewards);
				}
				Debug.Log("Got response " + rewardResponse.Data);
			}
			// Cleared on every path, errors included, so the wait loop below ends once a response
			// arrives.
			isRequesting = false;
		});
		NetworkService.QueueNetworkRequest(request);

		while (isRequesting)
			yield return null;

		var go = new GameObject();
		go.name = "RewardsViewModelTestObject";
		var rewardsVM = go.AddComponent<RewardCellViewModel>();

		// Force an empty reward to be added to the list if one isn't already present
		if (rewards.Count == 0)
		{
			rewards.Add(new RewardInboxEntryModel());
		}
		rewardsVM.SetData(rewards[0]);

		IntegrationTest.Pass();
	}
}
