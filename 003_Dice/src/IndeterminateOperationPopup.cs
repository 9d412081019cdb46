/*
 * Counts reservations and raises an IndeterminateOperationChangedEvent through DomainEvents only
 * on transitions: Underway when the count goes from 0 to 1, and Complete when it returns to 0.
 * Both events of one cycle carry the same IndeterminateOperation object, and the next cycle
 * creates a new one. The text is fixed at construction.
 */
using UnityEngine;
using Dice.Client;
using TorneVik.Client.Services;

/// <summary>
/// Indeterminate operation popups will "stack", 
/// meaning that if you invoke AddReservation() 3 times, the popup will not go away 
/// until you invoke ReleaseReservation() 3 times.
/// </summary>
public class IndeterminateOperationPopup
{
	IndeterminateOperation _indeterminateOperation;
    private int _lifeCycleStack;
    private bool _open;
    private string _displayText;

    public IndeterminateOperationPopup(string displayText, bool addReservation)
    {
        _displayText = displayText;
        _lifeCycleStack = 0;
        _open = false;

        if (addReservation)
            AddReservation();
    }

    /// <summary>
    /// The parameterless and text-only constructors reserve immediately; this one lets the caller
    /// choose.
    /// </summary>
    public IndeterminateOperationPopup(bool addReservation) : this(string.Empty, addReservation) { }
    public IndeterminateOperationPopup(string displayText) : this(displayText, true) { }
    public IndeterminateOperationPopup() : this(string.Empty, true) { }

    public void AddReservation()
    {
        ++_lifeCycleStack;
        // Later reservations while open only raise the count, so no further event is sent.
        if (!_open)
        {
            _open = true;
            _indeterminateOperation = new IndeterminateOperation { Text = _displayText, CurrentStatus = IndeterminateOperation.Status.Underway };
            DomainEvents.Raise(new IndeterminateOperationChangedEvent(_indeterminateOperation));
        }
    }


    public void ReleaseReservation()
    {
        // Extra releases are ignored, so the count never goes below zero.
        if (_lifeCycleStack <= 0)
            return;
       
        --_lifeCycleStack;
        if (_lifeCycleStack <= 0)
        {
            _open = false;
            // Marks the same object that was raised as Underway as Complete, then raises it again.
            _indeterminateOperation.CurrentStatus = IndeterminateOperation.Status.Complete;
            DomainEvents.Raise(new IndeterminateOperationChangedEvent(_indeterminateOperation));
        }
    }

}
