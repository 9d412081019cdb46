/*
 * Domain event carrying the details of a purchase credit: the price in cents, storefront name,
 * product and store SKU identifiers, and the inventory adjustment. Every property is a settable
 * auto-property that the code raising the event fills in.
 */
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when purchased amount is received from titan server.
    /// </summary>
    public class PurchaseCreditedEvent : IDomainEvent
    {
        public PurchaseCreditedEvent()
        {
        }

        public int PriceInCents
        {
            get;
            set;
        }
        public string StorefrontName
        {
            get;
            set;
        }

        public string ProductId
        {
            get;
            set;
        }

        public string StoreSkuId
        {
            get;
            set;
        }

        public InventoryAdjustmentDto Adjustments
        {
            get;
            set;
        }
    }
}
