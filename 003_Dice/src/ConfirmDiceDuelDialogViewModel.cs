/*
 * Confirms the start of a ranked Dice Duel, showing the buy-in, the forfeit rule and the win
 * rewards. OnLoaded registers the instance as a service and stores it on Views. ShowConfirmDialog
 * reads that stored instance, sets the callbacks and the season, and pushes it onto RootViewStack,
 * so the dialog can only be shown after OnLoaded has run. OnOK and OnCancel pop the stack and then
 * run the matching callback. The text properties are rebuilt on every read from the season and
 * from the current tier in RankedPlayManager.
 */
using UnityEngine;
using System;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;


public class ConfirmDiceDuelDialogViewModel : RentaFen.ViewModel
{
	/// <summary>
	/// Set by ShowConfirmDialog. HasFreeBuyIn and ForfeitRules read the player and season data from
	/// it.
	/// </summary>
	private RankedPlaySeasonModel _activeSeason;

	public ConfirmDiceDuelDialogViewModel ()
	{
	}
	
	void OnLoaded()
	{
		CommonServiceFactory.Register<ConfirmDiceDuelDialogViewModel>(this);
        CommonServiceFactory.GetService<Views>().ConfirmDiceDuelDialogViewModel = this;
	}

	public static void ShowConfirmDialog(RankedPlaySeasonModel season, Action OnOkCallback, Action OnCancelCallback = null)
	{
		ConfirmDiceDuelDialogViewModel dialogViewModel = CommonServiceFactory.GetService<Views>().ConfirmDiceDuelDialogViewModel;
		// If OnLoaded has not stored an instance yet, the call does nothing and neither callback
		// ever runs.
		if(dialogViewModel != null)
		{
			dialogViewModel.OnOkCallback = OnOkCallback;
			dialogViewModel.OnCancelCallback = OnCancelCallback;
			// The season is set after both callbacks, and its setter raises a change notification,
			// so bound texts recompute before the push.
			dialogViewModel.ActiveSeason = season;
			CommonServiceFactory.GetService<RootViewStack>().Push(dialogViewModel);
		}
	}

	public RankedPlaySeasonModel ActiveSeason
	{
		get
		{
			return _activeSeason;
		}

		set
		{
			_activeSeason = value;
			RaisePropertyChanged();
		}
	}

	public Action OnOkCallback
	{
		get;
		set;
	}

	public Action OnCancelCallback
	{
		get;
		set;
	}

	public void OnOK()
	{   
       // The dialog is popped before the callback runs, so the callback sees the stack without the
       // dialog and can push its own view.
       CommonServiceFactory.GetService<RootViewStack>().Pop();
		if(OnOkCallback != null)
		{
			OnOkCallback();
		}
	}

	public void OnCancel()
	{   
       CommonServiceFactory.GetService<RootViewStack>().Pop();
		if(OnCancelCallback != null)
		{
			OnCancelCallback();
		}
	}

	public bool HasFreeBuyIn
	{
		get
        {
			// A null season counts as not free, so the paid buy-in and button texts are used.
			return ActiveSeason != null ? ActiveSeason.Player.HasFreeAnte : false;
		}
	}

	public string BuyInText
	{
		get
        {
			// With a free buy-in the text is empty. Only the button mentions it.
			if(!HasFreeBuyIn)
			{
				RankedPlayTierModel currentTier = CommonServiceFactory.GetService<RankedPlayManager>().GetCurrentTier();
				return LocalizationManager.GetString("DiceDuelConfirmDialogBuyIn", "Starting a Dice Duel costs ~~", "This message is shown in the ConfirmDiceDuelDialog with the cost of the buy in for the game.").LeanFormat(new object[]{currentTier.AnteCost.Quantity, CommodityStringHelper.GetSprite(currentTier.AnteCost.CommodityKey)});
			}

			return string.Empty;
		}
	}

	public string ForfeitRules
	{
		get
		{
			return LocalizationManager.GetString("DiceDuelForfeitRules", "Forfeits occur after ~m of inactivity", "Shown on the ConfirmDiceDuelDialog with the forfeit timer rules").LeanFormat(new object[]{ActiveSeason.Season.ForfeitTimeMinutes});
		}
	}

	public string RewardText
	{
		get
        {
			RankedPlayTierModel currentTier = CommonServiceFactory.GetService<RankedPlayManager>().GetCurrentTier();
			string reward = string.Empty ;
			// Joins the win rewards with " + " between items only. For example, rewards of 5 of
			// one commodity and 2 of another give "5<sprite> + 2<sprite>". An empty array gives an
			// empty string.
			for(int x = 0; x < currentTier.WinRewards.Length; x++)
			{
				reward +=  currentTier.WinRewards[x].Quantity + CommodityStringHelper.GetSprite(currentTier.WinRewards[x].CommodityKey);
				if(x+1 < currentTier.WinRewards.Length)
					reward += " + ";
			}
			return LocalizationManager.GetString("ConfirmDiceDuelRewardText", "Winning a Dice Duel earns ~", "Reward text shown on confirm dice duel dialog").LeanFormat(new object[]{ reward });
		}
	}

	public string ButtonText
	{
		get
		{
			// This takes the same branch as BuyInText, but the free case has its own localized
			// label instead of an empty string.
			if(HasFreeBuyIn)
			{
				return LocalizationManager.GetString("ConfirmDiceDuelButtonFree", "Confirm - <b>FREE!</b>", "Button text on confirm dice duel dialog when free");
			}
			else
			{
				RankedPlayTierModel currentTier = CommonServiceFactory.GetService<RankedPlayManager>().GetCurrentTier();
				
				return LocalizationManager.GetString("ConfirmDiceDuelButton", "Confirm: ~~", "Button text on confirm dice duel dialog").LeanFormat(new object[]{currentTier.AnteCost.Quantity, CommodityStringHelper.GetSprite(currentTier.AnteCost.CommodityKey)});
			}
		}
	}
}
