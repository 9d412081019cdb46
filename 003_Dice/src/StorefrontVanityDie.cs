/*
 * Wraps a store listing as a purchasable vanity die. The constructor takes the price from the
 * "DiamondDice" debit adjustment and the CommodityKey from the first credit that
 * StorefrontConstants reports as a vanity die. When data is missing or parsing throws, it falls
 * back to the key "Default.VanityDice" and sets Valid to false. Purchased and CommodityName query
 * services each time they are read, so they follow live inventory and manifest data.
 */
using System;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class StorefrontVanityDie : VanityItem
{
    StoreListingSkuDto _storeListing;
    int _cost;
    string _costCommodityKey;
    bool _valid;

    public StorefrontVanityDie(StoreListingSkuDto dto) : base(dto.Name)
    {
        _storeListing = dto;
        try
        {
            _valid = true;
            if (_storeListing == null || _storeListing.Debit == null || _storeListing.Debit.Adjustments == null)
            {
                Debug.LogWarning("Null data can't be handled - the storefront config is bad for " + dto.Name);
                // Cost is -1 for null data or an exception, and 0 when the listing has no Diamond
                // Dice price.
                _cost = -1;
                CommodityKey = "Default.VanityDice";
                _valid = false;
            }
            else
            {
                var diamondCostAdj = _storeListing.Debit.Adjustments.FirstOrDefault(a => a.CommodityKey == "DiamondDice");
                if (diamondCostAdj != null)
                {
                    _cost = diamondCostAdj.Quantity;
                    _costCommodityKey = diamondCostAdj.CommodityKey;
                    // First() throws when no credit is a vanity die; the catch then sets cost to
                    // -1, but _costCommodityKey keeps the "DiamondDice" value set just above.
                    CommodityKey = _storeListing.Credit.Adjustments
                                         .Where(a => StorefrontConstants.Credits.IsVanityDie(a.CommodityKey))
                                         .First().CommodityKey;
                }
                else
                {
                    Debug.LogWarning("Store listing sku " + _storeListing.Name + " has nothing for Diamond Dice");
                    _cost = 0;
                    CommodityKey = "Default.VanityDice";
                    _valid = false;
                }
            }
        }
        catch (Exception e)
        {
            _cost = -1;
            CommodityKey = "Default.VanityDice";
            Debug.LogWarning("An exception has occured while parsing a StoreListingSkuDto into a StorefrontVanityDie. This will cause problems: " + e.ToString());
            _valid = false;
        }
    }

    public bool Purchased
    {
        get
        {
            var iDict = CommonServiceFactory.GetService<InventoryService>().Inventory.InventoryItems;
            // Counts as owned only when the key is in inventory with a nonzero quantity.
            return iDict.ContainsKey(CommodityKey) && iDict[CommodityKey].Quantity != 0;
        }
    }

    public bool IsFeaturedItem
    {
        get
        {
            string val;
            // bool.Parse accepts only "true" or "false" in any letter case; any other text throws
            // here.
            return _storeListing.DisplayDetails != null 
                && _storeListing.DisplayDetails.TryGetValue("IsFeaturedItem", out val) 
                && bool.Parse(val);
        }
    }

    public int Cost
    {
        get
        {
            return _cost;
        }
    }

    public string CostCommodityKey
    {
        get
        {
            return _costCommodityKey;
        }
    }

    public StoreListingSkuDto StoreListing
    {
        get
        {
            return _storeListing;
        }
    }

    public override string CommodityName
    {
        get
        {
            // The name is looked up lazily and stored in the base only when found, so a missing
            // item is looked up again on every read and null is returned.
            if (base.CommodityName == null)
            {
                var item = CommonServiceFactory.GetService<VanityItemManager>().GetVanityItem(VanityItemType.VanityDice.ToString(), CommodityKey);
                if (item != null)
                {
                    base.CommodityName = item.CommodityName;
                }
            }
            return base.CommodityName;
        }
    }

    public bool Valid
    {
        get
        {
            return _valid;
        }
    }
}
