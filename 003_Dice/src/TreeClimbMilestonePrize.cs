/*
 * Backs the milestone prize displays of the tree climb. Each model carries a quantity and a
 * commodity key, and the matching view model receives it through SetData, looks up a static
 * commodity sprite and raises bindings. When no static sprite exists, the content view model
 * fetches a dice thumbnail asynchronously, while the placeholder view model marks the prize as
 * mystery dice. The placeholder also loads an optional overlay sprite and toggles ShowModifier.
 */
using Dice.Client;
using Dice.Client.Modules.Economy;

using RentaFen;

using UnityEngine;

using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

public class TreeClimbMilestonePrizeContentModel
{
    public int quantity;
    public string CommodityKey;

    public TreeClimbMilestonePrizeContentModel(int quantity, string commodityKey)
    {
        this.quantity = quantity;
        this.CommodityKey = commodityKey;
    }
}

public class TreeClimbMilestonePrizeContentViewModel : ViewModel
{
    TreeClimbMilestonePrizeContentModel _data;

    Sprite _prizeImage;
    string _prizeQuantity;

    public bool isVanityHolder = false;

    public TreeClimbMilestonePrizeContentViewModel() { }

    /// <summary>
    /// Null data leaves earlier state untouched. With a static sprite both bindings are raised at
    /// once; otherwise the notifications wait for the thumbnail, and the fetched sprite is passed
    /// in the PrizeImage notification itself.
    /// </summary>
    public override void SetData(object data)
    {
        base.SetData(data);

        if (data != null)
        {
            _data = data as TreeClimbMilestonePrizeContentModel;

            _prizeImage = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(_data.CommodityKey);
            _prizeQuantity = _data.quantity.ToString();
            if (_prizeImage != null)
            {
                RaisePropertyChanged("PrizeImage", _prizeImage);
                RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
            }
            else
            {
                CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(_data.CommodityKey,
                (texture) =>
                {
                    RaisePropertyChanged("PrizeImage", texture);
                    RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
                });
            }
        }
    }

    public Sprite PrizeImage
    {
        get { return _prizeImage; }
    }

    public string PrizeQuantity
    {
        get { return _prizeQuantity; }
    }
}

public class TreeClimbMilestonePrizePlaceholderModel
{
    public string quantity;
    public string CommodityKey;
    public string OverlayPath;

    /// <summary>
    /// Quantity text is a range when min and max differ, so min 2 and max 5 give "2-5"; equal
    /// values give a single number.
    /// </summary>
    public TreeClimbMilestonePrizePlaceholderModel(PrizeBoxLootDto loot)
    {
        if (loot.Max != loot.Min)
            quantity = loot.Min.ToString() + "-" + loot.Max.ToString();
        else
            quantity = loot.Max.ToString();
        CommodityKey = loot.CommodityKey;
        OverlayPath = loot.OverlayPath;
    }
}

public class TreeClimbMilestonePrizePlaceholderViewModel : ViewModel
{
    TreeClimbMilestonePrizePlaceholderModel _data;

    Sprite _prizeImage;
    string _prizeQuantity;
    Sprite _prizeOverlay;

    bool _isMysteryDice = false;
    bool _showModifier = false;

    public bool isVanityHolder = false;

    public TreeClimbMilestonePrizePlaceholderViewModel() { }

    /// <summary>
    /// Null data leaves earlier state untouched. Image and quantity notifications are raised only
    /// when a static sprite exists; otherwise IsMysteryDice is set. ShowModifier becomes true only
    /// after the overlay sprite loads, and it is raised as false when there is no overlay path.
    /// </summary>
    public override void SetData(object data)
    {
        base.SetData(data);

        if (data != null)
        {
            _data = data as TreeClimbMilestonePrizePlaceholderModel;

            var spriteCheck = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(_data.CommodityKey);
            _prizeQuantity = _data.quantity.ToString();
            if (spriteCheck != null)
            {
                _prizeImage = spriteCheck;
                RaisePropertyChanged("PrizeImage", _prizeImage);
                RaisePropertyChanged("PrizeQuantity", _prizeQuantity);
            }
            else
            {
                _isMysteryDice = true;
            }

            if (_data.OverlayPath != null)
            {
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_data.OverlayPath,
                (tex) =>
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
    }

    public Sprite PrizeImage
    {
        get { return _prizeImage; }
    }

    public string PrizeQuantity
    {
        get { return _prizeQuantity; }
    }

    public Sprite PrizeOverlay
    {
        get { return _prizeOverlay; }
    }

    public bool IsMysteryDice
    {
        get { return _isMysteryDice; }
    }

    public bool ShowModifier
    {
        get { return _showModifier; }
    }
}
