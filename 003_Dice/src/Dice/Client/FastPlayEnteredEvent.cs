/*
 * Domain event payload that carries a single integer cost.
 */
namespace Dice.Client
{
    public class FastPlayEnteredEvent : TorneVik.Common.IDomainEvent
    {
        public int Cost { get; set; }
    }
}
