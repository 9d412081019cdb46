/*
 * A game-state reply that also lists the achievements completed by the change.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class MutateGameResponse : GameResponse
    {
        /// <summary>
        /// Tag 201 is kept clear of the inherited tags 1–3. An unset or null value reads back as a
        /// shared empty array.
        /// </summary>
        [ProtoBuf.ProtoMember(201)]
        public AchievementWithProgress[] CompletedAchievements
        {
            get
            {
                return _completedAchievements ?? EmptyAchievements;
            }

            set
            {
                _completedAchievements = value;
            }
        }

        private static readonly AchievementWithProgress[] EmptyAchievements = new AchievementWithProgress[0];
        private AchievementWithProgress[] _completedAchievements;
    }
}
