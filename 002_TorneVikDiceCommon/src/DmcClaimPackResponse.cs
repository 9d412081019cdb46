/*
 * Response to a pack claim. It lists the claimed collectibles, each with its commodity key, the
 * quantity received and a flag marking whether its maximum was reached.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class DmcClaimPackResponse
    {
        [ProtoMember(1)]
        public List<DmcClaimedCollectibleDto> Collectibles { get; set; }
    }

    [ProtoContract]
    public class DmcClaimedCollectibleDto
    {
        [ProtoMember(1)]
        public string CommodityKey { get; set;}

        [ProtoMember(2)]
        public int Quantity { get; set; }

        [ProtoMember(3)]
        public bool MaxReached { get; set; }
    }
}
