/*
 * A base reply type whose content is exactly GameStateModel's game, tower status and global
 * bonus-roll count.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class GameResponse : GameStateModel
    {
    }
}
