/*
 * Backs one fast-play tier cell. SetData takes a SitAndGoTierModel and starts loading its tier
 * icon, and the text properties format the name, prize, player limit and entry cost from that
 * model on each read. Clicking the cell opens tier details through the fast-play manager, and
 * EnterTournament asks the manager to create a game for this tier at its next entry cost.
 */
using UnityEngine;
using RentaFen;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Common;

public class FastPlayCellViewModel : ViewModel 
{
    private SitAndGoTierModel _fastPlay;
    private Sprite _fastPlayIcon;

    public FastPlayCellViewModel()
    {
    }

    /// <summary>
    /// Data of any other type casts to null, which leaves the cell empty and skips the icon load.
    /// </summary>
    public override void SetData(object data)
    {
        _fastPlay = data as SitAndGoTierModel;
        if (_fastPlay == null)
        {
            return;
        }

        LoadImage();
    }

    /// <summary>
    /// With an icon URL the sprite is fetched asynchronously and FastPlayIcon is raised when it
    /// arrives; without one the default sprite is assigned directly, with no notification.
    /// </summary>
    private void LoadImage()
    {
        if (_fastPlay != null && !string.IsNullOrEmpty(_fastPlay.TierMetadata.TierIconUrl))
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_fastPlay.TierMetadata.TierIconUrl, (texture) =>
            {
                _fastPlayIcon = texture;
                RaisePropertyChanged("FastPlayIcon", FastPlayIcon);
            });
        }
        else
        {
            _fastPlayIcon = CommonServiceFactory.GetService<StaticImages>().DefaultFastPlayIconSprite;
        }
    }
    
    public Sprite FastPlayIcon
    {
        // Falls back to the default sprite while the async load is pending.
        get { return _fastPlayIcon != null ? _fastPlayIcon : CommonServiceFactory.GetService<StaticImages>().DefaultFastPlayIconSprite; }
    }

    public string Name
    {
        get
        {
            if (_fastPlay == null)
            {
                return null;
            }

            return string.Format(LocalizationManager.GetString("SeasonsTournamentFastPlayName", "{0}", "The title of the fast play tournament cell"), _fastPlay.TierMetadata.TierName);
        }
    }

    public string PrizeLine
    {
        get
        {
            // The prize line is built from the first rank's rewards only.
            if (_fastPlay == null || _fastPlay.TierMetadata == null || _fastPlay.TierMetadata.RankRewards[0].Rewards.Count == 0)
            {
                return null;
            }

            var _rewards = new System.Collections.Generic.List<SitAndGoReward>();
            _rewards.AddRange(_fastPlay.TierMetadata.RankRewards[0].Rewards);
            // At most four rewards are shown. Each adds its quantity (skipped for vanity dice and
            // frame categories) and its commodity sprite, with " + " between items. For example,
            // coins then a vanity die give "Win: ", then the coin quantity and coin sprite, then "
            // + " and the die sprite.
            var size = Mathf.Min(_rewards.Count, 4);
            var message = LocalizationManager.GetString("WinPrefix", "Win: ", "The prefix before a set of prizes that can be won. Include a space at the end.");
            for (var i = 0; i < size; i++)
            {
                if (!_rewards[i].CommodityCategoryKey.ToLower().Contains("vanityd") && !_rewards[i].CommodityCategoryKey.Contains("VanityFrames"))
                {
                    message += _rewards[i].Quantity.ThousandsFormattedString();
                }
                message += _rewards[i].CommodityKey.GetSprite();
                if (i != size - 1)
                {
                    message += " + ";
                }
            }
            return message;
        }
    }

    public string FastPlayButtonEnterText
    {
        get { return LocalizationManager.GetString("FastPlayButtonText", "Enter", "FastPlayCellButtonText"); }
    }
    
    public string PlayerCount
    {
        get
        {
            if (_fastPlay == null || _fastPlay.TierMetadata == null)
            {
                return null;
            }

            return string.Format(LocalizationManager.GetString("FastPlayPlayerCount", "{0} Players Maximum", "Fast play cell player count"), _fastPlay.TierMetadata.MaxPlayers);
        }
    }
    
    public string EntryCost
    {
        get
        {
            if (_fastPlay == null || _fastPlay.TierMetadata == null)
            {
                return null;
            }

            if (HasFreeEntry)
            {
                return LocalizationManager.GetString("FastPlayFreeText","FREE", "Cost text on Fast play cell - FREE");
            }
            return string.Format("{0}{1}", _fastPlay.NextEntryCommodityQuantity, _fastPlay.NextEntryCommodityKey.GetSprite(null, -5));
        }
    }

    public bool HasFreeEntry
    {
        // No tier data counts as free, as does a next-entry quantity of zero or less; EntryCost
        // then shows the localized free text.
        get { return _fastPlay == null || _fastPlay.NextEntryCommodityQuantity <= 0; }
    }
    
    public void ClickOnFastPlayCell()
    {
        RaiseTrigger("FastPlayDetails", null);
        CommonServiceFactory.GetService<FastPlayManager>().EnterFastPlayDetails(_fastPlay);

    }

    public void EnterTournament()
    {
        // Passes the same next-entry quantity and commodity that EntryCost displays.
        CommonServiceFactory.GetService<FastPlayManager>().CreateFastPlayGame(_fastPlay.TierMetadata.TierId, _fastPlay.NextEntryCommodityQuantity, _fastPlay.NextEntryCommodityKey, StartContext.FastPlayTierEntryTransactionLobby);
    }
}
