/*
 * Drives the PvP wagering opponent picker. It asks the shared SelectBuddiesChallengeManager for
 * suggested users at the selected tier and turns each PvPWageringBuddy into a
 * SelectBuddyCellPVPWageringModel in _cells, which the UI binds through
 * SelectBuddyCellChallengeData. OnSelectOpponentOpen clears the list, leaves gifting mode,
 * requests suggestions and shows the view; OnLoadUsersCompleted then fills the unfiltered list.
 * Search input reaches UpdateSearchList through the manager's HasEnteredSearchTerm change, and
 * OnDone applies the term once more before closing. Awake creates the list, so it must run before
 * any list method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SelectBuddyPVPWageringViewModel : SelectBuddyViewModel
{
	public SelectBuddyPVPWageringViewModel()
	{
	}

	protected override void Start()
	{
		base.Start();
		// This runs in Start, after Awake has stored the manager. The handler refilters whenever
		// the manager reports HasEnteredSearchTerm.
		this._selectBuddiesChallengeManager.OnPropertyChanged += delegate(string propertyName)
		{
			if (propertyName == "HasEnteredSearchTerm")
			{
				this.UpdateSearchList();
			}
		};
	}

	protected override void Awake()
	{
		base.Awake();
		// Creates the list that every other method clears and fills.
		this.SelectBuddyCellChallengeData = new List<SelectBuddyCellPVPWageringModel>();
	}

	public void OnLoadUsersCompleted()
	{
		this.UpdateList(null);
	}

	public override void OnLoaded()
	{
		// Registers itself in Views, so SelectRandomBuddy and the cells can reach this picker.
		CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView = this;
	}

	public void SelectRandomBuddy()
	{
		this._selectBuddiesChallengeManager.IsFeelLucky = true;
		// Clears any chosen opponent and reports a null selection to PVPWageringManager before the
		// picker closes.
		CommonServiceFactory.GetService<PVPWageringManager>().SelectedOpponent = null;
		CommonServiceFactory.GetService<PVPWageringManager>().OnOpponentSelection(null);
		CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView.TransitionOut(false);
	}

	protected override void UpdateList(string filter = null)
	{
		if (this._selectBuddiesChallengeManager.SuggestedUsers != null)
		{
			this.SelectBuddyCellChallengeData.Clear();
			// With no filter, every suggested user is listed. Otherwise Name is matched
			// case-insensitively as a substring; for example, "an" matches "Dan" and "ANNA".
			bool noFilter = string.IsNullOrEmpty(filter);
			using (List<PvPWageringBuddy>.Enumerator enumerator = this._selectBuddiesChallengeManager.SuggestedUsers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PvPWageringBuddy player = enumerator.Current;
					if (noFilter || player.Name.ToLower().Contains(filter.ToLower()))
					{
						// _cells is the same list that SelectBuddyCellChallengeData returns, so
						// this adds to the list cleared above.
						this._cells.Add(new SelectBuddyCellPVPWageringModel(player));
					}
				}
			}
		}
		// The list is sorted by DisplayName in descending order and replaces _cells through the
		// setter.
		this.SelectBuddyCellChallengeData = (from o in this.SelectBuddyCellChallengeData
		orderby o.buddy.DisplayName descending
		select o).ToList<SelectBuddyCellPVPWageringModel>();
		this.RaisePropertyChanged("SelectBuddyCellChallengeData", this.SelectBuddyCellChallengeData);
	}

	private void UpdateSearchList()
	{
		// This runs only while a non-empty term is entered, so clearing the term leaves the last
		// list in place. Here DisplayName is matched, and the result is sorted in ascending order.
		if (this._selectBuddiesChallengeManager.HasEnteredSearchTerm && !string.IsNullOrEmpty(this._searchTerm))
		{
			this.SelectBuddyCellChallengeData.Clear();
			if (this._selectBuddiesChallengeManager.SuggestedUsers != null)
			{
				using (List<PvPWageringBuddy>.Enumerator enumerator = this._selectBuddiesChallengeManager.SuggestedUsers.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PvPWageringBuddy player = enumerator.Current;
						if (player.DisplayName.ToLower().Contains(this._searchTerm.ToLower()))
						{
							this.SelectBuddyCellChallengeData.Add(new SelectBuddyCellPVPWageringModel(player));
						}
					}
				}
			}
			this.SelectBuddyCellChallengeData = (from o in this.SelectBuddyCellChallengeData
			orderby o.buddy.DisplayName
			select o).ToList<SelectBuddyCellPVPWageringModel>();
			this.RaisePropertyChanged("SelectBuddyCellChallengeData", this.SelectBuddyCellChallengeData);
		}
	}

	private void SearchBuddies(string searchTerm)
	{
		if (searchTerm != null)
		{
			// When the manager has no suggestions at all, an alert quotes the term and the term is
			// reset. With the default texts, "bob" gives "\"bob\"could not be found".
			if (this._selectBuddiesChallengeManager.SuggestedUsers == null || this._selectBuddiesChallengeManager.SuggestedUsers.Count == 0)
			{
				string text = "\"" + this.SearchTerm + "\"";
				AlertEvent alertEvent = new AlertEvent();
				alertEvent.Title = LocalizationManager.GetString("NoRematchBuddiesFoundError", "No Buddies Found", "Shown when the user searches for a user that does not exist");
				alertEvent.Message = text + LocalizationManager.GetString("AccessBonusRollErrorMessage", "could not be found", "This message is preceded by the players search term and is when no buddies are found.");
				DomainEvents.Raise<AlertEvent>(alertEvent);
				this.SearchTerm = string.Empty;
			}
			else
			{
				this.UpdateList(this._searchTerm);
			}
		}
	}

	public void OnDone()
	{
		// The search runs before the transition, so the list reflects the term by the time the
		// picker closes.
		this.SearchBuddies(this._searchTerm);
		this.TransitionOut(false);
	}

	public override void NavigateBack()
	{
		this.TransitionOut(false);
	}

	public void OnSelectOpponentOpen()
	{
		this.SelectBuddyCellChallengeData.Clear();
		this.RaisePropertyChanged("SelectBuddyCellChallengeData", this.SelectBuddyCellChallengeData);
		// The GameObject is activated before any cells load, because the cells start image
		// coroutines only on active objects.
		base.gameObject.SetActive(true);
		this._selectBuddiesChallengeManager.IsGiftingGame = false;
		if (!this._selectBuddiesChallengeManager.IsGiftingGame)
		{
			// Suggestions are requested for the tier currently selected in PVPWageringManager, and
			// OnLoadUsersCompleted fills the list when they arrive.
			this._selectBuddiesChallengeManager.UpdateSuggestedUsers(CommonServiceFactory.GetService<PVPWageringManager>().SelectedTier.TierKey, new System.Action(this.OnLoadUsersCompleted));
		}
		this.LoadData();
		this.Transition(null, false);
		this.RaiseAllPropertiesChanged();
	}

	public List<SelectBuddyCellPVPWageringModel> SelectBuddyCellChallengeData
	{
		get
		{
			return this._cells;
		}
		set
		{
			this._cells = value;
			this.RaisePropertyChanged("SelectBuddyCellChallengeData", this.SelectBuddyCellChallengeData);
		}
	}

	public string SearchTerm
	{
		get
		{
			return this._searchTerm;
		}
		set
		{
			// Raising HasEnteredSearchTerm reads its getter, which writes the flag into the shared
			// manager. That manager change is what the Start handler listens for.
			this._searchTerm = value;
			this.RaisePropertyChanged("HasEnteredSearchTerm", this.HasEnteredSearchTerm);
			this.RaisePropertyChanged("SearchTerm", this._searchTerm);
			this.RaisePropertyChanged("SelectBuddyCellChallengeData", this._cells);
		}
	}

	private List<SelectBuddyCellPVPWageringModel> _cells;
}
