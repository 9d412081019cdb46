/*
 * Backs the fast play leaderboard screen for the room in the manager's current standings. It
 * fetches the top entries and, separately, the entries around the current user, and pages more of
 * either list on demand. OnEnable resets state and queues both first requests. Each response
 * updates its list, notes the device user and calls CalcEmptyCells, which pads the view with
 * placeholder rows and then calls LoadEntries to push every list and flag to the bindings.
 * LoadMore and LoadMoreNearby share one _isLoading flag, so only one paging request runs at a
 * time. Once the device user turns up in the top list, the nearby section is hidden.
 */
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Networking;
using TorneVik.Dice.Common;
using System;

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dice.Client.Modules.Localization;
using RentaFen;

public class FastPlayLeaderboardViewModel : ViewModel 
{
    /// <summary>
    /// Page size for LoadMore and LoadMoreNearby; a page shorter than this marks its list as
    /// finished.
    /// </summary>
    private const int AmountToLoad = 10;
    private const int TimeToCheck = 60;
    /// <summary>
    /// Number of rows the view aims to fill; CalcEmptyCells adds placeholders for whatever the
    /// loaded rows and the load-more row leave over.
    /// </summary>
    private const int EmptyCellMaxCount = 6;
    #region private variables
    FastPlayManager _fastPlayManager;
    private List<LeaderboardDiceUserInfoEntry> _leaderboardEntries = new List<LeaderboardDiceUserInfoEntry>();
    private List<LeaderboardDiceUserInfoEntry> _nearbyEntries = new List<LeaderboardDiceUserInfoEntry>();
    private LeaderboardDiceUserInfoEntry _deviceUser;
    private FastPlayLeaderboardCellViewModel _deviceUserCell;
    private FastPlayLeaderboardCellViewModel _firstUserCell;
    private List<EmptyLeaderboardCell> _emptyCells = new List<EmptyLeaderboardCell>();
    /// <summary>
    /// Count of top entries loaded so far; the next page starts at this plus one.
    /// </summary>
    private int _leaderboardTailIndex = 0;
    /// <summary>
    /// Holds the rank of the last nearby entry after the first nearby load, then grows by each
    /// page's count; LoadMoreNearby starts one past it.
    /// </summary>
    private int _nearbyTailIndex = 0;
    /// <summary>
    /// Shared by both paging methods and cleared in their callbacks, so a second request of either
    /// kind is ignored until the first answers.
    /// </summary>
    private bool _isLoading = false;
    private bool _hasMoreEntries = false;
    private bool _hasMoreNearby = false;
    /// <summary>
    /// Set false once the device user turns up in the top list, which hides the nearby section and
    /// its load-more control.
    /// </summary>
    private bool _showNearbyUsers = true;
    /// <summary>
    /// True when the nearby response contained the device user; ButtonTextAlpha dims the button
    /// text while it is set.
    /// </summary>
    private bool _viewNearbyActive = false;
    /// <summary>
    /// Which way FastPlayViewMyScore scrolls next: true means toward the device user's cell, false
    /// back toward the first cell.
    /// </summary>
    private bool _viewNearby = true;
    #endregion
    #region Public Properties

    public string HeaderTitle
    {
        get
        {
            //Localize
            return LocalizationManager.GetString("LeaderboardsHeader", "Leaderboards", "Header for the Leaderboards page");
        }
    }
    /// <summary>
    /// Raises change notices for every list and flag the view binds to; call it after any change to
    /// the entries or empty cells so the view re-reads them.
    /// </summary>
    void LoadEntries()
    {
        RaisePropertyChanged("LeaderboardEntries", LeaderboardEntries);
        RaisePropertyChanged("NearbyEntries", NearbyEntries);
        RaisePropertyChanged("HasMoreEntries", HasMoreEntries);
        RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
        RaisePropertyChanged("EmptyCells", EmptyCells);
        RaisePropertyChanged("ViewNearbyActive", ViewNearbyActive);        
    }

    public IEnumerable<LeaderboardDiceUserInfoEntry> LeaderboardEntries {
        get {
            return _leaderboardEntries;
        }
    }

    public IEnumerable<LeaderboardDiceUserInfoEntry> NearbyEntries {
        get {
            return _nearbyEntries;
        }
    }

    public IEnumerable<EmptyLeaderboardCell> EmptyCells {
        get {
            return _emptyCells;
        }
    }
    #endregion

