/*
 * Shared vocabulary for an analytics and ads layer. It holds enums for ad lifecycle events, ad
 * kinds, build types, event priorities and categories, gender and store. It also holds const
 * string keys for device properties, system events and their parameters, and interfaces for ads,
 * error reporting, batch storage and native services. No type here holds state or runs logic, so
 * the numbers and strings themselves are the contract. Explicitly numbered enums keep their values
 * when members are reordered; implicitly numbered ones renumber whenever a member is inserted or
 * moved.
 */
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Each member has an explicit value from 0 to 11, so its number survives reordering; a new
	/// member needs an unused number such as 12 to leave existing values intact.
	/// </summary>
	public enum AdEvent {
		AD_LOAD_REQUESTED = 0,
		AD_LOAD_SUCCEEDED = 1,
		AD_LOAD_FAILED = 2,
		AD_DISPLAY_REQUESTED = 3,
		AD_DISPLAYED = 4,
		AD_DISPLAY_FAILED = 5,
		AD_DISMISSED = 6,
		AD_CLICKED = 7,
		AD_IMPRESSION = 8,
		AD_NETWORK_CONFIGURED = 9,
		AD_NETWORK_CONFIGURE_FAILED = 10,
		AD_LEAVE_APP = 11,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// NONE is 0, so a default-initialized AdType field reads as no ad type.
	/// </summary>
	public enum AdType {
		NONE = 0,
		BANNER = 1,
		INTERSTITIAL = 2,
		INCENTIVIZED = 3,
		OFFERWALL = 4,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Values are implicit: Debug is 0, Production 1 and AdHoc 2, so inserting a member before
	/// AdHoc changes its number.
	/// </summary>
	public enum AnalyticsBuildType {
		Debug,
		Production,
		AdHoc,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Both values are const, so they are copied into calling code at compile time; a change only
	/// takes effect in code that is rebuilt.
	/// </summary>
	public static class AnalyticsConstants {
		public const Int32 MaxBatchSize = 102400;
		public const Int32 MaxRetries = 5;
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Implicit values 0, 1 and 2 rise with importance, so a numeric test such as priority &gt;=
	/// Medium follows declaration order.
	/// </summary>
	public enum AnalyticsEventPriority {
		Low,
		Medium,
		High,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Game is 0 and so the default; members are numbered in declaration order, so reordering
	/// changes the number behind each name.
	/// </summary>
	public enum AnalyticsEventType {
		Game,
		DeviceProperty,
		UnregisterDeviceProperty,
		ClearDeviceProperties,
		ABTest,
		Business,
		Advertisement,
		Error,
		Custom,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Device property and system event names carry a sys. prefix, and most parameter keys do not.
	/// All are const strings compiled into their callers, so renaming a value needs those callers
	/// rebuilt.
	/// </summary>
	public static class AnalyticsSystemNames {
		public const String DeviceInfoAdvertisingIdentifierKey = "sys.advertising_id";
		public const String DeviceInfoIdentifierForVendorKey = "sys.vendor_id";
		public const String DeviceInfoImei = "sys.imei";
		public const String DeviceInfoMacAddress = "sys.mac_address";
		public const String DeviceInfoSerial = "sys.serial";
		public const String DeviceInfoAndroidId = "sys.android_id";
		public const String DeviceInfoPlatformKey = "sys.platform";
		public const String DeviceInfoVersionKey = "sys.version";
		public const String DeviceInfoSDKVersionKey = "sys.sdk_version";
		public const String DeviceInfoOSVersionKey = "sys.os_version";
		public const String DeviceInfoDeviceKey = "sys.device";
		public const String DeviceInfoModelKey = "sys.model";
		public const String DeviceInfoLocaleKey = "sys.locale";
		public const String DeviceInfoLatKey = "sys.lat";
		public const String DeviceInfoLngKey = "sys.lng";
		public const String DeviceInfoAgeKey = "sys.age";
		public const String DeviceInfoGenderKey = "sys.gender";
		public const String DeviceInfoUserIDKey = "sys.user_id";
		public const String DeviceInfoFacebookIDKey = "sys.facebook_id";
		public const String DeviceInfoStore = "sys.store";
		public const String DeviceInfoPushEnabled = "sys.push_enabled";
		public const String DeviceInfoPushToken = "sys.push_token";
		public const String DeviceInfoBundle = "sys.bundle";
		public const String DeviceInfoAppVersion = "sys.app_version";
		public const String DeviceInfoBuildType = "sys.build";
		public const String DeviceInfoSDKVersion = "sys.sdk_version";
		public const String DeviceInfoVersionCodeKey = "sys.android_version_code";
		public const String DeviceInfoClientGeneratedIdentifierKey = "sys.client_generated_id";
		public const String DeviceInfoNetworkStateKey = "sys.network_state";
		public const String DeviceInfoGooglePlayAdIdKey = "sys.google_advertising_id";
		public const String DeviceInfoSystemMemory = "sys.system_memory";
		public const String DeviceInfoGraphicsMemory = "sys.graphics_memory";
		public const String DeviceInfoBundleVersion = "sys.ios_bundle_version";
		public const String DeviceInfoGpuNameKey = "sys.gpu_name";
		public const String Install = "sys.install";
		public const String AppOpen = "sys.app_open";
		public const String FTEFlow = "sys.fte_flow";
		public const String LevelUp = "sys.level_up";
		public const String Payment = "sys.payment";
		public const String Registration = "sys.registration";
		public const String GameTransaction = "sys.game_transaction";
		public const String Viral = "sys.viral";
		public const String Promo = "sys.promo";
		public const String Achievement = "sys.achievement";
		public const String Connect = "sys.connect";
		public const String Ad = "sys.ad";
		public const String ABTest = "sys.ab_test";
		public const String AdController = "sys.ad_controller";
		public const String Heartbeat = "sys.heartbeat";
		public const String OsDialogue = "sys.os_dialogue";
		public const String ErrorNotification = "sys.error_notification";
		public const String StartupTiming = "sys.startup_timing";
		public const String InstallTime = "sys.install_time";
		public const String FrameRate = "sys.framerate";
		public const String PushNotification = "sys.notification";
		public const String ParamTxnType = "transaction_type";
		public const String ParamTxnMemo = "memo";
		/// <summary>
		/// These two keys end in a slash, unlike every other constant here, so they act as prefixes
		/// rather than complete keys.
		/// </summary>
		public const String ParamTxnItemName = "sys.item/";
		public const String ParamTxnBalanceName = "sys.balance/";
		/// <summary>
		/// Parameter strings repeat across the class: ParamAppOpenLevel and ParamLevelUpNewLevel
		/// are both "level", and ParamFteDuration and ParamInstallTime are both "duration". A key
		/// string alone therefore does not show which constant produced it.
		/// </summary>
		public const String ParamAppOpenLevel = "level";
		public const String ParamAppOpenWarmStart = "is_warm_start";
		public const String ParamFteStep = "step";
		public const String ParamFteComplete = "fte_complete";
		public const String ParamFteSkip = "skip";
		public const String ParamFteDuration = "duration";
		public const String ParamLevelUpPreviousLevel = "previous_level";
		public const String ParamLevelUpNewLevel = "level";
		/// <summary>
		/// ISO 4217 code for US dollars.
		/// </summary>
		public const String UsdCurrency = "USD";
		public const String ParamPaymentSuccess = "success";
		public const String ParamPaymentError = "error";
		public const String ParamPaymentAmountUS = "amount_us";
		public const String ParamPaymentLocalCurrencyType = "local_currency_type";
		public const String ParamPaymentAmountLocal = "amount_local";
		public const String ParamPaymentSpecialId = "special_id";
		public const String ParamPaymentSpecial = "special";
		public const String ParamPaymentStoreSku = "store_sku";
		public const String ParamPaymentGameSku = "game_sku";
		public const String ParamPaymentPaymentId = "payment_id";
		public const String ParamPaymentContext = "context";
		public const String ParamGameTransactionTransactionId = "titan_transaction_id";
		public const String ParamGameTransactionItemId = "item_id";
		public const String ParamGameTransactionItemQuantity = "quantity";
		public const String ParamGameTransactionItemBalance = "balance";
		public const String ParamGameTransactionType = "transaction_type";
		public const String ParamGameTransactionContext = "context";
		public const String ParamGameTransactionLedgerId = "ledger_id";
		public const String ParamGameTransactionMemo = "memo";
		public const String ParamGameTransactionCategoryId = "item_category_id";
		public const String ParamRegEmail = "email";
		public const String ParamRegType = "registration_type";
		public const String ParamRegError = "error";
		public const String ParamRegIsNew = "is_new";
		public const String ParamViralType = "viral_type";
		public const String ParamPromoAction = "action";
		public const String ParamPromoType = "type";
		public const String ParamPromoId = "promo_id";
		public const String ParamAchievementId = "achievement_id";
		public const String ParamAchievementName = "achievement_name";
		public const String ParamAchievementSystem = "achievement_system";
		public const String ParamConnection = "connection";
		public const String ParamConnectFirstName = "first_name";
		public const String ParamConnectLastName = "last_name";
		public const String ParamConnectGender = "gender";
		public const String ParamConnectDateOfBirthYear = "birth_year";
		public const String ParamConnectDateOfBirthMonth = "birth_month";
		public const String ParamConnectDateOfBirthDay = "birth_day";
		public const String ParamConnectDateOfBirth = "birthday";
		public const String ParamConnectId = "id";
		public const String ParamConnectEmail = "email";
		public const String paramChannelId = "channel_id";
		public const String ParamAdEvent = "ad_event";
		public const String ParamAdIsBackfill = "is_backfill";
		public const String ParamAdFailureReason = "ad_failure_reason";
		public const String ParamAdNetwork = "ad_network";
		public const String ParamAdType = "ad_type";
		public const String ParamABTestName = "test_name";
		public const String ParamABTestVariant = "variant";
		public const String ParamOsDialogueType = "dialogue_type";
		public const String paramOsDialogueEvent = "dialogue_event";
		public const String paramOsDialogueContext = "dialogue_context";
		public const String ParamErrorNotificationType = "type";
		public const String ParamStartupTimingPhaseCompleted = "phase_completed";
		public const String ParamStartupTimingPhaseTime = "phase_time";
		public const String ParamStartupTimingTotalTime = "total_time";
		public const String ParamInstallTime = "duration";
		public const String ParamBatteryLevel = "battery_level";
		public const String ParamNotificationType = "notification_type";
		public const String ParamNotificationPayload = "notification_payload";
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Each member is spelled like the Android permission constant of the same name, so ToString()
	/// yields that name directly. Its 24 members are numbered 0 to 23 in alphabetical order, so
	/// inserting one in order shifts every later value.
	/// </summary>
	public enum DangerousAndroidPermission {
		ACCESS_COARSE_LOCATION,
		ACCESS_FINE_LOCATION,
		ADD_VOICEMAIL,
		BODY_SENSORS,
		CALL_PHONE,
		CAMERA,
		GET_ACCOUNTS,
		PROCESS_OUTGOING_CALLS,
		READ_CALENDAR,
		READ_CALL_LOG,
		READ_CONTACTS,
		READ_EXTERNAL_STORAGE,
		READ_PHONE_STATE,
		READ_SMS,
		RECEIVE_MMS,
		RECEIVE_SMS,
		RECEIVE_WAP_PUSH,
		RECORD_AUDIO,
		SEND_SMS,
		USE_SIP,
		WRITE_CALENDAR,
		WRITE_CALL_LOG,
		WRITE_CONTACTS,
		WRITE_EXTERNAL_STORAGE,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Unknown is 0, so an unset Gender field reads as Unknown rather than a real value.
	/// </summary>
	public enum Gender {
		Unknown,
		Male,
		Female,
		Other,
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Banners are set up, shown, hidden, paused and resumed, while interstitial, incentivized,
	/// offer wall and contextual ads each come as a Load and Show pair. Incentivized and contextual
	/// calls take the same string key (zoneId or context) in both the Load and the Show, and
	/// IsIncentivizedAvailable answers for a single zoneId.
	/// </summary>
	public interface IAdsManager {
		void Init();
		/// <summary>
		/// Banner placement is given as whole-number x, y, width and height.
		/// </summary>
		void InitializeBanner(Int32 x, Int32 y, Int32 width, Int32 height);
		void ShowBanner();
		void HideBanner();
		void PauseBanners();
		/// <summary>
		/// Only resuming takes an option, forceRefresh; pausing takes none.
		/// </summary>
		void UnpauseBanners(Boolean forceRefresh);
		void LoadInterstitial();
		void ShowInterstitial();
		void LoadIncentivized(String zoneId);
		void ShowIncentivized(String zoneId);
		void LoadOfferWall();
		void ShowOfferWall();
		void LoadContextual(String context);
		void ShowContextual(String context);
		void SetUserId(String userId);
		void TrackAd(String msg);
		void TrackAdController(String msg);
		/// <summary>
		/// The price is an Int32 named in US cents, so an item at 0.99 dollars is passed as 99,
		/// with the currency as a separate string.
		/// </summary>
		void TrackIap(String item, Int32 priceUSCents, String currency);
		void SetInterstitialKeywords(Dictionary<String, String> keywords);
		Boolean IsIncentivizedAvailable(String zoneId);
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Init takes the platform config. The other members send log lines and exceptions, send error
	/// text split into condition, stack trace and type strings, or set user and categorized custom
	/// attribute values.
	/// </summary>
	public interface IErrorReporter {
		void Init(CymetecPlatformConfig config);
		void Log(String message);
		void SetTitanToken(String titanToken);
		void SetCustomData(String category, String attributeName, String attributeValue);
		void SetUserName(String username);
		void ReportException(Exception exception);
		void ReportError(String condition, String stackTrace, String type);
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Batches are addressed by string ids: Persist stores a batch and returns its id,
	/// PersistedBatches lists stored ids, Get returns a stored batch as raw bytes and Delete
	/// removes one by id.
	/// </summary>
	public interface IEventBatchRepository {
		String Persist(EventBatch batch);
		void Delete(String id);
		IEnumerable<String> PersistedBatches {
			get;
		}
		Byte[] Get(String id);
		/// <summary>
		/// OnPersisted and OnDeleted are plain Action properties, not events, so assigning with =
		/// replaces any earlier handler and invoking code must allow for null.
		/// </summary>
		Action OnPersisted {
			get;
			set;
		}
		Action OnDeleted {
			get;
			set;
		}
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Only GetExistingCrashSummary returns a value, as a string; the other members are
	/// fire-and-forget void calls.
	/// </summary>
	public interface INativeServices {
		void TryToApproveNotifications(Boolean silent);
		/// <summary>
		/// The delay is given in whole seconds as an Int32.
		/// </summary>
		void ScheduleLocalPushNotification(String msg, Int32 secondsUntilShown);
		void ClearLocalPushNotifications();
		void Crash();
		void SetHockeyAppUserId(String id);
		String GetExistingCrashSummary();
		void NotifyCymetecPlatformReady();
		void GetStashedHockeyAppCrashes();
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// The value is a const string, copied into callers at compile time, so code built against an
	/// older value keeps it until rebuilt.
	/// </summary>
	public static class SPSDKInfo {
		public const String version = "2.7.4";
	}
}
namespace Cymetec {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Values are implicit from 0 in declaration order, so the first member is also the default.
	/// </summary>
	public enum Store {
		Apple,
		Google,
		Amazon,
	}
}
