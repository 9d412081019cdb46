/*
 * Drives an in-app purchase storefront. It picks a storefront key, waits for the
 * InAppPurchaseManager to initialize, and turns that storefront's SKUs into StoreListing objects
 * with ordinal indexes and bonus percentages. These are exposed to bound views together with ad
 * and offerwall availability. OnLoaded registers the instance with Views according to its
 * serialized flags and subscribes to storefront, ads-availability and deep-link events. Show,
 * PopulateStorefront and the main-storefront loader each set _storefront before their coroutine
 * calls BuildListings, which reads it. Purchases use the SKU last passed to SelectListing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using RentaFen;
using TorneVik.Client.Services;

namespace Dice.Client {
    public class StorefrontViewModel : ViewModel {

        /// <summary>
        /// When set, the instance registers as Views.MainStorefrontView and is the only kind that
        /// acts on deep links. It is also pushed with false rather than true as the second Push
        /// argument.
        /// </summary>
        [SerializeField]
        bool _isMainStorefront = false;

        /// <summary>
        /// Only matters when not main: it keeps an embedded instance from registering as
        /// Views.StorefrontView.
        /// </summary>
        [SerializeField]
        bool _isEmbedded = false;

        /// <summary>
        /// Current storefront key. It stays null until an entry point sets it, and while it is
        /// null, storefront-manager changes do not trigger a rebuild.
        /// </summary>
        string _storefront;

        public StorefrontViewModel() : base() {}
        List<StoreListing> _listings = new List<StoreListing>();
        StoreListingSkuDto _selectedListing;

        public void OnLoaded() {
            if (_isMainStorefront) {
                CommonServiceFactory.GetService<Views>().MainStorefrontView = this;
            } else if (!_isEmbedded) {
                CommonServiceFactory.GetService<Views>().StorefrontView = this;
            }
            
            // Rebuilds only when the GameObject is active in the hierarchy and a storefront has
            // been chosen; inactive instances pick up new SKUs the next time BuildListings runs.
            CommonServiceFactory.GetService<StorefrontsManager>().OnPropertyChanged += propertyName => {
                if (propertyName == StorefrontsManager.StoreFrontProperty) {
                    bool activeInHeirarchy = gameObject.activeInHierarchy;

                    if (activeInHeirarchy && _storefront != null) {
                        BuildListings();
                    }
                }
            };

            // The availability properties are computed on read, so they are re-raised here to let
            // bound buttons refresh.
            DomainEvents.RegisterDomainEventHandler<AdsAvailabilityChangedEvent>(evt => {
                RaisePropertyChanged("IsOfferwallAvailable", IsOfferwallAvailable);
                RaisePropertyChanged("IsAnyEarningAvailable", IsAnyEarningAvailable);
                RaisePropertyChanged("IsIncentivizedVideoAvailable", IsIncentivizedVideoAvailable);
            });

            DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(HandleDeeplink);

            //-- initialize the storefront when in the main menu
            if (_isMainStorefront && Singleton<FeatureService>.Instance.HasFeature("DiceUXV5")) {
                MojoApplication.StartApplicationCoroutine(LoadMainStorefrontDeferred());
            }
        }

        public void PopulateStorefront(string storefront) {
            // Unlike Show and the main loader, this uses the component's own StartCoroutine, which
            // Unity only allows while the GameObject is active.
            StartCoroutine(PopulateStorefrontDeferred(storefront));
        }

        IEnumerator PopulateStorefrontDeferred(string storefront) {
            _storefront = storefront;

            var iapManager = CommonServiceFactory.GetService<InAppPurchaseManager>();
            // WaitWhile re-checks every frame, so listings are never built before the purchase
            // manager reports it is initialized.
            yield return new WaitWhile(() => !iapManager.IsInitialized);

            BuildListings();
            DomainEvents.Raise(new StoreShownEvent(){ Storefront = _storefront});

            // pre-select a listing
            SelectDefaultItem();

            yield break;
        }

        private void BuildListings() {
            StorefrontsManager storefrontsManager = CommonServiceFactory.GetService<StorefrontsManager>();
            IEnumerable<StoreListingSkuDto> listingSkus = storefrontsManager.GetSkusForStorefront(_storefront);

            //--Scratchers storefront doesn't have any listings currently if scratchers are disabled
            //particularly good for fallback/hackathon purposes
            // check for empty listings
            if (listingSkus.NullSafeCount() == 0) {
                // Fallback for an empty storefront. _storefront itself is overwritten, so the
                // Title, IsScratchersStore, the StoreShownEvent and any purchase all report
                // "BonusRollStore" from here on.
                _storefront = "BonusRollStore"; 
                listingSkus = storefrontsManager.GetSkusForStorefront(_storefront);
            }
            _listings = listingSkus.Select(l => new StoreListing(l)).ToList();

            //-- find the cheapest listing for calculating percentages
            StoreListing cheapestListing = null;
            // OrdinalIndex records each listing's position in the order of the SKUs that were
            // returned.
            int ordinalIndex = 0;
            foreach (StoreListing listing in _listings) {
                listing.OrdinalIndex = ordinalIndex++;
                if (listing.CostPerBonusRoll != null) {
                    if (cheapestListing == null) {
                        cheapestListing = listing;
                    } else if (listing.CostPerBonusRoll > cheapestListing.CostPerBonusRoll) {
                        cheapestListing = listing;  
                    }
                }
            }

            //-- calculate percentages
            if (cheapestListing != null) {
                foreach (StoreListing listing in _listings) {
                    if (listing.CostPerBonusRoll != null) {
                        // The reference cost is divided by this listing's cost, floored to two
                        // decimals, and 1 is subtracted. For example, reference 3 and listing 2.5
                        // give floor(300 / 2.5) = 120, then 1.20 - 1 = 0.2. The reference listing
                        // itself gets 0.
                        listing.PercentBonus = Mathf.Floor(cheapestListing.CostPerBonusRoll.Value * 100 / listing.CostPerBonusRoll.Value) / 100 - 1;
                    }
                }
            }

            // The whole listing set changes at once, so every property is announced rather than
            // just Listings.
            RaiseAllPropertiesChanged();
        }

        IEnumerator LoadMainStorefrontDeferred() {
            // The key and notifications are set before waiting, so key-based text such as Title
            // updates at once, while Listings stays as it was until BuildListings runs.
            _storefront = "BonusRollStore";
            RaiseAllPropertiesChanged();

            var iapManager = CommonServiceFactory.GetService<InAppPurchaseManager>();
            yield return new WaitWhile(() => !iapManager.IsInitialized);
            BuildListings();
            RaiseAllPropertiesChanged();
        }

        public void Show(string storefront) {
            _storefront = storefront;

            // The listing refresh and ShowDeferred run side by side. ShowDeferred waits only for
            // purchase initialization, not for this update.
            MojoApplication.StartApplicationCoroutine(CommonServiceFactory.GetService<StorefrontsManager>().UpdateStoreListings());
            MojoApplication.StartApplicationCoroutine(ShowDeferred());
        }

        IEnumerator ShowDeferred() {
            var iapManager = CommonServiceFactory.GetService<InAppPurchaseManager>();
            yield return new WaitWhile(() => !iapManager.IsInitialized);

            BuildListings();

            // Listings are built before the push, so the view appears with current data.
            CommonServiceFactory.GetService<RootViewStack>().Push(this, !_isMainStorefront, true);
            DomainEvents.Raise(new StoreShownEvent() { Storefront = _storefront });
        }

        public override void HandleSegueComplete() {
            base.HandleSegueComplete();
            // The default entry is selected only once the transition has finished and the view is
            // active.
            if (gameObject.activeInHierarchy) {
                SelectDefaultItem();
            }
        }

        void SelectDefaultItem() {
            int selectedIndex = CommonServiceFactory.GetService<ConfigManager>().IapInitialSelectedIndex;
            // An index past the end falls back to 0; for example, a configured 3 with two listings
            // selects entry 0.
            if (selectedIndex > _listings.Count - 1) {
                selectedIndex = 0;
            }

            // BroadcastMessage reaches this GameObject and all its children; components without a
            // SelectEntryIndex method are ignored.
            BroadcastMessage("SelectEntryIndex", selectedIndex, SendMessageOptions.DontRequireReceiver);
        }



        #region Public API
        public string Title {
            get {
                // The key is built from the storefront, for example
                // "StorefrontTitleBonusRollStore"; with a null storefront it is just
                // "StorefrontTitle".
                return LocalizationManager.GetString("StorefrontTitle"+_storefront, "Title", "Shown as the title text in the heading of the " + _storefront + " storefront");
            }
        }

        public IEnumerable<StoreListing> Listings {
            get {
                return _listings;
            }
        }

        public void SelectListing(StoreListingSkuDto listing) {
            _selectedListing = listing;
        }

        public void DeselectCommodity(StoreListingSkuDto listing) {
            // if we are deselecting the selected listing, clear out the listing
            if (_selectedListing == listing) {
                _selectedListing = null;
            }
        }

        public void Dismiss() {
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        }

        public void OpenScratchers() {
            CommonServiceFactory.GetService<ScratchersManager>().PresentScratcher();
        }

        public void BuySelectedListing() {
            // With nothing selected the purchase is skipped; the storefront key is passed along
            // with the SKU.
            if (_selectedListing != null) { 
                CommonServiceFactory.GetService<InAppPurchaseManager>().Purchase(_selectedListing, _storefront);
            }
        }

        public bool ShowScratcherVideoButton {
            get {
                return IsIncentivizedVideoAvailable && IsScratchersStore;
            }
        }

        public bool IsIncentivizedVideoAvailable {
            get {
                return CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll);
            }
        }

        public bool IsOfferwallAvailable {
            get {
                return CommonServiceFactory.GetService<AdsManager>().IsOfferwallAvailable;
            }
        }

        public bool IsAnyEarningAvailable {
            get {
                return IsIncentivizedVideoAvailable || IsOfferwallAvailable;
            }
        }

        public bool IsScratchersStore {
            get {
                return _storefront == "ScratchersStore";
            }
        }

        public bool ShowScratcherIcon {
            get {
                return AppConfig.AreScratchersEnabled;
            }
        }


        public void WatchVideo() {
            CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll);
        }

        public void WatchScratcherVideo() {
            CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.Scratcher);
        }

        public void VisitOfferwall() {
            AdsManager adsManager = CommonServiceFactory.GetService<AdsManager>();
            // The offerwall is opened only if the AdsManager reports it available at the moment of
            // the call.
            if (adsManager.IsOfferwallAvailable) {
                CommonServiceFactory.GetService<AdsManager>().ShowOfferwall();
            }
        }




        #endregion



        private void HandleDeeplink(DeepLinkRequestedEvent evt){
            // Only the main storefront acts on deep links. The host must be "store", and the path
            // "/open" or "/purchase" is compared without regard to case.
            if (evt.Uri.Host == "store" && evt.Uri.AbsolutePath.Equals("/open", StringComparison.OrdinalIgnoreCase) && _isMainStorefront)
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
                Show("BonusRollStore");
            }
            else if (evt.Uri.Host == "store" && evt.Uri.AbsolutePath.Equals("/purchase", StringComparison.OrdinalIgnoreCase) && _isMainStorefront)
            {
                string slnName = null;
                // The first query key that matches "storelistingname" in any case wins, and its
                // value is URL-unescaped before the lookup.
                foreach (KeyValuePair<string, string> pair in evt.QueryParameters)
                {
                    //"storelistingname" is an optional query param
                    if (pair.Key.Equals("storelistingname", StringComparison.OrdinalIgnoreCase))
                    {
                        slnName = pair.Value;
                        slnName = System.Uri.UnescapeDataString(slnName); 
                        break;
                    }
                }

                if(slnName != null)
                {
                    // An unknown listing name yields null and nothing is bought; a match is
                    // purchased with "link" as the storefront key.
                    StoreListingSkuDto dto = CommonServiceFactory.GetService<StorefrontsManager>().SaleStoreListingByName(slnName);
                    if (dto != null)
                    {
                        CommonServiceFactory.GetService<InAppPurchaseManager>().Purchase(dto, "link");
                    }
                }
            }

            
        }
    }
}                                 
