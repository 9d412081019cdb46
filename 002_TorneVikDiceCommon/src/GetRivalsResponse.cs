/*
 * Protobuf message holding a list of rival users in field 1, tagged with the generic Response<>
 * type.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
    public class GetRivalsResponse
    {
        [ProtoMember(1)]
        public List<UserInfo> Rivals { get; set; }
    }
}
