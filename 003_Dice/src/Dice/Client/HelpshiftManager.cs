/*
 * Opens the Helpshift FAQ screen for logged-in users, but only once the Android
 * write-external-storage permission is held through the Cymetec platform layer. ShowHelp is the
 * entry point: if the permission is already granted it shows the FAQs at once, otherwise it asks
 * for it and the platform calls back one of three handlers. A grant shows the FAQs. A refusal, or
 * a reply that a rationale should be shown, raises the same localized AlertEvent through
 * DomainEvents. Users who are not logged in get no response at all.
 */
using System;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;
using Helpshift;
using Cymetec;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;

namespace Dice.Client {
    public static class HelpshiftManager {

        public static void ShowHelp()
        {
			// Only allow logged in users to use HS support.
			if (CommonServiceFactory.GetService<UserService>().IsLoggedIn)
			{
				if (CymetecPlatform.Instance.CheckPermission(DangerousAndroidPermission.WRITE_EXTERNAL_STORAGE)) {
					HelpshiftSdk.getInstance().showFAQs();
				} else {					
					RequestWriteExternalStoragePermissionForHelpshift();
				}				
			}
        }

        /// <summary>
        /// Passes the handlers to the platform in the order granted, rationale, denied; the string
        /// each one receives is only logged.
        /// </summary>
        static void RequestWriteExternalStoragePermissionForHelpshift()
        {
			
			Action<string> grantedHandler = (x) => 
			{
				Debug.Log(x + " permission granted ....");				
				HelpshiftSdk.getInstance().showFAQs();
			};
		
			// The rationale case does not ask for the permission again; it shows the same sorry
			// alert as an outright denial, so the user must call ShowHelp again to retry.
			Action<string> shouldShowRationaleHandler = (x) =>
			{
				Debug.Log(x + " permission needs to show rationale ....");				
				var alert = new AlertEvent();
                alert.Title = LocalizationManager.GetString("HelpshiftPermissionNotGrantedErrorTitle", "Sorry!", "Title for error message popup when a user refuses to grant permission for Helpshift");
				alert.Message = LocalizationManager.GetString("HelpshiftPermissionNotGrantedErrorMessage", "This feature is only available if you grant us required permissions!", "Display this error when a user refuses to grant permission for Helpshift");

                DomainEvents.Raise(alert);
			};
		
			Action<string> deniedHandler = (x) => 
			{
				Debug.Log(x + " permission denied ....");
				var alert = new AlertEvent();
                alert.Title = LocalizationManager.GetString("HelpshiftPermissionNotGrantedErrorTitle", "Sorry!", "Title for error message popup when a user refuses to grant permission for Helpshift");
				alert.Message = LocalizationManager.GetString("HelpshiftPermissionNotGrantedErrorMessage", "This feature is only available if you grant us required permissions!", "Display this error when a user refuses to grant permission for Helpshift");

                DomainEvents.Raise(alert);
			};

			CymetecPlatform.Instance.RequestPermission(DangerousAndroidPermission.WRITE_EXTERNAL_STORAGE, grantedHandler, shouldShowRationaleHandler, deniedHandler);
		}
    }
}
