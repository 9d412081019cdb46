/*
 * Drives one cell of a vanity item collection, where an item is a die or a frame, and exposes
 * bindable state for its thumbnail, name, achievement progress, unlock, equip and purchase.
 * SetData stores the item; the RawItemData setter then resolves services, starts the thumbnail
 * load, reads achievement and unlock state, raises a change notification, and 0.3 seconds later
 * raises the arrow properties. Equipped state is first computed by the CheckEquipped coroutine,
 * which Start and OnEnable each start. After that, domain event handlers keep it current; Start
 * registers them and OnDestroy removes them. Store items go through OnBuy, which either shows a
 * shortfall prompt or asks for confirmation and then queues a purchase request.
 */
using System;
using System.Collections;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;

public class VanityCollectionCellViewModel : RentaFen.ViewModel
{
    /// <summary>
    /// Looked up by commodity key in UpdateAllProperties and null when the item has no achievement.
    /// Every Achievement getter below then falls back to an empty string or zero.
    /// </summary>
    private AchievementWithProgress _achievementProgress = null;

    /// <summary>
    /// Each of these three services is resolved from CommonServiceFactory the first time Start,
    /// OnEnable or UpdateAllProperties needs it.
    /// </summary>
    private VanityItemManager _vanityItemManager = null;
    private DownloadableContentManager _downloadableContentManager = null;
    private TextureManager _textureManager = null;

    /// <summary>
    /// Set in Start from the color database. Until Start runs, both keep default(Color), and any
    /// ColorString call made before then uses that value.
    /// </summary>
    private Color _mainTextColor;
    private Color _highlightTextColor;

    /// <summary>
    /// The returned handler instances are kept because OnDestroy has to pass back these same
    /// objects to unregister them.
    /// </summary>
    private IDomainEventHandler<VanityDetailsItemEquipChangeEvent> _equipChangeHandler;
    private IDomainEventHandler<VanityItemNewEvent> _itemNewHandler;

    public VanityCollectionCellViewModel() {
        
    }

    protected override void Start() {
        base.Start();

        if (_vanityItemManager == null) {
            _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        }

        ColorDatabaseEntry colorEntry = ColorDatabase.Asset.GetEntry("WBThemeColorDarkTextOnLightModal");
        if (colorEntry != null) {
            _mainTextColor = colorEntry.colorValue;
        } else {
            // If the theme entry is missing, the main text falls back to black and the highlight
            // text falls back to green.
            _mainTextColor = Color.black;
        }

        ColorDatabaseEntry colorEntry2 = ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast");
        if (colorEntry2 != null) {
            _highlightTextColor = colorEntry2.colorValue;
        } else {
            _highlightTextColor = Color.green;
        }

        StartCoroutine(CheckEquipped());

        // These handlers are unregistered in OnDestroy, so a destroyed cell no longer reacts.
        _equipChangeHandler = DomainEvents.RegisterDomainEventHandler<VanityDetailsItemEquipChangeEvent>(evt => {

            // An unpurchased store item ignores equip changes, so it never shows as equipped.
            if (IsStoreItemAndNotPurchased) {
               return;
            }

            // The handler only acts on events for its own domain. For example, a frame cell
            // (IsDiceCell false) that gets a dice-domain event compares false != true and returns.
            if (IsDiceCell != (evt.domain == VanityItemManager.VanityDiceDomain)) {
                return;
            }

            // A cell with no item data acts as the classic placeholder. It counts as equipped when
            // the event names the classic die (dice cell) or the classic frame (frame cell).
            if (RawItemData == null) {
                IsEquipped = (IsDiceCell && evt.itemEquipped == VanityItemManager.ClassicDie) || (!IsDiceCell && evt.itemEquipped == VanityItemManager.ClassicFrame);
            } else {
                // Equipping any other key in the same domain sets this cell back to false. That is
                // how only one cell per domain stays equipped.
                IsEquipped = evt.itemEquipped.CommodityKey == RawItemData.CommodityKey;
            }
        });

        _itemNewHandler = DomainEvents.RegisterDomainEventHandler<VanityItemNewEvent>(evt =>
        {
            // Only the cell whose key matches reacts. OnOpenDetailedView raises this event with
            // IsNew false, so opening a detail view clears that item's new badge.
            if(RawItemData != null && evt.CommodityKey == RawItemData.CommodityKey)
            {
                IsNewItem = evt.IsNew;
            }
        });
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        DomainEvents.UnregisterDomainEventHandler(_equipChangeHandler);
        DomainEvents.UnregisterDomainEventHandler(_itemNewHandler);
    }

