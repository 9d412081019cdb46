/*
 * Domain event carrying an alert dialog's text, button labels, layout options, callbacks and
 * custom payload. The constructor fills ActionLabel with the localized default button label, so a
 * caller only needs to set Title and Message.
 */
using System;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using Dice.Client;
using TorneVik.Client.Services;

namespace Dice.Client.Modules.UI
{
	public class AlertEvent : IDomainEvent
	{
		public AlertEvent ()
		{
			ActionLabel = LocalizationManager.GetString("AlertDialogActionLabel", "OK", "Default button label to dismiss an alert dialog popup");
		}

		public bool DisableBackButtonDismiss { get; set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public string ActionLabel { get; set; }
		public string DeclineLabel { get; set; }
		public bool IsConfirm { get; set; }
		public bool IsConfirmOnRight { get; set; }
		public bool UseBigDialog { get; set; }
		/// <summary>
		/// The callbacks are internal, so only code in this assembly can set them.
		/// </summary>
		internal Action OnDismiss { get; set; }
		internal Action OnAccept { get; set; }
		public CustomAlertPayload CustomData { get; set; }
	}
}
