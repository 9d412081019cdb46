/*
 * Domain event payload that carries one string type value.
 */
namespace Dice.Client
{
    public class AwardClaimedEvent : TorneVik.Common.IDomainEvent
    {
        public string Type { get; set; }
    }
}
