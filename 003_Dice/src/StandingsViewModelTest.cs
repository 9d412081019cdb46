/*
 * Logs in, then binds a default-constructed tournament to a standings, a confirm and a
 * commodity-needed view model on one GameObject and checks their empty-data values: mostly null
 * texts, a zero score and false flags. It then sets the tournament manager's current history to a
 * single standing plus a current game. A new standings view model entering its transition must
 * report no honorable mention prize.
 */
using UnityEngine;
using System.Collections;

using TorneVik.Common;

public class StandingsViewModelTest : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;

		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		var go = new GameObject("StandingsViewModelTestObject");
		var standingsVM = go.AddComponent<StandingsViewModel>();
		var confirmVM = go.AddComponent<TournamentConfirmViewModel>();
		var neededVM = go.AddComponent<TournamentCommodityNeededViewModel>();

		var tournament = new ClientTournamentDto();

		standingsVM.SetData(tournament);
		confirmVM.SetData(tournament);
		neededVM.SetData(tournament);

		IntegrationTest.Assert(standingsVM.EventName == null);
		IntegrationTest.Assert(standingsVM.Score == 0);
		// Passes whenever the text is not exactly string.Empty, so a null text also passes.
		IntegrationTest.Assert(standingsVM.QualifiedText != string.Empty);
		IntegrationTest.Assert(standingsVM.ScoreToBeatText == null);
		IntegrationTest.Assert(standingsVM.ScoreToBeatPrizeText == null);
		IntegrationTest.Assert(standingsVM.HighScoreText == null);
		IntegrationTest.Assert(standingsVM.HighScorePrizeText == null);
		IntegrationTest.Assert(standingsVM.EnterAgainCost == null);
		IntegrationTest.Assert(standingsVM.EnterAgainTimeRemaining == null);
		IntegrationTest.Assert(!standingsVM.QualifyForGrandPrize);
		IntegrationTest.Assert(!standingsVM.QualifyForHonorableMentionPrize);
		IntegrationTest.Assert(!standingsVM.TournamentAvailable);
		IntegrationTest.Assert(!standingsVM.ResultsPending);
		IntegrationTest.Assert(standingsVM.TrophyImage == null);

		IntegrationTest.Assert(confirmVM.GrandPrize == null);
		IntegrationTest.Assert(confirmVM.TournamentBuyIn == null);

		IntegrationTest.Assert(neededVM.CommodityNeeded == null);
		IntegrationTest.Assert(neededVM.GetMore == null);

		// A tournament with a single standing has no honorable mention prize.
		var tournamentManager = CommonServiceFactory.GetService<Dice.Client.TournamentManager>();
		// One standing with rank score 300, a player high score of 200 and a current game score of
		// 100 set up the single-standing case through the manager rather than through SetData.
		tournamentManager.CurrentHistory = new ClientTournamentDto { Standings = new System.Collections.Generic.List<TournamentRankStanding> { new TournamentRankStanding { RankScore = 300 } }, PlayerData = new ActiveTournamentV4PlayerModel { HighScore = 200 } };
		tournamentManager.CurrentGame = new Dice.Client.Modules.Game.Game { Player1 = new TorneVik.Dice.Common.PlayerDto { Score = 100 } };
		var oneStandingVM = new GameObject("StandingsViewModelOneStanding").AddComponent<StandingsViewModel>();
		// Called directly without SetData, so this view model has only the manager state set just
		// above to work from.
		oneStandingVM.OnWillTransitionIn();
		// With only one standing, the honorable mention flag must stay false.
		IntegrationTest.Assert(!oneStandingVM.QualifyForHonorableMentionPrize, "One standing should give no honorable mention prize");

		IntegrationTest.Pass();
	}
}
