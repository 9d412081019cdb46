/*
 * Protobuf contract that declares no fields; AchievementGetResponse refers to it.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class DailyAchievementReward
    {
    }
}
