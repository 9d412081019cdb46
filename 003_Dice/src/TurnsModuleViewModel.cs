/*
 * Supplies the turns list by chaining pending completed games, your-turn games and their-turn
 * games from GamesManager, in that order. Start subscribes to GamesManager property changes and
 * raises GamesList again while the module is visible. Reading GamesList also raises TurnInfo,
 * which counts only your-turn games.
 */
using System;
using System.Collections.Generic;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;
using System.Linq;

public class TurnsModuleViewModel : ViewModel
{
    GamesManager _gamesManager;
    public TurnsModuleViewModel()
    {
    }

    protected override void Start() 
    {
        base.Start();
        _gamesManager = CommonServiceFactory.GetService<GamesManager>();
        // Any property name triggers the refresh; changes arriving while the module is hidden are
        // ignored.
        _gamesManager.OnPropertyChanged += delegate(string propertyName) {
            if (IsVisible)
            {
                RaisePropertyChanged("GamesList", GamesList);
            }
        };
    }

    protected virtual void OnLoaded() 
    {
        CommonServiceFactory.Register(this);
    }

    public IEnumerable<GameInfoDto> GamesList 
    {
        get 
        {
            // Before Start has run there is no manager, so an empty sequence is returned.
            if (_gamesManager == null)
            {
                return Enumerable.Empty<GameInfoDto>();
            }
            var gamesList = _gamesManager.PendingCompletedGames;
            gamesList = gamesList.Concat(_gamesManager.YourTurnGames);
            gamesList = gamesList.Concat(_gamesManager.TheirTurnGames);
            // Raised from the getter so the turn count refreshes whenever the list is read.
            RaisePropertyChanged("TurnInfo", TurnInfo);
            return gamesList;
        }
    }

    public string TurnInfo
    {
        get 
        {
            var gamesList = Enumerable.Empty<GameInfoDto>();
            if (_gamesManager != null) {
                gamesList = gamesList.Concat(_gamesManager.YourTurnGames);
            }
            // LeanFormat inserts the count, so three your-turn games give a count of 3.
            return LocalizationManager.GetString("TurnsCount", "Turns: ~", "The number of active turns the player has to play").LeanFormat(gamesList.Count());
        }
    }

    public string TurnsModuleTitle
    {
        get
        {
            return LocalizationManager.GetString("Turns", "turns", "Generic text when you want to use the word turns in game");
        }
    }
}
