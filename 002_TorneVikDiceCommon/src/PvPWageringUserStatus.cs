/*
 * Wagering state for a user. Enabled is zero, so a default-initialized value reads as enabled. The
 * other members name why wagering is off.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// Indicates wagering ability for a user.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum PvPWageringUserStatus
    {
        [ProtoBuf.ProtoEnum]
        Enabled = 0,
        [ProtoBuf.ProtoEnum]
        DisabledCheater = 1,
        [ProtoBuf.ProtoEnum]
        DisabledBanned = 2,
        [ProtoBuf.ProtoEnum]
        FeatureDisabled = 3
    }
}
