/*
 * Protobuf enum for how a rank is shown: as a place, a percentage or a relative value.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum LeaderboardRankMethod
    {
        [ProtoEnum]
        RankPlace = 0,
        [ProtoEnum]
        Percentage = 1,
        [ProtoEnum]
        Relative = 2
    }
}
