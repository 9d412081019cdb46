/*
 * Protobuf response listing sent aid, using the same AidInboxEntry type as the inbox response.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class AidSentResponse
    {
        [ProtoMember(1)]
        public List<AidInboxEntry> Sent { get; set; }
    }
}