    protected override void OnEnable() {
        base.OnEnable();

        // In Unity, a component's first OnEnable runs before its Start. The manager is therefore
        // resolved here as well, because CheckEquipped dereferences it.
        if (_vanityItemManager == null) {
            _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        }

        StartCoroutine(CheckEquipped());
    }

    private IEnumerator CheckEquipped()
    {
        // The inventory service is fetched again on every frame until its Inventory is non-null.
        yield return new WaitWhile(()=>CommonServiceFactory.GetService<TorneVik.Client.Services.InventoryService>().Inventory == null);

        // For an unpurchased store item, the flag is forced to false and the coroutine stops
        // before asking the manager anything.
        if (IsStoreItemAndNotPurchased) {
            IsEquipped = false;
            yield break;
        }

        // Yielding null resumes on the next frame, so this loop polls once per frame until the
        // manager reports that equipped items are set.
        while (!_vanityItemManager.HasSetEquippedVanityItems) {
            yield return null;
        }

        // With no item data, this coroutine leaves IsDiceCell and IsEquipped unchanged.
        if (RawItemData != null) {
            if (RawItemData.VanityDomain == VanityItem.VanityItemType.VanityDice) {
                IsDiceCell = true;
                // The manager's lookup runs as a coroutine on this component. The callback
                // compares the equipped key of the item's domain with this item's key.
                StartCoroutine(_vanityItemManager.GetEquippedCommodityKeyFromDomain(VanityItemManager.VanityDiceDomain, (key) => {
                    if (key == RawItemData.CommodityKey) {
                        IsEquipped = true;
                    } else {
                        IsEquipped = false;
                    }
                }));
            } else {
                // Any domain other than VanityDice is treated as a frame, both for IsDiceCell and
                // for which domain to query.
                IsDiceCell = false;
                StartCoroutine(_vanityItemManager.GetEquippedCommodityKeyFromDomain(VanityItemManager.VanityFrameDomain, (key) => {
                    if (key == RawItemData.CommodityKey) {
                        IsEquipped = true;
                    } else {
                        IsEquipped = false;
                    }
                }));
            }
        }
    }

    private VanityItem _rawItemData = null;
    public VanityItem RawItemData {
        get {
            return _rawItemData;
        }
        set {
            // Assigning the item recomputes every derived value.
            _rawItemData = value;
            UpdateAllProperties();
        }
    }

    private void UpdateAllProperties() {
        if (_vanityItemManager == null) {
            _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        }

        if (_downloadableContentManager == null) {
            _downloadableContentManager = CommonServiceFactory.GetService<DownloadableContentManager>();
        }

        if (_textureManager == null) {
            _textureManager = CommonServiceFactory.GetService<TextureManager>();
        }

        LoadItemTexture();

        if (RawItemData != null) {
            _achievementProgress = _vanityItemManager.GetAchievementForCommodityKey(RawItemData.CommodityKey);
            if (IsStoreItem) {
                // A store item counts as unlocked only once purchased. All other items ask the
                // manager.
                IsUnlocked = (_rawItemData as StorefrontVanityDie).Purchased;
            } else {
                IsUnlocked = _vanityItemManager.IsItemUnlocked(RawItemData);
            }
        }

        // Raised only after the achievement and unlock fields above are updated, so bindings that
        // read derived getters on this notification see the new item.
        RaisePropertyChanged(null, null);

        // Invoke finds the method by its name string, so renaming DeferredUpdateArrowProperties
        // stops the arrow refresh without any compile error. The 0.3 second delay means sibling
        // indices are read later, not while the cell is being filled.
        Invoke("DeferredUpdateArrowProperties", 0.3f);
    }

