/*
 * Tournament states, numbered explicitly from 0 to 5. Started is 5 and is a different value from
 * InProgress, which is 1.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum TournamentStatus
    {
        [ProtoEnum]
        NotStarted = 0,
        [ProtoEnum]
        InProgress = 1,
        [ProtoEnum]
        Ended = 2,
        [ProtoEnum]
        Final = 3,
        [ProtoEnum]
        Closed = 4,
        [ProtoEnum]
        Started = 5
    }
}
