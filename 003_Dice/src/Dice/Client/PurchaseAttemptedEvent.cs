using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when purchase attempt received result (success/failure) from app stores.
    /// This event will be raised when user canceled the purchase as well, which will then
    /// have properties as Success = false and Error = User Canceled.
    /// </summary>
    public class PurchaseAttemptedEvent : IDomainEvent
    {
        /// <summary>
        /// Parameterless constructor leaves every property at its default so callers can fill them
        /// in one by one.
        /// </summary>
        public PurchaseAttemptedEvent() { }

        public PurchaseAttemptedEvent(StoreListingSkuDto listing, string context)
        {
            // A null listing yields an event with only default values; Context is not set either.
            if (listing == null)
            {
                return;
            }
            this.GameSku = listing.Name;
            this.StoreSku = listing.IapSku;

            // Only the first debit adjustment is read. With no adjustments both amounts stay 0.
            if (listing.Debit != null && listing.Debit.Adjustments.NullSafeCount() > 0)
            {
                var localQuantity = listing.Debit.Adjustments[0].Quantity;
                this.AmountLocal = localQuantity;
                // AmountUs takes the same number as AmountLocal, and LocalCurrencyType is never
                // set here.
                this.AmountUs = localQuantity;
            }

            // A listing with an OriginalListing counts as on sale.
            this.IsOnSale = listing.OriginalListing != null;
            this.Context = context;
        }

        public bool Success { get; set; }

        public string Error { get; set; }

        public int AmountLocal { get; set; }

        public int AmountUs { get; set; }

        public string LocalCurrencyType { get; set; }

        public bool IsOnSale { get; set; }

        public string StoreSku { get; set; }

        public string GameSku { get; set; }

        public string Context { get; set; }

        /// <summary>
        /// Context is not part of this text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[PurchaseAttemptedEvent: Success={0}, Error={1}, AmountLocal={2}, AmountUs={3}, LocalCurrencyType={4}, IsOnSale={5}, StoreSku={6}, GameSku={7}]", Success, Error, AmountLocal, AmountUs, LocalCurrencyType, IsOnSale, StoreSku, GameSku);
        }
    }
}
