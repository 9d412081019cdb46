/*
 * Leaderboard query whose nullable fields let a sender leave AroundUser, Start or PageSize unset
 * rather than sending zero.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class SimpleLeaderboardRequest
    {
        [ProtoMember(1)]
        public int? AroundUser { get; set; }

        [ProtoMember(2)]
        public long? Start { get; set; }

        [ProtoMember(3)]
        public int? PageSize { get; set; }

        [ProtoMember(4)]
        public bool IncludePlayers { get; set; }
    }
}
