/*
 * Protobuf payload, wrapped in Response<>, grouping achievements with progress by scope and then
 * by type, next to the user's achievement summary and daily reward.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class AchievementGetResponse
    {
        [ProtoMember(1)] public Dictionary<AchievementScope, Dictionary<AchievementType, List<AchievementWithProgress>>> Achievements { get; set; }
        [ProtoMember(2)] public UserAchievementsV4Dto UserAchievements { get; set; }
        [ProtoMember(3)] public DailyAchievementReward DailyAchievementReward { get; set; }
    }
}
