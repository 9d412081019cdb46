/*
 * Domain event that carries a single game id string.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class ChatMessagesReceivedEvent : IDomainEvent
    {
        public string GameId { get; set; }
    }
}
