/*
 * Query for a game's message conversation, with optional sender and recipient ids, a BeforeDate
 * and an AfterId bound, and a ClearUnreadCount flag.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using ProtoBuf;

    using TorneVik.Common;

    [ProtoContract]
    public class MessageConversationRequest
    {
        public MessageConversationRequest() { }

        /// <summary>
        /// GameId is a string here, while DiceMessageDto stores it as an Int32.
        /// </summary>
        [ProtoMember(1)]
        public String GameId { get; set; }

        [ProtoMember(2)]
        public Nullable<Int32> SenderUserId { get; set; }

        [ProtoMember(3)]
        public Nullable<Int32> RecipientUserId { get; set; }

        [ProtoMember(4)]
        public Nullable<DateTime> BeforeDate { get; set; }

        [ProtoMember(5)]
        public Nullable<Int64> AfterId { get; set; }

        [ProtoMember(6)]
        public Nullable<Boolean> ClearUnreadCount { get; set; }
    }
}
