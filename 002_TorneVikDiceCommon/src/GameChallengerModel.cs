/*
 * Extends the player model with the challenger's rolled dice and bonus-roll and rewind counters.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class GameChallengerModel : GamePlayerModel
    {
        /// <summary>
        /// These tags start at 101, well away from the base class tags 1–11.
        /// </summary>
        [ProtoBuf.ProtoMember(101)]
        public int[] RolledDice { get; set; }

        [ProtoBuf.ProtoMember(102)]
        public int GameBonusRollCount { get; set; }

        [ProtoBuf.ProtoMember(103)]
        public int BonusRollsUsed { get; set; }

        [ProtoBuf.ProtoMember(104)]
        public int BonusRollsSpent { get; set; }

        [ProtoBuf.ProtoMember(105)]
        public int RewindsUsed { get; set; }
    }
}
