/*
 * Boss challenge game states for protobuf-net, sent as the explicit numbers 0, 3, 4, 5 and 9.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract()]
    public enum BossChallengeGameStatus
    {
        [ProtoBuf.ProtoEnum]
        NotStarted = 0,
        [ProtoBuf.ProtoEnum]
        Playing = 3,
        [ProtoBuf.ProtoEnum]
        Won = 4,
        [ProtoBuf.ProtoEnum]
        Tied = 5,
        [ProtoBuf.ProtoEnum]
        Lost = 9
    }

}
