/*
 * IDomainEvent payload serialized with protobuf-net, carrying a tree key, a game id, the player's
 * and the opponent's scores, and an outcome flag.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common.TreeClimb
{
    [ProtoContract]
    [ServerEventData]
    public class TreeClimbGameFinalizedEvent : IDomainEvent
    {
        [ProtoMember(1)]
        public string TreeKey { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false; protobuf-net writes nothing for null.
        /// </summary>
        [ProtoMember(2)]
        public bool? Won { get; set; }

        [ProtoMember(3)]
        public int CurrentScore { get; set; }

        [ProtoMember(4)]
        public string GameId { get; set; }

        [ProtoMember(5)]
        public int OpponentScore { get; set; }
    }
}
