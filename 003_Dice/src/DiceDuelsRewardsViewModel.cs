/*
 * Backs the rewards tab of the dice duels info menu. Start registers the view model, subscribes to
 * the ranked play manager, and immediately loads the active season. From the season and the
 * manager's tier and level indices, the getters build rank icons, progress text, per-tier prize
 * strings, master counts and countdowns. Season data, tier indices and the marquee sprite are
 * cached in private fields by GetActiveSeason, and nearly every getter returns a default when no
 * active season is cached. Reward lists become rich-text strings through GenerateRewardsString.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DiceDuelsRewardsViewModel : ViewModel
{
    private RankedPlayManager _rankedPlayManager;

    public DiceDuelsRewardsViewModel()
    {
        
    }
    
    protected override void Start()
    {
        // Registers this instance with the service factory so other code can look it up.
        CommonServiceFactory.Register(this);
        // Static images must be fetched before GetActiveSeason runs, because RankIcon reads them.
        _staticImages = CommonServiceFactory.GetService<StaticImages>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        // Any later property change on the manager calls GetActiveSeason, which acts only on
        // "SeasonsUpdated".
        _rankedPlayManager.OnPropertyChanged += GetActiveSeason;
        
        var colorDatabaseEntry = ColorDatabase.Asset.GetEntry("WBThemeColorDarkText"); 
        // White is the fallback when the theme colour entry is missing.
        _mainTextColor = Color.white;
        if (colorDatabaseEntry != null)
        {
            _mainTextColor = colorDatabaseEntry.colorValue;
        }
        
        // Called directly so the initial season loads without waiting for the manager's next
        // notification.
        GetActiveSeason("SeasonsUpdated");
    }

    /// <summary>
    /// Refreshes the cached season and the tier and level indices when the manager reports
    /// "SeasonsUpdated"; other property names are ignored. When the season is null, the previous
    /// tier and level arrays are left as they were, but every getter checks _activeSeason first.
    /// </summary>
    public void GetActiveSeason(string propertyName)
    {
        if (propertyName == "SeasonsUpdated")
        {
            _activeSeason = _rankedPlayManager.ActiveSeason;
            if (_activeSeason != null)
            {
                // The marquee sprite loads asynchronously, so its callback raises TopMarquee
                // separately, after the general notification below.
                if (_activeSeason.Season.BackgroundImageUrl != null)
                {
                    CommonServiceFactory.GetService<TextureManager>()
                        .GetSpriteAsync(_activeSeason.Season.BackgroundImageUrl,
                            texture =>
                            {
                                _topMarquee = texture;
                                RaisePropertyChanged("TopMarquee", TopMarquee);
                            });
                }

                // Two-element arrays holding a tier index and a level index; the getters check
                // Length == 2 before indexing.
                _tierAndLevel = _rankedPlayManager.GetTierAndLevel(_activeSeason);
                _nextTierAndLevel = _rankedPlayManager.GetNextTierAndLevel();
            }

            // Raised whether or not a season was found, so bindings also see the empty state.
            RaisePropertyChanged();
        }
        
    }

    public string CongratulationsMessage
    {
        get 
        {
            return CommodityStringHelper.ColorString(
                LocalizationManager.GetString("CongratulationsMessage", "Congratulations You're Amazing!",
                    "Displayed in the Progress section of the rewards tab under the duce duels info menu when the user is on master tier"), _mainTextColor);
        }
    }

    /// <summary>
    /// True when the tier index is at least the last tier and the level index is at least the last
    /// level of that tier. For example, with 5 tiers and 3 levels in tier 4, indices [4, 2] give
    /// true and [4, 1] give false.
    /// </summary>
    public bool IsMasterTierFinished
    {
        get
        {
            return _activeSeason != null
                   && _tierAndLevel != null
                   && _tierAndLevel.Length == 2
                   && _tierAndLevel[0] >= _activeSeason.Season.Tiers.Length - 1
                   && _tierAndLevel[1] >= _activeSeason.Season.Tiers[_tierAndLevel[0]].Levels.Length - 1;
        }
    }

    /// <summary>
    /// The tier-visibility flags hide tiers the player has already passed. For tier index 2,
    /// ShowSilverTier (index at most 1) is false, while ShowGoldTier (at most 2) and
    /// ShowEmeraldTier (at most 3) are true.
    /// </summary>
    public bool ShowSilverTier
    {
        get
        {
            return _activeSeason != null 
                   && _tierAndLevel != null 
                   && _tierAndLevel.Length == 2
                   && _tierAndLevel[0] <= 1;
        }
    }

    public bool ShowGoldTier
    {
        get
        {
            return _activeSeason != null 
                   && _tierAndLevel != null 
                   && _tierAndLevel.Length == 2
                   && _tierAndLevel[0] <= 2;
        }
    }
    
    public bool ShowEmeraldTier
    {
        get
        {
            return _activeSeason != null 
                   && _tierAndLevel != null 
                   && _tierAndLevel.Length == 2
                   && _tierAndLevel[0] <= 3;
        }
    }

    public Sprite RankIcon
    {
        get
        {
            if (_activeSeason != null 
                && _staticImages != null 
                && _tierAndLevel != null 
                && _tierAndLevel.Length == 2)
            {
                // The season icon is chosen by the current tier and level indices.
                return _staticImages.GetSeasonIconSprite(_tierAndLevel[0],_tierAndLevel[1]); 
            }

            // Falls back to the default rank icon, taken from a fresh service lookup, whenever the
            // season, images or indices are unavailable.
            return CommonServiceFactory.GetService<StaticImages>().DefaultRankIconSprite;
        }
    }
    
    public Sprite NextRankIcon
    {
        // There is no null check, so this relies on Start having set _rankedPlayManager.
        get { return _rankedPlayManager.GetNextRankImage(); }
    }

    /// <summary>
    /// The same "wins/needed" text as the overlay, for example "3/5".
    /// </summary>
    public string CurrentProgressToNextRankString
    {
        get
        {
            if (_rankedPlayManager != null)
            {
                return _rankedPlayManager.WinsThisRank()  + "/" + _rankedPlayManager.WinsToProgress();
            }
            
            return string.Empty;
        }
    }
    
    public float CurrentProgressToNextRank
    {
        get
        {
            // Returns 0 unless both the manager and an active season are present.
            if (_rankedPlayManager != null && _activeSeason != null)
            {
                return _rankedPlayManager.GamesToNextRank;
            }

            return 0;
        }
        set
        {
        }
    }

    public Sprite TopMarquee
    {
        get { return _topMarquee; }
    }
    
    public string MarqueeSubtitle
    {
        get
        {
            if (_activeSeason != null)
            {
                return _activeSeason.Season.BannerSubtitle;
            }

            return string.Empty;
        }
    }
    
    public string MarqueeTitle
    {
        get
        {
            if (_activeSeason != null)
            {
                return _activeSeason.Season.Name;
            }
            
            return string.Empty;
        }
    }

    public string CurrentRankPrizeString
    {
        get
        {
            var output = string.Empty; 
            if (_activeSeason != null 
                && _tierAndLevel != null 
                && _tierAndLevel.Length == 2)
            {
                // The prize for the current rank is the ThresholdRewards list of the current
                // tier's current level.
                CommodityAndQuantityModel[] rewards = _activeSeason.Season.Tiers[_tierAndLevel[0]].Levels[_tierAndLevel[1]].ThresholdRewards.Rewards;
                output = GenerateRewardsString(rewards);
            }
            
            return output;
        }
    }
    
    public string NextRankPrizeString
    {
        get
        {
            var output = string.Empty; 
            if (_activeSeason != null 
                && _nextTierAndLevel != null 
                && _nextTierAndLevel.Length == 2)
            {
                // Same lookup as CurrentRankPrizeString but using the next tier and level indices.
                CommodityAndQuantityModel[] rewards = _activeSeason.Season.Tiers[_nextTierAndLevel[0]].Levels[_nextTierAndLevel[1]].ThresholdRewards.Rewards;
                output = GenerateRewardsString(rewards);
            }
            
            return output;
        }
    }

    /// <summary>
    /// Tier prize strings fill the pattern with {0} the tier name, {1} its threshold rewards, {2}
    /// the wins needed to reach it, and {3} its per-win rewards. Silver reads Tiers[1], Gold
    /// Tiers[2], Emerald Tiers[3] and Master Tiers[4], so each getter needs the season to have at
    /// least that many tiers plus one. They are gated on _nextTierAndLevel, although only the fixed
    /// tier index is read.
    /// </summary>
    public string SilverTierRewardsString
    {
        get
        {
            var output = string.Empty;
            if (_activeSeason != null 
                && _nextTierAndLevel != null
                && _nextTierAndLevel.Length == 2)
            {
                var rankedPrizeString = LocalizationManager.GetString("RankedPrizeSilverTier",
                    "<b>Reach {0} to win {1}</b>\n<color=#2E658AFF>Starts at {2} Total Wins\nEarn up to {3}</color>",
                    "Displayed in the Rank Tier Prizes section of the rewards tab under the duce duels info menu");
                var wins = _activeSeason.Season.Tiers[1].TierThresholdReward.Threshold.Wins.ToString();
                var winRewards = GenerateRewardsString(_activeSeason.Season.Tiers[1].WinRewards);
                var title = _activeSeason.Season.Tiers[1].Name;
                var levelUpRewards = GenerateRewardsString(_activeSeason.Season.Tiers[1].TierThresholdReward.Rewards);

                output = string.Format(rankedPrizeString, title, levelUpRewards, wins, winRewards);
            }

            return output;
        }
    }
    
    public string GoldTierRewardsString
    {
        get
        {
            var output = string.Empty;
            if (_activeSeason != null
                && _nextTierAndLevel != null
                && _nextTierAndLevel.Length == 2)
            {
                var rankedPrizeString = LocalizationManager.GetString("RankedPrizeSilverTier",
                    "<b>Reach {0} to win {1}</b>\n<color=#2E658AFF>Starts at {2} Total Wins\nEarn up to {3}</color>",
                    "Displayed in the Rank Tier Prizes section of the rewards tab under the duce duels info menu");
                var title = _activeSeason.Season.Tiers[2].Name;
                var levelUpRewards = GenerateRewardsString(_activeSeason.Season.Tiers[2].TierThresholdReward.Rewards);
                var wins = _activeSeason.Season.Tiers[2].TierThresholdReward.Threshold.Wins.ToString();
                var winRewards = GenerateRewardsString(_activeSeason.Season.Tiers[2].WinRewards);
                
                output = string.Format(rankedPrizeString, title, levelUpRewards, wins, winRewards);
            }

            return output;
        }
    }
    
    public string EmeraldTierRewardsString
    {
        get
        {
            var output = string.Empty;
            if (_activeSeason != null
                && _nextTierAndLevel != null
                && _nextTierAndLevel.Length == 2)
            {
                var rankedPrizeString = LocalizationManager.GetString("RankedPrizeSilverTier",
                    "<b>Reach {0} to win {1}</b>\n<color=#2E658AFF>Starts at {2} Total Wins\nEarn up to {3}</color>",
                    "Displayed in the Rank Tier Prizes section of the rewards tab under the duce duels info menu");
                var title = _activeSeason.Season.Tiers[3].Name;
                var levelUpRewards = GenerateRewardsString(_activeSeason.Season.Tiers[3].TierThresholdReward.Rewards);
                var wins = _activeSeason.Season.Tiers[3].TierThresholdReward.Threshold.Wins.ToString();
                var winRewards = GenerateRewardsString(_activeSeason.Season.Tiers[3].WinRewards);
                
                output = string.Format(rankedPrizeString, title, levelUpRewards, wins, winRewards);
            }

            return output;
        }
    }

    public string MasterTierRewardsString
    {
        get
        {
            var output = string.Empty;
            if (_activeSeason != null
                && _nextTierAndLevel != null
                && _nextTierAndLevel.Length == 2)
            {
                var rankedPrizeString = LocalizationManager.GetString("RankedPrizeSilverTier",
                    "<b>Reach {0} to win {1}</b>\n<color=#2E658AFF>Starts at {2} Total Wins\nEarn up to {3}</color>",
                    "Displayed in the Rank Tier Prizes section of the rewards tab under the duce duels info menu");
                var title = _activeSeason.Season.Tiers[4].Name;
                var levelUpRewards = GenerateRewardsString(_activeSeason.Season.Tiers[4].TierThresholdReward.Rewards);
                var wins = _activeSeason.Season.Tiers[4].TierThresholdReward.Threshold.Wins.ToString();
                var winRewards = GenerateRewardsString(_activeSeason.Season.Tiers[4].WinRewards);
                
                output = string.Format(rankedPrizeString, title, levelUpRewards, wins, winRewards);
            }

            return output;
        }
    }

    /// <summary>
    /// The master count is coloured with the contrast theme colour, falling back to green, inside a
    /// sentence in the main text colour.
    /// </summary>
    public string PlayersReachedMasterString
    {
        get
        {
            var playersReachedMasterString = LocalizationManager.GetString("RankedRewardsPlayersReachedMaster",
                "{0} players have reached Master Tier this season",
                "Displayed as a header to the final master rewards segment of the rewards screen in the dice duels menu");
            if (_activeSeason != null)
            {
                var colorDatabaseEntry = ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast");
                
                var color = Color.green;
                if(colorDatabaseEntry != null)
                {
                    color = colorDatabaseEntry.colorValue;
                }

                // Exactly one master uses the singular wording with a literal "1"; zero and every
                // other count use the plural pattern.
                if (_activeSeason.Community.NumMasters == 1)
                {
                    return string.Format(CommodityStringHelper.ColorString(
                            LocalizationManager.GetString("RankedRewardsOnePlayerReachedMaster",
                                "{0} player have reached Master Tier this season", 
                                "Displayed as a header to the final master rewards segment of the rewards screen in the dice duels menu"),
                            _mainTextColor), CommodityStringHelper.ColorString("1", color));
                }
                return string.Format(CommodityStringHelper.ColorString(playersReachedMasterString, _mainTextColor),
                    CommodityStringHelper.ColorString(_activeSeason.Community.NumMasters.ToString(), color));
            }
            
            return string.Empty;
        }
    }

    public string WinsToNextRankString
    {
        get
        {
            // Empty once the last level of the last tier is reached.
            if (IsMasterTierFinished)
            {
                return string.Empty;
            }
            
            var winsToNextRank = LocalizationManager.GetString("RankedRewardsWinsToNextRank",
                "{0} Wins to Next Rank",
                "Displayed as a header to the progress segment of the rewards screen in the dice duels menu");
            if (_activeSeason != null && _rankedPlayManager != null)
            { 
                // Remaining wins are needed minus already won, for example 5 - 3 = 2 gives "2 Wins
                // to Next Rank". Any result of 1 or less, including 0 or negative, shows the
                // one-win text.
                var wins = (_rankedPlayManager.WinsToProgress() - _rankedPlayManager.WinsThisRank());
                if (wins <= 1)
                {
                    return LocalizationManager.GetString("RankedRewardsOneWinToNextRank",
                        "1 Win to Next Rank",
                        "Displayed as a header to the progress segment of the rewards screen in the dice duels menu when there is one win remaining");
                }
                
                return string.Format(winsToNextRank, wins);
            }
            
            // Without a season or manager, the one-win text is still shown.
            return LocalizationManager.GetString("RankedRewardsOneWinToNextRank",
                "1 Win to Next Rank",
                "Displayed as a header to the progress segment of the rewards screen in the dice duels menu when there is one win remaining");
        }
    }

    public string RankedPrizesAvailibleTimeString
    {
        get
        {
            var prizesAvailibleString = LocalizationManager.GetString("RankedRewardedTimeLabel",
                "Rank Prizes Awarded In: {0}",
                "Displayed as a header to the Rank Prizes segment of the rewards screen in the dice duels menu");
            
            if (_activeSeason != null)
            {
                // The countdown runs to the season's EndDate measured against the approximate
                // server time. For example, 2 days 5 hours 30 minutes has TotalDays of about 2.23,
                // which floors to "2d 5h".
                TimeSpan difference = _activeSeason.Season.EndDate - NetworkService.ApproximateServerTime;
                string daysAndHours = Mathf.FloorToInt((float)difference.TotalDays) + "d " 
                                      + Mathf.FloorToInt(difference.Hours) + "h";
                return string.Format(prizesAvailibleString, daysAndHours);
            }

            // Without a season, the unformatted pattern is returned with its placeholder intact.
            return prizesAvailibleString;
        }
    }

    public string MarqueeTimeRemainingString
    {
        get
        {
            if (_activeSeason != null)
            {
                // Like the prize countdown but with minutes added, for example "2d 5h 30m".
                TimeSpan difference = _activeSeason.Season.EndDate - NetworkService.ApproximateServerTime;
                var daysAndHours = Mathf.FloorToInt((float)difference.TotalDays) + "d "
                                                    + difference.Hours + "h "
                                                    + difference.Minutes + "m";
                return daysAndHours;
            }
            
            return string.Empty;
        }
        
    }
    
    public void StartDiceDuel()
    {
        // Starts a ranked game through the manager with the default start context.
        _rankedPlayManager.CreateRankedGame(StartContext.Default);
    }
    
    #region Private 

    private RankedPlaySeasonModel _activeSeason;
    private StaticImages _staticImages;
    /// <summary>
    /// Current [tier, level] indices from GetTierAndLevel; _nextTierAndLevel holds the same for the
    /// next rank.
    /// </summary>
    private int[] _tierAndLevel;
    private int[] _nextTierAndLevel;
    private Color _mainTextColor;
    private Sprite _topMarquee;

    /// <summary>
    /// Joins rewards into one rich-text string with " + " between items and none after the last.
    /// For example, 50 Stars and 100 Coins give "50 &lt;stars sprite&gt; + 100 &lt;coins
    /// sprite&gt;". A null or empty array gives an empty string.
    /// </summary>
    private string GenerateRewardsString(CommodityAndQuantityModel[] rewards)
    {
        string output = string.Empty;
        if (rewards != null)
        { 
            for (int i = 0; i < rewards.Length; i++)
            {
                CommodityAndQuantityModel reward = rewards[i];
                // The exact key "Stars" gets its quantity in the theme XP colour (green fallback)
                // followed by an uncoloured sprite, and this check comes before the substring
                // tests.
                if (reward.CommodityKey == "Stars")
                {
                    var customLabelColor = ColorDatabase.Asset.GetEntry("WBThemeColorXpQuantity");
                    var color = Color.green;
                    if (customLabelColor != null)
                    {
                        color = customLabelColor.colorValue;
                    }

                    output += CommodityStringHelper.ColorString(reward.Quantity.ToString(), color) + " " +
                              CommodityStringHelper.GetSprite(reward.CommodityKey);
                }
                else if (reward.CommodityKey.Contains("VanityFrame") || reward.CommodityKey.Contains("VF"))
                {
                    output += CommodityStringHelper.ColorString(
                        CommodityStringHelper.GetColoredSprite("VanityFrames", _mainTextColor),
                        _mainTextColor);
                }
                else if (reward.CommodityKey.Contains("VanityDice"))
                {
                    output += CommodityStringHelper.ColorString(
                        CommodityStringHelper.GetColoredSprite("VanityDice", _mainTextColor), _mainTextColor);
                }
                else
                {
                    // Any other commodity shows its quantity and a sprite tinted in the main text
                    // colour.
                    output += CommodityStringHelper.ColorString(reward.Quantity + " " +
                                                                CommodityStringHelper.GetColoredSprite(
                                                                    reward.CommodityKey, _mainTextColor),
                        _mainTextColor);
                }

                if (i != rewards.Length - 1)
                {
                    output += CommodityStringHelper.ColorString(" + ", _mainTextColor);
                }
            }
        }

        return output;
    }
    #endregion
}
