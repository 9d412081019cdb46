using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Non-generic leaderboard entry holding a plain UserInfo.
    /// </summary>
    [ProtoContract]
    public class LeaderboardUserInfoEntry : LeaderboardEntry<UserInfo>
    {
    }
}
