/*
 * Binds one wagering tier card. SetData stores a PvPWageringTierDto and fetches the
 * PVPWageringManager, and most bound properties then read that tier to build reward amounts, wager
 * text, tier-keyed sprites and localized captions. IsFreeEntry decides both the button text and
 * the click path, so a free entry skips the opponent selector. SetData must run before any
 * tier-based property or the click handler is read, because they dereference _tier and the
 * manager.
 */
using System;
using System.Linq;
using System.Text;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Facebook.Unity;

public class TierCardViewModel : ViewModel
{
    PVPWageringManager _pvpWageringManager;
    PvPWageringTierDto _tier;
    string _wagerAsString;
    string _diamondRewardAsString;
    string _bonusRollRewardAsString;
    string _starsRewardAsString;

    public TierCardViewModel()
        : base()
    {
    }
    #region Data Binding

    public override void SetData(object data)
    {
        _pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
        // Through the 'as' cast, any argument other than a PvPWageringTierDto leaves _tier null.
        _tier = data as PvPWageringTierDto;
        // Only Wager is announced when new data arrives; the other properties are not raised here.
        RaisePropertyChanged("Wager", Wager);
        
    }

    public string TierName
    {
        get
        {
            return _tier.TierName;
        }
    }

    public bool TierUnlocked
    {
        get
        {
            // A missing TierUnlocked value counts as locked.
            return _tier.TierUnlocked != null? _tier.TierUnlocked.Value : false;
        }
    }

    public string DiamondReward
    {
        get
        {
            return PvpWageringGameRewards.GetWinnerReward(_tier, "DiamondDice").ToString();
        }
    }

    public string BonusRollReward
    {
        get
        {
            return PvpWageringGameRewards.GetWinnerReward(_tier, "BonusRoll").ToString();
        }
    }

    public string StarsReward
    {
        get
        {
            return PvpWageringGameRewards.GetWinnerReward(_tier, "Stars").ToString();
        }
    }

    public string Wager
    {
        get
        {
            // A free entry shows the localized word instead of a number; otherwise the card shows
            // the tier's BonusRoll wager amount.
            if (IsFreeEntry())
            {
                return LocalizationManager.GetString("Free", "Free", "Shown after text on buttons when an action can be taken without cost");
            }
            else
            {
                return PvpWageringGameRewards.GetWager(_tier, "BonusRoll").ToString();
            }
        }
    }

    public Sprite WagerIcon
    {
        get
        {
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetWagerIcon(_tier.TierKey);
        }
    }
    public Sprite Stroke
    {
        get
        {
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetStroke(_tier.TierKey);
        }
    }
    public Sprite SelectOpponentBtnBkg
    {
        get
        {
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetBtnBkg(_tier.TierKey);
        }
    }

    public Sprite LockedTierIcon
    {
        get
        {
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().LockedTierIcon;
        }
    }

    public Sprite LockedTierBtnBkg
    {
        get
        {
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().LockedTierBtnBkg;
        }
    }

    public string LockedTierCaption
    {
        get
        {
            return String.Format(LocalizationManager.GetString("PvpWageringUnlockAtLevel"), _tier.RequiredXpLevel);
        }
    }

    public string WageringFee
    {
        get
        {
            // The fee caption reuses Wager, so it carries either the localized Free text or the
            // BonusRoll amount.
            return String.Format(LocalizationManager.GetString("WageringFee", "WAGERING FEE:", "in the pvp wagering game cards"), Wager.ToString());
        }
    }
    #endregion

    public void OnSelectOpponentButtonClick()
    {
        // The tier is stored on the shared manager before either path runs, so the flow that
        // follows reads this card's tier.
        _pvpWageringManager.SelectedTier = _tier;

        if (IsFreeEntry())
        {
            // A free entry goes straight to play with a null opponent instead of opening the
            // selector.
            _pvpWageringManager.OnOpponentSelection(null);
        }
        else
        {
            _pvpWageringManager.OnSelectOpponentOpen();
        }
    }

    public Color TierColor
    {
        get
        { 
            // Every tier gets the same color; the tier data does not affect it.
            return Color.green;
        }
    }

    public string SelectOpponentText
    {
        get
        {
            if(IsFreeEntry())
            {
                return LocalizationManager.GetString("PvpWageringPlayOpponent", "Play opponent",
                    "Text displayed on a button to play agaisnt an opponent.");
            }
            else
            {
                return LocalizationManager.GetString("PvpWageringSelectOpponent", "Select opponent",
                    "Text displayed on a button to select an opponent.");
            }
        }
    }

    private bool IsFreeEntry()
    {
        // Both the manager's flag and a tier name containing "Bronze" (ordinal, case-sensitive)
        // are required. For example, "Bronze League" with the flag set is free, while "Silver"
        // never is.
        return _pvpWageringManager.IsFreeEntryAvailable && _tier.TierName.Contains("Bronze");
    }
}
