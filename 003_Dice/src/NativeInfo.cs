/*
 * Reports device and app details for an Android build, mostly by calling static string methods on
 * a Java helper class through GetStringFromAndroid, which turns any JNI failure into the text
 * "Unavailable". Most public getters take that result, optionally lowercase it, and URL-escape it
 * unless escapeUrl is false. Others read Unity's SystemInfo or Application, return fixed strings,
 * or read a GUID kept in PlayerPrefs. GetInfoDictionary and LogNativeInfo call many getters in
 * turn, so each of them makes a fresh round of native calls rather than reusing earlier results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public static class NativeInfo
{
	/// <summary>
	/// These are initial StringBuilder capacities for the getters below. A StringBuilder grows past
	/// its capacity, so these do not shorten any value.
	/// </summary>
	private const int APP_VERSION_MAX_LENGTH				= 32;
	private const int APP_BUILD_NUMBER_MAX_LENGTH			= 32;
	private const int DEVICE_BRAND_MAX_LENGTH				= 32;
	private const int PACKAGE_NAME_MAX_LENGTH				= 64;
	private const int LOCALE_MAX_LENGTH						= 32;
	private const int DEVICE_CARRIER_MAX_LENGTH				= 32;
	private const int DEVICE_MODEL_MAX_LENGTH				= 32;
	private const int ANDROID_ID_MAX_LENGTH					= 64;
	private const int DEVICE_ID_MAX_LENGTH					= 64;
	private const int SERIAL_NUMBER_MAX_LENGTH				= 64;
	private	const int OPEN_GL_ES_VERSION_MAX_LENGTH			= 64;

	/// <summary>
	/// The Unity player class and its static field are read to obtain the current activity whenever
	/// a Java method needs it as its argument.
	/// </summary>
	private	const string ANI_UNIT_PLAYER_JAVA_CLASS			= "com.unity3d.player.UnityPlayer";
	private	const string ANI_JAVA_CLASS					= "com.cymetec.unity.AndroidNativeInfo";
	private	const string ANI_CURRENT_ACTIVITY				= "currentActivity";
	/// <summary>
	/// These are names of static Java methods on the helper class. Each must match the Java side
	/// exactly, because AndroidJavaClass looks methods up by name at call time.
	/// </summary>
	private	const string ANI_GET_APP_VERSION				= "getAppVersionName";
	private	const string ANI_GET_APP_BUILD_NUMBER			= "getAppVersionCode";
	private	const string ANI_GET_DEVICE_BRAND				= "getDeviceBrand";
	private	const string ANI_GET_DEVICE_MODEL				= "getDeviceModel";
	private	const string ANI_GET_LOCALE						= "getLocale";
	private	const string ANI_GET_ANDROID_ID					= "getAndroidId";
	private	const string ANI_GET_DEVICE_CARRIER				= "getDeviceCarrier";
	private	const string ANI_GET_PACKAGE_NAME				= "getPackageName";
	private	const string ANI_GET_MAC_ADDRESS				= "getMacAddress";
	private	const string ANI_GET_DEVICE_ID					= "getDeviceId";
	private	const string ANI_GET_SERIAL_NUMBER				= "getSerialNumber";
	private	const string ANI_GET_OPEN_GL_ES_VERSION			= "getOpenGLESVersion";
	private const string ANI_GET_BATTERY_LEVEL				= "getBatteryLevel";

	private static string GetStringFromAndroid(string javaClassName, string methodName, bool passCurrentActivity = false)
	{
		string retVal = String.Empty;

		// Any exception from the class lookup, the method lookup or the Java call itself lands in
		// the catch below, so callers get a string rather than an exception.
		try
		{
			using (var jc = new AndroidJavaClass(javaClassName))
			{
				if (passCurrentActivity)
				{
					using (var unityPlayer = new AndroidJavaClass(ANI_UNIT_PLAYER_JAVA_CLASS))
					{
						// The activity is fetched anew on every call and passed as the Java
						// method's only argument.
						AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>(ANI_CURRENT_ACTIVITY);
						retVal = jc.CallStatic<string>(methodName, activity);
					}
				}
				else
				{
					// Without the flag the Java method is called with no arguments, so it must
					// exist on the Java side with no parameters.
					retVal = jc.CallStatic<string>(methodName);
				}
			}
		}
		catch (System.Exception)
		{
			// Callers pass this fallback on unchanged apart from their own lowercasing and
			// escaping, so GetDeviceBrand yields "unavailable" when the native call fails.
			retVal = "Unavailable";
			return retVal;
		}

		return retVal;
	}
	
	public static string GetAppVersion(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(APP_VERSION_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_APP_VERSION, true));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetAppBuildNumber(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(APP_BUILD_NUMBER_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_APP_BUILD_NUMBER, true));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetDeviceBrand(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(DEVICE_BRAND_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_BRAND));
		// Lowercased after fetching, so a brand returned as "Google" becomes "google".
		string retVal = sb.ToString().ToLower();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetPackageName(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(PACKAGE_NAME_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_PACKAGE_NAME, true));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetLocale(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(LOCALE_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_LOCALE));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetDeviceCarrier(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(DEVICE_CARRIER_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_CARRIER, true));
		string retVal = sb.ToString().ToLower();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static bool GetPushNotificationsEnabled()
	{
		// Always returns true; no native check is made.
		return true;
	}

	public static string GetOpenGLESVersion(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(OPEN_GL_ES_VERSION_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_OPEN_GL_ES_VERSION, true));
		string retVal = sb.ToString().ToLower();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetIdForVendor(bool escapeUrl = true)
	{
		// This is not a device value: GetEditorValue returns a GUID created on first call and kept
		// in PlayerPrefs, so it stays the same across launches until PlayerPrefs is cleared.
		string retVal = GetEditorValue("VendorId");
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetAdId(bool escapeUrl = true)
	{
		// Uses its own key, so this GUID is separate from the one GetIdForVendor returns.
		string retVal = GetEditorValue("AdId");
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	/// <summary>
	/// Returns the stored value under "Cymetec.Editor." plus name, or creates, stores and returns a
	/// new GUID on first call.
	/// </summary>
	private static string GetEditorValue(string name)
	{
		string val = null;
		string key = "Cymetec.Editor." + name;
		if (PlayerPrefs.HasKey(key))
		{
			val = PlayerPrefs.GetString(key);
		}
		else
		{
			val = Guid.NewGuid().ToString();
			PlayerPrefs.SetString(key, val);
		}

		return val;
	}
	
	public static string GetIMEI(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(DEVICE_ID_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_ID, true));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetSerialNumber(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(SERIAL_NUMBER_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_SERIAL_NUMBER));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetAndroidDeviceModel(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(DEVICE_MODEL_MAX_LENGTH);
		// Unlike GetDeviceModel, this value comes from the Java helper and keeps its original case
		// and spaces, changed only by URL escaping.
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_MODEL));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetAndroidID(bool escapeUrl = true)
	{
		StringBuilder sb = new StringBuilder(ANDROID_ID_MAX_LENGTH);
		sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_ANDROID_ID, true));
		string retVal = sb.ToString();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}
	
	// Use this instead of SystemInfo.deviceModel because we trim and replace whitespace with underscore and escape for URL parsing
	public static string GetDeviceModel(bool escapeUrl = true)
	{
		// For example, "Pixel 7, Pro" becomes "pixel_7__pro", because each space and each comma
		// turns into its own underscore.
		string retVal = SystemInfo.deviceModel.ToLower().Replace(' ', '_');
		retVal = retVal.Replace(',', '_');
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	// Use this instead of Application.systemLanguage because we want lowercase and we escape for URL parsing
	public static string GetSystemLanguage(bool escapeUrl = true)
	{
		// The enum name is lowercased, so SystemLanguage.English gives "english".
		string retVal = Application.systemLanguage.ToString().ToLower();
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}

	public static string GetMacAddress(bool colonDelimited = true)
	{
		string retVal = String.Empty;

		// The native string is returned as is, neither escaped nor lowercased; the "Unavailable"
		// fallback still applies.
		retVal = GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_MAC_ADDRESS, true);

		return retVal;
	}
	
	public static string GetOSName(bool escapeUrl = true)
	{
		// Usage warnings: Do not use in a switch (copy the result to a variable first)
		string retVal = String.Empty;

		retVal = "android";

		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}
	
	// Use this instead of SystemInfo.operatingSystem because we assume everything is iOS in GlobalDefines, and we want to strip out the OS name
	public static string GetOSVersion(bool escapeUrl = true)
	{
		string retVal = SystemInfo.operatingSystem;
		// For example, "Android OS 13 / API-33" splits on "OS" into "Android " and " 13 / API-33";
		// lowercasing the last part and removing its spaces gives "13/api-33". The split is
		// case-sensitive, and text with no "OS" is kept whole as the last part.
		string[] parts = retVal.Split(new string[]{"OS"}, StringSplitOptions.RemoveEmptyEntries);
		retVal = parts[parts.Length-1].ToLower().Replace(" ", string.Empty);
		return (escapeUrl)?WWW.EscapeURL(retVal):retVal;
	}
	
	/// <summary>
	/// Takes the first space-separated token of the last part after splitting on "OS", e.g.
	/// "Android OS 13 / API-33" gives "13".
	/// </summary>
	public static string GetOSVersionShort(bool escapeUrl = true)
	{
		string temp = SystemInfo.operatingSystem;
		string[] parts = temp.Split(new string[]{"OS"}, StringSplitOptions.RemoveEmptyEntries);
		parts = parts[parts.Length-1].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);

		// Only the first token is escaped and returned; the rest of the version text is dropped.
		return (escapeUrl)?WWW.EscapeURL(parts[0]):parts[0];
	}
	
	public static string GetPlatform()
	{
		// Usage warnings: Do not use in a switch (copy to a temporary variable first)
		// Should be the same as Device.Instance.Platform
		return "android";
	}
	
	public static string GetStore()
	{
		// Usage warnings: Do not use in a switch (copy to a temporary variable first)
		// Should be the same as Device.Instance.AcquisitionChannel
		return "google";
	}
	
	public static Cymetec.Store GetTitanStore()
	{
		string str = GetStore();
		// Any string other than the two checked maps to Store.Google, and that includes the
		// "google" that GetStore returns here.
		if (str == "itunes") return Cymetec.Store.Apple;
		if (str == "amazon") return Cymetec.Store.Amazon;
		return Cymetec.Store.Google;
	}

	public static float GetBatteryLevel()
	{
		// Convert.ToSingle parses the text using the current culture's number format.
		string batt = GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_BATTERY_LEVEL, true);
		return Convert.ToSingle(batt);
	}

	public static Dictionary<string, string> GetInfoDictionary(bool escapeUrl = true, bool macAddressWithColons = true)
	{
		// Values are gathered in a fixed order. mac_address, platform, store and device_id are
		// never URL-escaped, whatever escapeUrl says.
		Dictionary<string, string> dict = new Dictionary<string, string>();

		dict["app_version"] =								GetAppVersion(escapeUrl);
		dict["device_brand"] =								GetDeviceBrand(escapeUrl);
		dict["device_model"] =								GetDeviceModel(escapeUrl);
		dict["language"] =									GetSystemLanguage(escapeUrl);
		dict["mac_address"] =								GetMacAddress(macAddressWithColons);
		dict["os"] =										GetOSName(escapeUrl);
		dict["os_version"] =								GetOSVersion(escapeUrl);
		dict["package_name"] =								GetPackageName(escapeUrl);
		dict["platform"] =									GetPlatform();
		dict["imei"] =										GetIMEI(escapeUrl);
		dict["serial"] =									GetSerialNumber(escapeUrl);
		// Unity's own device identifier is stored directly, without escaping.
		dict["device_id"] =									(SystemInfo.deviceUniqueIdentifier);
		dict["device_carrier"] =							GetDeviceCarrier(escapeUrl);
		dict["store"] =										GetStore();
		
		return dict;
	}
	
	public static void LogNativeInfo(bool escapeUrl = true, bool macAddressWithColons = true)
	{
		// Starts with a newline so the first entry begins on its own line; all entries go out in a
		// single Debug.Log call.
		var sb = new StringBuilder("\n");
		
		sb.Append("NativeInfo: App Version = " + GetAppVersion(escapeUrl) + "\n");
		sb.Append("NativeInfo: App Build Number = " + GetAppBuildNumber(escapeUrl) + "\n");
		sb.Append("NativeInfo: Device Brand = " + GetDeviceBrand(escapeUrl) + "\n");
		sb.Append("NativeInfo: Device UID = " + SystemInfo.deviceUniqueIdentifier + "\n");
		sb.Append("NativeInfo: Device Model = " + GetDeviceModel(escapeUrl) + "\n");
		sb.Append("NativeInfo: System Language = " + GetSystemLanguage(escapeUrl) + "\n");
		sb.Append("NativeInfo: MAC Address = " + GetMacAddress(macAddressWithColons) + "\n");
		sb.Append("NativeInfo: OS Name = " + GetOSName(escapeUrl) + "\n");
		sb.Append("NativeInfo: OS Version = " + GetOSVersion(escapeUrl) + "\n");
		sb.Append("NativeInfo: OS Version Shortened = " + GetOSVersionShort(escapeUrl) + "\n");
		sb.Append("NativeInfo: Package Name = " + GetPackageName(escapeUrl) + "\n");
		sb.Append("NativeInfo: Platform = " + GetPlatform() + "\n");
		sb.Append("NativeInfo: Store = " + GetStore() + "\n");
		sb.Append("NativeInfo: Device Carrier = " + GetDeviceCarrier(escapeUrl) + "\n");
		sb.Append("NativeInfo: IMEI = " + GetIMEI(escapeUrl) + "\n");
		sb.Append("NativeInfo: Serial Number = " + GetSerialNumber(escapeUrl) + "\n");
		sb.Append("NativeInfo: Locale = " + GetLocale(escapeUrl) + "\n");
		sb.Append("NativeInfo: Android Device Model = " + GetAndroidDeviceModel(escapeUrl) + "\n");
		sb.Append("NativeInfo: Android ID = " + GetAndroidID(escapeUrl) + "\n");
		sb.Append("NativeInfo: PushNotifications = " + GetPushNotificationsEnabled() + "\n");
		// Always passes false, so the OpenGL ES version is logged unescaped even when escapeUrl is
		// true.
		sb.Append("NativeInfo: OpenGLES Version = " + GetOpenGLESVersion(false) + "\n");

		Debug.Log(sb.ToString());
	}
}
