using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Values match CommodityItemType: Own is Inventory (0), Giftable is 2.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum InventoryItemType
    {
        [ProtoEnum]
        Own = 0,
        [ProtoEnum]
        Giftable = 2
    }
}
