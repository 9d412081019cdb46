/*
 * Game board for tree-climb games. It registers itself on the Views service when loaded.
 * SubmitTurn saves the turn state, sends the turn, restores the state and alerts on error, and
 * queues an inventory refresh on success. Going back refreshes the current tree climb. The score
 * texts are fixed placeholders rather than values from game data.
 */
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TreeClimbGameBoardViewModel : NoAlternateTurnsGameBoardViewModel
{
    protected override void OnLoaded()
    {
        CommonServiceFactory.GetService<Views>().TreeClimbGameBoardViewModel = this;
    }

    public override void SubmitTurn()
    {
        // The restore delegate is captured before base.SubmitTurn changes the board.
        var restoreTurnState = SaveTurnState();
        base.SubmitTurn();

        //send off message to backend to take a turn
        CommonServiceFactory.GetService<GamesManager>().SubmitTurn(Game, false, false, _usedBonusRoll, _disableRollValidation, 
            (error, updatedGame) =>
            {
                // Validation is bypassed for one submit attempt at most, whatever the outcome.
                _disableRollValidation = false;
                if (error != null)
                {
                    // A failed submit puts the saved turn state back and clears the scores, and
                    // then a generic error alert is shown.
                    restoreTurnState();
                    ClearAllScores();
                    IsSubmittingTurn = false;

                    DomainEvents.Raise(new AlertEvent
                    {
                        Title = LocalizationManager.GetString("SubmitTurnError", "Unable to Submit Turn", "Shown when there is a server error submitting a turn from the game board"),
                        Message = LocalizationManager.GetString("SubmitTurnErrorMessage", "We ran into an error while submitting your turn. Please try again in a moment.", "This message is called when an error is recieved while submitting a turn.")
                    });
                }
                else
                {
                    NetworkService.QueueNetworkRequest(
                    CommonServiceFactory.GetService<InventoryService>().UpdateInventory(inventoryError =>
                    {
                        if (inventoryError != null)
                        {
                            DomainEvents.Raise(new AlertEvent
                            {
                                Title = LocalizationManager.GetString("InventoryRefreshError", "Sorry!", "Shown as the title of a popup message when there's an error refreshing the player's inventory"),
                                Message = LocalizationManager.GetString("InventoryRefreshErrorMessage", "We ran into an error while updating your account. Please try again in a moment.", "Shown as the body of a popup message when there's an error refreshing the player's inventory")
                            });
                        }
                    }));
                }

                // Reached after both success and error, so the submitting flag always clears once
                // the server answers.
                IsSubmittingTurn = false;
            }
        );
    }

    public override void NavigateBack()
    {
        base.NavigateBack();

        // Runs after the base navigation so that the tree-climb data is refreshed when leaving the
        // board.
        CommonServiceFactory.GetService<TreeClimbManager>().RefreshCurrentTreeClimb();
    }

    public string OpponentScoreText
    {
        get
        {
            // The leading space is part of the returned text.
            return " " + LocalizationManager.GetString("WaitingOpponentText");
        }
    }

    /// <summary>
    /// A string, unlike the numeric PrizeScore on the tournament board; it always returns "???".
    /// </summary>
    public string PrizeScore
    {
        get
        {
            return "???";
        }
    }
}
