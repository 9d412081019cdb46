using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// An event drawn whenever the root canvas has changed and subscribers
    /// need to deal with these changes. For instance, any listening Popup
    /// views should dispose of their aligners if this occurs.
    /// </summary>
    public class RootCanvasLayoutChangedEvent : IDomainEvent
    {
    }
}
