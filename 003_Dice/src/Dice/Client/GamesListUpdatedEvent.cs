/*
 * Domain event payload with three game counts: PvP games on their turn, and PvP and tournament
 * games on yours.
 */
using Dice.Client.Modules.Game;
using TorneVik.Common;

namespace Dice.Client
{
    public class GamesListUpdatedEvent : IDomainEvent
    {
        public int NumPvPTheirTurnGames { get; set; }
        public int NumPvPYourTurnGames { get; set; }
        public int NumTournamentYourTurnGames { get; set; }
    }
}
