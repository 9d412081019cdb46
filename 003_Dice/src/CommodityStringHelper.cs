/*
 * Turns commodity keys into TextMeshPro sprite tags, alongside small helpers for color,
 * bold/italic/underline and presence tags. A key is first resolved to a lookup key in priority
 * order: a runtime dynamic slot assigned through SetDynamicCommodityContent, then (in GetSprite
 * only) the key with a tower suffix, then the manifest category for vanity frames, vanity dice and
 * scratchers, and otherwise the key itself. The lookup key is then mapped through the sprites
 * table to a sprite name in the asset. The ten-entry dynamic slot array is static state shared
 * with CommoditySpritesheetBuilder, which fills it in slot order.
 */
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.Presence;
using TorneVik.Dice.Common;

using UnityEngine;

public static class CommodityStringHelper
{
    /// <summary>
    /// Maps lookup keys to sprite names; many keys share one sprite, such as every bonus roll
    /// variant mapping to "BonusRolls". A lookup key missing here produces an empty string instead
    /// of a tag.
    /// </summary>
    private static Dictionary<string, string> sprites = new Dictionary<string, string>()
        {
            {"EMPTY_DEPRECATED",        "EMPTY_DEPRECATED"},
            {"VanityDice",              "VanityDice"},
            {"Achievements",            "XP_Reward"},
            {"BonusRolls",              "BonusRolls"},
            {"VanityFrames",            "VanityFrames"},
            {"BonusRoll",               "BonusRolls"},
            {"BonusRoll+Rewards",       "BonusRolls"},
            {"BonusRoll_MatchOfTheDay", "BonusRolls"},
            {"DynamicCommodity_1",      "DynamicCommodity_1" },
            {"DynamicCommodity_2",      "DynamicCommodity_2" },
            {"DynamicCommodity_3",      "DynamicCommodity_3" },
            {"DynamicCommodity_4",      "DynamicCommodity_4" },
            {"DynamicCommodity_5",      "DynamicCommodity_5" },
            {"DynamicCommodity_6",      "DynamicCommodity_6" },
            {"DynamicCommodity_7",      "DynamicCommodity_7" },
            {"DynamicCommodity_8",      "DynamicCommodity_8" },
            {"DynamicCommodity_9",      "DynamicCommodity_9" },
            {"DynamicCommodity_10",     "DynamicCommodity_10" },
            {"BonusRoll_White",         "BonusRolls"},
            {"BonusRolls_White",        "BonusRolls"},
            {"Rank_0_1",                "Rank_0_1"},
            {"Rank_0_2",                "Rank_0_2"},
            {"Rank_0_3",                "Rank_0_3"},
            {"Rank_0_4",                "Rank_0_4"},
            {"Rank_0_5",                "Rank_0_5"},
            {"Rank_0_6",                "Rank_0_6"},
            {"Rank_1_1",                "Rank_1_1"},
            {"Rank_1_2",                "Rank_1_2"},
            {"Rank_1_3",                "Rank_1_3"},
            {"Rank_1_4",                "Rank_1_4"},
            {"Rank_1_5",                "Rank_1_5"},
            {"Rank_1_6",                "Rank_1_6"},
            {"Rank_2_1",                "Rank_2_1"},
            {"Rank_2_2",                "Rank_2_2"},
            {"Rank_2_3",                "Rank_2_3"},
            {"Rank_2_4",                "Rank_2_4"},
            {"Rank_2_5",                "Rank_2_5"},
            {"Rank_2_6",                "Rank_2_6"},
            {"Rank_3_1",                "Rank_3_1"},
            {"Rank_3_2",                "Rank_3_2"},
            {"Rank_3_3",                "Rank_3_3"},
            {"Rank_3_4",                "Rank_3_4"},
            {"Rank_3_5",                "Rank_3_5"},
            {"Rank_3_6",                "Rank_3_6"},
            {"RankMaster",              "RankMaster"},
            {"Scratcher",               "Scratcher"},
            {"Scratchers",              "Scratcher"},
            {"UnknownScratcher",        "Scratcher"},
            {"EmptyScratcher",          "Scratcher"},
            {"XP",                      "XP_Reward"},
            {"DiamondDice",             "Diamonds_Reward"},
            {"Stars",                   "XP_Reward"},
            {"EventCurrencyMoney",      "DynamicCommodity_1"},
            {"Redeem.VanityDice",       "VanityDice"},
            {"MisteryDice",             "MisteryDice"},
            {"Snowflake",               "Snowflake"},
            {"TimeClock",               "TimeClock"}
        };

