/*
 * Protocol Buffers contract pairing an inventory snapshot with the adjustments of an inventory
 * transaction.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class InventoryTransactionResponse
    {
        [ProtoMember(1)]
        public InventoryResponse Inventory { get; set; }

        [ProtoMember(2)]
        public InventoryAdjustmentDto Adjustments { get; set; }
    }
}
