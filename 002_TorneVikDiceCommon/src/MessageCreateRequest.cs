/*
 * Request to post a chat message from one player to another, with an optional game id and a
 * system-message flag.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using ProtoBuf;

    using TorneVik.Common;
    
    [ProtoContract]
    public class MessageCreateRequest : Request
    {
        public MessageCreateRequest() : base() { }

        [ProtoMember(1)]
        public Int32 SenderPlayerId { get; set; }
        
        /// <summary>
        /// The type is nullable so that [Required] can detect a missing recipient; a plain Int32
        /// would hold 0 and always pass.
        /// </summary>
        [Required]
        [ProtoMember(2)]
        public Nullable<Int32> RecipientPlayerId { get; set; }

        [ProtoMember(3)]
        public String GameId { get; set; }

        [Required]
        [ProtoMember(4)]
        public String Message { get; set; }

        [ProtoMember(5)]
        public Boolean IsSystem { get; set; }
    }
}
