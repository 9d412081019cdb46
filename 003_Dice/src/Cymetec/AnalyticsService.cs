using UnityEngine;
using System.Collections;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
    public class AnalyticsService : MonoBehaviour
    {
        private const float throttlePeriod = 90f;
        private const float postErrorWaitPeriod = 0.25f;
        internal const int MaxEventsInBatch = 30;
        private const string baseEventsUri = ".event.collector.cymetec.io/event";
        private const string baseRegistrarUri = ".register.collector.cymetec.io/register";
        private const string titanAuthHeaderKey = "x-cymetec-titan-auth";
        private const string titanStrictModeKey = "X-Titan-Strict-Mode";
        protected const string prefKeyPrefix = "Cymetec.Analytics.";
        private const string deviceTokenPrefKey = prefKeyPrefix + "DeviceToken";
        private const string clientGeneratedIdPrefKey = prefKeyPrefix + "ClientGeneratedId";
        private const string installTrackedPrefKey = prefKeyPrefix + "InstallTracked";
        public int flushPeriodSeconds = 120;
        public static Action<string> OnDeviceTokenReceived; //called when a new token is received
        readonly object flushLock = new object();
        private Dictionary<string, string> titanHeaders = new Dictionary<string, string>()
        {
            {"Accept", "application/x-msgpack"},
            {"Content-Type", "application/x-msgpack"},
        };

        // Note - because of the way MsgPack works, these types are ordered from most bits of resolution to least. (not the order you'd expect alphabetically.)
        // MsgPack serializes the least significant type that can support the data provided. (so int is serialized as sbyte if possible, otherwise the next smallest type that supports it).
        private static List<Type> supportedEventParamTypes = new List<Type>()
        {
            typeof(bool),
            typeof(int),
            typeof(uint),
            typeof(short),
            typeof(ushort),
            typeof(long),
            typeof(ulong),
            typeof(string),
            typeof(float),
            typeof(double)
        };

        public static string ApiKey { get; set; }
        public static AnalyticsBuildType BuildType { get; set; }
        public static bool IsStrictMode { get; set; }
        public static bool ReportMetrics { get; set; }

        protected virtual void Awake()
        {
            // With no key, the pending event list is not set up and no auth header is added. The
            // service then cannot register.
            if (String.IsNullOrEmpty(AnalyticsService.ApiKey))
            {
                Debug.LogError("You have not specified an API key for analytics - the analytics system will not work until you do!");
            }
            else
            {
                titanHeaders[titanAuthHeaderKey] = AnalyticsService.ApiKey;
                if (AnalyticsService.IsStrictMode)
                {
                    titanHeaders[titanStrictModeKey] = "true";
                }

                lock (flushLock)
                {
                    // Setting up the list under the lock keeps it in step with Flush and
                    // TrackEvent, which swap and add events under the same lock.
                    pendingBatch.Events = new List<Event>();
                }
            }
        }

        //this flag is set when the flushing process is working
        public bool IsFlushing { get { return isFlushing; } }
        public bool IsPosting { get { return isPosting; } }
        protected virtual void CreateBatchRepository()
        {
            batchRepository = new DesktopEventBatchRepository();
        }

        public IEventBatchRepository BatchRepository { get { return batchRepository; } }
        public bool IsVerbose { get; set; }
        public bool ForceOffline { get; set; }

        /// <summary>
        /// The singleton instance of AnalyticsService used by games using the analytics system, after Instantiate() has been called
        /// </summary>
        public static AnalyticsService Instance { get { return instance; } }

        public void Uninstall()
        {
            // Clear any persistant data we have.
            PlayerPrefs.DeleteKey(AnalyticsService.deviceTokenPrefKey);
            PlayerPrefs.DeleteKey(AnalyticsService.clientGeneratedIdPrefKey);
            PlayerPrefs.DeleteKey(AnalyticsService.installTrackedPrefKey);
            PlayerPrefs.DeleteKey("Cymetec.Analytics.sys.os_version");
            PlayerPrefs.DeleteKey("Cymetec.Analytics.sys.app_version");
            PlayerPrefs.DeleteKey("Cymetec.Analytics.sys.sdk_version");
            PlayerPrefs.DeleteKey("Cymetec.Analytics.sys.locale");

            //Android & IOS datacollectors local storage
            PlayerPrefs.DeleteKey("Cymetec.Editor.AdId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.VendorId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.AndroidId");
        }

        /// <summary>
        /// The device token for this installation that has been obtained from the analytics backend.
        /// </summary>
        public string DeviceToken { get { return deviceToken; } }

        private IEnumerator Init()
        {
            // BuildType and the session are copied into the batch template once. Clone copies them
            // into each batch sent, and Flush sets the session again anyway.
            pendingBatch.BuildType = (int)BuildType;
            pendingBatch.Session = analyticsSession;

            CreateBatchRepository();

            // Registration must finish before the standard properties and the stored batches are
            // handled, because Flush and the posting of stored batches need a device token.
            yield return StartCoroutine(GetDeviceToken());

            if (IsVerbose)
            {
                Debug.Log("Got device token [" + DeviceToken + "]");
            }

            TrackStandardProperties();

            StartCoroutine(HandleConnectivityChanges());
            // Batches left over from a run that ended before their post finished are sent again
            // here, once registration has finished.
            FlushPersistedBatches();

            if (ReportMetrics)
            {
                StartCoroutine(ReportClientMetrics());
            }

            // The timer flush runs every flushPeriodSeconds, 120 by default, for as long as this
            // component lives. A value of 0 would flush every frame.
            while (true)
            {
                yield return new WaitForSeconds((float)flushPeriodSeconds);
                Flush();
            }
        }

        private IEnumerator ReportClientMetrics()
        {
            while (true)
            {
                float elapsed = 0;
                float minFps = float.MaxValue;
                float maxFps = 0;
                float avgFps = 0;
                fpsSamples.Clear();

                // This collects about 20 seconds of frames. The 2400-entry starting size equals 20
                // s × 120 fps, and the list grows if there are more frames.
                while (elapsed < 20.0f)
                {
                    elapsed += Time.deltaTime;
                    // A zero deltaTime would give an infinite fps and spoil the min, max and
                    // average.
                    float fps = 1f/Time.deltaTime;
                    fpsSamples.Add(fps);

                    if (fps < minFps) { minFps = fps; }
                    if (fps > maxFps) { maxFps = fps; }
                    avgFps += fps;

                    yield return null;
                }

                // The average is the mean of per-frame fps, not frames divided by time. For
                // example, frames of 0.01 s and 0.03 s give (100 + 33.3) / 2 ≈ 66.7, while 2
                // frames in 0.04 s is 50.
                avgFps /= fpsSamples.Count;

                // calculate std deviation
                float sqrDiffSum = 0f;
                for (int x = 0; x < fpsSamples.Count; x++)
                {
                    float sqrDiff = fpsSamples[x] - avgFps;
                    sqrDiff *= sqrDiff;
                    sqrDiffSum += sqrDiff;
                }

                // This is the population standard deviation, dividing by n. The log line below
                // shows it as CV = stddev / avg × 100.
                float standardDeviation = Mathf.Sqrt(sqrDiffSum / fpsSamples.Count);

                string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                // Every key is a string and every value is a float or a string, so it passes the
                // Debug check.
                TrackEvent(AnalyticsEventType.Game, "client_metrics", AnalyticsEventPriority.Medium,
                    "min_fps", minFps,
                    "max_fps", maxFps,
                    "avg_fps", avgFps,
                    "standard_deviation", standardDeviation,
                    "scene", sceneName,
                    "time_in_scene", Time.timeSinceLevelLoad);


                Debug.Log(String.Format("FPS: Avg {0:n0}, Min {1:n0}, Max {2:n0}, StdDev {3:n1}, CV {4:n1}%", avgFps, minFps, maxFps, standardDeviation, standardDeviation/avgFps*100f));
            }
        }

        protected virtual void TrackStandardProperties()
        {
            string osVersion = NativeInfo.GetOSVersion();
            // OS, app, SDK, locale and GPU properties are only sent when they differ from the last
            // stored value. On a new install an empty stored string means they are always sent.
            if (osVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.os_version"))
            {
                SetDeviceProperty("sys.os_version", osVersion);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.os_version", osVersion);
            }
            string appVersion = NativeInfo.GetAppVersion();
            if (appVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.app_version"))
            {
                SetDeviceProperty("sys.app_version", appVersion);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.app_version", appVersion);
            }
            string sdkVersion = "2.7.4";
            if (sdkVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.sdk_version"))
            {
                SetDeviceProperty("sys.sdk_version", sdkVersion);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.sdk_version", sdkVersion);
            }
            string locale = NativeInfo.GetLocale();
            if (locale != PlayerPrefs.GetString("Cymetec.Analytics.sys.locale"))
            {
                SetDeviceProperty("sys.locale", locale);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.locale", locale);
            }

            string gpuIdentifier = UnityEngine.SystemInfo.graphicsDeviceVendor + " " + UnityEngine.SystemInfo.graphicsDeviceName;
            if (gpuIdentifier != PlayerPrefs.GetString("Cymetec.Analytics.sys.gpu_name"))
            {
                SetDeviceProperty("sys.gpu_name", gpuIdentifier);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.gpu_name", gpuIdentifier);
            }

            // Memory and push state are sent on every start because no stored copy is compared for
            // them.
            SetDeviceProperty("sys.system_memory", UnityEngine.SystemInfo.systemMemorySize);

            SetDeviceProperty("sys.graphics_memory", UnityEngine.SystemInfo.graphicsMemorySize);

            SetDeviceProperty("sys.push_enabled", NativeInfo.GetPushNotificationsEnabled());
        }

        string ClientGeneratedId
        {
            get
            {
                // The id is made once per install and kept in PlayerPrefs. It looks like 32 hex
                // digits with no dashes ("N" format), and Uninstall deletes it.
                if (clientGeneratedId == null)
                {
                    if (PlayerPrefs.HasKey(clientGeneratedIdPrefKey))
                    {
                        this.clientGeneratedId = PlayerPrefs.GetString(clientGeneratedIdPrefKey);
                    }
                    else
                    {
                        this.clientGeneratedId = Guid.NewGuid().ToString("N");
                        PlayerPrefs.SetString(clientGeneratedIdPrefKey, this.clientGeneratedId);
                    }
                }
                return clientGeneratedId;
            }
        }

        /// <summary>
        /// Supply a method or other coroutine that will be invoked once when the analytics system is ready.
        /// IMPORTANT: The CoRoutine must call yield return to block further initialization until it is complete.
        /// </summary>
        /// <param name="registrationProperties"></param>
        protected virtual IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
        {
            yield break; // in base AnalyticsService, do nothing - subclasses should override and yield return whatever they need to in this method
        }

        private Dictionary<string, object> BuildDefaultRegistrationProperties()
        {
            Dictionary<string, object> registrationProperties = new Dictionary<string, object>();

            registrationProperties["sys.platform"] = "other";
            registrationProperties["sys.store"] = "other";
            registrationProperties["sys.client_generated_id"] = ClientGeneratedId;
            registrationProperties["sys.sdk_version"] = "2.7.4";
            registrationProperties["sys.bundle"] = NativeInfo.GetPackageName();
            registrationProperties["sys.app_version"] = NativeInfo.GetAppVersion();
            registrationProperties["sys.os_version"] = NativeInfo.GetOSVersion();
            registrationProperties["sys.model"] = UnityEngine.SystemInfo.deviceModel;
            registrationProperties["sys.locale"] = NativeInfo.GetLocale();
            registrationProperties["sys.build"] = AnalyticsService.BuildType;

            return registrationProperties;
        }

        private IEnumerator GetDeviceToken()
        {
            if (PlayerPrefs.HasKey(deviceTokenPrefKey))
            {
                deviceToken = PlayerPrefs.GetString(deviceTokenPrefKey);

                if (AnalyticsService.OnDeviceTokenReceived != null)
                {
                    AnalyticsService.OnDeviceTokenReceived(deviceToken);
                }

                // Devices that already have a token still register again every start to send
                // up-to-date properties. Whatever token the server returns replaces the stored
                // one.
                yield return StartCoroutine(Register(false));
            }
            else
            {
                yield return StartCoroutine(Register(true));
            }
        }

        private IEnumerator Register(bool withDeviceTokenCallback)
        {
            var registrationProperties = BuildDefaultRegistrationProperties();

            // this will get overridden (or if you need to, amended) in subclasses
            yield return StartCoroutine(PopulateRegistrationProperties(registrationProperties));

            if (IsVerbose)
            {
                string log = "Registering with:\n";
                foreach (KeyValuePair<string, object> keyValue in registrationProperties)
                {
                    log += keyValue.Key + "=" + keyValue.Value + "\n";
                }

                Debug.Log(log);
            }

            byte[] payload = MsgPackSerializer.SerializeObject(registrationProperties);

            bool shouldRetry = true;
            while (shouldRetry)
            {
                // While offline, the loop checks again every 5 s with no limit, so Init stays
                // blocked here and nothing after it runs yet.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return new WaitForSeconds(5.0f);
                }
                else
                {
                    // The API key is used as the first part of the host name and is also sent in
                    // the auth header, which Awake only adds when a key is set.
                    WWW request = new WWW("https://" + AnalyticsService.ApiKey + baseRegistrarUri, payload, titanHeaders);
                    yield return request;

                    if (!String.IsNullOrEmpty(request.error))
                    {
                        // 401 and 400 stop the retries for good and leave deviceToken as it was.
                        // On a first install that means no token for this run, so Flush sends
                        // nothing and events pile up until the next start.
                        if (request.error.Contains("401 Unauthorized"))
                        {
                            Debug.LogError("Invalid API key - please configure your game with your Cymetec Analytics API key");
                            shouldRetry = false;
                        }
                        else if (request.error.Contains("400 Bad Request"))
                        {
                            Debug.LogError("Got BAD_REQUEST from server for device token :" + request.error);
                            shouldRetry = false;
                        }
                        else
                        {
                            Debug.LogWarning("Error requesting device token: [" + request.error + "]");
                            try
                            {
                                Cymetec.Platform.Analytics.Response response = MsgPackSerializer.Deserialize<Cymetec.Platform.Analytics.Response>(request.bytes);
                                Debug.LogWarning("Response from server: " + response.ErrorMessage);
                            }
                            catch (Exception)
                            {
                                Debug.Log("Response from server wasn't parseable as msgpack: [" + request.text + "]");
                            }
                        }
                    }
                    else
                    {
                        RegisterResponse response = MsgPackSerializer.Deserialize<RegisterResponse>(request.bytes);
                        this.deviceToken = response.DeviceToken;
                        PlayerPrefs.SetString(deviceTokenPrefKey, this.deviceToken);

                        // On first install the callback fires here. With a stored token
                        // GetDeviceToken already fired it, so it is not raised a second time when
                        // the server returns a token.
                        if (AnalyticsService.OnDeviceTokenReceived != null
                            && withDeviceTokenCallback)
                        {
                            AnalyticsService.OnDeviceTokenReceived(this.deviceToken);
                        }
                    }

                    // Other failures wait 1 s and try again for as long as there is no token. With
                    // a stored token, a failed re-register stops after one try and keeps the
                    // stored token.
                    if (this.deviceToken == null)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                    else
                    {
                        shouldRetry = false;
                    }
                }
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            HandleApplicationPaused(isPaused);
        }

        /// <summary>
        /// This is direct replacement for 'OnApplicationPause(bool)' and it will allow
        /// externals components to deal with the pause state.
        /// This currently called from AnalyticsService and LeanplumCore
        /// </summary>
        /// <param name="isPaused">If set to <c>true</c> is paused.</param>
        public void HandleApplicationPaused(bool isPaused)
        {
            // Without a device token Flush would do nothing, and sending stored batches would
            // fail, so pause and resume are ignored until registration has worked.
            if (deviceToken != null)
            {
                if (isPaused)
                {
                    // On pause, pending events are flushed. Flush first saves them to storage, so
                    // they survive if the app is then killed.
                    Flush();
                }
                else
                {
                    FlushPersistedBatches();
                }
            }
        }

		/// <summary>
		/// Sets (lat) for this device
		/// </summary>
		/// <param name="lat">Device latitude</param>
		public void TrackLat(string lat)
		{
			SetDeviceProperty("sys.lat", lat);
		}

        /// <summary>
        /// Remove value set for lat
        /// </summary>
        public void RemoveLat()
        {
            ClearDeviceProperty("sys.lat");
        }

		/// <summary>
		/// Sets (lng) for this device
		/// </summary>
		/// <param name="lng">
		/// Device longitude
		/// </param>
		public void TrackLng(string lng)
		{
			SetDeviceProperty("sys.lng", lng);
		}

        /// <summary>
        /// Remove value set for lng
        /// </summary>
        public void RemoveLng()
        {
            ClearDeviceProperty("sys.lng");
        }

        /// <summary>
        /// Sets age for this device.
        /// </summary>
        /// <param name="age">
        /// Player age
        /// </param>
        public void TrackAge(int age)
        {
            SetDeviceProperty("sys.age", age.ToString());
        }

        /// <summary>
        /// Remove value set for age
        /// </summary>
        public void RemoveAge()
        {
            ClearDeviceProperty("sys.age");
        }

        /// <summary>
        /// Gender for this device.
        /// </summary>
        /// <param name="gender"> 
        /// Player gender (m as male,f as female)
        /// </param>
        public void TrackGender(string gender)
        {
            SetDeviceProperty("sys.gender", gender);
        }

        /// <summary>
        /// Remove value set for gender.
        /// </summary>
        public void RemoveGender()
        {
            ClearDeviceProperty("sys.gender");
        }

        /// <summary>
        /// User Id for this device.
        /// </summary>
        /// <param name="userId"> 
        /// Player id
        /// </param>
        public void TrackUserID(string userId)
        {
            SetDeviceProperty("sys.user_id", userId);
        }

        /// <summary>
        /// Remove value set for UserID.
        /// </summary>
        public void RemoveUserID()
        {
            ClearDeviceProperty("sys.user_id");
        }

        /// <summary>
        /// Facebook Id for this device.
        /// </summary>
        /// <param name="facebookId">
        /// Player fb id
        /// </param>
        public void TrackFacebookID(string facebookId)
        {
            SetDeviceProperty("sys.facebook_id", facebookId);
        }

        /// <summary>
        /// Remove value set for FacebookID.
        /// </summary>
        public void RemoveFacebookID()
        {
            ClearDeviceProperty("sys.facebook_id");
        }

        /// <summary>
        /// Store name for this device.
        /// </summary>
        /// <param name="store">
        /// Player store name.
        /// </param>
        public void TrackStore(string store)
        {
            SetDeviceProperty("sys.store", store);
        }

        /// <summary>
        /// Remove value set for Store.
        /// </summary>
        public void RemoveStore()
        {
            ClearDeviceProperty("sys.store");
        }

        /// <summary>
        /// Push token.
        /// </summary>
        /// <param name="token">
        /// Push token.
        /// </param>
        public void TrackPushToken(string token)
        {
            SetDeviceProperty("sys.push_token", token);
        }

        /// <summary>
        /// Remove value set for push token.
        /// </summary>
        public void RemovePushToken()
        {
            ClearDeviceProperty("sys.push_token");
        }

        /// <summary>
        /// Sets a device property
        /// </summary>
        /// <param name="propName">the name of the property</param>
        /// <param name="propValue">the value of the property.</param>
        public void SetDeviceProperty(string propName, object propValue)
        {
            // A device property is sent as a high-priority event whose name and single parameter
            // key are both the property name. The key is lowercased.
            this.TrackEvent(
                        AnalyticsEventType.DeviceProperty,
                        propName,
                        AnalyticsEventPriority.High,
                        propName, propValue);

        }

        /// <summary>
        /// Clears a device property
        /// </summary>
        /// <param name="propName">the name of the property</param>
        public void ClearDeviceProperty(string propName)
        {
            // Clearing sends an event with the property name and no parameters. The server tells
            // it apart from a set by the event type alone.
            TrackEvent(AnalyticsEventType.UnregisterDeviceProperty, propName, AnalyticsEventPriority.High, new object[] { });
        }

        /// <summary>
        /// Clear all device properties
        /// </summary>
        public void ClearDeviceProperties()
        {
            TrackEvent(AnalyticsEventType.ClearDeviceProperties, String.Empty, AnalyticsEventPriority.High, new object[] { });
        }

        /// <summary>
        /// Assigns an AB test to this device
        /// </summary>
        /// <param name="test">
        /// Name of the test
        /// </param>
        /// <param name="variant">
        /// Name of the variant that the device is shown
        /// </param>
        public void AssignABTest(string test, string variant)
        {
            TrackEvent(AnalyticsEventType.ABTest, "sys.ab_test", AnalyticsEventPriority.High, "test_name", test, "variant", variant);
        }

        /// <summary>
        /// Track a device install - tracked once per device.
        /// This method is only tracked once per device - if it has already been tracked, this is a no-op.
        /// </summary>
        /// <param name="parameters">Additional non-standard parameters associated with this event</param>
        public void TrackInstall(params object[] parameters)
        {
            int installTracked = PlayerPrefs.GetInt(AnalyticsService.installTrackedPrefKey);
            // The flag is set even when the install event is skipped because AppIsInstalled says
            // the app was already installed. Either way the check runs only once per install.
            if (installTracked == 0)
            {
                // A missing AppIsInstalled hook counts as a fresh install.
                if (CymetecPlatform.AppIsInstalled == null || !CymetecPlatform.AppIsInstalled())
                {
                    SPLogger.Log("CymetecPlatform - Tracked install");
                    TrackSystemEvent("sys.install", parameters);
                }
                else
                {
                    SPLogger.LogWarning("CymetecPlatform - Did not track install");
                }
                PlayerPrefs.SetInt(AnalyticsService.installTrackedPrefKey, 1);
            }
        }

        /// <summary>
        /// Ensures a given event parameter can be tracked as is, otherwise requires it to be flattened. 
        /// For example, we support you logging an object with a bunch of properties, but that is just a flattened object - it has to be converted to 
        /// a list of parameters by the caller, and send those under standard params, such as "info" and "metadata"
        /// </summary>
        /// <param name="p">The value of the parameter. This</param>
        /// <returns>true if the object can be logged as is, false if the object must be flattened first</returns>
        bool ValidateEventParameter(object p)
        {
            bool isValid = true;

            if (p != null)
            {
                Type t = p.GetType();

                // Don't support objects with properties or class references (other than strings)
                if (supportedEventParamTypes.IndexOf(t) < 0 &&
                    !(p is Enum))
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        void ValidateTrackingParameters(object[] parameters)
        {
            // All checks run only in Debug builds, where bad pairs throw ArgumentException.
            // Release builds skip them, so TrackEvent's casts are the only guard there.
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                string error = null;
                if (parameters == null)
                {
                    error = "Parameters argument to tracking methods cannot be null - simply omit it if you have no parameters, but don't use null";
                }
                else if (parameters.Length % 2 != 0)
                {
                    error = "Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                }
                else
                {
                    for (int i = 0; i < parameters.Length; i += 2)
                    {
                        if (parameters[i] == null)
                        {
                            // i is the index in the array, so it counts in steps of 2: the second
                            // key is reported as "2th".
                            error = "The " + i + "th parameter in this analytics tracking call is null. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive. The string key cannot be null.";
                            break;
                        }

                        if (!(parameters[i] is string))
                        {
                            error = "The " + i + "th parameter with key: " + parameters[i].ToString() + " in this analytics tracking call is not a string. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                            break;
                        }

                        if (!ValidateEventParameter(parameters[i + 1]))
                        {
                            // A rejected value is never null, because null passes
                            // ValidateEventParameter, so the ToString call cannot fail here.
                            error = "The " + i + "th parameter with key: " + parameters[i] + " and value: " + parameters[i + 1].ToString() + " in this analytics tracking call is not of a supported Type. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                            break;
                        }
                    }
                }

                if (error != null)
                {
                    Debug.LogWarning(error);
                    throw new ArgumentException(error, "parameters");
                }
            }
        }

        /// <summary>
        /// Tracks the start of the game. 
        /// Note: this is an emergency override - if you use this, please remove it per Cymetec analytics team.
        /// </summary>
        /// <param name="level">
        /// The level to track as the level in this event - use an emergency level, unique from others this release.
        /// </param>
        /// <param name="parameters">Additional non-standard parameters associated with this event</param>
        public void TrackAppOpen(string level, params object[] parameters)
        {
            SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [1]");

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            // On the first call is_warm_start is false, since the field starts false. Every later
            // call in this process sends true, which tells cold starts from warm ones.
            TrackSystemEvent("sys.app_open", ConcatParameters(parameters, 
                "level", level, 
				"is_warm_start", isWarmStart));

			isWarmStart = true;
        }



        /// <summary>
        /// Tracks the start of the game
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="parameters">Additional non-standard parameters associated with this event</param>
        public void TrackAppOpen(int level, params object[] parameters)
        {
            SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [2]");

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.app_open", ConcatParameters(parameters, 
                "level", level,
				"is_warm_start", isWarmStart));

			isWarmStart = true;
        }

        public void TrackFirstTimeExperienceFlow(int step, bool complete, bool skipped, int duration, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.fte_flow", ConcatParameters(parameters,
                    "step", step,
                    "fte_complete", complete,
                    "skip", skipped,
                    "duration", duration));
        }

        /// <summary>
        /// Track payment immediate/deferred events
        /// expect amountUS to be the amount in Dollars * 1000 (fixed-point)
        /// so a user that spends $1.99 yields an amountUS of 1990, can be 0 when not used
        ///
        /// localCurrencyName should not be pushed capitalized, ie "USD" should be "usd"
        /// </summary> 
        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent(
                "sys.payment",
                ConcatParameters(parameters,
                                "context", context,
                                "payment_id", paymentId,
                                "success", success,
                                "error", error,
                                "amount_local", amountLocal,
                                "amount_us", amountUs,
                                "local_currency_type", localCurrencyName,
                                "special", special,
                                "special_id", specialId,
                                "store_sku", storeSku,
                                "game_sku", gameSku
                                ));
        }

        /// <summary>
        /// Tracks the user player leveling up in the game
        /// </summary>
        /// <param name="previousLevel">
        /// The level the user was before leveling up
        /// </param>
        /// <param name="level">
        /// The level that the user is now.
        /// </param>
        /// <param name="parameters">Additional non-standard parameters associated with this event</param>
        public void TrackLevelUp(string previousLevel, string level, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.level_up", ConcatParameters(parameters, 
                "previous_level", previousLevel, 
                "level", level));
        }

        /// <summary>
        /// Track registiration or account creation. type parameters should be:
        /// [cymetec, facebook, gamecenter, googleplus]. error is optional and
        /// defaults to 0.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="type">Type.</param>
        /// <param name="error">Error.</param>
        /// <param name="isNew">If set to <c>true</c> is new.</param>
        public void TrackRegistration(string email, string type, string error, bool isNew, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);

                if (string.IsNullOrEmpty(email))
                {
                    Debug.LogError("Error tracking registration. No email specified: " + email);
                    return;
                }

                if (string.IsNullOrEmpty(type))
                {
                    Debug.LogError("Error tracking registration. No type specified: " + email);
                    return;
                }
            }

            TrackSystemEvent("sys.registration", ConcatParameters(parameters, 
                "email", email, 
                "registration_type", type, 
                "error", error != null ? error : "0", 
                "is_new", isNew));
        }

        public void TrackViral(string type, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                if (string.IsNullOrEmpty(type))
                {
                    Debug.LogError("Error tracking viral. No type specified.");
                    return;
                }
            }

            TrackSystemEvent("sys.viral", ConcatParameters(parameters,
                "viral_type", type));
        }

        public void TrackPromo(string action, string type, string promoId, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.promo", ConcatParameters(parameters,
                "promo_id", promoId,
                "action", action,
                "type", type));
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                if (string.IsNullOrEmpty(achievementId))
                {
                    Debug.LogError("Error tracking achievement. No achievementId specified.");
                    return;
                }
            }

            TrackSystemEvent("sys.achievement", ConcatParameters(parameters, 
                "achievement_id", achievementId,
                "achievement_name", name,
                "achievement_system", achievementSystem));
        }

        /// <summary>
        /// Sys Events:
        /// Track connect.
        /// connection: type of connection (facebook)
        /// first_name: first name of the user on this connection service. (optional)
        /// last_name: last name of the user on this connection service. (optional)
        /// gender: male (M), female(F), unknown(U) or other(O) (optional)
        /// birth_year: confirmed full birth year. None if unknown (optional)
        /// birth_month: confirmed full birth month. None if unknown (optional)
        /// birth_day: confirmed full birth day. None if unknown (optional)
        /// id: service id for user. (optional)
        /// email: email of the user on this connection service.(optional)
        /// </summary>
        /// <param name="connection">Connection.</param>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="birthYear">Birth year.</param>
        /// <param name="birthMonth">Birth month.</param>
        /// <param name="birthDay">Birth day.</param>
        /// <param name="id">Identifier.</param>
        /// <param name="email">Email.</param>
        public void TrackConnect(
            string connection,
            string firstName,
            string lastName,
            Gender gender,
            int birthYear,
            int birthMonth,
            int birthDay,
            string id,
            string email,
            params object[] parameters)
        {
            string genderValue = "U";

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                if (string.IsNullOrEmpty(connection))
                {
                    Debug.LogError("Error tracking connect. No connection specified.");
                    return;
                }
            }

            string dateString;
            // Only the month is padded, so 1990, 3 and 7 give "1990-03-7". Days and single-digit
            // years are not padded.
            if (birthMonth < 10)
            {
                dateString = birthYear.ToString() + "-0" + birthMonth.ToString() + '-' + birthDay.ToString();
            }
            else
            {
                dateString = birthYear.ToString() + "-" + birthMonth.ToString() + '-' + birthDay.ToString();
            }

            if (gender == Gender.Unknown)
            {
                genderValue = "U";
            }
            else if (gender == Gender.Male)
            {
                genderValue = "M";
            }
            else if (gender == Gender.Female)
            {
                genderValue = "F";
            }
            else
            {
                genderValue = "O";
            }

            TrackSystemEvent("sys.connect", ConcatParameters(parameters, 
                "connection", connection, 
                "first_name", firstName, 
                "last_name", lastName, 
                "birthday", dateString, 
                "gender", genderValue, 
                "id", id, 
                "email", email));
        }

        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                if (adNetwork == null)
                {
                    Debug.LogError("Error tracking ad. Ad network cannot be null.");
                    return;
                }
            }

            // ad_failure_reason is given twice. TrackEvent writes the same key twice, so only one
            // value is kept.
            TrackSystemEvent("sys.ad", ConcatParameters(parameters, 
                "ad_event", adEvent.ToString().ToLowerInvariant(), 
                "ad_failure_reason", adFailureReason, 
                "is_backfill", isBackfill, 
                "ad_failure_reason", adFailureReason, 
                "ad_network", adNetwork, 
                "ad_type", adType.ToString().ToLowerInvariant()));
        }

        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            // Unlike the other checks, this null check runs in every build, so an event with no
            // network is always dropped.
            if (adNetwork == null)
            {
                Debug.LogError("Error tracking ad controller. Ad network cannot be null.");
                return;
            }

            TrackSystemEvent("sys.ad_controller", ConcatParameters(parameters,
                "ad_event", adEvent.ToString().ToLowerInvariant(),
                "ad_failure_reason", adFailureReason,
                "ad_network", adNetwork,
                "ad_type", adType.ToString().ToLowerInvariant()));
        }

        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                if (itemIds == null || itemBalances == null || itemBalanceChanges == null)
                {
                    Debug.LogError("TrackGameTransaction requires itemIds, itemBalances, and itemBalanceChanges to be non-null");
                    return;
                }
                if (itemIds.Length != itemBalances.Length || itemIds.Length != itemBalanceChanges.Length)
                {
                    Debug.LogError("TrackGameTransaction requires itemIds, itemBalances, and itemBalanceChanges to be the same length with one entry for each item that is changed in the transaction");
                    return;
                }
            }

            // A new id is made per call, so it is unique for each transaction, not for each item.
            string titanTransactionId = Guid.NewGuid().ToString("N");

			// Each item becomes its own event, and one shared transaction id ties them together.
			// For example, 3 items give 3 events.
			for (int i = 0; i < itemIds.Length; i++)
			{
				// itemCategoryIds is not among the arrays whose length is checked, so it needs at
				// least as many entries as itemIds.
				TrackSystemEvent("sys.game_transaction", ConcatParameters(parameters,
					"transaction_type", transactionType, 
					"memo", memo, 
					"titan_transaction_id", titanTransactionId,
					"context", context,
					"ledger_id", ledgerId,
					"quantity", itemBalanceChanges[i],
					"item_category_id", itemCategoryIds[i],
					"item_id", itemIds[i],
					"balance", itemBalances[i]));
			}
        }

        public void TrackHeartbeat(params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.heartbeat", parameters);
        }

        /// <summary>
        /// Tracks the OS dialogue interaction
        /// </summary>
        /// <param name="dialogueType">
        /// Dialogue type.
        /// </param>
        /// <param name="dialogueEvent">
        /// Dialogue event.
        /// </param>
        /// <param name="context">
        /// Context.
        /// </param>
        public void TrackOsDialogueInteraction(string dialogueType, string dialogueEvent, string context, params object[] parameters)
        {
            // Every value is lowercased so the server gets the same values whatever case the
            // caller used. A null value stays null and is sent as null.
            if (dialogueType != null)
            {
                dialogueType = dialogueType.ToLowerInvariant();
            }

            if (dialogueEvent != null)
            {
                dialogueEvent = dialogueEvent.ToLowerInvariant();
            }

            if (context != null)
            {
                context = context.ToLowerInvariant();
            }

            TrackSystemEvent("sys.os_dialogue", ConcatParameters(parameters, 
                "dialogue_type", dialogueType, 
                "dialogue_event", dialogueEvent, 
                "dialogue_context", context));
        }

        /// <summary>
        /// Tracks a notification for an Error.
        /// </summary>
        /// <param name="errorType">The type of error that's being tracked</param>
        /// <param name="parameters">Additional non-standard details associated with the error</param>
        public void TrackErrorNotification(string errorType, params object[] parameters)
        {
            TrackSystemEvent("sys.error_notification", ConcatParameters(parameters, "type", errorType));
        }

        /// <summary>
        /// Tracks a Startup Timing event.
        /// </summary>
        /// <param name="phase_completed">The milestone progress the game is reporting</param>
        /// <param name="phase_time">Time between the current milestone reached and the previous one</param>
        /// <param name="total_time">Time since game was launched clicked until now when phase_complete is complete</param>
        /// <param name="parameters">Additional non-standard details associated with the event</param>
        public void TrackStartupTimingEvent(string phase_completed, float phase_time, float total_time, params object[] parameters)
        {
            TrackSystemEvent("sys.startup_timing", ConcatParameters(parameters, "phase_completed", phase_completed, "phase_time", phase_time, "total_time", total_time));
        }

        /// <summary>
        /// Tracks the time it takes to install, measured from when the second sys_startup event fires until the user is in the main menu
        /// </summary>
        /// <param name="installTime">How many seconds it took to complete install</param>
        /// <param name="parameters">Additional non-standard details associated with the install event</param>
        public void TrackInstallTime(float installTime, params object[] parameters)
        {
            TrackSystemEvent("sys.install_time", ConcatParameters(parameters, "duration", installTime));
        }

        /// <summary>
        /// Tracks a notification when it is received by the device and the user taps on the notification.
        /// </summary>
        /// <param name="notificationType">The type of notification that was opened</param>
        /// <param name="notificationPayload">The payload of the notification that was opened</param>
        /// <param name="parameters">Additional non-standard details associated with the notification event</param>
        public void TrackNotificationOpen(string notificationType, string notificationPayload, params object[] parameters)
        {
            TrackSystemEvent("sys.notification", ConcatParameters(parameters, "notification_type", notificationType, "notification_payload", notificationPayload));
        }

        /// <summary>
        /// Track an event to be submitted to the analytics backend.
        /// Note: If you track an event too soon after startup, some data may be lost.
        /// </summary>
        /// <param name="eventType">"device" is a system event type, "custom" is for developer events</param>
        /// <param name="name">The name of the event</param>
        /// <param name="parameters">An array of name/value pairs (name is string. value is a supported value type)</param>
        public void TrackEvent(AnalyticsEventType eventType, string name, AnalyticsEventPriority priority, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }

            // Event names are lowercased, as are parameter keys below, so callers can use any
            // case. Values are left as they are.
            if (name != null)
            {
                name = name.ToLowerInvariant();
            }

            Event item = new Event();
            item.EventType = (int)eventType;
            item.Name = name;
            item.Parameters = new Dictionary<string, object>();
            // Pairs are read as key then value. Stopping at Length - 1 means a stray odd trailing
            // item is ignored outside Debug builds. Keys are cast to string and lowercased, so a
            // non-string key throws InvalidCastException and a null key throws
            // NullReferenceException here. A repeated key keeps its last value.
            for (int i = 0; i < parameters.Length - 1; i += 2)
            {
                item.Parameters[((string)parameters[i]).ToLowerInvariant()] = parameters[i + 1]; // enforce lower case param names
            }
            item.Priority = (int)priority;

            // if we have a 'time_override', then we use that instead of the current Time
            // Time override is populated with DateTime.ToFileTimeUtc() and you can use DateTime.FromFileTimeUtc() to convert it back.
            if (item.Parameters.ContainsKey("time_override"))
            {
                // The override must be boxed as a long holding DateTime.ToFileTimeUtc(). An int or
                // any other type throws InvalidCastException on the unboxing cast. The value is
                // turned into milliseconds since 1970-01-01 UTC, like the default branch, and
                // stays in the parameters as well.
                long timeOverrideFileTimeUTC = (long)item.Parameters["time_override"];
                DateTime timeOverrideDateTime = DateTime.FromFileTimeUtc(timeOverrideFileTimeUTC);
                item.Time = (long)(timeOverrideDateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
            else
            {
                // Event time is Unix epoch milliseconds in UTC. For example, 1 second after the
                // epoch is 1000.
                item.Time = (long)(System.DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }

            lock (flushLock)
            {
                // TrackEvent assumes pendingBatch.Events was set up in Awake. That only happens
                // when an API key is present, so tracking without a key depends on how EventBatch
                // sets up its list.
                pendingBatch.Events.Add(item);
            }

            if (IsVerbose)
            {
                Debug.Log("Tracking " + name + " batch has " + pendingBatch.Events.Count);
            }

            // Reaching 30 events triggers an early flush on top of the timed one. Without a device
            // token Flush does nothing, so this check keeps firing on every later event until a
            // token arrives.
            if (pendingBatch.Events.Count >= MaxEventsInBatch)
            {
                Flush();
            }
        }

        #region purely private stuff

        /// <summary>
        /// Every system event is sent as the Game type at High priority, and the checks run again
        /// inside TrackEvent.
        /// </summary>
        private void TrackSystemEvent(string name, params object[] parameters)
        {
            if (AnalyticsService.BuildType == AnalyticsBuildType.Debug)
            {
                this.ValidateTrackingParameters(parameters);
            }
            // all system events are high priority
            this.TrackEvent(AnalyticsEventType.Game, name, AnalyticsEventPriority.High, parameters);
        }

        private string PersistPendingBatch(EventBatch batch)
        {
            string batchId = batchRepository.Persist(batch);

            if (IsVerbose)
            {
                CymetecPlatform.Instance.BackgroundWork.Log("Persisted " + batch.Events.Count + " events with id " + batchId);
            }

            return batchId;
        }

        private void DeletePersistedBatch(string id)
        {
            batchRepository.Delete(id);

            if (IsVerbose)
            {
                Debug.Log("Deleted buffer id [" + id + "]");
            }
        }

        private void FlushPersistedBatches()
        {
            // set to true so that Flush() doesn't get called
            isFlushing = true;

            CymetecPlatform.Instance.BackgroundWork.ScheduleBackgroundWork(() =>
                {
                    foreach (string id in batchRepository.PersistedBatches)
                    {
                        if (IsVerbose)
                        {
                            CymetecPlatform.Instance.BackgroundWork.Log("Flushing existing batch id [" + id + "]");
                        }

                        byte[] existingBatch = batchRepository.Get(id);

                        // A stored batch that comes back null is treated as corrupt and deleted
                        // rather than retried, so a damaged file cannot block the batches after it
                        // on every start.
                        if (existingBatch == null)
                        {
                            CymetecPlatform.Instance.BackgroundWork.LogWarning("Batch id [" + id + "] was corrupt - removing");
                            batchRepository.Delete(id);
                        }
                        else
                        {
                            // Coroutines must be started on the main thread, so each stored batch
                            // is posted from there. Several posts for stored batches can therefore
                            // run at once.
                            CymetecPlatform.Instance.BackgroundWork.ExecuteInMainThread(() =>
                                {
                                    StartCoroutine(PostEventBuffer(existingBatch, id));
                                });
                        }
                    }
                }, () =>
                {
                    isFlushing = false;
                });
        }

        /// <summary>
        /// Triggers a flush of the pending events buffer to the backend. Does nothing if there are no pending events or deviceToken.
        /// </summary>
        public void Flush()
        {
            // The count and token are read outside the lock, so an event added after the check is
            // still swept into this batch by the copy below; it is not lost. Without a token
            // nothing is sent and events keep piling up in the pending batch, and TrackEvent calls
            // back here on every event once there are 30 or more.
            if (pendingBatch.Events.Count > 0 && deviceToken != null)
            {
                pendingBatch.DeviceToken = deviceToken;
                // The sequence starts at 1 and goes up once per flushed batch within this run.
                // Batches re-sent from storage keep whatever sequence was serialized with them.
                pendingBatch.Sequence = batchSequence++;
                pendingBatch.Session = analyticsSession;
                EventBatch batchToSend;

                lock (flushLock)
                {
                    // copy the pending batch, and create a new empty pending batch. Any events that we 
                    // add after will go the new batch
                    batchToSend = pendingBatch.Clone();;
                    pendingBatch.Events.Clear();
                }

                CymetecPlatform.Instance.BackgroundWork.ScheduleBackgroundWork(() =>
                {
                    // This and the steps below run through ScheduleBackgroundWork, and only the
                    // coroutine start is handed back to the main thread. The background code reads
                    // deviceToken and the IsVerbose flag without locking.
                    batchToSend.RemoveDuplicates();

                    if (IsVerbose)
                    {
                        string batchLog = "Flushing " + batchToSend.Events.Count + " events...\n";

                        foreach (Event e in batchToSend.Events)
                        {
                            batchLog += "\tName [" + e.Name + "] DupeIndex [" + e.DupeIndex + "]\n";
                        }

                        batchLog += "\tDevice Token: " + deviceToken;

                        CymetecPlatform.Instance.BackgroundWork.Log(batchLog);
                    }

                    // This counts events handed off for sending, not events the server accepted. A
                    // batch later dropped for being too large, or after too many failed tries, is
                    // still counted here.
                    numEventsFlushed += batchToSend.Events.Count;

                    // The batch is stored before it is posted, so a crash or a failed post leaves
                    // it on disk for FlushPersistedBatches to send at the next start or resume.
                    // The post deletes it once it succeeds or hits a final error.
                    string bufferId = PersistPendingBatch(batchToSend);
                    byte[] payload = batchToSend.Serialize();
                    CymetecPlatform.Instance.BackgroundWork.ExecuteInMainThread(() =>
                    {
                        StartCoroutine(PostEventBuffer(payload, bufferId));
                    });
                }, null);
            }
        }

        public int NumBatchesPosted { get { return numBatchesPosted; } }
        public int NumEventsFlushed { get { return numEventsFlushed; } }
        public int NumPendingEvents { get { return pendingBatch.Events.Count; } }

        private IEnumerator PostEventBuffer(byte[] payload, string bufferId)
        {
            // isPosting is one shared flag across all running posts, so the first post to finish
            // clears it even while others are still running.
            isPosting = true;

            bool isValid = true;

            if (payload == null)
            {
                Debug.LogError("Attempt to post a null event batch - will be ignored");
                isValid = false;
            }

            // 100 * 1024 = 102,400 bytes. A larger batch is dropped and its stored copy deleted,
            // since sending it again would never succeed.
            if (payload != null && payload.Length > 100 * 1024) // 100kb
            {
                Debug.LogWarning(String.Format("Attempt to post an event batch of size {0:n0}, which is too large to send - dropping", payload.Length));
                isValid = false;
            }

            if (!isValid)
            {
                if (bufferId != null)
                {
                    DeletePersistedBatch(bufferId);
                }

                isPosting = false;
                yield break;
            }

            // When offline or ForceOffline is set, nothing is sent and the stored copy is kept. It
            // goes out on the next FlushPersistedBatches, which runs after init and on resume.
            if (!ForceOffline && Application.internetReachability != NetworkReachability.NotReachable)
            {
                int numTries = 0;
                bool shouldRetry = true;

                while (shouldRetry)
                {
                    // numTries is 1 on the first pass, so the fifth pass gives up before sending.
                    // That means at most 4 POSTs, with 0.25 s waits before the 2nd, 3rd and 4th.
                    // When it gives up the stored copy is deleted, so the batch is lost.
                    if (++numTries == 5)
                    {
                        Debug.LogWarning("Failed multiple attempts to POST events - giving up");

                        if (bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);
                        }

                        isPosting = false;
                        yield break;
                    }

                    if (numTries > 1)
                    {
                        // wait a short period of time to resend
                        yield return new WaitForSeconds(postErrorWaitPeriod);
                    }

                    if (IsVerbose)
                    {
                        Debug.Log("POSTing batch...");
                    }

                    WWW request = new WWW("https://" + AnalyticsService.ApiKey + baseEventsUri, payload, titanHeaders);
                    yield return request;

                    if (!String.IsNullOrEmpty(request.error))
                    {
                        // Errors are matched as text in the WWW error string. 401, 400, 413 and
                        // 504 are treated as final and the stored batch is deleted. Any other
                        // error leaves shouldRetry true and loops again.
                        if (request.error.Contains("401 Unauthorized"))
                        {
                            shouldRetry = false;
                            Debug.LogWarning("Got Unauthorized from server, will not retry POST");
                        }
                        else if (request.error.Contains("400 Bad Request"))
                        {
                            Debug.LogWarning("Got Bad Request from server, will not retry POST");
                            shouldRetry = false;
                        }
                        else if (request.error.Contains("413"))
                        {
                            Debug.LogWarning("Got Entity Too Large from server. A batch was too large. Will not retry POST");
                            shouldRetry = false;
                        }
                        else if (request.error.Contains("504"))
                        {
                            Debug.LogWarning("Got Gateway Timeout from server. Assuming batch is too large and will not retry POST");
                            shouldRetry = false;
                        }
                        else
                        {
                            Debug.LogWarning("Unexpected error while POSTing analytics events: " + request.error);
                        }

                        // On a retryable error the stored copy is kept, so only a final error
                        // deletes it here. Giving up after too many tries deletes it above.
                        if (!shouldRetry && bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);
                        }
                    }
                    else
                    {
                        if (IsVerbose)
                        {
                            int statusCode = GetResponseStatusCode(request);
                            Debug.Log("POST complete with status " + statusCode);
                        }

                        // Success - delete the buffer
                        if (bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);

                            if (IsVerbose)
                            {
                                Debug.Log("Deleted persistent batch " + bufferId);
                            }
                        }

                        this.numBatchesPosted++;
                        shouldRetry = false;
                    }
                }
            }
            else
            {
                if (IsVerbose)
                {
                    // file will stay saved until a rerequest can be made when you re-gain connectivity
                    Debug.Log("Not POSTing events on schedule: ForceOffline = " + ForceOffline);
                }
            }

            isPosting = false;
        }

        int GetResponseStatusCode(WWW response)
        {
            string status;
            // With no status line, the code falls back on the error text alone and returns 200 or
            // 500.
            if (response.responseHeaders == null || !response.responseHeaders.ContainsKey("NULL"))
            {
                if (String.IsNullOrEmpty(response.error))
                {
                    return 200;
                }
                else
                {
                    Debug.LogWarning("WWW response has no status code with error [" + response.error + "]");
                    return 500; // assume error condition
                }
            }
            else
            {
                // The WWW class puts the HTTP status line under the "NULL" key, for example
                // "HTTP/1.1 200 OK". Splitting on spaces and taking the second part gives "200".
                status = response.responseHeaders["NULL"].Split(' ')[1];
                return Convert.ToInt32(status);
            }
        }

        public static void Instantiate(GameObject host)
        {
            // The Android subclass is added whatever the platform. GetComponent returns the first
            // AnalyticsService on the host, so a host that already has one may get that one back
            // instead.
            Type type = typeof(AnalyticsServiceAndroid);
            host.AddComponent(type);
            AnalyticsService.instance = host.GetComponent<AnalyticsService>();
            // Init is started on the new component so its coroutines belong to that GameObject.
            // Destroying the host stops registration, flushing and metrics.
            AnalyticsService.instance.StartCoroutine(AnalyticsService.instance.Init());
        }

        private static AnalyticsService instance;
        private string deviceToken;
        private EventBatch pendingBatch = new EventBatch();
        private int numBatchesPosted;
        private int numEventsFlushed;
        private bool isPosting;
        private bool isFlushing;
        protected IEventBatchRepository batchRepository;
        private string clientGeneratedId;
        private string analyticsSession = Guid.NewGuid().ToString("N");
		private int batchSequence = 1;
		private bool isWarmStart;
        private List<float> fpsSamples = new List<float>(2400); // just enough to track 20 seconds of FPS at 120fps 

        private IEnumerator HandleConnectivityChanges()
        {
            NetworkReachability previousReachability = Application.internetReachability;
            ReportNetworkState(previousReachability);

            while (true)
            {
                NetworkReachability currentReachability = Application.internetReachability;

                // transition not online to online and deviceToken isn't null indicates - yes, we can 
                // actually send events...
                if (currentReachability != previousReachability)
                {
                    // Events are flushed only when going from offline to online with a token.
                    // Stored batches are not sent again here; that happens on resume or at the
                    // next start.
                    if (previousReachability == NetworkReachability.NotReachable
                        && currentReachability != NetworkReachability.NotReachable
                        && deviceToken != null)
                    {
                        Flush();
                    }

                    ReportNetworkState(currentReachability);
                    previousReachability = currentReachability;
                }

                // The network is checked every 10 s, so a short drop in between may be missed.
                // Each change is sent as a high-priority device property.
                yield return new WaitForSeconds(10.0f);
            }
        }

        /// <summary>
        /// Sends current device network state as device properties
        /// </summary>
        /// <param name="currentReachability"></param>
        private void ReportNetworkState(UnityEngine.NetworkReachability currentReachability)
        {
            string connectionState = "none";
            // Carrier is sent as "cell" and LAN as "wifi". Anything else, including NotReachable,
            // is sent as "none".
            if (currentReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                connectionState = "cell";
            }
            else if (currentReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                connectionState = "wifi";
            }
            SetDeviceProperty("sys.network_state", connectionState);
        }

        #endregion

        /// <summary>
        /// A null extras array is treated as empty, and the standard array is returned as it is
        /// without copying.
        /// </summary>
        internal static object[] ConcatParameters(object[] extras, params object[] additional)
        {
            if (extras == null)
            {
                return additional;
            }
            else
            {
                // The caller's extras come first and the standard pairs last. When a key appears
                // in both, TrackEvent keeps the later one, so the standard value wins.
                object[] result = new object[extras.Length + additional.Length];
                extras.CopyTo(result, 0);
                additional.CopyTo(result, extras.Length);
                return result;
            }
        }
    }
}
