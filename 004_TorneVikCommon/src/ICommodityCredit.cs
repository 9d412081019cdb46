/*
 * Read-only view of a commodity credit: item type, quantity, id and key.
 */
namespace TorneVik.Common
{
    public interface ICommodityCredit
    {
        CommodityItemType ItemType { get; }
        int Quantity { get; }
        int CommodityId { get; }
        string CommodityKey { get; }
    }
}
