/*
 * Domain event whose single flag reports whether a modal is active.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class ModalActiveEvent : IDomainEvent
    {
        public bool IsActive { get; set; }
    }
}
