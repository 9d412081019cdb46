/*
 * Shows the BlockedManager's block list as one flat sequence, with a single-letter header string
 * inserted before each new initial. The sequence is re-raised as BlockedUsers whenever the manager
 * reports that BlockList changed. Add pushes the add-buddy view that AddBlockedBuddyViewModel
 * publishes in Views.
 */
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class BlockListViewModel : ViewModel
{
	private BlockedManager _blockedManager;

	private void OnLoaded()
	{
		CommonServiceFactory.Register(this);

		var viewservice = CommonServiceFactory.GetService<Views>();
		viewservice.BlockListView = this;
	}
	protected override void Start()
	{
		_blockedManager = CommonServiceFactory.GetService<BlockedManager>();
		base.Start();		
		_blockedManager.OnPropertyChanged += (propertyName) =>
		{
			if (propertyName == "BlockList")
			{
				this.RaisePropertyChanged("BlockedUsers", this.BlockedUsers);
			}
		};
	}

	public IEnumerable<object> BlockedUsers
	{
		get
		{
			char prevHeader = default(char);

			foreach (var user in _blockedManager.BlockList)
			{
				char upperStartingChar = user.Name.ToUpper()[0];

				// A header is emitted on each change of uppercase first letter, so names Bo, bea,
				// Cy yield B, Bo, bea, C, Cy; the grouping only holds if the list arrives sorted
				// by name.
				if (upperStartingChar != prevHeader)
				{
					prevHeader = upperStartingChar;
					yield return prevHeader.AsString();
				}

				yield return user;
			}
		}
	}

	public BlockListViewModel()
	{
		
	}

	public void NavigateBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop(null);
	}

	public void Add()
	{
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().AddBlockedBuddyView, false, true);
	}
}
