/*
 * Builds the collected, locked and featured lists of one vanity item type for a collection screen.
 * Enabling the component, or a root-view transition back in, runs LoadItems. LoadItems waits for
 * the VanityItemManager to finish loading, then (re)starts RefreshAllProperties through the shared
 * RefreshCoroutine handle. Collected items come from the manager filtered by inventory and
 * downloadable content. Locked items come from the storefront for dice and from the manager for
 * other types. For the dice type, storefront and manager change events also trigger refreshes.
 * OpenDetailedView hands collected plus locked items to the VanityOverlayViewModel and pushes it.
 */
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Economy;
using RentaFen;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class VanityCollectionViewModel : ViewModel
{
    /// <summary>
    /// Serialized so the inspector picks the item type. It decides which manager lists are read and
    /// whether the dice-only event subscriptions are made.
    /// </summary>
    [SerializeField]
    protected VanityItem.VanityItemType _vanityItemType;

    protected VanityItemManager _vanityItemManager;

    /// <summary>
    /// Stores whether we have attempted to pull any data from the VanityItemManager.
    /// </summary>
    protected bool _hasPulledDataFromItemManager = false;

    /// <summary>
    /// Featured, collected and locked lists stay null until a refresh builds them; the public
    /// properties turn null into an empty sequence.
    /// </summary>
    protected List<VanityItem> _featuredVanityItems;

    protected List<VanityItem> _collectedVanityItems;

    protected List<VanityItem> _lockedVanityItems;
    
    /// <summary>
    /// Set once the overlay GameObject has been activated and deactivated a single time in
    /// LoadItems, so that toggle is not repeated on later loads.
    /// </summary>
    private bool _hasRegisteredHandlers = false;

    public Coroutine RefreshCoroutine;
    
    /// <summary>
    /// Only true between OnRootViewWillTransitionIn and OnRootViewWillTransitionOut.
    /// OpenDetailedView ignores taps while it is false.
    /// </summary>
    private bool _isUserInView;

    /// <summary>
    /// Guards LoadItems against running twice at once. OnDisable clears it, because a load
    /// coroutine stopped by deactivation would otherwise leave the flag set and block every later
    /// load.
    /// </summary>
    private bool _isLoadingItems;
    
    public bool IsRefreshing { get; set; }

    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }
    
    protected override void Start()
    {
        base.Start();

        // Only the dice collection listens for storefront and manager changes. OnDestroy checks
        // the same condition to unsubscribe.
        if (_vanityItemType == VanityItem.VanityItemType.VanityDice)
        {
            CommonServiceFactory.GetService<StorefrontsManager>().OnPropertyChanged += OnStorefrontPropertyChanged;
            CommonServiceFactory.GetService<VanityItemManager>().OnPropertyChanged += OnVanityItemManagerPropertyChanged;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_vanityItemType == VanityItem.VanityItemType.VanityDice)
        {
            CommonServiceFactory.GetService<StorefrontsManager>().OnPropertyChanged -= OnStorefrontPropertyChanged;
            CommonServiceFactory.GetService<VanityItemManager>().OnPropertyChanged -= OnVanityItemManagerPropertyChanged;
        }
    }

    private void OnStorefrontPropertyChanged(string property)
    {
        // Ignores every storefront property except the storefront list itself. On that change it
        // rebuilds only the locked and featured dice, not the collected list.
        if (property != StorefrontsManager.StoreFrontProperty)
        {
            return;
        }

        PullLatestStoreLockedDice();
        RaisePropertyChanged("LockedItems", LockedItems);
    }

    private void OnVanityItemManagerPropertyChanged(string property)
    {
        // Only a "VanityMaps" change triggers a full refresh. Restarting the coroutine through the
        // shared handle means a refresh already in progress is replaced rather than joined.
        if (property != "VanityMaps")
        {
            return;
        }

        this.StartOrRestartCoroutine(ref RefreshCoroutine, RefreshAllProperties());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        OnShown();
    }

    private void OnDisable()
    {
        _isLoadingItems = false;
    }

    private void OnShown()
    {
        // The manager is fetched lazily here because Start in a derived class may not have run yet
        // when OnEnable first calls this.
        if (_vanityItemManager == null)
        {
            _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        }

        StartCoroutine(LoadItems());
    }

    protected IEnumerator LoadItems()
    {
        // A second call while a load is in progress does nothing, which is why a derived class can
        // start LoadItems again right after base.OnEnable without duplicating work.
        if (!_isLoadingItems)
        {
            _isLoadingItems = true;

            // Yields one frame before touching the overlay, so the rest of the scene gets a frame
            // to start after enabling.
            yield return null;

            if (!_hasRegisteredHandlers)
            {
                VanityOverlayViewModel overlayVM = CommonServiceFactory.GetService<VanityOverlayViewModel>();

                if (overlayVM != null)
                {
                    overlayVM.gameObject.SetActive(true);
                    overlayVM.gameObject.SetActive(false);
                    _hasRegisteredHandlers = true;
                }
            }

            // Blocks until the manager reports its items are loaded; the refresh that follows
            // relies on complete manager lists.
            yield return new WaitWhile(() => !_vanityItemManager.HasFinishedLoadingItems);

            this.StartOrRestartCoroutine(ref RefreshCoroutine, RefreshAllProperties());

            _isLoadingItems = false;
        }
    }

    public IEnumerator RefreshAllProperties()
    {
        // With no manager the lists are left as they are, but the change notification at the end
        // is still raised.
        if (_vanityItemManager != null)
        {
            IsRefreshing = true;

            DownloadableContentManager dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
            InventoryManager inventoryManager = CommonServiceFactory.GetService<InventoryManager>();
            // Waits for the inventory to load, because the collected filter reads item quantities
            // from it.
            yield return new WaitWhile(() => !inventoryManager.IsLoaded);

            Dictionary<string, InventoryItem> inventory = CommonServiceFactory.GetService<InventoryService>().Inventory.InventoryItems;

            _collectedVanityItems = _vanityItemManager.GetUnlockedVanityItemsList(_vanityItemType.ToString())
                .Where(item =>
                {
                    // An item counts as collected if it is always available or held with a nonzero
                    // quantity. It must also be a classic dice or frame key, or be present in the
                    // downloadable content manifest. For example, an owned die whose content is
                    // not in the manifest is left out.
                    return (item.IsAlwaysAvailable || (inventory.ContainsKey(item.CommodityKey) && inventory[item.CommodityKey].Quantity != 0)) &&
                           (item.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey || 
                            item.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey || 
                            dlcManager.HasContentManifestItem(item.CommodityKey));
                })
                .ToList();

            if (_vanityItemType == VanityItem.VanityItemType.VanityDice)
            {
                PullLatestStoreLockedDice();
            }
            else
            {
                _lockedVanityItems = _vanityItemManager.GetLockedVanityItemsList(_vanityItemType.ToString());
                // OrderByDescending on a bool puts items with IsFacebook true ahead of the rest,
                // keeping the existing order inside each group.
                _lockedVanityItems = _lockedVanityItems.OrderByDescending(x => x.IsFacebook).ToList();
            }
        }
        
        RaisePropertyChanged(null, null);
        IsRefreshing = false;
    }

    public void VanityItemPurchased(VanityItem item)
    {
        // With an empty list the item is appended. Otherwise it goes before the current last
        // element: for [A, B, C] the result is [A, B, item, C]. Both lists must already have been
        // built by a refresh.
        if (_collectedVanityItems.Count == 0)
        {
            _collectedVanityItems.Add(item);
        }
        else
        {
            _collectedVanityItems.Insert(_collectedVanityItems.Count - 1, item);
        }

        _lockedVanityItems.Remove(item);

        RaiseAllPropertiesChanged();
    }

    private void PullLatestStoreLockedDice()
    {
        DownloadableContentManager dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();

        StorefrontsManager storefrontsManager = CommonServiceFactory.GetService<StorefrontsManager>();
        // Rebuilds the locked list from scratch each call. The Facebook die, if the manager lists
        // it as locked, comes first, followed by storefront dice.
        _lockedVanityItems = new List<VanityItem>();

        VanityItem facebookVanityDice;
        _vanityItemManager.GetLockedVanityItems(_vanityItemType.ToString()).TryGetValue(VanityItemManager.FacebookVanityDiceCommodityKey, out facebookVanityDice);

        if (facebookVanityDice != null)
        {
            _lockedVanityItems.Add(facebookVanityDice);
        }

        // Storefront dice are locked when not purchased and valid. They must also be classic or in
        // the downloadable content manifest, which is the same content check used for collected
        // items.
        List<VanityItem> storeDice = storefrontsManager.GetSkusForStorefront("VanityDiceStore")
            .Select(item => new StorefrontVanityDie(item))
            .Where(item => !item.Purchased && item.Valid && 
                           (item.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey ||
                            item.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey ||
                            dlcManager.HasContentManifestItem(item.CommodityKey))).Cast<VanityItem>().ToList();

        if (storeDice != null)
        {
            _lockedVanityItems.AddRange(storeDice);
        }
        
        // Featured items use the same storefront and content checks but do not exclude purchased
        // dice, so a featured die can also appear in the collected list.
        this._featuredVanityItems = storefrontsManager.GetSkusForStorefront("VanityDiceStore")
            .Select(item => new StorefrontVanityDie(item))
            .Where(item => item.IsFeaturedItem &&
                           item.Valid && (item.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey ||
                                          item.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey ||
                                          dlcManager.HasContentManifestItem(item.CommodityKey))).Cast<VanityItem>().ToList();
    }

    public IEnumerable<VanityItem> FeaturedItems
    {
        get
        {
            return _featuredVanityItems.NullSafeEnumerable();
        }
    }

    public IEnumerable<VanityItem> CollectedItems
    {
        get
        {
            return _collectedVanityItems.NullSafeEnumerable();
        }
    }

    public IEnumerable<VanityItem> LockedItems
    {
        get
        {
            // Stays empty until the collected list has been built, so locked items only appear
            // once a full refresh has run.
            return _collectedVanityItems == null ? Enumerable.Empty<VanityItem>() : _lockedVanityItems.NullSafeEnumerable();
        }
    }

    public VanityItem EquippedItem
    {
        get
        {
            // Returns null until the manager has finished loading items.
            if (_vanityItemManager != null && _vanityItemManager.HasFinishedLoadingItems)
            {
                return _vanityItemManager.GetEquippedVanityItem(_vanityItemType.ToString());
            }

            return null;
        }
    }

    public void OnRootViewWillTransitionOut()
    {
        _isUserInView = false;
    }

    public void OnRootViewWillTransitionIn()
    {
        _isUserInView = true;
        // Reloads on return only if the GameObject is active; otherwise OnEnable performs the load
        // when it next becomes active.
        if (gameObject.activeInHierarchy)
        {
            OnShown();
        }
    }

    public void OpenDetailedView(object messageValue)
    {
        // Skips the tap when the overlay is already on top of the stack, so repeated taps do not
        // push it twice.
        if (_isUserInView && (!(CommonServiceFactory.GetService<RootViewStack>().Current is VanityOverlayViewModel)))
        {
            List<VanityItem> itemToShows = new List<VanityItem>();
            // Collected items come first, then locked ones; the overlay pages through them in this
            // order. Throws if a refresh has not built the collected list yet.
            itemToShows.AddRange(_collectedVanityItems);
            itemToShows.AddRange(LockedItems);

            // The message value must be a VanityItem; the cast throws for anything else. It
            // becomes the page the overlay opens on.
            VanityOverlayData viewData = new VanityOverlayData(itemToShows, (VanityItem) messageValue);
            VanityOverlayViewModel overlay = CommonServiceFactory.GetService<VanityOverlayViewModel>();
            overlay.SetData(viewData);
            CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<VanityOverlayViewModel>(), true, true);
        }
    }

    private IEnumerator PushOverlayVMDeferred()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<VanityOverlayViewModel>(), true, true);
    }
}
