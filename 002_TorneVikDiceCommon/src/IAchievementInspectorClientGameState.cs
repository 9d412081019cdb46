/*
 * Read-only view of a game for achievement checks: turn progress, board cells, per-turn rolls,
 * total score and upper and lower section scores.
 */
using System.Collections.Generic;

namespace TorneVik.Dice.Common
{
    public interface IAchievementInspectorClientGameState
    {
        int TurnCount { get; }
        int[] CurrentTurn { get; }
        bool GameOver { get; }

        int[] GameBoard { get; }

        List<List<Roll>> Rolls { get; }

        int GetScore();

        IEnumerable<int> GetUpperBoard();
        IEnumerable<int> GetLowerBoard();

        int GetUpperScoreForBonus();
        int GetUpperScore();
        int GetLowerScore();
    }
}
