using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Services.Networking;
using UnityEngine;
namespace TorneVik.Services.Networking
{
    /// <summary>
    /// Platform dependant classes that implement DeviceInfo should mirror the Cocoa version of this
    /// class ( TELRILIADeviceInfo ).
    /// </summary>
    public class UnityDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These are only initial capacities for the StringBuilders in the getters. A StringBuilder
        /// grows past its capacity, so longer native values are kept whole, not cut off.
        /// </summary>
        const int APP_VERSION_MAX_LENGTH = 32;
        const int APP_BUILD_NUMBER_MAX_LENGTH = 32;
        const int DEVICE_BRAND_MAX_LENGTH = 32;
        const int PACKAGE_NAME_MAX_LENGTH = 64;
        const int LOCALE_MAX_LENGTH = 32;
        const int DEVICE_CARRIER_MAX_LENGTH = 32;
        const int DEVICE_MODEL_MAX_LENGTH = 32;
        const int ANDROID_ID_MAX_LENGTH = 64;
        const int DEVICE_ID_MAX_LENGTH = 64;
        const int SERIAL_NUMBER_MAX_LENGTH = 64;
        const int OPEN_GL_ES_VERSION_MAX_LENGTH = 64;

        /// <summary>
        /// These name the Java class and static field used to reach the current Android activity,
        /// which some native methods take as their only argument.
        /// </summary>
        const string ANI_UNIT_PLAYER_JAVA_CLASS = "com.unity3d.player.UnityPlayer";
        const string ANI_JAVA_CLASS = "com.cymetec.androidnativeinfo.AndroidNativeInfo";
        const string ANI_CURRENT_ACTIVITY = "currentActivity";

        /// <summary>
        /// Names of static methods on the native info class. Each getter passes one of them to
        /// GetStringFromAndroid.
        /// </summary>
        const string ANI_GET_APP_VERSION = "getAppVersionName";
        const string ANI_GET_APP_BUILD_NUMBER = "getAppVersionCode";
        const string ANI_GET_DEVICE_BRAND = "getDeviceBrand";
        const string ANI_GET_DEVICE_MODEL = "getDeviceModel";
        const string ANI_GET_LOCALE = "getLocale";
        const string ANI_GET_ANDROID_ID = "getAndroidId";
        const string ANI_GET_DEVICE_CARRIER = "getDeviceCarrier";
        const string ANI_GET_PACKAGE_NAME = "getPackageName";
        const string ANI_GET_MAC_ADDRESS = "getMacAddress";
        const string ANI_GET_DEVICE_ID = "getDeviceId";
        const string ANI_GET_SERIAL_NUMBER = "getSerialNumber";
        const string ANI_GET_OPEN_GL_ES_VERSION = "getOpenGLESVersion";


        /// <summary>
        /// Used only by LogNativeInfo.
        /// </summary>
        static readonly ILogger Logger = LogManager.Instance.GetLogger();
      

        /// <summary>
        /// Rebuild runs last, so the instance is fully populated when the constructor returns.
        /// </summary>
        public UnityDeviceInfo(int game, string bundle, BuildType buildType)
        {
            Bundle = bundle;
            Game = game;
            BuildType = buildType;
            Rebuild();
        }

        /// <summary>
        /// Only the constructor calls Rebuild, so this replacement of the device locale lasts for
        /// the life of the instance.
        /// </summary>
        public void OverrideLanguage(string language) {
            Locale = language;
        }

        /// <summary>
        /// Adds nothing to the base; the query string format comes entirely from DeviceInfo.
        /// </summary>
        public override String ToQueryString()
        {
            return base.ToQueryString();
        }

