/*
 * On enable it replays the inherited animation state, unless the latest skip event reported
 * SkipRollAnimation as true.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]
public class PlayerRolledReanimateOnEnable : ReanimateOnEnable
{
	bool _animatonEnabled = true;

	protected virtual void Awake()
	{
		TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<PlayerRollsSkipAnimEvent>((evt) =>
			_animatonEnabled = !evt.SkipRollAnimation);
	}

	protected override void OnEnable()
	{
		if (_animatonEnabled)
		{
			base.OnEnable();
		}
	}
}
