/*
 * Domain event that carries a received PushMessage and a flag saying whether it arrived as the app
 * was opened.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class PushMessageReceivedEvent : IDomainEvent
    {
        public PushMessage Message { get; set; }
        public bool IsFromAppOpen { get; set; }

        public override string ToString()
        {
            return string.Format("[PushMessageReceivedEvent: Message={0}, IsFromAppOpen={1}]", Message, IsFromAppOpen);
        }
    }
}
