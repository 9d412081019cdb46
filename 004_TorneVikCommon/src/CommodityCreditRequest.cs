/*
 * Asks for a commodity quantity to be credited to a user, as a protobuf request. The constructor
 * copies identity and amount from an ICommodityCredit, and the caller chooses the ledger entry
 * type. CommodityId, TransactionData and MinimumFinalBalance have no ProtoMember attribute, so
 * protobuf-net does not serialize them. ShallowCopy duplicates a request.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class CommodityCreditRequest : Request
    {
        public CommodityCreditRequest() { }
        
        /// <summary>
        /// Copies identity and quantity from the credit; only Giftable maps to a giftable inventory
        /// entry, every other item type becomes Own.
        /// </summary>
        public CommodityCreditRequest(int userId, ICommodityCredit credit, LedgerEntryType type)
        {
            UserId = userId;
            CommodityId = credit.CommodityId;
            CommodityKey = credit.CommodityKey;
            Quantity = credit.Quantity;
            LedgerEntryType = type;
            // The memo is fixed; reference fields and TransactionId stay at their defaults for the
            // caller to set.
            Memo = "Credit";
            ItemType = credit.ItemType == CommodityItemType.Giftable ? InventoryItemType.Giftable : InventoryItemType.Own;
        }
        
        [ProtoMember(1)] public int UserId { get; set; }

        /// <summary>
        /// Use <see cref="CommodityKey"/> instead.
        /// </summary>
        [Obsolete("Use CommodityKey instead")]
        public int? CommodityId { get; set; }

        [ProtoMember(2)] public string CommodityKey { get; set; }
        [ProtoMember(3)] public int Quantity { get; set; }
        [ProtoMember(4)] public LedgerEntryType LedgerEntryType { get; set; }
        [ProtoMember(5)] public string Memo { get; set; }
        [ProtoMember(6)] public ReferenceType ReferenceType { get; set; }
        [ProtoMember(7)] public string ReferenceId { get; set; }
        [ProtoMember(8)] public ReferenceAction? ReferenceAction { get; set; }
        [ProtoMember(9)] public InventoryItemType ItemType { get; set; }
        [ProtoMember(11)] public string TransactionId { get; set; }
        public Dictionary<string, object> TransactionData { get; set; }
        public int? MinimumFinalBalance { get; set; }

        public CommodityCreditRequest ShallowCopy()
        {
            // MemberwiseClone copies field values only, so the copy and the original share the
            // same TransactionData dictionary. A change to that dictionary through one is seen
            // through the other.
            return (CommodityCreditRequest)MemberwiseClone();
        }
    }
}
