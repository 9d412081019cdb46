/*
 * Protobuf contract for a user's presence: a status and an optional last-activity time.
 */
using ProtoBuf;
using System;

namespace TorneVik.Common.Presence
{
    [ProtoContract]
    public class PresenceDto
    {
        [ProtoMember(1)]
        public DateTime? LastActivity { get; set; }

        [ProtoMember(2)]
        public PresenceStatus Status { get; set; }
    }
}
