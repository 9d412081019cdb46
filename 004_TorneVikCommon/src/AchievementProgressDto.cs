/*
 * Protobuf record of one user's progress on the achievement whose Id it holds, with its status and
 * optional expiry.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AchievementProgressDto
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public long MetricProgress { get; set; }
        [ProtoMember(3)] public AchievementStatus Status { get; set; }
        [ProtoMember(4)] public DateTime? ValidTo { get; set; }
    }
}
