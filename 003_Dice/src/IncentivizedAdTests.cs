/*
 * Exercises the AdsManager's limit on bonus-roll incentivized videos using a test configurator.
 * After login it waits for config settings and inventory, sets MinIncentivizedShowIntervalSeconds
 * to zero so the interval does not stand between shows one frame apart, and installs
 * TestIncentivizedAdsConfigurator. The coroutine then shows three bonus-roll videos, raising the
 * configurator's used count itself after each one. It checks that videos stay available until the
 * count reaches the maximum of 3. RefreshSettings is then checked both with the count unchanged
 * and with it lowered to 1.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;

public class IncentivizedAdTests : MonoBehaviour
{
	IEnumerator Start()
	{
		// Wait a frame to let everything initialize
		yield return null;
		
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		
		var configManager = CommonServiceFactory.GetService<ConfigManager>();
		var invService = CommonServiceFactory.GetService<InventoryService>();
		yield return new WaitWhile(() => !configManager.HasSettings || invService.Inventory == null);
		
		// Wait a frame to let everything initialize
		yield return null;
		
		var adsManager = CommonServiceFactory.GetService<AdsManager>();
		adsManager.MinIncentivizedShowIntervalSeconds = 0f;
		var testAdsConfig = new TestIncentivizedAdsConfigurator();
		adsManager.IncentivizedConfigurator = testAdsConfig;
		
		IntegrationTest.Assert(adsManager.ShouldShowIncentivizedAds(),
		                       "With test config, AdsManager should indicate that incentivized ads are active, but they're not");
		
		IntegrationTest.Assert(adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.DmsResurrection),
		                       "An incentivized video should not have been available for DMS since we're configured to offer none of these");
		
		IntegrationTest.Assert(adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should have been available since we haven't consumed any yet");
		
		adsManager.ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll);
		
		// Now say 1 use *should* have happened
		testAdsConfig.NumBonusRollVideosUsed += 1;
		
		yield return null; // Wait a frame for any notification of video closed to occur
		
		IntegrationTest.Assert(adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should still have been available since we have only consumed 1 of 3");
		
		adsManager.ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll);
		
		// Now say 1 use *should* have happened
		testAdsConfig.NumBonusRollVideosUsed += 1;
		
		yield return null; // Wait a frame for any notification of video closed to occur
		
		IntegrationTest.Assert(adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should still have been available since we have only consumed 2 of 3");

		adsManager.ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll);
		
		// This is the third use, so the count now equals MaxBonusRollVideosUse (3), and the next
		// assert expects availability to be shut off.
		testAdsConfig.NumBonusRollVideosUsed += 1;
		
		yield return null; // Wait a frame for any notification of video closed to occur
		
		IntegrationTest.Assert(!adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should no longer be available since we have consumed 3 of 3");
		
		yield return null; // Wait a frame for any notification of video closed to occur
		
		// RefreshSettings runs with the count still at 3, so availability must stay off.
		adsManager.RefreshSettings();
		
		IntegrationTest.Assert(!adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should still not be available after refreshing server-tracked usages since those haven't changed");
		
		// Lowering the count to 1 puts it back under the maximum of 3, so after RefreshSettings a
		// video must be available.
		testAdsConfig.NumBonusRollVideosUsed = 1;
		adsManager.RefreshSettings();
		
		IntegrationTest.Assert(adsManager.IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll),
		                       "An incentivized video should be available after refreshing server-tracked usages since those have been reduced");

		IntegrationTest.Pass();
	}
	
	/// <summary>
	/// Fixed limits for the test: 3 bonus-roll and 3 tournament-entry videos, none for DMS
	/// resurrection, and no minimum days before ads show. The used counts are settable
	/// auto-properties starting at 0, and the test sets them directly to reflect consumed videos.
	/// </summary>
	public class TestIncentivizedAdsConfigurator : IIncentivizedAdsConfigurator
	{
		public int MaxBonusRollVideosUse
		{
			get { return 3; }
		}
		
		public int MaxDmsResurrectionVideosUse
		{
			get { return 0; }
		}
		
		public int MaxTournamentEntryVideosUse
		{
			get { return 3; }
		}
		
		public int MinDaysShowIncentivizedAds
		{
			get { return 0; }
		}
		
		public int NumBonusRollVideosUsed
		{
			get;
			set;
		}
		
		public int NumDmsResurrectionVideosUsed
		{
			get;
			set;
		}
		
		public int NumTournamentEntryVideosUsed
		{
			get;
			set;
		}
		
		public bool UseWbIncentivizedControls
		{
			get { return true; }
		}
	}
}
