/*
 * Keeps the client's store catalogue. It fetches store listings from the server, caches them on
 * disk with a version string in PlayerPrefs, indexes them by storefront and by listing name, and
 * hands the listings to InAppPurchaseManager. Start registers the service, loads saved per-listing
 * purchase counts, and waits for authentication and experiment variables before the first fetch.
 * After that, fetches rerun on each credited purchase, on later variable loads and hourly. The
 * purchase counts drive GetSkusForStorefront, which swaps listings that have hit their
 * per-customer limit for their fallbacks, and changes are announced through the StoreFrontProperty
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Client.DeviceCapabilities;
using Cymetec;
using UnityEngine;
using LeanplumSDK;

namespace Dice.Client
{
    /// <summary>
    /// Start registers this instance with CommonServiceFactory so other code can reach it through
    /// GetService.
    /// </summary>
    [RegisteredSingleton]
    public class StorefrontsManager : PropertyNotifyingMonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the version of the store data last written to the cache file;
        /// when the key is absent, CurrentStoreVersion reads "none".
        /// </summary>
        private const string CachedStoreVersionPrefsKey = "CachedStoreVersion-v3";

        public static readonly string StoreFrontProperty = "Storefronts";

        /// <summary>
        /// Gates the first fetch in Start; set together with _hasLoaded on the first
        /// HandleVariables call.
        /// </summary>
        private bool _areVariablesReady;
        private bool _hasLoaded;
        /// <summary>
        /// Never reset and shared by all three error branches, so only the first error of any kind
        /// is logged for this manager's lifetime; the retry warnings are not limited.
        /// </summary>
        private bool _hasLoggedError;

        /// <summary>
        /// Replaced wholesale by the server's dictionary on each applied fetch, keyed by storefront
        /// name.
        /// </summary>
        private Dictionary<string, StoreFrontMappingDto> _storefrontMappingsByName = new Dictionary<string, StoreFrontMappingDto>();
        /// <summary>
        /// Rebuilt on each applied fetch; GetSkusForStorefront edits these lists in place, and
        /// OverrideListingsForStorefront can replace one entry until the next fetch clears it.
        /// </summary>
        private Dictionary<string, List<StoreListingSkuDto>> _listingsByStorefront = new Dictionary<string, List<StoreListingSkuDto>>();
        /// <summary>
        /// Only added to or overwritten, never cleared: a name missing from newer data keeps its
        /// older listing, and when two storefronts share a name the one processed last wins.
        /// </summary>
        private Dictionary<string, StoreListingSkuDto> _listingsByName = new Dictionary<string, StoreListingSkuDto>();

        /// <summary>
        /// Read from an experiment variable and sent as StoreMapName in each store request.
        /// </summary>
        private string _storefrontMappingName;
        /// <summary>
        /// Per-listing purchase counts; starts empty and is replaced by the saved copy once
        /// LocalStorage loads it.
        /// </summary>
        private PurchaseState _purchaseState = new PurchaseState();
        private string _scheduledStoreFronts;

        /// <summary>
        /// Seconds to wait between failed fetch attempts; attempts repeat without limit.
        /// </summary>
        private float _storefrontsRetryPeriod = 1.0f;
        private bool _isUpdatingStoreListings;
        private bool _areListingsOverridden;
        private string _announcedVersion = null;

        /// <summary>
        /// The purchase handler and variable hooks are set up before the wait, so credits and
        /// variable loads during startup are recorded, while the refetch handler is added only
        /// after the first fetch has started.
        /// </summary>
        private IEnumerator Start()
        {
            CommonServiceFactory.Register<StorefrontsManager>(this);

            // Asynchronous: until the callback runs, counts land on the fresh empty state, and a
            // null result keeps that state.
            LocalStorage.GetObjectAsync<PurchaseState>(PurchaseStateFilename, state =>
            {
                if (state != null)
                {
                    _purchaseState = state;
                }
            });

            // Counts the credited listing, persists the counts and notifies listeners, so
            // GetSkusForStorefront's limit checks see the new total.
            DomainEvents.RegisterDomainEventHandler((PurchaseCreditedEvent evt) =>
            {
                _purchaseState.IncrementListingPurchased(evt.StoreSkuId);
                LocalStorage.SaveObjectAsync(PurchaseStateFilename, _purchaseState, () => { });

                RaisePropertyChanged(StoreFrontProperty);
            });

            // Catches variables that load later; the check below covers variables that were
            // already loaded before this subscription.
            CymetecPlatform.Instance.OnVariablesLoaded += () => {
                HandleVariables();
            };

            ExperimentService experimentsService = CymetecPlatform.Instance.experimentsService;

            // If both this path and the event run, the second HandleVariables call starts a fetch
            // of its own.
            if (experimentsService != null && experimentsService.AreVariablesLoaded)
            {
                HandleVariables();
            }

            // Re-evaluated every frame, looking up the authentication service on each check.
            yield return new WaitWhile(() => !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay || !this._areVariablesReady);

            this.StartCoroutine(UpdateStoreListings());

            // Registered only now, so purchases credited before the first fetch starts update
            // counts without starting extra fetches.
            DomainEvents.RegisterDomainEventHandler((PurchaseCreditedEvent evt) =>
            {
                StartCoroutine(UpdateStoreListings());
            });

            // Starts a fetch every 3600 seconds (one hour) for as long as the object runs, even if
            // an earlier fetch is still in progress.
            while(true){
                yield return new WaitForSeconds(3600f);
                this.StartCoroutine(UpdateStoreListings());
            }
        }
        
        /// <summary>
        /// Every call reads the mapping and schedule; the first only sets the flags, and later
        /// calls, once _hasLoaded is already true, also start a fetch.
        /// </summary>
        private void HandleVariables()
        {
            this._storefrontMappingName = CymetecPlatform.Instance.experimentsService.GetVariableValue<string>("StorefrontMapping");
            this._scheduledStoreFronts = CymetecPlatform.Instance.experimentsService.GetVariableValue<string>("ScheduledStoreFronts");

            if (this._hasLoaded)
            {
                this.StartCoroutine(UpdateStoreListings());
            }

            this._areVariablesReady = this._hasLoaded = true;
        }

        /// <summary>
        /// Cache file for the last StoreDto received with storefronts, under the persistent data
        /// path.
        /// </summary>
        private string CachedStorefrontsFilename
        {
            get { return Path.Combine(IOUtility.PersistentDataPath, $"CachedStorefronts-v3.dat"); }
        }

        /// <summary>
        /// The setter writes PlayerPrefs directly and makes no explicit save call.
        /// </summary>
        public string CurrentStoreVersion
        {
            get { return PlayerPrefs.GetString(CachedStoreVersionPrefsKey, "none"); }
            private set
            {
                PlayerPrefs.SetString(CachedStoreVersionPrefsKey, value);
            }
        }

        public bool IsUpdatingStoreListings { get { return this._isUpdatingStoreListings; } }

        /// <summary>
        /// Repeats attempts until one yields storefronts, either fresh from the server or from the
        /// cache file, then applies them through the dictionary overload. Each failed attempt
        /// clears the stored version so the next one asks with "none".
        /// </summary>
        public IEnumerator UpdateStoreListings()
        {
            this._isUpdatingStoreListings = true;

            try
            {
                // Built once with the version read at this moment; later attempts reuse it and
                // pass the possibly reset storeVersion separately.
                var request = new StoreListRequest()
                {
                    StoreVersion = CurrentStoreVersion,
                    StoreMapName = _storefrontMappingName
                };

                string storeVersion = CurrentStoreVersion;
                bool hasProcessedData = false;
                bool isLoading = false;

                NetworkRequest apiRequest = null;

                while (!hasProcessedData)
                {
                    isLoading = true;

                    // This callback is what clears isLoading, so the WaitWhile below cannot finish
                    // before it runs.
                    apiRequest = AleaServerApiService.GetStoreListings(storeVersion, request, response =>
                    {
                        isLoading = false;

                        if (response == null)
                        {
                            Debug.LogWarning("Null response for stores data, will retry...");
                        }
                        else if (response.Error != null)
                        {
                            if (!_hasLoggedError)
                            {
                                Debug.LogError("Error getting stores data, will retry: " + response.Error);
                                _hasLoggedError = true;
                            }
                        }
                        else if (response.Data == null)
                        {
                            if (!_hasLoggedError)
                            {
                                Debug.LogError("Error getting stores data - null data, will retry...");
                                _hasLoggedError = true;
                            }
                        }
                        else if (response.Data.Store == null && !_hasLoggedError)
                        {
                            Debug.LogError("Null Stores in response for stores data, will retry...");
                            _hasLoggedError = true;
                        }

                        // A null response, an Error, or missing Data or Store all fall through to
                        // the reset branch at the bottom once the logging above is done.
                        if (response != null && response.Error == null && response.Data != null && response.Data.Store != null)
                        {
                            if (response.Data.Store.StoreFronts != null)
                            {
                                // Applied before saving; the stored version changes only in the
                                // write's completion callback, so until then the old version stays
                                // paired with the old file.
                                UpdateStoreListings(response.Data.Store.StoreFronts);
                                LocalStorage.SaveObjectAsync(CachedStorefrontsFilename, response.Data.Store, () =>
                                {
                                    CurrentStoreVersion = response.Data.Store.Version;
                                });
                                hasProcessedData = true;
                            }
                            else
                            {
                                // A store without storefronts is served from the cache file;
                                // isLoading is set again inside the same callback, before the
                                // coroutine can observe the false above, so the wait also covers
                                // the cache read.
                                isLoading = true;

                                LocalStorage.GetObjectAsync<StoreDto>(CachedStorefrontsFilename, cachedStorefronts =>
                                {
                                    isLoading = false;

                                    if (cachedStorefronts != null)
                                    {
                                        UpdateStoreListings(cachedStorefronts.StoreFronts);
                                        hasProcessedData = true;
                                    }
                                    else
                                    {
                                        // No usable cache: forgetting the version makes the next
                                        // attempt, after the retry delay, request data as if
                                        // nothing were cached.
                                        Debug.LogWarning($"Failed to load cached store data from [{CachedStorefrontsFilename}] - will request new data...");
                                        PlayerPrefs.DeleteKey(CachedStoreVersionPrefsKey);
                                        storeVersion = "none";
                                    }
                                });
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Failed to get store data - will request again...");
                            PlayerPrefs.DeleteKey(CachedStoreVersionPrefsKey);
                            storeVersion = "none";
                        }
                    });

                    // Resumes once the server callback, and any cache read it started, has
                    // finished.
                    yield return new WaitWhile(() => isLoading);

                    if (!hasProcessedData)
                    {
                        yield return new WaitForSeconds(_storefrontsRetryPeriod);
                    }
                }
            }
            finally
            {
                // Runs when the loop ends or an exception escapes the iterator, so the flag always
                // drops in those cases.
                this._isUpdatingStoreListings = false;
            }
        }
        
        /// <summary>
        /// Storefronts whose StoreFront.Listings is null get no entry, so GetSkusForStorefront
        /// returns nothing for them; a listing shared by several storefronts appears once per
        /// storefront in the combined list.
        /// </summary>
        void UpdateStoreListings(Dictionary<string, StoreFrontMappingDto> storefronts)
        {
            this._storefrontMappingsByName = storefronts;

            this._listingsByStorefront.Clear();
            List<StoreListingSkuDto> allListings = new List<StoreListingSkuDto>();

            foreach (string storefront in storefronts.Keys)
            {
                var mapping = storefronts[storefront];

                if (mapping.StoreFront.Listings != null)
                {
                    this._listingsByStorefront[storefront] = new List<StoreListingSkuDto>(mapping.StoreFront.Listings.Count);

                    foreach (StoreFrontStoreListingDto frontListingSku in mapping.StoreFront.Listings)
                    {
                        this._listingsByStorefront[storefront].Add(frontListingSku.StoreListing);
                        this._listingsByName[frontListingSku.Name] = frontListingSku.StoreListing;
                    }

                    allListings.AddRange(this._listingsByStorefront[storefront]);
                }
            }

            //Send the purchasable SKUS to the purchase manager
            CommonServiceFactory.GetService<InAppPurchaseManager>().Initialize(allListings);

            this.RaisePropertyChanged(StoreFrontProperty);
        }

        /// <summary>
        /// Exact, case-sensitive lookup by listing name; returns null when the name is absent.
        /// </summary>
        public StoreListingSkuDto GetListing(string name)
        {
            StoreListingSkuDto result = null;
            this._listingsByName.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// It is faster to call this instead of searching each storefront for a listing
        /// </summary>
        public StoreFrontMappingDto GetStorefrontMapping(string storefront)
        {
            StoreFrontMappingDto result = null;
            this._storefrontMappingsByName.TryGetValue(storefront, out result);
            return result;
        }

        /// <summary>
        /// Cap on the number of passes GetSkusForStorefront makes.
        /// </summary>
        const int MaximumAllowableFallbackDepth = 10;

        /// <summary>
        /// Edits the stored list in place. Each pass replaces every listing whose count has reached
        /// its PurchaseLimitPerCustomer with its FallbackListing, or removes it when it has none;
        /// passes repeat because a fallback may itself be used up. Example: A (limit 1, bought 1)
        /// falls back to B (limit 1, bought 1), which falls back to unlimited C. Pass 1 turns A
        /// into B, pass 2 turns B into C, and pass 3 finds nothing. The edits last until the next
        /// fetch rebuilds the list.
        /// </summary>
        public IEnumerable<StoreListingSkuDto> GetSkusForStorefront(string storefront)
        {
            List<StoreListingSkuDto> listings;
            if (!this._listingsByStorefront.TryGetValue(storefront, out listings))
            {
                return Enumerable.Empty<StoreListingSkuDto>();
            }

            int fallbackDepth = 0;
            bool hasChanges = true;

            while (hasChanges)
            {
                var toRemove = new Dictionary<StoreListingSkuDto, StoreListingSkuDto>();

                foreach (var sku in listings)
                {
                    // A limit of 0 replaces the listing even when nothing was bought.
                    if (sku.PurchaseLimitPerCustomer.HasValue && _purchaseState.GetNumPurchased(sku.Name) >= sku.PurchaseLimitPerCustomer)
                    {
                        toRemove[sku] = sku.FallbackListing;
                    }
                }

                // Changes are applied after the scan because the list cannot be modified while it
                // is being enumerated.
                foreach (var kvp in toRemove)
                {
                    if (kvp.Value == null)
                    {
                        listings.Remove(kvp.Key);
                    }
                    else
                    {
                        // IndexOf and Remove act on the first occurrence, so a listing that
                        // appears twice has its second copy handled on a later pass.
                        listings[listings.IndexOf(kvp.Key)] = kvp.Value;
                    }
                }

                hasChanges = toRemove.Count > 0;

                // The counter includes a final pass that finds no changes, so a tenth pass
                // triggers the warning even when it changed nothing.
                if (++fallbackDepth == MaximumAllowableFallbackDepth)
                {
                    Debug.LogWarning($"Storefront {storefront} has fallback depths exceeding limit of {MaximumAllowableFallbackDepth} - giving up and settling for this depth");
                    break;
                }
            }

            return listings.AsEnumerable();
        }

        /// <summary>
        /// Replaces only the per-storefront list; name lookups, mappings and InAppPurchaseManager
        /// keep the fetched data, and the next applied fetch discards the override. A new random
        /// 32-hex-digit version is stored, so the next request sends a version no earlier request
        /// used.
        /// </summary>
        public void OverrideListingsForStorefront(string storefront, List<StoreListingSkuDto> listings)
        {
            CurrentStoreVersion = Guid.NewGuid().ToString("N");
            this._areListingsOverridden = true;

            this._listingsByStorefront[storefront] = listings;

            this.RaisePropertyChanged(StoreFrontProperty);
        }

        #region Dev

        /// <summary>
        /// Clears the counts and finishes once the save completes; lists already swapped to
        /// fallbacks stay swapped until the next fetch, and no change notification is raised.
        /// </summary>
        public IEnumerator PurgePurchaseCounts()
        {
            this._purchaseState.StoreListingsPurchasedCounts.Clear();

            bool isClearing = true;

            LocalStorage.SaveObjectAsync(PurchaseStateFilename, this._purchaseState, () =>
            {
                isClearing = false;
            });

            yield return new WaitWhile(() => isClearing);
        }

        #endregion

        private string PurchaseStateFilename
        {
            get { return Path.Combine(IOUtility.PersistentDataPath, $"PStates-v1.dat"); }
        }

        /// <summary>
        /// Case-insensitive search of the "DirectSaleOffers" list, which may already hold fallbacks
        /// placed there by GetSkusForStorefront; returns null when the storefront or the name is
        /// missing.
        /// </summary>
        public StoreListingSkuDto SaleStoreListingByName(string storeListingName)
        {
            List<StoreListingSkuDto> skus = null;

            if (this._listingsByStorefront.TryGetValue("DirectSaleOffers", out skus))
            {
                foreach (StoreListingSkuDto sku in skus)
                {
                    if (sku.Name.Equals(storeListingName, StringComparison.OrdinalIgnoreCase))
                    {
                        return sku;
                    }
                }
            }

            return null;
        }
    }
}
