/*
 * Serializable summary of a roll: its category, points and dice. The constructor copies these from
 * an IAchievementInspectorRollCategoryWithPoints and rejects null, and CategoryOrdinal exposes the
 * enum's integer value without being serialized.
 */
using System;
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class LastRollDto
    {
        public LastRollDto() { }

        public LastRollDto(IAchievementInspectorRollCategoryWithPoints value)
        {
            if (value == null) throw new ArgumentNullException("value");

            this.Category = value.Category;
            this.Points = value.Points;
            this.Dice = value.Dice;
        }

        [ProtoMember(1)]
        public RollCategory Category { get; set; }
        public int CategoryOrdinal => (int) Category;

        [ProtoMember(2)]
        public int Points { get; set; }

        [ProtoMember(3)]
        public int[] Dice { get; set; }
    }
}
