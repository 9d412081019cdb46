/*
 * Domain event carrying a game id, held dice values and a flag for skipping the roll animation.
 */
using TorneVik.Common;

public class PlayerRollsSkipAnimEvent : IDomainEvent
{
    public PlayerRollsSkipAnimEvent()
    {
    }

    public bool SkipRollAnimation { get; set; }

    public int[] HeldDice { get; set; }
    public string GameID { get; set; }
}
