/*
 * Wraps a list of tournament summaries as one protobuf message.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentInfoResponse
    {
        [ProtoMember(1)] public List<TournamentInfoDto> TournamentInfo { get; set; }
    }
}
