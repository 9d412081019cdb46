/*
 * Domain event with no fields; handlers react to its type alone.
 */
using TorneVik.Common;

public class MysteryDiceRevealAnimationDiceShowEvent : IDomainEvent
{
    public MysteryDiceRevealAnimationDiceShowEvent()
    {
    }
}
