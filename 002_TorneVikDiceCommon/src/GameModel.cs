/*
 * Holds the serializable snapshot of one game. It has two players, a status, optional timestamps,
 * rewind pricing, three tower positions and the last roll.
 */
using System;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class GameModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// Player1 is typed as GameChallengerModel and Player2 as the plain GamePlayerModel, so
        /// only the first player carries dice and bonus-roll counters.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public int CurrentPlayerId { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int? WinningPlayerId { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public PvEGameStatus Status { get; set; }

        /// <summary>
        /// Both this member and Status are read from and written to the same field, so setting
        /// either one changes the other.
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public int StatusOrdinal
        {
            get
            {
                return (int)this.Status;
            }

            set
            {
                // Setting this to n stores (PvEGameStatus)n even when n names no defined member,
                // because C# enum casts are not checked.
                this.Status = (PvEGameStatus)value;
            }
        }

        [ProtoBuf.ProtoMember(6)]
        public GameChallengerModel Player1 { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public GamePlayerModel Player2 { get; set; }

        /// <summary>
        /// The three nullable dates are null when they have not been set.
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public DateTime? LastMoveDate { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public DateTime? GameOverDate { get; set; }

        [ProtoBuf.ProtoMember(10)]
        public DateTime? Expiration { get; set; }

        /// <summary>
        /// RewindCost is nullable, and RewindCostKey is a separate string that travels alongside
        /// it.
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public int? RewindCost { get; set; }

        [ProtoBuf.ProtoMember(12)]
        public string RewindCostKey { get; set; }

        [ProtoBuf.ProtoMember(13)]
        public bool ShowRewindPrompt { get; set; }

        [ProtoBuf.ProtoMember(14)]
        public TowerPositionModel CurrentPosition { get; set; }

        [ProtoBuf.ProtoMember(15)]
        public TowerPositionModel WinPosition { get; set; }

        [ProtoBuf.ProtoMember(16)]
        public TowerPositionModel LossPosition { get; set; }

        [ProtoBuf.ProtoMember(17)]
        public TurnModel LastRoll { get; set; }
    }
}
