/*
 * Protobuf enum choosing which part of a leaderboard to load: Auto, Top, Near or Bottom.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum LeaderboardLoadBehavior
    {
        [ProtoEnum]
        Auto = 0,
        [ProtoEnum]
        Top = 1,
        [ProtoEnum]
        Near = 2,
        [ProtoEnum]
        Bottom = 3
    }
}
