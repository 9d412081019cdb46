/*
 * Response carrying the player's scratchers as prize box records, tagged with the generic
 * Response<> type.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common.PrizeBoxes;

namespace TorneVik.Common.Scratchers
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class ScratchersResponse
    {
        [ProtoMember(1)]
        public List<PrizeBoxDto> Scratchers { get; set; }
    }
}
