/*
 * Domain event that carries an updated push token string.
 */
using TorneVik.Common;

public class PushTokenUpdatedEvent : IDomainEvent
{
    public string PushToken { get; set; }
}