    private void DeferredUpdateArrowProperties() {
        RaisePropertyChanged("ShowPreviousArrow", ShowPreviousArrow);
        RaisePropertyChanged("ShowNextArrow", ShowNextArrow);
    }

    /// <summary>
    /// The two classic keys use bundled sprites and finish synchronously. Every other key is looked
    /// up in the content manifest, and its large thumbnail is fetched asynchronously while
    /// IsLoading stays true. If the manifest has no entry, loading is cleared and the previous
    /// sprite stays.
    /// </summary>
    private void LoadItemTexture()
    {
        if (RawItemData.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey) {
            ItemTexture = CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite;
            IsLoading = false;
        }
        else if(RawItemData.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey) {
            ItemTexture = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
            IsLoading = false;
        }
        else {
            IsLoading = true;

            ContentItem vanityItem = _downloadableContentManager.GetContentManifestItem(RawItemData.CommodityKey);
            if(vanityItem != null) {
                _textureManager.GetSpriteAsync(vanityItem.ThumbnailLargeUrl, texture => {
                    ItemTexture = texture;
                    IsLoading = false;
                });
            }
            else {
                IsLoading = false;
            }
        }
    }

    private Sprite _itemTexture = null;
    public Sprite ItemTexture {
        get {
            return _itemTexture;
        }
        set {
            _itemTexture = value;

            RaisePropertyChanged("ItemTexture", ItemTexture);
        }
    }

    public string ItemName {
        get {
            if (_rawItemData != null) {

                string tempName = _rawItemData.CommodityName;

                if(tempName == "classic") {   //We now need to Localize the default die name before we send the formatted string.
                    tempName = LocalizationManager.GetString("ClassicDiceName", "Classic", "The name of the default dice commodity that the user can see when equipping dice");
                }

                // Check Name for Facebook mask
                if(_rawItemData.CommodityKey == VanityItemManager.FacebookVanityFrameCommodityKey) {
                    // The removal starts from CommodityName, not tempName, and deletes every "1"
                    // character; for example "A1B1" becomes "AB".
                    tempName = _rawItemData.CommodityName.Replace("1", string.Empty);
                }

                return CommodityStringHelper.ColorString(tempName, _mainTextColor);
            }

            return string.Empty;
        }
    }

    public string ItemDescription {
        get {
            // Store items never show a description.
            if(IsStoreItem) {
                return string.Empty;
            }

            if (HasAchievementInfo) {
                // The achievement text shows while the item is locked, or once progress has
                // reached the total. Example: unlocked at 3/10 returns empty; locked at any
                // progress returns the description.
                if(!IsUnlocked || (IsUnlocked && (AchievementCurrentProgress >= AchievementTotalRequired))) {
                    return CommodityStringHelper.ColorString(_achievementProgress.Description, _mainTextColor);
                }
            }

            return string.Empty;
        }
    }

    public bool HasAchievementInfo {
        get {
            if (_achievementProgress != null) {
                return true;
            }

            return false;
        }
    }

    public bool ShowAchievementProgress {
        get {
            // Hidden once unlocked, even when the achievement asks to show progress.
            return (_achievementProgress != null) && !IsUnlocked && _achievementProgress.ShowProgress;
        }
    }

    public string AchievementTitle {
        get {
            if (_achievementProgress != null) {
                return _achievementProgress.Title;
            }

            return string.Empty;
        }
    }

    public string AchievementDescription {
        get {
            if (_achievementProgress != null) {
                return _achievementProgress.Description;
            }

            return string.Empty;
        }
    }

    public long AchievementCurrentProgress {
        get {
            if (_achievementProgress != null) {
                return _achievementProgress.MetricProgress;
            }

            return 0;
        }
    }

    public int AchievementTotalRequired {
        get {
            if (_achievementProgress != null) {
                return _achievementProgress.MetricQuantity;
            }

            return 0;
        }
    }

    public string FormattedDescriptionString {
        get {
            // Example: title "Roll" with progress 3 of 10 gives the title in the main color,
            // followed by " (3/10)" in the highlight color.
            return CommodityStringHelper.ColorString(AchievementTitle, _mainTextColor) + CommodityStringHelper.ColorString(" (" + AchievementCurrentProgress + "/" + AchievementTotalRequired + ")", _highlightTextColor);
        }
    }

