/*
 * Response payload pairing one tree's state with an acknowledged score, serialized through
 * protobuf-net.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common.TreeClimb
{
    [ProtoContract] 
    [ProtobufGenericType(typeof(Response<TreeClimbAcknowledgeResponse>))]
    public class TreeClimbAcknowledgeResponse
    {
        [ProtoMember(1)]
        public TreeClimbDto Tree { get; set; }

        [ProtoMember(2)]
        public int LastAcknowledgedScore { get; set; }
    }
}
