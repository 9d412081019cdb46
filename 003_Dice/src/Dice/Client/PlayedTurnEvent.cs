/*
 * Domain event payload for a played turn: turn number, winning flag, game and scored board cell.
 */
using Dice.Client.Modules.Game;
using TorneVik.Common;

namespace Dice.Client
{
    public class PlayedTurnEvent : IDomainEvent
    {
        public int TurnNumber { get; set; }
        public bool IsWinning { get; set; }
        public Game Game { get; set; }
        public GameBoardCellViewModel ScoredCell { get; set; }
    }
}
