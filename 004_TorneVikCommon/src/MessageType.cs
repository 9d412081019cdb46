/*
 * Protobuf enum of message kinds, numbered from 1, so 0 has no name.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum MessageType
    {
        [ProtoEnum]
        Chat = 1,
        [ProtoEnum]
        Winks = 2,
        [ProtoEnum]
        System = 3
    }
}
