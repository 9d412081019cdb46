/*
 * Protobuf response that carries a list of PrizeBoxTypeDto entries in field 1.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

namespace TorneVik.Common.PrizeBoxes
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))]
    public class PrizeBoxTypesResponse
    {
        [ProtoMember(1)]
        public List<PrizeBoxTypeDto> PrizeBoxTypes { get; set; }
    }
}