    protected override void OnEnable()
    {
        //Setup functionality
        base.OnEnable();
        if (_fastPlayManager == null)
        {
            _fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();
        }
		// Without standings there is no room to query, so nothing is reset or requested.
		if (_fastPlayManager.CurrentStandings != null)
		{
			// Clears the lists and tail indices first so the fresh first page does not sit on top
			// of the previous visit's rows.
			ResetLeaderboardValues();

			// Asks for five entries starting at rank 1; the response replaces _leaderboardEntries
			// rather than appending to it.
			NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayLeaderboardEntries(_fastPlayManager.CurrentStandings.RoomId, 1, 5, (response) =>
			{

				//check for errors
				if (response.Error == null && response.Data != null)
				{
					//set the leaderboard entries
					_leaderboardEntries = response.Data.Leaderboard;

					//if the device user is present, save them off
					foreach (var entry in _leaderboardEntries)
					{
						//check if their id is the user we are showing data about
						if (entry.UserId == _fastPlayManager.CurrentStandings.UserId)
						{
							// The device user is among the leaders, so the nearby section is not
							// needed; its flags are lowered and the bound properties refreshed.
							_deviceUser = entry;
							_viewNearbyActive = false;
							_showNearbyUsers = false;
							RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);
							RaisePropertyChanged("ViewNearbyActive", ViewNearbyActive);
							RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
							RaisePropertyChanged("ButtonTextAlpha", ButtonTextAlpha);
						}
					}
					// Set after any successful first page, which makes CalcEmptyCells reserve a
					// row for the load-more control.
					_hasMoreEntries = true;

                    //increment the tail index
                    _leaderboardTailIndex += response.Data.Leaderboard.Count;

                    CalcEmptyCells();
                }
                else
                {
                    // On failure the lists stay as reset, so the placeholders fill the rows the
                    // missing entries would have taken.
                    CalcEmptyCells();
                }
            });
			//place request
			NetworkService.QueueNetworkRequest(request);

			//only run this if the option to show users nearby is possible.
			if (_showNearbyUsers)
			{
				//make second call to see the users in the leaderboard
				request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayNearbyLeaderboardEntries(_fastPlayManager.CurrentStandings.RoomId, CommonServiceFactory.GetService<UserService>().User.Id, 5, (response) =>
          {
			  	//check for errors
			  	if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
			  	{
				  //set the leaderboard entries
                  _nearbyEntries = response.Data.Leaderboard;

				  //locate the user in the list to use for the view button showing and view buttons
				  foreach (var entry in _nearbyEntries)
				  {
					  //check if their id is the user we are showing data about
					  if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
					  {
						  // Here the device user is matched against the signed-in user's id, while
						  // the top-list check above uses the standings' user id.
						  _deviceUser = entry;
						  _viewNearbyActive = true;
					  }
				  }
				  _hasMoreNearby = true;

				  //increment the tail index
				  if (_nearbyEntries.Count > 0)
				  {
					  // The tail index takes the last entry's rank, not the count: if the last
					  // nearby row is rank 42, the next LoadMoreNearby asks from rank 43.
					  _nearbyTailIndex += (int)_nearbyEntries[_nearbyEntries.Count - 1].Rank;
				  }

                  CalcEmptyCells();
              }
                else
                {
                    CalcEmptyCells();
                }
            });
            //place request
            NetworkService.QueueNetworkRequest(request);
         }
		}
    }

    /// <summary>
    /// Starts from EmptyCellMaxCount and subtracts the loaded top rows, one row for the load-more
    /// control while more entries exist, and the nearby rows while that section shows. For 3 top
    /// rows with more to load and no nearby section, 6 - 3 - 1 leaves 2 placeholders; a result of
    /// zero or below adds none. The list is rebuilt from scratch each time, and LoadEntries then
    /// publishes it.
    /// </summary>
    private void CalcEmptyCells()
    {
        //create a placeholder cell for looks
        int emptyCellCount = EmptyCellMaxCount;

        if (!_leaderboardEntries.IsNullOrEmpty())
        {
            emptyCellCount -= _leaderboardEntries.Count;
        }

        if (_hasMoreEntries)
        {
            emptyCellCount--;
        }

        if (ShowNearbyUsers && !_nearbyEntries.IsNullOrEmpty())
        {
            emptyCellCount -= _nearbyEntries.Count;
        }

        _emptyCells.Clear();

        //figure out how many empty cells.
        if (emptyCellCount > 0)
        {
            for (int i = 0; i < emptyCellCount; i++)
            {
                _emptyCells.Add(new EmptyLeaderboardCell());
            }
        }
            //load the entries
            LoadEntries();
    }
    #region Public Functions
    /// <summary>
    /// Fetches the next AmountToLoad top entries after the tail; after the first five it asks from
    /// rank 6, ten at a time. Does nothing while any paging request is outstanding.
    /// </summary>
    public void LoadMore()
    {
        if (!_isLoading)
        {
            _isLoading = true;

            NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayLeaderboardEntries(_fastPlayManager.CurrentStandings.RoomId, _leaderboardTailIndex + 1, AmountToLoad, (response) =>
            {
                // Cleared before the result is checked, so a failed page still allows another try.
                _isLoading = false;

                //check for errors
                if (response.Error == null && response.Data != null && response.Data.Leaderboard != null)
                {
                    _leaderboardTailIndex += response.Data.Leaderboard.Count;

                    // A short page means the list has ended; the added placeholder takes the row
                    // CalcEmptyCells had reserved for the load-more control.
                    if (response.Data.Leaderboard.Count < AmountToLoad)
                    {
                        _hasMoreEntries = false;
                        _emptyCells.Add(new EmptyLeaderboardCell());
                    }

                    //test if they are on the local list
                    foreach (var entry in response.Data.Leaderboard)
                    {
                      if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                      {
                        // Finding the device user in a later page hides the nearby section and
                        // drops its rows, since the user's own row is now in the top list.
                        _deviceUser = entry;
                        _showNearbyUsers = false;
                        _nearbyEntries.Clear();
                        RaisePropertyChanged("ShowNearbyUsers", ShowNearbyUsers);  
                        RaisePropertyChanged("HasMoreNearby", HasMoreNearby);
                      }
                    }
                   
                    //append result
                    _leaderboardEntries.AddRange(response.Data.Leaderboard);
                    LoadEntries();
                }
                else
                {
                    // On failure only HasMoreEntries is refreshed; the loaded rows and tail index
                    // stay as they were.
                    _hasMoreEntries = false;
                    RaisePropertyChanged("HasMoreEntries", HasMoreEntries);
                }
            });
                NetworkService.QueueNetworkRequest(request);
        }
    }

    /// <summary>
    /// Pages the nearby list from one past _nearbyTailIndex, using the same top-list request as
    /// LoadMore, ten rows at a time and under the shared _isLoading guard. A failed response only
    /// clears the guard.
    /// </summary>
    public void LoadMoreNearby()
    {
        if (!_isLoading)
        {
            _isLoading = true;

            NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFastPlayLeaderboardEntries(_fastPlayManager.CurrentStandings.RoomId, _nearbyTailIndex + 1, AmountToLoad, (response) =>
            {
                _isLoading = false;

                //check for errors
                if (response.Error == null && response.Data != null)
                {

                    // From here on the index grows by each page's count.
                    _nearbyTailIndex += response.Data.Leaderboard.Count;

                    if (response.Data.Leaderboard.Count < AmountToLoad)
                    {
                        _hasMoreNearby = false;
                        _emptyCells.Add(new EmptyLeaderboardCell());
                    }

                    //test if they are on the local list
                    foreach (var entry in response.Data.Leaderboard)
                    {
                        if (entry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
                        {
                            // Unlike LoadMore, a match here only records the device user; the
                            // nearby section stays as it is.
                            _deviceUser = entry;
                        }
                    }

                    //append results
                    _nearbyEntries.AddRange(response.Data.Leaderboard);
                    //Be sure to run after the changes.
                    LoadEntries();

                }
            });
            NetworkService.QueueNetworkRequest(request);
        }

    }
    #endregion

    /// <summary>
    /// Registers this instance with the service factory and the Views registry so other code can
    /// look it up.
    /// </summary>
    private void OnLoaded()
    {
        //This is the only place where I should be allowed to register in general
        CommonServiceFactory.Register<FastPlayLeaderboardViewModel>(this);
        CommonServiceFactory.GetService<Views>().FastPlayLeaderboardView = this;
    }
    /// <summary>
    /// Puts the lists, paging indices and nearby flags back to their starting values. _deviceUser,
    /// _viewNearbyActive, _viewNearby and the empty cells keep their values; the next
    /// CalcEmptyCells rebuilds the empty cells.
    /// </summary>
    void ResetLeaderboardValues()
    {
        //clear cell view
        _leaderboardEntries.Clear();
        _nearbyEntries.Clear();

        _showNearbyUsers = true;

        _hasMoreEntries = false;
        _hasMoreNearby = false;

        _leaderboardTailIndex = _nearbyTailIndex = 0;
        RaisePropertyChanged(null, null);
    }

    /// <summary>
    /// Starts a new game in the same tier, paying the tier's entry cost, and tags it as started
    /// from this leaderboard.
    /// </summary>
    public void EnterTournament()
    {
        CommonServiceFactory.GetService<FastPlayManager>().CreateFastPlayGame(CommonServiceFactory.GetService<FastPlayManager>().CurrentStandings.SitAndGoTier.TierId, CommonServiceFactory.GetService<FastPlayManager>().CurrentStandings.SitAndGoTier.EntryCommodityQuantity, CommonServiceFactory.GetService<FastPlayManager>().CurrentStandings.SitAndGoTier.EntryCommodityKey, StartContext.FastPlayLeaderboard);
    }

    #region Public Properties
    public bool HasMoreEntries
    {
        get { return _hasMoreEntries; }
    }

    public bool HasMoreNearby
    {
        // Both flags must hold, so hiding the nearby section also hides its load-more control.
        get { return (_hasMoreNearby && _showNearbyUsers) ? true : false; }
    }

    public bool ShowNearbyUsers
    {
        get { return _showNearbyUsers; }
    }
    
    public bool ViewNearbyActive
    {
        get { return _viewNearbyActive; }
    }

    /// <summary>
    /// Half alpha while the device user was found in the nearby list, full alpha otherwise.
    /// </summary>
    public float ButtonTextAlpha
    {
        get
        {
            if (_viewNearbyActive)
            {
                return 0.5f;
            }
            else
            {
                return 1.0f;
            }
           
        }
    }

    /// <summary>
    /// Empty until the manager, its standings and its tier are all present; then the tier name goes
    /// into the localized template.
    /// </summary>
    public string TournamentName
    {
        get
        { 
            if (_fastPlayManager != null && _fastPlayManager.CurrentStandings != null
                && _fastPlayManager.CurrentStandings.SitAndGoTier !=null)
            {

                return string.Format(LocalizationManager.GetString("FastPlayLeaderboardTierName", "Fast Play: {0}", "Tier name shown on the fast play tournament leaderboard"), _fastPlayManager.CurrentStandings.SitAndGoTier.TierName);
            }
            return string.Empty;
        }
    }
	public string EnterTournamentText
	{
		get
		{
			// Null when there is no tier to enter.
			if (_fastPlayManager.CurrentStandings == null || _fastPlayManager.CurrentStandings.SitAndGoTier == null)
			{
				return null;
			}

			// A paid tier shows the quantity followed by the commodity's sprite text; a free tier
			// (quantity 0 or less) shows the plain enter label.
			if (_fastPlayManager.CurrentStandings.SitAndGoTier.EntryCommodityQuantity > 0)
			{
				return string.Format(LocalizationManager.GetString("EnterCostText", "Enter Again! {0}{1}", "Display cost to enter tournament early."), _fastPlayManager.CurrentStandings.SitAndGoTier.EntryCommodityQuantity, CommodityStringHelper.GetSprite(_fastPlayManager.CurrentStandings.SitAndGoTier.EntryCommodityKey, null, null));
			}

			return LocalizationManager.GetString("EnterText", "Enter", "Enter String to be used anywhere with enter text.");
		}
	}

    /// <summary>
    /// Stores the device user's cell as the scroll target for FastPlayViewMyScore.
    /// </summary>
    public void SetFastPlayDeviceUserCell(FastPlayLeaderboardCellViewModel userCell)
    {
        _deviceUserCell = userCell;
    }

    /// <summary>
    /// Stores the top row's cell as the scroll target for returning to the leaders.
    /// </summary>
    public void SetFastPlayFirstUserCell(FastPlayLeaderboardCellViewModel userCell)
    {
        _firstUserCell = userCell;
    }

    public LeaderboardDiceUserInfoEntry DeviceUser
    {
        get { return _deviceUser; }
    }

    /// <summary>
    /// Alternates between scrolling to the device user's cell and back to the first cell. The
    /// direction flips only when the target cell has been set, so with no cell the button does
    /// nothing and keeps its text.
    /// </summary>
    public void FastPlayViewMyScore()
    {
        
        if (_viewNearby)
        {
            if (_deviceUserCell != null) 
            {
                //let them know we are scrolling away from the view
                _viewNearby = false;
                //begin scrolling
                _deviceUserCell.BeginScrollTo();
                RaisePropertyChanged("ViewMyScoreText", ViewMyScoreText);
            }
        }
        else
        {
            if (_firstUserCell != null)
            {
                //let them know we are scrolling away from the view
                _viewNearby = true;
                //begin scrolling
                _firstUserCell.BeginScrollTo();
                RaisePropertyChanged("ViewMyScoreText", ViewMyScoreText);
            }
        }
    }
    /// <summary>
    /// Names the next scroll: "View My Score" while _viewNearby is true, "View Leaders" after
    /// scrolling to the user.
    /// </summary>
    public string ViewMyScoreText
    {
        get
        {
            if (_viewNearby)
            {
                return LocalizationManager.GetString("FastPlayLeaderboardsViewMyScoreButton", "View My Score", "Displayed on the button when the button will scroll to the playes cell.");
            }
            else
            {
                return LocalizationManager.GetString("FastPlayLeaderboardsViewLeadersButton", "View Leaders", "Displayed on the button when the button will scroll to the leaders.");
            }
        }
    }
    #endregion
}
