/*
 * Implements the native services for Android. Each method wraps a Java helper class in a
 * short-lived AndroidJavaClass inside a using block, so the JNI reference is released right after
 * the single static call. Members with no Android work either have empty bodies or return null.
 */
using UnityEngine;

namespace Cymetec
{
	public class NativeServicesAndroid : INativeServices
	{
		public void TryToApproveNotifications(bool silent)
		{
			// Do nothing, Android doesn't need this
		}

		public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
		{
			using (var jc = new AndroidJavaClass("com.cymetec.unity.UnitySupport"))
			{
				jc.CallStatic("scheduleLocalPushNotification", msg, secondsUntilShown);
			}
		}

		public void ClearLocalPushNotifications()
		{
			using (var jc = new AndroidJavaClass("com.cymetec.unity.UnitySupport"))
			{
				jc.CallStatic("clearLocalPushNotifications");
			}
		}

		public void Crash()
		{
			using (var jc = new AndroidJavaClass("com.cymetec.unity.UnitySupport"))
			{
				// Invokes the Java static method named by this string. Nothing here catches an
				// exception the call raises, so it propagates to the caller.
				jc.CallStatic("DoesntExist");
			}
		}

		public void ReportPreviousCrashesTitan()
		{
			// Do nothing, Android doesn't do this from Titan
		}

		public void SetHockeyAppUserId(string userId)
		{
			// The user id and stashed-crash calls go to a different Java class than the
			// notification calls.
			using (var jc = new AndroidJavaClass("com.cymetec.unity.CymetecUnityApplication"))
			{
				jc.CallStatic("setHockeyAppUserId", userId);
			}
		}

		public string GetExistingCrashSummary()
		{
			// Always null on Android, so callers must handle a missing summary.
			return null;
		}

		public void NotifyCymetecPlatformReady()
		{
			using (var jc = new AndroidJavaClass("com.cymetec.unity.UnitySupport"))
			{
				jc.CallStatic("setCymetecPlatformReady");
			}
		}

		public void GetStashedHockeyAppCrashes()
		{
			using (var jc = new AndroidJavaClass("com.cymetec.unity.CymetecUnityApplication"))
			{
				jc.CallStatic("getStashedHockeyAppCrashes");
			}
		}
	}
}
