/*
 * Domain event payload with the level reached and its achievement progress.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class LeveledUpEvent : IDomainEvent
    {
        public int LevelReached { get; set; }
        public AchievementWithProgress Achievement { get; set; }
    }
}
