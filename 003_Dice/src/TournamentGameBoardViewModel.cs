/*
 * Game board for tournament and fast-play games. It registers itself as a service, which
 * PlayerRollsViewModel uses to detect rolls from a different game. After a segue it loads either
 * the tournament data, asynchronously, or the fast-play tier model, directly, and then raises the
 * score properties built from them. Game over refreshes the matching standings before
 * GameOverEvent is raised. SubmitTurn saves the turn state, sends the turn, and on failure
 * restores the state and shows an alert.
 */
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using System;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TournamentGameBoardViewModel : NoAlternateTurnsGameBoardViewModel
{
    public virtual string PopupMessage
    {
        get
        {
            return string.Empty;
        }
    }

    public string OpponentScoreText
    {
        get
        {
            // A tournament game shows the prize-score label; any other game, including fast play,
            // shows the average-score label.
            if (_game != null && _game.TournamentId != null)
            {
                return LocalizationManager.GetString("TournamentPrizeScore", "Prize Score",
                    "Prize score text on tournament gameboard");
            }
            return LocalizationManager.GetString("TournamentAverageScore", "Average Score",
                "Average Score text on tournament gameboard");
        }
    }

    /// <summary>
    /// Both are cleared on each segue, and at most one is filled again, depending on whether the
    /// game has a tournament id or a tier id.
    /// </summary>
    private ClientTournamentDto _tournamentInfo;
    private SitAndGoTierModel _fastPlayInfo;

    protected override void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

    public override void Show(bool ignoreOngoingTransition = false)
    {
        base.Show(ignoreOngoingTransition);

    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        // The data is loaded only while the board is active, enabled and visible.
        if (!isActiveAndEnabled || !IsVisible)
            return;

        _tournamentInfo = null;
        _fastPlayInfo = null;
        if (Game.TournamentId != null)
        {
            var tournamentManager = CommonServiceFactory.GetService<TournamentManager>();

            // The result arrives in a callback, so the score properties are raised there; until
            // then PrizeScore reads the cleared fields and returns 0.
            tournamentManager.GetDto(Game.TournamentId, (ClientTournamentDto dto) =>
            {
                _tournamentInfo = dto;

                RaisePropertyChanged("PrizeScore", PrizeScore);
                RaisePropertyChanged("OpponentScoreText", OpponentScoreText);
            });

            CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.Tournament);
        }
        else
        {
            if (Game.SitAndGoTierId != null)
            {
                var fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();

                _fastPlayInfo = fastPlayManager.GetModelForTierId(Game.SitAndGoTierId.Value);

                RaisePropertyChanged("PrizeScore", PrizeScore);
                RaisePropertyChanged("OpponentScoreText", OpponentScoreText);

                CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.Gameboard);
            }
        }
    }

    /// <summary>
    /// Does nothing unless the game is over, and does nothing for a game with neither a room id nor
    /// a tournament id. A room id is checked before a tournament id. Awards update right away in
    /// both branches, without waiting for the callbacks.
    /// </summary>
    protected override void RaiseGameOverEvent()
    {
        if (IsGameOver)
        {
            if (Game.SitAndGoRoomId != null)
            {
                var fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();

                fastPlayManager.GetRecentPlayerEntries(null, true, (updated) =>
                {
                    // If the refresh reports no update, no GameOverEvent is raised for this game.
                    if (updated)
                    {
                        fastPlayManager.SwapToFastPlayStandings(fastPlayManager.GetModelForRoomId(Game.SitAndGoRoomId));

                        GameOverEvent gameEvent = new GameOverEvent();
                        gameEvent.Game = _game;
                        DomainEvents.Raise(gameEvent);
                        CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
                        if (_game != null && _game.ComputeScratchersRewardAmount() > 0)
                        {
                            CommonServiceFactory.GetService<EventManager>().ClaimRewardsForGameId(_game.GameId);
                        }
                    }
                });
                CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);
            }
            else if (Game.TournamentId != null)
            {
                var tournamentManager = CommonServiceFactory.GetService<TournamentManager>();

                tournamentManager.GetDto(Game.TournamentId, (ClientTournamentDto dto) =>
                {
                    // Here the standings are entered and the rewards claimed before GameOverEvent
                    // is raised, which is the reverse of the fast-play branch's order.
                    tournamentManager.EnterTournamentStandings(dto, _game);
                    CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
                    if (_game != null && _game.ComputeScratchersRewardAmount() > 0)
                    {
                        CommonServiceFactory.GetService<EventManager>().ClaimRewardsForGameId(_game.GameId);
                    }
                    GameOverEvent gameEvent = new GameOverEvent();
                    gameEvent.Game = _game;
                    DomainEvents.Raise(gameEvent);
                });
                CommonServiceFactory.GetService<AwardsManager>().UpdateAwards(true);
            }
        }
    }

    public long PrizeScore
    {
        get
        {
            if (_tournamentInfo != null)
            {
                if (!_tournamentInfo.Standings.IsNullOrEmpty())
                {
                    if (_tournamentInfo.PlayerData != null && _tournamentInfo.PlayerData.HighScore != null)
                    {
                        // Walks the standings from the last entry to the first and returns the
                        // first RankScore above the player's high score. For example, RankScores
                        // [900,700,500] with a high score of 600 skip 500 and return 700. A high
                        // score at or above every entry returns 0.
                        for (int i = _tournamentInfo.Standings.Count - 1; i >= 0; i--)
                        {
                            if (_tournamentInfo.PlayerData.HighScore.Value < _tournamentInfo.Standings[i].RankScore)
                            {
                                return _tournamentInfo.Standings[i].RankScore;
                            }
                        }
                        return 0;
                    }
                    // With no high score recorded, the last standing's RankScore is returned.
                    return _tournamentInfo.Standings[_tournamentInfo.Standings.Count - 1].RankScore;
                }
            }
            else if (_fastPlayInfo != null)
            {
                return _fastPlayInfo.AverageScore;
            }
            return 0;
        }
    }

    public override void SubmitTurn()
    {
        // Captured before base.SubmitTurn so the returned delegate can put the board back if the
        // server rejects the turn.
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
                    restoreTurnState();
                    ClearAllScores();
                    IsSubmittingTurn = false;

                    // An expired tournament gets its own alert; any other error gets the generic
                    // submit alert.
                    if (error.ErrorCode == Errors.Tournaments.TournamentGameNotPlayable.ErrorCode)
                    {
                        DomainEvents.Raise(new AlertEvent
                        {
                            Title = LocalizationManager.GetString("TournamentNotPlayableTitle",
                                "This tournament has expired",
                                "Shown when the player tries to play a turn on an expired tournament game."),
                            Message = LocalizationManager.GetString("TournamentNotPlayableMessage",
                                "The game you are trying to play is no longer playable.",
                                "This message is shown when the player tries to play a turn on an expired tournament game.")
                        });
                    }
                    else
                    {
                        DomainEvents.Raise(new AlertEvent
                        {
                            Title = LocalizationManager.GetString("SubmitTurnError", "Unable to Submit Turn", "Shown when there is a server error submitting a turn from the game board"),
                            Message = LocalizationManager.GetString("SubmitTurnErrorMessage", "We ran into an error while submitting your turn. Please try again in a moment.", "This message is called when an error is recieved while submitting a turn.")
                        });
                    }
                }
                else
                {
                    // On success the tournaments are refreshed, an inventory refresh is queued,
                    // and the end-of-turn overlay event carries the count of games waiting on the
                    // player.
                    CommonServiceFactory.GetService<TournamentManager>().UpdateTournaments(true);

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

                    DomainEvents.Raise(new EndOfTurnoverlayShownEvent()
                    {
                        NumTurnsWaitingOnMe = YourTurnGames.NullSafeCount(),
                        Action = EndOfTurnoverlayShownEvent.EndOfTurnAction.PlayTournamentTurn
                    });
                }

                // Reached on both paths, so the submitting flag always clears once the server
                // answers.
                IsSubmittingTurn = false;
            }
        );
    }
}
