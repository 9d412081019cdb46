/*
 * A user's star counts; TotalStarsEarned is nullable, so a missing value stays distinct from zero.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class UserAchievementsV4Dto
    {
        [ProtoMember(1)] public int Stars { get; set; }
        [ProtoMember(2)] public int StarsInInventory { get; set; }
        [ProtoMember(3)] public int? TotalStarsEarned { get; set; }
    }
}
