/*
 * Lets the player pick a buddy to gift a duplicate to, using the manager's suggested users as the
 * source. The list of cells is rebuilt from those users, optionally filtered by a case-insensitive
 * name substring, and ordered by GamesPlayed, most first. Changes to the search term, and the
 * manager's HasEnteredSearchTerm notice, drive rebuilds that are announced to bindings. The view
 * finishes by starting a gift game at random or by handing control back to the challenge view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

public class SelectBuddyGiftDuplicateViewModel : SelectBuddyViewModel {

	List<SelectGiftDuplicateBuddyCellChallengeModel> _cells;

	public SelectBuddyGiftDuplicateViewModel() { }

	public string SearchTerm
	{
		get
		{
			return _searchTerm;
		}

		set
		{
			_searchTerm = value;
			RaisePropertyChanged("HasEnteredSearchTerm", HasEnteredSearchTerm);
			RaisePropertyChanged("ActivateCheckButton", ActivateCheckButton);
			RaisePropertyChanged("SearchTerm", _searchTerm);
			RaisePropertyChanged("SelectBuddyCellChallengeData", _cells);
		}
	}

	public IEnumerable<SelectGiftDuplicateBuddyCellChallengeModel> SelectBuddyCellChallengeData
	{
		get
		{
			return _cells;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_cells = new List<SelectGiftDuplicateBuddyCellChallengeModel>();
		// Only the HasEnteredSearchTerm notice matters here; UpdateSearchList decides whether it
		// actually resets the list.
		_selectBuddiesChallengeManager.OnPropertyChanged += (string propertyName) =>
		{
			if (propertyName == "HasEnteredSearchTerm")
				UpdateSearchList();
		};

	}

	public override void OnLoaded()
	{
		TorneVik.Common.CommonServiceFactory.GetService<Views>().SelectBuddyGiftDuplicateView = this;
	}

	public override void LoadData()
	{
		
		// Suggestions are requested only for a gifting game, and the list is filled when the
		// request calls back. base.LoadData runs right after the request starts, not after it
		// completes.
		if (_selectBuddiesChallengeManager.IsGiftingGame)
		{
			_selectBuddiesChallengeManager.UpdateSuggestedGiftDuplicateUsers(OnLoadGiftDuplicateUsersCompleted);
		}
		base.LoadData();
	}

	public void OnLoadGiftDuplicateUsersCompleted()
	{
		UpdateList();
	}

	protected override void UpdateList(string filter = null)
	{
		_cells.Clear();
		if(_selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList != null)
		{
			// A null or empty filter keeps every user. Otherwise both sides are lowercased, so a
			// filter "Ann" matches the name "joanna".
			var showAllBuddies = string.IsNullOrEmpty(filter);
			foreach (var buddy in _selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList)
			{
				if (showAllBuddies || buddy.User.Name.ToLower().Contains(filter.ToLower()))
					_cells.Add(new SelectGiftDuplicateBuddyCellChallengeModel(buddy));
			}
		}

		// The sort builds a new list and replaces _cells, so the list sent in the change notice is
		// that new instance.
		_cells = _cells.OrderByDescending(o => o.buddy.GamesPlayed).ToList();
		RaisePropertyChanged("SelectBuddyCellChallengeData", _cells);
	}
	
	private void UpdateSearchList()
	{
		// The full list is restored only when neither the manager nor this view holds a search
		// term. Otherwise the filtered list is left as it is.
		if (!_selectBuddiesChallengeManager.HasEnteredSearchTerm && string.IsNullOrEmpty(_searchTerm))
		{
			_cells.Clear();
			if (_selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList != null)
			{
				foreach (var buddy in _selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList)
				{
					_cells.Add(new SelectGiftDuplicateBuddyCellChallengeModel(buddy));
				}
			}
			
			_cells = _cells.OrderByDescending(o => o.buddy.GamesPlayed).ToList();
			RaisePropertyChanged("SelectBuddyCellChallengeData", _cells);
		}
	}

	public void SelectRandomBuddy()
	{
		// The flag is set just before it is read, so StartGiftGame always gets true from here.
		// Both this view and the challenge view then close.
		_selectBuddiesChallengeManager.IsFeelLucky = true;
		var manager = TorneVik.Common.CommonServiceFactory.GetService<GiftDuplicateManager>();
		manager.StartGiftGame(_selectBuddiesChallengeManager.IsFeelLucky);


		TransitionOut(false);
		TorneVik.Common.CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel.TransitionOut(false);
		
	}

	public void SearchBuddies()
	{
		SearchBuddies(_searchTerm);
	}

	private void SearchBuddies(string searchTerm)
	{
		if (searchTerm != null)
		{
			// The alert appears only when there are no suggestions at all. A filter that matches
			// nobody just yields an empty list. Clearing SearchTerm afterwards sends the same
			// change notices as typing would.
			if (_selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList == null ||_selectBuddiesChallengeManager.SuggestedGiftingGameUserDtoList.Count == 0)
			{
				AlertEvent alert = new AlertEvent();
				alert.Title = LocalizationManager.GetString("NoRematchBuddiesFoundError", "No Buddies Found", "Shown when the user searches for a user that does not exist");
				alert.Message = "\"" + SearchTerm + "\" " + LocalizationManager.GetString("AccessBonusRollErrorMessage", "could not be found", "This message is preceded by the players search term and is when no buddies are found.");
				TorneVik.Client.Services.DomainEvents.Raise(alert);
				SearchTerm = string.Empty;
			}
			else
			{
				UpdateList(_searchTerm);
			}
		}
	}

	public override void NavigateBack()
	{
		RaiseTrigger("NavigateBack", null);
		var viewModel = TorneVik.Common.CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel;
		viewModel.OnComingBack();
		TransitionOut(false);
	}
}
