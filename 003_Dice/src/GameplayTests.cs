/*
 * Drives one scripted turn through the PVP game board view model, then a short turn through three
 * board view model types. Start logs in the test user and waits for the inventory. It builds a
 * Game from the NewGame.json fixture with Player1 as the device player and checks the view model's
 * opening state. It then rolls four times with holds, asserting the dice faces and the messages
 * and triggers each roll raises. TestViewModels reuses the same GameObject, running TestViewModel
 * once per board type, and AssertEqual compares dice arrays with a message listing both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;

public class GameplayTests : MonoBehaviour
{
	
	IEnumerator Start()
	{
		// Wait a frame to let everything initialize
		yield return null;
		
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		
		// The inventory must be loaded before the assertions, because the Triple Replay text check
		// below reads a quantity from it.
		var inventoryService = CommonServiceFactory.GetService<InventoryService>();
		yield return new WaitWhile(() => inventoryService.Inventory == null);
		
		// Creating the GameObject with the component type adds the view model at once, and the
		// frame yielded after it lets the component run its Start before Game is assigned.
		var go = new GameObject("TestGameboard", typeof(PVPGameBoardViewModel));
		var vm = go.GetComponent<PVPGameBoardViewModel>();

		yield return null;
		
		var gameResponse = TestData.GetTestObject<GameGetResponse>("NewGame.json");
		IntegrationTest.Assert(gameResponse != null && gameResponse.Game != null);
		
		var game = new Game(gameResponse.Game, gameResponse.EndGameRewardContext);
		// Player1 is made the device player, so the turn, names and scores asserted below are seen
		// from Player1's side.
		game.DevicePlayer = game.Player1;

		vm.Game = game;
		
		// A new game's opening state: nothing rolled, no score played, 13 turns left, both totals
		// zero, and no opponent yet, so the opponent name and last-turn text show searching
		// placeholders.
		IntegrationTest.Assert(vm.CanRoll, "Should be able to roll");
		IntegrationTest.Assert(!vm.CanSubmit, "Should not be able to submit our turn since we haven't played a score");
		IntegrationTest.Assert(!vm.DevicePlayerHasRolled, "Should not think we have rolled yet");
		IntegrationTest.Assert(vm.HaveBonusRolls, "Should have at least a free bonus roll");
		IntegrationTest.Assert(!vm.IsBonusRoll, "Should not indicate that we're using a bonus roll for the current hand");
		IntegrationTest.Assert(vm.IsFirstFiveOfKind, "Should be on the 1st yahtzee");
		IntegrationTest.Assert(!vm.IsGameOver, "Should not think the game is over yet");
		IntegrationTest.Assert(vm.IsGamePlayable, "Should be a playable game");
		IntegrationTest.Assert(!vm.IsLocalGame, "Should not appear to be a local game");
		IntegrationTest.Assert(vm.IsPlayerTurn, "Should indicate that it's our turn");
		IntegrationTest.Assert(!vm.IsSubmittingTurn, "Should not think we're submitting a turn");
		IntegrationTest.Assert(vm.LastTurnPlayed == LocalizationManager.GetString("FindingOpponent"), "Should show 'Searching` text for LastMove");
		IntegrationTest.Assert(vm.OpponentName == "Searching...", "Opponent name should be 'Searching...' but is '" + vm.OpponentName + "'");
		IntegrationTest.Assert(vm.PlayerName == Singleton<UserService>.Instance.User.DisplayName, "Device player name should be " + Singleton<UserService>.Instance.User.DisplayName + ", but is " + vm.PlayerName);
		IntegrationTest.Assert(vm.RollsRemaining == "3", "Expected RollsRemaining text of FREE but was " + vm.RollsRemaining);
		IntegrationTest.Assert(!vm.ShowPlayButton, "Should not show play button yet since we haven't rolled");
		IntegrationTest.Assert(vm.TotalPlayerScore == 0);
		IntegrationTest.Assert(vm.TotalOpponentScore == 0);
		IntegrationTest.Assert(vm.TurnsRemaining == 13);
		IntegrationTest.Assert(!vm.UsedBonusRoll);
		IntegrationTest.Assert(vm.HasFreeTripleReplay);
		IntegrationTest.Assert(vm.TripleReplayCost.Contains(LocalizationManager.GetString("FreeCaps", "FREE", "Shown as the cost on a button when the cost is free should be capitalized")), "A free Triple Replay shows FREE as its cost but shows " + vm.TripleReplayCost);
		// The expected text is the localized prefix, then the inventory quantity of the commodity
		// the do-over status costs, then that commodity's sprite.
		IntegrationTest.Assert(vm.TripleReplayRollsRemaining == LocalizationManager.GetString("YouHave", "You have: ", "Shown as the message on the Triple Replay button showing how many bonus rolls are left.") + inventoryService.Inventory.GetQuantity(vm.Game.DevicePlayer.DoOverStatus.CostCommodityKey) + CommodityStringHelper.GetSprite(vm.Game.DevicePlayer.DoOverStatus.CostCommodityKey));
		
		// Each Roll must raise a PlayerRolled message to children, a DevicePlayerRolled trigger
		// and a property change named Everything; AssertFulfilled checks them after each roll and
		// Reset is called before each later roll.
		var expectations = new RentaFen.ViewModelExpectations(vm);
		expectations.AddRaiseMessageToChildrenExpectation("PlayerRolled");
		expectations.AddRaiseTriggerExpectation("DevicePlayerRolled");
		expectations.AddRaisePropetyChangedExpectation("Everything");
		
		vm.Roll();
		
		expectations.AssertFulfilled();
		
		// Exact faces are asserted, so every roll in this test must come out the same on every run
		// with this fixture.
		AssertEqual(new int[] { 2, 1, 2, 2, 6 }, vm.Game.DevicePlayer.State.CurrentTurn, "Expected rolled dice don't match");
		
		// Holding dice 0, 2 and 3 keeps the three 2s; the next expected roll, 2,3,2,2,5, differs
		// only at indexes 1 and 4.
		vm.HoldDie(0, true);
		vm.HoldDie(2, true);
		vm.HoldDie(3, true);
		
		// Roll is called again only once CanRoll turns true, which is checked every frame.
		yield return new WaitWhile(() => !vm.CanRoll);

		expectations.Reset();
		
		vm.Roll();
		
		expectations.AssertFulfilled();
		
		AssertEqual(new int[] { 2, 3, 2, 2, 5 }, vm.Game.DevicePlayer.State.CurrentTurn, "Expected rolled dice don't match");
		
		yield return new WaitWhile(() => !vm.CanRoll);
		
		expectations.Reset();
		
		vm.Roll();
		
		expectations.AssertFulfilled();
		
		// No hold was changed here, yet again only indexes 1 and 4 moved (3 to 2, 5 to 6), so the
		// test expects earlier holds to stay in place across rolls.
		AssertEqual(new int[] { 2, 2, 2, 2, 6 }, vm.Game.DevicePlayer.State.CurrentTurn, "Expected rolled dice don't match");
		
		// Holding index 1 as well leaves only index 4 free; the roll after this is the fourth,
		// although RollsRemaining began at 3.
		vm.HoldDie(1, true);
		
		yield return new WaitWhile(() => !vm.CanRoll);
		
		// Rolling five of a kind must also fire RolledFirstYahtzee, which matches the
		// IsFirstFiveOfKind check at the start.
		expectations.AddRaiseTriggerExpectation("RolledFirstYahtzee");
		expectations.Reset();
		
		vm.Roll();
		
		expectations.AssertFulfilled();
		
		AssertEqual(new int[] { 2, 2, 2, 2, 2 }, vm.Game.DevicePlayer.State.CurrentTurn, "Expected rolled dice don't match");
		
		// The five 2s are scored in the Yahtzee category, ending the scripted turn.
		vm.PlayDice(RollCategory.Yahtzee);
		
		yield return StartCoroutine(TestViewModels(go));

		IntegrationTest.Pass();
	}

	/// <summary>
	/// Each board type is added as another component on the same GameObject and tested in turn:
	/// PVP, then tournament, then DMS.
	/// </summary>
	IEnumerator TestViewModels(GameObject go)
	{
		yield return TestViewModel(go.AddComponent<PVPGameBoardViewModel>());
		
		yield return TestViewModel(go.AddComponent<TournamentGameBoardViewModel>());
		
		yield return TestViewModel(go.AddComponent<DMSGameBoardViewModel>());
	}

	/// <summary>
	/// Waits a frame, then gives the view model its own fresh Game from the fixture, rolls, scores
	/// Ones and submits; the final assert expects it to still be the player's turn after
	/// SubmitTurn.
	/// </summary>
	IEnumerator TestViewModel(BaseGameBoardViewModel vm)
	{
		yield return null;
		
		var gameResponse = TestData.GetTestObject<GameGetResponse>("NewGame.json");
		IntegrationTest.Assert(gameResponse != null && gameResponse.Game != null);
		
		var game = new Game(gameResponse.Game, gameResponse.EndGameRewardContext);
		game.DevicePlayer = game.Player1;
		
		vm.Game = game;

		vm.Roll();
		
		IntegrationTest.Assert(vm.IsPlayerTurn);

		vm.PlayDice(RollCategory.Ones);
		
		vm.SubmitTurn();
		
		IntegrationTest.Assert(vm.IsPlayerTurn, vm.GetType().ToString() + ": Player shouldn't be able to roll without selecting dice.");
		
		yield return null;
	}

	/// <summary>
	/// Builds one failure message holding both arrays, for example " expected {2,1,2,2,6} but
	/// actuals were {2,3,2,2,5}", then checks the lengths and each element against it.
	/// </summary>
	void AssertEqual(int[] expected, int[] actual, string failureMessage)
	{
		failureMessage += " expected {";
		for (var i = 0; i < expected.Length; ++i)
		{
			failureMessage += string.Empty + expected[i];
			if (i < expected.Length - 1)
			{
				failureMessage += ",";
			}
		}
		failureMessage += "} but actuals were {";
		for (var i = 0; i < actual.Length; ++i)
		{
			failureMessage += string.Empty + actual[i];
			if (i < actual.Length - 1)
			{
				failureMessage += ",";
			}
		}
		failureMessage += "}";
		
		IntegrationTest.Assert(expected.Length == actual.Length, failureMessage);
		for (var i = 0; i < expected.Length; ++i)
		{
			IntegrationTest.Assert(expected[i] == actual[i], failureMessage);
		}
	}
}
