/*
 * Wraps a list of MessageDto for a response, and Messages is not initialized, so it stays null
 * until set.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class MessageDtosResponse
    {
        public MessageDtosResponse() { }

        [ProtoMember(1)]
        public List<MessageDto> Messages { get; set; }
    }
}
