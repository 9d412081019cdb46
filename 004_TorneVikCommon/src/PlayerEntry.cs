/*
 * A user id paired with a flag for whether that user was invited.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class PlayerEntry
    {
        [ProtoMember(1)] public int UserId { get; set; }
        [ProtoMember(2)] public bool Invited { get; set; }
    }
}
