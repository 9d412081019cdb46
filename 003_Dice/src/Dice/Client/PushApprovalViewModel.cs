/*
 * Shows a prompt asking the player to allow push notifications, with title and body text picked by
 * the trigger that led to it. The static ShowPushApproval only raises a request event and changes
 * no instance; Show stores the trigger, resets the approval flag and pushes the view.
 * ApprovePushNotifications marks approval and then dismisses. Dismiss pops the view and reports
 * the outcome together with the trigger.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
	public class PushApprovalViewModel : RentaFen.ViewModel
	{
		private bool _didApprove;
		/// <summary>
		/// Defaults to FirstGameCompleted until Show sets it.
		/// </summary>
		private PushPromptTrigger _trigger = PushPromptTrigger.FirstGameCompleted;

	    public PushApprovalViewModel() : base() {}

		public static void ShowPushApproval(PushPromptTrigger reason)
		{
			var evt = new RequestPushApprovalEvent();
			evt.Reason = reason;
			DomainEvents.Raise(evt);
		}

		public void Show(PushPromptTrigger reason)
		{
			_trigger = reason;
			// Reset on each showing, so a dismissal without approval reports false even if an
			// earlier showing was approved.
			_didApprove = false;
			RaiseAllPropertiesChanged();

			CommonServiceFactory.GetService<RootViewStack>().Push(this);
		}

		public void ApprovePushNotifications()
		{
			_didApprove = true;
			// The flag is set before Dismiss because Dismiss copies it into the event it raises.
			Dismiss();
		}

		public string PromptText
		{
			get
			{
				// Any trigger other than the two named cases falls through to the third text.
				switch (_trigger)
				{
					case PushPromptTrigger.AfterPurchase:
						return LocalizationManager.GetString("PushPromptV1",
							"Get the limited edition Digital Dice and keep the game rolling with notifications to your device!",
							"This is the first text shown for Push Approval prompts");
					case PushPromptTrigger.FirstGameCompleted:
						return LocalizationManager.GetString("PushPromptV2",
							"Don't miss a turn with notifications to your device. Even better? You'll get the EXCLUSIVE Digital Dice!",
							"This is the second text shown for Push Approval prompts");
					default:
						return LocalizationManager.GetString("PushPromptV3",
							"Never miss exciting news and updates with notifications to your device PLUS get the limited edition Digital Dice!",
							"This is the third text shown for Push Approval prompts");
				}
			}
		}

		public string PromptTitle
		{
			get
			{
				switch (_trigger)
				{
					case PushPromptTrigger.AfterPurchase:
						return LocalizationManager.GetString("PushPromptTitleV1", "Want an Exclusive Dice Set?", "This is the first title shown for Push Approval prompts");
					case PushPromptTrigger.FirstGameCompleted:
						return LocalizationManager.GetString("PushApprovalTitleV2", "Keep the fun rolling!", "This is the second title shown for Push Approval prompts");
					default:
						return LocalizationManager.GetString("PushPromptTitleV3", "Be the First to Know!", "This is the third title shown for Push Approval prompts");
				}
			}
		}

		public void Dismiss()
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
			// DidAccept is false when the view is closed by calling Dismiss directly instead of
			// ApprovePushNotifications.
			DomainEvents.Raise(new UserPromisedToApprovePushEvent { DidAccept = _didApprove, Context = _trigger });
		}
	}
}
