/*
 * Runs as a Unity integration test whose Start is a coroutine. It first waits for services, login,
 * the ready state and the dice commodity manifest, then fetches all vanity items. It checks the
 * locked and unlocked lists, the parsing of commodity keys into domains, and the removal of frames
 * that share a frame name. It also checks that a destroyed collection cell and a destroyed frame
 * collection view ignore equip-change events raised through DomainEvents. Failures are reported
 * through IntegrationTest as they occur, and passed gathers the later checks so that one Pass or
 * one summary Fail ends the run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;

public class VanityItemManagerTests : MonoBehaviour {
	IEnumerator Start() {
		yield return null;	//a frame delay to init layers

		// Services are resolved through CommonServiceFactory only after this wait, so no service
		// is looked up before initialization has finished.
		yield return new WaitWhile(()=>!AppConfig.IsTorneVikServicesInitialized);

		// Logs in as the unit tester only when no user is logged in, and waits for that login
		// coroutine to finish.
		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
			yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		}

		var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
		var authenticationManager = CommonServiceFactory.GetService<AuthenticationManager>();

		// The fetch starts only after the authentication manager is ready and the dice commodity
		// manifest is non-null.
		yield return new WaitWhile(()=>!AppConfig.IsTorneVikServicesInitialized || !authenticationManager.IsReadyToPlay);
		yield return new WaitWhile(()=>CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest == null);

		// The fetch is not awaited; IsUpdating is polled once per frame until it turns false.
		vanityItemManager.FetchAllVanityItems();

		while (vanityItemManager.IsUpdating) {
			yield return null;
		}

		List<VanityItem> testVanityItemList = new List<VanityItem>();
		testVanityItemList = vanityItemManager.GetUnlockedVanityItemsList("VanityDice");
		foreach (var vanityItem in testVanityItemList) {
			IntegrationTest.Assert(vanityItem != null);
		}

		testVanityItemList = vanityItemManager.GetUnlockedVanityItemsList("VanityFrames");
		// Stays true unless at least one frame, unlocked or locked, carries metadata; if both
		// frame lists are empty it also stays true and the test fails.
		var vanityFramesMetadataIsAllNull = true;
		foreach (var vanityItem in testVanityItemList) {
			if (vanityItem.VanityFramesMetadata != null) {
				vanityFramesMetadataIsAllNull = false;
			}
			IntegrationTest.Assert(vanityItem != null);
		}

		testVanityItemList = vanityItemManager.GetLockedVanityItemsList("VanityDice");
		foreach (var vanityItem in testVanityItemList) {
			IntegrationTest.Assert(vanityItem != null);
		}

		testVanityItemList = vanityItemManager.GetLockedVanityItemsList("VanityFrames");
		foreach (var vanityItem in testVanityItemList) {
			if (vanityItem.VanityFramesMetadata != null) {
				vanityFramesMetadataIsAllNull = false;
			}
			IntegrationTest.Assert(vanityItem != null);
		}

		if (vanityFramesMetadataIsAllNull) {
			IntegrationTest.Fail("All Unlocked and Locked frames had null metadata.");
		}

		// Collects the result of the checks from here on; the null-item asserts and the metadata
		// check above report through IntegrationTest on their own and leave it unchanged.
		bool passed = true;

		// ParseCommodityKeyIntoDomain("Paws.VanityDice") == VanityDiceDomain
		// Expects "Paws.VanityDice" to map to the "VanityDice" domain
		if(vanityItemManager.ParseCommodityKeyIntoDomain("Paws.VanityDice") != VanityItemManager.VanityDiceDomain) {
			IntegrationTest.Fail("\"Paws.VanityDice\" was not parsed into VanityDiceDomain, something is wrong with VanityItemManager.ParseCommodityKeyIntoDomain");
			passed = false;
		}

		// ParseCommodityKeyIntoDomain("Legendary.VF.1") == VanityFrameDomain
		// Expects "Legendary.VF.1" to map to the "VanityFrames" domain
		if(vanityItemManager.ParseCommodityKeyIntoDomain("Legendary.VF.1") != VanityItemManager.VanityFrameDomain) {
			IntegrationTest.Fail("\"Legendary.VF.1\" was not parsed into VanityFrameDomain, something is wrong with VanityItemManager.ParseCommodityKeyIntoDomain");
			passed = false;
		}

		// ParseCommodityKeyIntoDomain("ArtCol.VanityFrame.4") == VanityFrameDomain
		// Expects "ArtCol.VanityFrame.4" to map to the "VanityFrames" domain
		if(vanityItemManager.ParseCommodityKeyIntoDomain("ArtCol.VanityFrame.4") != VanityItemManager.VanityFrameDomain) {
			IntegrationTest.Fail("\"ArtCol.VanityFrame.4\" was not parsed into VanityFrameDomain, something is wrong with VanityItemManager.ParseCommodityKeyIntoDomain");
			passed = false;
		}

		var testFramesList = new List<VanityItem>();

		// Five frames share the frame name Legendary with levels 1 to 5, added in ascending order.
		var testItem1 = new VanityItem("Legendary.VF.1");
		testItem1.CommodityName = "Legendary 1";
		testItem1.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 1);
		testFramesList.Add(testItem1);

		var testItem2 = new VanityItem("Legendary.VF.2");
		testItem2.CommodityName = "Legendary 2";
		testItem2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 2);
		testFramesList.Add(testItem2);

		var testItem3 = new VanityItem("Legendary.VF.3");
		testItem3.CommodityName = "Legendary 3";
		testItem3.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 3);
		testFramesList.Add(testItem3);

		var testItem4 = new VanityItem("Legendary.VF.4");
		testItem4.CommodityName = "Legendary 4";
		testItem4.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 4);
		testFramesList.Add(testItem4);

		var testItem5 = new VanityItem("Legendary.VF.5");
		testItem5.CommodityName = "Legendary 5";
		testItem5.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 5);
		testFramesList.Add(testItem5);

		// RemoveFramesWithTheSameFrameName(testFramesList, -1)
		vanityItemManager.RemoveFramesWithTheSameFrameName(testFramesList, -1);

		// With levelCheck -1 the test expects exactly one frame to survive, the lowest level,
		// VF.1, which here sits at index 0; count and key are checked in that order so only the
		// first mismatch is reported.
		if (testFramesList.Count <= 0) {
			IntegrationTest.Fail("testFramesList.Count <= 0, when it should be 1, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = -1");
			passed = false;
		} else if (testFramesList.Count > 1) {
			IntegrationTest.Fail("testFramesList.Count > 1 (" + testFramesList.Count + "), when it should be 1, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = -1");
			passed = false;
		} else if (testFramesList[0].CommodityKey != "Legendary.VF.1") {
			IntegrationTest.Fail("\"Legendary.VF.1\" was not the last remaining frame, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = -1");
			passed = false;
		}

		var testFramesList2 = new List<VanityItem>();

		// The same five frames in descending order, so the level-5 frame comes first.
		var testItem1_2 = new VanityItem("Legendary.VF.5");
		testItem1_2.CommodityName = "Legendary 5";
		testItem1_2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 5);
		testFramesList2.Add(testItem1_2);

		var testItem2_2 = new VanityItem("Legendary.VF.4");
		testItem2_2.CommodityName = "Legendary 4";
		testItem2_2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 4);
		testFramesList2.Add(testItem2_2);

		var testItem3_2 = new VanityItem("Legendary.VF.3");
		testItem3_2.CommodityName = "Legendary 3";
		testItem3_2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 3);
		testFramesList2.Add(testItem3_2);

		var testItem4_2 = new VanityItem("Legendary.VF.2");
		testItem4_2.CommodityName = "Legendary 2";
		testItem4_2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 2);
		testFramesList2.Add(testItem4_2);

		var testItem5_2 = new VanityItem("Legendary.VF.1");
		testItem5_2.CommodityName = "Legendary 1";
		testItem5_2.VanityFramesMetadata = new VanityFramesMetadata("Legendary", 1);
		testFramesList2.Add(testItem5_2);

		// RemoveFramesWithTheSameFrameName(testFramesList2, 1)
		vanityItemManager.RemoveFramesWithTheSameFrameName(testFramesList2, 1);

		// With levelCheck 1 the expected survivor is the highest level, VF.5, which again sits at
		// index 0 of the list passed in.
		if (testFramesList2.Count <= 0) {
			IntegrationTest.Fail("testFramesList.Count <= 0, when it should be 1, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = 1");
			passed = false;
		} else if (testFramesList2.Count > 1) {
			IntegrationTest.Fail("testFramesList.Count > 1 (" + testFramesList2.Count + "), when it should be 1, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = 1");
			passed = false;
		} else if (testFramesList2[0].CommodityKey != "Legendary.VF.5") {
			IntegrationTest.Fail("\"Legendary.VF.5\" was not the last remaining frame, something is wrong with VanityItemManager.RemoveFramesWithTheSameFrameName with levelCheck = 1");
			passed = false;
		}

		// A destroyed collection cell no longer follows equip changes: a cell with no item stands
		// for the classic frame, and another frame equipped later must not unequip it.
		var cell = new GameObject("VanityCell").AddComponent<VanityCollectionCellViewModel>();
		// The yield after this lets the new cell live through one frame before it is destroyed.
		cell.IsEquipped = true;
		yield return null;
		Destroy(cell.gameObject);
		// Object.Destroy takes effect only at the end of the frame, so this yield is needed for
		// the cell to be gone before the event is raised.
		yield return null;
		// Equips testItem1 in the frame domain; IsEquipped is then read from the managed object,
		// and true means the destroyed cell did not react.
		DomainEvents.Raise(new VanityDetailsItemEquipChangeEvent { itemEquipped = testItem1, domain = VanityItemManager.VanityFrameDomain });
		if (!cell.IsEquipped) {
			IntegrationTest.Fail("A destroyed VanityCollectionCellViewModel still handled an equip change");
			passed = false;
		}

		// A destroyed frame collection no longer follows equip changes: its handler would start a
		// coroutine on the destroyed view, which logs an error naming it.
		var frameView = new GameObject("VanityFrameCollection").AddComponent<VanityFrameCollectionViewModel>();
		yield return null;
		// An instance Destroy call on the view model rather than the static Object.Destroy; the
		// yield after it lets a frame pass before the event.
		frameView.Destroy();
		yield return null;
		bool frameViewReacted = false;
		// Flags any log message whose text contains the view's GameObject name.
		Application.LogCallback onLog = (condition, stackTrace, type) => {
			if (condition.Contains("VanityFrameCollection")) {
				frameViewReacted = true;
			}
		};
		// The listener is attached only around the Raise, so only messages logged while the event
		// is handled are counted, and it is detached before the flag is read.
		Application.logMessageReceived += onLog;
		DomainEvents.Raise(new VanityDetailsItemEquipChangeEvent { itemEquipped = VanityItemManager.ClassicFrame, domain = VanityItemManager.VanityFrameDomain });
		Application.logMessageReceived -= onLog;
		if (frameViewReacted) {
			IntegrationTest.Fail("A destroyed VanityFrameCollectionViewModel still handled an equip change");
			passed = false;
		}

		// Pass is reached only when none of the checks that clear passed has failed.
		if (passed) {
			IntegrationTest.Pass();
		} else {
			IntegrationTest.Fail("VanityItemManager.IntegrationTests failed with errors.");
		}

		yield return null;
	}
}
