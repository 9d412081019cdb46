/*
 * Protobuf enum for a message's read state; Unknown is 0, the default for an unset value.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum MessageStatus
    {
        [ProtoEnum]
        Unknown = 0,
        [ProtoEnum]
        Unread = 1,
        [ProtoEnum]
        Sent = 2,
        [ProtoEnum]
        Read = 3
    }
}