    /// <summary>
    /// Slot i holds the commodity key shown by sprite "DynamicCommodity_{i+1}"; the ten slots line
    /// up with the ten dynamic entries in the table.
    /// </summary>
    private static string[] _dynamicCommoditySpriteKeys = new string[10];

    public static string GetSprite(this string commodityKey, string tower = null, int? size = null)
    {
        // The service is fetched before the null-key check, so the commodity service must be
        // registered even when commodityKey is null.
        CommodityService<DiceCommodityDto> service = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();

        CommodityManifest<DiceCommodityDto> manifest = service.CommodityManifest;

        // A null key or a missing manifest returns null, while an unknown key further down returns
        // an empty string, so callers can see two different empty results.
        if (commodityKey == null || manifest == null)
        {
            return null;
        }

        string retVal;
        string dynamicKey = string.Empty;

        DiceCommodityDto commodity = manifest.GetCommodity(commodityKey);

        // A dynamic slot takes precedence over every other rule, including a supplied tower.
        if(TryGetDynamicKey(commodityKey, out dynamicKey))
        {
            retVal = dynamicKey;
        }
        else if (!string.IsNullOrEmpty(tower))
        {
            // The tower is appended as is. Example: key "Rank_2" with tower "_5" looks up
            // "Rank_2_5".
            retVal = commodityKey + tower;
        }
        else if (commodity != null && (commodity.CategoryKey == "VanityFrames" || commodity.CategoryKey == "VanityDice" || commodity.CategoryKey == "Scratchers"))
        {
            retVal = commodity.CategoryKey;
        }
        else
        {            
            retVal = commodityKey;
        }

        if (retVal == null)
        {
            return string.Empty;
        }

        if (!sprites.ContainsKey(retVal))
        {
            // The warning shows the resolved lookup key, which may be a category or a key with a
            // tower suffix rather than the key the caller passed.
            Debug.LogWarning("Could not find commodity: " + retVal);
            return string.Empty;
        }

        string resultS = string.Empty;
        resultS = StringExtensions.LeanFormat("<sprite name=\"~\">", new object[] { sprites[retVal] });

        if(size.HasValue)
        {
            // Wraps the tag in a size tag. Example: size 24 gives <size=24><sprite
            // name="XP_Reward"></size>.
            resultS = string.Format("<size={0}>{1}</size>", size.ToString(), resultS);
        }

        return resultS;
    }

    public static string GetPresenceSprite(PresenceStatus status)
    {
        string resultS = string.Empty;
        // Only Available and Away produce a tag; every other status returns an empty string.
        switch (status)
        {
            case PresenceStatus.Available:
                resultS = "<sprite name=\"PresenceGreen\">";
                break;
            case PresenceStatus.Away:
                resultS = "<sprite name=\"PresenceYellow\">";
                break;
            default:
                break;
        }

        return resultS;
    }

