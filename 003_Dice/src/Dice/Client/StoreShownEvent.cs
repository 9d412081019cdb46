using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when a user is about to browse the store. Can be from purchase
    /// prompts, store pane or other places.
    /// </summary>
    public class StoreShownEvent : IDomainEvent
    {
        public StoreShownEvent() { }

        /// <summary>
        /// Null unless the raiser names the storefront.
        /// </summary>
        public string Storefront { get; set; }
    }
}
