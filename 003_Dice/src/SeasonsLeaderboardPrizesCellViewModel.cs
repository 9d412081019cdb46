/*
 * Fills one prize-tier cell on the seasons leaderboard from a RankRewardModel given through
 * SetData. The tier title and icon depend on where this standing's RankThreshold sits in the
 * active season's reward list, chosen by the leaderboard view model's display type. The prize text
 * joins each reward's formatted quantity and commodity sprite.
 */
using System.Collections.Generic;
using System.Text;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Common.TournamentSeasons;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;

public class SeasonsLeaderboardPrizesCellViewModel : ViewModel
{
    /// <summary>
    /// Opaque white, used to tint the commodity sprites in the prize text.
    /// </summary>
    private static readonly Color prizeColor = new Color(1f, 1f, 1f, 1f);

    private RankRewardModel _standing;
    /// <summary>
    /// Reused by every PrizeText read; its length is set to zero first so earlier text is dropped.
    /// </summary>
    private StringBuilder _prizeTextBuilder = new StringBuilder();

    public override void SetData(object data)
    {
        _standing = data as RankRewardModel;
        RaisePropertyChanged();
    }

    /// <summary>
    /// The tier is matched by RankThreshold. The first tier is the grand prize; RankPlace tiers
    /// show the threshold as a place, and other tiers show it as a percentage.
    /// </summary>
    public string TierTitleText
    {
        get
        {
            List<RankRewardModel> seasonsRewardsCollection = GetSeasonRewards(CommonServiceFactory.GetService<SeasonsLeaderboardViewModel>().SeasonDisplayType);

            for (int i = 0; i < seasonsRewardsCollection.NullSafeCount(); i++)
            {
                if (_standing.RankThreshold == seasonsRewardsCollection[i].RankThreshold)
                {
                    if (i == 0)
                    {
                        return LocalizationManager.GetString("GrandPrize", "Grand Prize",
                            "Text shown for first place seasons tournament leaderboard");
                    }
                    if (seasonsRewardsCollection[i].RankMethod == LeaderboardRankMethod.RankPlace)
                    {
                        return string.Format(LocalizationManager.GetString("TopRankSeasonsTournament", "Top {0} Prize",
                            "Text shown for non first place leaderboard ranks"),
                            seasonsRewardsCollection[i].RankThreshold);
                    }
                    // The threshold is taken as a whole percent: 10 becomes 0.1, which the p0
                    // format shows as 10 percent with no decimals.
                    return string.Format(LocalizationManager.GetString("TopRankPercentSeasonsTournament", "Top {0:p0} Prize",
                        "Text shown for top X tournament prize tiers"),
                        seasonsRewardsCollection[i].RankThreshold / 100f);
                }
            }

            // This text is returned when no tier matches, including when no rewards list is
            // available.
            return LocalizationManager.GetString("LoadingLeaderboardEntryName", "Loading...",
                "Shown as the Name text on a leaderboard cell when the cell is still loading from the server");
        }
    }

    public string PrizeText
    {
        get
        {
            // No standing or no rewards gives an empty string.
            if (_standing == null || _standing.Rewards == null || _standing.Rewards.Count == 0)
            {
                return string.Empty;
            }

            _prizeTextBuilder.Length = 0;

            for (int i = 0; i < _standing.Rewards.Count; i++)
            {
                int qty = _standing.Rewards[i].Quantity;
                string itemFormattedStr = qty.ThousandsFormattedString();
                _prizeTextBuilder.Append(itemFormattedStr);
                _prizeTextBuilder.Append(CommodityStringHelper.GetColoredSprite(_standing.Rewards[i].CommodityKey, prizeColor));
                // The separator goes between items only, so two rewards give quantity, sprite, " +
                // ", quantity, sprite.
                if (i < _standing.Rewards.Count - 1)
                {
                    _prizeTextBuilder.Append(" + ");
                }
            }

            return _prizeTextBuilder.ToString();
        }
    }

    /// <summary>
    /// The matching tier's index selects the tier sprite, and the bronze trophy is the fallback
    /// when nothing matches.
    /// </summary>
    public Sprite PrizeIcon
    {
        get
        {
            List<RankRewardModel> seasonsRewardsCollection = GetSeasonRewards(CommonServiceFactory.GetService<SeasonsLeaderboardViewModel>().SeasonDisplayType);

            for (int i = 0; i < seasonsRewardsCollection.NullSafeCount(); i++)
            {
                if (_standing.RankThreshold == seasonsRewardsCollection[i].RankThreshold)
                {
                    return CommonServiceFactory.GetService<StaticImages>().TournamentLeaderboardPrizeTierSprite(i);
                }
            }

            return CommonServiceFactory.GetService<StaticImages>().DefaultBronzeTrophySprite;
        }
    }

    /// <summary>
    /// Reads the rank rewards of the tournament or DMS manager's active season, depending on the
    /// display type.
    /// </summary>
    private List<RankRewardModel> GetSeasonRewards(SeasonsLeaderboardViewModel.SeasonType seasonType)
    {
        if (seasonType == SeasonsLeaderboardViewModel.SeasonType.Tournament)
        {
            TournamentSeasonDto season = CommonServiceFactory.GetService<TournamentManager>().ActiveSeason;

            if (season != null)
            {
                return season.Season.RankRewards;
            }
        }
        else if (seasonType == SeasonsLeaderboardViewModel.SeasonType.Dms)
        {
            var season = CommonServiceFactory.GetService<DMSSeasonManager>().ActiveSeason;

            if (season != null)
            {
                return season.Season.RankRewards;
            }
        }

        // Returned for any other display type or when there is no active season; callers then fall
        // back to their default text or icon.
        return null;
    }
}
