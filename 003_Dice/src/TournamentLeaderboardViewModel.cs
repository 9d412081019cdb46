/*
 * Backs a tournament leaderboard screen with three lists: global, nearby and buddies. OnEnable
 * clears all state and queues up to three network requests. Each callback stores its rows, notes
 * whether the signed-in user appears, and calls CalcEmptyCells. That method pads each tab to six
 * rows with placeholders and then calls LoadEntries to raise property notifications for the
 * visible tab. LoadMoreGlobal and LoadMoreNearby page in more rows and share one _isLoading flag,
 * and TournamentViewMyScore scrolls between two cells that must first be set with
 * SetDeviceUserCell and SetFirstUserCell.
 */
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using TorneVik.Client.Services;
using UnityEngine;

public class TournamentLeaderboardViewModel : ViewModel
{
	/// <summary>
	/// Page size for LoadMoreGlobal and LoadMoreNearby; a response shorter than this is treated as
	/// the end of that list.
	/// </summary>
	private const int AmountToLoad = 10;
	private const int TimeToCheck = 60;

	private TournamentManager _tm;

	private List<LeaderboardUserInfoEntry> _globalEntries = new List<LeaderboardUserInfoEntry>();
	private List<LeaderboardUserInfoEntry> _buddiesEntries = new List<LeaderboardUserInfoEntry>();
	private List<LeaderboardUserInfoEntry> _nearbyEntries = new List<LeaderboardUserInfoEntry>();
	private List<PlayerEntry> _inviteEntries = new List<PlayerEntry>();

	/// <summary>
	/// Rows each tab should fill; CalcEmptyCells adds EmptyLeaderboardCell placeholders up to this
	/// count.
	/// </summary>
	private const int EmptyCellMaxCount = 6;
	private List<EmptyLeaderboardCell> _emptyGlobalCells = new List<EmptyLeaderboardCell>();
	private List<EmptyLeaderboardCell> _emptyBuddyCells = new List<EmptyLeaderboardCell>();

	/// <summary>
	/// Entry whose UserId matches the signed-in user, overwritten by whichever response last
	/// contained it.
	/// </summary>
	private LeaderboardUserInfoEntry _deviceUser;

	private TournamentLeaderboardCellViewModel _deviceUserCell;
	private TournamentLeaderboardCellViewModel _firstUserCell;

	/// <summary>
	/// True when the signed-in user was found in the nearby list; ButtonTextAlpha reads 0.5 while
	/// it is set.
	/// </summary>
	private bool _viewNearbyActive = false;

	private bool _hasMoreGlobal = false;
	private bool _hasMoreNearby = false;

	/// <summary>
	/// Turned off when the signed-in user shows up in a global page, which hides nearby rows and
	/// forces HasMoreNearby to false whatever _hasMoreNearby holds.
	/// </summary>
	private bool _showNearbyUsers = true;

	private bool _isGlobalList = true;

	/// <summary>
	/// Picks the next TournamentViewMyScore target: true scrolls to the user's cell, false to the
	/// first cell.
	/// </summary>
	private bool _viewNearby = true;

	private Color32 _activeListTextColor = new Color32(46, 101, 138, 255);
	private Color32 _inactiveListTextColor = new Color32(240, 231, 231, 255);

	private bool _showInviteAll = false;

	/// <summary>
	/// Paging cursors; each load-more request starts at its tail plus one. After OnEnable stores
	/// five global rows, LoadMoreGlobal asks from position 6.
	/// </summary>
	private int _globalTailIndex;
	private int _nearbyTailIndex;

	/// <summary>
	/// Shared by both load-more methods, so a second call does nothing while either request is
	/// pending; each callback clears it first.
	/// </summary>
	private bool _isLoading;

	public TournamentLeaderboardViewModel()
	{
	}

	private void Awake()
	{
		// Refreshes the buddy and invite lists when a Facebook connection is reported while this
		// view model exists.
		DomainEvents.RegisterDomainEventHandler<FacebookConnectedEvent>(evt => ReloadBuddies());
	}

