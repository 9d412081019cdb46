/*
 * Domain event with one held flag per die and a tutorial flag.
 */
using TorneVik.Common;

public class PlayerHeldDiceChangedEvent : IDomainEvent
{
    public PlayerHeldDiceChangedEvent()
    {
    }
    
    public bool[] DiceHeld { get; set; }
    
    public bool isTutorial { get; set; }
}
