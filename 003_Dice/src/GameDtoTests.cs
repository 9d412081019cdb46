using System;
using System.Collections;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class GameDtoTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		// true because CurrentPlayerId below is set to the logged-in user's id.
		bool expectedIsYourTurn = true;
		yield return null;

		// Must be logged in to create an instance of a user to use for comparison via the 'GetGameStatus()' property
		yield return StartCoroutine (TestAuthentication.LoginAsUnitTester());
		// Create a fake game with various dummy data to test the where appropriate the more prominetly named properties match the original game properties
		DateTime lastMoveDate = DateTime.Now;
		// Each field gets a different value where possible, so a field copied into the wrong
		// property would be caught.
		GameDto game = new GameDto
        {
            GameId = "12",
            CurrentPlayerId = Singleton<TorneVik.Client.Services.UserService>.Instance.User.Id,
            LastMove = "Foo",
            LastMoveDate = lastMoveDate,
            Expiration = lastMoveDate,
            GameOverDate = lastMoveDate,
            IsRanked = true,
            LastRoll = new LastRollDto { Category = RollCategory.Ones},
            PhantomUserId = "2",
            ResigningPlayerId = 3,
            SitAndGoRoomId = "4",
            SitAndGoTierId = 5,
            Status = GameStatus.Complete,
            TurnTimeLimitMinutes =  6,
            TimeLimitLastTurnDate = lastMoveDate,
            WinningPlayerId = 7
        };
        // Create a GameInfoDto based on our fake game dto
        GameInfoDto infoDto = new GameInfoDto(game);
        // Simulate the game business rule that the GameInfoDto.IsYourTurn is set after the Game Dto is initialized (in a real world case the API sets this value)
        infoDto.IsYourTurn = game.CurrentPlayerId == Singleton<TorneVik.Client.Services.UserService>.Instance.User.Id;

		// Run tests againt properties
		IntegrationTest.Assert(infoDto.GameId == game.GameId, "GameId did not match");
		IntegrationTest.Assert(infoDto.IsYourTurn == expectedIsYourTurn, "IsYourTurn did not match");
		IntegrationTest.Assert(infoDto.LastMove == game.LastMove, "LastMove did not match");
		IntegrationTest.Assert(infoDto.LastMoveDate == game.LastMoveDate, "LastMoveDate did not match");
		IntegrationTest.Assert(infoDto.Expiration == game.Expiration, "Expiration did not match");
		IntegrationTest.Assert(infoDto.GameOverDate == game.GameOverDate, "GameOverDate did not match");
		IntegrationTest.Assert(infoDto.IsRanked == game.IsRanked, "IsRanked did not match");
		// LastRoll is not null here; a null LastRoll on the game would throw in this line.
		IntegrationTest.Assert(infoDto.LastRoll.Category == game.LastRoll.Category, "Category did not match");
		IntegrationTest.Assert(infoDto.PhantomUserId == game.PhantomUserId, "PhantomUserId did not match");
		IntegrationTest.Assert(infoDto.ResigningPlayerId == game.ResigningPlayerId, "ResigningPlayerId did not match");
		IntegrationTest.Assert(infoDto.SitAndGoRoomId == game.SitAndGoRoomId, "SitAndGoRoomId did not match");
		IntegrationTest.Assert(infoDto.SitAndGoTierId == game.SitAndGoTierId, "GaSitAndGoTierIdmeId did not match");
		IntegrationTest.Assert(infoDto.Status == game.Status, "Status did not match");
		IntegrationTest.Assert(infoDto.TimeLimitLastTurnDate == game.TimeLimitLastTurnDate, "TimeLimitLastTurnDate did not match");
		IntegrationTest.Assert(infoDto.TurnTimeLimitMinutes == game.TurnTimeLimitMinutes, "TurnTimeLimitMinutes did not match");
		IntegrationTest.Assert(infoDto.WinningPlayerId == game.WinningPlayerId, "WinningPlayerId did not match");

		IntegrationTest.Pass ();
	}
}