	public string HeaderTitle
	{
		get
		{
			return LocalizationManager.GetString("LeaderboardsHeader", "Leaderboards", "Header for the Leaderboards page");
		}
	}

	/// <summary>
	/// Only raises notifications and loads nothing. List properties are sent for the visible tab
	/// alone, while flags and both placeholder collections are sent every time.
	/// </summary>
	private void LoadEntries()
	{
		if (IsGlobalList)
		{
			RaisePropertyChanged("GlobalEntries", GlobalEntries);
			RaisePropertyChanged("NearbyEntries", NearbyEntries);
		}
		else
		{
			RaisePropertyChanged("BuddiesEntries", BuddiesEntries);
			RaisePropertyChanged("InviteEntries", InviteEntries);
			RaisePropertyChanged("ShowInviteAll", ShowInviteAll);
		}
		RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
		RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
		RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
		RaisePropertyChanged("ViewNearbyActive", ViewNearbyActive);
		RaisePropertyChanged("ShowBuddyCallToAction", ShowBuddyCallToAction);
		RaisePropertyChanged("EmptyGlobalCells", EmptyGlobalCells);
		RaisePropertyChanged("EmptyBuddyCells", EmptyBuddyCells);
	}

	public IEnumerable<LeaderboardUserInfoEntry> GlobalEntries
	{
		get { return _globalEntries; }
	}

	public IEnumerable<LeaderboardUserInfoEntry> BuddiesEntries
	{
		get { return _buddiesEntries; }
	}

	public IEnumerable<LeaderboardUserInfoEntry> NearbyEntries
	{
		get { return _nearbyEntries; }
	}

	public IEnumerable<PlayerEntry> InviteEntries
	{
		get { return _inviteEntries; }
	}

	public IEnumerable<EmptyLeaderboardCell> EmptyGlobalCells
	{
		get { return _emptyGlobalCells; }
	}

	public IEnumerable<EmptyLeaderboardCell> EmptyBuddyCells
	{
		get { return _emptyBuddyCells; }
	}

