/*
 * Response that carries the packs as PrizeBoxDto entries, along with an integer MultiPackOpen
 * value.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class DmcPackInventoryResponse
    {
        [ProtoMember(1)]
        public List<PrizeBoxDto> Packs { get; set; }

        [ProtoMember(2)]
        public int MultiPackOpen { get; set; }
    }
}