    public float ProgressPercentage {
        get {
            // The progress is cast to float before dividing, so 3 of 10 gives 0.3 rather than
            // integer 0. The setter ignores every value written to it.
            return (float)AchievementCurrentProgress / AchievementTotalRequired;
        }

        set {
          
        }
    }

    public string CloseColored {
        get {
            return CommodityStringHelper.ColorString(LocalizationManager.GetString("CloseVanityItemButtonLabel", "Close", "The label on a button to close a vanity item"), _mainTextColor);
        }
    }

    public string PurchaseWithDiamondsColored {
        get {
            return CommodityStringHelper.ColorString(LocalizationManager.GetString("PurchaseWithDiamondsLabel", "Purchase with Diamonds!", "Label that says Purchase with DIamonds, on the store page."), _mainTextColor);
        }
    }

    private bool _isUnlocked = false;
    public bool IsUnlocked {
        get {
            return _isUnlocked;
        }

        set {
            _isUnlocked = value;
            RaisePropertyChanged("IsUnlocked", IsUnlocked);
            // IsUnlockedAndNotEquipped is derived from this flag, so it is notified here as well;
            // the IsEquipped setter does the same.
            RaisePropertyChanged("IsUnlockedAndNotEquipped", IsUnlockedAndNotEquipped);
        }
    }

    public bool IsUnlockedAndNotEquipped {
        get {
            return IsUnlocked && !IsEquipped;
        }
    }

    private bool _isEquipped = false;
    public bool IsEquipped {
        get {
            return _isEquipped;
        }

        set {
            _isEquipped = value;
            RaisePropertyChanged("IsEquipped", IsEquipped);
            RaisePropertyChanged("IsUnlockedAndNotEquipped", IsUnlockedAndNotEquipped);
        }
    }

    private bool _isLoading = false;
    public bool IsLoading {
        get {
            return _isLoading;
        }

        set {
            _isLoading = value;
            RaisePropertyChanged("IsLoading", IsLoading);
        }
    }

    private bool _isDiceCell = false;
    public bool IsDiceCell {
        get {
            return _isDiceCell;
        }

        set {
            _isDiceCell = value;
            RaisePropertyChanged("IsDiceCell", IsDiceCell);
        }
    }

    /// <summary>
    /// The event reaches every registered cell with the same key, including this one, so the new
    /// badge clears before the detail view opens. SendMessageUpwards calls OpenDetailedView on this
    /// object and its ancestors; DontRequireReceiver means nothing is logged if none handle it.
    /// </summary>
    public void OnOpenDetailedView() {
        VanityItemNewEvent vanityItemNewEvt = new VanityItemNewEvent();
        vanityItemNewEvt.CommodityKey = _rawItemData.CommodityKey;
        vanityItemNewEvt.IsNew = false;
        DomainEvents.Raise(vanityItemNewEvt);
        SendMessageUpwards("OpenDetailedView", RawItemData, SendMessageOptions.DontRequireReceiver);
    }

    public void OnCloseDetailedView() {
        SendMessageUpwards("CloseDetailedView", RawItemData, SendMessageOptions.DontRequireReceiver);
    }

    public void OnEquipDetailedView() {
        var manager = CommonServiceFactory.GetService<VanityItemManager>();

        // The type is chosen from the key text: a lowercase key containing "vanityd" is dice, and
        // any other key is frames.
        var vType = RawItemData.CommodityKey.ToLower().Contains("vanityd") ? VanityItem.VanityItemType.VanityDice : VanityItem.VanityItemType.VanityFrames;

        if (manager != null) {
            // Choosing a classic item unequips its whole domain instead of equipping the classic
            // item itself. If the manager is null, nothing happens.
            if (RawItemData.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey) {
                manager.UnequipItem(VanityItemManager.VanityDiceDomain);
            } else if (RawItemData.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey) {
                manager.UnequipItem(VanityItemManager.VanityFrameDomain);
            } else {
                manager.EquipItem(vType.ToString(), RawItemData);
            }
        }
    }