        /// <summary>
        /// Only Version is fetched unescaped. Device, Locale, AndroidId, IMEI and OS use the
        /// getters' default escapeUrl of true, so they hold URL-escaped text. MacAddress is never
        /// escaped.
        /// </summary>
        void Rebuild()
        {
            Version = GetAppVersion(false);
            MacAddress = GetMacAddress();
            PlatformStore = GetStore();
            Platform = GetPlatform();
            OS = GetOSVersionShort();
            Device = GetAndroidDeviceModel();
            Locale = GetLocale();
            PushEnabled = UnityDeviceInfo.GetPushNotificationsEnabled();
            AndroidId = GetAndroidID();
            IMEI = GetIMEI();

            // AdId is set only when this key exists; otherwise it keeps whatever value DeviceInfo
            // gives it. This key is separate from the one GetAdId uses.
            if (PlayerPrefs.HasKey("GoogleAdId"))
                AdId = PlayerPrefs.GetString("GoogleAdId");
        }

        /// <summary>
        /// Generic function for fetching strings from Android as static methods
        /// </summary>
        static string GetStringFromAndroid(string javaClassName, string methodName, bool passCurrentActivity = false)
        {
            string retValue = String.Empty;

            try
            {
                // The using block releases the Java class reference once the call returns. Any
                // exception from creating the class or calling the method is caught below.
                using (var jClass = new AndroidJavaClass(javaClassName))
                {
                    // With passCurrentActivity set, the Java method receives the current activity
                    // as its single argument; otherwise it is called with no arguments. The
                    // getters pass true for version, build number, package name, carrier, OpenGL
                    // ES version, device id, Android id and MAC address.
                    if (passCurrentActivity)
                    {
                        //get class for UnityPlayer
                        using (var jActivityClass = new AndroidJavaClass(UnityDeviceInfo.ANI_UNIT_PLAYER_JAVA_CLASS))
                        {
                            AndroidJavaObject jActivity = jActivityClass.GetStatic<AndroidJavaObject>(UnityDeviceInfo.ANI_CURRENT_ACTIVITY);
                            retValue = jClass.CallStatic<string>(methodName, jActivity);
                        }
                    }
                    else
                    {
                        retValue = jClass.CallStatic<string>(methodName);
                    }
                }
            }
            catch (Exception) // thrown on unsupported platform
            {
                // Callers get this text instead of an exception. Getters that lower-case their
                // result turn it into "unavailable" for brand, carrier and OpenGL ES version.
                retValue = "Unavailable";
            }

            return retValue;
        }

