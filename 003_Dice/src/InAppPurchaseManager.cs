/*
 * Connects Unity IAP to the game server: server SKUs are registered as consumable products,
 * purchases are started, and each store receipt is forwarded to the server, which answers with
 * credited adjustments and a new inventory. Initialize starts Unity purchasing plus a ten-second
 * timeout, and OnInitialized, OnInitializeFailed or that timeout decides whether purchasing is
 * enabled. Purchase records the listing and context before asking the store, so the store
 * callbacks ProcessPurchase and OnPurchaseFailed can report on them. A progress indicator shows
 * from Purchase until the server answers or the store reports failure, and results reach the user
 * as domain events.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.Networking;
using Opencoding.CommandHandlerSystem;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

[RegisteredSingleton]
public class InAppPurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Store payload taken from a Google Play receipt; Json and Signature become the purchase
    /// request's receipt data and signature.
    /// </summary>
    public class GoogleReceipt
    {
        public string Json { get; set; }
        public string Signature { get; set; }
    }
    
    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private bool _isPurchasingDisabled;
    /// <summary>
    /// The progress indicator currently raised, or null; BeginOperation and EndOperation keep at
    /// most one alive.
    /// </summary>
    private IndeterminateOperation _purchaseOperation;
    /// <summary>
    /// Keyed by store product id and filled in OnInitialized from products that carry metadata.
    /// </summary>
    private Dictionary<string, string> _localizedPrices = new Dictionary<string, string>();
    /// <summary>
    /// Set by Purchase, or recovered in ProcessPurchase from _listingsByProductId when unset; read
    /// by both store callbacks.
    /// </summary>
    private StoreListingSkuDto _listingBeingPurchased;
    /// <summary>
    /// Keyed by IapSku, which is also the id each product is registered under, so a purchased
    /// product can be mapped back to its listing.
    /// </summary>
    private Dictionary<string, StoreListingSkuDto> _listingsByProductId = new Dictionary<string, StoreListingSkuDto>();
    /// <summary>
    /// Static and false until the logpurchasing console command sets it; nothing here turns it off
    /// again.
    /// </summary>
    private static bool _logPurchasing = false;
    /// <summary>
    /// Caller-supplied context, passed through to PurchaseAttemptedEvent.
    /// </summary>
    private string _currentContext;
    
    #region Initialization

    private void Start()
    {
        CommonServiceFactory.Register<InAppPurchaseManager>(this);
    }

    /// <summary>
    /// SKUs whose IapSku is null or contains "test" in any letter case are skipped, e.g.
    /// "com.game.TestPack"; all others are added as consumables and indexed by IapSku.
    /// </summary>
    public void Initialize(IEnumerable<StoreListingSkuDto> skus)
    {
        Debug.Log("InAppPurchaseManager initializing with " + skus.NullSafeCount());
        
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var sku in skus)
        {
            if (sku.IapSku != null && !sku.IapSku.ToLower().Contains("test"))
            {
                builder.AddProduct(sku.IapSku, ProductType.Consumable);
                _listingsByProductId[sku.IapSku] = sku;
            }
        }
        // Initialization completes asynchronously through OnInitialized or OnInitializeFailed; the
        // coroutine covers the case where neither arrives within ten seconds.
        UnityPurchasing.Initialize(this, builder);
        StartCoroutine(TimeoutInitialization());
    }

    /// <summary>
    /// Prefers the store's localized price string; without one it formats the first debit quantity
    /// divided by 100 as dollars, e.g. 499 gives "$4.99", and returns null when the listing is null
    /// or has no debit adjustments.
    /// </summary>
    public string GetLocalizedPrice(StoreListingSkuDto listing)
    {
        string localizedPrice = null;
        if (listing != null && !_localizedPrices.TryGetValue(listing.IapSku, out localizedPrice))
        {
            Debug.LogWarning("Displaying USD for price [" + listing.Name + "] because 3rd party store hasn't provided localized price for item [" + listing.IapSku + "]");
            if (listing.Debit != null && listing.Debit.Adjustments.NullSafeCount() > 0)
            {
                localizedPrice = string.Format("${0:n2}", (listing.Debit.Adjustments[0].Quantity / 100.0));
            }
        }
        return localizedPrice;
    }
    
    /// <summary>
    /// When purchasing is disabled an alert is raised; a purchase only starts when OnInitialized
    /// has set both the controller and the extensions.
    /// </summary>
    public void Purchase(StoreListingSkuDto listing, string context)
    {
        if (_isPurchasingDisabled)
        {
            DomainEvents.Raise<AlertEvent>(new AlertEvent()
            {
                Title = LocalizationManager.GetString("PurchasingDisabledAlertTitle", "Sorry!", "The title of an alert box when purchasing could not be initialized on the device"), 
                Message = LocalizationManager.GetString("PurchaseDisabledAlertMessage", "Purchasing is not enabled on your device right now. Please login with an account that allows purchasing and try again.", "The body of an alert box when purchasing could not be initialized on the device")
            });
        }
        
        if (_controller != null && _extensions != null)
        {
            BeginOperation();
            // Listing and context are stored before InitiatePurchase so the store callbacks find
            // them.
            _listingBeingPurchased = listing;
            _currentContext = context;
            _controller.InitiatePurchase(listing.IapSku);
        }
    }

    /// <summary>
    /// True once initialization has settled either way: a controller arrived, or purchasing was
    /// disabled by failure or timeout.
    /// </summary>
    public bool IsInitialized
    {
        get
        {
            return _isPurchasingDisabled || _controller != null;
        }
    }
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("InAppPurchaseManager Initialized");
        _controller = controller;
        _extensions = extensions;
        // Clears any disabled flag the timeout may have set if the store answers late.
        _isPurchasingDisabled = false;

        // Products without metadata get no entry, so GetLocalizedPrice falls back to the dollar
        // format for them.
        foreach (var product in _controller.products.all)
        {
            if (product.metadata != null)
            {
                _localizedPrices[product.definition.id] = product.metadata.localizedPriceString;
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Purchasing initialization failed: " + error);
        _isPurchasingDisabled = true;
    }
    
    private IEnumerator TimeoutInitialization()
    {
        yield return new WaitForSeconds(10);
        // Acts only if neither OnInitialized nor OnInitializeFailed has run by then.
        if (!IsInitialized)
        {
            Debug.LogWarning("Purchasing initialization timed out");
            _isPurchasingDisabled = true;
        }
    }
    #endregion

    #region Indeterminate Operation

    /// <summary>
    /// Ends any previous operation first so only one indicator is Underway at a time, then
    /// announces the new one.
    /// </summary>
    private void BeginOperation()
    {
        EndOperation();
        _purchaseOperation = new IndeterminateOperation()
        {
            Text = LocalizationManager.GetString("PleaseWait", "Please Wait...", "An indeterminate progress message that is shown while doing background work"),
            CurrentStatus = IndeterminateOperation.Status.Underway
        };
        DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = _purchaseOperation });
    }

    /// <summary>
    /// Does nothing when no operation is active, so the several callers in ProcessPurchase and
    /// OnPurchaseFailed can each call it.
    /// </summary>
    private void EndOperation()
    {
        if (_purchaseOperation != null)
        {
            _purchaseOperation.CurrentStatus = IndeterminateOperation.Status.Complete;
            DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = _purchaseOperation });
            _purchaseOperation = null;
        }
    }
    #endregion

    public void RestorePurchases()
    {
    }

    /// <summary>
    /// Every path returns Pending. With no listing set by Purchase, the listing is found by product
    /// id and the run is quiet: no attempt event and no failure alert. Otherwise an attempt event
    /// with Success set is raised before the server is contacted. The receipt is unpacked and a
    /// server request queued, and its callback ends the indicator, then either alerts on failure or
    /// raises PurchaseCreditedEvent and applies the returned inventory.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool quiet = false;
        if (_listingBeingPurchased == null)
        {
            quiet = true;
            Debug.LogWarning("No store listing is currently set to be purchased, so finding one...");
            StoreListingSkuDto listing;
            if (!_listingsByProductId.TryGetValue(e.purchasedProduct.definition.id, out listing))
            {
                Debug.LogError("Was unable to find product identifier [" + e.purchasedProduct.definition.id + "] for purcahse");
                // An unknown product id leads to no server request.
                return PurchaseProcessingResult.Pending;
            }
            else
            {
                _listingBeingPurchased = listing;
            }
        }

        Debug.Log("Purchasing listing name [" + _listingBeingPurchased.Name + "]");
        
        if (!quiet)
        {
            var event1 = new Dice.Client.PurchaseAttemptedEvent(_listingBeingPurchased, _currentContext);
            event1.Success = true;
            DomainEvents.Raise(event1);
        }
        
        // Captured before the request is queued and passed with the returned inventory to
        // InventoryService.
        var requestTime = System.DateTime.UtcNow;
        if (_logPurchasing)
        {
            Debug.Log("ProcessPurchase received " + e.purchasedProduct);
            Debug.Log("ProcessPurchase receipt = [" + e.purchasedProduct.receipt + "]");
        }
        
        var googleReceipt = DeserializeGoogleReceipt(e.purchasedProduct.receipt);
        
        var purchaseRequest = new PurchaseRequest()
        {
            StoreListingName = _listingBeingPurchased.Name,
            StoreReceiptData = googleReceipt.Json,
            StoreReceiptSignature = googleReceipt.Signature
        };
        
        // When the store-specific id differs from the listing's SKU the indicator is ended now;
        // the server request is still sent.
        if (_listingBeingPurchased.IapSku != e.purchasedProduct.definition.storeSpecificId)
        {
            if (_logPurchasing)
            {
                Debug.LogWarning("You did not purchase / already purchased this sku: " +  e.purchasedProduct.definition.storeSpecificId);
            }
            // Hide the indeterminate progress indicator.
            EndOperation();
        }

        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().Purchase(purchaseRequest, (Response<PurchaseResponse> response) =>
        {
            // Hide the indeterminate progress indicator.
            EndOperation();

            // A null response and an error response are handled alike apart from what is logged.
            if (response == null || response.Error != null)
            {
                if (response == null) {
                    // this shouldn't happen
                    Debug.LogError("Null response from Purchase");
                }
                else if (_logPurchasing) {
                    Debug.LogWarning("Error in purchasing: " + response.Error.Message);
                }

                if (!quiet)
                {
                    ShowFailedAlert();
                }
            }
            else
            {                    
                // Queue up the request to credit the user with in-game items.
                int priceInCents = 0;
                if (_listingBeingPurchased.Debit != null && _listingBeingPurchased.Debit.Adjustments.NullSafeCount() > 0)
                {
                    // Debit quantity times 100, e.g. 5 gives 500.
                    priceInCents = _listingBeingPurchased.Debit.Adjustments[0].Quantity * 100;
                }
                
                var purchaseCreditedEvent = new PurchaseCreditedEvent()
                {
                    StoreSkuId = _listingBeingPurchased.Name,
                    ProductId = _listingBeingPurchased.IapSku,
                    StorefrontName = string.Empty,
                    PriceInCents = priceInCents
                };
                
                // Server adjustments are preferred; without them the listing's own Credit is
                // reported instead.
                if (response.Data != null && response.Data.TransactionResponse != null && response.Data.TransactionResponse.Adjustments != null)
                {
                    purchaseCreditedEvent.Adjustments = response.Data.TransactionResponse.Adjustments;
                    Debug.Log("Credited with " + purchaseCreditedEvent.Adjustments.Adjustments.Count);
                }
                else
                {
                    Debug.LogWarning("Purchase had no inventory adjustments");                        
                    if (_listingBeingPurchased != null) {
                        purchaseCreditedEvent.Adjustments = _listingBeingPurchased.Credit;
                    }
                }
                //-- Tell the world we're credited, then raise our local canned purchase notice--
                DomainEvents.Raise(purchaseCreditedEvent);
                //-- Updating the inventory will trigger a notice about the full purchase--
                if (response.Data != null && response.Data.TransactionResponse != null)
                {
                    // Applied only when the server returned a transaction response, tagged with
                    // the time the request was made.
                    var newInventory = new Inventory(response.Data.TransactionResponse.Inventory);
                    CommonServiceFactory.GetService<InventoryService>().UpdateInventory(newInventory, requestTime);
                }
            }
        });
        NetworkService.QueueNetworkRequest(request);
        
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Unwraps two JSON layers: the receipt's Payload string is parsed again and must hold both
    /// json and signature. Returns null when either layer lacks those keys or any parse throws;
    /// exceptions are logged, not rethrown.
    /// </summary>
    public static GoogleReceipt DeserializeGoogleReceipt(string data)
    {
        GoogleReceipt result = null;
        try
        {
            if (_logPurchasing)
            {
                Debug.Log("InAppPurchaseManager: deserializing [" + data + "]");
            }
            var stage1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
            if (stage1.ContainsKey("Payload"))
            {
                if (_logPurchasing)
                {
                    Debug.Log("InAppPurchaseManager: got 'payload'");
                }
                string payload = stage1["Payload"].ToString();
                if (_logPurchasing)
                {
                    Debug.Log("InAppPurchaseManager: payload = [" + payload + "]");
                }
                var stage2 = JsonConvert.DeserializeObject<Dictionary<string, object>>(payload);
                if (stage2.ContainsKey("json") && stage2.ContainsKey("signature"))
                {
                    result = new GoogleReceipt()
                    {
                        Json = stage2["json"].ToString(),
                        Signature = stage2["signature"].ToString()
                    };
                    if (_logPurchasing)
                    {
                        Debug.Log("InAppPurchaseManager: result.Json = [" + result.Json + "]");
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Failed to interpret purchase response from Google Play:" + ex.Message);
        }
        return result;
    }

    [CommandHandler(Name="logpurchasing", Description="Log details of purchasing to the console")]
    public void LogPurchasing()
    {
        _logPurchasing = true;
    }
    
    /// <summary>
    /// Used for server-side failures in ProcessPurchase unless the run is quiet.
    /// </summary>
    private void ShowFailedAlert()
    {
        DomainEvents.Raise(new AlertEvent()
        {
            Title = LocalizationManager.GetString("PurchaseFailedAlertTitle", "Sorry!", "The title of an alert box when purchasing had errors"), 
            Message = LocalizationManager.GetString("PurchaseFailedAlertMessage", "We are unable to complete your purchase right now. Please try again soon.", "The body of an alert box when purchasing had errors")
        });
    }

    /// <summary>
    /// Reports the failure as a PurchaseAttemptedEvent whose Error is the lowercased reason name,
    /// e.g. UserCancelled becomes "usercancelled". It then ends the indicator and shows a
    /// cancellation alert for user cancels, or the generic failure alert for any other reason.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.LogWarning("Purchase failed: " + p);
        
        var purchaseAttemptedEvent = new PurchaseAttemptedEvent(_listingBeingPurchased, _currentContext);
        purchaseAttemptedEvent.Error = p.ToString().ToLowerInvariant();
        DomainEvents.Raise(purchaseAttemptedEvent);
        
        EndOperation();
        
        if (p == PurchaseFailureReason.UserCancelled)
        {
            DomainEvents.Raise(new AlertEvent()
            {
                Title = LocalizationManager.GetString("PurchaseCancelledAlertTitle", "Purchase Cancelled", "The title of an alert box when purchase is cancelled by user"), 
                Message = LocalizationManager.GetString("PurchaseCancelledAlertMessage", "Purchase was cancelled.", "The body of an alert box when purchase is cancelled by user")});
        }
        else
        {
            DomainEvents.Raise(new AlertEvent()
            {
                Title = LocalizationManager.GetString("PurchaseFailedAlertTitle", "Sorry!", "The title of an alert box when purchasing had errors"), 
                Message = LocalizationManager.GetString("PurchaseFailedAlertMessage", "We are unable to complete your purchase right now. Please try again soon.", "The body of an alert box when purchasing had errors")});
        }
    }
}
