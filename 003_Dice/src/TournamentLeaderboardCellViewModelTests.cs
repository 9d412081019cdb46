/*
 * Checks a tournament leaderboard cell before and after it receives an entry. Without data the
 * cell must show an empty rank and score, localized user name text, a profile picture, the default
 * vanity frame and the level 1 badge, and its CreatePVPGame and InviteToTournament actions are
 * invoked on that empty cell. After a TournamentLeaderboardViewModel is registered with
 * CommonServiceFactory, an entry of rank 5 must set ShowRank.
 */
using System.Collections;
using Dice.Client;
using UnityEngine;
using TorneVik.Common;

public class TournamentLeaderboardCellViewModelTests : MonoBehaviour
{
	private  IEnumerator Start()
	{
		yield return null;

		var go = new GameObject("TestTournamentLeaderboardCell", typeof(TournamentLeaderboardCellViewModel));
		var tournamentLeaderboardCellVm = go.GetComponent<TournamentLeaderboardCellViewModel>();
		
		CheckEmptyViewModel(tournamentLeaderboardCellVm);

		// The cell has shown its loading state (RankText read with no entry); an entry ranked under
		// 100 brings the rank column back.
		CommonServiceFactory.Register(new GameObject("TestTournamentLeaderboard", typeof(TournamentLeaderboardViewModel)).GetComponent<TournamentLeaderboardViewModel>());
		// The entry has a Player whose UserPicture is set; its rank is the only value the
		// assertion looks at.
		tournamentLeaderboardCellVm.SetData(new LeaderboardUserInfoEntry { Rank = 5, Player = new UserInfo { UserPicture = new UserPicture() } });
		IntegrationTest.Assert(tournamentLeaderboardCellVm.ShowRank, "Leaderboard cell should show the rank of an entry ranked under 100 after loading");
		
		IntegrationTest.Pass();
	}

	private void CheckEmptyViewModel(TournamentLeaderboardCellViewModel leaderboardCellVm)
	{
		IntegrationTest.Assert(string.IsNullOrEmpty(leaderboardCellVm.RankText), "Empty leaderboard cell should be empty while loading");
		IntegrationTest.Assert(!string.IsNullOrEmpty(leaderboardCellVm.UserNameText), "Empty leaderboard cell should have localized text while loading");
		IntegrationTest.Assert(string.IsNullOrEmpty(leaderboardCellVm.ScoreText), "Empty leaderboard cell should have null user score text");
		IntegrationTest.Assert(leaderboardCellVm.UserProfilePicture != null, "Empty leaderboard cell should have random default profile image texture");
		IntegrationTest.Assert(leaderboardCellVm.UserVanityFrame == CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite, "Empty leaderboard cell should have default user vanity frame texture");
		IntegrationTest.Assert(leaderboardCellVm.UserLevelIcon == CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1), "Empty leaderboard cell should have default user level badge icon texture");

		// An exception from either call ends the coroutine before IntegrationTest.Pass, so calling
		// them on an empty cell checks that they run without data.
		leaderboardCellVm.CreatePVPGame();
		leaderboardCellVm.InviteToTournament();
	}
}
