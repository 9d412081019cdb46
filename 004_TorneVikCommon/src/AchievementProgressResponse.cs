/*
 * Protobuf payload, wrapped in Response<>, that maps achievement ids to progress records and
 * carries the user's achievement summary beside them.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class AchievementProgressResponse
    {
        /// <summary>
        /// Keyed by achievement id.
        /// </summary>
        [ProtoMember(1)] public Dictionary<int, AchievementProgressDto> Progress { get; set; }
        [ProtoMember(2)] public UserAchievementsV4Dto UserAchievements { get; set; }
    }
}
