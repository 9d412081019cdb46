/*
 * Drives the shared screen header: back navigation, inventory counters, player avatar, frame and
 * level badge, ready-award count, a rotating sale banner, Google Play login or leaderboard
 * buttons, and an overflow menu. Start subscribes to domain events and manager property changes,
 * and launches coroutines that wait for services to become ready. Each source then raises change
 * notifications for the properties it affects. Navigation actions first check whether the current
 * root view is transitioning and do nothing if it is. Main-menu-only elements depend on the
 * serialized _isOnMainMenu flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RentaFen;
using Dice.Client;
using Dice.Client.Modules.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;

public class HeaderViewModel : ViewModel
{
    /// <summary>
    /// This flag is set per header instance in the inspector. It gates the stats and awards
    /// buttons, the sale banner and both Google Play offers.
    /// </summary>
    [SerializeField] public bool _isOnMainMenu = false;
    /// <summary>
    /// Sets the length of each sale banner phase: the label is held this many seconds, and the
    /// countdown ticks once for each whole second of this value.
    /// </summary>
    [SerializeField] private float _saleBannerRotationSeconds = 6f;

    bool _canNavigateBack;

    InventoryService _inventoryService;
    AwardsManager _awardsManager;
    StorefrontsManager _storefrontsManager;

    /// <summary>
    /// Keeps UpdateSaleProperties from starting a second banner coroutine while one is still
    /// looping.
    /// </summary>
    bool _isUpdateSaleTimingRunning = false;
    /// <summary>
    /// Holds either a plain localized string or a FadeTextOptional carrying the countdown, which is
    /// why it is typed as object.
    /// </summary>
    object _saleBannerText = string.Empty;
    StoreFrontMappingDto _mainBonusRollStorefront;

    bool _isOverflowMenuVisible = false;
    Sprite _playerAvatar;
    Sprite _playerVanityFrame;
    Sprite defaultProfilePicture;
    int _playerLevel;

    int _loadedPlayerPictureUserId = 0;
    /// <summary>
    /// Holds the last vanity frame key loaded. When it equals the key on the player's equipped
    /// items, the frame load is skipped.
    /// </summary>
    string _loadedPlayerVanityFrameCommodityKey = null;
    
    void Awake()
    {
        // Registering itself as a service lets other code fetch this header through
        // CommonServiceFactory.
        CommonServiceFactory.Register<HeaderViewModel>(this);
    }

    protected override void Start()
    {
        base.Start();
		DomainEvents.RegisterDomainEventHandler<RootViewChangedEvent>((RootViewChangedEvent evt) => {
            // Back is offered only when a view sits beneath the current one: depth 2 gives true,
            // depth 1 gives false.
            _canNavigateBack = evt.NewDepth > 1;
            RaisePropertyChanged("CanNavigateBack", CanNavigateBack);
        });

        DomainEvents.RegisterDomainEventHandler<InventoryItemUpdatedEvent>((InventoryItemUpdatedEvent evt) => {
            RefreshHeaderInventory();
        });
        // The inventory may not exist yet, so the first refresh happens in a coroutine that waits
        // for it.
        StartCoroutine(RegisterInventory());

        DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((UserLoggedInEvent evt) =>
        {
            RaisePropertyChanged("OfferGooglePlayLogin", OfferGooglePlayLogin);
            RaisePropertyChanged("OfferGooglePlayLeaderboard", OfferGooglePlayLeaderboard);
        });

        _awardsManager = CommonServiceFactory.GetService<AwardsManager>();

        // Only an Awards change affects the ready-for-completion count; other manager property
        // changes are ignored.
        _awardsManager.OnPropertyChanged += delegate(string propertyName) {
            if (propertyName == "Awards") {
                RaisePropertyChanged("AwardsCount", AwardsCount);
                RaisePropertyChanged("HasAwards", HasAwards);
            }
        };

        _storefrontsManager = CommonServiceFactory.GetService<StorefrontsManager>();

        _storefrontsManager.OnPropertyChanged += delegate(string propertyName)
        {
            if (propertyName == StorefrontsManager.StoreFrontProperty)
            {
                UpdateSaleProperties();
            }
        };
        // Sale state is evaluated once after the storefront service exists, and again each time
        // its storefront property changes.
        StartCoroutine(UpdateSalePropertiesDeferred());

        StartCoroutine(UpdateGoogleLoginDeferred());

        // These initial notifications push the current values to the bindings. The Google Play
        // values are raised again after authentication becomes ready and on login or social auth
        // events.
        RaisePropertyChanged("OfferGooglePlayLogin", OfferGooglePlayLogin);
        RaisePropertyChanged("OfferGooglePlayLeaderboard", OfferGooglePlayLeaderboard);
        RaisePropertyChanged("ShowAwardsButton", ShowAwardsButton);
        RaisePropertyChanged("ShowStatsButton", ShowStatsButton);

        RaisePropertyChanged("AwardsCount", AwardsCount);
        RaisePropertyChanged("HasAwards", HasAwards);
        RaisePropertyChanged("ShowSaleBanner", ShowSaleBanner);
        RaisePropertyChanged("SaleBannerText", SaleBannerText);

        StartCoroutine(PopulateAvatar());

		DomainEvents.RegisterDomainEventHandler<SocialAuthChangedEvent>((SocialAuthChangedEvent evt) =>
        {
            RaisePropertyChanged("OfferGooglePlayLogin", OfferGooglePlayLogin);
            RaisePropertyChanged("OfferGooglePlayLeaderboard", OfferGooglePlayLeaderboard);
        });
    }

    IEnumerator UpdateSalePropertiesDeferred()
    {
        yield return new WaitUntil(() => { return CommonServiceFactory.ServiceExists<StorefrontsManager>(); });
        UpdateSaleProperties();
    }

    IEnumerator UpdateGoogleLoginDeferred()
    {
        AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        // The Google Play offers depend on authentication, so they are re-raised once the
        // authentication manager reports ready to play.
        yield return new WaitUntil(() => { return authManager.IsReadyToPlay; });
        RaisePropertyChanged("OfferGooglePlayLogin", OfferGooglePlayLogin);
        RaisePropertyChanged("OfferGooglePlayLeaderboard", OfferGooglePlayLeaderboard);
    }

    // Stats and Awards buttons are only shown on main menu
    public bool ShowStatsButton
    {
        get { return _isOnMainMenu; }
    }

    public bool ShowAwardsButton
    {
        get { return _isOnMainMenu; }
    }

    public bool CurrentViewTransitioning
    {
        get { return CommonServiceFactory.GetService<RootViewStack>().Current.IsTransitioning; }
    }

    public IEnumerator RegisterInventory()
    {
        // Waits one frame before looking up the inventory service, then polls once per second
        // until its inventory is loaded.
        yield return null;
        _inventoryService = CommonServiceFactory.GetService<InventoryService>();
        while (_inventoryService.Inventory == null) {
            yield return new WaitForSeconds(1f);
        }
        RefreshHeaderInventory();
    }

    public bool CanNavigateBack
    {
        get { return _canNavigateBack; }
    }

    public void NavigateBack()
    {
        // Taps during a view transition are ignored, as in the other header navigation actions.
        if (CurrentViewTransitioning) return;

        RaiseTrigger("HeaderButton");

        // Pops the top view off the root stack to go back one level.
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }

    public void ShowStats()
    {
        if (CurrentViewTransitioning) return;
        
        // The stats view may not be available yet, so the trigger, the settings and the push all
        // run in a callback once the service exists.
        ServiceUtility.WaitForService<StatsHeaderViewModel>((StatsHeaderViewModel statsView) => {
            RaiseTrigger("HeaderButton");
            statsView.SetStatsSettings(false, true, null, null, 0, false, true);
            CommonServiceFactory.GetService<RootViewStack>().Push(statsView, false, true);
        });
    }

    public void ShowAwards()
    {
        if (CurrentViewTransitioning) return;
        
        ServiceUtility.WaitForService<AwardsMenuViewModel>((AwardsMenuViewModel awardsView) => {
            RaiseTrigger("HeaderButton");
            awardsView.OpenAwardsMenu();
            CommonServiceFactory.GetService<RootViewStack>().Push(awardsView, false, true);
        });
    }

    public void ShowAwardsDice()
    {
        if (CurrentViewTransitioning) return;
        
        ServiceUtility.WaitForService<AwardsMenuViewModel>((AwardsMenuViewModel awardsView) => {
            RaiseTrigger("HeaderButton");
            // Follows the same flow as ShowAwards, except that the awards view opens its dice menu
            // instead of the awards menu.
            awardsView.OpenDiceMenu(true);
            CommonServiceFactory.GetService<RootViewStack>().Push(awardsView, false, true);
        });
    }

    IEnumerator PopulateAvatar()
    {
        // Avatar and level loading both wait until authentication reports ready. The avatar images
        // then load in their own coroutine while this one fetches the level.
        yield return new WaitWhile(() => { return !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay; });
        StartCoroutine(LoadAvatarImages());

        AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        awardsManager.UpdateAwards(true);
        yield return new WaitWhile(() => { return !awardsManager.AwardsPopulated; });
        // Level, badge color and badge image all derive from this value, so all three are raised
        // together.
        _playerLevel = awardsManager.Level;
        RaisePropertyChanged("Level", Level);
        RaisePropertyChanged("BadgeTitleColor", BadgeTitleColor);
        RaisePropertyChanged("LevelImage", LevelImage);
    }
    
    IEnumerator LoadAvatarImages()
    {
        UserService userService = CommonServiceFactory.GetService<UserService>();
        yield return new WaitWhile(() => { return !userService.IsLoggedIn; });

        // A default picture chosen from the user id is shown at once, then replaced if the profile
        // picture download returns a sprite.
        _playerAvatar = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userService.User.Id);
        RaisePropertyChanged("PlayerAvatar", PlayerAvatar);
        
        PlayerDto playerDto = DataTransferObjectShims.DeviceUserInfoToPlayerDto(userService.User);
        StartCoroutine(LoadPlayerProfilePicture(playerDto, (texture) => {
            _playerAvatar = texture;
            RaisePropertyChanged("PlayerAvatar", PlayerAvatar);
        }));

        // The default frame is shown first and is replaced only after a keyed frame sprite loads.
        _playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
        
        string equippedFrame = playerDto.EquippedVanityItems.GetCommodityKeyForVanityFrame();
        // The frame is reloaded only when the equipped key differs from the last one loaded. The
        // sprite then comes from the key that the VanityFrames domain returns.
        if (_loadedPlayerVanityFrameCommodityKey != equippedFrame) {            
            VanityItemManager vim = CommonServiceFactory.GetService<VanityItemManager>();
            StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", (key) => {
                _loadedPlayerVanityFrameCommodityKey = key;
                vim.LoadVanityFrameSpriteFromCommodityKey(key, (texture) => {
                    _playerVanityFrame = texture;
                    RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
                });
            }));
        }
    }

    public UnityEngine.Sprite PlayerAvatar
    {
        get { return _playerAvatar; }
    }

    public UnityEngine.Sprite PlayerVanityFrame
    {
        get { return _playerVanityFrame; }
    }
    
    public bool ShowLevel {
        get { return true; }
    }

    public int Level
    {
        get { return _playerLevel; }
    }

    public Color BadgeTitleColor
    {
        get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_playerLevel); }
    }

    public Sprite LevelImage
    {
        get { return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_playerLevel); }
    }

    protected virtual IEnumerator LoadPlayerProfilePicture(PlayerDto player, Action<UnityEngine.Sprite> handler)
    {
        // With no player or no medium picture URL, the handler is never called, so the default
        // avatar stays.
        if (player != null && !string.IsNullOrEmpty(player.PictureUrlMedium)) {
            yield return StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(player.PictureUrlMedium, true, (sprite) => {
                handler(sprite);
            }));
        }
    }

    public bool HasAwards
    {
        get
        {
            // Fetches the manager here if Start has not yet assigned it, since bindings may read
            // this property earlier.
            if(_awardsManager == null)
            {
                _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            }

            return (_awardsManager.CountReadyForCompletion() > 0);
        }
    }

    public string AwardsCount
    {
        get
        {
            if (_awardsManager == null)
            {
                _awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            }

            // Returns the text form of the same ready-for-completion count that HasAwards compares
            // against zero.
            return _awardsManager.CountReadyForCompletion().ToString();
        }
    }

    public bool ShowOverflowMenuButton
    {
        get { return true; }
    }

    public void ShowOverflowMenu()
    {
        if (CurrentViewTransitioning) return;
        RaiseTrigger("HeaderButton");
        // Each call toggles the menu, so a second tap closes it.
        IsOverflowMenuVisible = !IsOverflowMenuVisible;
    }
    
    public bool IsOverflowMenuVisible
    {
        get { return _isOverflowMenuVisible; }
        set
        {
            _isOverflowMenuVisible = value;
            RaisePropertyChanged("IsOverflowMenuVisible", _isOverflowMenuVisible);
        }
    }

    public void ShowStore()
    {
        if (CurrentViewTransitioning) return;

        RaiseTrigger("HeaderButton");

        StorefrontViewModel storeView = CommonServiceFactory.GetService<Views>().MainStorefrontView;
        // If no main storefront view is set, the button trigger still fires but no store opens.
        if (storeView != null) {
            storeView.Show("BonusRollStore");
        }
    }

    public int BonusRolls
    {
        get
        {
            int bonusRolls = 0;
            // Reads 0 until both the inventory service and its inventory are available; Diamonds
            // follows the same rule.
            if (_inventoryService != null && _inventoryService.Inventory != null) {
                bonusRolls = _inventoryService.Inventory.GetQuantity("BonusRoll");
            }
            return bonusRolls;
        }
    }

    public int Diamonds
    {
        get
        {
            int diamonds = 0;
            if (_inventoryService != null && _inventoryService.Inventory != null)
            {
                diamonds = _inventoryService.Inventory.GetQuantity("DiamondDice");
            }
            return diamonds;
        }
    }

    public UnityEngine.Sprite BonusRollsImage
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().BonusRollsImageSprite;
        }
    }

    public UnityEngine.Sprite DiamondsImage
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().DiamondsImageSprite;
        }
    }

    public void RefreshHeaderInventory()
    {
        // Called by the inventory update event and once after the inventory first loads.
        RaisePropertyChanged("BonusRolls", BonusRolls);
        RaisePropertyChanged("Diamonds", Diamonds);
    }

    public string SaleTimeRemaining
    {
        get
        {
            if(_storefrontsManager == null)
            {
                _storefrontsManager = CommonServiceFactory.GetService<StorefrontsManager>();
            }
            if(IsSaleRunning)
            {
                // IsSaleRunning guarantees a non-null EndDate later than server time, so the
                // nullable difference can be cast to TimeSpan.
                TimeSpan timeRemaining = (TimeSpan)(_mainBonusRollStorefront.EndDate - NetworkService.ApproximateServerTime);
                return timeRemaining.FriendlyText();
            }
            return string.Empty;
        }
    }

    public bool ShowSaleBanner
    {
        // The banner appears only on the main menu and only while a sale is running.
        get { return _isOnMainMenu && IsSaleRunning; }
    }

    IEnumerator UpdateSaleTiming()
    {
        bool fadeText = true;
        // Each cycle shows SPECIAL OFFER for _saleBannerRotationSeconds, then a countdown
        // refreshed every second for the same whole number of seconds. With the default 6, that
        // means 6 seconds of label followed by 6 countdown ticks. The loop exits at the first
        // check after the sale ends.
        while (IsSaleRunning)
        {
            _saleBannerText = LocalizationManager.GetString("SpecialOffer", "SPECIAL OFFER", "This text is displayed when there is a sale in the store");
            RaisePropertyChanged("SaleBannerText", SaleBannerText);

            yield return new WaitForSeconds(_saleBannerRotationSeconds);

            for (int i = 0; i < (int)_saleBannerRotationSeconds; i++)
            {
                // Only the first tick of each countdown (i = 0) passes true as the fade flag,
                // marking the switch from the label; later ticks pass false.
                fadeText = (i != 0) ? false : true;

                _saleBannerText = new RentaFen.TextMeshProFadeBinding.FadeTextOptional(SaleTimeRemaining, fadeText);
                RaisePropertyChanged("SaleBannerText", SaleBannerText);
                yield return new WaitForSeconds(1);
            }
        }
        // After the sale ends, SaleBannerText reads as empty and ShowSaleBanner turns false.
        // Clearing the flag then lets a later storefront change start a new loop.
        RaisePropertyChanged("SaleBannerText", _saleBannerText);
        RaisePropertyChanged("ShowSaleBanner", ShowSaleBanner);
        _isUpdateSaleTimingRunning = false;
    }


    private void UpdateSaleProperties()
    {
        // Re-reads the bonus roll store mapping so that a new or changed sale end date takes
        // effect.
        _mainBonusRollStorefront = _storefrontsManager.GetStorefrontMapping("BonusRollStore");

        if (!_isUpdateSaleTimingRunning && IsSaleRunning)
        {
            StartCoroutine(UpdateSaleTiming());
            _isUpdateSaleTimingRunning = true;
        }
        RaisePropertyChanged("SaleBannerText", _saleBannerText);
        RaisePropertyChanged("ShowSaleBanner", ShowSaleBanner);
    }

    public object SaleBannerText
    {
        get { return (!IsSaleRunning) ? string.Empty : _saleBannerText; }
    }

    bool IsSaleRunning
    {
        // A sale counts as running only when the bonus roll store mapping exists and has an end
        // date still ahead of the approximate server time.
        get { return (_mainBonusRollStorefront != null && _mainBonusRollStorefront.EndDate.HasValue && _mainBonusRollStorefront.EndDate > NetworkService.ApproximateServerTime); }
    }

    public string BonusRollsMainHeaderLabel
    {
        // The Get More label is blanked while the sale banner shows.
        get { return (!ShowSaleBanner) ? LocalizationManager.GetString("BonusRollsMainHeaderLabel", "Get More", "The label of the bonus rolls button in the main menu header") : string.Empty; }
    }

    public bool OfferGooglePlayLogin
    {
        // On the main menu, the login offer and the leaderboard offer are mutually exclusive;
        // elsewhere both are false.
        get { return _isOnMainMenu && !CommonServiceFactory.GetService<GoogleAuthManager>().IsLoggedIn; }
    }

    public bool OfferGooglePlayLeaderboard
    {
        get { return _isOnMainMenu && CommonServiceFactory.GetService<GoogleAuthManager>().IsLoggedIn; }
    }

    public void ShowLeaderboard()
    {
        if (CurrentViewTransitioning) return;

        // Native leaderboards cannot be shown in the editor, so an alert is raised and the method
        // returns.
        if (Application.isEditor) {
            AlertEvent alert = new AlertEvent();
            alert.Title = "Sorry!";
            alert.Message = "Can't show native leaderboards from the editor";
            DomainEvents.Raise(alert);
            return;
        }

        if (CommonServiceFactory.GetService<GoogleAuthManager>().IsLoggedIn) {
            GoogleLeaderboardService.ShowLeaderboard();
        } else {
            Debug.LogWarning("Attempt to show leaderboard but not logged in");
        }
    }

    public void LoginGooglePlay()
    {
        if (Application.isEditor) {
            AlertEvent alert = new AlertEvent();
            alert.Title = "Sorry!";
            alert.Message = "Can't connect to Google Play from the editor";
            DomainEvents.Raise(alert);
            return;
        }

        // Connect reports an email and a token, and both must be non-empty before the email is
        // attached to the user account.
        CommonServiceFactory.GetService<GoogleAuthManager>().Connect((email, token) => 
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(token)) {
                Debug.Log("Got no token or email from Google");
            } else {
                
                // The first callback asks the user whether to switch to the existing account and
                // passes that choice back through handler. The second callback receives the
                // outcome, where a null error means the attach succeeded.
                CommonServiceFactory.GetService<UserService>().AttachGooglePlayEmail(token, email, SsoType.Google, (response, handler) => {
                    AlertEvent alert = new AlertEvent();
                    alert.Title = LocalizationManager.GetString("GoogleSwitchingAccountsTitle", "Switching accounts", "The title of a popup warning the user that if he connects to Google he will be switching to an existing account");
                    alert.Message = LocalizationManager.GetString("GoogleSwitchingAccountsBody", "You are logging into an existing Rollmates account. Your guest games will be lost.", "Message for when a user is logged in as a guest and we prompt to switch accounts");
                    alert.ActionLabel = LocalizationManager.GetString("ConnectToGoogleActionLabel", "Connect", "Label on button to allow user to connect to Google");
                    alert.DeclineLabel = LocalizationManager.GetString("ConnectToGoogleDeclineLabel", "Later", "Label on button to allow user to not connect to Google");
                    alert.OnAccept = () => {
                        handler(true); // User chose to switch accounts.
                    };
                    alert.OnDismiss = () => {
                        handler(false); // User chose to remain in guest mode.
                    };
                    alert.IsConfirm = true;
                    DomainEvents.Raise(alert);
                }, (error) => { 
                    if (error != null) {
                        AlertEvent alert = new AlertEvent();
                        alert.Title = LocalizationManager.GetString("GoogleConnectAccountErrorTitle", "Oops...", "The title of an alert box showing an error when the user tried to connect a Google account to his Rollmates account"); 
                        alert.Message = LocalizationManager.GetString("GoogleConnectAccountErrorBodyV2", "We failed to connect your Google account to your Rollmates account", "The body of an alert box showing an error when the user tried to connect a Google account to his Rollmates account");
                        DomainEvents.Raise(alert);
                    } else {
                        // On success the guest login flag is cleared and the leaderboard opens
                        // straight away.
                        AuthenticationManager.SetGuestLogin(false);
                        GoogleLeaderboardService.ShowLeaderboard();
                    }
                });
            }
		});
    }

    public void ShowSettings()
    {
        // Each overflow menu action closes the menu first.
        IsOverflowMenuVisible = false;
        // Settings open only for a logged-in user. The settings scene is loaded before its view
        // model is pushed onto the root stack.
        if (CommonServiceFactory.GetService<UserService>().IsLoggedIn)
        {
            CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<SettingsViewModel>((settingsViewModel) =>
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(settingsViewModel, false, true);
            });
        }
    }

    public void OpenScratchers()
    {
        IsOverflowMenuVisible = false;
        CommonServiceFactory.GetService<ScratchersManager>().PresentScratcher();
    }

    public void ShowHelp()
    {
        IsOverflowMenuVisible = false;
        if (!IsTransitioning)
        {
            HelpshiftManager.ShowHelp();
        }
    }
}
