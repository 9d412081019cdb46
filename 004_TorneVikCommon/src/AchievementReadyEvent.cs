/*
 * Domain event carrying the AchievementDto of one achievement that is ready.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AchievementReadyEvent : IDomainEvent
    {
        [ProtoMember(1)] public AchievementDto Achievement { get; set; }
    }
}
