/*
 * Domain event payload describing an inventory shortfall: context, cost key, required quantity and
 * amount short.
 */
namespace Dice.Client
{
    public class EventNeedsInventoryEvent : TorneVik.Common.IDomainEvent
    {
        public string Context { get; set; }
        public string CostKey { get; set; }
        public int CostQuantity { get; set; }
        public int CostShortBy { get; set; }
    }
}
