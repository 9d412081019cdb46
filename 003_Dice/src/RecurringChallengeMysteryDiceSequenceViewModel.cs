/*
 * Plays the mystery-dice reveal sequence. Start fetches the gift-complete manager and attaches
 * handlers for the animation's events. The hand prefab is shown between the dice-show and
 * explosion events. When the animation is ready for removal, the view leaves and the reveal is
 * hidden. Show requires Start to have run first.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules;
using TorneVik.Client.Services;

public class RecurringChallengeMysteryDiceSequenceViewModel : ViewModel
{
	[SerializeField]
	private GameObject _dicePrefab;

	[SerializeField]
	private GameObject _handPrefab;

    RecurringChallengeGiftCompleteManager _recurringChallengeGiftCompleteManager;

	private GameObject _mysteryDiceReveal;
	
	public RecurringChallengeMysteryDiceSequenceViewModel()
	{
	}
		
	protected virtual void OnLoaded()
	{
		CommonServiceFactory.GetService<Views>().RecurringChallengeMisteryDiceSequenceViewModel = this;
	}

    protected override void Start()
    {
        base.Start();

        _recurringChallengeGiftCompleteManager = CommonServiceFactory.GetService<RecurringChallengeGiftCompleteManager>();

		_handPrefab.SetActive (false);

		DomainEvents.RegisterDomainEventHandler<MisteryDiceRevealAnimationReadyForRemovalEvent>(delegate(MisteryDiceRevealAnimationReadyForRemovalEvent evt)
        {	
			this.TransitionOut();
            
			// The flag is cleared before the gift screen is preloaded.
			_recurringChallengeGiftCompleteManager.MisteryDiceRevealAnimationShowing = false;

			_mysteryDiceReveal.SetActive(false);

			CommonServiceFactory.GetService<Views>().RChallengeGiftViewModel.PreLoadScreen();
		});

		DomainEvents.RegisterDomainEventHandler<MysteryDiceRevealAnimationDiceShowEvent>(delegate(MysteryDiceRevealAnimationDiceShowEvent evt)
		{	
			_handPrefab.SetActive (true);
		});

		DomainEvents.RegisterDomainEventHandler<MisteryDiceRevealAnimationExplosionEvent>(delegate(MisteryDiceRevealAnimationExplosionEvent evt)
		{	
			_handPrefab.SetActive (false);
		});
    }

	public void Show()
	{
		this.Transition();
		
		_recurringChallengeGiftCompleteManager.MisteryDiceRevealAnimationShowing = true;
		
		// The reveal object is instantiated once and reused on later calls.
		if(_mysteryDiceReveal == null)
		{
			_mysteryDiceReveal = GameObject.Instantiate<GameObject>(_dicePrefab);
		}
		_mysteryDiceReveal.SetActive(true);
	}
}
