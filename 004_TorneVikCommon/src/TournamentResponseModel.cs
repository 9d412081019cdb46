/*
 * Carries the list of active tournaments, each a TournamentModel, as one protobuf message.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class TournamentResponseModel
    {
        [ProtoMember(1)]
        public List<TournamentModel> ActiveTournaments { get; set; }
    }
}
