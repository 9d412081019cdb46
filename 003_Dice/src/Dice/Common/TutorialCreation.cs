using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common;

namespace Dice.Common
{
    /// <summary>
    /// The scripted tutorial: one turn per category the tutorial board leaves open (see
    /// TutorialGameboardViewModel.CreateBasicGameData). Each turn has two steps: the first roll
    /// ends the first; the submitted turn ends the second, after the opponent has played the
    /// rigged roll TutorialRoll makes for it.
    /// </summary>
    public static class TutorialCreation
    {
        public const int TurnCount = 8;

        /// <summary>Opponent turns before this index play a random roll; the last three aim at the finish.</summary>
        private const int FirstFinishingTurn = TurnCount - 3;

        public static List<TutorialTurn> Turns { get; private set; }

        public static void CreateAllTurns(TutorialGameboardViewModel gb, System.Action onTurnFinished)
        {
            Turns = new List<TutorialTurn>();
            for (int i = 0; i < TurnCount; i++)
            {
                Turns.Add(CreateTurn(gb, i, onTurnFinished));
            }
        }

        private static TutorialTurn CreateTurn(TutorialGameboardViewModel gb, int turnIndex, System.Action onTurnFinished)
        {
            var turn = new TutorialTurn(onTurnFinished);
            int turnCountAtStart = 0;

            var rollStep = new TutorialStep();
            rollStep.Execute = () =>
            {
                turnCountAtStart = gb.Game.DevicePlayer.State.TurnCount;
                StartTurn(gb, turnIndex);
            };
            // Roll calls this after the roll.
            rollStep.ProgressTutorial = turn.NextStep;

            var scoreStep = new TutorialStep();
            scoreStep.Execute = () =>
            {
                gb.DisableProgressTutorialOnRoll = true;
                gb.ShowRollArrows = false;
                gb.StopBounce(TutorialGameboardViewModel.FooterButtons.ROLL);
                gb.ShowPlay = true;
                ShowMessage(gb, turnIndex == 0
                    ? LocalizationManager.GetString("TutorialScoreText", "Tap dice to keep them and roll again, up to three rolls. Then tap a box on the score card and press Play.", "Shown during the tutorial after the first roll.")
                    : null);
            };
            // SubmitTurn calls this after the local submit; the turn count tells whether the turn
            // was really played.
            scoreStep.ProgressTutorial = () =>
            {
                if (gb.Game.DevicePlayer.State.TurnCount == turnCountAtStart)
                {
                    return;
                }
                PlayOpponentTurn(gb, turnIndex);
                turn.NextStep();
            };

            turn.AddSteps(rollStep, scoreStep);
            return turn;
        }

        private static void StartTurn(TutorialGameboardViewModel gb, int turnIndex)
        {
            var game = gb.Game;
            // Setting the game again resets the board's roll state for the new turn.
            gb.FreePlay = true;
            gb.DMSTurnFinished();
            gb.Game = game;
            gb.SetLockAllCells(false);
            gb.SetDisableBonusRolls(true);
            gb.DisableProgressTutorialOnRoll = false;

            if (turnIndex == TurnCount - 1)
            {
                // The last turn's dice favour the player's first open box; more dice follow so
                // that any choice of held dice has enough to draw from.
                TutorialRoll.GenerateLastTurn(game);
                gb.SetPlayerRolledDie(game.Player1.RolledDice.Concat(TutorialRoll.RollDiceWithoutYahtzee()).ToArray());
            }
            else
            {
                gb.SetPlayerRolledDie(TutorialRoll.RollDiceWithoutYahtzee());
            }

            gb.ShowRoll = true;
            gb.ShowRollArrows = turnIndex == 0;
            gb.StartBounce(TutorialGameboardViewModel.FooterButtons.ROLL);
            if (turnIndex == 0)
            {
                ShowMessage(gb, LocalizationManager.GetString("TutorialRollText", "Welcome! Tap Roll to roll the dice.", "Shown during the tutorial at the start of the first turn."));
            }
            else if (turnIndex == TurnCount - 1)
            {
                ShowMessage(gb, LocalizationManager.GetString("TutorialLastTurnText", "Last turn! Roll and make it count.", "Shown during the tutorial at the start of the last turn."));
            }
            else
            {
                ShowMessage(gb, null);
            }
        }

        /// <summary>Shows the message in the header, or hides the header for null.</summary>
        private static void ShowMessage(TutorialGameboardViewModel gb, string message)
        {
            gb.CurrentTutorialMessage = message ?? string.Empty;
            gb.ShowHeader = message != null;
            gb.ShowTutorialMessage = message != null;
        }

        private static void PlayOpponentTurn(TutorialGameboardViewModel gb, int turnIndex)
        {
            var game = gb.Game;
            if (turnIndex < FirstFinishingTurn)
            {
                TutorialRoll.GenerateRandomLastRoll(game);
            }
            else if (turnIndex == FirstFinishingTurn)
            {
                TutorialRoll.GenerateAntePenultimateLastRoll(game);
            }
            else if (turnIndex == FirstFinishingTurn + 1)
            {
                TutorialRoll.GeneratePenultimateLastRoll(game);
            }
            // The last turn's roll was made with the player's dice in StartTurn.

            var lastRoll = game.Player2.LastRoll;
            gb.SetOpponentGameboardScore(lastRoll.Category, lastRoll.Points);
            gb.SetOpponentTurnCount(game.Player2.State.TurnCount + 1);
            gb.SetOpponentScore(game.Player2.State.GetScore());
            game.LastMove = string.Format(LocalizationManager.GetString("DMSLastMoveText", "{0:n0} on {1}", "Shown as the banner text on the gameboard for each player's previous move"),
                lastRoll.Points, RollCategoryLocalizedNames.GetLocalizedName(lastRoll.Category));
            gb.SetOpponentLastRoll(lastRoll);
            gb.UpdateOpponentScore();
        }
    }
}
