/*
 * The abstract base for requests that change an existing game, identified by GameId.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public abstract class MutateGameRequest : Request
    {
        [ProtoBuf.ProtoMember(1)]
        public string GameId { get; set; }
    }
}
