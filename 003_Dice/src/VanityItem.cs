/*
 * Represents a cosmetic die or frame identified by CommodityKey; equality and hashing go by that
 * key alone, so items for the same key match in sets and lookups. The factories build items from a
 * commodity DTO, or from an inventory record enriched with the commodity manifest when it has the
 * key.
 */
using System;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class VanityItem
{
    public enum VanityItemType
    {
        VanityDice,
        VanityFrames
    }    

    VanityItemType? _domainCache;
    public VanityItem(string commodityKey)
    {
        CommodityKey = commodityKey;
    }

    public virtual string CommodityKey { get; set; }
    public virtual string CommodityName { get; set; }
    public DateTime? UnlockDate { get; set; }
    public VanityFramesMetadata VanityFramesMetadata { get; set; }
    public int? FeaturePriority { get; set; }
    public bool IsAlwaysAvailable { get; set; }
    public VanityItemType VanityDomain
    {
        get
        {
            // Decided on first read and cached: a key containing "vanityd" in any case, such as
            // "Default.VanityDice", is dice, and any other key is frames. A later key change does
            // not update it.
            return (_domainCache ?? (_domainCache = this.CommodityKey.ToLower().Contains("vanityd") ? VanityItemType.VanityDice : VanityItemType.VanityFrames)).Value;
        }
    }
    public VanityItem WithName(string name)
    {
        CommodityName = name;
        return this;
    }
    public bool IsFacebook
    {
        get { return CommodityKey == "Social.VanityDice" || CommodityKey == "Social.VanityFrame.1"; }
    }

    public static VanityItem FromCommodityDto(DiceCommodityDto commodityDto)
    {

        VanityItem vi = new VanityItem(commodityDto.Key);

        vi.CommodityName = commodityDto.Name;
        vi.FeaturePriority = commodityDto.FeaturePriority;
        // Frame metadata is created only when both name and level are present.
        if (commodityDto.FrameName != null && commodityDto.FrameLevel != null)
        {
            vi.VanityFramesMetadata = new VanityFramesMetadata(commodityDto.FrameName, commodityDto.FrameLevel ?? 0);
        }

        return vi;
    }

    public static VanityItem FromInventoryItem(InventoryInfo inventoryInfo)
    {
        var commodityService = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
        var inventoryCommodity = commodityService.CommodityManifest.GetCommodity(inventoryInfo.CommodityKey);

        // Without a manifest entry the item keeps only the inventory record's name and date, with
        // no priority or frame metadata.
        if (inventoryCommodity != null)
        {
            var item = FromCommodityDto(inventoryCommodity);
            item.UnlockDate = inventoryInfo.ModifiedDate;
            return item;
        }

        return new VanityItem(inventoryInfo.CommodityKey)
        {
            CommodityName = inventoryInfo.CommodityName,
            UnlockDate = inventoryInfo.ModifiedDate
        };
    }

    public override int GetHashCode()
    {
        // A null or empty key falls back to the reference-based hash.
        return !string.IsNullOrEmpty(CommodityKey) ? CommodityKey.GetHashCode() : base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var vanityObj = obj as VanityItem;
        if (vanityObj == null)
            return false;
        else
            return vanityObj.CommodityKey == CommodityKey;
    }

    public bool Equals(VanityItem p)
    {
        // Two items are equal when their keys match, whatever their names or dates.
        if ((Object)p == null)
            return false;

        return p.CommodityKey == CommodityKey;
    }
}
