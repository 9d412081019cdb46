/*
 * Protobuf-net response contract that carries the wagering buddies list under field tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class PvPWageringBuddiesListResponse
    {
        [ProtoMember(1)]
        public List<PvPWageringBuddy> Buddies { get; set; }
    }
}
