/*
 * Opponent promo for a rematch. It picks a random user from the manager's non-promoted users and
 * offers to start a game against them, showing an alert when creating the game fails.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using RentaFen;

public class EndOfTurnRematchViewModel : EndOfTurnBaseMatchViewModel
{

    protected override void GetMatchUser()
    {
        if (_suggestedUsersManager != null && _suggestedUsersManager.NonPromotedUsers != null && _suggestedUsersManager.NonPromotedUsers.NullSafeCount() > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so with 3 users the index is
            // 0, 1 or 2.
            var index = UnityEngine.Random.Range(0, _suggestedUsersManager.NonPromotedUsers.NullSafeCount());
            MatchUser = _suggestedUsersManager.NonPromotedUsers[index];
            LoadImages();
        }
    }

    public void OnClickPlay()
    {
        IsLoading = true;
        
        var gamesManager = CommonServiceFactory.GetService<GamesManager>();

        gamesManager.CreateGame(MatchUser.Id, StartContext.PromotionPopup, (error, game) =>
        {
            // IsLoading is cleared first, whatever the outcome. An error and a null game both end
            // in the same alert, and the null case is also logged.
            IsLoading = false;

            if (error != null || game == null)
            {
                if (game == null)
                {
                    Debug.LogError("Null received for GetGame even though there was no error reported");
                }
                DomainEvents.Raise(new AlertEvent { Title = LocalizationManager.GetString("OpenGameErrorTitle"), Message = LocalizationManager.GetString("OpenGameErrorMessage") });
            }
            else
            {
                PVPGameBoardViewModel pvpGameBoardViewModel = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                if (pvpGameBoardViewModel != null)
                {
                    pvpGameBoardViewModel.Game = game;
                }
            }
        });
    }
}
