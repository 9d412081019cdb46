using TorneVik.Common;

/// <summary>
/// Raised when a triple replay is used.
/// </summary>
public class TripleReplayUsedEvent : IDomainEvent
{
    /// <summary>
    /// Carries no data; the event type alone is the signal.
    /// </summary>
    public TripleReplayUsedEvent()
    {
    }
}
