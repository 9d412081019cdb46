/*
 * Binds a milestone prize placeholder: SetData reads a
 * WeeklyChallengeMilestonePrizePlaceholderModel, shows the StaticImages sprite for its commodity
 * key if there is one and otherwise marks it IsMysteryDice, then loads the overlay sprite when an
 * OverlayPath is given. ShowModifier becomes true only after the overlay sprite arrives and is set
 * false at once when there is no path.
 */
using UnityEngine;

using Dice.Client;
using Dice.Client.Modules.Economy;
using TorneVik.Common;

public class WeeklyChallengeMilestonePrizePlaceholderViewModel : RentaFen.ViewModel
{
    WeeklyChallengeMilestonePrizePlaceholderModel _data;

    private Sprite _prizeImage;
    private string _prizeQuantity;

    private Sprite _prizeOverlay;
    private bool _isMysteryDice;
    private bool _showModifier = false;

    public bool isVanityHolder;

    public WeeklyChallengeMilestonePrizePlaceholderViewModel() : base()
    {
    }

    public override void SetData( object data )
    {
        base.SetData( data );

        if (data == null)
        {
            return;
        }

        _data = data as WeeklyChallengeMilestonePrizePlaceholderModel;

        // Try the static image from resources
        Sprite prizeImage = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(_data.CommodityKey, false);

        _prizeQuantity = _data.quantity.ToString();
        // PrizeImage and PrizeQuantity notices are raised only in this branch; a mystery prize
        // sets just the flag and raises nothing for it.
        if (prizeImage != null)
        {
            _prizeImage = prizeImage;
            RaisePropertyChanged("PrizeImage", _prizeImage);
            RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
        }
        else
        {
            _isMysteryDice = true;
        }

        if (_data.OverlayPath != null)
        {
            // PrizeOverlay is stored before its notice and before ShowModifier turns true, so
            // listeners reacting to ShowModifier can already read the overlay.
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_data.OverlayPath, (Sprite tex) =>
            {
                _prizeOverlay = tex;
                RaisePropertyChanged("PrizeOverlay", PrizeOverlay);
                _showModifier = true;
                RaisePropertyChanged("ShowModifier", _showModifier);
            });
        }
        else
        {
            _showModifier = false;
            RaisePropertyChanged("ShowModifier", _showModifier);
        }
    }

    public Sprite PrizeImage
    {
        get
        {
            return _prizeImage;
        }
    }

    public string PrizeQuantity
    {
        get
        {
            return _prizeQuantity;
        }
    }

    public Sprite PrizeOverlay
    {
        get
        {
            return _prizeOverlay;
        }
    }

    public bool IsMysteryDice
    {
        get
        {
            return _isMysteryDice;
        }
    }

    public bool ShowModifier
    {
        get
        {
            return _showModifier;
        }
    }
}