        /// <summary>
        /// A non-empty override stored under this key wins, and it is returned as stored, without
        /// URL escaping even when escapeUrl is true.
        /// </summary>
        public static string GetAppVersion(bool escapeUrl = true)
        {
            // Dev can specify a version with this key.  It won't be honored
            // in release TELRILIA binaries (i.e the ones submitted to the stores)
            string overrideVersion = PlayerPrefs.GetString("Version.Override");

            // A missing key and an empty stored value both yield an empty string here, so either
            // case falls through to the native value.
            if (!String.IsNullOrEmpty(overrideVersion))
            {
                return overrideVersion;
            }

            StringBuilder appVersionValue = new StringBuilder(UnityDeviceInfo.APP_VERSION_MAX_LENGTH);
            appVersionValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_APP_VERSION, true));
            string retValue = appVersionValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// Same native pattern as GetAppVersion, with no override key.
        /// </summary>
        public static string GetAppBuildNumber(bool escapeUrl = true)
        {
            StringBuilder appBuildNumberValue = new StringBuilder(UnityDeviceInfo.APP_BUILD_NUMBER_MAX_LENGTH);
            appBuildNumberValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_APP_BUILD_NUMBER, true));
            string retValue = appBuildNumberValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        public static string GetDeviceBrand(bool escapeUrl = true)
        {
            StringBuilder deviceBrandValue = new StringBuilder(UnityDeviceInfo.DEVICE_BRAND_MAX_LENGTH);
            deviceBrandValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_DEVICE_BRAND));
            // Lower-cased before escaping, so a native "Brand" becomes "brand".
            string retValue = deviceBrandValue.ToString().ToLower();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        public static string GetPackageName(bool escapeUrl = true)
        {
            StringBuilder packageNameValue = new StringBuilder(UnityDeviceInfo.PACKAGE_NAME_MAX_LENGTH);
            packageNameValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_PACKAGE_NAME, true));
            string retValue = packageNameValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// The native locale method is called without the activity.
        /// </summary>
        public static string GetLocale(bool escapeUrl = true)
        {
            StringBuilder localeValue = new StringBuilder(UnityDeviceInfo.LOCALE_MAX_LENGTH);
            localeValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_LOCALE));
            string retValue = localeValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        public static string GetDeviceCarrier(bool escapeUrl = true)
        {
            StringBuilder deviceCarrierValue = new StringBuilder(UnityDeviceInfo.DEVICE_CARRIER_MAX_LENGTH);
            deviceCarrierValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_DEVICE_CARRIER, true));
            string retValue = deviceCarrierValue.ToString().ToLower();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// No device query is made; Rebuild and LogNativeInfo always report true.
        /// </summary>
        public static bool GetPushNotificationsEnabled()
        {
            return true;
        }

        /// <summary>
        /// LogNativeInfo calls this with false, so its logged OpenGL ES line is never escaped.
        /// </summary>
        public static string GetOpenGLESVersion(bool escapeUrl = true)
        {
            StringBuilder openGLESVersionValue = new StringBuilder(UnityDeviceInfo.OPEN_GL_ES_VERSION_MAX_LENGTH);
            openGLESVersionValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_OPEN_GL_ES_VERSION, true));
            string retValue = openGLESVersionValue.ToString().ToLower();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// This value does not come from the device. It is the per-name GUID from GetEditorValue,
        /// stored under "VendorId", so it differs from the one GetAdId returns.
        /// </summary>
        public static string GetIdForVendor(bool escapeUrl = true)
        {
            string vendorId = GetEditorValue("VendorId");
            return escapeUrl ? WWW.EscapeURL(vendorId) : vendorId;
        }

        /// <summary>
        /// Reads the GUID stored under "AdId" through GetEditorValue, not the "GoogleAdId" key that
        /// Rebuild reads.
        /// </summary>
        public static string GetAdId(bool escapeUrl = true)
        {
            string adId = GetEditorValue("AdId");
            return escapeUrl ? WWW.EscapeURL(adId) : adId;
        }

        static string GetEditorValue(string name)
        {
            string vendorId = null;

            // Let's store it as a player preference.

            string key = "Cymetec.Editor." + name;
            // A GUID is made on first use and saved under "Cymetec.Editor." plus the name. Later
            // calls return that same value until player prefs are cleared. An existing key is
            // returned as is, even when empty.
            if (PlayerPrefs.HasKey(key))
            {
                vendorId = PlayerPrefs.GetString(key);
            }

            if (vendorId == null)
            {
                vendorId = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(key, vendorId);
            }

            return vendorId;
        }

        /// <summary>
        /// Calls the native getDeviceId method with the activity. The result is reported under
        /// "imei", separate from the "device_id" entry in GetInfoDictionary.
        /// </summary>
        public static string GetIMEI(bool escapeUrl = true)
        {
            StringBuilder imeiValue = new StringBuilder(UnityDeviceInfo.DEVICE_ID_MAX_LENGTH);
            imeiValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_DEVICE_ID, true));
            string retValue = imeiValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// The native serial number method is called without the activity.
        /// </summary>
        public static string GetSerialNumber(bool escapeUrl = true)
        {
            StringBuilder serialNumberValue = new StringBuilder(UnityDeviceInfo.SERIAL_NUMBER_MAX_LENGTH);
            serialNumberValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_SERIAL_NUMBER));
            string retValue = serialNumberValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        /// <summary>
        /// This is the native model string, which Rebuild stores in Device. GetInfoDictionary
        /// reports GetDeviceModel instead.
        /// </summary>
        public static string GetAndroidDeviceModel(bool escapeUrl = true)
        {
            StringBuilder androidModelValue = new StringBuilder(UnityDeviceInfo.DEVICE_MODEL_MAX_LENGTH);
            androidModelValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_DEVICE_MODEL));
            string retValue = androidModelValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        public static string GetAndroidID(bool escapeUrl = true)
        {
            StringBuilder androidIDValue = new StringBuilder(UnityDeviceInfo.ANDROID_ID_MAX_LENGTH);
            androidIDValue.Append(UnityDeviceInfo.GetStringFromAndroid(UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_ANDROID_ID, true));
            string retValue = androidIDValue.ToString();

            return escapeUrl ? WWW.EscapeURL(retValue) : retValue;
        }

        public static string GetDeviceModel(bool escapeUrl = true)
        {
            // Uses Unity's model string instead of the native one, lower-cased, with spaces and
            // commas replaced by underscores. For example, "Model A1,2" becomes "model_a1_2".
            string deviceModel = SystemInfo.deviceModel.ToLower().Replace(' ', '_');
            deviceModel = deviceModel.Replace(',', '_');
            return escapeUrl ? WWW.EscapeURL(deviceModel) : deviceModel;
        }

        public static string GetSystemLanguage(bool escapeUrl = true)
        {
            // The SystemLanguage enum name is lower-cased, so SystemLanguage.English gives
            // "english".
            string sysLang = Application.systemLanguage.ToString().ToLower();
            return escapeUrl ? WWW.EscapeURL(sysLang) : sysLang;
        }

        /// <summary>
        /// Returns the native string as is, with no escaping or case change, or "Unavailable" when
        /// the call fails.
        /// </summary>
        public static string GetMacAddress(bool colonDelimited = true)
        {
            string mac = String.Empty;

            mac = UnityDeviceInfo.GetStringFromAndroid(
                UnityDeviceInfo.ANI_JAVA_CLASS,
                UnityDeviceInfo.ANI_GET_MAC_ADDRESS, true);

            return mac;
        }


        /// <summary>
        /// A fixed "android"; nothing is read from the device.
        /// </summary>
        public static string GetOSName(bool escapeUrl = true)
        {
            string osName = String.Empty;
            osName = "android";
            return escapeUrl ? WWW.EscapeURL(osName) : osName;
        }

        public static string GetOSVersion(bool escapeUrl = true)
        {
            string osver = SystemInfo.operatingSystem;

            // The split is case-sensitive and drops empty pieces. "Android OS 10 / API-29" splits
            // into "Android " and " 10 / API-29".
            string[] tokens = osver.Split(new string[] { "OS" }, StringSplitOptions.RemoveEmptyEntries);
            // The last piece is lower-cased and all its spaces removed, so " 10 / API-29" becomes
            // "10/api-29".
            osver = tokens[tokens.Length - 1].ToLower().Replace(" ", String.Empty);

            return escapeUrl ? WWW.EscapeURL(osver) : osver;
        }

        /// <summary>
        /// Reads the same SystemInfo.operatingSystem text as GetOSVersion, for example "Android OS
        /// 10 / API-29", but keeps the case and returns only the first word. Rebuild stores the
        /// result in OS.
        /// </summary>
        public static string GetOSVersionShort(bool escapeUrl = true)
        {
            string osver = SystemInfo.operatingSystem;

            string[] tokens = osver.Split(new string[] { "OS" }, StringSplitOptions.RemoveEmptyEntries);
            // Takes the last piece after splitting on "OS" and keeps its first word. With the
            // example above, " 10 / API-29" gives "10".
            string[] osverTokens = tokens[tokens.Length - 1].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            string osverShort = osverTokens[0];

            return escapeUrl ? WWW.EscapeURL(osverShort) : osverShort;
        }
         
        /// <summary>
        /// A fixed value. GetInfoDictionary and LogNativeInfo write its enum name.
        /// </summary>
        public static Platform GetPlatform()
        {
            return Platform.Android;
        }

        public static PlatformStore GetStore() {
            return PlatformStore.Default;
        }

        /// <summary>
        /// Builds a new dictionary with 13 entries on each call and caches nothing, so every entry
        /// repeats its native or SystemInfo lookup. The platform, store and device_id entries are
        /// never escaped.
        /// </summary>
        public static Dictionary<string, String> GetInfoDictionary(bool escapeUrl = true)
        {
            var retVal = new Dictionary<string, String>();
            
            retVal["app_version"] = UnityDeviceInfo.GetAppVersion(escapeUrl);
            retVal["device_brand"] = UnityDeviceInfo.GetDeviceBrand(escapeUrl);
            retVal["device_model"] = UnityDeviceInfo.GetDeviceModel(escapeUrl);
            retVal["language"] = UnityDeviceInfo.GetSystemLanguage(escapeUrl);
            retVal["os"] = UnityDeviceInfo.GetOSName(escapeUrl);
            retVal["os_version"] = UnityDeviceInfo.GetOSVersion(escapeUrl);
            retVal["package_name"] = UnityDeviceInfo.GetPackageName(escapeUrl);
            retVal["platform"] = UnityDeviceInfo.GetPlatform().ToString();
            retVal["imei"] = UnityDeviceInfo.GetIMEI(escapeUrl);
            retVal["serial"] = UnityDeviceInfo.GetSerialNumber(escapeUrl);
            // Taken from Unity's SystemInfo, not from the native getDeviceId method.
            retVal["device_id"] = SystemInfo.deviceUniqueIdentifier;
            retVal["device_carrier"] = UnityDeviceInfo.GetDeviceCarrier(escapeUrl);
            retVal["store"] = UnityDeviceInfo.GetStore().ToString();

            return retVal;
        }

        public static void LogNativeInfo(bool escapeUrl = true)
        {
            // The leading newline puts the first entry on its own line in the log. Every getter is
            // called afresh, and the whole text goes out as one Debug message.
            StringBuilder nativeInfo = new StringBuilder("\n");
            nativeInfo.Append("NativeInfo: App Version = " +
                UnityDeviceInfo.GetAppVersion(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: App Build Number = " +
                UnityDeviceInfo.GetAppBuildNumber(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Device Brand = " +
                UnityDeviceInfo.GetDeviceBrand(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Device UID = " +
                SystemInfo.deviceUniqueIdentifier + "\n");
            nativeInfo.Append("NativeInfo: Device Model = " +
                UnityDeviceInfo.GetDeviceModel(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: System Language = " +
                UnityDeviceInfo.GetSystemLanguage(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: OS Name = " +
                UnityDeviceInfo.GetOSName(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: OS Version = " +
                UnityDeviceInfo.GetOSVersion(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: OS Version Shortened = " +
                UnityDeviceInfo.GetOSVersionShort(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Package Name = " +
                UnityDeviceInfo.GetPackageName(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Platform = " +
                UnityDeviceInfo.GetPlatform() + "\n");
            nativeInfo.Append("NativeInfo: Store = " +
                UnityDeviceInfo.GetStore() + "\n");
            nativeInfo.Append("NativeInfo: Device Carrier = " +
                UnityDeviceInfo.GetDeviceCarrier(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: IMEI = " +
                UnityDeviceInfo.GetIMEI(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Serial Number = " +
                UnityDeviceInfo.GetSerialNumber(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Locale = " +
                UnityDeviceInfo.GetLocale(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Android Device Model = " +
                UnityDeviceInfo.GetAndroidDeviceModel(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: Android ID = " +
                UnityDeviceInfo.GetAndroidID(escapeUrl) + "\n");
            nativeInfo.Append("NativeInfo: PushNotifications = " +
                UnityDeviceInfo.GetPushNotificationsEnabled() + "\n");
            nativeInfo.Append("NativeInfo: OpenGLES Version = " +
                UnityDeviceInfo.GetOpenGLESVersion(false) + "\n");
            UnityDeviceInfo.Logger.Debug(nativeInfo.ToString());
        }
    }
}