    public bool ShowPreviousArrow {
        get {
            // The arrows follow this cell's position among its siblings. Example: with 5 siblings,
            // index 0 hides the previous arrow and index 4 hides the next arrow.
            if (transform.GetSiblingIndex() == 0) {
                return false;
            }

            return true;
        }
    }

    public bool ShowNextArrow {
        get {
            if (transform.GetSiblingIndex() == transform.parent.childCount - 1) {
                return false;
            }

            return true;
        }
    }

    public override void SetData(object data) {
        base.SetData(data);
		// The cast throws InvalidCastException for non-null data that is not a VanityItem. The
		// weekly challenge check runs after the setter has filled every property.
		RawItemData = (VanityItem)data;
        CheckIfWeeklyChallengeDiceReward();
    }

    /// <summary>
    /// Serialized, so the starting value can be set in the Unity inspector.
    /// </summary>
    [SerializeField]
    private bool _isNewItem;
    public bool IsNewItem
    {
        get
        {
            return _isNewItem;
        }
        set
        {
            _isNewItem = value;
            RaisePropertyChanged("IsNewItem", IsNewItem);
        }
    }

    public bool IsStoreItemAndNotPurchased
    {
        get{
            // The && short-circuits, so the as-cast is dereferenced only after IsStoreItem has
            // confirmed the type.
            return IsStoreItem && !(_rawItemData as StorefrontVanityDie).Purchased;
        }
    }

    public bool IsStoreItem
    {
        get
        {
            return _rawItemData is StorefrontVanityDie;
        }
    }

    public bool IsFacebook
    {
        get
        {
            return RawItemData.IsFacebook;
        }
    }

    public bool IsLocked
    {
        get
        {
            // This depends only on the item kind, not on unlock state: it is true for every item
            // that is neither a store item nor a Facebook item.
            return !IsStoreItem && !IsFacebook;
        }
    }

    public string UnlockButtonText
    {
        get
        {
            return String.Format(LocalizationManager.GetString("BuyDiceButtonText", "Unlock {0}", "Button text allowing a user to buy dice."), Cost);
        }
    }

    public int Cost
    {
        get
        {
            if(IsStoreItem)
            {
                return (_rawItemData as StorefrontVanityDie).Cost;
            }

            // Non-store items have no price, and -1 marks that case.
            return -1;
        }
    }


    public bool DisplayBuyLabel
    {
        get
        {
            return IsStoreItem && !(_rawItemData as StorefrontVanityDie).Purchased;
        }
    }

