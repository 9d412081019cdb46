/*
 * Domain event payload that carries one string reward key.
 */
namespace Dice.Client
{
    public class AchievementClaimedEvent : TorneVik.Common.IDomainEvent
    {
        public string RewardKey { get; set; }
    }
}
