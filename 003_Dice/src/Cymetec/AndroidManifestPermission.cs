/*
 * Checks and requests Android runtime permissions through a static Java helper class, and hands
 * the results to C# callbacks. RequestPremission sends the request and stores up to three
 * callbacks in static fields shared by every instance. Each public On… instance method runs its
 * matching callback if one is set and then clears all three. A request's callbacks therefore fire
 * at most once, and a new request made before a result arrives replaces the earlier callbacks.
 */
using System;
using UnityEngine;

namespace Cymetec
{
	public class AndroidManifestPermission : MonoBehaviour
	{
		private static Action<string> permittedCallBack;
		private static Action<string> notPermittedCallBack;
		private static Action<string> notPermittedShowRationaleCallBack;

		public static bool IsPermitted(DangerousAndroidPermission permission)
		{
			var pmj = PermissionManagerJavaClass();

			// Returns the Java boolean for the full permission name built by GetPermissionsString.
			return pmj.CallStatic<bool> ("hasPermission", GetPermissionsString(permission));
		}

		public static void RequestPremission(DangerousAndroidPermission permission, 
		                                     Action<string> onPermitted = null,
		                                     Action<string> notPermittedShowRationale = null, 
		                                     Action<string> notPermitted = null)
		{
			var pmj = PermissionManagerJavaClass();
			pmj.CallStatic ("requestPermission", GetPermissionsString (permission));

			// Overwrites any callbacks still pending from an earlier request.
			permittedCallBack = onPermitted;
			notPermittedShowRationaleCallBack = notPermittedShowRationale;
			notPermittedCallBack = notPermitted;
		}

		public static void ShowAppInfo()
		{
			var pmj = PermissionManagerJavaClass();
			pmj.CallStatic ("showAppInfo");
		}

		static UnityEngine.AndroidJavaClass PermissionManagerJavaClass()
		{
			// A new wrapper is created on every call rather than cached.
			var jc = new UnityEngine.AndroidJavaClass("com.cymetec.unity.PermissionManager");

			return jc;
		}

		static string GetPermissionsString(DangerousAndroidPermission permission)
		{
			// The enum member's name is used verbatim, so a member named CAMERA gives
			// "android.permission.CAMERA"; the name must match the Android constant's suffix
			// exactly.
			return "android.permission." + permission.ToString();
		}

		public void OnPermissionGranted(string permission)
		{
			if (permittedCallBack != null)
				permittedCallBack(permission);

			ResetCallBacks();
		}

		public void OnPermissionDenied(string permission)
		{
			if (notPermittedCallBack != null)
				notPermittedCallBack(permission);

			ResetCallBacks();
		}

		public void OnPermissionDeniedShowRationale(string permission)
		{
			if (notPermittedShowRationaleCallBack != null)
				notPermittedShowRationaleCallBack(permission);

			ResetCallBacks();
		}

		/// <summary>
		/// All three callbacks are cleared whichever result arrived, so a later result for the same
		/// request finds nothing to call.
		/// </summary>
		void ResetCallBacks ()
		{
			permittedCallBack = null;
			notPermittedShowRationaleCallBack = null;
			notPermittedCallBack = null;
		}
	}
}