	//This is just here so we can grab some latest users.
	protected override void OnEnable()
	{
		base.OnEnable();

		// The connection state is captured once here, and the buddies callback below uses this
		// snapshot rather than the state when the response arrives.
		var facebookManager = CommonServiceFactory.GetService<FacebookManager>();
		var facebookConnected = facebookManager.IsConnected;
		if (_tm == null)
		{
			_tm =  CommonServiceFactory.GetService<TournamentManager>();
		}
		// When connected, the global tab is selected and raised before any data has arrived.
		if(facebookConnected)
		{
			ToggleGlobalList();
		}
		if(_tm.CurrentTournament != null)
		{
			// Clearing first keeps paging cursors and flags from an earlier enable from mixing
			// with the new results.
			ResetLeaderboardValues();
			// Requests the first five global rows. A match on the signed-in user hides the nearby
			// rows, because the user is already visible in the global list.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetLeaderboardEntries(_tm.CurrentTournament.LeaderboardId, LeaderboardLoadBehavior.Bottom, 1, 5, response =>
			{
				if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
				{
					_globalEntries = response.Data.Leaderboard;
					foreach (var leaderEntry in _globalEntries)
					{
						if (leaderEntry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
						{
							_deviceUser = leaderEntry;
							_viewNearbyActive = false;
							_showNearbyUsers = false;
							RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
							RaisePropertyChanged("ViewNearbyActive", ViewNearbyActive);
							RaisePropertyChanged("ButtonTextAlpha", ButtonTextAlpha);
						}
					}
					// Assumes more rows exist after this page; LoadMoreGlobal clears the flag when
					// a page comes back short.
					_hasMoreGlobal = true;
					_globalTailIndex += response.Data.Leaderboard.Count;
					// The padding is recalculated on success and on failure, and this also pushes
					// every property through LoadEntries.
					CalcEmptyCells();
				}
				else
				{
					CalcEmptyCells();
				}
			});
			NetworkService.QueueNetworkRequest(request);



			// Read when queuing, right after the reset set it true; the callback checks it again
			// because the global response may have cleared it in the meantime.
			if(_showNearbyUsers)
			{
				var nearbyRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetNearbyLeaderboardEntries(_tm.CurrentTournament.LeaderboardId,
																																  CommonServiceFactory.GetService<UserService>().User.Id,
																															     	  5, response =>
				{
					if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
					{
						_nearbyEntries = response.Data.Leaderboard;
						foreach (var leaderEntry in _nearbyEntries)
						{
							if (leaderEntry.UserId == CommonServiceFactory.GetService<UserService>().User.Id && _showNearbyUsers)
							{
								
								_deviceUser = leaderEntry;
								_viewNearbyActive = true;
							}
						}
						_hasMoreNearby = true;
						if (_nearbyEntries.Count > 0)
						{
							// Here the cursor grows by the rank of the last nearby row, not by a
							// row count. If the last rank is 42 and the cursor starts at 0, the
							// next nearby page starts at 43.
							_nearbyTailIndex += (int)_nearbyEntries[_nearbyEntries.Count - 1].Rank;
						}
						CalcEmptyCells();
					}
					else
					{
						CalcEmptyCells();
					}
				});
				NetworkService.QueueNetworkRequest(nearbyRequest);
			}

			// Requests buddies by tournament metadata id from position 1 with a count of 10000, so
			// a single response can carry the whole list.
			var buddiesRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesLeaderboardEntries(_tm.CurrentTournament.TournamentMetadata.Id,
																														      LeaderboardLoadBehavior.Bottom,
																															      1, 10000, response =>
			{
				if ((response.Error == null) && (response.Data != null))
				{
					if (facebookConnected)
					{
						if (response.Data.Leaderboard != null)
						{
							// Appends to lists the reset just cleared; ShowInviteAll turns on if
							// either buddies or invites arrive.
							_buddiesEntries.AddRange(response.Data.Leaderboard);
							_showInviteAll = true;
							RaisePropertyChanged("ShowInviteAll", ShowInviteAll);
						}

						if (response.Data.InviteList != null)
						{
							_inviteEntries.AddRange(response.Data.InviteList);
							_showInviteAll = true;
							RaisePropertyChanged("ShowInviteAll", ShowInviteAll);
						}
					}

					// When both lists stay empty, CalcEmptyCells is not called from here, so the
					// buddy tab keeps the padding left by the other callbacks.
					if (!_inviteEntries.IsNullOrEmpty() || !_buddiesEntries.IsNullOrEmpty())
					{
						CalcEmptyCells();
					}
				}
				else
				{
					CalcEmptyCells();
				}
			});
			NetworkService.QueueNetworkRequest(buddiesRequest);
		}
	}

	/// <summary>
	/// Unlike OnEnable, this reads the Facebook state when the response arrives, leaves global and
	/// nearby data untouched, and does nothing on an error response.
	/// </summary>
	private void ReloadBuddies()
	{
		_buddiesEntries.Clear();
		_inviteEntries.Clear();

		if (_tm != null && _tm.CurrentTournament != null)
		{
			var buddiesRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesLeaderboardEntries(_tm.CurrentTournament.TournamentMetadata.Id,
																														      LeaderboardLoadBehavior.Bottom,
																															      1, 10000, response =>
			{
				if ((response.Error == null) && (response.Data != null))
				{
					if (CommonServiceFactory.GetService<FacebookManager>().IsConnected && response.Data.Leaderboard != null)
					{
						_buddiesEntries.AddRange(response.Data.Leaderboard);
						_showInviteAll = true;
						RaisePropertyChanged("ShowInviteAll", ShowInviteAll);
					}

					if (response.Data.InviteList != null)
					{
						_inviteEntries.AddRange(response.Data.InviteList);
						_showInviteAll = true;
						RaisePropertyChanged("ShowInviteAll", ShowInviteAll);
					}

					if (!_inviteEntries.IsNullOrEmpty() || !_buddiesEntries.IsNullOrEmpty())
					{
						CalcEmptyCells();
					}
				}
			});
			NetworkService.QueueNetworkRequest(buddiesRequest);
		}
	}

