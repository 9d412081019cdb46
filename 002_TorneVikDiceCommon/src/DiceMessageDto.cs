/*
 * Protobuf record of one chat message in a game: its id, creation time, game id, text, sender and
 * recipient player ids, and a system-message flag.
 */
namespace TorneVik.Dice.Common
{
    using System;

    using ProtoBuf;

    using TorneVik.Common.PrizeBoxes;

    [ProtoContract]
    public class DiceMessageDto
    { 
        public DiceMessageDto() { }

        [ProtoMember(1)]
        public Int32 Id { get; set; }

        [ProtoMember(2)]
        public DateTime Created { get; set; }

        [ProtoMember(3)]
        public Int32 GameId { get; set; }

        [ProtoMember(4)]
        public String Msg { get; set; }

        [ProtoMember(5)]
        public Int32 PlayerId { get; set; }

        [ProtoMember(6)]
        public Int32 RecipientId { get; set; }

        [ProtoMember(7)]
        public Boolean IsSystem { get; set; }
    }
}
