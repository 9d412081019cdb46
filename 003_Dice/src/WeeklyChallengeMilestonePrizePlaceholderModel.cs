/*
 * Holds a prize-box loot entry's commodity key, overlay path and quantity text.
 */
using UnityEngine;

using TorneVik.Common.PrizeBoxes;

public class WeeklyChallengeMilestonePrizePlaceholderModel
{
    public string quantity;
    public string CommodityKey;
    public string OverlayPath;

    public WeeklyChallengeMilestonePrizePlaceholderModel(PrizeBoxLootDto loot)
    {            
        // Min counts only at Chance 100 or more: Min 2, Max 5 gives "2-5" at Chance 100 and "0-5"
        // at Chance 50.
        int min = loot.Chance >= 100 ? loot.Min : 0;   
        quantity = loot.Max != min ? min + "-" + loot.Max : loot.Max.ToString();
        CommodityKey = loot.CommodityKey;
        OverlayPath = loot.OverlayPath;
    }
}
