/*
 * Manages the client's ad formats (rewarded "incentivized" videos, the offer wall, interstitials
 * and banners) by wrapping the platform ads SDK behind availability checks and per-context caps.
 * Start waits in turn for services and authentication, the first login date, config settings,
 * experiment variables and the inventory. It hooks the SDK callbacks along the way, then loops
 * forever, re-deriving mute periods, video caps, interstitial turn lists and enabled flags every
 * 120 seconds. Each setting comes from the experiment variables when they are loaded and the
 * config does not select server-side controls, and otherwise from ConfigManager or the
 * IncentivizedConfigurator. Show methods store one completion callback per format in a field,
 * which the matching SDK callback invokes and clears, and availability changes are announced by
 * raising AdsAvailabilityChangedEvent.
 */
namespace Dice.Client
{
    using Dice.Client.Modules.Game;
    using Dice.Client.Modules.Localization;
    using Dice.Client.Modules.UI;
    using Opencoding.CommandHandlerSystem;
    using Cymetec;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using TorneVik.Client.Services;
    using TorneVik.Common;

    /// <summary>
    /// Each ad format keeps only one pending completion callback in a field, shared between the
    /// public show methods and the SDK callbacks wired up in Start.
    /// </summary>
    [RegisteredSingleton]
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Retry backoff for rewarded video loads: the waits run 5, 10, 20, 40, 80, 160 and 320
        /// seconds and then stay at 320, because doubling stops once the interval is no longer
        /// below the maximum.
        /// </summary>
        private const float INITIAL_AD_LOAD_INTERVAL = 5.0f;
        private const float MAX_AD_LOAD_INTERVAL = 320.0f;
        private const float AD_LOAD_INTERVAL_FAILURE_MULTIPLIER = 2.0f;
        /// <summary>
        /// Passed unchanged to every LoadIncentivized and ShowIncentivized call in this class.
        /// </summary>
        private const string IncentivizedZoneId = "2fd3fbf";

        /// <summary>
        /// Experiment variable names holding each context's video cap, with Scratcher reading the
        /// bonus roll variable. Every IncentivizedVideoContext value needs an entry here, because
        /// GetVideoCap indexes this map directly when experiment variables are in use.
        /// </summary>
        private static readonly Dictionary<IncentivizedVideoContext, string> _videoCapVariableNames = new Dictionary<IncentivizedVideoContext, string>
        {
            {
                IncentivizedVideoContext.BonusRoll,
                "BonusRollIncentivizedVideoCap"
            },
            {
                IncentivizedVideoContext.DmsResurrection,
                "DmsResurrectionIncentivizedVideoCap"
            },
            {
                IncentivizedVideoContext.TournamentEntry,
                "TournamentEntryIncentivizedVideoCap"
            },
            {
                IncentivizedVideoContext.Scratcher,
                "BonusRollIncentivizedVideoCap"
            }
        };

        /// <summary>
        /// Only banner and interstitial have mute-hour variables; ParseAdMuteHours iterates these
        /// keys, so any other ad type gets 0 from GetNumHoursToMuteAds.
        /// </summary>
        private static readonly Dictionary<AdType, string> _adMuteHoursVariableNames = new Dictionary<AdType, string>
        {
            { AdType.BANNER, "BannerAdsHoursMuted" },
            { AdType.INTERSTITIAL, "FirstLoginAdSkipHours" }
        };

        /// <summary>
        /// Whole days since first login required before rewarded videos show, read only when
        /// experiment variables drive the incentivized settings.
        /// </summary>
        private static readonly string _incentivizedVideoMuteDaysVariableName = "IncentivizedVideoMinDaysRequired";

        /// <summary>
        /// Lower-case names accepted by the unmute command and offered as its autocomplete; each
        /// must match an AdType member when parsed ignoring case.
        /// </summary>
        private static readonly string[] _adMuteTypeNames = { "banner", "interstitial", "incentivized" };

        /// <summary>
        /// Keys inside the TurnsToShowAds experiment dictionary, one per interstitial context; each
        /// value is a comma-separated list of 1-based turn numbers.
        /// </summary>
        private static readonly Dictionary<InterstitialAdContext, string> _turnsToShowInterstitialAdsVariableNames = new Dictionary<InterstitialAdContext, string>
        {
            { InterstitialAdContext.Dms, "DmsTurnsToShowAds" },
            { InterstitialAdContext.FastPlay, "FastPlayTurnsToShowAds" },
            { InterstitialAdContext.Pvp, "PvpTurnsToShowAds" },
            { InterstitialAdContext.RankedPlay, "RankedPlayTurnsToShowAds" },
            { InterstitialAdContext.Tournament, "TournamentTurnsToShowAds" }
        };

        /// <summary>
        /// Per-context cap on watched videos; a cap of 0 means uncapped in
        /// IsIncentivizedAdAvailable.
        /// </summary>
        private readonly Dictionary<IncentivizedVideoContext, int> _videoCaps = new Dictionary<IncentivizedVideoContext, int>();
        /// <summary>
        /// Last counts read from the configurator, kept only to detect when the server's numbers
        /// change.
        /// </summary>
        private readonly Dictionary<IncentivizedVideoContext, int> _serverNumVideosUsed = new Dictionary<IncentivizedVideoContext, int>();
        /// <summary>
        /// Counts compared against the caps: incremented on each accepted show and overwritten with
        /// the server counts whenever those change.
        /// </summary>
        private readonly Dictionary<IncentivizedVideoContext, int> _localNumVideosUsed = new Dictionary<IncentivizedVideoContext, int>();
        private readonly Dictionary<AdType, int> _adMuteHours = new Dictionary<AdType, int>();
        /// <summary>
        /// Per-context 1-based turn numbers on which an interstitial may show; an empty array means
        /// never.
        /// </summary>
        private readonly Dictionary<InterstitialAdContext, int[]> _turnsToShowInterstitialAds = new Dictionary<InterstitialAdContext, int[]>();