    public static string GetColoredSprite(this string commodityKey, Color color, int? size = null)
    {
        CommodityService<DiceCommodityDto> service = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
        
        CommodityManifest<DiceCommodityDto> manifest = service.CommodityManifest;

        if (commodityKey == null || manifest == null)
        {
            return null;
        }

        string retVal;
        string dynamicKey = string.Empty;

        DiceCommodityDto commodity = manifest.GetCommodity(commodityKey);

        // Same resolution as GetSprite without the tower step.
        if (TryGetDynamicKey(commodityKey, out dynamicKey))
        {
            retVal = dynamicKey;
        }
        else if (commodity != null && (commodity.CategoryKey == "VanityFrames" || commodity.CategoryKey == "VanityDice" || commodity.CategoryKey == "Scratchers"))
        {
            retVal = commodity.CategoryKey;
        }
        else
        {
            retVal = commodityKey;
        }

        if (retVal == null)
        {
            return string.Empty;
        }

        string sprite = null;
        if (!sprites.TryGetValue(retVal, out sprite))
        {
            // Unlike GetSprite, this message names the key the caller passed.
            Debug.Log("Could not find commodity sprite for [" + commodityKey + "]");
            return string.Empty;
        }

        string resultS = string.Empty;

        // we need a special case for BonusRolls
        // so that it has a separate color from regular
        // white tokens.
        if(sprite == "BonusRolls" || sprite == "Diamonds_Reward" || sprite == "Diamonds" || sprite == "VanityFrames" || sprite == "VanityDice")
        {
            // These sprites keep their own colors; every other sprite gets the requested color as
            // a tag attribute.
            resultS = StringExtensions.LeanFormat("<sprite name=\"~\">", new object[] { sprite });
        }
        else
        {
            // The color is written as #RRGGBBAA, so alpha is carried too. Example: opaque red
            // gives color=#FF0000FF.
            resultS = StringExtensions.LeanFormat("<sprite name=\"~\" color=~>", new object[] { sprite, "#" + ColorUtility.ToHtmlStringRGBA(color) });

        }

        if (size.HasValue)
        {
            resultS = string.Format("<size={0}>{1}</size>", size.ToString(), resultS);
        }

        return resultS;
    }

    public static string ColorString(this string s, Color color)
    {
        // Example: "5" in opaque white becomes <#FFFFFFFF>5</color>.
        return "<#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + s + "</color>";
    }
    
    public static string FormatString(string s, bool bold, bool italics = false, bool underline = false)
    {
        string resultS = s;

        // Tags nest in a fixed order, bold innermost and underline outermost: all three flags give
        // <u><i><b>s</b></i></u>.
        if (bold)
        {
            resultS = "<b>" + resultS + "</b>";
        }
        if (italics)
        {
            resultS = "<i>" + resultS + "</i>";
        }
        if (underline)
        {
            resultS = "<u>" + resultS + "</u>";
        }

        return resultS;
    }

    public static void SetDynamicCommodityContent(int numDynamicCommoditySprite, string commodityKey)
    {
        // An index at or beyond the ten slots is ignored without any message.
        if(numDynamicCommoditySprite < _dynamicCommoditySpriteKeys.Length)
        {
            _dynamicCommoditySpriteKeys[numDynamicCommoditySprite] = commodityKey;
        }
    }

    public static bool HasDynamicCommodityKey(string commodityKey)
    {
        bool hasDynamicKey = false;
        // A null or empty key never matches, so asking for an empty key cannot find an unused
        // (null) slot.
        if (string.IsNullOrEmpty(commodityKey))
        {
            return false;
        }

        for (int i = 0; i < _dynamicCommoditySpriteKeys.Length; i++)
        {
            if (_dynamicCommoditySpriteKeys[i] == commodityKey)
            {
                hasDynamicKey = true;
            }
        }

        return hasDynamicKey;
    }

    private static bool TryGetDynamicKey(string commodityKey, out string dynamicSpriteKey)
    {
        dynamicSpriteKey = string.Empty;

        if (string.IsNullOrEmpty(commodityKey))
        {
            return false;
        }

        // The first slot holding the key wins, and its index becomes a one-based sprite name: slot
        // 0 gives "DynamicCommodity_1".
        for (int i = 0; i < _dynamicCommoditySpriteKeys.Length; i++)
        {
            if (_dynamicCommoditySpriteKeys[i] == commodityKey)
            {
                dynamicSpriteKey =  "DynamicCommodity_" + (i + 1);
                return true;
            }
        }

        return false;
    }
}
