/*
 * Acts as a single Unity component in front of the game's analytics, attribution, experiments,
 * help desk, ads, error reporting, notification and Android permission services. Awake loads the
 * SDK config and finds or creates the helper components. When an app key is present, it runs
 * InternalInitialize, which passes the analytics device token to the other services, starts
 * coroutines that wait for the advertising ID and native readiness, and raises the static
 * init-complete event. Most public Track and SetProfile methods forward the same data to several
 * services in turn, and their Dictionary overloads are flattened into alternating key/value
 * arrays. Native deep links and notification payloads are held in pending fields until the game
 * subscribes and calls the matching SetReady method.
 */
using UnityEngine;
using AOT;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cymetec_SimpleJSON;
using MATSDK;

#pragma warning disable 168

namespace Cymetec
{
    /// <summary>
    /// Meant to live on one persistent GameObject. Awake stores itself as the static instance, and
    /// Instance finds or creates one on demand, so callers can reach it whether or not the scene
    /// object has woken yet.
    /// </summary>
    public class CymetecPlatform : MonoBehaviour
    {
        #region Unity Calls

        /// <summary>
        /// Loaded from resources in Awake. It stays null when no config asset exists, and then none
        /// of the managers below are created.
        /// </summary>
        private CymetecPlatformConfig sdkConfig;
        /// <summary>
        /// Created in Awake on its own GameObject marked DontDestroyOnLoad, so it survives scene
        /// loads separately from this object.
        /// </summary>
        private AdsManager adsManager;
        /// <summary>
        /// Filled in Awake from a sibling component, or by Instance, which also adds the component
        /// when it is missing.
        /// </summary>
        private BackgroundWork backgroundWork;
        /// <summary>
        /// Latest non-empty native push token from HandleNativePushTokenReceived, or whatever was
        /// assigned through PushToken. It is null until then.
        /// </summary>
        private string pushToken = null;

        // External Services
        private static CymetecPlatform instance;
        /// <summary>
        /// Found on this object, elsewhere in the scene, or added in Awake. It receives the device
        /// token and mirrors most tracking and profile calls for marketing.
        /// </summary>
        public ExperimentService experimentsService;

        /// <summary>
        /// Instance component that receives permission results in the OnPermission callbacks.
        /// Requests and checks go through static members of the same type instead.
        /// </summary>
        AndroidManifestPermission androidManifestPermission;

        /// <summary>
        /// True when the config carries a non-empty LeanplumAppId. It is set each time
        /// InternalInitialize passes validation.
        /// </summary>
        private bool isLeanplumActive = false;

        // Used because MarketingCloudService doesn't get triggered until after OnVariablesLoaded fires @THSTP-1638
        private bool firedVariablesLoaded = false;
        /// <summary>
        /// Set only when the content-downloaded relay reaches a subscriber, so
        /// DeferredFireExperimentEvents does not raise the event a second time.
        /// </summary>
        private bool firedContentDownloaded = false;

        private HelpManager helpManager = null;
        /// <summary>
        /// Last remote notification payload that arrived while nobody listened. A newer payload
        /// overwrites it, and SetReadyForRemoteNotificationData delivers and clears it.
        /// </summary>
        private Dictionary<string, object> pendingRemoteNotificationData = null;
        /// <summary>
        /// Same holding rule as the remote payload, for local notification opens.
        /// </summary>
        private Dictionary<string, object> pendingLocalNotificationData = null;
        /// <summary>
        /// Same holding rule, for payloads that were received rather than opened.
        /// </summary>
        private Dictionary<string, object> pendingNotificationReceivedData = null;

        /// <summary>
        /// Receives the device token, breadcrumbs, exceptions and user data. It is created in Awake
        /// only when a config loaded.
        /// </summary>
        private ErrorReporterManager errorReporterManager;
        /// <summary>
        /// Both this and the performance manager are added in Awake but initialized only from
        /// RemoteConfigLoadedCallback, after remote configuration has loaded.
        /// </summary>
        private HeartbeatManager heartbeatManager;
        private PerformanceReportingManager performanceReportingManager;

        // Game Logic
        public const string totalPaymentsPrefKey = "CymetecProfile.P";
        /// <summary>
        /// Player level stored as a string, read and written through PersistedPlayerLevel and
        /// replaced by TrackLevelUp.
        /// </summary>
        private const string playerLevelPrefKey = "CymetecProfile.Level";
        private const string emailPrefKey = "CymetecProfile.Email";
        private const string firstNamePrefKey = "CymetecProfile.FirstName";
        /// <summary>
        /// Written by SetProfileUserId and read by UserId.
        /// </summary>
        public const string userIdPrefKey = "CymetecProfile.UserId";
        private const string usernamePrefKey = "CymetecProfile.Username";

        /// <summary>
        /// Loaded once during InternalInitialize. Its completion callback starts heartbeat and
        /// performance reporting.
        /// </summary>
        private SPRemoteConfig remoteConfig;

        void Awake()
        {
            // Stored first, so Instance returns this object even when the config check below
            // returns early.
            instance = this;
 
            // Instance may already have set this when it built the object, so the lookup happens
            // only while the field is still empty.
            if(backgroundWork == null) 
            {
                backgroundWork = GetComponent<BackgroundWork>();
            }

            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.Awake");
            
            // Returns null when no config asset exists. Every manager below and the whole
            // initialization depend on it.
            sdkConfig = CymetecPlatformConfig.LoadFromResources();                            
            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.Awake - SDK config loaded");
            
            if(sdkConfig == null)
            {
                Debug.LogError("CymetecPlatform has not been configured. Please choose Window/Cymetec/Config Editor and paste your configuration string into the config window before attempting to use Cymetec services.");
                // Returning here leaves helpManager, errorReporterManager, adsManager and every
                // helper component field unset, so later calls that use them have nothing to work
                // with.
                return;
            }

            helpManager = new HelpManager(this, sdkConfig);
            errorReporterManager = new ErrorReporterManager(sdkConfig);
            // Gets its own root GameObject, so DontDestroyOnLoad keeps it across scenes no matter
            // where this component sits.
            adsManager = (new GameObject("AdsManager", typeof(AdsManager))).GetComponent<AdsManager>();
            DontDestroyOnLoad(adsManager);

            // Prefers a component on this object, then any in the scene, and only adds one as a
            // last resort, so a service set up in the scene is reused.
            experimentsService = GetComponent<ExperimentService>();
            if(experimentsService == null)
            {
                experimentsService = FindObjectOfType<ExperimentService>();

                if (experimentsService == null)
                {
                    experimentsService = gameObject.AddComponent<ExperimentService>();
                }                
            }

            // Each helper below is reused when already attached and added otherwise, so repeated
            // Awake calls do not stack duplicates on this object.
            remoteConfig = GetComponent<SPRemoteConfig>();
            if (remoteConfig == null)
            {
                remoteConfig = gameObject.AddComponent<SPRemoteConfig>();
            }

            heartbeatManager = GetComponent<HeartbeatManager>();
            if (heartbeatManager == null)
            {
                heartbeatManager = gameObject.AddComponent<HeartbeatManager>();
            }

            performanceReportingManager = GetComponent<PerformanceReportingManager>();
            if (performanceReportingManager == null)
            {
                performanceReportingManager = gameObject.AddComponent<PerformanceReportingManager>();
            }

            androidManifestPermission = GetComponent<AndroidManifestPermission>();
            if (androidManifestPermission == null)
            {
                androidManifestPermission = gameObject.AddComponent<AndroidManifestPermission>();
            }
            
            // An empty app key skips initialization. The game can still call Initialize later,
            // which validates the config again.
            if (!string.IsNullOrEmpty(sdkConfig.AppKey))
            {
                InternalInitialize(sdkConfig.AppKey);
            }
            else
            {
                SPLogger.LogError("The Cymetec platform has not been configured. Please use the Cymetec menu in the editor to configure it. Cymetec integrations will not work until that's done.");
            }

        }