	private void OnLoaded()
	{
		// Registers this instance as a service and publishes it through Views so other code can
		// reach the leaderboard.
		CommonServiceFactory.Register(this);

		var views = CommonServiceFactory.GetService<Views>();
		views.TournamentLeaderboardView = this;
	}

	/// <summary>
	/// Global tab: six, minus the global rows, minus one for the load-more row while _hasMoreGlobal
	/// is set, minus the nearby rows when shown. For example, three global rows with more available
	/// and one nearby row give 6-3-1-1 = 1 placeholder; a count at or below zero adds none.
	/// </summary>
	private void CalcEmptyCells()
	{
		var cnt = TournamentLeaderboardViewModel.EmptyCellMaxCount; //set to max

		//count those found from both global and nearby lists
		if (!_globalEntries.IsNullOrEmpty())
		{
			cnt -= _globalEntries.Count;
		}

		if (_hasMoreGlobal)
		{
			cnt--;
		}

		if (ShowNearbyUsers && !_nearbyEntries.IsNullOrEmpty())
		{
			cnt -= _nearbyEntries.Count;
		}

		//Get the difference for the number of global rows allotted
        _emptyGlobalCells.Clear();

		if (cnt > 0)
		{
			for (var i = 1; i <= cnt; i++)
			{
				_emptyGlobalCells.Add(new EmptyLeaderboardCell());
			}
		}

		// count those found in the local list
		cnt = TournamentLeaderboardViewModel.EmptyCellMaxCount; //set to max

		// Buddy tab: six minus buddies minus invites, so two buddies and one invite leave three
		// placeholders.
		if (!_buddiesEntries.IsNullOrEmpty())
		{
			cnt -= _buddiesEntries.Count;
		}

		if (!_inviteEntries.IsNullOrEmpty())
		{
			cnt -= _inviteEntries.Count;
		}
			
        //Get the difference for the number of local rows allotted
        _emptyBuddyCells.Clear();

		if (cnt > 0)
		{
			for (var i = 0; i < cnt; i++)
			{
				_emptyBuddyCells.Add(new EmptyLeaderboardCell());
			}
		}

		// Every recalculation ends by pushing all list and flag properties to the view.
		LoadEntries();
	}

	private void ResetLeaderboardValues()
	{
		_globalEntries.Clear();
		_buddiesEntries.Clear();
		_nearbyEntries.Clear();
		_inviteEntries.Clear();

        _globalTailIndex = _nearbyTailIndex = 0;

        _isGlobalList = true;

        _hasMoreGlobal = false;
        _hasMoreNearby = false;

        _showInviteAll = false;
        _showNearbyUsers = true;

        RaisePropertyChanged(null,null);
	}

    public void EnterTournament()
    {
        // Returns with a logged warning when there is no tournament or no id, so the manager is
        // never called without one.
        if (_tm.CurrentTournament == null || _tm.CurrentTournament.TournamentMetadata.Id == null)
        {
            Debug.LogWarning("Attempt to enter tournament when the CurrentTournament has not been set. Ignoring but this should be fixed.");
            return;
        }

        _tm.EnterTournament(_tm.CurrentTournament.TournamentMetadata.Id, StartContext.ViewLeaderboard);
    }

	/// <summary>
	/// Only entries not yet marked Invited are sent. The popup count is the buddy count plus the
	/// invite count, taken after the invite call.
	/// </summary>
	public void InviteAll()
	{
		if(_inviteEntries != null)
		{
			var invites = new List<int>();

			foreach (var entry in _inviteEntries)
			{
				if(!entry.Invited)
				{
					invites.Add(entry.UserId);
				}
			}

			var tm = CommonServiceFactory.GetService<TournamentManager>();
			// Reads TournamentManager from the service factory again instead of using _tm.
			tm.Invite(tm.CurrentTournament.TournamentMetadata.Id, invites);

			var startedInviteCont = _buddiesEntries.Count + _inviteEntries.Count;

			var invitedEvent = new AlertEvent();
			invitedEvent.Title = LocalizationManager.GetString("TournamentLeaderboardInviteAllTitle", "Success", "Shown as the title of a popup message when inviting all buddies to a tournament");
			invitedEvent.Message = string.Format(LocalizationManager.GetString("TournamentLeaderboardInviteAllMessage", "Invited {0} buddies!", "Shown as the message of a popup when inviting all buddies to a tournament"), startedInviteCont);
			DomainEvents.Raise(invitedEvent);
		}
	}

