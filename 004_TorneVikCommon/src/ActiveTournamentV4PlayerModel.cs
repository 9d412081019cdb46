/*
 * A player's standing in an active tournament: optional best score, free-entry flag and entry
 * count.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ActiveTournamentV4PlayerModel
    {
        [ProtoMember(1)] public long? HighScore { get; set; }
        [ProtoMember(2)] public bool HasFreeEntry { get; set; }
        [ProtoMember(3)] public int NumEntries { get; set; }
    }
}
