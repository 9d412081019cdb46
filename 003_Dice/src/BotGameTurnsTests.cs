using System.Collections;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;

/// <summary>
/// Plays turn after turn against the bot on one board: the bot plays back inside the submit's reply, so each
/// next turn starts from that reply with nothing loading the game again.
/// </summary>
public class BotGameTurnsTests : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;

		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		Game game = null;
		CommonServiceFactory.GetService<GamesManager>().CreateRandomGame(StartContext.Standard, true, false, (error, created) => game = created);
		yield return new WaitWhile(() => game == null);

		var vm = new GameObject("BotGameboard", typeof(PVPGameBoardViewModel)).GetComponent<PVPGameBoardViewModel>();
		yield return null;
		vm.Game = game;

		foreach (var category in new[] { RollCategory.Chance, RollCategory.Ones })
		{
			int turn = vm.Game.DevicePlayer.State.TurnCount + 1;
			int[] pool = vm.Game.DevicePlayer.RolledDice.Take(5).ToArray();
			yield return new WaitUntil(() => vm.CanRoll);
			vm.Roll();
			IntegrationTest.Assert(vm.Game.DevicePlayer.State.CurrentTurn.SequenceEqual(pool), "Turn " + turn + "'s first roll should be the start of its dice pool {" + string.Join(",", pool) + "} but was {" + string.Join(",", vm.Game.DevicePlayer.State.CurrentTurn) + "}");

			vm.PlayDice(category);
			vm.SubmitTurn();
			yield return new WaitWhile(() => vm.IsSubmittingTurn);
			IntegrationTest.Assert(vm.Game.OpponentPlayer.State.TurnCount == turn && vm.IsPlayerTurn, "The server should take turn " + turn + " and the bot play back");
		}

		// A submit the server refuses (a stale state version) leaves the turn as it was, so the retry is taken once.
		int retried = vm.Game.DevicePlayer.State.TurnCount + 1;
		yield return new WaitUntil(() => vm.CanRoll);
		vm.Roll();
		vm.PlayDice(RollCategory.Twos);
		var stateVersion = vm.Game.DevicePlayer.StateVersion;
		vm.Game.DevicePlayer.StateVersion = stateVersion + 1000;
		vm.SubmitTurn();
		yield return new WaitWhile(() => vm.IsSubmittingTurn);
		IntegrationTest.Assert(vm.Game.DevicePlayer.State.TurnCount == retried - 1 && vm.Game.DevicePlayer.State.GameBoard[(int)RollCategory.Twos] < 0, "A refused submit should leave turn " + retried + " unplayed");
		vm.Game.DevicePlayer.StateVersion = stateVersion;
		vm.PlayDice(RollCategory.Twos);
		vm.SubmitTurn();
		yield return new WaitWhile(() => vm.IsSubmittingTurn);
		IntegrationTest.Assert(vm.Game.DevicePlayer.State.TurnCount == retried && vm.Game.OpponentPlayer.State.TurnCount == retried, "The retried turn " + retried + " should be taken once");

		IntegrationTest.Pass();
	}
}
