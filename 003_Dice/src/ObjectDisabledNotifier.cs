/*
 * Raises an ObjectDisabledEvent carrying EventName through DomainEvents each time this component
 * is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;

public class ObjectDisabledNotifier : MonoBehaviour {

    public string EventName;

    void OnDisable()
    {
        var seEvt = new Dice.Client.ObjectDisabledEvent();
        seEvt.Name = EventName;
        DomainEvents.Raise(seEvt);
    }
}
