/*
 * Checks a fresh LevelUpOverlayViewModel before any data is set. It then logs in a seeded player
 * and checks that loading awards records the levels that player has reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using TorneVik.Common;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelUpOverlayViewModelTests : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;
	
		var go = new GameObject("TestLevelUpOverlay", typeof(LevelUpOverlayViewModel));
		var levelUpVM = go.GetComponent<LevelUpOverlayViewModel>();

		CheckEmptyViewModel(levelUpVM);

		// A player whose levels are reached but not yet recorded (the seed player 7of9, 4,200 XP)
		// gets them recorded as the awards load.
		yield return StartCoroutine(new TestAuthentication().LoginAsUnitTester("7of9@example.com", "unimatrix01"));
		var awardsManager = CommonServiceFactory.GetService<AwardsManager>();
		awardsManager.UpdateAwards(true);
		// Waits in real time, unaffected by Time.timeScale, for up to 20 seconds until the current
		// level is marked ready for completion; the assert after it also requires level 5.
		float giveUpAt = Time.realtimeSinceStartup + 20;
		yield return new WaitWhile(() => (awardsManager.CurrentLevel == null || awardsManager.CurrentLevel.Status != AchievementStatus.ClientMarkedReadyForCompletion) && Time.realtimeSinceStartup < giveUpAt);
		IntegrationTest.Assert(awardsManager.Level == 5 && awardsManager.CurrentLevel.Status == AchievementStatus.ClientMarkedReadyForCompletion, "The levels reached were not recorded");
	
		IntegrationTest.Pass();
	}

	/// <summary>
	/// An empty model must show non-empty player level text and empty rewards text, and Continue is
	/// called on it with no data loaded.
	/// </summary>
	void CheckEmptyViewModel(LevelUpOverlayViewModel levelUpVM)
	{
		IntegrationTest.Assert(levelUpVM.PlayerLevel != string.Empty, "Empty levelUpVM should not return empty string for player level");
		IntegrationTest.Assert(levelUpVM.Rewards == string.Empty, "Empty levelUpVM should return empty string for rewards");
		levelUpVM.Continue();
	}
}
