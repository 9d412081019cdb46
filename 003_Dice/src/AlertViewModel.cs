/*
 * Shows one modal popup driven by globally raised alert events and shares alert state with an
 * AlertManager taken from the service factory. Start fetches the manager, subscribes to alert and
 * hardware-back events, then hides the object until an alert arrives. ProcessEvent filters events
 * by payload type and dialog size, and queues them in the manager while another alert is up.
 * Otherwise it calls Show, which sets the manager's HasAlert and AlertVisible flags, publishes the
 * text and layout properties for binding, stores the callbacks and raises a modal-active event.
 * Accept and Dismiss each run their stored callback, start showing any queued alert, transition
 * out, raise modal-inactive and clear the flags.
 */
using UnityEngine;
using System;
using TorneVik.Common;
using Opencoding.CommandHandlerSystem;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.UI;

/// <summary>
/// View model for popups presented to the user by the game
/// </summary>
public class AlertViewModel : RentaFen.ViewModel
{
    /// <summary>
    /// Serialized per instance, so separate views can each take only big or only normal dialogs;
    /// EventIsForMe compares it with the event's UseBigDialog.
    /// </summary>
    [SerializeField] private bool _isBigDialog;

    /// <summary>
    /// Callbacks stored by Show; Accept and Dismiss each invoke theirs and then clear it.
    /// </summary>
    protected Action _onAccept;
    protected Action _onDismiss;

    /// <summary>
    /// Shared alert state, including HasAlert, AlertVisible and the pending queue, assigned in
    /// Start; ProcessEvent, Accept and Dismiss all rely on it being set.
    /// </summary>
    protected AlertManager _alertManager;

    public string Message { get; set; }

    public string Title { get; set; }

    public string ActionLabel { get; set; }

    public string DeclineLabel { get; set; }

    public bool IsConfirm { get; set; }

    public bool IsConfirmOnRight { get; set; }

    public bool UseBigDialog { get; set; }

    public bool DisableBackButtonDismiss { get; set; }

