/*
 * Drives the ranked-play cell: whether entry is free, the entry cost, and a countdown to the
 * active season's end that is refreshed each second. Start subscribes to the ranked play manager's
 * property changes. A "SeasonsUpdated" change refreshes bindings and restarts the timer, and
 * OnEnable restarts it too. OnDestroy unsubscribes. EnterRankedMenu loads the duel menu scene and
 * pushes that menu once it is loaded.
 */
using System.Collections;
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Client.Services;

public class RankedCellViewModel : RentaFen.ViewModel
{
    /// <summary>
    /// Null until Start runs; each getter checks it and returns false or null meanwhile.
    /// </summary>
    private RankedPlayManager _rankedPlayManager;
    private Coroutine _updateTimerRoutine;

    public RankedCellViewModel() : base() {}

    public bool HasFreeEntry
    {
        get
        {
            if (_rankedPlayManager == null 
                || _rankedPlayManager.ActiveSeason == null)
            {
                return false;
            }
            return _rankedPlayManager.ActiveSeason.Player.HasFreeAnte;
        }
    }

    protected override void Start()
    {
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _rankedPlayManager.OnPropertyChanged += OnRankedPlayManagerPropertyChanged;

    }

    private void OnRankedPlayManagerPropertyChanged(string propertyName)
    {
        if(propertyName == "SeasonsUpdated")
        {
            RaisePropertyChanged();
            // Passing the stored coroutine by ref lets a restart replace the running timer loop
            // rather than adding a second one.
            this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
        }
    }

    protected override void OnDestroy()
    {
        if (_rankedPlayManager != null)
        {
            _rankedPlayManager.OnPropertyChanged -= OnRankedPlayManagerPropertyChanged;
        }
        base.OnDestroy();
    }

    protected override void OnEnable() 
    {
        base.OnEnable();        
        // Unity calls OnEnable before Start, so the first ticks can run while the manager is still
        // null; EndTimer then yields null.
        this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
    }

    IEnumerator UpdateTimer()
    {
        while(true)
        {
            // First refresh comes one second after a (re)start and then every second; Unity stops
            // the loop when the object is deactivated, and OnEnable starts it again.
            yield return new WaitForSeconds(1f);
            RaisePropertyChanged("EndTimer", EndTimer);
        }
    }

    public string EndTimer
    {
        get 
        {
            if (_rankedPlayManager == null || _rankedPlayManager.ActiveSeason == null) 
                return null;
            // Remaining time is the season end minus the approximate server time.
            var delta = _rankedPlayManager.ActiveSeason.Season.EndDate - NetworkService.ApproximateServerTime;
            return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), delta.FriendlyText());
        }
    }

    public void EnterRankedMenu()
    {
        RaiseTrigger("DiceDuelButton");
        CommonServiceFactory.GetService<Dice.Client.SceneLoader>().LoadSceneForViewModel<DiceDuelsMenuViewModel>((DiceDuelsMenuViewModel duelMenu) => 
        {
            CommonServiceFactory.GetService<RootViewStack>().Push(duelMenu, false);
        });
    }

    public string EntryCost
    {
        get
        {
            // Any missing link (manager, current tier or its ante cost) yields no cost text.
            if(_rankedPlayManager == null || _rankedPlayManager.GetCurrentTier() == null || _rankedPlayManager.GetCurrentTier().AnteCost == null)
                return null;

            if(HasFreeEntry)
                return LocalizationManager.GetString("FreeEntry", "Free Entry!", "Free entry text shown on ranked cell in Events menu");

            // Quantity and sprite are joined with no space, e.g. quantity 50 gives "50" followed
            // by the sprite text in place of ~.
            return LocalizationManager.GetString("RankedCostv2", "Ante ~ to start!", "Cost shown on ranked cell").LeanFormat(_rankedPlayManager.GetCurrentTier().AnteCost.Quantity + CommodityStringHelper.GetSprite(_rankedPlayManager.GetCurrentTier().AnteCost.CommodityKey));
        }
    }

}
