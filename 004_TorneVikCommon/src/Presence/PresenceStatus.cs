using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Common.Presence
{
    /// <summary>
    /// Available shows the green presence icon and Away the yellow one; Busy and Unknown show none.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum PresenceStatus
    {
        [ProtoEnum]
        Available = 0,
        [ProtoEnum]
        Away = 1,
        [ProtoEnum]
        Busy = 2,
        [ProtoEnum]
        Unknown = 3
    }
}
