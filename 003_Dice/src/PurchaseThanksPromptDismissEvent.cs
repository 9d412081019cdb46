using TorneVik.Common;

/// <summary>
/// Raised when purchase thanks prompt was dismissed.
/// </summary>
public class PurchaseThanksPromptDismissEvent : IDomainEvent
{
    /// <summary>
    /// Carries no data; the event type alone is the signal.
    /// </summary>
    public PurchaseThanksPromptDismissEvent()
    {
    }
}
