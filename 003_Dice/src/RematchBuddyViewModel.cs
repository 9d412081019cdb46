/*
 * Builds the rematch screen's buddy list from either the server's rematch buddies or, in
 * Facebook-only mode, the Facebook manager's friends and invitable friends. Every list is filtered
 * by a case-insensitive search term, sorted by name and split up by heading strings.
 * OnWillTransitionIn calls RefreshBuddiesList, which reloads buddies over the network and, when
 * Facebook is connected, refreshes friends as well. Start subscribes to Facebook friend changes
 * and to a deep link that opens the screen in Facebook-only mode. Each state change re-raises the
 * dependent bound properties so the view reads the list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common;
using RentaFen;
using Debug = UnityEngine.Debug;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

public class RematchBuddyViewModel : ViewModel
{
	[SerializeField]
	private RematchBuddyHeaderViewModel _headerViewModelPrefab;
	[SerializeField]
	private Transform _contentVerticalLayoutTransform;
	
	private FacebookManager _facebookManager;
	private bool _facebookOnly;
	private string _headerTitle;
	/// <summary>
	/// Filled only by RefreshBuddiesList, which clears it at the start of every buddies response.
	/// </summary>
	private List<BuddyListItem> _rematchBuddiesList = new List<BuddyListItem>();
	private string _searchTerm = string.Empty;
	
	public RematchBuddyViewModel() : base()
	{
	}
	
	private void OnLoaded()
	{
		// Registers this instance so other code can fetch it through CommonServiceFactory.
		CommonServiceFactory.Register<RematchBuddyViewModel>( this );
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Raised once at start so the bound title shows before any mode change.
		RaisePropertyChanged("HeaderTitle", HeaderTitle);
		
		_facebookManager = CommonServiceFactory.GetService<FacebookManager>();
		_facebookManager.OnPropertyChanged += property =>
		{
			// Both the list and ShowFacebookConnect read Facebook manager state, so either friend
			// collection changing re-raises them.
			if (property == "Friends" || property == "InvitableFriends")
			{
				RaisePropertyChanged("RematchBuddiesList", RematchBuddiesList);
				RaisePropertyChanged("ShowFacebookConnect", ShowFacebookConnect);
			}
		};
		
		DomainEvents.RegisterDomainEventHandler<Dice.Client.DeepLinkRequestedEvent>(evt => {
			// The host must be "game" and the path must match "/challenge/open" in any letter
			// case; other deep links are ignored.
			if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/challenge/open", System.StringComparison.OrdinalIgnoreCase))
			{
				// Guards against pushing this view on top of itself when it is already current.
				if (CommonServiceFactory.GetService<RootViewStack>().Current != this)
				{
					SetFacebookOnly(true);
					CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
				}
			}
		});
	}
	
	public void NavigateBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop(null);
	}
	
	public override void OnWillTransitionIn()
	{
		RefreshBuddiesList();
	}
	
	/// <summary>
	/// An iterator, so nothing runs until the binding enumerates it, and every enumeration filters
	/// and sorts again. It yields a mix of heading strings and items. In Facebook mode, matching
	/// friends come first under one localized heading with no letter headings, followed by
	/// invitable friends under letter headings. Otherwise only rematch buddies are yielded, under
	/// letter headings.
	/// </summary>
	public IEnumerable<object> RematchBuddiesList
	{
		get {
			IEnumerable<object> buddies = Enumerable.Empty<object>();
			if (FacebookOnly)
			{
				var applicableFriends = _facebookManager.Friends
					.Where(f => ShouldBeInSearchResults(f.Name))
					.OrderBy(f => f.Name)
					.Select<FriendDto, object>(f => f);
				
				if (applicableFriends.Any())
				{
					yield return LocalizationManager.GetString("DiceBuddiesHeaderAny", "Your Dice Buddies", "Header for any buddies section in Facebook matching view");
					foreach (var friend in applicableFriends)
					{
						yield return friend;
					}
				}
				
				buddies = _facebookManager.InvitableFriends
					.Where(f => ShouldBeInSearchResults(f.Name))
					.OrderBy(f => f.Name)
					.Select<InvitableFriendDto, object>(f => f);
			}
			else
			{
				buddies = _rematchBuddiesList
					.Where(f => ShouldBeInSearchResults(f.Name))
					.OrderBy(f => f.Name)
					.Select<BuddyListItem, object>(f => f);
			}
			
			// Starting at '\0' makes the first name always emit a heading. Example: "alice", "bea"
			// and "Bob" sort as alice, bea, Bob and yield "A", alice, "B", bea, Bob, because "Bob"
			// upper-cases to the same 'B' as "bea".
			char prevHeader = '\0';
			foreach (var friend in buddies)
			{
				// In this loop, buddies holds only BuddyListItem or InvitableFriendDto, so
				// anything that is not the first type is cast to the second.
				var userName = friend is BuddyListItem?
						((BuddyListItem)friend).Name :
						((InvitableFriendDto)friend).Name;
						
				var upperStartingChar = userName.ToUpper()[0];
				if (upperStartingChar != prevHeader)
				{
					prevHeader = upperStartingChar;
					yield return prevHeader.AsString();
				}
				
				yield return friend;
			}
		}
	}
	
	private bool ShouldBeInSearchResults(string name)
	{
		// Substring match with both sides lower-cased. For example, the term "AL" keeps "Sally".
		// An empty term keeps every name.
		return !HasEnteredSearchTerm || name.ToLowerInvariant().Contains(_searchTerm.ToLowerInvariant());
	}
	
	public bool HasEnteredSearchTerm
	{
		// A null term counts as empty.
		get { return (_searchTerm ?? string.Empty).Length > 0; }
	}
	
	public void SetSearchTerm(string searchTerm)
	{
		SearchTerm = searchTerm;
	}
	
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
			RaisePropertyChanged("SearchTerm", _searchTerm);
			// Re-raising the list makes the view apply the new filter right away.
			RaisePropertyChanged("RematchBuddiesList", RematchBuddiesList);
		}
	}
	
	public void SearchBuddies()
	{
		SearchBuddies(SearchTerm);
	}
	
	private void SearchBuddies(string searchTerm)
	{
		// The check is on the unfiltered rematch list, so the alert appears only when a non-empty
		// term is searched and no rematch buddies are loaded at all.
		if (searchTerm.Length > 0 && _rematchBuddiesList.Count == 0)
		{
			var alert = new Dice.Client.Modules.UI.AlertEvent();
			alert.Title = LocalizationManager.GetString("NoRematchBuddiesFoundError","No Buddies Found", "Shown when the user searches for a user that does not exist");
			alert.Message = "\"" + SearchTerm + "\" " + LocalizationManager.GetString("AccessBonusRollErrorMessage", "could not be found", "This message is preceded by the players search term and is when no buddies are found.");
			DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alert);
			// Clearing the term also re-raises the list through the setter.
			SearchTerm = string.Empty;
		}
		RaisePropertyChanged("RematchBuddiesList", RematchBuddiesList);
	}
	
	public void RefreshBuddiesList()
	{
		var popUp = new IndeterminateOperationPopup(LocalizationManager.GetString("LoadingFriendsDialog", "Loading...", "Shown as an indeterminate progress message when the user finding buddies."));
		// The popup is released once at the end of the buddies callback. When Facebook is
		// connected, one extra reservation is added before the friends update and released in its
		// callback, so each add has a matching release.
		NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddies((buddiesResponse) =>
		{
			if (_facebookManager.IsConnected)
			{
				popUp.AddReservation();
				_facebookManager.UpdateFriends((facebookResponse) =>
				{
					popUp.ReleaseReservation();
					if (facebookResponse.Error != null)
					{
						Debug.LogError("Error fetching friends from API: " + facebookResponse.Error);
						
						var alert = new Dice.Client.Modules.UI.AlertEvent();
						alert.Title = LocalizationManager.GetString("FetchFriendsErrorTitle", "Sorry!", "Shown when a request to get friends has failed");
						alert.Message = LocalizationManager.GetString("FetchFriendsErrorMessage", "We could not find any facebook friends. Please try again in a moment.", "Shown when a request to get buddes to rematch has failed");
						DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alert);
					}
				});
			}
			
			// Cleared before the error check, so a failed request leaves the list empty, and no
			// list change is raised on that path.
			_rematchBuddiesList.Clear();
			if (buddiesResponse.Error != null)
			{
				Debug.LogError("Error fetching rivals from API: " + buddiesResponse.Error);
				
				var alert = new Dice.Client.Modules.UI.AlertEvent();
				alert.Title = LocalizationManager.GetString("FetchRivalsErrorTitle", "Sorry!", "Shown when a request to get buddes to rematch has failed");
				alert.Message = LocalizationManager.GetString("FetchRivalsErrorMessage", "We could not find any buddies to rematch at this time. Please try again in a moment.", "Shown when a request to get buddes to rematch has failed");
				DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alert);
			}
			else
			{
				_rematchBuddiesList.AddRange(buddiesResponse.Data.Items.NullSafeEnumerable());
				RaisePropertyChanged("RematchBuddiesList", RematchBuddiesList);
			}
			
			popUp.ReleaseReservation();
		}));
	}
	
	public void RemoveBuddyFromList(BuddyListItem buddy)
	{
		var popUp = new IndeterminateOperationPopup();
		// On success the whole list is fetched again from the server rather than edited locally.
		NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().RemoveBuddy(buddy.Id.AsString(), response =>
		{
			popUp.ReleaseReservation();
			if (response.Error != null)
			{
				Debug.LogError("Error removing buddy from API: " + response.Error);
				
				var alert = new Dice.Client.Modules.UI.AlertEvent();
				alert.Title = LocalizationManager.GetString("RemoveBuddyErrorTitle", "Sorry!", "Shown when a request to get remove a buddy has failed");
				alert.Message = LocalizationManager.GetString("RemoveBuddyErrorMessage", "We were unable to remove this buddy. Please try again in a moment.", "Shown when a request to get remove a buddy has failed");
				DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alert);
			}
			else
			{
				RefreshBuddiesList();
			}
		}));
	}
	
	/// <summary>
	/// Switches data source and title, so every property that depends on the mode is re-raised.
	/// </summary>
	public void SetFacebookOnly(bool facebookOnly)
	{
		_facebookOnly = facebookOnly;
		RaisePropertyChanged("HeaderTitle", HeaderTitle);
		RaisePropertyChanged("FacebookOnly", FacebookOnly);
		RaisePropertyChanged("ShowFacebookConnect", ShowFacebookConnect);
		RaisePropertyChanged("RematchBuddiesList", RematchBuddiesList);
	}
	
	public bool FacebookOnly
	{
		get { return _facebookOnly; }
	}
	
	public bool ShowFacebookConnect
	{
		get {
			return FacebookOnly && CommonServiceFactory.GetService<FacebookManager>().IsConnected == false;
		}
	}
	
	public string HeaderTitle
	{
		get {
			// Recomputed on each read; the field only holds the last localized title.
			if (_facebookOnly)
			{
				_headerTitle = LocalizationManager.GetString("FacebookTitle", "Facebook", "The word facebook at the top of the Facebook Buddies screen.");
			}
			else
			{
				_headerTitle = LocalizationManager.GetString("RematchTitle", "Rematch", "The word Rematch at the top of the Rematch buddies page.");
			}
			return _headerTitle;
		}
	}
	
	public void AttemptFacebookLogin()
	{
		_facebookManager.ConnectCurrentAccount(true, null, null, () =>
		{
			_facebookManager.UpdateFriends(response => {
				// The list is refreshed only when the friends update fails with the EmailInUse
				// error code; otherwise this callback does nothing.
				if (response.Error != null && response.Error.ErrorCode == Errors.Users.EmailInUse.ErrorCode)
				{
					RefreshBuddiesList();
				}
			});
		});
	}
}
