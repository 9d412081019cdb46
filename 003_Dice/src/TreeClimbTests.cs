/*
 * Logs in as the unit tester and runs the tree climb network requests one after another. It
 * fetches all trees, fetches one tree by key, reads its acknowledged score, starts a free game and
 * a paid game, claims a fixed reward, fetches the completed reward, and finally checks the
 * TreeClimbManager service. The first response picks the target tree and reward that every later
 * request uses. A shared isRequesting flag is set before each request and cleared in that
 * request's callback, and the WaitWhile after each request holds back the next one until the
 * previous one has answered.
 */
using System;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Networking;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common.TreeClimb;

/// <summary>
/// TreeClimb Manager Tests
/// </summary>
public class TreeClimbTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		// When the TreeClimb feature is off, the test reports a pass.
		if (!Singleton<FeatureService>.Instance.HasFeature("TreeClimb"))
		{
			IntegrationTest.Pass();
		}
        yield return null;
	    yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		
        TreeClimbDto targetTreeClimb = null;
		TreeClimbFixedRewardDto testFixedreward = null;

	    var isRequesting = true;
        NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTreeClimb(response =>
	            {
	                IntegrationTest.Assert(response.Error == null, "GetTreeClimb ->  response.Error != null");
	                IntegrationTest.Assert(response.Data != null, "GetTreeClimb -> response.Data == null");

	                // NullSafeCount treats a null Trees list as a count of zero, so a response
	                // with no trees takes the else branch, which passes.
	                if (response.Data.Trees.NullSafeCount() > 0)
	                {
						// The first tree and its first fixed reward become the targets of every
						// later request.
						targetTreeClimb = response.Data.Trees[0];
		                testFixedreward = response.Data.Trees[0].FixedRewards[0];

		                // Compare returns a positive value when EndDate is later than the
		                // approximate server time, meaning the tree is still running. Only then is
		                // isRequesting cleared so that the sequence goes on. An ended tree reports
		                // a pass instead, and isRequesting stays set.
		                if (DateTime.Compare(targetTreeClimb.EndDate, NetworkService.ApproximateServerTime) > 0)
		                {
			                IntegrationTest.Assert(!string.IsNullOrEmpty(response.Data.Trees[0].Key),
			                    "GetTreeClimb -> response.Data.Trees[0] is null or empty");
			                IntegrationTest.Assert(response.Data.Trees[0].FixedRewards.NullSafeCount() > 0,
				                "GetTreeClimb -> response.Data.Trees[0].FixedRewards is null or empty");
			                isRequesting = false;
		                }
		                else
		                {
			                IntegrationTest.Pass();
		                }
	                }
					else
					{
						IntegrationTest.Pass();
					}  
	            }));

        yield return new WaitWhile(() => isRequesting);

        // Each later step reuses targetTreeClimb.Key from the first response and resets the flag
        // before queuing its request.
        isRequesting = true;
	    NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTreeClimbByKey(targetTreeClimb.Key, response =>
	        {
                IntegrationTest.Assert(response.Error == null, "GetTreeClimbBykey ->  response.Error != null");
                IntegrationTest.Assert(response.Data != null, "GetTreeClimbByKey -> response.Data == null");
		        isRequesting = false;
	        }));

	    yield return new WaitWhile(() => isRequesting);

        isRequesting = true;
	    NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
	            .GetAcknowledgedCurrentScore(targetTreeClimb.Key, response =>
	            {
		            IntegrationTest.Assert(response.Error == null,
			            "GetTreeClimbAcknowledgedCurrentScore ->  response.Error != null");
		            IntegrationTest.Assert(response.Data != null,
			            "GetTreeClimbAcknowledgedCurrentScore -> response.Data == null");
		            isRequesting = false;
	            }));

	    yield return new WaitWhile(() => isRequesting);

	    isRequesting = true;
	    NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
	            .StartTreeClimbGameFree(targetTreeClimb.Key, response =>
	            {
		            IntegrationTest.Assert(response.Error == null, "StartTreeClimbGameFree ->  response.Error != null");
		            IntegrationTest.Assert(response.Data != null, "StartTreeClimbGameFree -> response.Data == null");
		            isRequesting = false;
	            }));

	    yield return new WaitWhile(() => isRequesting);

	    isRequesting = true;
	    NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
	            .StartTreeClimbGamePaid(targetTreeClimb.Key, response =>
	            {
		            IntegrationTest.Assert(response.Error == null, "StartTreeClimbGamePaid ->  response.Error != null");
		            IntegrationTest.Assert(response.Data != null, "StartTreeClimbGamePaid -> response.Data == null");
		            isRequesting = false;
	            }));

	    yield return new WaitWhile(() => isRequesting);

	    isRequesting = true;
	    NetworkService.QueueNetworkRequest(
	        CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
				.ClaimTreeClimbReward(targetTreeClimb.Key, testFixedreward.Key, response =>
	            {
					// Success is expected only when the score from the first response reaches the
					// reward's Score. For example, a CurrentScore of 40 against a Score of 50
					// expects the server to answer with an error.
					if (targetTreeClimb.CurrentScore >= testFixedreward.Score)
					{
						IntegrationTest.Assert(response.Error == null, "ClaimTreeClimbReward -> " + (response.Error != null ? response.Error.Message : string.Empty));
						IntegrationTest.Assert(response.Data != null,
							"ClaimTreeClimbReward -> response.Data == null");
					}
					else
					{
						IntegrationTest.Assert(response.Error != null,
							"ClaimTreeClimbReward ->  error != null with wrong score");
					}
					
		            isRequesting = false;
	            }));

	    yield return new WaitWhile(() => isRequesting);

	    isRequesting = true;
	    NetworkService.QueueNetworkRequest(
		    CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
			    .GetCompletedTreeClimbReward(targetTreeClimb.Key, response =>
			    {
				    // The same rule applies against the tree's Goal: the completed reward is
				    // expected only when CurrentScore is at least Goal, and otherwise an error is
				    // expected.
				    if (targetTreeClimb.CurrentScore >= targetTreeClimb.Goal)
				    {
					    IntegrationTest.Assert(response.Error == null, "GetCompletedTreeClimbReward ->  " + (response.Error != null ? response.Error.Message : string.Empty));
					    IntegrationTest.Assert(response.Data != null,
						    "GetCompletedTreeClimbReward-> response.Data == null");
				    }
				    else
				    {
					    IntegrationTest.Assert(response.Error != null,
						    "ClaimTreeClimbReward ->  error != null with wrong score");
				    }
				    
				    isRequesting = false;
			    }));

	    yield return new WaitWhile(() => isRequesting);
		
		isRequesting = true;
	    // The callback receives the TreeClimbManager, which is expected to hold a current tree by
	    // this point.
	    ServiceUtility.WaitForService<TreeClimbManager>(tcManager =>
	    {
		    IntegrationTest.Assert(tcManager != null, "Tree climb manager is null");
		    IntegrationTest.Assert(tcManager.CurrentTreeClimb != null, "Tree climb manager currentTreeClimb is null");

		    isRequesting = false;
	    });

	    yield return new WaitWhile(() => isRequesting);

		// Reached only after every request has answered and the manager check has cleared the
		// flag.
		IntegrationTest.Pass();
    }
}
