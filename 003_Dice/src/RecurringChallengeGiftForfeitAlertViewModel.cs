/*
 * Forfeit-prize alert that takes only those alert events whose custom payload type is GiftForfeit.
 * It shows its own fixed title and a flag that tells whether the local player is the gift's
 * recipient. Its Show ignores the passed title, message and labels. Instead it reads the flag from
 * the payload, marks the alert visible and stores both callbacks.
 */
using System;
using Dice.Client.Modules.Localization;
using TorneVik.Common;

public class RecurringChallengeGiftForfeitAlertViewModel : AlertViewModel
{
    public RecurringChallengeGiftForfeitAlertViewModel() : base() {}

    protected override bool EventIsForMe(AlertForVMEvent evt)
    {
        // Events without custom data are never claimed by this view.
        return evt.CustomData != null && evt.CustomData.Type == CustomAlertPayload.AlertType.GiftForfeit;
    }

    public bool IsRecipientPlayer {get; set;}
    public string ChallengeForfeitTitle {get {return LocalizationManager.GetString("RChallengeGiftForfeitTitle", "FORFEIT PRIZE?", "When player forfeits gift game");}}

    protected override void Show(string title, string message, string actionLabel, Action onDismiss, bool isConfirm = false, string declineLabel = "", Action onAccept = null, bool isConfirmOnRight = false, bool useBigDialog = false, CustomAlertPayload customData = null)
    {
        Transition(null, false);
        _alertManager.AlertVisible = true;
        // A missing key yields false; a present key must hold a bool, or the cast throws.
        IsRecipientPlayer = customData.Data.ContainsKey("IsGiftGameRecipientPlayer") && (bool)customData.Data["IsGiftGameRecipientPlayer"];
        RaisePropertyChanged("IsRecipientPlayer", IsRecipientPlayer);
        _alertManager.HasAlert = true;
        _onDismiss = onDismiss;
        _onAccept = onAccept;
    }
}
