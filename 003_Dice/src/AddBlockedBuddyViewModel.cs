/*
 * Holds a typed buddy name and hands it to the shared BlockedManager; OnLoaded registers the
 * instance and publishes it in Views, where the block list's Add finds it.
 */
using Dice.Client.Modules.Localization;
using RentaFen;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class AddBlockedBuddyViewModel : ViewModel
{
	private string _buddyName;

	private void OnLoaded()
	{
		CommonServiceFactory.Register(this);

		var viewservice = CommonServiceFactory.GetService<Views>();
		viewservice.AddBlockedBuddyView = this;
	}

	public AddBlockedBuddyViewModel()
	{
	}

	public string BuddyName
	{
		get
		{
			return this._buddyName;
		}
		set
		{
			this._buddyName = value;
		}
	}
	public void NavigateBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop(null);
	}

	public void BlockBuddy()
	{
		// Passes whatever BuddyName last held, which is null if nothing was entered.
		CommonServiceFactory.GetService<BlockedManager>().BlockBuddy(_buddyName);
	}


}
