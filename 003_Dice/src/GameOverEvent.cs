/*
 * Domain event that hands a Game instance to its handlers, with nothing else.
 */
using TorneVik.Common;
using Dice.Client.Modules.Game;

public class GameOverEvent : IDomainEvent
{
    public GameOverEvent()
    {
    }

    public Game Game { get; set; }
}
