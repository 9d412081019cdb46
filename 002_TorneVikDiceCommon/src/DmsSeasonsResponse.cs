/*
 * Protobuf response payload that lists active seasons, each paired with a player's standing.
 */
namespace TorneVik.Dice.Common
{
    using System.Collections.Generic;
    using ProtoBuf;

    [ProtoContract]
    [TorneVik.Common.ProtobufGenericType(typeof(TorneVik.Common.Response<>))]
    public class DmsSeasonsResponse
    {
        [ProtoMember(1)]
        public List<DmsSeasonDto> ActiveSeasons { get; set; }
    }
}