        void Start()
        {

        }

        #endregion

        public BackgroundWork BackgroundWork
        {
            get { return backgroundWork; }
        }

        /// <summary>
        /// Returns null when no level was ever stored. The setter saves PlayerPrefs at once, unlike
        /// the other pref writes in this class.
        /// </summary>
        public string PersistedPlayerLevel
        {
            get { return PlayerPrefs.GetString(playerLevelPrefKey, null); }
            set
            {
                PlayerPrefs.SetString(playerLevelPrefKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Each of these returns null if its setter or tracking call has never stored a value.
        /// </summary>
        public string UserEmail { get { return PlayerPrefs.GetString(emailPrefKey, null); } }
        public string UserId { get { return PlayerPrefs.GetString(userIdPrefKey, null); } }
        public string UserName { get { return PlayerPrefs.GetString(usernamePrefKey, null); } }

        /// <summary>
        /// Empty until the analytics service delivers a token through OnDeviceTokenReceived.
        /// </summary>
        public string DeviceToken { get { return deviceToken; } }
        public string NonMobileBundleId { get { return sdkConfig.nonMobileBundleId; } }

        /// <summary>
        /// Lazy accessor that finds an existing component or builds a new GameObject carrying
        /// CymetecPlatform and BackgroundWork. The setup below runs only when the static field was
        /// null, and it also makes sure the tracker GameObject exists.
        /// </summary>
        public static CymetecPlatform Instance
        {
            get
            {
                // To ensure instance is always valid, including during OnDestroy.
                // Not 100% happy with this. But alternative would be to have Awake() destroy
                // itself if another CymetecPlatform already exists. But Unity only calls
                // OnDestroy on objects that have also received either Awake or Start.
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(CymetecPlatform)) as CymetecPlatform;

                    if(instance == null)
                    {
                        // DontDestroyOnLoad is only valid while playing, so access from edit mode
                        // creates the object without it.
                        instance = new GameObject("CymetecPlatform", typeof(CymetecPlatform), typeof(BackgroundWork)).GetComponent<CymetecPlatform>();

                        if(Application.isPlaying)
                        {
                            DontDestroyOnLoad(instance.gameObject);
                        }
                    }

                    // Runs for both found and created instances, so backgroundWork is set even
                    // when Instance is read before Awake has run.
                    instance.backgroundWork = instance.GetComponent<BackgroundWork>();
                    if(instance.backgroundWork == null)
                    {
                        instance.backgroundWork = instance.gameObject.AddComponent<BackgroundWork>();
                    }

                    // Looked up by name, so a scene object already called MobileAppTracker is
                    // reused instead of a second one being created with MATBinding and
                    // MATDelegate.
                    GameObject marketingObject = GameObject.Find("MobileAppTracker");

                    if(marketingObject == null)
                    {
                        marketingObject = new GameObject("MobileAppTracker",typeof(MATBinding), typeof(MATDelegate));
                        if(Application.isPlaying)
                        {
                            DontDestroyOnLoad(marketingObject);
                        }
                    }
                }

                return instance;
            }
        }

        public CymetecPlatformConfig SDKConfig { get { return sdkConfig; } }

        public delegate void CymetecSDKInitComplete();
        /// <summary>
        /// Static, so handlers registered before any instance exists are kept. InternalInitialize
        /// raises it at its end, and handlers added after that point are not called for that run.
        /// </summary>
        private static CymetecSDKInitComplete cymetecSDKInitComplete;

        public static event CymetecSDKInitComplete OnCymetecSDKInitComplete
        {
            add { cymetecSDKInitComplete += value; }
            remove { cymetecSDKInitComplete -= value; }
        }

        /// <summary>
        /// Raised by HandleNativeOpenUrl, or by SetReadyForDeepLinks for links that were queued.
        /// The URI is null when the native string failed to parse.
        /// </summary>
        public event Action<Uri> OnDeepLinkRequested;
        public event Action<int> OnHelpNotificationCountReceived;
        /// <summary>
        /// The three notification events are raised by the HandleNative methods, or by
        /// SetReadyForRemoteNotificationData when a payload had to wait.
        /// </summary>
        public event Action<Dictionary<string, object>> OnRemoteNotificationDataReceived;
        public event Action<Dictionary<string, object>> OnLocalNotificationDataReceived;
        public event Action<Dictionary<string, object>> OnNotificationReceived;
        /// <summary>
        /// Raised only for non-empty tokens.
        /// </summary>
        public event Action<string> OnPushTokenReceived;

        /// <summary>
        /// Relayed from experimentsService in InternalInitialize. DeferredFireExperimentEvents
        /// replays them when the service finished before any game handler listened.
        /// </summary>
        public event Action OnVariablesLoaded;
        public event Action OnContentDownloaded;

        private bool googlePlayLimitedAdTracking = false;
        /// <summary>
        /// Set near the end of InternalInitialize. StartupComplete refuses to run until it is true.
        /// </summary>
        private bool internalInitComplete = false;
        /// <summary>
        /// Last count parsed by didReceiveNotificationCount. It stays zero until one arrives.
        /// </summary>
        public int HelpShiftNotificationCount { get; private set; }

        private string deviceToken = string.Empty;

        /// <summary>
        /// Holds deep links that arrive before any handler exists. SetReadyForDeepLinks sets it to
        /// null, after which links with no handler are dropped.
        /// </summary>
        private List<Uri> pendingDeepLinkRequests = new List<Uri>();

        public static Func<bool> AppIsInstalled { get; set; }


        /// <summary>
        /// Stays empty until CheckForGooglAdInfo gets a non-empty value from native code. That
        /// value may be the literal "none" when retrieval failed.
        /// </summary>
        private string googlePlayAdId = string.Empty;
        public string GooglePlayAdId { get { return googlePlayAdId; } }
        public bool GooglePlayLimitedAdTracking { get { return googlePlayLimitedAdTracking; } }

        public void UninstallAnalytics()
        {
            AnalyticsService.Instance.Uninstall();
        }

        /// <summary>
        /// Passed to LoadRemoteConfiguration, so heartbeat and performance reporting start only
        /// once remote configuration is ready and can read their settings from it.
        /// </summary>
        private void RemoteConfigLoadedCallback()
        {
            heartbeatManager.Init(remoteConfig);
            performanceReportingManager.Init(remoteConfig);
        }

        /// <summary>
        /// Connects the services in a fixed order: the token handler, the analytics instance, help,
        /// remote config, advertising-ID polling, native messaging registration, deferred native
        /// setup and experiment events. Only then are the init-complete flag and event set.
        /// </summary>
        private void InternalInitialize(string appConfigKey)
        {
            // This check also guards the public Initialize path, where Awake may have returned
            // early without a config.
            if (sdkConfig == null || !sdkConfig.IsValid)
            {
                SPLogger.LogError("Error parsing CymetecPlatform Config Key - please use the Cymetec menu in the editor to properly configure the Cymetec platform");
                return;
            }

            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.InternalInitialize started");

            isLeanplumActive = !string.IsNullOrEmpty(sdkConfig.LeanplumAppId);
            // The build type stays Debug unless the config is in production mode. The chosen type
            // is logged and handed to AnalyticsService.
            var currentPlatform = AnalyticsBuildType.Debug;

            if (sdkConfig.ProductionMode)
            {
                currentPlatform = AnalyticsBuildType.Production;
            }

            Debug.Log("Cymetec SDK is in buildType = [" + currentPlatform + "]");
            AnalyticsService.ApiKey = sdkConfig.TitanKey;
            AnalyticsService.BuildType = currentPlatform;
            // Attached before the service is instantiated, so the handler is in place from the
            // start. Each token is stored for DeviceToken and AttributeInstall and passed to error
            // reporting, experiments and help.
            AnalyticsService.OnDeviceTokenReceived += (token) =>
            {
                SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.InternalInitialize - device token received");
                deviceToken = token;
                errorReporterManager.SetTitanToken(token);
                experimentsService.SetTitanToken(token);
                helpManager.SetDeviceToken(token);
            };

            AnalyticsService.Instantiate(gameObject);

            helpManager.Initialize();

            remoteConfig.LoadRemoteConfiguration(false, new SPRemoteConfig.ConfigLoadedCallback(RemoteConfigLoadedCallback));

            // Runs alongside the rest of this method. Attribution is only set up once this
            // coroutine has obtained an advertising ID.
            StartCoroutine(CheckForGooglAdInfo());

            // Asks the native activity whether ADM is available and registers with it if so.
            // SetupDeferred repeats the check to choose which native listener to mark ready.
            using (AndroidJavaClass cls = new AndroidJavaClass("com.cymetec.unity.CymetecUnityActivity"))
            {
                if (cls.CallStatic<bool>("isAdmAvailable"))
                {
                    cls.CallStatic("registerWithAdm");
                }
            }

            // Deferred by a frame, so native setup does not run in the same frame as the work
            // above.
            StartCoroutine(SetupDeferred());

            // The flag is set only when a subscriber actually received the event. An event raised
            // with no listeners therefore stays eligible for replay by
            // DeferredFireExperimentEvents.
            experimentsService.OnVariablesLoaded += () =>
            {
                if(OnVariablesLoaded != null)
                {
                    firedVariablesLoaded = true;
                    OnVariablesLoaded();
                }
                
            };

            experimentsService.OnContentDownloaded += () =>
            {
                if(OnContentDownloaded != null)
                {
                    firedContentDownloaded = true;
                    OnContentDownloaded();
                }
                
            };

            // The relay handlers are attached before Init, so events raised during Init are
            // relayed. The coroutine then catches events that fired while no game handler existed.
            experimentsService.Init(sdkConfig, sdkConfig.ProductionMode);
            StartCoroutine(DeferredFireExperimentEvents());

            // Signals native services that the platform is ready, then asks for crash reports that
            // were stored natively.
            NativeServices.Instance.NotifyCymetecPlatformReady();

            NativeServices.Instance.GetStashedHockeyAppCrashes();
            
            // The flag is set before the event is raised, so an init-complete handler can already
            // call StartupComplete successfully.
            internalInitComplete = true;
            if (cymetecSDKInitComplete != null)
            {
                cymetecSDKInitComplete();
            }
            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.InternalInitialize done");
        }

        /// <summary>
        /// Polls the native support class every two seconds until it returns a non-empty
        /// advertising ID, then stores the ID together with the limited-ad-tracking flag read in
        /// the same pass, and starts install attribution. A value of "none" ends the loop like any
        /// other non-empty string, but first tracks a gaid_failure event carrying the native
        /// failure reason.
        /// </summary>
        IEnumerator CheckForGooglAdInfo()
        {
            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.CheckForGooglAdInfo started");
            while (string.IsNullOrEmpty(googlePlayAdId))
            {
                using (AndroidJavaClass cls = new AndroidJavaClass("com.cymetec.unity.UnitySupport"))
                {
                    // Both values are read on every pass, but the tracking flag is stored only
                    // from the pass that also returns an ID.
                    string gaid = cls.CallStatic<string>("getGAID");
                    bool lat = cls.CallStatic<bool>("getLATEnabled");

                    if (string.IsNullOrEmpty(gaid))
                    {
                        SPLogger.Log("CymetecPlatform.CheckForGooglAdInfo - GAID not available, waiting 2 seconds before retry");
                        yield return new WaitForSeconds(2f);
                        // continue skips the assignment below, so the while condition is checked
                        // again after the wait.
                        continue;
                    }

                    googlePlayAdId = gaid;
                    googlePlayLimitedAdTracking = lat;

                    SPLogger.LogWarning("CymetecPlatform.CheckForGooglAdInfo - GAID value retrieved from native: " + googlePlayAdId);

                    // For example, a native result of "none" with reason text R sends gaid_failure
                    // with extras ["reason", R], and attribution still proceeds with "none" as the
                    // stored ID.
                    if ("none" == googlePlayAdId)
                    {
                        string gaidFailureReason = cls.CallStatic<string>("getGaidFailureReason");                   

                        AnalyticsService.Instance.TrackEvent(
                            AnalyticsEventType.Custom,
                            "gaid_failure",
                            AnalyticsEventPriority.Medium,
                            new object[] { "reason", gaidFailureReason }
                        );

                        SPLogger.LogWarning("CymetecPlatform.CheckForGooglAdInfo - GAID retrieval failed, gaid_failure tracked Titan with reason: " + gaidFailureReason);
                    }
                }
            }

            // Reached only after the loop ends, so attribution never starts before an advertising
            // ID string exists.
            AttributeInstall();

            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.CheckForGooglAdInfo complete");
        }

        /// <summary>
        /// Starts attribution with the config's attribution settings and the analytics device
        /// token. If no token has arrived yet, initialization waits for the token event. The
        /// install itself is tracked immediately in both cases.
        /// </summary>
        private void AttributeInstall()
        {

            if (string.IsNullOrEmpty(deviceToken))
            {
                /* 
                 * if deviceToken is null or empty, configure AttributionWrapper 
                 * and wait for deviceToken to initialize Attribution
                */
                SPLogger.Log("CymetecPlatform.AttributeInstall - GAID ready, but waiting for device token");

                // This handler is never detached, so every later token event runs attribution
                // initialization again with the new token.
                AnalyticsService.OnDeviceTokenReceived += (token) =>
                {
                    SPLogger.Log("CymetecPlatform.AttributeInstall - GAID & titan device token ready. Initialize attribution [1]");
                    AttributionWrapper.Instance.Initialize(sdkConfig.AttributionConfig, sdkConfig.combinedMATUserIdDeviceToken);
                    AttributionWrapper.Instance.SetTitanDeviceToken(token);
                };
            }
            else
            {
                /* 
                 * if deviceToken is present, we can safely initialize Attribution immediately 
                */
                SPLogger.Log("CymetecPlatform.AttributeInstall - GAID & titan device token ready. Initialize attribution [2]");
                AttributionWrapper.Instance.Initialize(sdkConfig.AttributionConfig, sdkConfig.combinedMATUserIdDeviceToken);
                AttributionWrapper.Instance.SetTitanDeviceToken(deviceToken);
            }

            // Runs right away, even while attribution is still waiting for the token.
            AnalyticsService.Instance.TrackInstall();
        }

        /// <summary>
        /// Waits one frame, sends the current device token to experiments again, waits another
        /// frame, and then raises the loaded and downloaded events that the service reached but no
        /// game handler received.
        /// </summary>
        IEnumerator DeferredFireExperimentEvents()
        {
            if (deviceToken == null)
            {
                yield break;
            }

            // The two single-frame yields give game code that starts in the same frame a chance to
            // subscribe before the replay.
            yield return null;

            experimentsService.SetTitanToken(deviceToken);          

            yield return null;

            // If the relay already delivered the event to a subscriber, the flag blocks a second
            // delivery here. If there is still no subscriber, nothing is raised.
            if (experimentsService.AreVariablesLoaded && !firedVariablesLoaded)
            {
                if(OnVariablesLoaded != null)
                {
                    OnVariablesLoaded();
                }
            }

            if (experimentsService.IsContentDownloaded && !firedContentDownloaded)
            {
                if(OnContentDownloaded != null)
                {
                    OnContentDownloaded();
                }
            }
        }

        /// <summary>
        /// Public entry point for initialization when Awake found no app key. It runs the same
        /// validation and setup as Awake.
        /// </summary>
        public void Initialize(string appConfigKey)
        {
            InternalInitialize(appConfigKey);
        }

        #region Mobile App Tracker

        /// <summary>
        /// Handles a failed device token request. Attribution is given an empty token, a warning is
        /// logged without the error text, and a milestone marks the failure.
        /// </summary>
        public void TitanDeviceTokenFailed(string errorMsg)
        {
            SPLogger.LogWarning("Cymetecplatform - Titan device_token error");
            AttributionWrapper.Instance.SetTitanDeviceToken(string.Empty);
            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.InternalInitialize - device token failed");
        }

        #endregion

        /// <summary>
        /// Records frameCount and realtimeSinceStartup when the game reports it has finished
        /// loading, for example 240 and 6.3 seconds, as a startup_complete event that also goes to
        /// experiments. If initialization has not finished, it logs an error and sends nothing.
        /// </summary>
        public void StartupComplete()
        {
            if (!internalInitComplete)
            {
                SPLogger.LogError("Cymetec SDK initialization has not completed - please call this after your game has completely loaded");
                return;
            }

            var extras = new Dictionary<string, object>();
            extras.Add("frameCount", Time.frameCount);
            extras.Add("timeSinceStartup", Time.realtimeSinceStartup);

            TrackCustomEvent("startup_complete", extras, true);
        }

        /// <summary>
        /// Uses the persisted level string as the level, which is null if no level was ever stored.
        /// </summary>
        public void TrackAppOpen(params object[] extras)
        {
            AnalyticsService.Instance.TrackAppOpen(PersistedPlayerLevel, extras);
        }

        /// <summary>
        /// Every Dictionary overload in this class converts extras with Flatten, so a null
        /// dictionary cannot be passed.
        /// </summary>
        public void TrackAppOpen(Dictionary<string, object> extras)
        {
            TrackAppOpen(Flatten(extras));
        }

        [System.Obsolete("Use the overload that takes string level instead", false)]
        public void TrackAppOpen(int level, params object[] extras)
        {
            // The int-level overloads pass the level straight to analytics and neither read nor
            // change the persisted level.
            AnalyticsService.Instance.TrackAppOpen(level, extras);
        }

        [System.Obsolete("Use the overload that takes string level instead", false)]
        public void TrackAppOpen(int level, Dictionary<string, object> extras)
        {
            TrackAppOpen(level, Flatten(extras));
        }

        public void TrackAppOpen(string level, params object[] extras)
        {
            AnalyticsService.Instance.TrackAppOpen(level, extras);
        }

        public void TrackAppOpen(string level, Dictionary<string, object> extras)
        {
            TrackAppOpen(level, Flatten(extras));
        }

        /// <summary>
        /// Analytics receives every step. Attribution and experiments are told only when
        /// fteComplete is true, and extras never reach experiments.
        /// </summary>
        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration, params object[] extras)
        {
            AnalyticsService.Instance.TrackFirstTimeExperienceFlow(step, fteComplete, skipped, duration, extras);

            if (fteComplete)
            {                
                AttributionWrapper.Instance.TrackTutorialComplete();
                experimentsService.TrackFteFlow(step, fteComplete, skipped, duration);
            }
        }

        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration, Dictionary<string, object> extras)
        {
            TrackFteFlow(step, fteComplete, skipped, duration, Flatten(extras));
        }

