/*
 * Domain event whose only payload is a settable flag named IsMenuReady.
 */
using TorneVik.Common;

namespace Dice.Client
{    
    public class DMSHelpLoadedEvent : IDomainEvent
    {
        public DMSHelpLoadedEvent()
        {
        }

        public bool IsMenuReady { get; set; }
    }
}