	public void LoadMoreGlobal()
	{
		if(!_isLoading)
		{
			_isLoading = true;

			// Asks for AmountToLoad rows with Top behavior, starting just past the global cursor.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetLeaderboardEntries(_tm.CurrentTournament.LeaderboardId,
																											 LeaderboardLoadBehavior.Top,
																											 _globalTailIndex+1, AmountToLoad,
																											 response =>
			{
				_isLoading = false;
				if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
				{
					_globalTailIndex += response.Data.Leaderboard.Count;

					// The extra placeholder fills the row that CalcEmptyCells reserved for the
					// load-more entry while _hasMoreGlobal was true.
					if (response.Data.Leaderboard.Count < AmountToLoad)
					{
						//this means we are at the end
						_hasMoreGlobal = false;
						_emptyGlobalCells.Add(new EmptyLeaderboardCell());
					}

					//add the results
					foreach (var leaderEntry in response.Data.Leaderboard)
					{
						// Finding the signed-in user in a later page also hides the nearby rows.
						if (leaderEntry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
						{
							_deviceUser = leaderEntry;
							_showNearbyUsers = false;
							RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
							RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
						}
					}
					_globalEntries.AddRange(response.Data.Leaderboard);

					LoadEntries();
				}
				else
				{
					// On failure, paging stops and the rows already loaded stay as they are.
					_hasMoreGlobal = false;
					RaisePropertyChanged("HasMoreGlobal", HasMoreGlobal);
				}
			});
			NetworkService.QueueNetworkRequest(request);
		}
	}

