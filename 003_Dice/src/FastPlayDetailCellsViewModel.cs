/*
 * One row of a fast-play prize list. SetData stores a SitAndGoRankReward, and the properties turn
 * it into a place label, a trophy chosen by the reward's position in the current tier, a joined
 * reward string and a lifetime-wins count. The lifetime-wins count is meant only for the
 * grand-prize row.
 */
using System;
using RentaFen;
using Dice.Client.Modules.Localization;
using Dice.Client.StatsResponseExtensions;
using UnityEngine;
using TorneVik.Common;

public class FastPlayDetailCellsViewModel : ViewModel {

    SitAndGoRankReward _reward;

    Color xpColor;

    public FastPlayDetailCellsViewModel() : base() { }

    public override void SetData(object data){
        // None of the properties null-check _reward, so SetData must run with a non-null reward
        // before any binding reads them.
        _reward = (SitAndGoRankReward)data;
        RaisePropertyChanged(null, null);
    }

    public string PlaceString{
        get{
            if(_reward.RankThreshold == 1){
                return LocalizationManager.GetString("FastPlayGrandPrize", "Grand Prize:", "Grand prize on fast play details");
            }
            // Every threshold except 1 uses this template, with the threshold passed to
            // LeanFormat.
            return LocalizationManager.GetString("FastPlayPrize", "Top ~ Prize:", "Prize on fast play details").LeanFormat(_reward.RankThreshold);
        }
    }


    public Sprite PlaceTrophy{
        get{
            // The trophy follows the index of the first matching RankThreshold in the current
            // tier: 0 is gold, 1 is silver and 2 is bronze. A match at index 3 or later does not
            // return and the loop goes on. No match, or missing metadata, ends on the bronze
            // fallback.
            SitAndGoTierModel tierKey = CommonServiceFactory.GetService<FastPlayManager>().CurrentFastPlay;
            if(tierKey.TierMetadata != null && tierKey.TierMetadata.RankRewards != null){
                for(int i = 0; i < tierKey.TierMetadata.RankRewards.Count; i++){
                    if(_reward.RankThreshold == tierKey.TierMetadata.RankRewards[i].RankThreshold){
                        switch (i)
                        {
                            case 0:
                                return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilGoldSprite;
                            case 1:
                                return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilSilverSprite;
                            case 2:
                                return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilBronzeSprite;
                        }
                    }
                }
            }
            return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilBronzeSprite;//Shouldnt ever happen
        }
    }

    public string CommodityString{
        get{
            string rewardString = string.Empty;
            // Each reward adds its ThousandsFormattedString quantity followed by its commodity
            // sprite. Two rewards give "A + B".
            for(int i = 0; i < _reward.Rewards.NullSafeCount(); i++){
                string item = _reward.Rewards[i].Quantity.ThousandsFormattedString() + CommodityStringHelper.GetSprite(_reward.Rewards[i].CommodityKey);
                // The checks are case-sensitive substring tests on the category key; any key
                // containing "Achievements", "XP" or "Stars" gets the theme's XP quantity color. A
                // null category key throws.
                if(_reward.Rewards[i].CommodityCategoryKey.Contains("Achievements") || _reward.Rewards[i].CommodityCategoryKey.Contains("XP") || _reward.Rewards[i].CommodityCategoryKey.Contains("Stars")){
                    item = CommodityStringHelper.ColorString(item, ColorDatabase.Asset.GetEntry("WBThemeColorXpQuantity").colorValue);
                }
                rewardString += item;
                // The separator goes between items only, never after the last one.
                if(i + 1 != _reward.Rewards.Count){
                    rewardString += " + ";
                }
            }
            return rewardString;
        }
    }

    public bool ShowLiftetimeWins{
        get{
            return _reward.RankThreshold == 1;
        }
    }

    public int LifetimeWins{
        get{
            StatsResponse StatsResponse =  CommonServiceFactory.GetService<FastPlayManager>().Stats;
            if(StatsResponse != null){
                // Before the fast-play stats are loaded, this reports 0 wins.
                return StatsResponse.GetInt("WinFastPlay");
            }
            return 0;
        }
    }
}