        /// <summary>
        /// Rejects null or empty types with a warning. No analytics event is sent here, only
        /// attribution and experiments.
        /// </summary>
        public void TrackLogin(string loginType)
        {
            if (string.IsNullOrEmpty(loginType))
            {
                SPLogger.LogWarning("Login Type can not be null or empty");
                return;
            }

            AttributionWrapper.Instance.TrackLogin(loginType);
            experimentsService.TrackLogin(loginType);
        }

        public void TrackGameTransaction(string transactionType, string transactionDescription, string transactionId, string itemId, int quanity, params object[] extras)
        {
            // Builds one sys.game_transaction event by appending the named fields after extras
            // with ConcatParameters. The quanity argument is sent under the key "quantity".
            AnalyticsService.Instance.TrackEvent(AnalyticsEventType.Game, "sys.game_transaction", AnalyticsEventPriority.Medium, AnalyticsService.ConcatParameters(extras, "transactionType", transactionType, "transactionDescription", transactionDescription, "transactionId", transactionId, "itemId", itemId, "quantity", quanity));
        }

        [System.Obsolete("Use the overload that takes transactionId instead", false)]
        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, params object[] extras)
        {
            AnalyticsService.Instance.TrackGameTransaction(transactionType, context, ledgerId, memo, itemIds, itemCategoryIds, itemBalances, itemBalanceChanges, extras);
        }

        [System.Obsolete("Use the overload that takes transactionId instead", false)]
        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, Dictionary<string, object> extras)
        {
            TrackGameTransaction(transactionType, context, ledgerId, memo, itemIds, itemCategoryIds, itemBalances, itemBalanceChanges, Flatten(extras));
        }

        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyType, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, params object[] extras)
        {
            // Analytics records every attempt, successful or not. Only a successful payment
            // updates the stored total and reaches attribution and experiments.
            AnalyticsService.Instance.TrackPayment(success, error, amountLocal, amountUs, localCurrencyType, special, specialId, storeSku, gameSku, paymentId, context, extras);

            if (success)
            {
                // Adds amountUs to the stored total. For example, a stored 499 plus a new amountUs
                // of 199 stores 698. Zero or negative amounts leave the total unchanged.
                if (amountUs > 0)
                {
                    int totalUsd = 0;
                    if (PlayerPrefs.HasKey(totalPaymentsPrefKey))
                    {
                        totalUsd = PlayerPrefs.GetInt(totalPaymentsPrefKey);
                    }

                    totalUsd += amountUs;
                    PlayerPrefs.SetInt(totalPaymentsPrefKey, totalUsd);
                }

                // The special argument, not localCurrencyType, becomes the first argument to
                // TrackIap, with null turned into an empty string.
                var currency = special != null ? special : string.Empty;                
                string currencyType = null;
                int amount = 0;

                // Falls back to the US amount only when no local amount is given. For example,
                // amountLocal 0 with amountUs 299 reports 299 in "USD", while amountLocal 350
                // reports 350 in localCurrencyType.
                if (amountLocal <= 0 && amountUs > 0)
                {
                    currencyType = "USD";
                    amount = amountUs;
                }
                else
                {
                    currencyType = localCurrencyType;
                    amount = amountLocal;
                }

                AttributionWrapper.Instance.TrackIap(currency, storeSku, amount, currencyType);
                experimentsService.TrackPayment(success, error, amountLocal, amountUs, localCurrencyType, special, specialId, storeSku, gameSku, paymentId, context);
            }
        }

        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyType, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, Dictionary<string, object> extras)
        {
            TrackPayment(success, error, amountLocal, amountUs, localCurrencyType, special, specialId, storeSku, gameSku, paymentId, context, Flatten(extras));
        }

        public void TrackLevelUp(string level, params object[] extras)
        {
            // Null or empty levels are rejected with a warning before anything is tracked.
            if (string.IsNullOrEmpty(level))
            {
                SPLogger.LogWarning("Level can not be null or empty");
                return;
            }

            // Analytics and attribution both receive the old persisted level and the new one
            // before the new level is stored. For example, with "4" stored, TrackLevelUp("5")
            // reports 4 to 5 and then persists "5".
            AnalyticsService.Instance.TrackLevelUp(PersistedPlayerLevel, level, extras);
            AttributionWrapper.Instance.TrackLevelUp(PersistedPlayerLevel, level);

            PersistedPlayerLevel = level;

            experimentsService.TrackLevelUp(level);
        }

        public void TrackLevelUp(string level, Dictionary<string, object> extras)
        {
            TrackLevelUp(level, Flatten(extras));
        }

        public void TrackRegistration(string email, string registrationType, string error, bool isNew, params object[] extras)
        {
            // Analytics receives every registration attempt, including failed ones.
            AnalyticsService.Instance.TrackRegistration(email, registrationType, error, isNew, extras);

            // only track successful account registrations
            if (string.IsNullOrEmpty(error))
            {
                // Stored even when email is empty, while attribution only receives a non-empty
                // email.
                PlayerPrefs.SetString(emailPrefKey, email);
                AttributionWrapper.Instance.TrackNewAccountCreated();

                if (!string.IsNullOrEmpty(email))
                {
                    AttributionWrapper.Instance.SetUserEmail(email);
                }


                experimentsService.TrackRegistration(email, registrationType, error, isNew);
            }
        }

        public void TrackRegistration(string email, string registrationType, string error, bool isNew, Dictionary<string, object> extras)
        {
            TrackRegistration(email, registrationType, error, isNew, Flatten(extras));
        }

        public void TrackViral(string viralType, params object[] extras)
        {
            // Analytics and experiments receive every viral type. Attribution gets an invite event
            // only for "Facebook" or "SMS", matched case-insensitively, so "sms" also counts.
            AnalyticsService.Instance.TrackViral(viralType, extras);

            if (string.Compare("Facebook", viralType, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                AttributionWrapper.Instance.TrackSentFacebookInvite();
            }
            else if (string.Compare("SMS", viralType, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                AttributionWrapper.Instance.TrackSentSmsInvite();
            }


            experimentsService.TrackViral(viralType, extras);
        }

        public void TrackViral(string viralType, Dictionary<string, object> extras)
        {
            TrackViral(viralType, Flatten(extras));
        }

        public void TrackPromo(string action, string type, string promoId, params object[] extras)
        {
            // Extras reach analytics only. Experiments get just the action, type and id.
            AnalyticsService.Instance.TrackPromo(action, type, promoId, extras);
            experimentsService.TrackPromo(action, type, promoId);
        }

        public void TrackPromo(string action, string type, string promoId, Dictionary<string, object> extras)
        {
            TrackPromo(action, type, promoId, Flatten(extras));
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem, params object[] extras)
        {
            AnalyticsService.Instance.TrackAchievement(achievementId, name, achievementSystem, extras);
            experimentsService.TrackAchievement(achievementId, name, achievementSystem);
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem, Dictionary<string, object> extras)
        {
            TrackAchievement(achievementId, name, achievementSystem, Flatten(extras));
        }

        public void TrackConnect(string connection, string firstName, string lastName, Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email, params object[] extras)
        {
            // The first name is stored on every call, and the email only when non-empty. The help
            // user info below is updated only when an email is given.
            PlayerPrefs.SetString(firstNamePrefKey, firstName);
            if(!string.IsNullOrEmpty(email))
            {
                PlayerPrefs.SetString(emailPrefKey, email);
            }

            AnalyticsService.Instance.TrackConnect(connection, firstName, lastName, (Gender)gender, birthYear, birthMonth, birthDay, id, email, extras);
            AttributionWrapper.Instance.SetGender(gender);

            if (!string.IsNullOrEmpty(email))
            {
                AttributionWrapper.Instance.SetUserEmail(email);
                helpManager.SetUserInfo(firstName, email);
            }

            experimentsService.TrackConnect(connection, firstName, lastName, gender, birthYear, birthMonth, birthDay, id, email);
        }

        public void TrackConnect(string connection, string firstName, string lastName, Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email, Dictionary<string, object> extras)
        {
            TrackConnect(connection, firstName, lastName, gender, birthYear, birthMonth, birthDay, id, email, Flatten(extras));
        }

        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, params object[] extras)
        {
            AnalyticsService.Instance.TrackAd(adEvent, isBackfill, adFailureReason, adNetwork, adType, extras);
        }

        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, Dictionary<string, object> extras)
        {
            TrackAd(adEvent, isBackfill, adFailureReason, adNetwork, adType, Flatten(extras));
        }

        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, params object[] extras)
        {
            AnalyticsService.Instance.TrackAdController(adEvent, adFailureReason, adNetwork, adType, extras);
        }

        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, Dictionary<string, object> extras)
        {
            TrackAdController(adEvent, adFailureReason, adNetwork, adType, Flatten(extras));
        }

        /// <summary>
        /// Sends the test and variant pair as an A/B assignment rather than as an event.
        /// </summary>
        public void TrackABTest(string test, string variant)
        {
            AnalyticsService.Instance.AssignABTest(test, variant);
        }

        public void TrackErrorNotification(string errorType, Dictionary<string, object> extras)
        {
            AnalyticsService.Instance.TrackErrorNotification(errorType, Flatten(extras));
        }

        internal void TrackHeartbeat(params object[] extras)
        {
            AnalyticsService.Instance.TrackHeartbeat(extras);
        }

        public void TrackCustomEvent(string eventName, params object[] extras)
        {
            // All custom events go to analytics as Game events with Medium priority.
            AnalyticsService.Instance.TrackEvent(AnalyticsEventType.Game, eventName, AnalyticsEventPriority.Medium, extras);
        }

        public void TrackCustomEvent(string eventName, Dictionary<string, object> extras)
        {
            TrackCustomEvent(eventName, Flatten(extras));
        }

        public void TrackCustomEvent(string eventName, Dictionary<string, object> extras, bool trackMarketing)
        {
            TrackCustomEvent(eventName, Flatten(extras));

            if (trackMarketing == true)
            {
                // Experiments receive the original dictionary, not the flattened array.
                experimentsService.TrackCustomEvent(eventName, extras);
            }
        }

        /// <summary>
        /// Parses the JSON payload and copies only the three interstitial fields that are present
        /// and non-empty into extras. It then sends them as a custom event named "leanplum" to
        /// analytics and experiments. For example, {"interstitial_type":"popup"} produces extras
        /// holding only interstitial_type.
        /// </summary>
        public void TrackInterstitial(string jsonString)
        {
            JSONNode data = JSON.Parse(jsonString);
            Dictionary<string, object> extras = new Dictionary<string, object>();

            string interstitialType = (string)data["interstitial_type"];
            if (!string.IsNullOrEmpty(interstitialType)) { extras.Add("interstitial_type", interstitialType); }

            string interstitialAction = (string)data["interstitial_action"];
            if (!string.IsNullOrEmpty(interstitialAction)) { extras.Add("interstitial_action", interstitialAction); }

            string interstitialInfo = (string)data["interstitial_info"];
            if (!string.IsNullOrEmpty(interstitialInfo)) { extras.Add("interstitial_info", interstitialInfo); }

            TrackCustomEvent("leanplum", extras, true);
        }

        /// <summary>
        /// The timer calls go to the performance reporting manager, which is added in Awake before
        /// its Init from remote configuration.
        /// </summary>
        public void StartInstallTimer(bool forceReset = false)
        {
            performanceReportingManager.StartInstallTimer(forceReset);
        }

        public void StopInstallTimer()
        {
            performanceReportingManager.StopInstallTimer();
        }

        public void StartStartupTimer()
        {
            performanceReportingManager.StartStartupTimer();
        }

        public void StopStartupTimer()
        {
            performanceReportingManager.StopStartupTimer();
        }

        public void TrackStartupEvent(string label)
        {
            performanceReportingManager.TrackStartupEvent(label);
        }

        /// <summary>
        /// Turns a dictionary into the alternating key/value array that the analytics calls take,
        /// in the dictionary's enumeration order. For example, {"a":1,"b":"x"} becomes
        /// ["a",1,"b","x"], and an empty dictionary gives an empty array.
        /// </summary>
        private object[] Flatten(Dictionary<string, object> parameters)
        {
            object[] flattenedDictionary = new object[parameters.Count * 2];
            int flattenedDictionaryIndex = 0;

            foreach(KeyValuePair<string, object> kvp in parameters)
            {
                flattenedDictionary[flattenedDictionaryIndex] = kvp.Key;
                flattenedDictionary[flattenedDictionaryIndex + 1] = kvp.Value;
                flattenedDictionaryIndex += 2;
            }

            return flattenedDictionary;
        }

        /// <summary>
        /// After one frame, tells the native side that Unity can receive messages: through the ADM
        /// handler when ADM is available, otherwise through both the GCM listener and the
        /// notification receiver. Help from a launching notification is opened only after that.
        /// </summary>
        IEnumerator SetupDeferred()
        {
            yield return null;

            // Don't want initialization code running too close together because of delays added by the AN SDK
            using (AndroidJavaClass gcm = new AndroidJavaClass("com.cymetec.unity.UnityGcmListenerService"))
            using (AndroidJavaClass scp = new AndroidJavaClass("com.cymetec.unity.CymetecUnityActivity"))
            using (AndroidJavaClass snr = new AndroidJavaClass("com.cymetec.notifications.CymetecNotificationReceiver"))
            {
                if (scp.CallStatic<bool>("isAdmAvailable"))
                {
                    using (var adm = new AndroidJavaClass("com.cymetec.unity.UnityAdmMessageHandler"))
                    {
                        adm.CallStatic("setUnityReady");
                    }
                }
                else
                {
                    gcm.CallStatic("setUnityReady");
                    snr.CallStatic("setUnityReady");
                }
            }

            SPLogger.Log("CymetecPlatform.SetupDeferred - triggering HelpManager's InvokeHelpFromNotification");
            // Runs after the native listeners are marked ready. HandleNativeRemoteNotificationData
            // may already have handed pending help data to the help manager.
            helpManager.InvokeHelpFromNotification();
        }

        public void SetNotificationsSoundEnabled(bool isEnabled)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.cymetec.notifications.CymetecNotificationReceiver"))
            {
                // Passes the flag to the native notification receiver.
                cls.CallStatic("setNotificationSoundEnabled", isEnabled);
            }
        }

        public string NotificationRegistrationId()
        {
            return null;
        }

        public void HandleNativeCrashReport(string data)
        {
            // Reports native crash text as a client_crash custom event with type native. The text
            // is not sent to the error reporter.
            TrackCustomEvent("client_crash", new object[] { "stacktrace", data, "type", "native" });
        }

        public void LeaveErrorReportingBreadcrumb(string message)
        {
            errorReporterManager.Log(message);
        }

        public void ReportException(Exception e)
        {
            errorReporterManager.ReportException(e);
        }

        public void SetErrorReportingCustomData(string category, string attributeName, string attributeValue)
        {
            errorReporterManager.SetCustomData(category, attributeName, attributeValue);
        }

        #region Analytics

        [System.Obsolete]
        public bool IsMessageCenterActive { set { } }

        public void TrackOsDialogueInteraction(string dialogueType, string dialogueEvent, string context, params object[] extras)
        {
            AnalyticsService.Instance.TrackOsDialogueInteraction(dialogueType, dialogueEvent, context, extras);
        }

        public void TrackOsDialogueInteraction(string dialogueType, string dialogueEvent, string context, Dictionary<string, object> extras)
        {
            TrackOsDialogueInteraction(dialogueType, dialogueEvent, context, Flatten(extras));
        }

        public void SetProfileAge(int age)
        {
            // Age goes to analytics, attribution and experiments. RemoveProfileAge clears it only
            // from analytics.
            AnalyticsService.Instance.TrackAge(age);
            AttributionWrapper.Instance.SetAge(age);

            experimentsService.SetProfileAge(age);
        }

        public void RemoveProfileAge()
        {
            AnalyticsService.Instance.RemoveAge();
        }

        public void SetProfileGender(Gender gender)
        {
            // Analytics receives the enum name as a string.
            AnalyticsService.Instance.TrackGender(gender.ToString());
            AttributionWrapper.Instance.SetGender(gender);

            experimentsService.SetProfileGender(gender);
        }

        public void RemoveProfileGender()
        {
            AnalyticsService.Instance.RemoveGender();
        }

        public void SetProfileUserId(string userId)
        {
            // Sends the id to prefs, help metadata under user_id, analytics, attribution,
            // experiments, error reporting under user/userId, and ads. AdsManager is created in
            // Awake only when a config loaded.
            PlayerPrefs.SetString(userIdPrefKey, userId);
            AddCustomHelpMetadata("user_id", userId);

            AnalyticsService.Instance.TrackUserID(userId);
            AttributionWrapper.Instance.SetUserId(userId);

            experimentsService.SetProfileUserId(userId);
            errorReporterManager.SetCustomData("user", "userId", userId);
            this.AdsManager.SetUserId(userId);
        }

        public void RemoveProfileUserId()
        {
            AnalyticsService.Instance.RemoveUserID();
        }

        public void SetProfileUserName(string userName)
        {
            // Stored and sent to attribution and error reporting, but not to analytics.
            PlayerPrefs.SetString(usernamePrefKey, userName);
            AttributionWrapper.Instance.SetUserName(userName);
            errorReporterManager.SetUserName(userName);
        }

        public void RemoveProfileUserName()
        {
        }

        public void SetProfileUserEmail(string userEmail)
        {
            PlayerPrefs.SetString(emailPrefKey, userEmail);
            AttributionWrapper.Instance.SetUserEmail(userEmail);
        }

        public void RemoveProfileUserEmail()
        {
        }

        public void SetProfileFacebookId(string id)
        {
            // Only analytics and attribution receive the id. RemoveProfileFacebookId clears it
            // from analytics only.
            AnalyticsService.Instance.TrackFacebookID(id);
            AttributionWrapper.Instance.SetFacebookId(id);
        }

        public void RemoveProfileFacebookId()
        {
            AnalyticsService.Instance.RemoveFacebookID();
        }

        public void SetProfilePushToken(string pushToken)
        {
            // Only analytics is updated. The parameter hides the pushToken field, which stays as
            // it was.
            AnalyticsService.Instance.TrackPushToken(pushToken);
        }

        public void RemoveProfilePushToken()
        {
            AnalyticsService.Instance.RemovePushToken();
        }

        /// <summary>
        /// Latitude and longitude go to analytics as strings with six decimals in the invariant
        /// culture's number format, for example 12.3456789 becomes "12.345679". Altitude goes only
        /// to attribution.
        /// </summary>
        public void SetProfileLocation(double lat, double lng, double alt = 0)
        {
            AnalyticsService.Instance.TrackLat(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F6}", lat));
            AnalyticsService.Instance.TrackLng(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F6}", lng));
            AttributionWrapper.Instance.TrackLocation(lat, lng, alt);
        }

        public void RemoveProfileLocation()
        {
            AnalyticsService.Instance.RemoveLat();
            AnalyticsService.Instance.RemoveLng();
        }

        public void SetProfileStore(Store store)
        {
            // Analytics receives the store name in lower case, so a value named MyStore is sent as
            // "mystore". The string overload does the same with the given text.
            AnalyticsService.Instance.TrackStore(store.ToString().ToLowerInvariant());
        }

        public void SetProfileStore(string store)
        {
            AnalyticsService.Instance.TrackStore(store.ToLowerInvariant());
        }

        public void RemoveProfileStore()
        {
            AnalyticsService.Instance.RemoveStore();
        }

        public void SetProfileCustomProperty(string name, object value, bool isMarketing = false)
        {
            // Nothing is sent for a rejected value. Experiments receive the property only when
            // isMarketing is true.
            if (IsValidDevicePropertyValue(value))
            {
                AnalyticsService.Instance.SetDeviceProperty(name, value);

                if (isMarketing == true)
                {
                    experimentsService.SetProfileCustom(name, value);
                }
            }
            else
            {
                SPLogger.LogError("Unsupported value in SetProfileCustomProperty. Use a string, int, float or bool.");
            }
        }

        private bool IsValidDevicePropertyValue(object value)
        {
            // Checks the exact boxed type, so a short or decimal is rejected even though it is
            // numeric. Null is always rejected.
            return value != null && (value is string || value is int || value is float || value is bool || value is long || value is double);
        }

        public void RemoveProfileCustomProperty(string name)
        {
            AnalyticsService.Instance.ClearDeviceProperty(name);
        }

        #endregion // Analytics

        #region Attribution

        public void SetCustomAppVersion(string version)
        {
            // Affects attribution only.
            AttributionWrapper.Instance.SetAppVersion(version);
        }

        #endregion

        #region Push Notifications

        public void TryToApproveNotifications(bool silent)
        {
            NativeServices.Instance.TryToApproveNotifications(silent);
        }

        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
        {
            // Forwarded to native services. The delay is given in seconds.
            NativeServices.Instance.ScheduleLocalPushNotification(msg, secondsUntilShown);
        }

        public void ClearLocalPushNotifications()
        {
            NativeServices.Instance.ClearLocalPushNotifications();
        }

        /// <summary>
        /// Parses the URL and hands it to the deep-link event, or queues it while no handler
        /// exists. A string that fails to parse is logged and then delivered or queued as a null
        /// Uri.
        /// </summary>
        public void HandleNativeOpenUrl(string uriString)
        {
            Uri uri = null;

            try
            {
                uri = new Uri(uriString);
            }
            catch (Exception e )
            {
                SPLogger.LogWarning("Failed to parse deep link uri [" + uriString + "]: " + e);
            }

            if(OnDeepLinkRequested != null)
            {
                OnDeepLinkRequested(uri);
            }
            else if (pendingDeepLinkRequests != null) // Likely case when the deep link being handled is what caused the app launch
            {
                pendingDeepLinkRequests.Add(uri);
            }
        }

        public void SetReadyForRemoteNotificationData()
        {
            // Call after subscribing. Each waiting payload is delivered and cleared only if its
            // event now has a subscriber; otherwise it stays pending for a later call.
            if(pendingRemoteNotificationData != null && OnRemoteNotificationDataReceived != null)
            {
                OnRemoteNotificationDataReceived(pendingRemoteNotificationData);
                pendingRemoteNotificationData = null;
            }

            if(pendingLocalNotificationData != null && OnLocalNotificationDataReceived != null)
            {
                OnLocalNotificationDataReceived(pendingLocalNotificationData);
                pendingLocalNotificationData = null;
            }
            
            if(pendingNotificationReceivedData != null && OnNotificationReceived != null)
            {
                OnNotificationReceived(pendingNotificationReceivedData);
                pendingNotificationReceivedData = null;
            }
        }

        /// <summary>
        /// Replays queued links in arrival order if a handler exists, then drops the queue either
        /// way. Deep-link handlers must therefore be subscribed before this call.
        /// </summary>
        public void SetReadyForDeepLinks()
        {
            if (OnDeepLinkRequested != null && pendingDeepLinkRequests != null)
            {
                foreach (var uri in pendingDeepLinkRequests)
                {
                    OnDeepLinkRequested(uri);
                }
            }

            pendingDeepLinkRequests = null;
        }

        IEnumerator ServicePendingDeepLinkRequests()
        {
            yield return null;
            if (OnDeepLinkRequested != null)
            {
                foreach (var uri in pendingDeepLinkRequests)
                {
                    OnDeepLinkRequested(uri);
                }
            }

            pendingDeepLinkRequests = null;
        }

        public void AddShowPromoReceiver(Action receiver)
        {
            // Subscribes directly on the experiments service. The receiver is removed by passing
            // the same delegate to RemoveShowPromoReceiver.
            experimentsService.OnPromoShown += receiver;
        }

        public void RemoveShowPromoReceiver(Action receiver)
        {
            experimentsService.OnPromoShown -= receiver;
        }

        public void UpdateHelpNotificationCount()
        {
            helpManager.UpdateHelpNotificationCount();
        }

        #endregion // Push Notifications

        #region Helpshift

        public void ShowHelp()
        {
            helpManager.ShowHelp();
        }

        public void ShowFAQ(string faqId)
        {
            helpManager.ShowFAQ(faqId);
        }

        public void ShowFAQSection(string sectionFaqId)
        {
            helpManager.ShowFAQSection(sectionFaqId);
        }

        private void UpdateHelpshiftMetadata()
        {
            helpManager.UpdateHelpshiftMetadata();
        }

        public void helpshiftSessionBegan(string s)
        {
            // The help session callbacks ignore their string argument, and each sends one flag in
            // a helpshift custom event.
            TrackCustomEvent("helpshift", new object[] { "faq_opened", true });
        }

        public void helpshiftSessionEnded(string s)
        {
            TrackCustomEvent("helpshift", new object[] { "faq_closed", true });
        }

        public void newConversationStarted(string s)
        {
            TrackCustomEvent("helpshift", new object[] { "unique_conversation_started", true });
        }

        public void userRepliedToConversation(string s)
        {
            // Exact, case-sensitive matches on the two solution messages. Any other reply counts
            // as user_responded.
            if (s.Equals("User accepted the solution"))
            {
                TrackCustomEvent("helpshift", new object[] { "accepted_resolution", true });
            }
            else if (s.Equals("User rejected the solution"))
            {
                TrackCustomEvent("helpshift", new object[] { "rejected_resolution", true });
            }
            else
            {
                TrackCustomEvent("helpshift", new object[] { "user_responded", true });
            }
        }

        public void userCompletedCustomerSatisfactionSurvey(string s)
        {
            // Parses the survey JSON and sends the rating, converted to int, as survey_score. For
            // example, {"rating":4} sends 4, and a payload without rating sends nothing.
            Dictionary<string, object> response = HSMiniJSON.Json.Deserialize(s) as Dictionary<string, object>;
            if (response.ContainsKey("rating"))
            {
                TrackCustomEvent("helpshift", new object[] { "survey_score", Convert.ToInt32(response["rating"]) });
            }
        }

        public void updateMetaData()
        {
            UpdateHelpshiftMetadata();
        }

        public void AddCustomHelpTag(string tag)
        {
            helpManager.AddCustomHelpTag(tag);
        }

        public void RemoveCustomHelpTag(string tag)
        {
            helpManager.RemoveCustomHelpTag(tag);
        }

        public void AddCustomHelpMetadata(string key, string val)
        {
            helpManager.AddCustomHelpMetadata(key, val);
        }

        public void RemoveCustomHelpMetadata(string key)
        {
            helpManager.RemoveCustomHelpMetadata(key);
        }

        public void didReceiveNotificationCount(string c)
        {
            int count = 0;
            // Unparsable counts are ignored, leaving the previous count and raising no event. For
            // example, "3" sets the count to 3 and raises the event with 3.
            if (int.TryParse(c, out count))
            {
                HelpShiftNotificationCount = count;

                if(OnHelpNotificationCountReceived != null)
                {
                    OnHelpNotificationCountReceived(count);
                }
            }
        }

        #endregion

        #region Marketing

        public T GetVariableValue<T>(string name)
        {
            // Typed lookup on the experiments service. The obsolete overload below is this lookup
            // with string as the type.
            return experimentsService.GetVariableValue<T>(name);
        }

        [System.Obsolete("Please migrate to typed GetVariableValue", false)]
        public string GetVariableValue(string name)
        {
            return experimentsService.GetVariableValue<string>(name);
        }

        public void AddExperimentVariable(string variableName, string variablevalue)
        {
            // Each overload registers a variable of its own type with the experiments service.
            experimentsService.AddVariable(variableName, variablevalue);
        }

        public void AddExperimentVariable(string variableName, bool variablevalue)
        {
            experimentsService.AddVariable(variableName, variablevalue);
        }

        public void AddExperimentVariable(string variableName, int variablevalue)
        {
            experimentsService.AddVariable(variableName, variablevalue);
        }

        public void AddExperimentVariable(string variableName, float variablevalue)
        {
            experimentsService.AddVariable(variableName, variablevalue);
        }

        public void AddExperimentVariable(string variableName, Dictionary<string, object> variableValue)
        {
            experimentsService.AddVariable(variableName, variableValue);
        }

        public void AddExperimentVariable(string variableName, List<object> variableValue)
        {
            experimentsService.AddVariable(variableName, variableValue);
        }

        public void ForceExperimentsContentUpdate()
        {
            // Asks the experiments service to refresh its content.
            experimentsService.ForceContentUpdate();
        }

        #endregion

        public AdsManager AdsManager
        {
            get { return adsManager; }
        }

        public void HandleNativePushTokenReceived(string token)
        {
            Debug.Log("CymetecPlatform received native push token [" + token + "]");

            // Empty or null tokens are logged and otherwise ignored, so they neither replace
            // pushToken nor raise the event.
            if (!string.IsNullOrEmpty(token))
            {
                pushToken = token;

                if(OnPushTokenReceived != null)
                {
                    OnPushTokenReceived(token);
                }
            }
        }

        public string PushToken
        {
            get { return pushToken; }
            set { pushToken = value; }
        }

        public void HandleNativeRemoteNotificationData(string notificationDataJson)
        {
            // Payloads that are not JSON objects are logged and ignored without tracking. Valid
            // ones are tracked as a remote open and then delivered, or kept as the single pending
            // payload.
            Dictionary <string, object> notificationData = HSMiniJSON.Json.Deserialize(notificationDataJson) as Dictionary<string, object>;
            if (notificationData == null)
            {
                SPLogger.Log("Ignoring remote notification data because it can't be parsed as a dictionary from json. This isn't necessarily a problem. Data received was: [" + notificationDataJson + "].");
                return;                
            }

            AnalyticsService.Instance.TrackNotificationOpen("remote", notificationDataJson);

            if (OnRemoteNotificationDataReceived != null)
            {
                OnRemoteNotificationDataReceived(notificationData);
            }
            else
            {
                pendingRemoteNotificationData = notificationData;
            }

            // Payloads whose origin is helpshift are also handed to the help manager as pending
            // help data, whether or not a subscriber received them.
            if (notificationData.ContainsKey("origin") && (notificationData["origin"].ToString() == "helpshift"))
            {
                helpManager.PendingHelpData = notificationData;
            }
        }

        public void HandleNativeLocalNotificationData(string notificationDataJson)
        {
            // Same path as the remote handler, but tracked as a local open and without the help
            // check.
            Dictionary <string, object> notificationData = HSMiniJSON.Json.Deserialize(notificationDataJson) as Dictionary<string, object>;
            if (notificationData == null)
            {
                SPLogger.Log("Ignoring local notification data because it can't be parsed as a dictionary from json. This isn't necessarily a problem. Data received was: [" + notificationDataJson + "].");
                return;
            }

            AnalyticsService.Instance.TrackNotificationOpen("local", notificationDataJson);

            if(OnLocalNotificationDataReceived != null)
            {
                OnLocalNotificationDataReceived(notificationData);
            }
            else
            {
                pendingLocalNotificationData = notificationData;
            }
        }

        public void HandleNativeNotificationReceived(string notificationPayload)
        {
            // Unlike the two open handlers, a received payload is not tracked in analytics. It is
            // only delivered or kept pending.
            Dictionary<string, object> notificationData = HSMiniJSON.Json.Deserialize(notificationPayload) as Dictionary<string, object>;
            if (notificationData == null)
            {
                SPLogger.Log("Ignoring notification payload because it can't be parsed as a dictionary from json. This isn't necessarily a problem. Data received was: [" + notificationPayload + "].");
                return;
            }

            if (OnNotificationReceived != null)
            {
                OnNotificationReceived(notificationData);
            }
            else
            {
                pendingNotificationReceivedData = notificationData;
            }
        }

        public bool IsLeanplumActive
        {
            get { return isLeanplumActive; }
        }
    
        #region Permissions

        public void RequestPermission(DangerousAndroidPermission permission, System.Action<string> permitted, System.Action<string> notPermittedShowRationale, System.Action<string> notPermitted)
        {
            // If the permission is already granted, permitted is called right away with the
            // permission name and no dialogue is tracked.
            if (CheckPermission(permission))
            {
                SPLogger.Log("Already has permission " + permission.ToString());
                if( permitted != null)
                {
                    permitted(permission.ToString());
                }   
                return;
            }

            // Otherwise a display dialogue is tracked and the request goes to the static
            // AndroidManifestPermission.
            TrackOsDialogueInteraction("permission", "display", permission.ToString());

            AndroidManifestPermission.RequestPremission(permission, permitted, notPermittedShowRationale, notPermitted);
        }

        public void ShowAppInfo()
        {
            // Opens the app info screen and records it as a displayed permission dialogue named
            // AppInfo.
            AndroidManifestPermission.ShowAppInfo();
            TrackOsDialogueInteraction("permission", "display", "AppInfo");
        }

        public void OnPermissionGranted(string permission)
        {
            // Each result callback first passes the permission to the component instance and then
            // tracks the user's choice as accept, decline can show rationale, or decline.
            this.androidManifestPermission.OnPermissionGranted(permission);
            TrackOsDialogueInteraction("permission", "accept", permission);
        }

        public void OnPermissionDeniedShowRationale(string permission)
        {
            this.androidManifestPermission.OnPermissionDeniedShowRationale(permission);
            TrackOsDialogueInteraction("permission", "decline can show rationale", permission);
        }

        public void OnPermissionDenied(string permission)
        {
            this.androidManifestPermission.OnPermissionDenied(permission);
            TrackOsDialogueInteraction("permission", "decline", permission);
        }  

        public bool CheckPermission(DangerousAndroidPermission permission)
        {
            return AndroidManifestPermission.IsPermitted(permission);
        }

        #endregion //Permissions

    }

}
