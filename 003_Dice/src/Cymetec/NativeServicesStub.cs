/*
 * Implements every INativeServices member as a no-op. GetExistingCrashSummary returns null, so
 * code written against the interface still runs where no native layer exists.
 */
using UnityEngine;


namespace Cymetec
{
	// Stub for unsupported platforms
	public class NativeServicesStub : INativeServices
	{
		public void TryToApproveNotifications(bool silent)
		{}

		public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
		{}

		public void ClearLocalPushNotifications()
		{}

		public void Crash()
		{}

		public void SetHockeyAppUserId(string userId)
		{}

		public string GetExistingCrashSummary()
		{
			return null;
		}

		public void NotifyCymetecPlatformReady()
		{}

		public void GetStashedHockeyAppCrashes()
		{}
	}
}
