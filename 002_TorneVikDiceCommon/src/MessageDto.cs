/*
 * Converts a stored message into a wire DTO seen from one user's side of a two-person
 * conversation.
 */
using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class MessageDto
    {
        public MessageDto() {}

        /// <summary>
        /// ToPlayerId is whichever party did not send the message. With userId 5 and
        /// recipientUserId 9, a message from 5 goes to 9, and any other sender yields 5. IsSystem
        /// is true only for MessageType.System.
        /// </summary>
        public MessageDto(TorneVik.Common.Message m, int userId, int recipientUserId) {
            this.MessageId = m.Id;
            this.FromPlayerId = m.SenderUserId;
            this.ToPlayerId = m.SenderUserId == userId ? recipientUserId : userId;
            this.IsSystem = (m.MessageType == MessageType.System);
            this.Text = m.Text;
            this.CreatedDate = m.SentDate;
        }

        [ProtoMember(1)]
        public long MessageId { get; set; }

        [ProtoMember(2)]
        public int FromPlayerId { get; set; }

        [ProtoMember(3)]
        public bool IsSystem { get; set; }

        [ProtoMember(4)]
        public string Text { get; set; }

        [ProtoMember(5)]
        public DateTime CreatedDate { get; set; }

        [ProtoMember(6)]
        public int ToPlayerId { get; set; }
    }
}
