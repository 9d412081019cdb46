/*
 * Domain event with no data, so its type alone is the signal.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class AdsAvailabilityChangedEvent : IDomainEvent
    {
        public AdsAvailabilityChangedEvent()
        {
        }
    }
}
