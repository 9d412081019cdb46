/*
 * Represents one reward inbox entry. SetData stores the entry and picks a static icon by item
 * type; any type without its own case gets the special-event icon. PrizeLine joins each reward's
 * quantity and commodity sprite with " + " inside a localized "You Won" template. Clicking claims
 * the reward through the event manager, publishes the claiming flag, and transitions the cell out.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

public class RewardCellViewModel : ViewModel
{
    private RewardInboxEntryModel _reward;
    private Sprite _rewardIcon;
    private bool _claimingReward = false;

    public RewardCellViewModel()
    {
    }

    public override void SetData(object data)
    {
        _reward = data as RewardInboxEntryModel;
        if (_reward == null)
        {
            return;
        }

        LoadImage();       
    }

    private void LoadImage()
    {
        if(_reward != null)
        {
            // Every branch sets the icon and then republishes Image, so the bound view updates
            // whichever type matched.
            switch(_reward.ItemType)
            {
                case RewardInboxItemType.PremiumTournament:
                    _rewardIcon = CommonServiceFactory.GetService<StaticImages>().DefaultPremiumTournamentIconSprite;
                    RaisePropertyChanged("Image", Image);
                    break;
                case RewardInboxItemType.Tournament:
                    _rewardIcon = CommonServiceFactory.GetService<StaticImages>().DefaultTournamentIconSprite;
                    RaisePropertyChanged("Image", Image);
                    break;
                case RewardInboxItemType.FastPlayTournament:
                    _rewardIcon = CommonServiceFactory.GetService<StaticImages>().DefaultFastPlayIconSprite;
                    RaisePropertyChanged("Image", Image);
                    break;
                case RewardInboxItemType.CustomerService:
                    _rewardIcon = CommonServiceFactory.GetService<StaticImages>().DefaultCustomerServiceIconSprite;
                    RaisePropertyChanged("Image", Image);
                    break;
                default:
                    _rewardIcon = CommonServiceFactory.GetService<StaticImages>().SpecialEventIconSprite;
                    RaisePropertyChanged("Image", Image);
                    break;
            }
        }
    }
	
	public string Title
	{
		get 
        { 
            return _reward != null ? _reward.Title : null;
        }
	}

    public Sprite Image
    {
        get 
        { 
            return _rewardIcon;
        }
    }
	
	public bool ClaimingReward
	{
		get 
        { 
            return _claimingReward; 
        }
	}

    public string PrizeLine
    {
        get
        {
            if (_reward == null || _reward.Rewards == null)
            {
                // PrizeLine returns null when there is no entry or no reward list.
                return null;                
            }

            string prizeString = string.Empty;

            for (int i = 0; i < _reward.Rewards.Count; i++)
            {
                prizeString += _reward.Rewards[i].Quantity 
                    + CommodityStringHelper.GetSprite(_reward.Rewards[i].CommodityKey);
                // The separator goes between items only. For example, rewards of 100 and 5 give
                // "100" plus the first sprite, then " + ", then "5" plus the second sprite. A
                // single reward gets no separator.
                if (_reward.Rewards.Count > 1 && i != _reward.Rewards.Count - 1)
                {
                    prizeString += " + ";
                }
            }

            // The joined prizes fill the {0} slot, giving "You Won: ..." with the default text.
            return string.Format(LocalizationManager.GetString("SeasonRewardCellPrizeLine", "You Won: {0}", "Shown on the reward cell in the tournament lobby"), prizeString);

        }
    }

    public void OnClickReward()
    {
        // This guards against repeat clicks: while the flag is set, further clicks do nothing, so
        // the claim is requested once.
        if (!_claimingReward)
        {
            _claimingReward = true;

			// The flag is published before the claim request so that bound controls show the claim
			// in progress right away.
			RaisePropertyChanged("ClaimingReward", ClaimingReward);

            var service = CommonServiceFactory.GetService<EventManager>();
            service.ClaimReward(_reward.RewardId);

            TransitionOut();
        }
    }
}
