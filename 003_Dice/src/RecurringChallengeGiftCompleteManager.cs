/*
 * Registered singleton service that, after a game ends, passes the game and its PvP statistics to
 * the recurring-challenge gift view after a delay. HandlerGameOver stores both in fields and
 * starts a coroutine on the RootViewStack. The coroutine looks up the gift view, waits five
 * seconds, then calls OnGameOver with whatever the fields hold at that moment. A second
 * HandlerGameOver call during the wait therefore replaces the data both runs deliver. Four flags
 * raise property-change notifications when set from outside.
 */
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

[RegisteredSingleton("RecurringChallenges")]
public class RecurringChallengeGiftCompleteManager : PropertyNotifyingMonoBehaviour
{
	protected	Game _game;
	private DicePvPStatisticsDocument _pvpStatsData;

	private bool _rcGiftCompleteShowed;
	private bool _rcGiftCompleteShowing;
	private bool _misteryDiceRevealAnimationShowing;
	private bool _rcGiftCompleteRematch;

	public bool RcGiftCompleteShowed
	{
		get { return _rcGiftCompleteShowed; }
		set
		{
			_rcGiftCompleteShowed = value;
			RaisePropertyChanged("RcGiftCompleteShowed");
		}
	}

	public bool RcGiftCompleteShowing
	{
		get { return _rcGiftCompleteShowing; }
		set
		{
			_rcGiftCompleteShowing = value;
			RaisePropertyChanged("RcGiftCompleteShowing");
		}
	}

	public bool MisteryDiceRevealAnimationShowing
	{
		get { return _misteryDiceRevealAnimationShowing; }
		set
		{
			_misteryDiceRevealAnimationShowing = value; 
			RaisePropertyChanged("MisteryDiceRevealAnimationShowing");
		}
	}

	public bool RcGiftCompleteRematch
	{
		get { return _rcGiftCompleteRematch; }
		set
		{
			_rcGiftCompleteRematch = value;
			RaisePropertyChanged("RcGiftCompleteRematch");
		}
	}

	private void Awake()
	{
        // Registered in Awake so that other objects' GetService calls can find this instance.
        CommonServiceFactory.Register<RecurringChallengeGiftCompleteManager>(this);
	}

	public void HandlerGameOver(Game game, DicePvPStatisticsDocument pvpStatsData) {
		_game = game;
		_pvpStatsData = pvpStatsData;
        // The coroutine is hosted by the RootViewStack, so it runs for as long as that object
        // keeps running coroutines.
        CommonServiceFactory.GetService<RootViewStack>().StartCoroutine(HandleGameOverCoroutine());

	}

    private IEnumerator HandleGameOverCoroutine()
    {
        // Looked up immediately when the coroutine starts; if no gift view is registered, nothing
        // waits and nothing is delivered.
        var rChallengeGift = CommonServiceFactory.GetService<Views>().RChallengeGiftViewModel;
        if (rChallengeGift != null)
        {
			yield return new WaitForSeconds(5);
            rChallengeGift.OnGameOver(_game, _pvpStatsData);
        }
    }
}
