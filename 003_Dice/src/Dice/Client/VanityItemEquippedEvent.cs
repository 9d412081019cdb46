using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when vanity item is changed by switching the current vanity type to an other.
    /// </summary>
    public class VanityItemEquippedEvent : IDomainEvent
    {
        public VanityItemEquippedEvent()
        {
        }

        /// <summary>
        /// Gets or sets the inventory identifier of the vanity item added/new equipped.
        /// </summary>
        /// <value>The commodity key.</value>
        public string CommodityKey { get; set; }

        /// <summary>
        /// Gets or sets the vanity item collection size includes, if item is controlled and exist in collection. {vanCustomDieColor,vanDorreRingColor,vanDieSet,vanEmoteSet"
		/// </summary>
		/// <value>The size of the collection.</value>
		public int CollectionSize { get; set; }

        /// <summary>
        /// Gets or sets if vanity item is standard or not.
        /// </summary>
        /// <value><c>true</c> if this instance is standard; otherwise, <c>false</c>.</value>
        public bool IsStandard { get; set; }

        /// <summary>
        /// Gets or sets the vanity domain {vanCustomDieColor,vanDorreRingColor,vanDieSet,vanEmoteSet"
        /// </summary>
        /// <value>The vanity domain.</value>
        public string VanityDomain { get; set; }
    }
}
