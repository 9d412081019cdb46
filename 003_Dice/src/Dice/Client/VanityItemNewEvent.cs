using TorneVik.Common;

namespace Dice.Client
{
    // to not raise this event too often when 'NEW' flag is removed from vanity item
    // for tracking use, we raise this event when equiping a vanity item instead.
    /// <summary>
    /// Raised when vanity item is new. (If 'NEW' flag is set by server)
    /// This event should be raised when a vanity item is equiped.
    /// </summary>
    public class VanityItemNewEvent : IDomainEvent
    {
        public VanityItemNewEvent()
        {
        }

        /// <summary>
        /// Gets or sets the a vanity inventory identifier.
        /// </summary>
        /// <value>The commodity key.</value>
        public string CommodityKey { get; set; }

        /// <summary>
        /// Gets or sets whether or not the item was 'NEW' (flag was not yet removed) when the item was being equiped.
        /// </summary>
        /// <value><c>true</c> if is new; otherwise, <c>false</c>.</value>
        public bool IsNew { get; set; }
    }
}
