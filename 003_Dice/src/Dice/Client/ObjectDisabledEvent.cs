/*
 * Domain event whose only payload is a settable Name string.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class ObjectDisabledEvent : IDomainEvent
    {
        public ObjectDisabledEvent()
        {
        }

        public string Name { get; set; }
    }
}
