/*
 * Protobuf contract that carries a game's board as integer cells, a game-over flag and the number
 * of turns.
 */
namespace TorneVik.Dice.Common
{
    using System;

    using ProtoBuf;

    [ProtoContract]
    public class ClientGameStateModel
    {
        public ClientGameStateModel() { }

        [ProtoMember(1)]
        public Int32[] GameBoard { get; set; }

        [ProtoMember(2)]
        public Boolean GameOver { get; set; }

        [ProtoMember(3)]
        public Int32 TurnCount { get; set; }
    }


}
