/*
 * Protobuf enum of client platforms; All has value 0, which is also what an unset field reads as.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum Platform
    {
        [ProtoEnum]
        All = 0,
        [ProtoEnum]
        iOS = 1,
        [ProtoEnum]
        Android = 2,
        [ProtoEnum]
        Facebook = 3,
        [ProtoEnum]
        Mac = 4,
        [ProtoEnum]
        Windows = 5
    }
}
