/*
 * Handles account-recovery deep links: a link whose host is "account" and whose path is "/recover"
 * (matched case-insensitively) has its "s" query value read and shows a confirm alert. If the user
 * accepts, a coroutine shows a progress popup, clears all local app data, and calls RecoverAccount
 * with that value. It waits for the callback, removes the popup, and raises an error alert only if
 * the callback passed an error.
 */
using System;
using System.Collections;
using Dice.Client.Modules.UI;
using UnityEngine;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;
using System.Linq;

namespace Dice.Client
{
	[RegisteredSingleton]
	public class AuthenticationSwapper : MonoBehaviour 
	{
		void Start()
		{
			// Links with any other host or path are ignored by this handler.
			DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(args =>
			{
				if (args.Uri.Host == "account" && args.Uri.AbsolutePath.Equals("/recover", StringComparison.InvariantCultureIgnoreCase))
				{
					// First throws if the link has no "s" parameter; with duplicates, the last
					// one wins.
					var secret = args.QueryParameters.First(p => p.Key == "s").Value;
					var alert = new AlertEvent
					{
						Title = LocalizationManager.GetString("ConfirmAccountSwapTitle", "Permanently Switch Account?", "Shown as the title of the confirm dialog to swap to an account from customer service"),
						Message = LocalizationManager.GetString("ConfirmAccountSwapBody", "Are you sure you want to permanently abandon the current account and switch to the new one provided by customer service?", "Shown as the message of the confirm dialog to swap to an account from customer service"),
						ActionLabel = LocalizationManager.GetString("Yes"),
						DeclineLabel = LocalizationManager.GetString("No"),
						OnAccept = () => StartCoroutine(LoginAfterNetworkDrained(secret)),
						OnDismiss = () => Debug.Log("User declined to swap accounts"),
						IsConfirm = true
					};
					DomainEvents.Raise(alert);
				}
			});
		}

		IEnumerator LoginAfterNetworkDrained(string secret)
		{
			var indeterminate = new IndeterminateOperationPopup(LocalizationManager.GetString("SwappingAccountsTitle", "Loading...", "Shown as an indeterminate progress message when the user is swapping to a CS provided account."));
			// Runs before RecoverAccount is called, whatever the outcome of that call.
			AppConfig.ClearAllData();
			var done = false;
			TorneVik.Common.Error error = null;
			// The callback only stores its argument and sets done; a null argument means success.
			Singleton<UserService>.Instance.RecoverAccount(secret, e =>
			{
				error = e;
				done = true;
			});
			// Polls once per frame; if the callback never fires, the coroutine never finishes and
			// the popup stays.
			yield return new WaitWhile(() => !done);
			indeterminate.ReleaseReservation();
			if (error != null)
			{
				var title = LocalizationManager.GetString("AccountSwapErrorTitle", "Account Recovery Error", "Shown as the title of the error dialog after attempting to use an account recovery link");
				string message;
				// Codes 2016 and 2017 get the expired-or-invalid-link message; every other code
				// gets the generic message.
				if (error.ErrorCode == 2016 || error.ErrorCode == 2017)
				{
					message = LocalizationManager.GetString("AccountSwapLinkExpiredMessage", "The account recovery link was expired or invalid. Please contact customer support to obtain another one.", "Shown when an account recovery via deep link fails because the link was invalid or expired");
				}
				else
				{
					message = LocalizationManager.GetString("AccountSwapErrorMessage", "Unknown error occurred. Please try again later. Contact customer support if the error persists.", "Shown when an account recovery via deep link fails for an unknown reason");
				}
				DomainEvents.Raise(new AlertEvent
				{
					Title = title,
					Message = message
				});
			}
		}
	}
}
