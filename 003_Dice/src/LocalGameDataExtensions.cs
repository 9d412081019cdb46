/*
 * Converts between the on-device pass-and-play game record (LocalGameData) and the Game and
 * GameInfoDto types used elsewhere. Player 1 is the signed-in user and player 2 is the local side
 * with user id -1. Whose turn it is is never stored; ParseGameboards derives it from how many
 * cells each board has filled. Both GenerateGameSummary and GenerateLocalGameFromData use that
 * result, and the game rebuilt from data takes its status and outcome from the summary, so the two
 * stay consistent.
 */
using Dice.Client.LocalDtos;
using Dice.Client.Modules.Game;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public static class LocalGameDataExtensions
{
    public static LocalGameData Create(string gameId, int[] player1Gameboard, int[] player2Gameboard,
        LastRollDto player1LastRoll, LastRollDto player2LastRoll, bool isGameOver, string lastMove, int player1TotalScore, int player2TotalScore)
    {
        var localGame = new LocalGameData()
        {
            gameIdString = gameId,
            player1LastRoll = player1LastRoll,
            player2LastRoll = player2LastRoll,
            isGameOver = isGameOver,
            lastMove = lastMove,
            player1Score = player1TotalScore,
            player2Score = player2TotalScore,
        };

        localGame.SetPlayer1Gameboard(player1Gameboard);
        localGame.SetPlayer2Gameboard(player2Gameboard);

        return localGame;
    }

    public static LocalGameData Create(this Game game)
    {
        // The forfeit is recorded as player 1's when the resigning id matches the signed-in user,
        // and otherwise as player 2's.
        var localGame = new LocalGameData()
        {
            gameIdString = game.GameId,
            player1LastRoll = game.Player1.LastRoll,
            player2LastRoll = game.Player2.LastRoll,
            isGameOver = game.IsGameOver,
            lastMove = game.LastMove,
            player1Score = game.Player1.Score,
            player2Score = game.Player2.Score,
            wasForfiet = game.Status == GameStatus.Resigned,
            player1Forfiet = game.ResigningPlayerId == CommonServiceFactory.GetService<UserService>().User.Id
        };

        // The boards go through the setters rather than the initializer.
        localGame.SetPlayer1Gameboard(game.Player1.State.GameBoard);
        localGame.SetPlayer2Gameboard(game.Player2.State.GameBoard);

        return localGame;
    }

    public static GameInfoDto GenerateGameSummary(this LocalGameData localGameData)
    {
        int player1TurnCount = 0;
        int player2TurnCount = 0;
        bool isPlayer1Turn = false;
        // The turn counts are not used here; only whose turn it is matters for the summary.
        ParseGameboards(localGameData, out player1TurnCount, out player2TurnCount, out isPlayer1Turn);

        GameInfoDto gameSummary = new GameInfoDto();
        gameSummary.GameId = localGameData.gameIdString;
        // When player 1 is to move, the summary shows player 1's last roll, and otherwise player
        // 2's.
        gameSummary.LastRoll = isPlayer1Turn ? localGameData.player1LastRoll : localGameData.player2LastRoll;
        gameSummary.LastMove = localGameData.lastMove;
        gameSummary.IsYourTurn = isPlayer1Turn;
        gameSummary.OpponentDisplayName = "Local Match";
        gameSummary.OpponentName = "Local Match";
        // The opponent is always the local side, marked by user id -1.
        gameSummary.OpponentUserId = -1;

        if (localGameData.isGameOver)
        {
            if (localGameData.wasForfiet)
            {
                gameSummary.Status = GameStatus.Resigned;
                // In a forfeit, whichever side did not resign wins; -1 stands for the local side
                // in both ids.
                gameSummary.ResigningPlayerId = localGameData.player1Forfiet ?
                    CommonServiceFactory.GetService<UserService>().User.Id :
                    -1;

                gameSummary.WinningPlayerId = localGameData.player1Forfiet ?
                    -1 :
                    CommonServiceFactory.GetService<UserService>().User.Id;
            }
            else if (localGameData.player1Score == localGameData.player2Score)
            {
                // Equal scores in a finished game are a tie, with no winning player set.
                gameSummary.Status = GameStatus.Tied;
            }
            else
            {
                gameSummary.Status = GameStatus.Complete;
                if (localGameData.player1Score > localGameData.player2Score)
                {
                    // A player 1 win is recorded only when a signed-in user exists; otherwise
                    // WinningPlayerId keeps its default.
                    var userService = CommonServiceFactory.GetService<UserService>();
                    if (userService != null && userService.User != null)
                    {
                        gameSummary.WinningPlayerId = userService.User.Id;
                    }
                }
                else
                {
                    gameSummary.WinningPlayerId = -1;
                }
            }
        }
        else
        {
            // An unfinished game is Active, with no winner or resigner set.
            gameSummary.Status = GameStatus.Active;
        }

        return gameSummary;
    }

    /// <summary>
    /// A new pass-and-play game on this device: player 1 is the signed-in user and moves first,
    /// player 2 is the "Local Match" side with user id -1. Each player gets a pool of 15 dice
    /// (three rolls of five), which the board re-rolls after every local turn.
    /// </summary>
    public static Game CreateLocalGame(string gameId)
    {
        // Player 1 uses the signed-in user's profile, and that user's id is also the first
        // CurrentPlayerId.
        var user = (UserDto)CommonServiceFactory.GetService<UserService>().User;
        var game = new Game()
        {
            GameId = gameId,
            CreatedDate = NetworkService.ApproximateServerTime,
            LastMoveDate = NetworkService.ApproximateServerTime,
            CurrentPlayerId = user.Id,
            Status = GameStatus.Active,
            IsGameAccepted = true,
            Player1 = CreateLocalPlayer(user.Id, user.Name, user.DisplayName, user.UserPicture?.Small, user.UserPicture?.Medium, user.UserPicture?.Large),
            Player2 = CreateLocalPlayer(-1, "Local Match", "Local Match", null, null, null)
        };
        game.SetLocalStatus(true);
        return game;
    }

    /// <summary>
    /// Rebuilds the saved local game: boards, last rolls, scores, whose turn it is and, for a
    /// finished game, the outcome as GenerateGameSummary reports it.
    /// </summary>
    public static Game GenerateLocalGameFromData(this LocalGameData localGameData)
    {
        int player1TurnCount = 0;
        int player2TurnCount = 0;
        bool isPlayer1Turn = false;
        ParseGameboards(localGameData, out player1TurnCount, out player2TurnCount, out isPlayer1Turn);

        var game = CreateLocalGame(localGameData.gameIdString);
        var summary = localGameData.GenerateGameSummary();
        // The saved arrays are assigned straight onto the fresh game's player states, replacing
        // the initial boards.
        game.Player1.State.GameBoard = localGameData.player1Gameboard;
        game.Player1.State.TurnCount = player1TurnCount;
        game.Player1.LastRoll = localGameData.player1LastRoll;
        game.Player1.Score = localGameData.player1Score;
        game.Player2.State.GameBoard = localGameData.player2Gameboard;
        game.Player2.State.TurnCount = player2TurnCount;
        game.Player2.LastRoll = localGameData.player2LastRoll;
        game.Player2.Score = localGameData.player2Score;
        // For example, boards with 4 and 3 filled cells make it player 2's (-1) turn; 3 and 3 make
        // it player 1's.
        game.CurrentPlayerId = isPlayer1Turn ? game.Player1.UserId : game.Player2.UserId;
        game.LastMove = localGameData.lastMove;
        // The game-level last roll, status and outcome come from the summary, so they match what
        // the list view shows.
        game.LastRoll = summary.LastRoll;
        game.Status = summary.Status;
        game.WinningPlayerId = summary.WinningPlayerId;
        game.ResigningPlayerId = summary.ResigningPlayerId;
        return game;
    }

    private static PlayerDto CreateLocalPlayer(int userId, string name, string displayName, string pictureSmall, string pictureMedium, string pictureLarge)
    {
        // Int Random.Range excludes its maximum, so each of the 15 dice is from 1 to 6.
        var rolledDice = new int[15];
        for (int i = 0; i < rolledDice.Length; ++i)
        {
            rolledDice[i] = UnityEngine.Random.Range(1, 7);
        }
        return new PlayerDto()
        {
            UserId = userId,
            Name = name,
            DisplayName = displayName,
            PictureUrlSmall = pictureSmall,
            PictureUrlMedium = pictureMedium,
            PictureUrlLarge = pictureLarge,
            State = ClientGameState.Initial(),
            RolledDice = rolledDice,
            Rolls = new Roll[0][]
        };
    }

    private static void ParseGameboards(LocalGameData localGameData, out int player1TurnCount, out int player2TurnCount, out bool isPlayer1Turn)
    {
        player1TurnCount = 0;
        player2TurnCount = 0;
        isPlayer1Turn = false;
        // A cell holding 0 or more counts as filled and negative cells as empty, so each count is
        // the number of turns played. Empty boards give 0 and 0, which means player 1 moves first.
        for (int i = 0; i < localGameData.player1Gameboard.Length; ++i)
        {
            if (localGameData.player1Gameboard[i] >= 0)
            {
                player1TurnCount++;
            }
        }

        for (int i = 0; i < localGameData.player2Gameboard.Length; ++i)
        {
            if (localGameData.player2Gameboard[i] >= 0)
            {
                player2TurnCount++;
            }
        }
        // Player 1 moves when player 2 has caught up or is ahead.
        if (player2TurnCount >= player1TurnCount)
        {
            isPlayer1Turn = true;
        }
        else
        {
            isPlayer1Turn = false;
        }
    }
}
