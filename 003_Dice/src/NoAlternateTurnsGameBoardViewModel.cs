/*
 * Game board view model for games without alternating turns: it shows itself at once in landscape,
 * sends rolls to a triple replay when that applies, and builds the banner text from the device
 * player's last roll. SubmitTurn lets the base class start the submit, then writes the turn into
 * the device player's local state. SaveTurnState captures the fields that SubmitTurn overwrites.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class NoAlternateTurnsGameBoardViewModel : BaseGameBoardViewModel {
    public NoAlternateTurnsGameBoardViewModel() {}

    public override void Show(bool ignoreOngoingTransition=false) {
        var screenManager = CommonServiceFactory.GetService<ScreenManager>();
        // In landscape the view activates and reports segue completion itself instead of running
        // the base transition.
        if(screenManager.IsLandscape) {
            gameObject.SetActive(true);
            IsVisible = true;
            HandleSegueComplete();
        }
        else {
            base.Show(ignoreOngoingTransition);
        }
    }

    public override void Roll() {
        // Triple replay is used only when its button is shown and at least one use remains in this
        // game; otherwise the ordinary roll runs.
        if(ShowTripleReplayButton && _game.DevicePlayer.DoOverStatus.NumberRemainingInGame > 0) {
            _gamesManager.ActivatePvPTripleReplay(_game, OnSuccessfulTripleReplay);
        }
        else {
            base.Roll();
        }
    }

    public override string LastTurnPlayed {
        get {
            if(string.IsNullOrEmpty(_game.LastMove))
                return LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");

            // Points and the localized category name fill the roll string, which then becomes {1}
            // after the player's name.
            var lastRoll = LocalizationManager.GetString("LastRollString", "~, ~", "String to show for last roll").LeanFormat(_game.DevicePlayer.LastRoll.Points, RollCategoryLocalizedNames.GetLocalizedName((RollCategory)_game.DevicePlayer.LastRoll.CategoryOrdinal));
            return string.Format(LocalizationManager.GetString("LastTurnPlayedText", "{0} played {1}", "Shown on the gameboard banner to display the last player's move"), _game.DevicePlayer.DisplayName, lastRoll);
        }
    }

    /// <summary>
    /// Saves the device player's turn count, timestamp and board as they are before a submit; the returned action
    /// puts them back when the server refuses the turn.
    /// </summary>
    protected Action SaveTurnState() {
        var state = Game.DevicePlayer.State;
        var turnCount = state.TurnCount;
        var timestamp = state.Timestamp;
        // The board is cloned because SubmitTurn writes into the live array in place.
        var board = (int[])state.GameBoard.Clone();
        return () => {
            state.TurnCount = turnCount;
            state.Timestamp = timestamp;
            state.GameBoard = board;
        };
    }

    public override void SubmitTurn() {
        base.SubmitTurn();
        // Local state changes only when the base submit actually started.
        if(!IsSubmittingTurn)
            return;

        var state = _game.DevicePlayer.State;

        state.NeedsToPlay = true;
        state.TurnOver = true;
        state.TurnCount++;

        // The timestamp is read as an unsigned 64-bit counter and incremented; a null timestamp
        // yields 1.
        var receivedTime = state.Timestamp != null ? BitConverter.ToUInt64(state.Timestamp, 0) : 0;
        state.Timestamp = BitConverter.GetBytes(receivedTime + 1);

        // The chosen score type's ordinal selects the board slot.
        state.GameBoard[(int)_scoreType.Value] = _score;

        if(Game.Player2 == _game.DevicePlayer)
            Game.IsGameAccepted = true;

        Game.LastMoveDate = NetworkService.ApproximateServerTime;

        var score = 0;
        // Each cell adds its device score plus 50 for a Yahtzee bonus; for example, cells of 30
        // and 20 with one bonus give 100.
        for(var i = 0; i < Cells.Length; i++) {
            var s = Cells[i].DevicePlayerScore;
            var yahtzeeBonus = Cells[i].HasYahtzeeBonus ? 50 : 0;
            score += yahtzeeBonus + s;
        }
        _game.DevicePlayer.Score = score;

        var rolls = new Roll[state.Rolls.Count][];
        for(var i = 0; i < rolls.Length; i++)
            rolls[i] = state.Rolls[i].ToArray();
        Game.DevicePlayer.Rolls = rolls;

        var currentTurn = new int[NumDice];
        // Requires at least one roll, with NumDice dice in the last roll.
        for(var i = 0; i < NumDice; ++i)
            currentTurn[i] = Game.DevicePlayer.State.Rolls[Game.DevicePlayer.State.Rolls.Count - 1][i].Die;

        Game.DevicePlayer.State.CurrentTurn = currentTurn;
    }
}
