/*
 * Holds a list of tournament history entries as a protobuf contract, also tagged with the generic
 * Response<> type.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType( typeof( Response<> ) )]
    public class TournamentHistoryResponse
    {
        [ProtoMember( 1 )] public List<TournamentHistoryModel> TournamentHistory { get; set; }
    }
}
