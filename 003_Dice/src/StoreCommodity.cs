/*
 * Holds the data for one store item: its commodity identity, display text, price in real money or
 * in an in-game denomination, purchase flags and recharge values. Credits nests further
 * StoreCommodity entries, and every property is a settable auto-property with no logic.
 */
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;

public class StoreCommodity
{
    public StoreCommodity()
    {
        
    }
    /// <summary>
    /// Nested commodities of the same type; null unless assigned.
    /// </summary>
    public List<StoreCommodity> Credits { get; set; }
    public string CategoryKey { get; set; }
    public string CommodityKey { get; set; }
    public int CommodityId { get; set; }
    public int CommodityPriceId { get; set; }
    public float SubscriptionLengthDays { get; set; }
    public string Name { get; set; }
    public string Subtitle { get; set; }
    public int Quantity { get; set; }
    public int SortOrder { get; set; }
    public string DenominationCommodityKey { get; set; }
    public int DenominationCommodityId { get; set; }
    public string DenominationCommodityCategoryKey { get; set; }
    public string DenominationCommodityName { get; set; }
    /// <summary>
    /// Price is numeric, while LocalizedPrice and OriginalLocalizedPrice hold display strings.
    /// </summary>
    public float Price { get; set; }
    public string IapSku { get; set; }
    public int BannerType { get; set; }
    public string BannerText { get; set; }
    public bool IsOnSale { get; set; }
    public CommodityItemType ItemType { get; set; }
    public string Sku { get; set; }
    public bool IsConsumable { get; set; }
    public int PriceCategory { get; set; }
    public int PriceCategoryId { get; set; }
    public int MappedValue { get; set; }
    public string MappedType { get; set; }
    public string LocalizedPrice { get; set; }
    public string OriginalLocalizedPrice { get; set; }
    public string Metadata { get; set; }
    public int RechargeAmount { get; set; }
    public float RechargeTime { get; set; }
	public int Increase { get; set; }
	public int Discount { get; set; }
}
