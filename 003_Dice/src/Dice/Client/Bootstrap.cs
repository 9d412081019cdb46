/*
 * Startup MonoBehaviour that configures logging, caching, localization, the server URL and the
 * networking services, then registers shared services, feature versions and reflection-created
 * singletons. Awake does this in a fixed order. Feature versions are set before CreateSingletons,
 * because singletons can be gated on features. PlayerPrefs overrides for the server and for an
 * impersonated session replace the inspector values before TorneVikServices.Initialize receives
 * them. The private methods marked with CommandHandler are registered as console commands for QA.
 */
using System.Reflection;
namespace Dice.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UMP;
    using UnityEngine;
    using UnityEngine.Assertions;
    using TorneVik.Client.Services;
    using TorneVik.Common;
    using TorneVik.Services.Networking;

    public class Bootstrap : MonoBehaviour
    {
        /// <summary>
        /// Auto has no entry in apiUrls; Awake maps it to Production.
        /// </summary>
        public enum ServerConfig
        {
            Preview,
            PreviewNoSsl,
            LocalDevServer,
            Production,
            Staging,
            Auto
        }
        /// <summary>
        /// Auto has no entry in languages, so no locale override is passed for it.
        /// </summary>
        public enum Language
        {
            English,
            French,
            German,
            Italian,
            Spanish,
            Auto
        }
        public static class ClientFeatures
        {
            public const string NativeParity = "nativeparity";
            public const string Presence = "presence";
        }
        private const int gamesEnumForDice = 0;
        [SerializeField] ServerConfig _serverConfig;
        [SerializeField] Language _language;

        [SerializeField] bool _preferBots;
        [SerializeField] bool _unitTests;

        [SerializeField] bool _monitorHttpRequests;
        [SerializeField] bool _writeHttpMonitorToLogFile;

        [SerializeField] TorneVik.Common.LogLevel _logLevel = TorneVik.Common.LogLevel.Info;

        /// <summary>
        /// Copied from the serialized _unitTests field in Awake, and exposed statically through
        /// IsRunningTests.
        /// </summary>
        static bool _isRunningTests;

        /// <summary>
        /// Gets a value indicating whether this instance is running unit tests.
        /// </summary>
        /// <value><c>true</c> if this instance is running tests; otherwise, <c>false</c>.</value>
        public static bool IsRunningTests { get { return _isRunningTests; } }

        static readonly Dictionary<ServerConfig, string> apiUrls = new Dictionary<ServerConfig, string>
        {
            {ServerConfig.PreviewNoSsl, AppConfig.UrlPreviewNoSsl},
            {ServerConfig.Preview, AppConfig.UrlPreview},
            {ServerConfig.Production, AppConfig.UrlProduction},
            {ServerConfig.LocalDevServer, AppConfig.UrlLocalDevServer},
            {ServerConfig.Staging, AppConfig.UrlStagingServer}
        };

        static readonly Dictionary<Language, string> languages = new Dictionary<Language, string>
        {
            {Language.English, "en"},
            {Language.French, "fr"},
            {Language.German, "de"},
            {Language.Italian, "it"},
            {Language.Spanish, "es"}
        };

        /// <summary>
        /// The static constructor runs before Awake, so the logger factory and the assertion mode
        /// are already in place for any logging done in Awake.
        /// </summary>
        static Bootstrap()
        {
            Assert.raiseExceptions = true;
            LogManager.Instance.Factory = new UnityLoggerFactory();

        }
      void Awake()
		{
            // This is set first, so IsRunningTests is correct for everything initialized below.
            _isRunningTests = _unitTests;

            Application.stackTraceLogType = StackTraceLogType.None;
            MonoCertificatePolicyManager.Init();

			// Build agents are forced to Info level, whatever level is set in the inspector.
			if (AppConfig.IsRunningOnBuildAgent)
			{
				LogManager.Instance.LogLevel = TorneVik.Common.LogLevel.Info;
			}
			else
			{
				LogManager.Instance.LogLevel = _logLevel;
			}

            BuildType lBuildType = BuildType.Debug;
            AppConfig.PreferBots = _preferBots;

            const string bundle = "yahtzee";

            // Each test run gets a new random cache suffix, so runs do not share disk-cached data;
            // normal runs use the fixed suffix "v4".
            if (_unitTests)
            {
                var sessionId = Guid.NewGuid();
                DiskBasedCache.CacheVersionSuffix = sessionId.ToString("N");
            }
            else
            {
                DiskBasedCache.CacheVersionSuffix = "v4";
            }

            var migratedUser = InstallTracker.MigratedUser;
            // A migrated guest account turns on guest login before the services start.
            if (migratedUser != null && migratedUser.IsGuest)
            {
                AuthenticationManager.SetGuestLogin(true);
            }

            // If facebook token was migrated from Native Client, copy it to FacebookManager.
            if (NativeMigrator.MigratedFacebookAccessToken != null)
            {
                FacebookManager.SetMigratedFacebookToken(NativeMigrator.MigratedFacebookAccessToken);
            }

            // Sets the initialized flag once the services raise their initialized event; the
            // handler must be registered before Initialize runs.
            DomainEvents.RegisterDomainEventHandler<TorneVikServicesInitializedEvent>(evt =>
            {
                AppConfig.IsTorneVikServicesInitialized = true;
            });

            // Creates the serializer model by assembly and type name through reflection; it is
            // passed to TorneVikServices.Initialize below.
            var serializer = (ProtoBuf.Meta.TypeModel)System.Activator.CreateInstance ("Dice.Client.Serializers", "Dice.Client.Serializers").Unwrap ();


			if (serializer == null)
			{
				Debug.LogError("Failed to load " + "Dice.Client.Local" + ".Serializers.dll - you should generate it with the Tools menu and rebuild - if this is a device build, then ensure it is being included in the build (e.g. check link.xml)");
			}

			string localeOverride;
			// TryGetValue leaves localeOverride null for Auto, so Initialize gets no override in
			// that case.
			languages.TryGetValue(_language, out localeOverride);

			Dice.Client.Modules.Localization.LocalizationManager.Initialize(localeOverride);

			// Get saved server config
			_serverConfig = (ServerConfig)PlayerPrefs.GetInt("ServerOverride", (int)_serverConfig);

			// A saved ServerOverride int in PlayerPrefs replaces the inspector choice; it is cast
			// straight to the enum.
			AppConfig.CurrentServiceConfig = _serverConfig;

			// Resolve actual URL manually
			string serverUri = null;

			// Auto resolves to Production, and CurrentServiceConfig is rewritten so later checks
			// see Production instead of Auto.
			if (_serverConfig == ServerConfig.Auto)
			{
				serverUri = AppConfig.UrlProduction;
				AppConfig.CurrentServiceConfig = ServerConfig.Production;
			}
			else
			{
				// Every non-Auto value has an entry, so this indexer lookup finds a URL.
				serverUri = apiUrls[_serverConfig];
			}

	        // Only the two Preview configurations override the experiment service settings.
	        if (AppConfig.CurrentServiceConfig == ServerConfig.Preview || AppConfig.CurrentServiceConfig == ServerConfig.PreviewNoSsl)
	        {
		        var leanplumSettings = new Cymetec.LeanplumSettings()
		        {
			        AppId = "YOUR_LEANPLUM_APP_ID",
			        DevKey = "YOUR_LEANPLUM_DEV_KEY",
			        ProdKey = "YOUR_LEANPLUM_PROD_KEY"
		        };
		        Cymetec.ExperimentService.OverrideLeanplumSettings (leanplumSettings);
	        }



			var impersonateSessionKey = PlayerPrefs.GetString("ImpersonateSessionToken");
			// A stored impersonation token replaces the migrated user with a DeviceUserDto that
			// holds that token and user id; that user is what Initialize receives.
			if (!string.IsNullOrEmpty(impersonateSessionKey))
			{
				migratedUser = new DeviceUserDto()
				{
					SecretKey = impersonateSessionKey,
					Id = PlayerPrefs.GetInt("ImpersonateUserId"),
				};
			}

            // Pusher is on only when the installed app version is 4.24 or later; for example,
            // 4.23.9 leaves it off.
            TorneVikServices.IsPusherEnabled = new ClientVersion(UnityDeviceInfo.GetAppVersion(false)) >= new ClientVersion(4, 24);

            // IsCrippledDevice returns false, so this value is 2.
            int deviceQuality = (DeviceQualityManager.IsCrippledDevice ? 1 : 2);
            // Device info is supplied as a lambda, so BuildDeviceInfo runs whenever the services
            // call it. Test runs allow 180 seconds of 503 responses before going offline, against
            // 40 otherwise.
            TorneVikServices.Initialize(() => BuildDeviceInfo(bundle, lBuildType), serverUri, serializer, this, maxSecondsUntil503IsOffline: _unitTests ? 180 : 40, deviceUser : migratedUser, mobileFlags : deviceQuality);
            // These network settings are applied after Initialize has created the service.
            NetworkService.MaxSizeToCheckSignature = 0;
            NetworkService.OfflineIsError = false;
            NetworkService.DisableResponseSignatures = true;

            // Registers the BackgroundWork component found on this same GameObject.
            CommonServiceFactory.Register<Cymetec.BackgroundWork>(GetComponent<Cymetec.BackgroundWork>());
			// The same factory instance is registered under both types, so both lookups return one
			// object.
			var requestFactory = new Dice.Client.Modules.Networking.DiceNetworkRequestFactory();
			CommonServiceFactory.Register<NetworkRequestFactory>(requestFactory);
			CommonServiceFactory.Register<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>(requestFactory);

            // Register domain event handlers
            DomainEvents.RegisterDomainEventHandlers(GetType().Assembly);

            
            // Must run before CreateSingletons, which checks HasFeature against these versions.
            FeatureService.Instance.SetFeatureVersions (new Dictionary<string, ClientVersion> {
                { ClientFeatures.NativeParity,          new ClientVersion(4, 22) },
                { ClientFeatures.Presence,              new ClientVersion(4, 24, 0) },
                { "RecurringChallenges",     new ClientVersion(4, 25, 0) },
                { "DiceUXV5",         new ClientVersion(5, 0) },
                { "PvPWagering",        new ClientVersion(99, 99) },
                { "TreeClimb",            new ClientVersion(4, 25) }
            });
			CreateSingletons();

			Cymetec.CymetecPlatform.Instance.TrackAppOpen ();

			NativeMigrator.MigrateIfNeeded();

			// Registers this instance's CommandHandler methods with the console.
			Opencoding.CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(this);

            if (_monitorHttpRequests)
            {
                SimpleHttpMonitor.Install(_writeHttpMonitorToLogFile);
            }
			StartCoroutine(GoogleLeaderboardService.Init());


			Cymetec.CymetecPlatform.Instance.SetNotificationsSoundEnabled (AppConfig.IsNotificationSoundEnabled);

		}

		/// <summary>
		/// Reads LocalizationManager.OverrideLanguage each time it runs and applies it only when it
		/// is non-empty.
		/// </summary>
		private DeviceInfo BuildDeviceInfo(string bundle, BuildType buildType)
		{
			var deviceInfo = new UnityDeviceInfo(0, bundle, buildType);
			if (!string.IsNullOrEmpty(Dice.Client.Modules.Localization.LocalizationManager.OverrideLanguage))
			{
				deviceInfo.OverrideLanguage(Dice.Client.Modules.Localization.LocalizationManager.OverrideLanguage);
			}
			return deviceInfo;
		}

		void Start()
		{
			Debug.Log("Running against service [" + AppConfig.CurrentServiceConfig + "]");
		}

		/// <summary>
		/// Scans the exported types for a RegisteredSingleton attribute and keeps those with no
		/// feature gate or with an enabled gate. All kept types are added as components to one new
		/// "Singletons" GameObject, so each kept type must be a Component. IRandom is registered
		/// afterwards.
		/// </summary>
		void CreateSingletons()
		{
			// Create all singletons as components of one GameObject
		    var singletons = new List<Type>();

		    var assemblyTypes = GetType().Assembly.GetExportedTypes();

		    foreach (var type in assemblyTypes)
		    {
		        var attributes = type.GetCustomAttributes(typeof(RegisteredSingleton), inherit: false);
		        if (attributes != null && attributes.Length > 0)
		        {
		            // Only the first RegisteredSingleton attribute on a type is used.
		            var singletonSettings = (RegisteredSingleton) attributes[0];
		            var featureGate = singletonSettings.featureGate;
		            bool shouldCreate = string.IsNullOrEmpty(featureGate) || FeatureService.Instance.HasFeature(featureGate);
		            if (shouldCreate)
		            {
		                singletons.Add(type);
		            }
		        }
		    }

			GameObject go = new GameObject("Singletons", singletons.ToArray());

			CommonServiceFactory.Register<IRandom>(new UnityRandomImpl());
		}

        #region QA-used ConHandlers

        [Opencoding.CommandHandlerSystem.CommandHandler(Name = "targetframerate", Description = "Set the target frames per second")]
		private void SetTargetFps(int fps)
		{
			// vSyncCount is set to 0 because Unity ignores targetFrameRate while vSync is on.
			Application.targetFrameRate = fps;
            QualitySettings.vSyncCount = 0;
		}

        /// <summary>
        /// Lowercase names accepted by the log command; they are also returned for autocomplete.
        /// </summary>
        static readonly string[] _logLevelNames = new[] { "trace", "debug", "info", "warn", "error", "fatal" };

        [Opencoding.CommandHandlerSystem.CommandHandler(Name = "log", Description = "Change the log level")]
		private void SetLogLevel([Opencoding.CommandHandlerSystem.Autocomplete(typeof(Bootstrap), "LogLevelAutocomplete")] string newLevel)
		{
			// Names outside the list, including other casings such as "Info", are rejected here.
			if (Array.IndexOf(_logLevelNames, newLevel) < 0)
			{
				Debug.Log("Invalid log level - ignoring");
				return;
			}

			// Our log level names are first letter upper case, so massage string to get correct enum value
			newLevel = (string.Empty + newLevel[0]).ToUpper() + newLevel.Substring(1);
			// The name has been capitalized, so "warn" becomes "Warn". Enum.Parse is
			// case-sensitive and needs a LogLevel member with exactly that name.
			LogManager.Instance.LogLevel = (TorneVik.Common.LogLevel)Enum.Parse(typeof(TorneVik.Common.LogLevel), newLevel);

			Debug.Log("Logging now set to " + LogManager.Instance.LogLevel);
		}

		/// <summary>
		/// The log command's Autocomplete attribute refers to this method by its name string, so
		/// renaming it breaks autocomplete.
		/// </summary>
		public static IEnumerable<string> LogLevelAutocomplete()
		{
			return _logLevelNames;
		}

		[Opencoding.CommandHandlerSystem.CommandHandler(Name = "setversion", Description = "Change the version")]
		private void SetVersion(string newVersion)
		{
			// A valid version is saved under AppConfig's override key before it is applied, so it
			// is still stored in PlayerPrefs on later runs.
			if (FeatureService.Instance.IsValidVersion(newVersion))
			{
				Debug.Log("Setting new version to " + newVersion);
				PersistVersionOverride(newVersion);
				FeatureService.Instance.SetVersion(newVersion);
			}
			else
			{
				Debug.LogError("Invalid Version " + newVersion);
			}
		}

		[Opencoding.CommandHandlerSystem.CommandHandler(Name = "resetversion", Description = "Reset the version")]
		private void ResetVersion()
		{
			Debug.Log("Resetting version to " + AppConfig.AppVersion);
			// Deletes the saved override, then applies the built-in AppConfig.AppVersion.
			RemovePersistedVersionOverride();
			FeatureService.Instance.SetVersion(AppConfig.AppVersion.VersionString);
		}

		[Opencoding.CommandHandlerSystem.CommandHandler(Name = "timescale", Description = "Set the global time scale")]
		private void SetTimeScale(float timeScale)
		{
			Time.timeScale = timeScale;
		}

		private void PersistVersionOverride(string version)
		{
			PlayerPrefs.SetString(AppConfig.OverriddenVersionPrefsKey, version);
		}

		private void RemovePersistedVersionOverride()
		{
			PlayerPrefs.DeleteKey(AppConfig.OverriddenVersionPrefsKey);
		}

		[Opencoding.CommandHandlerSystem.CommandHandler(Name = "pusher", Description="Log if the pusher is enabled.")]
		public void CheckPusherStatus()
		{
			Debug.Log("Pusher enabled: " + TorneVikServices.IsPusherEnabled);
		}

		#endregion
	}
}
