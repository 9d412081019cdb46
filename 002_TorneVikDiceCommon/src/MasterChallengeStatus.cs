/*
 * Master challenge states numbered 0 to 2, with no ProtoEnum attributes on the members.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract()]
    public enum MasterChallengeStatus
    {
        NotStarted = 0,
        InProgress = 1,
        Expired = 2
    }
}
