/*
 * Relays alert events to the alert view model and keeps a queue of alerts to show later. On Start
 * it registers a handler that copies each AlertEvent, field by field, into a new AlertForVMEvent
 * and raises that copy. Alerts that cannot be shown yet are stored with PendingAlertEnqueue. The
 * ShowPendingAlert coroutine waits until the given AlertViewModel's object is inactive and not
 * transitioning, then takes the oldest queued alert and raises it the same way. Awake registers
 * the instance with CommonServiceFactory, and the command handler methods raise fixed alerts for
 * debugging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.UI;

[RegisteredSingleton]
public class AlertManager : PropertyNotifyingMonoBehaviour
{
    public bool DisableBackButtonDismiss { get; set; }

    /// <summary>
    /// Neither this nor AlertVisible is written anywhere in this class, so only outside code sets
    /// them.
    /// </summary>
    public bool HasAlert { get; set; }

    public bool AlertVisible { get; set; }

    /// <summary>
    /// Inverse of DisableBackButtonDismiss: false whenever that flag is set.
    /// </summary>
    public bool CanDismissWithBack
    {
        get
        {
            return !DisableBackButtonDismiss;
        }
    }

    /// <summary>
    /// True while at least one alert is queued and not yet raised.
    /// </summary>
    public bool HasPendingAlerts
    {
        get { return _pendingAlerts.Count > 0; }
    }

    /// <summary>
    /// First in, first out, so ShowPendingAlert raises alerts in the order PendingAlertEnqueue
    /// stored them.
    /// </summary>
    private Queue<PendingAlert> _pendingAlerts = new Queue<PendingAlert>();

    private void Awake()
    {
        // Registering in Awake lets components find the manager through CommonServiceFactory when
        // they look it up in their Start.
        CommonServiceFactory.Register<AlertManager>(this);
    }

    private void Start()
    {
        // DisableBackButtonDismiss is copied onto the view model event.
        DomainEvents.RegisterDomainEventHandler((AlertEvent evt) =>
        {
            // Every field is copied by hand, including the OnDismiss and OnAccept callbacks. A
            // property added to AlertEvent must also be added here, to PendingAlert, to
            // PendingAlertEnqueue and to ShowPendingAlert, or it is dropped.
            var vmEvt = new AlertForVMEvent();
            vmEvt.Title = evt.Title;
            vmEvt.Message = evt.Message;
            vmEvt.ActionLabel = evt.ActionLabel;
            vmEvt.OnDismiss = evt.OnDismiss;
            vmEvt.IsConfirm = evt.IsConfirm;
            vmEvt.DeclineLabel = evt.DeclineLabel;
            vmEvt.OnAccept = evt.OnAccept;
            vmEvt.IsConfirmOnRight = evt.IsConfirmOnRight;
            vmEvt.UseBigDialog = evt.UseBigDialog;
            vmEvt.DisableBackButtonDismiss = evt.DisableBackButtonDismiss;
			vmEvt.CustomData = evt.CustomData;
			DomainEvents.Raise(vmEvt);
        });
    }

    public void PendingAlertEnqueue(AlertForVMEvent evt)
    {
        // Stores the field values rather than the event object, so reassigning the event's
        // properties after this call does not change the queued alert.
        _pendingAlerts.Enqueue(new PendingAlert()
        {
            Title = evt.Title,
            Message = evt.Message,
            DeclineLabel = evt.DeclineLabel,
            ActionLabel = evt.ActionLabel,
            OnDismiss = evt.OnDismiss,
            OnAccept = evt.OnAccept,
            UseBigDialog = evt.UseBigDialog,
            IsConfirm = evt.IsConfirm,
            IsConfirmOnRight = evt.IsConfirmOnRight,
            DisableBackButtonDismiss = evt.DisableBackButtonDismiss,
			CustomData = evt.CustomData
        });
    }

    public IEnumerator ShowPendingAlert(AlertViewModel vm)
    {
        // Checks once per frame. If the view model's object never becomes inactive, the coroutine
        // keeps waiting and nothing is dequeued.
        while (vm.gameObject.activeSelf || vm.IsTransitioning)
        {
            yield return null;
        }

        // Raises at most one alert per call. With an empty queue the coroutine ends after the wait
        // without raising anything.
        if (HasPendingAlerts)
        {
            PendingAlert evt = _pendingAlerts.Dequeue();

            var vmEvt = new AlertForVMEvent();
            vmEvt.Title = evt.Title;
            vmEvt.Message = evt.Message;
            vmEvt.ActionLabel = evt.ActionLabel;
            vmEvt.OnDismiss = evt.OnDismiss;
            vmEvt.IsConfirm = evt.IsConfirm;
            vmEvt.DeclineLabel = evt.DeclineLabel;
            vmEvt.OnAccept = evt.OnAccept;
            vmEvt.IsConfirmOnRight = evt.IsConfirmOnRight;
            vmEvt.UseBigDialog = evt.UseBigDialog;
            vmEvt.DisableBackButtonDismiss = evt.DisableBackButtonDismiss;
			vmEvt.CustomData = evt.CustomData;
			DomainEvents.Raise(vmEvt);
        }
    }

    /// <summary>
    /// Console debug commands. showalert4 asks for the big dialog, and showalert3 attaches a custom
    /// GiftForfeit payload.
    /// </summary>
    [CommandHandler(Name = "showalert1", Description = "alert debug")]
    public void ShowAlert1()
    {
        AlertEvent evt = new AlertEvent();
        evt.Title = "title1";
        evt.Message = "message1";
        DomainEvents.Raise(evt);
    }

    [CommandHandler(Name = "showalert2", Description = "alert debug")]
    public void ShowAlert2()
    {
        AlertEvent evt = new AlertEvent();
        evt.Title = "title2";
        evt.Message = "message2";
        DomainEvents.Raise(evt);
    }

    [CommandHandler(Name = "showalert4", Description = "alert debug")]
    public void ShowAlert4()
    {
        AlertEvent evt = new AlertEvent();
        evt.Title = "title4";
        evt.Message = "message4";
        evt.UseBigDialog = true;
        DomainEvents.Raise(evt);
    }

    [CommandHandler(Name = "showalert3", Description = "alert debug")]
    public void ShowAlert3()
    {
        AlertEvent evt = new AlertEvent();
        evt.Title = "title3";
        evt.Message = "message3";

        //Force Invite Alert Dialog
        evt.CustomData = new CustomAlertPayload(CustomAlertPayload.AlertType.GiftForfeit, new Dictionary<string, object>
        {
            { "IsGiftGameForfeit", true },
            { "IsGiftGameRecipientPlayer", true }
        });

        DomainEvents.Raise(evt);
    }

    /// <summary>
    /// Holds the same fields as AlertEvent, so a queued alert can later be rebuilt into an
    /// AlertForVMEvent.
    /// </summary>
    internal class PendingAlert
    {
        internal string Title { get; set; }
        internal string Message { get; set; }
        internal string ActionLabel { get; set; }
        internal string DeclineLabel { get; set; }
        internal bool IsConfirm { get; set; }
        internal bool IsConfirmOnRight { get; set; }
        internal bool UseBigDialog { get; set; }
        internal bool DisableBackButtonDismiss { get; set; }
        internal Action OnAccept { get; set; }
        internal Action OnDismiss { get; set; }
        internal CustomAlertPayload CustomData { get; set; }
    }
}
