/*
 * Protocol Buffers response listing gifts and inventory as InventoryInfo entries and purchases as
 * CommodityInfoDto entries; its tag numbers, which skip 3, must stay fixed for existing data to
 * decode.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class V3PurchaseCreateResponse
    {
        [ProtoMember(1)]
        public IList<InventoryInfo> Gifts { get; set; }

        [ProtoMember(2)]
        public IList<InventoryInfo> Inventory { get; set; }

        [ProtoMember(4)]
        public List<CommodityInfoDto> Purchases { get; set; }

        [ProtoMember(5)]
        public List<CommodityInfoDto> PurchasedItems { get; set; }
    }
}
