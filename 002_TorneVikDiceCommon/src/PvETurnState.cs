/*
 * Records one turn's roll category, points and dice.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class PvETurnState : IAchievementInspectorRollCategoryWithPoints
    {
        [ProtoBuf.ProtoMember(1)]
        public RollCategory Category { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public int Points { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int[] Dice { get; set; }

        /// <summary>
        /// This member has no ProtoMember tag, so it is not serialized and is null after a round
        /// trip.
        /// </summary>
        public Roll[][] Rolls { get; set; }
    }
}
