/*
 * Result of a restore, holding the inventory transaction responses it produced and the restored
 * store listings as two separate lists.
 */
namespace TorneVik.Common {
    using System.Collections.Generic;

    using JetBrains.Annotations;

    using ProtoBuf;

    [PublicAPI]
    [ProtoContract]
    public class RestoreResponse {
        [ProtoMember(1)]
        public List<InventoryTransactionResponse> TransactionResponses { get; set; }
        [ProtoMember(2)]
        public List<StoreListingSkuDto> RestoredStoreListings { get; set; }
    }
}
