/*
 * Protobuf response that wraps one PrizeBoxTypeDto in field 1.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace TorneVik.Common.PrizeBoxes
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))]
    public class PrizeBoxTypeResponse
    {
        [ProtoMember(1)]
        public PrizeBoxTypeDto PrizeBoxType { get; set; }
    }
}
