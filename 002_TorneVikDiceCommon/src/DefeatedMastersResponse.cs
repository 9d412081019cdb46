/*
 * Protobuf response payload that lists defeated-master records and is marked with
 * ProtobufGenericType referencing Response<>.
 */
namespace TorneVik.Dice.Common
{
    using System.Collections.Generic;

    using ProtoBuf;

    [ProtoContract]
    [TorneVik.Common.ProtobufGenericType(typeof(TorneVik.Common.Response<>))]
    public class DefeatedMastersResponse
    {
        public DefeatedMastersResponse() { }

        [ProtoMember(1)]
        public List<DefeatedMasterModel> DefeatedMasters { get; set; }
    }
}
