namespace TorneVik.Common
{
    /// <summary>
    /// Marker for events published to the domain event listeners.
    /// </summary>
    public interface IDomainEvent
    {
    }
}
