/*
 * Brings back the children of the die at _dieIndex after a roll. Normally they reappear after the
 * inherited delay; when the roll animation is skipped, they reappear at once.
 */
using UnityEngine;

public class PlayerRollsActivateChildrenWithDelay : ActivateChildrenWithDelay
{
	[SerializeField]
	private int _dieIndex;

	BaseGameBoardViewModel _gameboardViewModel = null;

	bool _staggeredActivationEnabled = true;

	protected virtual void Awake()
	{
		TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<PlayerRollsSkipAnimEvent>((evt) => {
			_staggeredActivationEnabled = !evt.SkipRollAnimation;

			//if there's a newly rolled die to stagger-activate
			if (gameObject.activeInHierarchy
				&& 0 == evt.HeldDice[_dieIndex]
				&& null != _gameboardViewModel && null != _gameboardViewModel.Game && _gameboardViewModel.Game.GameId == evt.GameID)
			{
				// Only the first child is checked. If it is already showing, it is hidden and the
				// delayed activation of every child starts again.
				var freshDie = transform.GetChild(0).gameObject;
				if (false == evt.SkipRollAnimation
					&& freshDie.activeInHierarchy)
				{
					freshDie.SetActive(false);
					StartCoroutine(ActivateChildren());
				}
			}
		});

		// The handler runs later, so this lookup is in place by then. While it is null, or when
		// the GameId differs, events are ignored.
		_gameboardViewModel = gameObject.GetComponentInParent<BaseGameBoardViewModel>();
	}

	protected override void OnEnable()
	{
		if (_staggeredActivationEnabled)
		{
			base.OnEnable();
		}
		else
		{
			// When the animation is skipped, the children come on immediately, last first, just
			// like the base order without the wait.
			for (var i = transform.childCount - 1; i >= 0; --i)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
}
