/*
 * Request to update message state for a game, with an unread count, a cutoff time and a recipient
 * id, all of them nullable.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using ProtoBuf;

    [ProtoContract]
    public class MessagesUpdateRequest : TorneVik.Common.Request
    {
        public MessagesUpdateRequest() : base() { }

        [ProtoMember(1)]
        public String GameId { get; set; }

        [ProtoMember(2)]
        public Nullable<Int32> UnreadCount { get; set; }

        [ProtoMember(3)]
        public Nullable<DateTime> Cutoff { get; set; }

        [ProtoMember(4)]
        public Nullable<Int32> RecipientId { get; set; }
    }
}
