/*
 * Protobuf request for sending a message to one recipient user, with optional attachment data in
 * field 4.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class MessageCreateRequest : Request
    {
        /// <summary>
        /// Obsolete without the error flag only raises a compiler warning, so field 1 is still
        /// serialized when set.
        /// </summary>
        [System.Obsolete("in legacy dice, conversationId is the gameId, wheel and dice unity don't need to set it.")]
        [ProtoMember(1)]
        public string ConverationId { get; set; }
        [ProtoMember(2)]
        public int RecipientUserId { get; set; }
        [ProtoMember(3)]
        public string Message { get; set; }
        [ProtoMember(4)]
        public AttachmentCreateRequest Attachment { get; set; }
    }
}