        private ILogger Logger;
        /// <summary>
        /// Minimum gap between rewarded show attempts; attempts inside the gap are dropped without
        /// calling their completion callback.
        /// </summary>
        private float _minIncentivizedShowAttemptIntervalSeconds = 4f;
        private bool _isIncentivizedLoaded;
        private bool _isOfferwallLoaded;
        private bool _isInterstitialLoaded;
        private bool _ignoreCaps;
        private bool _disableInterstitialMutePeriod;
        private bool _disableBannerMutePeriod;
        private bool _disableIncentivizedMutePeriod;
        private bool _shouldShowInterstitialAds;
        private bool _shouldShowBannerAds;
        private bool _isBannerInitialized;
        private bool _isBannerShowing;
        /// <summary>
        /// Current backoff delay for rewarded load retries, doubled by LoadIncentivizedDeferred
        /// after each wait.
        /// </summary>
        private float adLoadInterval = INITIAL_AD_LOAD_INTERVAL;

        private ConfigManager _configManager;
        private IDomainEventHandler<InventoryUpdatedEvent> _inventoryUpdateHandler;
        private Rect _currentBannerScreenRect;
        private IIncentivizedAdsConfigurator _incentivizedConfigurator;

        /// <summary>
        /// Context of the last accepted rewarded show, read by HandleIncentivizedReward to decide
        /// what to grant.
        /// </summary>
        private IncentivizedVideoContext _showingContext;
        /// <summary>
        /// Each pending callback is invoked once and cleared by whichever SDK callback ends that
        /// format's show.
        /// </summary>
        private Action<bool> _currentIncentivizedCompletionHandler;
        private Action _currentOfferwallCompletionHandler;
        private Action _currentInterstitialCompletionHandler;

        /// <summary>
        /// Time.time of the last rewarded show attempt that passed the interval check. It starts at
        /// 0, so attempts made before Time.time reaches the interval are dropped too.
        /// </summary>
        private float _previousShowAttemptTime;

        /// <summary>
        /// Null when no retry loop runs; lets a load failure start at most one retry loop and a
        /// successful load stop it.
        /// </summary>
        private Coroutine _loadIncentivizedAdCoroutine;

        void Awake()
        {
            Logger = LogManager.Instance.GetLogger();
        }

        /// <summary>
        /// Start is intentionally a coroutine to allow us to delay execution until
        /// we get everything we need. From Leanplum and from the server.
        /// </summary>
        IEnumerator Start()
        {
            // Registers before the first yield, so other services can find this instance while
            // Start is still waiting.
            CommonServiceFactory.Register(this);

            // Default cap of 3 and zero counts for every context, filled before any yield so
            // lookups by context succeed before settings arrive.
            foreach (IncentivizedVideoContext context in Enum.GetValues(typeof(IncentivizedVideoContext)))
            {
                _videoCaps[context] = 3;
                _serverNumVideosUsed[context] = 0;
                _localNumVideosUsed[context] = 0;
            }

            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();

            // Suspends until the platform services are initialized and authentication reports
            // ready to play.
            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

            // We wait for login date to be properly fetched some even if we're not going to do anything
            // with it to prevent a race condition between LogManager and Leanplum, both of which are
            // gonna try to modify the device attributes right after Leanplum.Start(...) is called.
            yield return StartCoroutine(LoginDateTimeout());

            yield return new WaitForSeconds(5.0f);

            // The SDK callbacks are attached after Init and before the first load requests below,
            // so the results of those loads reach these handlers.
            CymetecPlatform.Instance.AdsManager.Init();

            CymetecPlatform.Instance.AdsManager.OnOfferWallLoadFailed += delegate(string reason)
            {
                Logger.Log(LogLevel.Info, "AdsManager: Offerwall has failed to load due to: " + reason);
            };

            CymetecPlatform.Instance.AdsManager.OnOfferWallLoaded += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: Offerwall loaded");
                _isOfferwallLoaded = true;
                DomainEvents.Raise(new AdsAvailabilityChangedEvent());
            };