    public void OnBuy()
    {
        if(IsStoreItem)
        {
            // Captured before any request is made, and later passed to UpdateInventory along with
            // the inventory returned by the purchase.
            DateTime requestTime = NetworkService.ApproximateServerTime;
            var diceKey = (_rawItemData as StorefrontVanityDie).CostCommodityKey;
            // The balance check runs only when a cost commodity key is set; an empty key goes
            // straight to the confirmation. Example: Cost 500 with 320 held gives a shortfall
            // prompt for 180.
            if (!String.IsNullOrEmpty(diceKey) && CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(diceKey) < this.Cost)
            {
                int inventoryQuantity = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(diceKey);
                int gemsToPurchase = Cost - inventoryQuantity;
                InsufficientInventoryViewModel.Show(gemsToPurchase, diceKey, LocalizationManager.GetString("InsufficientBuyVanityCommodity", "purchase this item", "Shown as the action text when the user doesn't have enough inventory to purchase a vanity item"), "DiamondStore");
            }
            else {
                AlertEvent alertEvent = new AlertEvent {
                    Title = string.Format(LocalizationManager.GetString("BuyVanityItemConfirmTitle", "Buy {0} ?", "The title of the confirmation for purchasing a vanity item"), ItemName),
                    Message = string.Format(LocalizationManager.GetString("BuyVanityItemConfirmBody", "Spend {0:n0}{1} to buy {2} ?", "The body of the confirmation for purchasing a vanity item"), Cost, CommodityStringHelper.GetSprite((_rawItemData as StorefrontVanityDie).CostCommodityKey), ItemName),
                    ActionLabel = LocalizationManager.GetString("BuyVanityItemConfirmYes", "Yes", "The yes button label for the buy vanity item confirmation"),
                    DeclineLabel = LocalizationManager.GetString("BuyVanityItemConfirmNo", "No", "The no button label for the buy vanity item confirmation"),
                    OnAccept = () =>  {
                        // The popup stays up while the request is pending. Its reservation is
                        // released first in the callback, so it closes on both error and success.
                        var popup = new IndeterminateOperationPopup(LocalizationManager.GetString("PurchasingDicePopup", "Completing your purchase...", "The loading box while a user buys dice."));
                        NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().PurchaseInternal((_rawItemData as StorefrontVanityDie).StoreListing.Name, response => {
                            popup.ReleaseReservation();
                            if (response.Error != null)
                            {
                                UnityEngine.Debug.Log(response.Error.Message);
                                // Insufficient funds gets its own message, and every other error
                                // code gets the generic failure alert. In both cases the item's
                                // state is left unchanged.
                                if(response.Error.ErrorCode == TorneVik.Common.Errors.Economy.InsufficientFunds.ErrorCode) {
                                    DomainEvents.Raise(new AlertEvent
                                    {
                                        Title = LocalizationManager.GetString("CannotAffordDiceTitle", "Sorry!", "The title of an alert box when you cannot afford the dice."),
                                        Message = LocalizationManager.GetString("CannotAffordDiceMessage", "You do not have enough Diamonds to make this purchase.", "The body of an alert box when you cannot afford the dice.")
                                    });
                                }
                                else {
                                    DomainEvents.Raise(new AlertEvent
                                    {
                                        Title = LocalizationManager.GetString("PurchaseFailedAlertTitle", "Sorry!", "The title of an alert box when purchasing had errors"),
                                        Message = LocalizationManager.GetString("PurchaseFailedAlertMessage", "We are unable to complete your purchase right now. Please try again soon.", "The body of an alert box when purchasing had errors")
                                    });
                                }
                                
                            }
                            else
                            {
                                // On success, the cell is marked new and unlocked, and its detail
                                // view is closed. The local inventory is then replaced with the
                                // one in the transaction response, and the collection, vanity
                                // manager and header are told about the purchase.
                                IsNewItem = true;
                                IsUnlocked = true;
                                OnCloseDetailedView();

                                var inventoryItemsWeHaveNow = new Inventory(response.Data.TransactionResponse.Inventory);
                                CommonServiceFactory.GetService<InventoryService>().UpdateInventory(inventoryItemsWeHaveNow, requestTime);
                                CommonServiceFactory.GetService<VanityCollectionViewModel>().VanityItemPurchased(_rawItemData);
                                // The dice type is always passed, matching the StorefrontVanityDie
                                // type that IsStoreItem requires.
                                CommonServiceFactory.GetService<VanityItemManager>().UnlockItemForLocalSession(VanityItem.VanityItemType.VanityDice.ToString(), _rawItemData);
                                CommonServiceFactory.GetService<HeaderViewModel>().RefreshHeaderInventory();
                            }
                        }));
                    },
                    OnDismiss = () => {},
                    IsConfirm = true
                };
                DomainEvents.Raise(alertEvent);
            }
        }
    }

    private static System.Action brb;

    public void ConnectToFacebook()
    {
        CommonServiceFactory.GetService<VanityItemManager>().FacebookItemSignIn();
    }

    public void CheckIfWeeklyChallengeDiceReward () {
        // ServiceExists is checked first, so cells work when no weekly challenge manager is
        // registered. A matching featured item only sets the flag to true; it never clears it.
        if (CommonServiceFactory.ServiceExists<WeeklyChallengeManager>()) {
            var weeklyChallenge = CommonServiceFactory.GetService<WeeklyChallengeManager>();
            if (weeklyChallenge.GoalRewardKey != null && weeklyChallenge.CurrentChallenge.FeaturedItem != null && RawItemData.CommodityKey == weeklyChallenge.CurrentChallenge.FeaturedItem.CommodityKey) {
                IsNewItem = true;
            }
        }
    }
}
