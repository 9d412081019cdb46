/*
 * Domain event with no payload; handlers react to its type alone.
 */
using TorneVik.Common;

public class DMSGameExpiredWhilePlayingEvent: IDomainEvent
{
    public DMSGameExpiredWhilePlayingEvent()
    {
    }
}
