/*
 * Binds one milestone prize to the view: SetData casts the data to
 * WeeklyChallengeMilestonePrizeContentModel, takes its quantity as text, and raises PrizeImage and
 * PrizeQuantity either at once, when StaticImages has a sprite for the commodity key, or later
 * from the thumbnail download callback. Null data returns after the base call with the earlier
 * values kept.
 */
using UnityEngine;

using Dice.Client;
using Dice.Client.Modules.Economy;
using TorneVik.Common;

public class WeeklyChallengeMilestonePrizeContentViewModel : RentaFen.ViewModel
{
    WeeklyChallengeMilestonePrizeContentModel _data;

    private Sprite _prizeImage;
    private string _prizeQuantity;

    public bool isVanityHolder;

    public WeeklyChallengeMilestonePrizeContentViewModel() : base()
    {
    }

    public override void SetData( object data )
    {
        base.SetData( data );

        if( data == null )
        {
            return;
        }

        _data = data as WeeklyChallengeMilestonePrizeContentModel;

        // Try the static image from resources
        _prizeImage = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(_data.CommodityKey, false);

        // If none, then try to download the thumbnail asset
        _prizeQuantity = _data.quantity.ToString();
        if (_prizeImage != null)
        {
            RaisePropertyChanged("PrizeImage", _prizeImage);
            RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
        }
        else
        {
            // Both notices are raised only when the download calls back, so the quantity text does
            // not reach listeners before then.
            CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(_data.CommodityKey, (Sprite texture) =>
            {
                RaisePropertyChanged("PrizeImage", texture);
                RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
            });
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
}
