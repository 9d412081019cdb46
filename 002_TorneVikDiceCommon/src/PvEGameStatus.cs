/*
 * Player-versus-environment game states, serialized under their explicit numbers. They repeat the
 * boss challenge values and add Resigned as 6.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [JsonNumeric]
    [ProtoBuf.ProtoContract()]
    public enum PvEGameStatus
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
        Resigned = 6,
        [ProtoBuf.ProtoEnum]
        Lost = 9
    }
}
