/*
 * Protobuf enum of player kinds with fixed values 0 to 2.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum PlayerType
    {
        [ProtoEnum]
        Player = 0,
        [ProtoEnum]
        Bot = 1,
        [ProtoEnum]
        Whiztleberry = 2
    }
}
