/*
 * Serves as a singleton facade that forwards every INativeServices call to an implementation built
 * lazily on first use. Callers go through Instance, and each method simply delegates to that
 * implementation and returns its result.
 */
using UnityEngine;


namespace Cymetec
{
	public class NativeServices : INativeServices
	{
		private INativeServices servicesImpl = null;

		private INativeServices Impl
		{
			get
			{
				// Built on the first service call, not at construction. This getter always picks
				// the Android implementation, so the stub class is never chosen here.
				if (servicesImpl == null)
				{
					servicesImpl = new NativeServicesAndroid();
				}
				return servicesImpl;
			}
		}

		// The singleton instance
		private static NativeServices instance = new NativeServices();

		// Constructor
		protected NativeServices()
		{}

		// Get the one and only instance
		public static NativeServices Instance
		{
			// The single instance is created during static initialisation of the class.
			get { return instance; }
		}

		public void TryToApproveNotifications(bool silent)
		{
			Impl.TryToApproveNotifications(silent);
		}

		public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
		{
			Impl.ScheduleLocalPushNotification(msg, secondsUntilShown);
		}

		public void ClearLocalPushNotifications()
		{
			Impl.ClearLocalPushNotifications();
		}

		public void Crash()
		{
			Impl.Crash();
		}

		public void SetHockeyAppUserId(string userId)
		{
			Impl.SetHockeyAppUserId(userId);
		}

		public string GetExistingCrashSummary()
		{
			return Impl.GetExistingCrashSummary();
		}

		public void NotifyCymetecPlatformReady()
		{
			Impl.NotifyCymetecPlatformReady();
		}

		public void GetStashedHockeyAppCrashes()
		{
			Impl.GetStashedHockeyAppCrashes();
		}

	}
}
