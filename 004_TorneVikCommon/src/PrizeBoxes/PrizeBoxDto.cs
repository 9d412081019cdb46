/*
 * Protobuf contract for one prize box instance: its id, the id of its box type, a date, whether it
 * was claimed, and the list of contents it holds.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;


namespace TorneVik.Common.PrizeBoxes
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))] [ProtobufGenericType(typeof(Response<List<PrizeBoxDto>>))]
    public class PrizeBoxDto
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string PrizeBoxTypeId { get; set; }

        [ProtoMember(3)]
        public DateTime Date { get; set; }

        [ProtoMember(4)]
        public bool Claimed { get; set; }

        [ProtoMember(5)]
        public List<PrizeBoxContentDto> Contents { get; set; }
    }
}
