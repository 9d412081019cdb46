/*
 * Response payload that returns a list of collections, with their themed sets and collectibles
 * nested inside.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class DiceMasterCollectionsResponse
    {
        [ProtoMember(1)]
        public List<DmcCollectionDto> Collections { get; set; }
    }
}
