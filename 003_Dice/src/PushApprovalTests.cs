/*
 * Checks how PushApprovalManager limits push approval prompts after finished games. The test sets
 * itself as the manager's configurator, so its limit properties configure the manager. It then
 * counts RequestPushApprovalEvent raises while SimulateCompletedGame fires GameOverEvents. A first
 * phase checks a plain cap, and a second phase after Reset checks a cap that lifts once a cooldown
 * has passed.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Economy;
using Dice.Client;

public class PushApprovalTests : MonoBehaviour, IPushApprovalConfigurator {
	// Use this for initialization
	IEnumerator Start () {
		yield return null;
	
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		PushApprovalManager manager = CommonServiceFactory.GetService<PushApprovalManager>();
		PushApprovalManager.Configurator = this;

		this.MaxPushPromptsForFirstTurn = 0;
		this.MaxPushPromptsBeforeCooldown = 3;
		this.MaxPushPromptsForFirstGameCompleted = 2;

		// Reset is awaited and then IsRunning is polled, so no game is simulated before the
		// manager reports it is running.
		yield return StartCoroutine(manager.Reset());
		yield return new WaitWhile(() => !manager.IsRunning);

		int numPushApprovalsRequested = 0;
		// The handler captures the local counter, so setting that counter back to 0 later also
		// resets what the handler counts.
		TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<RequestPushApprovalEvent>(evt => {
			++numPushApprovalsRequested;
		});

		// Each assertion follows Raise at once, so the count relies on the handlers running during
		// Raise.
		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 1, "Completing our first game should have prompted for push approval");

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 2, "Completing our second game should have prompted for push approval");

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 2, "Completing our third game should NOT have prompted for push approval due to limit");

		yield return StartCoroutine(manager.Reset());
		yield return new WaitWhile(() => !manager.IsRunning);

		this.MaxPushPromptsBeforeCooldown = 2;
		this.MaxPushPromptsForFirstGameCompleted = 3;
		numPushApprovalsRequested = 0;

		// The waits below, 1 second and then 10 more, put the fourth game inside this interval and
		// the fifth past it.
		this.PushPromptsCooldownInterval = 10;

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 1, "Completing our first game should have prompted for push approval");

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 2, "Completing our second game should have prompted for push approval");

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 2, "Completing our third game should NOT have prompted for push approval due to cooldown limit");

		yield return new WaitForSeconds(1f);
		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 2, "Completing our fourth game still should NOT have prompted for push approval due to cooldown limit");

		yield return new WaitForSeconds(10f);
		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 3, "Completing our fifth game SHOULD have prompted for push approval due to cooldown elapsing");

		SimulateCompletedGame();
		IntegrationTest.Assert(numPushApprovalsRequested == 3, "Completing our sixth game should NOT have prompted for push approval due to limit");

		IntegrationTest.Pass();
	}

	private void SimulateCompletedGame() {
		TorneVik.Client.Services.DomainEvents.Raise(new GameOverEvent {
			Game = new Dice.Client.Modules.Game.Game()
		});
	}

	/// <summary>
	/// Reports settings as present at all times.
	/// </summary>
	public bool HasSettings { get { return true; } }
	public int MaxPushPromptsBeforeCooldown { get; set; }
	public int MaxPushPromptsForFirstGameCompleted { get; set; }
	public int MaxPushPromptsForFirstTurn { get; set; }
	/// <summary>
	/// Never set in this test, so it keeps its default of 0.
	/// </summary>
	public int MaxPushPromptsForPurchase { get; set; }
	public int PushPromptsCooldownInterval { get; set; }
}
