/*
 * Protobuf contract for a prize box type: its id, its singular and plural names, a description,
 * closed and opened image paths, and its list of PrizeBoxLootDto entries. Field numbers follow
 * declaration order from one to seven, so PluralName and Description come after the images on the
 * wire.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

namespace TorneVik.Common.PrizeBoxes
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))] [ProtobufGenericType(typeof(Response<List<PrizeBoxDto>>))]
    public class PrizeBoxTypeDto
    {

        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public List<PrizeBoxLootDto> Loot { get; set; }

        [ProtoMember(4)]
        public string ClosedImage { get; set; }

        [ProtoMember(5)]
        public string OpenedImage { get; set; }

        [ProtoMember(6)]
        public string PluralName { get; set; }

        [ProtoMember(7)]
        public string Description { get; set; }
    }
}
