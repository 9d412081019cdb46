/*
 * Drives the Dice Master Showdown events screen: the season countdown, the masters defeated this
 * season and the active towers. Start subscribes to the season and towers managers, asks for a
 * season update, loads reward history, and reloads that history after each login. While the screen
 * is enabled, a coroutine raises the countdown again every second; OnEnable restarts it and
 * OnDisable stops it. Reward history comes from a network request queued on NetworkService, and
 * its callback stores the defeated masters and raises the two list properties.
 */
using Dice.Client.DiceMasters;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using RentaFen;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class EventsDMSViewmodel : ViewModel
{
    /// <summary>
    /// Seconds are the smallest unit the countdown shows, so refreshing once a second keeps it
    /// current.
    /// </summary>
    private const float TimerRefreshSeconds = 1f;

    /// <summary>
    /// Stays null until the first successful history response arrives.
    /// </summary>
    private List<DefeatedMasterModel> _masters;
    private Coroutine _refreshTimerRoutine;

    protected override void Start()
    {
        // A season change refreshes the countdown and reloads history, because the history request
        // uses the active season's key.
        CommonServiceFactory.GetService<DMSSeasonManager>().OnPropertyChanged += (property) =>
        {
            if (property == DMSSeasonManager.SeasonProperty)
            {
                RaisePropertyChanged("ChallengeEndTimer", ChallengeEndTimer);
                ReloadRewardHistory();
            }
        };

        CommonServiceFactory.GetService<TowersManager>().OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Towers")
            {
                RaisePropertyChanged("ActiveDMS", ActiveDMS);
            }
        };

        CommonServiceFactory.GetService<DMSSeasonManager>().UpdateSeasons(true);

        ReloadRewardHistory();
        DomainEvents.RegisterDomainEventHandler((UserLoggedInEvent evt) => ReloadRewardHistory());
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Stops any routine left over from an earlier enable, so only one countdown loop runs at a
        // time.
        if (_refreshTimerRoutine != null)
        {
            StopCoroutine(_refreshTimerRoutine);
            _refreshTimerRoutine = null;
        }

        _refreshTimerRoutine = StartCoroutine(RefreshTimerRoutine());
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        
        // The towers refresh and the events screen FTUE check run only if this component is still
        // active and enabled when the segue finishes.
        if (isActiveAndEnabled)
        {
            RaisePropertyChanged("ActiveDMS", ActiveDMS);
            CommonServiceFactory.GetService<FtueManager>().CheckFtue(TorneVik.Common.ScreenTrigger.EventsScreenLoading);
        }
    }

    protected void OnDisable()
    {
        if (_refreshTimerRoutine != null)
        {
            StopCoroutine(_refreshTimerRoutine);
            _refreshTimerRoutine = null;
        }
    }

    public void ReloadRewardHistory()
    {
        var season = CommonServiceFactory.GetService<DMSSeasonManager>().ActiveSeason;
        // With no active season there is no key to ask for, so the current history is left
        // unchanged.
        if (season == null)
        {
            return;
        }

        var networkRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetDMSHistory(season.Season.SeasonKey, 10, null, (response) =>
        {
            // Only a response with no error and with data replaces the list; otherwise the
            // previous masters stay.
            if (response.Error == null && response.Data != null)
            {
                _masters = response.Data.DefeatedMasters;
                RaisePropertyChanged("DefeatedMasters", DefeatedMasters);
                RaisePropertyChanged("HasRewards", HasRewards);
            }
        });
        NetworkService.QueueNetworkRequest(networkRequest);
    }

    public void OnLoaded()
    {
        CommonServiceFactory.Register<EventsDMSViewmodel>(this);
    }

    public bool HasRewards
    {
        get { return _masters.NullSafeAny(); }
    }

    public IEnumerable<DefeatedMasterModel> DefeatedMasters
    {
        get { return _masters.NullSafeEnumerable(); }
    }

    public string ChallengeEndTimer
    {
        get
        {
            var season = CommonServiceFactory.GetService<DMSSeasonManager>().ActiveSeason;
            // A countdown is shown only while server time lies inside the season, start inclusive
            // and end exclusive; outside it the property is null.
            if (season != null && season.Season != null && season.Season.StartDate <= NetworkService.ApproximateServerTime && season.Season.EndDate > NetworkService.ApproximateServerTime)
            {
                var timeLeft = season.Season.EndDate - NetworkService.ApproximateServerTime;
                // The largest non-zero unit picks the format. For example, 1 day, 3 hours and 20
                // minutes left gives "1d 3h 20m", while 45 minutes and 10 seconds gives "45m 10s".
                if (timeLeft.Days > 0)
                {
                    return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("SeasonEndsInDays2", "Season Ends in: {0}d {1}h {2}m", "Shown on banner in DMS Lobby when season has at least one day left before expiring."), timeLeft.Days, timeLeft.Hours, timeLeft.Minutes);
                }
                else if (timeLeft.Hours > 0)
                {
                    return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("SeasonEndsInHours2", "Season Ends in: {0}h {1}m {2}s", "Shown on banner in DMS Lobby when season has at least one hour left before expiring."), timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
                }
                else if (timeLeft.Minutes > 0)
                {
                    return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("SeasonEndsInMinutes2", "Season Ends in: {0}m {1}s", "Shown on banner in DMS Lobby when season has at least one minute left before expiring."), timeLeft.Minutes, timeLeft.Seconds);
                }
                else
                {
                    return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("SeasonEndsInSeconds2", "Season Ends in: {0}s", "Shown on banner in DMS Lobby when season has less than a minute before expiring."), timeLeft.Seconds);
                }
            }
            return null;
        }
    }

    private IEnumerator RefreshTimerRoutine()
    {
        while (true)
        {
            // Raises first and then waits, so the countdown is current as soon as the screen is
            // enabled; the loop runs until the coroutine is stopped.
            RaisePropertyChanged("ChallengeEndTimer", ChallengeEndTimer);
            yield return new WaitForSeconds(EventsDMSViewmodel.TimerRefreshSeconds);
        }
    }

    public IEnumerable<TowerInfoModel> ActiveDMS
    {
        // Where is deferred, so the filter runs against the current tower list each time the
        // result is enumerated.
        get { return CommonServiceFactory.GetService<TowersManager>().Towers.Where(x => x.IsActive()); }
    }
}
