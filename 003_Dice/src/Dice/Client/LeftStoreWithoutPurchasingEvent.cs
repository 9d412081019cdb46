/*
 * Domain event payload that carries one storefront name.
 */
namespace Dice.Client
{
    public class LeftStoreWithoutPurchasingEvent : TorneVik.Common.IDomainEvent
    {
        public string StorefrontName { get; set; }
    }
}
