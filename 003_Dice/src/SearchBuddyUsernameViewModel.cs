/*
 * Lets the user type a username and start a game against that user through
 * GamesManager.CreateGame, with IsSearching blocking a second request while one is in flight.
 * _searchRequest is a counter that is bumped by each new search, by NavigateBack and by
 * OnWillTransitionOut, so replies to superseded searches are dropped. A successful reply pops this
 * view and opens the game board with the new game. Any AlertEvent clears the searching flag.
 */
using UnityEngine;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using TorneVik.Common;
using TorneVik.Client.Services;

public class SearchBuddyUsernameViewModel : ViewModel
{
	private string _usernameToSearchFor;
	private bool _isSearching;
	private Dice.Client.Modules.Game.Game _createdGame;
	private int _searchRequest;
	
	public SearchBuddyUsernameViewModel() : base()
	{
	}
	
	private void OnLoaded()
	{
		// CanNavigate is not read anywhere in this class.
		CanNavigate = true;
		
		CommonServiceFactory.Register<SearchBuddyUsernameViewModel>(this);
	}
	
	public bool CanNavigate { get; set; }
	
	public Dice.Client.Modules.Game.Game CreatedGame
	{
		get {
			return _createdGame;
		}
	}
    
	protected override void Start()
	{
		base.Start();
		
		DomainEvents.RegisterDomainEventHandler<Dice.Client.Modules.UI.AlertEvent>(evt => {
			// Any alert raised anywhere ends the searching state, which re-enables SearchForBuddy.
			IsSearching = false;
		});
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		_usernameToSearchFor = string.Empty;
		RaisePropertyChanged("UsernameToSearchFor", UsernameToSearchFor);
	}
	
	public void NavigateBack()
	{
		// Bumping the counter makes a pending CreateGame reply fail its request check.
		_searchRequest++;
		IsSearching = false;
		CommonServiceFactory.GetService<RootViewStack>().Pop(null);
	}
	
	public override void OnWillTransitionOut()
	{
		_searchRequest++;
		IsSearching = false;
	}
	
	public string UsernameToSearchFor
	{
		get {
			return _usernameToSearchFor;
		}
		set {
			_usernameToSearchFor = value;
			RaisePropertyChanged("HasUsernameToSearchFor", HasUsernameToSearchFor);
		}
	}
	
	public bool HasUsernameToSearchFor
	{
		get {
			return !string.IsNullOrEmpty(_usernameToSearchFor);
		}
	}
	
	public bool IsSearching
	{
		get {
			return _isSearching;
		}
		set {
			_isSearching = value;
			RaisePropertyChanged("IsSearching", IsSearching);
		}
	}
	
	public void SearchForBuddy()
	{
		// Ignores empty usernames and repeat taps while a request is in flight.
		if (HasUsernameToSearchFor && !IsSearching)
		{
			CreateGame();
		}
	}
	
	public void CreateGame()
	{
		IsSearching = true;
		// Each call captures its own number, so only the newest request's reply is acted on.
		int request = ++_searchRequest;
		CommonServiceFactory.GetService<GamesManager>().CreateGame(UsernameToSearchFor, (err, newGame) => {
			// A reply to a search the user has already left is ignored.
			if (request != _searchRequest)
			{
				return;
			}
			IsSearching = false;
			
			// On error the view stays open with searching turned off.
			if (err != null)
			{
				return;
			}
			else if (newGame != null)
			{
				_createdGame = newGame;
				CommonServiceFactory.GetService<RootViewStack>().Pop(null);
				
					var gameboard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					// If no board is available, the game stays in _createdGame and can be read
					// through CreatedGame.
					if (gameboard != null)
					{
						gameboard.Game = _createdGame;
						gameboard.Show(false);
						_createdGame = null;
					}
			}
			else
			{
				CommonServiceFactory.GetService<RootViewStack>().Pop(null);
			}
		});
	}
}
