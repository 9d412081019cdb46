using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.LocalDtos;

/*
 * This is used to test the aggregation of lists in MainMenuViewModel.cs
 *
 * It uses a DummyGamesManager to inject a series of fake games into the gameplay and validates that
 * it sorts them accordingly. In particular it checks:
 * - that the lists are not empty
 * - that the lists are sorted descending to their date
 */

public class MainMenuViewModelTests : MonoBehaviour
{
	/// <summary>
	/// Feeds the view model 300 games with fixed content, 100 each of their turn, your turn and
	/// finished, instead of server data.
	/// </summary>
	private class DummyGamesManager : GamesManager
	{
		// The "dummy data" for this test
		private IList<GameInfoDto> _dummyData = new List<GameInfoDto>(200);

		// Awake, not a constructor: the engine forbids UnityEngine.Random in a MonoBehaviour
		// constructor. The test registers this manager itself, in place of GamesManager's Awake.
		private void Awake()
		{
			Debug.Log("Dummy GamesManager has been activated");

			// Create a bunch of test games
			for (int i = 0; i < 100; i++)
			{
				// LastMoveDate is the default DateTime plus up to 100 random days, so the order
				// differs on every run and sorting is really exercised.
				_dummyData.Add(new GameInfoDto()
				{
					LastMoveDate = new System.DateTime().AddDays(Random.value * 100),
					IsYourTurn = false,

					Status = GameStatus.Active,
					OpponentName = "TEST DATA",
					GameId = "0"
				});
			}
			for (int i = 0; i < 100; i++)
			{
				_dummyData.Add(new GameInfoDto()
				{
					LastMoveDate = new System.DateTime().AddDays(Random.value * 100),
					IsYourTurn = true,

					Status = GameStatus.Active,
					OpponentName = "TEST DATA",
					GameId = "0"
				});
			}
			// IsYourTurn is left at its default here; Status Done is what should put these into
			// the finished list.
			for (int i = 0; i < 100; i++)
			{
				_dummyData.Add(new GameInfoDto()
				{
					LastMoveDate = new System.DateTime().AddDays(Random.value * 100),

					Status = GameStatus.Complete,
					OpponentName = "TEST DATA",
					GameId = "0"
				});
			}
		}

		/// <summary>
		/// Network and gameplay operations are empty overrides so the view model sees only the
		/// canned summaries.
		/// </summary>
		public override void DownloadGame(string id, System.Action<Error, Game> handler)
		{
		}

		public override void ShowDailyAchievement()
		{
		}

		public override void SubmitTurn(Game game, bool declined, bool resigned, bool usedBonusRoll, bool disableRollValidation, System.Action<Error, Game> handler)
		{
		}

		public override void CreateGame(int opponentUserId, StartContext startContext, System.Action<Error, Game> onComplete, string opponentName = null)
		{
		}

		public override void CreateGame(string usernameToSearchFor, System.Action<Error, Game> onComplete)
		{
		}

		/// <summary>
		/// Always reports loaded so the view model builds its lists on the first pass without
		/// waiting.
		/// </summary>
		public override bool SummariesLoaded { get { return true; } }

		public override IEnumerable<GameInfoDto> GameSummaries
		{
			get
			{
				foreach (GameInfoDto game in _dummyData)
				{
					yield return game;
				}
			}
		}
	}

	/// <summary>
	/// The frame delay gives the scene a chance to settle before the service swap below.
	/// </summary>
	private IEnumerator Start()
	{
		// Always delay a frame before starting so anyone watching the inspector can
		// have a chance to see the TestViewModel
		yield return null;

		yield return ListOrderTest();

		IntegrationTest.Pass();
	}

	/// <summary>
	/// A list passes when it is not empty and equals itself sorted by LastMoveDate descending; a
	/// failure does not stop the later checks.
	/// </summary>
	private IEnumerator ListOrderTest()
	{
		// Grab an instance of the CommonServiceFactory's GamesManager
		GamesManager oldGamesManager = TorneVik.Common.CommonServiceFactory.GetService<GamesManager>();
		// Replace it with our own
		DummyGamesManager newGamesManager = gameObject.AddComponent<DummyGamesManager>();

		// Unregister must come before Register, so that GetService returns the dummy to the view
		// model created next.
		TorneVik.Common.CommonServiceFactory.Unregister<GamesManager>();
		TorneVik.Common.CommonServiceFactory.Register<GamesManager>(newGamesManager);

		// Delay one frame for the ViewModel to initialize properly
		yield return null;

		// The view model is created after the swap and a one-frame wait, so it reads the dummy
		// summaries.
		MainMenuViewModel mainMenuVM = gameObject.AddComponent<MainMenuViewModel>();

		// Delay again for processing
		yield return null;

		if (!mainMenuVM.TheirTurnGames.Any())
		{
			IntegrationTest.Fail("\"Their Turns\" is not supposed to be empty.");
		}
		if (!mainMenuVM.TheirTurnGames.SequenceEqual(mainMenuVM.TheirTurnGames.OrderByDescending(game => game.LastMoveDate)))
		{
			IntegrationTest.Fail("\"Their Turns\" are not formatted in descending chronological order");
		}


		if (!mainMenuVM.YourTurnGames.Any())
		{
			IntegrationTest.Fail("\"Your Turns\" is not supposed to be empty.");
		}
		if (!mainMenuVM.YourTurnGames.SequenceEqual(mainMenuVM.YourTurnGames.OrderByDescending(game => game.LastMoveDate)))
		{
			IntegrationTest.Fail("\"Your Turns\" are not formatted in descending chronological order");
		}


		if (!mainMenuVM.FinishedGames.Any())
		{
			IntegrationTest.Fail("\"Finished Games\" is not supposed to be empty.");
		}
		if (!mainMenuVM.FinishedGames.SequenceEqual(mainMenuVM.FinishedGames.OrderByDescending(game => game.LastMoveDate)))
		{
			IntegrationTest.Fail("\"Finished Games\" are not formatted in descending chronological order");
		}

		// Delay so we can read the frames to get TorneVik.Common.CommonServiceFactory back in sync so we don't wreck the current testing scene
		yield return null;
		// Puts the original manager back so later tests in the same scene do not see the dummy
		// data.
		TorneVik.Common.CommonServiceFactory.Unregister<GamesManager>();
		TorneVik.Common.CommonServiceFactory.Register<GamesManager>(oldGamesManager);
		yield return null;
	}
}