            // Each successful show triggers a reload so the next offer wall is ready;
            // _isOfferwallLoaded stays false until OnOfferWallLoaded fires again.
            CymetecPlatform.Instance.AdsManager.OnOfferWallShown += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: Offerwall shown");
                CymetecPlatform.Instance.AdsManager.LoadOfferWall();
            };

            // On a show failure the pending callback still runs, so callers waiting on
            // ShowOfferwall are released.
            CymetecPlatform.Instance.AdsManager.OnOfferWallShowFailed += delegate(string reason)
            {
                Logger.Log(LogLevel.Info, "AdsManager: Offerwall show failed with error: " + reason);
                if (_currentOfferwallCompletionHandler != null)
                {
                    _currentOfferwallCompletionHandler();
                    _currentOfferwallCompletionHandler = null;
                }
                CymetecPlatform.Instance.AdsManager.LoadOfferWall();
            };

            CymetecPlatform.Instance.AdsManager.OnOfferWallFinished += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: Offerwall finished");
                // Finishing the offer wall shows a thank-you alert before the caller's callback
                // runs.
                var alertEvent = new AlertEvent();
                alertEvent.Title = LocalizationManager.GetString("ThankYouOfferwallTitle", "Thanks!", "The title of the popup message after visiting the offer wall from the store");
                alertEvent.Message = LocalizationManager.GetString("ThankYouOfferwallBody", "Thank you for checking out our special offers. If you completed one, it may take a day to process. Some special offers take longer.", "The body of the popup message after visiting the offer wall from the store");
                DomainEvents.Raise(alertEvent);
                if (_currentOfferwallCompletionHandler != null)
                {
                    _currentOfferwallCompletionHandler();
                    _currentOfferwallCompletionHandler = null;
                }
            };

            // The pending interstitial callback is completed on load, not on show:
            // ShowInterstitial stores it, OnInterstitialShown requests the next load, and
            // whichever load result arrives next runs and clears it.
            CymetecPlatform.Instance.AdsManager.OnInterstitialLoaded += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: An interstitial ad has been successfully loaded!");
                _isInterstitialLoaded = true;

                if (_currentInterstitialCompletionHandler != null)
                {
                    _currentInterstitialCompletionHandler();
                    _currentInterstitialCompletionHandler = null;
                }
            };

            CymetecPlatform.Instance.AdsManager.OnInterstitialLoadFailed += delegate(string reason)
            {
                Logger.Log(LogLevel.Warn, "AdsManager: An interstitial ad has failed to load due to: " + reason);
                _isInterstitialLoaded = false;

                if (_currentInterstitialCompletionHandler != null)
                {
                    _currentInterstitialCompletionHandler();
                    _currentInterstitialCompletionHandler = null;
                }
            };

            CymetecPlatform.Instance.AdsManager.OnInterstitialShown += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: InterstitialShown");
                CymetecPlatform.Instance.AdsManager.LoadInterstitial();
            };

            // A successful load ends the retry loop, which would otherwise keep issuing load
            // requests.
            CymetecPlatform.Instance.AdsManager.OnIncentivizedLoaded += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: IncentivizedLoaded");
                _isIncentivizedLoaded = true;
                if (_loadIncentivizedAdCoroutine != null)
                {
                    StopCoroutine(_loadIncentivizedAdCoroutine);
                    _loadIncentivizedAdCoroutine = null;
                }

                DomainEvents.Raise(new AdsAvailabilityChangedEvent());
            };

            // Starts a retry loop only when none is running, so repeated failures do not stack
            // coroutines.
            CymetecPlatform.Instance.AdsManager.OnIncentivizedLoadFailed += delegate(string reason)
            {
                Logger.Log(LogLevel.Warn, "AdsManager: IncentivizedLoadFailed with error: " + reason);
                if (_loadIncentivizedAdCoroutine == null)
                {
                    _loadIncentivizedAdCoroutine = StartCoroutine(LoadIncentivizedDeferred());
                }
            };

            // Reloads right after a video is shown; the loaded flag was already cleared by
            // ShowIncentivizedAd.
            CymetecPlatform.Instance.AdsManager.OnIncentivizedShown += delegate()
            {
                Logger.Log(LogLevel.Info, "AdsManager: IncentivizedShown");
                CymetecPlatform.Instance.AdsManager.LoadIncentivized(IncentivizedZoneId);
            };

            // Completes the pending callback with false and requests a new video.
            CymetecPlatform.Instance.AdsManager.OnIncentivizedShowFailed += delegate(string reason)
            {
                Logger.Log(LogLevel.Warn, "AdsManager: IncentivizedShowFailed with error: " + reason);
                if (_currentIncentivizedCompletionHandler != null)
                {
                    _currentIncentivizedCompletionHandler(false);
                    _currentIncentivizedCompletionHandler = null;
                }
                CymetecPlatform.Instance.AdsManager.LoadIncentivized(IncentivizedZoneId);
            };

            // Rewarded completion goes through HandleIncentivizedReward, which uses the context
            // saved by ShowIncentivizedAd.
            CymetecPlatform.Instance.AdsManager.OnIncentivizedFinished += HandleIncentivizedReward;

            // Banner initialization is reported by the SDK; until this runs, LoadBanner keeps
            // requesting initialization.
            CymetecPlatform.Instance.AdsManager.OnBannerInitialized += delegate()
            {
                _isBannerInitialized = true;
            };

            // Starts the retry loop and also issues a direct load; the loop stops as soon as a
            // load succeeds.
            _loadIncentivizedAdCoroutine = StartCoroutine(LoadIncentivizedDeferred());
            CymetecPlatform.Instance.AdsManager.LoadIncentivized(IncentivizedZoneId);
            CymetecPlatform.Instance.AdsManager.LoadOfferWall();

            // Until this assignment, IncentivizedConfigurator falls back to a null ConfigManager
            // and ShouldShowIncentivizedAds returns false.
            _configManager = CommonServiceFactory.GetService<ConfigManager>();
            yield return new WaitWhile(() => !_configManager.HasSettings);

            // Once we have gotten the settings, we need to either wait for Leanplum
            // variables to load, or for our server data to figure out our caps and things.
            float startTime = Time.time;
            // Waits at most 30 seconds for experiment variables; after that the parse methods fall
            // back to config values until OnVariablesLoaded triggers a re-parse.
            yield return new WaitWhile(() => !CymetecPlatform.Instance.experimentsService.AreVariablesLoaded && Time.time < (startTime + 30.0f));

            CymetecPlatform.Instance.OnVariablesLoaded += delegate()
            {
                ParseEverything();
            };

            // Waits for the inventory, since ParseAdsEnabled reads the NoAds quantity from it.
            yield return new WaitWhile(() => CommonServiceFactory.GetService<InventoryService>().Inventory == null);

            // Inventory changes, such as gaining NoAds, re-evaluate the enabled flags;
            // ParseAdsEnabled removes this handler once NoAds is owned.
            _inventoryUpdateHandler = DomainEvents.RegisterDomainEventHandler<InventoryUpdatedEvent>(delegate(InventoryUpdatedEvent evt)
            {
                ParseEverything();
            });

            // Runs for the component's lifetime, re-parsing settings and syncing watched counts
            // every 120 seconds.
            while (true)
            {
                ParseEverything();
                RefreshSettings();
                yield return new WaitForSeconds(120.0f);
            }
        }

        public float MinIncentivizedShowIntervalSeconds
        {
            get { return _minIncentivizedShowAttemptIntervalSeconds; }
            set { _minIncentivizedShowAttemptIntervalSeconds = value; }
        }

        /// <summary>
        /// Keeps requesting a rewarded video until the loaded flag is set, waiting the current
        /// backoff between requests. It restores the initial interval once the loop sees the flag.
        /// </summary>
        private IEnumerator LoadIncentivizedDeferred()
        {
            while (!_isIncentivizedLoaded)
            {
                CymetecPlatform.Instance.AdsManager.LoadIncentivized(IncentivizedZoneId);
                yield return new WaitForSeconds(adLoadInterval);
                if (adLoadInterval < MAX_AD_LOAD_INTERVAL)
                {
                    adLoadInterval *= AD_LOAD_INTERVAL_FAILURE_MULTIPLIER;
                }
            }

            adLoadInterval = INITIAL_AD_LOAD_INTERVAL;
        }

        /// <summary>
        /// Order matters: mute hours are parsed first, because ParseAdsEnabled reads them through
        /// GetNumHoursToMuteAds.
        /// </summary>
        private void ParseEverything()
        {
            ParseAdMuteHours();
            ParseVideoCaps();
            ParseTurnsToShowInterstitialAds();
            ParseAdsEnabled(AdType.INTERSTITIAL);
            ParseAdsEnabled(AdType.BANNER);
        }

        /// <summary>
        /// The SDK sets _isBannerInitialized later through OnBannerInitialized, so this check only
        /// skips calls made after that callback.
        /// </summary>
        private void InitializeBanner(int x, int y, int width, int height)
		{
			if (!_isBannerInitialized)
			{
				CymetecPlatform.Instance.AdsManager.InitializeBanner(x, y, width, height);
			}
		}

        public bool ShouldShowInterstitialAds
        {
            get { return _shouldShowInterstitialAds; }
        }

        public bool ShouldShowBannerAds
        {
            get { return _shouldShowBannerAds; }
        }

        public bool IsInterstitialAdLoaded
        {
            get { return _isInterstitialLoaded; }
            set { _isInterstitialLoaded = value; }
        }

        public bool IsOfferwallAvailable
        {
            get { return _isOfferwallLoaded; }
        }

        /// <summary>
        /// The flag keeps repeated calls from reaching the SDK; ReinitializeBanners reads it to
        /// restore visibility after a re-init.
        /// </summary>
        public void ShowBanner()
        {
            if (!_isBannerShowing)
            {
                CymetecPlatform.Instance.AdsManager.ShowBanner();
                _isBannerShowing = true;
            }
        }

        public void HideBanner()
        {
            if (_isBannerShowing)
            {
                CymetecPlatform.Instance.AdsManager.HideBanner();
                _isBannerShowing = false;
            }
        }

        public bool IsBannerShowing
        {
            get { return _isBannerShowing; }
        }

        /// <summary>
        /// Polls once per second for up to 60 seconds until the first login date is present, then
        /// ends whether or not it arrived.
        /// </summary>
        private IEnumerator LoginDateTimeout()
        {
            var userService = CommonServiceFactory.GetService<UserService>();
            float startTime = Time.time;
            while (Time.time < (startTime + 60.0f) /* seconds */ && userService.User.FirstLoginDate == null)
            {
                yield return new WaitForSeconds(1.0f);
            }

            Debug.Log("AdsManager: Finished waiting for FirstLoginDate with " + userService.User.FirstLoginDate);
        }

        /// <summary>
        /// Enables an ad type when the hours since first login exceed its mute hours (or the mute
        /// period was turned off by command) and the inventory holds no NoAds item. Banners are
        /// also never enabled on iPad. Example: 24 mute hours and a first login 10 hours ago give
        /// 10 &gt; 24, which is false, so ads stay off. Without a first login date, both flags keep
        /// their previous values.
        /// </summary>
        private void ParseAdsEnabled(AdType adType)
        {
            var userService = CommonServiceFactory.GetService<UserService>();
            var inventoryService = CommonServiceFactory.GetService<InventoryService>();
            if (userService.User.FirstLoginDate != null)
            {
                var timeSpan = NetworkService.ApproximateServerTime - userService.User.FirstLoginDate.Value;
                var hoursInGame = timeSpan.TotalHours;
                var hasNoAds = inventoryService.Inventory.GetQuantity("NoAds") > 0;

                if (adType == AdType.INTERSTITIAL)
                {
                    _shouldShowInterstitialAds = ((hoursInGame > GetNumHoursToMuteAds(adType) || _disableInterstitialMutePeriod) && !hasNoAds);
                }
                else if (adType == AdType.BANNER)
                {
                    _shouldShowBannerAds = ((!DeviceQualityManager.IsIPad) && ((hoursInGame > GetNumHoursToMuteAds(adType) || _disableBannerMutePeriod) && !hasNoAds));
                }

                // No need to keep an inventory listener around if we don't have ads.
                if (hasNoAds)
                {
                    StartCoroutine(UnregisterInventoryEventHandler());
                }

                // Raised only when at least one flag is true, so turning both ad types off raises
                // nothing here.
                if (_shouldShowBannerAds || _shouldShowInterstitialAds)
                {
                    DomainEvents.Raise(new AdsAvailabilityChangedEvent());
                }
            }
            else
            {
                Debug.LogWarning("Failed to setup ads because firstLoginDate is missing");
            }
        }

        /// <summary>
        /// Ignored while banners are disabled; otherwise LoadBanner initializes the banner or
        /// re-initializes it to the rect.
        /// </summary>
        public void SetBannerScreenRect(Rect rect)
        {
            if (_shouldShowBannerAds)
            {
                LoadBanner(rect);
            }
        }

        /// <summary>
        /// Falls back to ConfigManager when no configurator was assigned, which is null until Start
        /// fetches it. Assigning a configurator re-parses at once if settings are already
        /// available.
        /// </summary>
        public IIncentivizedAdsConfigurator IncentivizedConfigurator
        {
            get { return _incentivizedConfigurator ?? _configManager; }
            set
            {
                _incentivizedConfigurator = value;
                if (_configManager != null && _configManager.HasSettings)
                {
                    ParseEverything();
                }
            }
        }

        private IEnumerator UnregisterInventoryEventHandler()
        {
            //Unregister the inventory event handler during next frame, to make sure we are not unregistering event handler while executing one.
            yield return null;
            DomainEvents.UnregisterDomainEventHandler(_inventoryUpdateHandler);
        }

        /// <summary>
        /// Replaces the default caps of 3 for every context with the current settings.
        /// </summary>
        private void ParseVideoCaps()
        {
            foreach (IncentivizedVideoContext context in Enum.GetValues(typeof(IncentivizedVideoContext)))
            {
                _videoCaps[context] = GetVideoCap(context);
            }
        }

        private void ParseAdMuteHours()
        {
            foreach (AdType adType in _adMuteHoursVariableNames.Keys)
            {
                _adMuteHours[adType] = SetupAdMuteHours(adType);
            }
        }

        /// <summary>
        /// Experiment variables win for a type only when they are loaded and the config does not
        /// select server-side controls for that type; otherwise the config's hour count is used.
        /// Types other than banner and interstitial return 0.
        /// </summary>
        private int SetupAdMuteHours(AdType adType)
        {
            int muteHours = 0;

            if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded && adType == AdType.BANNER && !_configManager.UseWbBannerControls)
            {
                muteHours = CymetecPlatform.Instance.experimentsService.GetVariableValue<int>(_adMuteHoursVariableNames[AdType.BANNER]);
            }
            else if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded && adType == AdType.INTERSTITIAL && !_configManager.UseWbInterstitialControls)
            {
                muteHours = CymetecPlatform.Instance.experimentsService.GetVariableValue<int>(_adMuteHoursVariableNames[AdType.INTERSTITIAL]);
            }
            else
            {
                // Use what we get from TorneVik server by default, if we can't load it from Leanplum,
                // or WB Server control was chosen
                switch (adType)
                {
                    case AdType.BANNER:
                        muteHours = _configManager.NumHoursMutedForBannerAds;
                        break;
                    case AdType.INTERSTITIAL:
                        muteHours = _configManager.NumHoursMutedForInterstitials;
                        break;
                }
            }

            return muteHours;
        }

        private void ParseTurnsToShowInterstitialAds()
        {
            // Experiment source: a context's string such as "3, 6,10" is split on commas and
            // trimmed into [3, 6, 10], and a missing key gives an empty array. If the
            // TurnsToShowAds dictionary itself is missing, every context keeps its previous array.
            if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded &&
                !_configManager.UseWbInterstitialControls)
            {
                var turnsLookup = CymetecPlatform.Instance.experimentsService.GetVariableValue<Dictionary<string, object>>("TurnsToShowAds");
                if (turnsLookup != null)
                {
                    foreach (InterstitialAdContext context in Enum.GetValues(typeof(InterstitialAdContext)))
                    {
                        object adTurnsStringObj = null;
                        turnsLookup.TryGetValue(_turnsToShowInterstitialAdsVariableNames[context], out adTurnsStringObj);
                        try
                        {
                            // A bad number, or a value that is not a string, throws here; the
                            // catch logs a warning and leaves that context's previous array in
                            // place.
                            _turnsToShowInterstitialAds[context] = (adTurnsStringObj != null) ? ((string)adTurnsStringObj).Split(',').Select(n => int.Parse(n.Trim())).ToArray() : new int[0];
                        }
                        catch (Exception)
                        {
                            Logger.Log(LogLevel.Warn, "Failed to parse turns to show ads for context: [" + context + "], turnsString: [" + adTurnsStringObj + "]");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("No TurnsToShowAds variable was found to configure interstitials on game turns");
                }
            }
            else
            {
                // Config source: a null array from ConfigManager, or a context without a case,
                // becomes an empty array, so stored values are never null.
                foreach (InterstitialAdContext context in Enum.GetValues(typeof(InterstitialAdContext)))
                {
                    int[] turnsToShowForContext;
                    switch(context)
                    {
                        case InterstitialAdContext.Dms:
                            turnsToShowForContext = _configManager.TurnsToShowAdsForDms;
                            break;
                        case InterstitialAdContext.FastPlay:
                            turnsToShowForContext = _configManager.TurnsToShowAdsForFastPlay;
                            break;
                        case InterstitialAdContext.Pvp:
                            turnsToShowForContext = _configManager.TurnsToShowAdsForPvp;
                            break;
                        case InterstitialAdContext.RankedPlay:
                            turnsToShowForContext = _configManager.TurnsToShowAdsForRankedPlay;
                            break;
                        case InterstitialAdContext.Tournament:
                            turnsToShowForContext = _configManager.TurnsToShowAdsForTournament;
                            break;
                        default:
                            turnsToShowForContext = null;
                            break;
                    }
                    _turnsToShowInterstitialAds[context] = turnsToShowForContext ?? new int[0];
                }
            }
        }

        /// <summary>
        /// Compares only bonus roll, DMS resurrection and tournament entry. When any server count
        /// differs from its snapshot, all three snapshots and local counts are replaced. Example:
        /// local bonus roll at 2 after two shows with the server still at 0 leaves local at 2; once
        /// the server reports 3, local becomes 3. Scratcher counts are not touched here.
        /// </summary>
        public void RefreshSettings()
        {
            // Update local cache from server settings.
            if ((IncentivizedConfigurator.NumBonusRollVideosUsed != _serverNumVideosUsed[IncentivizedVideoContext.BonusRoll]) ||
                (IncentivizedConfigurator.NumDmsResurrectionVideosUsed != _serverNumVideosUsed[IncentivizedVideoContext.DmsResurrection]) ||
                (IncentivizedConfigurator.NumTournamentEntryVideosUsed != _serverNumVideosUsed[IncentivizedVideoContext.TournamentEntry]))
            {
                _serverNumVideosUsed[IncentivizedVideoContext.BonusRoll] = IncentivizedConfigurator.NumBonusRollVideosUsed;
                _serverNumVideosUsed[IncentivizedVideoContext.DmsResurrection] = IncentivizedConfigurator.NumDmsResurrectionVideosUsed;
                _serverNumVideosUsed[IncentivizedVideoContext.TournamentEntry] = IncentivizedConfigurator.NumTournamentEntryVideosUsed;

                _localNumVideosUsed[IncentivizedVideoContext.BonusRoll] = IncentivizedConfigurator.NumBonusRollVideosUsed;
                _localNumVideosUsed[IncentivizedVideoContext.DmsResurrection] = IncentivizedConfigurator.NumDmsResurrectionVideosUsed;
                _localNumVideosUsed[IncentivizedVideoContext.TournamentEntry] = IncentivizedConfigurator.NumTournamentEntryVideosUsed;
            }
        }

        /// <summary>
        /// Experiment variables supply the cap when loaded and incentivized server controls are
        /// off; otherwise the configurator's maximum is used. Scratcher has no configurator branch,
        /// so it gets 0 there, which IsIncentivizedAdAvailable treats as uncapped.
        /// </summary>
        private int GetVideoCap(IncentivizedVideoContext context)
        {
            int cap = 0;

            if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded && !IncentivizedConfigurator.UseWbIncentivizedControls)
            {
                // Use what we got from Leanplum by default.
                cap = CymetecPlatform.Instance.experimentsService.GetVariableValue<int>(_videoCapVariableNames[context]);
            }
            else
            {
                // Use what we get from TorneVik server by default, if we can't load it from
                // Leanplum, or WB Server control was chosen.
                if (context == IncentivizedVideoContext.BonusRoll)
                {
                    cap = IncentivizedConfigurator.MaxBonusRollVideosUse;
                }
                else if (context == IncentivizedVideoContext.TournamentEntry)
                {
                    cap = IncentivizedConfigurator.MaxTournamentEntryVideosUse;
                }
                else if (context == IncentivizedVideoContext.DmsResurrection)
                {
                    cap = IncentivizedConfigurator.MaxDmsResurrectionVideosUse;
                }
            }

            return cap;
        }

        /// <summary>
        /// Returns false until ConfigManager is known and the first login date is present. It
        /// counts whole days: 1 day 23 hours gives Days = 1, so with a two-day minimum videos stay
        /// hidden unless the mute period was disabled by command.
        /// </summary>
        public bool ShouldShowIncentivizedAds()
        {
            var shouldShow = false;
            if (_configManager != null)
            {

                var minDaysRequired = 0;
                if (CymetecPlatform.Instance.experimentsService.AreVariablesLoaded && !IncentivizedConfigurator.UseWbIncentivizedControls)
                {
                    minDaysRequired = CymetecPlatform.Instance.experimentsService.GetVariableValue<int>(_incentivizedVideoMuteDaysVariableName);
                }
                else
                {
                    minDaysRequired = IncentivizedConfigurator.MinDaysShowIncentivizedAds;
                }
                var userService = CommonServiceFactory.GetService<UserService>();
                if (userService.User.FirstLoginDate != null)
                {
                    var timeSpan = NetworkService.ApproximateServerTime - userService.User.FirstLoginDate.Value;
                    if ((timeSpan.Days >= minDaysRequired) || _disableIncentivizedMutePeriod)
                    {
                        shouldShow = true;
                    }
                }
            }

            return shouldShow;
        }

        /// <summary>
        /// Needs a loaded video, the context under its cap (or caps ignored, or a cap of 0), and
        /// the mute period over. Example: cap 3 with 3 local views gives 3 &lt; 3, which is false.
        /// </summary>
        public bool IsIncentivizedAdAvailable(IncentivizedVideoContext context)
        {
            return _isIncentivizedLoaded && (
              _ignoreCaps ||
              _videoCaps[context] == 0 ||
              (_localNumVideosUsed[context] < _videoCaps[context])) && ShouldShowIncentivizedAds();
        }

        /// <summary>
        /// Attempts closer than the minimum interval to the previous accepted attempt return with
        /// no callback at all. Otherwise an unavailable ad calls onComplete(false) at once. An
        /// available one stores the callback and context, clears the loaded flag and requests the
        /// show.
        /// </summary>
        public void ShowIncentivizedAd(IncentivizedVideoContext context, Action<bool> onComplete = null)
        {
            if (Time.time - _previousShowAttemptTime >= _minIncentivizedShowAttemptIntervalSeconds)
            {
                _previousShowAttemptTime = Time.time;

                if (IsIncentivizedAdAvailable(context))
                {
                    _currentIncentivizedCompletionHandler = onComplete;
                    _showingContext = context;
                    _isIncentivizedLoaded = false;

                    DomainEvents.Raise(new AdsAvailabilityChangedEvent());

                    CymetecPlatform.Instance.AdsManager.ShowIncentivized(IncentivizedZoneId);
                    // Counted when the show is requested, so a failed show still uses one view of
                    // the cap.
                    _localNumVideosUsed[context] += 1;
                }
                else
                {
                    _currentIncentivizedCompletionHandler = null;
                    if (onComplete != null)
                    {
                        onComplete(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only bonus roll and scratcher contexts grant an item: one unit is queued to the server
        /// and a reward popup is shown. The pending callback then receives true for every context.
        /// </summary>
        private void HandleIncentivizedReward()
        {
            if (_showingContext == IncentivizedVideoContext.BonusRoll || _showingContext == IncentivizedVideoContext.Scratcher)
            {
                Logger.Log(LogLevel.Info, "Handling incentivized reward");
                string itemType = _showingContext == IncentivizedVideoContext.BonusRoll ? "BonusRoll" : "UnknownScratcher";
                var request = CommonServiceFactory.GetService<InventoryService>().AdjustInventory(
                    itemType,
                    1,
                    LedgerEntryType.IncentivizedVideoWatched,
                    ReferenceType.Game,
                    null,
                    null,
                    NetworkRequestPriority.Error,
                    false);

                // AdjustInventory can return null; nothing is queued then, but the popup still
                // shows.
                if (request != null)
                {
                    NetworkService.QueueNetworkRequest(request);
                }

                VideoRewardPopupViewmodel.Show(1, itemType, 1);
            }

            if (_currentIncentivizedCompletionHandler != null)
            {
                _currentIncentivizedCompletionHandler(true);
                _currentIncentivizedCompletionHandler = null;
            }
        }

        /// <summary>
        /// Does nothing, and never calls onComplete, when no offer wall is loaded.
        /// </summary>
        public void ShowOfferwall(Action onComplete = null)
        {
            if (_isOfferwallLoaded)
            {
                _currentOfferwallCompletionHandler = onComplete;
                CymetecPlatform.Instance.AdsManager.ShowOfferWall();
                _isOfferwallLoaded = false;

                DomainEvents.Raise(new AdsAvailabilityChangedEvent());
            }
        }

        /// <summary>
        /// When the banner is initialized, any change in position or size beyond float tolerance
        /// re-creates it at the new rect. When it is not, the rect is stored and initialization
        /// requested. Coordinates are truncated to ints, so 10.7 becomes 10.
        /// </summary>
        public void LoadBanner(Rect screenRect)
        {
            if (ShouldShowBannerAds)
            {
                if (_isBannerInitialized)
                {
                    // Ensure we have the right rect if rotation is changed.
                    if (!Mathf.Approximately(_currentBannerScreenRect.x, screenRect.x) ||
                        !Mathf.Approximately(_currentBannerScreenRect.y, screenRect.y) ||
                        !Mathf.Approximately(_currentBannerScreenRect.width, screenRect.width) ||
                        !Mathf.Approximately(_currentBannerScreenRect.height, screenRect.height))
                    {
                        ReinitializeBanners(screenRect);
                    }
                }

                if (!_isBannerInitialized)
                {
                    _currentBannerScreenRect = screenRect;
					InitializeBanner((int)screenRect.xMin, (int)screenRect.yMin, (int)screenRect.width, (int)screenRect.height);
                }
            }
        }

        /// <summary>
        /// Hides a visible banner before re-initializing at the new rect and shows it again
        /// afterwards, leaving _isBannerShowing unchanged.
        /// </summary>
        private void ReinitializeBanners(Rect screenRect)
        {
            bool isBannerShowing = _isBannerShowing;
            if (isBannerShowing)
            {
                CymetecPlatform.Instance.AdsManager.HideBanner();
            }
            _currentBannerScreenRect = screenRect;
            CymetecPlatform.Instance.AdsManager.InitializeBanner((int)screenRect.xMin, (int)screenRect.yMin, (int)screenRect.width, (int)screenRect.height);
            if (isBannerShowing)
            {
                CymetecPlatform.Instance.AdsManager.ShowBanner();
            }
        }

        /// <summary>
        /// Turn numbers are stored 1-based, so zero-indexed turn 2 matches an entry of 3; a context
        /// missing from the map never shows an ad.
        /// </summary>
        public bool ShouldShowInterstitialAd(InterstitialAdContext context, int zeroIndexedTurnNumber)
        {
            int[] contextTurns = null;
            return _turnsToShowInterstitialAds.TryGetValue(context, out contextTurns) && contextTurns.Contains(zeroIndexedTurnNumber + 1);
        }

        /// <summary>
        /// Loads are requested only while interstitials are enabled.
        /// </summary>
        public void LoadInterstitial()
        {
            if (_shouldShowInterstitialAds)
            {
                CymetecPlatform.Instance.AdsManager.LoadInterstitial();
            }
        }

        /// <summary>
        /// Requires both the enabled flag and a loaded ad; otherwise it returns without calling
        /// onComplete.
        /// </summary>
        public void ShowInterstitial(Action onComplete = null)
        {
            if (_shouldShowInterstitialAds && _isInterstitialLoaded)
            {
                _currentInterstitialCompletionHandler = onComplete;
                CymetecPlatform.Instance.AdsManager.ShowInterstitial();
                _isInterstitialLoaded = false;

                DomainEvents.Raise(new AdsAvailabilityChangedEvent());
            }
        }

        /// <summary>
        /// Checks flags in a fixed priority, so a game that is both ranked and a tournament maps to
        /// RankedPlay, and a game matching no flag maps to Pvp.
        /// </summary>
        public InterstitialAdContext GetInterstitialAdContextFromGame(Game game)
        {
            if (game.IsDms)
            {
                return InterstitialAdContext.Dms;
            }

            if (game.IsRanked)
            {
                return InterstitialAdContext.RankedPlay;
            }

            if (game.IsTournament)
            {
                return InterstitialAdContext.Tournament;
            }

            if (game.IsFastPlay)
            {
                return InterstitialAdContext.FastPlay;
            }

            return InterstitialAdContext.Pvp;
        }

        /// <summary>
        /// Returns 0 for types without parsed hours, such as incentivized, and for every type
        /// before ParseAdMuteHours has run.
        /// </summary>
        public int GetNumHoursToMuteAds(AdType adType)
        {
            int numHoursToMute = 0;
            _adMuteHours.TryGetValue(adType, out numHoursToMute);
            return numHoursToMute;
        }

        /// <summary>
        /// Raises a confirm alert whose accept action runs the real reward path with the current
        /// _showingContext; declining does nothing here.
        /// </summary>
        private void SimulateWatchAndReward()
        {
            var alertEvent = new AlertEvent();
            alertEvent.Title = "VIDEO";
            alertEvent.Message = "Pretend this is an incentivized video since we're in the editor!";
            alertEvent.ActionLabel = "Simulate Reward";
            alertEvent.DeclineLabel = "Simulate Failure";
            alertEvent.OnAccept = delegate ()
            {
                HandleIncentivizedReward();
            };
            alertEvent.IsConfirm = true;

            DomainEvents.Raise(alertEvent);
        }

        /// <summary>
        /// Builds one line per context with its cap and local watched count and shows them in an
        /// alert.
        /// </summary>
        [CommandHandlerAttribute(Name = "videocaps", Description = "Show the current state of incentivized video caps")]
        public void ShowVideoCaps()
        {
            string caps = string.Empty;

            foreach (IncentivizedVideoContext context in Enum.GetValues(typeof(IncentivizedVideoContext)))
            {
                caps += string.Format("{0} Max:{1:n0} Watched:{2:n0}\n", context, _videoCaps[context], _localNumVideosUsed[context]);
            }

            var alertEvent = new AlertEvent();
            alertEvent.Title = "Video Caps";
            alertEvent.Message = caps;
            DomainEvents.Raise(alertEvent);
        }

        /// <summary>
        /// Downloads settings, then syncs only the watched counts; caps change on the next
        /// ParseEverything.
        /// </summary>
        [CommandHandlerAttribute(Name = "refreshvideocaps", Description = "Force refresh all server-driven values for video capping")]
        public void ForceRefreshCaps()
        {
            Debug.Log("Refreshing, please wait...");
            ConfigManager configManager = CommonServiceFactory.GetService<ConfigManager>();
            configManager.DownloadSettings(delegate()
            {
                RefreshSettings();
                Debug.Log("Ad cap settings refreshed");
            });
        }

        /// <summary>
        /// Stays on for the rest of the session; nothing in this class turns it off.
        /// </summary>
        [CommandHandlerAttribute(Name = "ignorevideocaps", Description = "Don't enforce any video caps, regardless of Leanplum and server settings")]
        public void IgnoreCaps()
        {
            _ignoreCaps = true;
        }

        /// <summary>
        /// The check is case-sensitive against the lower-case names, while Enum.Parse ignores case,
        /// so "banner" passes and maps to BANNER but "Banner" is rejected. Re-parsing afterwards
        /// applies the change to the enabled flags at once.
        /// </summary>
        [CommandHandlerAttribute(Name = "unmute", Description = "Disable mute period for specified ad type")]
        public void Unmute([Autocomplete(typeof(AdsManager), "UnmuteAutoComplete")] string adType)
        {
            if (Array.IndexOf(_adMuteTypeNames, adType) < 0)
            {
                Debug.Log("Invalid adType - ignoring");
                return;
            }

            AdType type = (AdType)Enum.Parse(typeof(AdType), adType, true);
            switch (type)
            {
                case AdType.BANNER:
                    _disableBannerMutePeriod = true;
                    Debug.Log("Disabled banner mute period");
                    break;

                case AdType.INTERSTITIAL:
                    _disableInterstitialMutePeriod = true;
                    Debug.Log("Disabled interstitial mute period");
                    break;

                case AdType.INCENTIVIZED:
                    _disableIncentivizedMutePeriod = true;
                    Debug.Log("Disabled incentivized mute period");
                    break;
            }

            ParseEverything();
        }

        /// <summary>
        /// Supplies the same names that the check in Unmute accepts.
        /// </summary>
        public static IEnumerable<string> UnmuteAutoComplete()
        {
            return _adMuteTypeNames;
        }
    }
}
