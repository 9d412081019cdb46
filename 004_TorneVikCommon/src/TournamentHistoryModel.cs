/*
 * Pairs tournament metadata with a finished player's record as one serialized history entry.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentHistoryModel
    {
        [ProtoMember( 1 )] public TournamentMetadataModel TournamentMetadata { get; set; }
        [ProtoMember( 2 )] public FinishedTournamentPlayerModel TournamentPlayer { get; set; }
    }
}
