/*
 * Domain event with no fields; handlers react to its type alone.
 */
using TorneVik.Common;

public class MysteryDiceRevealAnimationCompleteEvent : IDomainEvent
{
    public MysteryDiceRevealAnimationCompleteEvent()
    {
    }
}
