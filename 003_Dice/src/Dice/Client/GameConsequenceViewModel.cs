/*
 * Backs the end-of-game overlay by turning the current game's status and player ids into outcome
 * text and win, loss and tie flags, and by letting the overlay be dismissed through a hardware
 * back event or a direct Dismiss call. CanDismiss is set true each time the overlay is enabled and
 * false once it is dismissed, so later back presses do nothing until it is shown again. Every
 * outcome property reads _game and returns null or false while it is null.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// View model used by the end of game overlay, which is shown to the user when a game finishes,
    /// or when a user rejects an invited game they were busted from.
    /// </summary>
    public class GameConsequenceViewModel : ViewModel
    {

        /// <summary>
        /// The game whose outcome is shown; subclasses can set it, since nothing here assigns it.
        /// </summary>
        protected Game _game;
        /// <summary>
        /// Backing field that gates dismissal, so Dismiss runs once per showing.
        /// </summary>
        private bool _canDismiss;

        public GameConsequenceViewModel()
        {
        }

        protected override void Start()
        {
            base.Start();

            // Registered once in Start, but the handler checks isActiveAndEnabled so back presses
            // are ignored while the overlay is hidden.
            DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
            {
                if (isActiveAndEnabled && CanDismiss)
                {
                    Dismiss();
                }
            });
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Reset on every enable so a dismissal from an earlier showing does not block the back
            // button now.
            CanDismiss = true;

            RaisePropertyChanged(null, null);
        }

        #region Properties

        public bool CanDismiss
        {
            get
            {
                return _canDismiss;
            }
            set
            {
                _canDismiss = value;
                // Passes the new value along with the name so bindings get both.
                RaisePropertyChanged("CanDismiss", CanDismiss);
            }
        }

        public string GameOutcomeText
        {
            get
            {
                // Stays null for any status not matched below, which then falls through to the
                // log.
                string text = null;
                if (_game != null)
                {
                    // The null check matters because if both ids were null the equality alone
                    // would count as a win.
                    if (_game.Status == GameStatus.Complete &&
                        _game.WinningPlayerId == _game.DevicePlayer.UserId &&
                        _game.WinningPlayerId != null)
                    {
                        // the game has ended normally, and you won outright
                        text = string.Format(LocalizationManager.GetString("EndOfGameOverlayYouWon", "YOU WON!",
                            "Displayed on the end of game overlay"), _game.DevicePlayer.DisplayName);
                    }
                    else if (_game.Status == GameStatus.Complete)
                    {
                        // the game has ended normally, except the local user LOST
                        text = string.Format(LocalizationManager.GetString("EndOfGameOverlayNameWon", "{0} WON!",
                            "Displayed on the end of game overlay"), _game.OpponentPlayer.DisplayName);
                    }
                    else if (_game.Status == GameStatus.Tied)
                    {
                        // the game has ended normally, except it ended in tied
                        text = LocalizationManager.GetString("EndOfGameOverlayTied", "YOU TIED",
                            "Shown to the user then they the same points as their opponent in a finished game");
                    }
                    else if (_game.Status == GameStatus.Resigned &&
                        _game.ResigningPlayerId == _game.DevicePlayer.UserId &&
                        _game.ResigningPlayerId != null)
                    {
                        // you resigned, so you lost
                        text = string.Format(LocalizationManager.GetString("EndOfGameOverlayNameWon", "{0} WON!",
                            "Displayed on the end of game overlay"), _game.OpponentPlayer.DisplayName);
                    }
                    else if (_game.Status == GameStatus.Resigned)
                    {
                        // the other user resigned, so you won
                        text = string.Format(LocalizationManager.GetString("EndOfGameOverlayYouWon", "YOU WON!",
                            "Displayed on the end of game overlay"), _game.DevicePlayer.DisplayName);
                    }
                    else if (_game.Status == GameStatus.Declined)
                    {
                        // The code reads the turn still sitting with someone other than the device
                        // player as meaning the device player declined; otherwise the opponent
                        // declined and their display name is passed to LeanFormat.
                        if (_game.CurrentPlayerId != _game.DevicePlayer.UserId)
                        {
                            // you are the one who declined the game
                            text = LocalizationManager.GetString("EndOfGameOverlayDeclined2", "YOU DECLINED",
                                "Shown to the user after they have rejected an invited game");
                        }
                        else
                        {
                            // the other user declined the game
                            text = LocalizationManager.GetString("EndOfGameOverlayWereDeclinedv3", "~ DECLINED",
                                    "Shown to the user after they have been rejected from an invited game")
                                .LeanFormat(_game.OpponentPlayer.DisplayName);
                        }
                    }
                    // Reached for unmatched statuses such as TimedOut; the property then returns
                    // null.
                    if (text == null)
                    {
                        Debug.Log("Unknown game outcome status = " + _game.Status + " WinningPlayerId = " + _game.WinningPlayerId);
                    }
                }
                return text;
            }
        }

        public bool DevicePlayerWonGame
        {
            get
            {
                // Any resigning id other than the device player's counts as a win, including a
                // null one, which matches the YOU WON text chosen above in that case.
                return
                    _game != null &&
                    (
                        (_game.Status == GameStatus.Resigned && _game.ResigningPlayerId != _game.DevicePlayer.UserId) ||
                        (_game.Status == GameStatus.Complete && _game.WinningPlayerId == _game.DevicePlayer.UserId && _game.WinningPlayerId != null)
                    );
            }
        }

        public bool DevicePlayerLostGame
        {
            get
            {
                // TimedOut counts as a loss here even though GameOutcomeText has no text for it; a
                // Complete game with a null WinningPlayerId also counts as a loss when the device
                // player has an id.
                return
                    _game != null &&
                    (
                        (_game.Status == GameStatus.Resigned && _game.ResigningPlayerId == _game.DevicePlayer.UserId && _game.ResigningPlayerId != null) ||
                        (_game.Status == GameStatus.Complete && _game.WinningPlayerId != _game.DevicePlayer.UserId) ||
                        (_game.Status == GameStatus.TimedOut)
                    );
            }
        }

        /// <summary>
        /// Tied and Declined games leave both the win and loss flags false, so tie is reported
        /// separately.
        /// </summary>
        public bool IsTiedGame
        {
            get
            {
                return _game != null && _game.Status == GameStatus.Tied;
            }
        }

        #endregion

        public void Dismiss()
        {
            // The transition starts before CanDismiss is cleared, and clearing it makes further
            // back events ignored until OnEnable sets it true again.
            TransitionOut (reverseEdge: false);
            CanDismiss = false;
        }
    }
}
