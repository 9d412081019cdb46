/*
 * Protobuf response that carries a list of PrizeBoxDto entries in field 1.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

namespace TorneVik.Common.PrizeBoxes
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))]
    public class PrizeBoxesResponse
    {
        [ProtoMember(1)]
        public List<PrizeBoxDto> PrizeBoxes { get; set; }
    }
}
