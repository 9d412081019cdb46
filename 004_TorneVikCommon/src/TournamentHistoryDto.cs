/*
 * Pairs one tournament with a player's record in it and whether its leaderboard can be shown.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentHistoryDto
    {
        [ProtoMember( 1 )] public TournamentDto Tournament { get; set; }
        [ProtoMember( 2 )] public TournamentPlayerDto Player { get; set; }
        [ProtoMember( 3 )] public bool LeaderboardAvailable { get; set; }
    }
}
