/*
 * Runs the tutorial as an ordered list of turns built by TutorialCreation and tracks which turn is
 * current. Start and Restart run the first step of turn 0. NextTurn is passed to TutorialCreation
 * as the callback for a finished turn; it runs the next turn's first step. After the last turn,
 * TutorialFinished raises TutorialCompletedEvent. If a game is set, it also settles the result by
 * score and raises GameOverEvent.
 */
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Common;
using RentaFen;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

public class TutorialFlow
{
    public const string TUTORIAL_ID = "tutorial";
    public DateTime stepStarted;
    private int _currentTurnIndex = 0;
    private List<TutorialTurn> _tutorialTurns = new List<TutorialTurn>();
    public bool TutorialStarted
    {
        // Counts as started once past turn 0, or while on turn 0 after that turn's step index has
        // moved past step 0. Running the first step alone does not count.
        get { return _currentTurnIndex != 0 || (TutorialTurns.Count > 0 && _currentTurnIndex == 0 && TutorialTurns[_currentTurnIndex].StepStarted); }
    }
    private Game _game;
    public TutorialFlow(TutorialGameboardViewModel gb)
    {
        TutorialCreation.CreateAllTurns(gb, NextTurn);
        // Keeps a reference to the list TutorialCreation exposes, not a copy.
        _tutorialTurns = TutorialCreation.Turns;
        _game = gb.Game;
    }

    public TutorialStep CurrentStep
    {
        get
        {
            if (_tutorialTurns.Count > _currentTurnIndex)
                return _tutorialTurns[_currentTurnIndex].CurrentStep;
            return null;
        }
    }

    public List<TutorialTurn> TutorialTurns
    {
        get { return _tutorialTurns; }
    }

    public void Start()
    {
        // Requires at least one turn with at least one step; an empty list throws here.
        _tutorialTurns[0].Steps[0].Execute();
    }

    public void Restart(TutorialGameboardViewModel gb)
    {
        _game = gb.Game;
        // Rewinds to turn 0, resets every turn's step index and rebinds the new game before
        // running the first step again.
        _currentTurnIndex = 0;
        foreach (var turn in _tutorialTurns)
        {
            turn.Reset();
        }
        _tutorialTurns[0].Steps[0].Execute();
    }

    public void NextTurn()
    {
        if (_currentTurnIndex + 1 < _tutorialTurns.Count)
        {
            _currentTurnIndex++;
            _tutorialTurns[_currentTurnIndex].Steps[0].Execute();
        }
        else
        {
            TutorialFinished();
        }
    }

    /// <summary>
    /// Loads the gameboard scene and, once its view model is available, pops that view off the root
    /// view stack.
    /// </summary>
    public void OnSkip()
    {
        CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<TutorialGameboardViewModel>(gameboardView =>
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop(gameboardView);
        });
    }
    private void TutorialFinished()
    {
        DomainEvents.Raise(new TutorialCompletedEvent { Skipped = false });
        if (_game != null)
        {
            // The higher score wins. Equal scores set Tied and leave WinningPlayerId unchanged.
            if (_game.DevicePlayer.Score > _game.Player2.Score)
            {
                _game.Status = GameStatus.Complete;
                _game.WinningPlayerId = _game.DevicePlayer.UserId;
            }
            else if (_game.Player2.Score > _game.DevicePlayer.Score)
            {
                _game.Status = GameStatus.Complete;
                _game.WinningPlayerId = _game.Player2.UserId;
            }
            else
            {
                _game.Status = GameStatus.Tied;
            }

            DomainEvents.Raise(new GameOverEvent { Game = _game });
        }
    }
}
