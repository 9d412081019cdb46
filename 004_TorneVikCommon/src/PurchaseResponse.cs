/*
 * Protocol Buffers response for a purchase, combining the resulting inventory transaction with the
 * purchased store listing.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class PurchaseResponse
    {
        [ProtoMember(1)]
        public InventoryTransactionResponse TransactionResponse { get; set; }

        [ProtoMember(2)]
        public StoreListingSkuDto PurchasedStoreListing { get; set; }
    }
}
