/*
 * The subtype of a tournament, numbered 0 to 2; None is 0.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum TournamentSubType
    {
        [ProtoEnum]
        None = 0,
        [ProtoEnum]
        Friend = 1,
        [ProtoEnum]
        Country = 2
    }
}
