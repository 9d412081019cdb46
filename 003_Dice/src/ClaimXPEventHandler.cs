/*
 * Base for XP claim animations: at Start it subscribes the subclass's OnEventTriggered to
 * ClaimXPEvent, and _startDelay is available for subclasses to wait on.
 */
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik.Client.Services;

public abstract class ClaimXPEventHandler : MonoBehaviour
{
    [SerializeField] protected float _startDelay;

	void Start ()
	{
		DomainEvents.RegisterDomainEventHandler<ClaimXPEvent>(OnEventTriggered);
	}

    protected abstract void OnEventTriggered(ClaimXPEvent xpEvent);
}