	public void LoadMoreNearby()
	{
		if(!_isLoading)
		{
			_isLoading = true;

			// Uses the same global leaderboard request as LoadMoreGlobal but continues from the
			// nearby cursor; from here on, that cursor grows by row count.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetLeaderboardEntries(_tm.CurrentTournament.LeaderboardId,
																											 LeaderboardLoadBehavior.Top,
																											 (_nearbyTailIndex+1), AmountToLoad,
																											 response =>
			{
				_isLoading = false;
				if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
				{
					_nearbyTailIndex += response.Data.Leaderboard.Count;

					if (response.Data.Leaderboard.Count < AmountToLoad)
					{
						_hasMoreNearby = false;
						// The placeholder goes to the global collection because nearby rows are
						// shown on the global tab.
						_emptyGlobalCells.Add(new EmptyLeaderboardCell());
					}

					_nearbyEntries.AddRange(response.Data.Leaderboard);
					LoadEntries();
				}
			});
			NetworkService.QueueNetworkRequest(request);
		}
	}

	/// <summary>
	/// The two label colors swap, so the selected tab's label gets _activeListTextColor.
	/// </summary>
	public Color32 GlobalListTextColor
	{
		get 
		{
			return IsGlobalList ? _activeListTextColor : _inactiveListTextColor;
		}
	}

	public Color32 BuddyListTextColor
	{
		get 
		{
			return IsGlobalList ? _inactiveListTextColor : _activeListTextColor;
		}
	}

	/// <summary>
	/// Both toggles fire the ListSelectButton trigger, refresh the label colors and then re-raise
	/// the lists for the chosen tab.
	/// </summary>
	public void ToggleGlobalList()
	{
		RaiseTrigger("ListSelectButton");
		_isGlobalList = true;

		RaisePropertyChanged("IsGlobalList", IsGlobalList);
		RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
		RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);

		LoadEntries();
	}

	public void ToggleBuddyList()
	{
		RaiseTrigger("ListSelectButton");
		_isGlobalList = false;

		RaisePropertyChanged("IsGlobalList", IsGlobalList);
		RaisePropertyChanged("GlobalListTextColor", GlobalListTextColor);
		RaisePropertyChanged("BuddyListTextColor", BuddyListTextColor);

		LoadEntries();
	}

	public bool IsGlobalList
	{
		get {return _isGlobalList;}
	}

	public bool HasMoreGlobal
	{
		get { return _hasMoreGlobal; }
	}

	/// <summary>
	/// True only when more nearby rows exist and nearby rows are currently shown.
	/// </summary>
	public bool HasMoreNearby
	{
		get 
		{
			return (_hasMoreNearby && _showNearbyUsers);
		}
	}

	public bool ShowNearbyUsers
	{
		get { return _showNearbyUsers; }
	}

	/// <summary>
	/// True only on the buddy tab while Facebook is not connected; the connection state is read
	/// live on each call.
	/// </summary>
	public bool ShowBuddyCallToAction
	{
		get 
		{
			return (_isGlobalList || CommonServiceFactory.GetService<FacebookManager>().IsConnected) ? false : true;
		}
	}
	
	public bool ViewNearbyActive
	{
		get 
		{
			return _viewNearbyActive;
		}
	}

	public float ButtonTextAlpha
	{
		get 
		{
			return _viewNearbyActive ? 0.5f : 1f;
		}
	}

	/// <summary>
	/// True once the current tournament has player data with at least one entry.
	/// </summary>
	public bool HasPlayed
	{
		get 
		{
			return (_tm.CurrentTournament != null && 
			_tm.CurrentTournament.PlayerData != null && 
			_tm.CurrentTournament.PlayerData.NumEntries > 0) ? true : false;
		}
	}

	public bool ShowInviteAll
	{
		get
		{
			return _showInviteAll;
		}
	}

	public bool ShowLoadMoreNearby
	{
		get 
		{
			return (HasPlayed && _showNearbyUsers) ? true : false;
		}
	}

	/// <summary>
	/// Returns an empty string when no tournament is set.
	/// </summary>
	public string TournamentName
	{
		get 
		{
			if (_tm.CurrentTournament != null)
			{
				return _tm.CurrentTournament.TournamentMetadata.Name;
			}
			else
			{
				return string.Empty;
			}
		}
	}

	public string EnterTournamentText
	{
		get
		{
			return LocalizationManager.GetString("EnterNowText", "Enter Now!", "Enter now String to be used in tournament leaderboard view to enter a tournament.");
		}
	}

	/// <summary>
	/// Stores the scroll target for TournamentViewMyScore; until a cell is set, that branch does
	/// nothing.
	/// </summary>
	public void SetDeviceUserCell(TournamentLeaderboardCellViewModel userCell)
	{
		_deviceUserCell = userCell;
	}

	public void SetFirstUserCell(TournamentLeaderboardCellViewModel userCell)
	{
		_firstUserCell = userCell;
	}

	public LeaderboardUserInfoEntry DeviceUser
	{
	get
		{
			return _deviceUser;
		}
	}

	/// <summary>
	/// Alternates between the two targets. Each scroll that happens flips _viewNearby and refreshes
	/// the button label, while a missing cell leaves the state unchanged.
	/// </summary>
	public void TournamentViewMyScore()
	{
		if(_viewNearby)
		{
			if(_deviceUserCell != null)
			{
				_viewNearby = false;
				_deviceUserCell.BeginScrollTo();
				RaisePropertyChanged("ViewMyScoreText", ViewMyScoreText);
			}
		}
		else
		{
			if(_firstUserCell != null)
			{
				_viewNearby = true;
				_firstUserCell.BeginScrollTo();
				RaisePropertyChanged("ViewMyScoreText", ViewMyScoreText);
			}
		}
	}

	/// <summary>
	/// The label names the target of the next TournamentViewMyScore call.
	/// </summary>
	public string ViewMyScoreText
	{
		get
		{
			return _viewNearby ? LocalizationManager.GetString("LeaderboardsViewMyScoreButton", "View My Score", "Displayed on the button when the button will scroll to the playes cell.") :
								LocalizationManager.GetString("LeaderboardsViewLeadersButton", "View Leaders", "Displayed on the button when the button will scroll to the leaders.");
		}
	}
}
