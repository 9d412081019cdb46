/*
 * Protocol Buffers contract for a store listing: an IapSku string, debit and credit inventory
 * adjustments, an optional per-customer purchase limit and string display details.
 */
namespace TorneVik.Common {
    using System.Collections.Generic;

    using ProtoBuf;

    [ProtoContract]
    public class StoreListingSkuDto {
        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public string IapSku { get; set; }
        [ProtoMember(3)]
        public InventoryAdjustmentDto Debit { get; set; }
        [ProtoMember(4)]
        public InventoryAdjustmentDto Credit { get; set; }
        [ProtoMember(5)]
        public int? PurchaseLimitPerCustomer { get; set; }
        /// <summary>
        /// Three properties refer back to this same type, so a listing can nest related listings to
        /// any depth.
        /// </summary>
        [ProtoMember(6)]
        public StoreListingSkuDto OriginalListing { get; set; }
        [ProtoMember(7)]
        public StoreListingSkuDto FallbackListing { get; set; }
        [ProtoMember(8)]
        public Dictionary<string, string> DisplayDetails { get; set; }
        [ProtoMember(9)]
        public StoreListingSkuDto SecondaryListing { get; set; }
    }
}
