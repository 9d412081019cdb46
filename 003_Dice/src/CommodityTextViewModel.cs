using Dice.Client;

using RentaFen;

using UnityEngine;

using TorneVik.Common;

/// <summary>
/// This is a basic modelView for CommodityTexts.
/// 
/// CommodityTextViewModel is used to bind most of the (animated) UI like flying commodities or the busted popup.
/// </summary>

public class CommodityTextViewModel : ViewModel
{
    #region Member Variables

    private CommodityText _commodityText;

    private string _prizeText;
    private string _prizeQuantity;   
    private Sprite _prizeImage;

    #endregion Member Variables

    #region Binding Variables

    public string PrizeText
    {
        get { return _prizeText; }
    }

    public string PrizeQuantity
    {
        // The quantity is stored as text and parsed back to an int each time it is read.
        get { return IntExtensions.ThousandsFormattedString(int.Parse(_prizeQuantity)); }
    }

    public Sprite PrizeImage
    {
        get { return _prizeImage; }
    }

    #endregion Binding Variables

    #region ViewModel

    public override void SetData(object data)
    {
        // Data must be a CommodityText; anything else gives null and the next line throws.
        _commodityText = data as CommodityText;

        _prizeText = _commodityText.text;
        _prizeQuantity = _commodityText.quantity.ToString();

        if(_commodityText.commodityKey != null)
        {
            // A commodity key is preferred; the URL is only used when there is no key.
            _prizeImage = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(_commodityText.commodityKey, false);
        }
        else
        {
            // The image arrives later, so PrizeImage stays null until the
            // callback runs.
            _prizeImage = null;
            CommodityText requested = _commodityText;
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_commodityText.url, 
                (Sprite texture) => 
                {
                    if (_commodityText == requested)
                    {
                        _prizeImage = texture; 
                        RaisePropertyChanged("PrizeImage", _prizeImage);
                    }
                });
        }
    }

    #endregion ViewModel
}
