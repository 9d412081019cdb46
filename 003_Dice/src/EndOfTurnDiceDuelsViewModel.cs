/*
 * Promo for ranked play that shows the current tier's first win reward and how long the active
 * season has left. A "SeasonsUpdated" change from the manager refreshes every binding and restarts
 * the one-second timer that re-raises TimeRemaining. OnClickPlay removes the top view unless it is
 * the main menu, then asks the manager to create a ranked game tagged as coming from this promo.
 */
using System;
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client;
using Dice.Client.Modules.UI;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using RentaFen;
public class EndOFTurnDiceDuelsViewModel : ViewModel
{
    private RankedPlayManager _rankedPlayManager;

    private Coroutine _updateTimerRoutine;
    
    protected override void Start()
    {
        base.Start();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        // The handler is added in Start, and property names other than "SeasonsUpdated" are
        // ignored.
        _rankedPlayManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "SeasonsUpdated")
            {
                RaisePropertyChanged(null, null);
                this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
            }
        };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
        if(_rankedPlayManager == null)
        {
            _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        }
        RaisePropertyChanged(null, null);
    }

    /// <summary>
    /// Without a manager, a current tier or any win rewards, only the diamond dice sprite is shown,
    /// with no quantity. Otherwise the first reward's quantity is followed directly by its
    /// commodity sprite.
    /// </summary>
    public string PrizeText
    {
        get
        {
            if (_rankedPlayManager == null || _rankedPlayManager.GetCurrentTier() == null || _rankedPlayManager.GetCurrentTier().WinRewards.Length == 0)
            {
                return CommodityStringHelper.GetSprite("DiamondDice");
            }
            return "~".LeanFormat(_rankedPlayManager.GetCurrentTier().WinRewards[0].Quantity + CommodityStringHelper.GetSprite(_rankedPlayManager.GetCurrentTier().WinRewards[0].CommodityKey));
            
        }
    }

    public bool HasTimer
    {
        get
        {
            return TimeRemaining != null;
        }
    }

    public string TimeRemaining
    {
        get
        {
            // Returns null when there is no active season, which makes HasTimer false. Otherwise
            // it formats the season end minus the approximate server time.
            if (_rankedPlayManager == null || _rankedPlayManager.ActiveSeason == null)
            {
                return null;
            }
            TimeSpan timer = _rankedPlayManager.ActiveSeason.Season.EndDate - NetworkService.ApproximateServerTime;
            return LocalizationManager.GetString("EndOfTurnPromoTimer", "~ left", "Timer shown on end of turn promo").LeanFormat(timer.FriendlyText());
        }
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            RaisePropertyChanged("TimeRemaining", TimeRemaining);
        }
    }

    public void OnClickPlay()
    {
        // Fetches the manager again rather than using the field. Nothing happens when there is no
        // active season.
        RankedPlayManager rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        if (rankedPlayManager.ActiveSeason != null)
        {
            var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
            if(!(rootViewStack.Current is MainMenuViewModel))
            {
                CommonServiceFactory.GetService<RootViewStack>().Pop();
            }
            rankedPlayManager.CreateRankedGame(StartContext.EndOfTurnPromo);
        }
    }
}