    protected override void Start()
    {
        base.Start();

        _alertManager = CommonServiceFactory.GetService<AlertManager>();
        DomainEvents.RegisterDomainEventHandler<AlertForVMEvent>((evt) => ProcessEvent(evt));
        // Hardware back presses go to Dismiss, which returns early when no alert is showing or
        // this view is inactive.
        DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>((evt) => Dismiss());
        // The view stays hidden until Show transitions it in.
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// An event matches when it has no custom payload or a Default-type one, and its big-dialog
    /// flag equals _isBigDialog; e.g. a Default event with UseBigDialog true is ignored by a view
    /// with _isBigDialog false.
    /// </summary>
    protected virtual bool EventIsForMe(AlertForVMEvent evt)
    {
        return (evt.CustomData == null || evt.CustomData.Type == CustomAlertPayload.AlertType.Default) &&
            evt.UseBigDialog == _isBigDialog;
    }

    /// <summary>
    /// Process globally dispatched error events
    /// </summary>
    public void ProcessEvent(AlertForVMEvent evt)
    {
        // Only process events designed for this type of alert view.
        if (!EventIsForMe(evt)) { return; }
        // The back-button setting is copied to the manager even when the alert is only queued
        // below.
        _alertManager.DisableBackButtonDismiss = evt.DisableBackButtonDismiss;

        //suppress overlapping alerts
        if (_alertManager.HasAlert)
        {
            // Queued alerts are shown later by ShowPendingAlert, which is started from Accept or
            // Dismiss.
            _alertManager.PendingAlertEnqueue(evt);
        }
        else
        {
            // Show popup
            Show(evt.Title, evt.Message, evt.ActionLabel, evt.OnDismiss, evt.IsConfirm, evt.DeclineLabel,
                evt.OnAccept, evt.IsConfirmOnRight, evt.UseBigDialog, evt.CustomData);
        }
    }

    public void Accept()
    {
        // A call when no alert is up or this view is inactive does nothing.
        if (!_alertManager.HasAlert || !isActiveAndEnabled) { return; }

        if (_onAccept != null)
        {
            _onAccept();
            _onAccept = null;
        }

        //this must happen after the invoked method; it may enqueue a new alert
        if (_alertManager.HasPendingAlerts)
        {
            // The coroutine runs on the RootViewStack service, so it does not depend on this view
            // staying active while it transitions out.
            CommonServiceFactory.GetService<RootViewStack>().StartCoroutine(_alertManager.ShowPendingAlert(this));
        }

        // Dismiss
        TransitionOut(false);

        // Set modal inactive
        var evt = new ModalActiveEvent { IsActive = false };
        DomainEvents.Raise(evt);

        // Clearing HasAlert lets the next ProcessEvent call show its alert directly instead of
        // queueing it.
        _alertManager.HasAlert = false;
        _alertManager.AlertVisible = false;
    }

    public void Dismiss()
    {
        if (!_alertManager.HasAlert || !isActiveAndEnabled) { return; }

        if (_onDismiss != null)
        {
            _onDismiss();
            _onDismiss = null;
        }

        // As in Accept, this is checked after the callback, because the callback may enqueue
        // another alert.
        if (_alertManager.HasPendingAlerts)
        {
            CommonServiceFactory.GetService<RootViewStack>().StartCoroutine(_alertManager.ShowPendingAlert(this));
        }

        // Dismiss
        TransitionOut(false);

        // Set modal inactive
        var evt = new ModalActiveEvent { IsActive = false };
        DomainEvents.Raise(evt);

        _alertManager.HasAlert = false;
        _alertManager.AlertVisible = false;
    }

    protected virtual void Show(string title, string message, string actionLabel, Action onDismiss,
        bool isConfirm = false, string declineLabel = "", Action onAccept = null, bool isConfirmOnRight = false,
        bool useBigDialog = false, CustomAlertPayload customData = null)
    {
        // Show popup
        Transition(null);

        // Set before populating, so any ProcessEvent that arrives afterwards is queued instead of
        // replacing this alert.
        _alertManager.HasAlert = true;
        _alertManager.AlertVisible = true;

        // Populate
        Message = message;
        Title = title;
        ActionLabel = actionLabel;
        DeclineLabel = declineLabel;
        IsConfirm = isConfirm;
        IsConfirmOnRight = isConfirmOnRight;
        UseBigDialog = useBigDialog;
        RaisePropertyChanged("Message", Message);
        RaisePropertyChanged("Title", Title);
        RaisePropertyChanged("ActionLabel", ActionLabel);
        RaisePropertyChanged("DeclineLabel", DeclineLabel);
        RaisePropertyChanged("IsConfirm", IsConfirm);
		RaisePropertyChanged("IsConfirmOnRight", IsConfirmOnRight);
        RaisePropertyChanged("UseBigDialog", UseBigDialog);

        // Replaces any previously stored callbacks without invoking them.
        _onDismiss = onDismiss;
        _onAccept = onAccept;

        // Set modal active
        var evt = new ModalActiveEvent { IsActive = true };
        DomainEvents.Raise(evt);
    }

    /// <summary>
    /// Returns true, so the alert debug command below still works while the view is inactive, which
    /// it is from Start onward.
    /// </summary>
    internal override bool HandlesDebugCommandsWhileInactive { get { return true; } }

    /// <summary>
    /// Shows a test alert.
    /// </summary>
    [CommandHandler(
    Name = "alert",
    Description = "Show a test alert box"
     )]
    public void ShowTestAlert(string title = "test", string message = "This is a test", string actionLabel = null)
    {
        // Without an explicit label, the localized AlertDialogActionLabel string is used, with OK
        // as its fallback.
        if (actionLabel == null)
        {
            actionLabel = LocalizationManager.GetString("AlertDialogActionLabel", "OK",
                "Default button label to dismiss an alert dialog popup");
        }
        // Calls Show directly, skipping the event filter and the pending queue, with no callbacks.
        Show(title, message, actionLabel, null);
    }
}
