/*
 * Integration test that logs in as the unit tester and waits for the ranked play manager to finish
 * downloading seasons. It then replaces the manager's season data with the first season from a
 * JSON test file and checks tier, level and rank lookups against that data. Next it checks freshly
 * created leaderboard and leaderboard-cell view models in their empty state, and a match details
 * view model built from a second JSON test game. After a two-second wait it checks the Dice Duels
 * tab view models. Later steps use the login and test data set up by earlier ones, and Pass is
 * called only at the end.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;
using TorneVik.Dice.Common;
public class RankedPlaySeasonsTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Waits one frame so the scene has started before the test begins.
		yield return null;

		// Runs the login coroutine to completion before any service is used; later assertions
		// compare against the logged-in user's display name.
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		RankedPlayManager rpm = CommonServiceFactory.GetService<RankedPlayManager>();
        // The GameObject constructor given a component type adds that component, so GetComponent
        // on the next line finds it without AddComponent.
        var rpLeaderboardGo = new GameObject("RankedPlayLeaderboardView", typeof(RankedPlayLeaderboardViewModel));
        var rpLeaderboardVM = rpLeaderboardGo.GetComponent<RankedPlayLeaderboardViewModel>();

        var rpLeaderboardCellGo = new GameObject("RankedPlayLeaderboardCell", typeof(RankedPlayLeaderboardCellViewModel));
        var rpLeaderboardCellVM = rpLeaderboardCellGo.GetComponent<RankedPlayLeaderboardCellViewModel>();
        // Places the cell under the leaderboard object in the hierarchy.
        rpLeaderboardCellVM.transform.SetParent(rpLeaderboardVM.transform);

        // Wait for RankedPlayManager to finish downloading all seasons
        while (!rpm.HasFinishedDownloadingSeasons)
			yield return null;

		// Only the first season in the file is used, and the assertions below are fixed to its
		// values, so editing TestRankedPlaySeasons.json changes the expected results.
		var seasonsList = TestData.GetTestObject<System.Collections.Generic.List<RankedPlaySeasonModel>>("TestRankedPlaySeasons.json");
		// Applied only after the download wait above has ended.
		rpm.SetTestingData(seasonsList[0]);

        if (rpm.ActiveSeason == null)
            IntegrationTest.Fail("Check that the data is not missing from the TestData folder");

		// The result is read as an index pair, tier at [0] and level at [1]; the test season is
		// expected to give tier 0, level 1, with the next step at tier 0, level 2.
		var tierAndLevel = rpm.GetTierAndLevel(rpm.ActiveSeason);
		var nextTierAndLevel = rpm.GetNextTierAndLevel();
		var tier = rpm.GetTierIndex(0, 0);
		var level = rpm.GetLevelIndex(0, 0, 0);
		var rank = rpm.GetRankImage(0, 0);
		var nextRank = rpm.GetNextRankImage();
		var tierModel = rpm.GetCurrentTier();
		// Picks the level model from the current tier using the level index above; an index past
		// the end of Levels would throw here, before the asserts run.
		var levelModel = tierModel.Levels[tierAndLevel[1]];
		var lastNonMasterTier = rpm.GetLastNonMasterTier();

		// Expected from the test season: current tier Bronze, and Emerald as the last tier before
		// Master.
		IntegrationTest.Assert(tierModel.Name == "Bronze");
		IntegrationTest.Assert(nextTierAndLevel[0] == 0);
		IntegrationTest.Assert(nextTierAndLevel[1] == 2);
		IntegrationTest.Assert(tierAndLevel[0] == 0);
		IntegrationTest.Assert(tierAndLevel[1] == 1);
		IntegrationTest.Assert(lastNonMasterTier.Name == "Emerald");	
		IntegrationTest.Assert(levelModel != null);
		IntegrationTest.Assert(tier == 0);
		IntegrationTest.Assert(level == 0);
		IntegrationTest.Assert(rank != null);
		IntegrationTest.Assert(nextRank != null);

		// Both view models were created without data, so these checks cover their loading-state
		// defaults.
		CheckEmptyLeaderboardViewModel(rpLeaderboardVM);
		CheckEmptyLeaderboardCellViewModel(rpLeaderboardCellVM);

        // Used below to compare the Dice Duels frame with the default vanity frame sprite.
        var staticImages = CommonServiceFactory.GetService<StaticImages>();
		var diceDuelGo = new GameObject("DiceDuels");
		// Both tab view models share one GameObject.
		var diceDuelsMainVM = diceDuelGo.AddComponent<DiceDuelsMainTabViewModel>();
		var diceDuelsLeaderVM = diceDuelGo.AddComponent<DiceDuelsLeaderboardTabViewModel>();
		TestRankedMatchDetails();

		// A fixed two-second wait gives the tab view models time to fill in their values; slower
		// setup would fail the checks below.
		yield return new WaitForSeconds(2f);
        // The expected name is read from the UserService singleton's current user.
        IntegrationTest.Assert(diceDuelsMainVM.PlayerName == Singleton<TorneVik.Client.Services.UserService>.Instance.User.DisplayName, "Device player name should have been " + Singleton<TorneVik.Client.Services.UserService>.Instance.User.DisplayName + " but was " + diceDuelsMainVM.PlayerName);
        IntegrationTest.Assert(diceDuelsMainVM.AverageScore == "0");
        IntegrationTest.Assert(diceDuelsMainVM.GamesToNextRank == 0);
		IntegrationTest.Assert(diceDuelsMainVM.RankedWins == "2");
        IntegrationTest.Assert(diceDuelsMainVM.RankedGames.NullSafeCount() == 0);
		IntegrationTest.Assert(diceDuelsMainVM.Frame == staticImages.DefaultVanityFrameSprite, "Possible change to default frame.");
		// The expected strings carry TextMeshPro size and sprite tags, so a change to formatting,
		// counts or sprite names fails these checks.
		IntegrationTest.Assert(diceDuelsLeaderVM.RankedCommunityProgress == "<b>460</b> Dice Duels played this month \n<b>0</b> Players have Reached Master Tier",
			"Possible change to RankedCommunityProgress string formatting");
		IntegrationTest.Assert(diceDuelsLeaderVM.ReachMasterTier == "Reach <size=35><sprite name=\"RankMaster\"></size> by winning 3 matches in a row while at <size=35><sprite name=\"Rank_3_5\"></size>",
			"Possible change to ReachMasterTier string formatting or TMPro spritesheet because ReachMasterTier was ["+diceDuelsLeaderVM.ReachMasterTier+"]");

		IntegrationTest.Pass();
	}

	/// <summary>
	/// Loads a ranked game from NewRankedGame.json, makes Player2 the device player, binds the game
	/// to a new details view model and checks its reward texts, player names and opponent flag.
	/// </summary>
	private void TestRankedMatchDetails()
	{
		bool expected = true;
		var responseData = TestData.GetTestObject<GameGetResponse>("NewRankedGame.json");
		var game = new Dice.Client.Modules.Game.Game(responseData.Game, null);
		// The opponent name and opponent flag asserted below depend on Player2 being the device
		// player.
		game.DevicePlayer = game.Player2;
		var diceDuelsDetailsGo = new GameObject();
		var diceDuelsDetailsVm = diceDuelsDetailsGo.AddComponent<DiceDuelDetailsViewModel>();
		diceDuelsDetailsVm.Game = game;

		IntegrationTest.Assert(diceDuelsDetailsVm.WinnerReward == "Winner receives 15<sprite name=\"Diamonds_Reward\">", "Winner reward should be 15 diamonds.");
		IntegrationTest.Assert(diceDuelsDetailsVm.BothPlayerReward == "Both players receive 100<sprite name=\"XP_Reward\"> + 1<sprite name=\"Diamonds_Reward\">", "Both players should receive 100 XP and 1 Diamond.");
		IntegrationTest.Assert(diceDuelsDetailsVm.OpponentName == "sampleopponent1", "Opponent's name is sampleopponent1 in test file");
		// The player name is expected to come from the UserService, not from the game data.
		IntegrationTest.Assert(diceDuelsDetailsVm.PlayerName == CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().User.DisplayName, "Test name should always be the UserService's name for the most up-to-date name.");
		IntegrationTest.Assert(diceDuelsDetailsVm.HasOpponent == expected, "Test game has an opponent and should be returning true");
	}

    /// <summary>
    /// A leaderboard view model with no data must default to the global list.
    /// </summary>
    private void CheckEmptyLeaderboardViewModel(RankedPlayLeaderboardViewModel leaderboardVm)
    {
        bool expected = true;
        IntegrationTest.Assert(leaderboardVm.IsGlobalList == expected, "Empty leaderboard should not have a false value for the global list");
    }

    /// <summary>
    /// Checks a cell with no data: empty rank and score texts, a non-empty user name text, a
    /// profile picture, and the default vanity frame, the level 0 badge and the season icon for
    /// indices 0, 0.
    /// </summary>
    private void CheckEmptyLeaderboardCellViewModel(RankedPlayLeaderboardCellViewModel leaderboardCellVm)
    {
        IntegrationTest.Assert(string.IsNullOrEmpty(leaderboardCellVm.RankText), "Empty leaderboard cell should be empty while loading");
        IntegrationTest.Assert(!string.IsNullOrEmpty(leaderboardCellVm.UserNameText), "Empty leaderboard cell should have localized text while loading");
        IntegrationTest.Assert(string.IsNullOrEmpty(leaderboardCellVm.ScoreText), "Empty leaderboard cell should have null user score text");
        IntegrationTest.Assert(string.IsNullOrEmpty(leaderboardCellVm.RankText), "Empty leaderboard cell should have null user rank text");
        IntegrationTest.Assert(leaderboardCellVm.UserProfilePicture != null, "Empty leaderboard cell should have null default profile image texture");
        IntegrationTest.Assert(leaderboardCellVm.UserVanityFrame == CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite, "Empty leaderboard cell should have default user vanity frame texture");
        IntegrationTest.Assert(leaderboardCellVm.UserLevelIcon == CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(0), "Empty leaderboard cell should have default user level badge icon texture");
        IntegrationTest.Assert(leaderboardCellVm.UserTierImage == CommonServiceFactory.GetService<StaticImages>().GetSeasonIconSprite(0, 0), "Empty leaderboard cell should have default user tier icon texture");

        // Called on the empty cell without any assertion on its result, so it is exercised only
        // for not throwing.
        leaderboardCellVm.CreatePVPGame();
    }
}
