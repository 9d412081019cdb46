/*
 * Domain event with no fields; only its type is meaningful to handlers.
 */
using TorneVik.Common;

public class MisteryDiceRevealAnimationReadyForRemovalEvent : IDomainEvent
{
    public MisteryDiceRevealAnimationReadyForRemovalEvent()
    {
    }
}
