/*
 * Represents one tournament on the client and keeps its data object in memory and in a
 * per-tournament file. The data comes either from a caller or from that file, or is fetched from
 * the server when neither holds it. Entering a tournament goes through an entry check that may
 * start the game at once, ask the player to confirm the fee, or report missing inventory. A flag
 * on the shared TournamentManager carries the player's confirmation between the confirm dialog and
 * the next entry attempt. Leaderboard and refresh calls queue network requests whose callbacks
 * report results through listeners or alert events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;

public class Tournament
{
    /// <summary>
    /// Id of this tournament, used for the create-game, refresh and invite requests even while _dto
    /// is still null.
    /// </summary>
    private string _tournamentId;
    private ClientTournamentDto _dto;

    /// <summary>
    /// Takes the id from the data's metadata and assigns through Dto so the data is also written to
    /// the cache file.
    /// </summary>
    public Tournament(ClientTournamentDto dto)
    {
        _tournamentId = dto.TournamentMetadata.Id;
        Dto = dto;
    }

    /// <summary>
    /// Loads the cached data for this id and fetches it from the server only when no cached copy is
    /// found. The callback goes only to that fetch, so on a cache hit it is not invoked.
    /// </summary>
    public Tournament(string tournamentId, Action<ClientTournamentDto> callback)
    {
        _tournamentId = tournamentId;
        _dto = LocalStorage.GetObject<ClientTournamentDto>(CachedDtoFilename(tournamentId));
        if(_dto == null)
        {
            UpdateController(callback);
        }
    }

    #region Validation
    /// <summary>
    /// The setter writes each new value to the cache file named after the value's own tournament
    /// id, so the value must be non-null with metadata.
    /// </summary>
    public ClientTournamentDto Dto
    {
        set
        {
            _dto = value;

            LocalStorage.SaveObjectAsync(CachedDtoFilename(_dto.TournamentMetadata.Id), _dto);
        }

        get
        {
            return _dto;
        }
    }

    //Try to start a game in this tournament
    public void EnterTournament(StartContext startContext, bool incentivizedVideoOverrideCost)
    {
        CanEnterTournament(startContext, incentivizedVideoOverrideCost);
    }
    
    //Check if player can enter this tournament, and acts accordingly
    private void CanEnterTournament(StartContext startContext, bool incentivizedVideoOverrideCost)
    {
        var tournamentDto = Dto;
        // Free entry, an earlier confirmation recorded on TournamentManager, or a video that
        // covers the cost all skip the fee check.
        if(tournamentDto.HasFreeEntry()|| CommonServiceFactory.GetService<TournamentManager>().TournamentIsConfirmed || incentivizedVideoOverrideCost)
        {
            StartTournamentGame(startContext, incentivizedVideoOverrideCost);
            // Clears the confirmation right after starting, so the next entry attempt asks again.
            CommonServiceFactory.GetService<TournamentManager>().TournamentIsConfirmed = false;
            return;
        }
        
        TournamentCommodity entryCost = tournamentDto.GetMyEntryCost();
        if(entryCost != null)
        {
            // Despite its name, diff holds the quantity of the entry commodity that the player
            // owns.
            var diff = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(entryCost.Key);
            if(diff >= entryCost.Quantity)
            {
                TournamentConfirmViewModel.ShowConfirmDialog(tournamentDto, delegate
                {
                    ConfirmTournament();
                }, null);
            }
            else
            {
                // Shortfall shown to the player. For example, a cost of 50 with 30 held gives 20.
                int qtyNeeded = entryCost.Quantity - diff;
                DomainEvents.Raise(new EventNeedsInventoryEvent
                {
                    Context = "Tournament",
                    CostKey = entryCost.Key,
                    CostQuantity = entryCost.Quantity,
                    CostShortBy = qtyNeeded
                });
                InsufficientInventoryViewModel.Show(qtyNeeded, entryCost.Key, LocalizationManager.GetString("InsufficientTournamentInventoryAction", "enter this tournament", "Shown as the action text when the user doesn't have enough inventory to enter a tournament"), "BonusRollStore");
            }
        }
        else //We shouldn't get here but if we do, we need to let the user know we've encounted a problem and are sorry.
        {
            DomainEvents.Raise(new AlertEvent
            {
                Title = LocalizationManager.GetString("ProblemEnteringTournamentTitle", "Sorry!", "Shown as the title of a popup message when there is a problem entering the tournament (Should not exist)"),
                Message = LocalizationManager.GetString("ProblemEnteringTournamentMessage", "There was a problem entering this tournament", "Shown as the body of a popup message when there is a problem entering the tournament (Should not exist)")
            });
        }
    }
    //User has confirmed that they want to enter this tournament, and are willing to pay the fee.
    private void ConfirmTournament()
    {
        // Sets the flag before calling EnterTournament. While the flag is true, CanEnterTournament
        // takes the start branch and then clears it.
        CommonServiceFactory.GetService<TournamentManager>().TournamentIsConfirmed = true;
        CommonServiceFactory.GetService<TournamentManager>().EnterTournament(Dto.TournamentMetadata.Id, StartContext.TournamentCardUnlockConfirm);
    }

    //User has confirmed the tournament, or already has their fees paid. Let's start it.
    // NOTE: Do not check version here, it iss not strict enough to  check the "exe"  version and the tournament might not have been getting the updates
    void StartTournamentGame(StartContext startContext, bool incentivizedVideoOverrideCost)
    {    
        var tournamentDto = Dto;
        if(tournamentDto == null)
            return;
		// A tournament with no entry cost is sent with cost 0 and a null commodity key.
		var entryCost = Dto.GetMyEntryCost();
		var entryCostInt = 0;
		string entryCommodityKey = null;
		if (entryCost != null)
		{
			entryCostInt = entryCost.Quantity;
			entryCommodityKey = entryCost.Key;
		}
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreateTournamentGame
        (
            _tournamentId,
            entryCommodityKey,
            entryCostInt,
            incentivizedVideoOverrideCost,
            startContext,
			AppConfig.PreferBots,
			false,
            delegate(Response<TorneVik.Dice.Common.GameGetResponse> response)
            {
				// A null response, an error, or missing data are all reported as one creation
				// error.
				if (response == null || response.Error != null || response.Data == null)
				{
					DomainEvents.Raise(new AlertEvent
					{
						Title = LocalizationManager.GetString("CreateTournamentErrorTitle", "Tournament Creation Error", "Shown as the title of a popup message when there is an error creating a tournament"),
						Message = LocalizationManager.GetString("CreateTournamentErrorMessage", "There was an error creating this tournament.", "Shown as the body of a popup message when there's an error creating a tournament")
					});       
				}
				else
				{
                        // Label for the entered event. A free daily counts as "daily" whatever its
                        // metadata type. Featured maps to "premium". Any other case, including
                        // missing metadata, stays "unknown".
                        string tournamentDtoType = "unknown";
                        if(_dto.IsFreeDaily())
                        {
                            tournamentDtoType = "daily";
                        }
                        else if(_dto.TournamentMetadata != null)
                        {
                            if(_dto.TournamentMetadata.Type == TournamentType.Daily)
                            {
                                tournamentDtoType = "daily";
                            }
                            else if(_dto.TournamentMetadata.Type == TournamentType.Monthly)
                            {
                                tournamentDtoType = "monthly";
                            }
                            else if(_dto.TournamentMetadata.Type == TournamentType.Weekly)
                            {
                                tournamentDtoType = "weekly";
                            }
                            else if(_dto.TournamentMetadata.Type == TournamentType.Featured)
                            {
                                tournamentDtoType = "premium";
                            }
                        }
					DomainEvents.Raise(new TournamentEnteredEvent
					{
						CostKey = entryCommodityKey,
						CostQuantity = entryCostInt,
						TournamentId = _tournamentId,
						StartContext = startContext.ToString().ToLower(CultureInfo.InvariantCulture),
                            TournamentType = tournamentDtoType
					});
                    // The fee is deducted only locally, and only when the tournament has a cost
                    // that no video covered. For example, a cost of 50 adjusts the inventory by
                    // -50.
                    if(entryCost != null && !incentivizedVideoOverrideCost)
                    {
		                CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(entryCost.Key, (-1 * entryCost.Quantity));
                    }

					// Refreshes the tournament list after a successful entry.
					CommonServiceFactory.GetService<TournamentManager>().UpdateTournaments(true);
                     
					var view = CommonServiceFactory.GetService<Views>().TournamentGameBoardView;

					// Without a tournament board view, the game is not shown and no game summary
					// is updated.
					if (view != null)
					{
						view.Game = new Game(response);
						var gameToken = new Game(response);
                        CommonServiceFactory.GetService<GamesManager>().UpdateGameSummary(gameToken);
						// Removes the view from the root stack before showing it again.
						CommonServiceFactory.GetService<RootViewStack>().Remove(view, false);
						view.Show(false);
					}
				}
            }
        );
        NetworkService.QueueNetworkRequest(request);
    }
    #endregion

    #region Updates
    //Do the required work to get the leaderboards. Inform the callback when the information is available.
    void FetchLeaderboardEntriesWithDto(LeaderboardType type, long start, int pageSize,
        Action<List<LeaderboardUserInfoEntry>> leaderboardListener, Action<List<PlayerEntry>> inviteListener)
    {
        var tournamentId = _dto.TournamentMetadata.Id;
        // Only Global uses the global leaderboard. Every other type goes to the buddies
        // leaderboard.
        if(type == LeaderboardType.Global)
        {
            NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetLeaderboardEntries(tournamentId, start,
                            pageSize,    
                delegate (Response<LeaderboardUserInfoResponse> response)
                {
                    // The global listener is called only when the page has at least one entry. An
                    // empty page produces no callback.
                    if (response != null && response.Error == null && response.Data.Leaderboard.Count > 0 && leaderboardListener != null)
                    {
                        leaderboardListener(response.Data.Leaderboard);
                    }
                });
            NetworkService.QueueNetworkRequest(request);
        }
        else
        {         
            NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetBuddiesLeaderboardEntries(tournamentId, start,
                            pageSize, 
                delegate (Response<BuddiesLeaderboardUserInfoResponse> response)
                {
                    if (response != null && response.Error == null)
                    {
                        // The buddies listeners run when either list has entries. With invites but
                        // no buddy scores, the leaderboard listener still receives an empty list.
                        if (response.Data.Leaderboard.Count > 0 || response.Data.InviteList.Count > 0)
                        {
                            if (response.Data.InviteList != null && inviteListener != null)
                            {
                                // The invite list is sorted in place before it is handed to the
                                // listener.
                                response.Data.InviteList.Sort();
                                inviteListener(response.Data.InviteList);
                            }
                       
                            if (leaderboardListener != null)
                            {
                                leaderboardListener(response.Data.Leaderboard);
                            }
                        }
                    }
                }
			);
			NetworkService.QueueNetworkRequest(request);
        }
    }

    /// <summary>
    /// When no data is loaded, it first fetches the tournament and then runs the same leaderboard
    /// request. A failed fetch raises an update-error alert instead.
    /// </summary>
    public void FetchLeaderboardEntries(LeaderboardType type, long start, int pageSize,
        Action<List<LeaderboardUserInfoEntry>> leaderboardListener, Action<List<PlayerEntry>> inviteListener)
    {
        if (_dto != null)
        {
            FetchLeaderboardEntriesWithDto(type, start, pageSize, leaderboardListener, inviteListener);
        }
        else
        {
            UpdateController(
            delegate (ClientTournamentDto dto)
            {
                FetchLeaderboardEntriesWithDto(type, start, pageSize, leaderboardListener, inviteListener);
            },
            delegate ()
            {
                DomainEvents.Raise(new AlertEvent()
                {
                    Title = LocalizationManager.GetString("UpdateTournamentInfoErrorTitle", "Tournament Info Update Error", "Shown as the title of a popup message when there is an error updating tournament info"),
                    Message = LocalizationManager.GetString("UpdateTournamentInfoErrorMessage", "There was an error updating tournament information.", "Shown as the body of a popup message when there's an error updating tournament info")
                });
            }
            );
        }
    }

    /// <summary>
    /// Buddy leaderboards are keyed by the tournament id. Every other type uses the data's
    /// LeaderboardId.
    /// </summary>
    static string GetLeaderboardId(ClientTournamentDto dto, LeaderboardType type)
    {
        return (type != LeaderboardType.Buddy) ? dto.LeaderboardId : dto.TournamentMetadata.Id;
    }
    
    void FetchNearbyLeaderboardEntriesWithDto(LeaderboardType type, Action<List<LeaderboardUserInfoEntry>> aroundUserListener)
    {
        // Asks for 5 entries around the current user on _dto.LeaderboardId. The type argument does
        // not change this request.
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetNearbyLeaderboardEntries(_dto.LeaderboardId,
                CommonServiceFactory.GetService<UserService>().User.Id,5,
            delegate (Response<LeaderboardUserInfoResponse> response)
            {
                // The listener is called only when a non-empty page comes back without an error.
                if (response != null && response.Error == null && response.Data.Leaderboard.Count > 0)
                {
                    aroundUserListener(response.Data.Leaderboard);
                }
            }
        );
        NetworkService.QueueNetworkRequest(request);
    }

    public void FetchNearbyLeaderboardEntries(LeaderboardType type, Action<List<LeaderboardUserInfoEntry>> aroundUserListener)
    {
        // Nearby entries are supported for every type except Buddy, which raises a type-mismatch
        // alert.
        if(type != LeaderboardType.Buddy)
        { 
            if (_dto != null)
            {
                FetchNearbyLeaderboardEntriesWithDto(type, aroundUserListener);
            }
            else
            {
                // Loads the tournament first when no data is held, then runs the nearby request on
                // success.
                UpdateController(
                delegate (ClientTournamentDto dto)
                {
                    FetchNearbyLeaderboardEntriesWithDto(type, aroundUserListener);
                },
                delegate ()
                {
                    DomainEvents.Raise(new AlertEvent()
                    {
                        Title = LocalizationManager.GetString("UpdateTournamentInfoErrorTitle", "Tournament Info Update Error", "Shown as the title of a popup message when there is an error updating tournament info"),
                        Message = LocalizationManager.GetString("UpdateTournamentInfoErrorMessage", "There was an error updating tournament information.", "Shown as the body of a popup message when there's an error updating tournament info")
                    });
                }
                );
            }
        }
        else
        {
            DomainEvents.Raise(new AlertEvent()
            {
                Title = LocalizationManager.GetString("LeaderboardTypeMisMatchErrorTitle", "Leaderboard Type Mismatch", "Shown as the title of a popup message when incorrectly fetching nearby entries with a global type") ,
                Message = LocalizationManager.GetString("UpdateTournamentInfoErrorMessage", "An incorrect leaderboardtype was passed.", "Shown as the title of a popup message when incorrectly fetching nearby entries with a global type")
            });
        }
    }
    #endregion
    private string CachedDtoFilename (string dtoID)
    {
        // For example, the id "abc" gives "TournamentDtoabc.dat" under the persistent data path,
        // so each tournament has its own cache file.
        return Path.Combine (IOUtility.PersistentDataPath, "TournamentDto" + dtoID + ".dat");
    }

    /// <summary>
    /// Returns finalized data straight from memory without a request. Otherwise it fetches the
    /// tournament, stores the result through Dto, and passes it on.
    /// </summary>
    public void UpdateController(Action<ClientTournamentDto> successCallback, Action failureCallBack = null)
    {
        var tournamentDto = Dto;
        // Finalized tournaments are treated as no longer changing, so their held data is reused.
        if (tournamentDto != null && tournamentDto.IsFinalized())
        {
            if (successCallback != null)
                successCallback(tournamentDto);
            return;
        }
        
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetTournament(_tournamentId, 
            delegate(Response<TournamentModel> newDto) 
            {
                // A null response is reported through failureCallBack, when one is given.
                if(newDto == null)
                {
                    if(failureCallBack != null)
                    {
                        failureCallBack();
                    }
                }
                else if (newDto != null && successCallback != null)
                {
                    if(newDto.Data != null)
                    {
                        var clientTournamentDto = new ClientTournamentDto(newDto);
                        // Stamps the new data with the approximate server time before storing it,
                        // so the last update follows server time rather than the device clock.
                        clientTournamentDto.SetLastUpdate(NetworkService.ApproximateServerTime);
                        Dto = clientTournamentDto;
                        successCallback(clientTournamentDto);
                    }
                    else if(failureCallBack != null)
                    {
                        // A response without data counts as a failure.
                        failureCallBack();
                    }
                }
            }
		);
        NetworkService.QueueNetworkRequest(request);
    }

    public void Invite(List<int> ids)
    {
        // Sends invites for the given user ids to this tournament.
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().SendTournamentInvite(ids, this._tournamentId, delegate (Response response)
        {
            // Only a failed send shows a popup. A successful send is silent.
            if (response.Error != null)
            {
                DomainEvents.Raise(new AlertEvent()
                {
                    Title = LocalizationManager.GetString("TournamentInviteErrorTitle", "Tournament Invite Error", "Shown as the title of a popup message when sending tournament invites fail"),
                    Message = LocalizationManager.GetString("TournamentInviteErrorMessage", "Sending tournament invites failed.", "Shown as the message of a popup when sending tournament invites fail")
                });
            }
        });
        NetworkService.QueueNetworkRequest(request);
    }
}
