/*
 * Backs the featured-dice cell. SetData stores the vanity item, looks up its related achievement
 * and starts an async thumbnail load, and the text properties read those values on demand.
 * ViewDice opens the awards dice menu and, after a short coroutine delay, layers the vanity
 * overlay on top with the featured die selected.
 */
using UnityEngine;
using RentaFen;
using Stores;
using Dice.Client.Modules.Economy;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.Localization;
using System.Collections;
using System.Collections.Generic;

public class FeaturedDiceCellViewModel : ViewModel
{
    private VanityItem _featuredDice;
    private Sprite _diceIcon;
    private Achievement _relatedData;
    
    public FeaturedDiceCellViewModel()
    {
    }

    /// <summary>
    /// Where the data is assigned, and the callback for the texture to become available
    /// </summary>
    public override void SetData(object data)
    {
        _featuredDice = data as VanityItem;
        if (_featuredDice == null)
        {
            return;
        }

        // Unlock text and end timer both read this achievement; without it the timer returns null
        // and the unlock text falls back.
        _relatedData = CommonServiceFactory.GetService<VanityItemManager>().GetAchievementForCommodityKey(_featuredDice.CommodityKey);

        // Image is raised only when this callback fires; until then it returns null.
        CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(_featuredDice.CommodityKey, (texture) =>
        {
            _diceIcon = texture;
            RaisePropertyChanged("Image", Image);
        });
    }

    /// <summary>
    /// Image of current dice with value fallback
    /// </summary>
    public Sprite Image
    {
        get
        {
            return _diceIcon != null ? _diceIcon : default(Sprite);
        }
    }

    /// <summary>
    /// Name of current dice with value fallback
    /// </summary>
    public string Name
    {
        get
        {
            return _featuredDice != null ? _featuredDice.CommodityName : null;
        }
    }

    /// <summary>
    /// Automatically localizes
    /// Description of how to unlock - can be an event description if available
    /// </summary>
    public string UnlockCondition
    {
        get
        {
            if (_featuredDice == null)
            {
                return null;
            }

            var description = _relatedData != null ? _relatedData.Description : null;

            var fallback = false;
            // Any storefront die gets the diamonds-purchase text, replacing the achievement
            // description. Other items use that description, or the default unlock text when it is
            // null.
            if (_featuredDice is StorefrontVanityDie)
            {
                fallback = true;
            }
            if (fallback)
            {
                description = LocalizationManager.GetString("PurchaseWithDiamondsLabel", "Purchase with Diamonds!", "Shown on featured dice cell if it can be unlocked with Diamonds");
            }

            return description ?? LocalizationManager.GetString("DefaultDice", "Unlock new dice!", "Shown on featured dice cell if no unlock data is retrieved");
        }
    }

    public string EndTimer
    {
        get
        {
            // Needs both an unlock date and an achievement end date; otherwise the cell shows no
            // timer.
            if (_featuredDice == null || _featuredDice.UnlockDate == null || _relatedData == null || _relatedData.EndDate == null)
            {
                return null;
            }

            // An end time at or before server time shows the PlayNow string. Otherwise the
            // remaining span is formatted, so an end two hours away shows a two-hour span.
            if (_relatedData.EndDate != null && _relatedData.EndDate <= NetworkService.ApproximateServerTime)
            {
                return LocalizationManager.GetString("PlayNow", null, null);
            }
            var time = _relatedData.EndDate.Value.Subtract(NetworkService.ApproximateServerTime);
            return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), time.FriendlyText());
        }
    }

    public void ViewDice()
    {
        RaiseTrigger("FeaturedDiceButton", null);

        var rootView = CommonServiceFactory.GetService<RootViewStack>();
        var views = CommonServiceFactory.GetService<Views>();
        // Acts only when the root stack and awards view exist. It switches the awards screen to
        // its dice menu, pushes that screen, then waits 0.5 seconds in a coroutine before opening
        // the overlay.
        if (rootView != null && views.AwardsView != null)
        {
            CommonServiceFactory.GetService<AwardsMenuViewModel>().OpenDiceMenu(false);

            rootView.Push(views.AwardsView, false, true);

            MojoApplication.StartApplicationCoroutine(DelayForVMPush(0.5f));
        }
    }
    /// <summary>
    /// After the delay, it does nothing if the overlay is already on top of the stack. Otherwise
    /// the overlay list holds collected items then locked items, or only the featured die when the
    /// collection view model is unavailable, and the featured die is passed as the selected item.
    /// </summary>
    private IEnumerator DelayForVMPush(float delay)
    {
        yield return new WaitForSeconds(delay);
        if(!(CommonServiceFactory.GetService<RootViewStack>().Current is VanityOverlayViewModel))
        {
            var vanityCollectionVM = CommonServiceFactory.GetService<VanityCollectionViewModel>();
            var displayList = new List<VanityItem>();
            if (vanityCollectionVM != null)
            {
                displayList.AddRange(vanityCollectionVM.CollectedItems);
                displayList.AddRange(vanityCollectionVM.LockedItems);
            }
            else
            {
                displayList.Add(_featuredDice);
            }

            var overlayData = new VanityOverlayData(displayList, _featuredDice);
            var overlayVM = CommonServiceFactory.GetService<VanityOverlayViewModel>();
            overlayVM.SetData(overlayData);
            CommonServiceFactory.GetService<RootViewStack>().Push(overlayVM, true, true);
        }
    }
}
