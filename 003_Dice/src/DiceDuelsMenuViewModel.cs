/*
 * Drives the Dice Duels menu: which of three sub-menus is showing, plus the season title,
 * subtitle, marquee image and a countdown to the end of the season. Start subscribes
 * GetActiveSeason to the ranked-play manager and calls it once; that method caches the active
 * season, starts the marquee download and raises change notifications. MenuState is an int view of
 * the enum, clamped to its range, so the Open, Next and Prev methods can jump or step without
 * leaving it. SeasonExpires and UpdateSeasonExpires keep the countdown running through a restarted
 * coroutine while the menu is active.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DiceDuelsMenuViewModel : ViewModel
{
    public DiceDuelsMenuViewModel() { }

    /// <summary>
    /// Used as ints by MenuState, so the order of these values sets the clamping bounds and what
    /// Next and Prev step to.
    /// </summary>
    public enum DiceDuelsMenuState
    {
        Leaderboard = 0,
        Main,
        Prizes
    }

    DiceDuelsMenuState _menuState;
    /// <summary>
    /// The first OnEnable returns early and leaves the first load to Start; each later re-enable
    /// asks the manager for fresh seasons.
    /// </summary>
    bool _hasEnabledBefore = false;

    RankedPlayManager _rankedPlayManager;
    UserService _userService;
    RankedPlaySeasonModel _activeSeason;
    Sprite _topMarquee;

    Coroutine _updateSeasonTimerCor;
    
    protected override void Start()
    {
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _rankedPlayManager.OnPropertyChanged += GetActiveSeason;

        GetActiveSeason("SeasonsUpdated");
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!_hasEnabledBefore)
        {
            _hasEnabledBefore = true;
            return;
        }
        if (_rankedPlayManager != null) { _rankedPlayManager.UpdateSeasons(false); }
    }

    public RankedPlaySeasonModel ActiveSeason
    {
        get { return _activeSeason; }
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        // The first-time-use check for the Dice Duels screen only runs if the menu is still active
        // once the transition ends.
        if (isActiveAndEnabled)
        {
            var ftueManager = CommonServiceFactory.GetService<FtueManager>();
            ftueManager.CheckFtue(ScreenTrigger.FtueDiceDuels);
        }
    }

    public Sprite TopMarquee
    {
        get { return _topMarquee; }
    }

    public string SeasonTitle
    {
        get
        {
            if (_activeSeason != null)
            {
                return _activeSeason.Season.Name;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string SeasonSubtitle
    {
        get
        {
            if (_activeSeason != null)
            {
                return _activeSeason.Season.BannerSubtitle;
            }
            else
            {
                // With no active season the subtitle falls back to the fixed "Dice Duels".
                return "Dice Duels";
            }
        }
    }

    public string SeasonExpires
    {
        get
        {
            if (_activeSeason != null && isActiveAndEnabled)
            {
                // Time left is the season end minus the approximate server time, so it is negative
                // once the season is over.
                TimeSpan timeRemaining = _activeSeason.Season.EndDate - NetworkService.ApproximateServerTime;
                string text = string.Empty;

                if (timeRemaining.CompareTo(TimeSpan.Zero) > 0)
                {
                    // Above one minute it shows days, hours and minutes and refreshes every 60 s;
                    // 2d 3h 0m 20s shows "02d 03h ". Otherwise it shows seconds only, for example
                    // "45s ", and refreshes every second. When the time is up the text is empty
                    // and no coroutine is started.
                    if (timeRemaining.CompareTo(new TimeSpan(0, 1, 0)) > 0)
                    {
                        text += timeRemaining.Days > 0 ? timeRemaining.Days.ToString("00") + "d " : string.Empty;
                        text += timeRemaining.Hours > 0 ? timeRemaining.Hours.ToString("00") + "h " : string.Empty;
                        text += timeRemaining.Minutes > 0 ? timeRemaining.Minutes.ToString("00") + "m" : string.Empty;

                        this.StartOrRestartCoroutine(ref _updateSeasonTimerCor , UpdateSeasonExpires(60f));
                    }
                    else
                    {
                        text += timeRemaining.Seconds > 0 ? timeRemaining.Seconds.ToString("00") + "s " : string.Empty;
                        this.StartOrRestartCoroutine(ref _updateSeasonTimerCor, UpdateSeasonExpires(1f));
                    }
                }
                return text;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Waits the given delay in seconds until updating the Season Expires text field
    /// </summary>
    /// <param name="delay">Wait time in seconds</param>
    public IEnumerator UpdateSeasonExpires(float delay)
    {
        yield return new WaitForSeconds(delay);
        // A disabled menu does not re-raise, so the countdown chain ends there.
        if (isActiveAndEnabled)
        {
            RaisePropertyChanged("SeasonExpires", SeasonExpires);
        }
    }

    /// <summary>
    /// This method will update UI using latest season data after seasons have been updated
    /// </summary>
    /// <param name="propertyName">Should be "SeasonsUpdated" to update the season data</param>
    public void GetActiveSeason(string propertyName)
    {
        if (propertyName == "SeasonsUpdated")
        {
            _activeSeason = _rankedPlayManager.ActiveSeason;
            // The marquee is only downloaded when the season has a background URL; otherwise the
            // previous sprite stays.
            if (_activeSeason != null && _activeSeason.Season.BackgroundImageUrl != null)
            {
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_activeSeason.Season.BackgroundImageUrl, delegate (Sprite texture)
                {
                    _topMarquee = texture;
                    RaisePropertyChanged("TopMarquee", TopMarquee);
                });
            }
            // Raised right after the download request, so the text fields update before the
            // marquee callback arrives.
            RaisePropertyChanged(null, null);
        }
    }

    protected virtual void OnLoaded()
    {
        // Registers this instance as a service and opens the Main sub-menu.
        CommonServiceFactory.Register<DiceDuelsMenuViewModel>(this);
        MenuState = (int)DiceDuelsMenuState.Main;
    }

    public void OpenLeaderboardMenu()
    {
        MenuState = (int)DiceDuelsMenuState.Leaderboard;
    }

    public void OpenMainMenu()
    {
        MenuState = (int)DiceDuelsMenuState.Main;
    }
    public void OpenPrizesMenu()
    {
        MenuState = (int)DiceDuelsMenuState.Prizes;
    }

    void NextMenu()
    {
        MenuState++;
    }

    void PrevMenu()
    {
        MenuState--;
    }

    public int MenuState
    {
        get { return (int)_menuState; }
        set
        {
            // Out-of-range values are clamped: PrevMenu from Leaderboard (0) gives -1, which stays
            // 0, and NextMenu from Prizes (2) gives 3, which stays 2.
            if (value < (int)DiceDuelsMenuState.Leaderboard) { value = (int)DiceDuelsMenuState.Leaderboard; }
            if (value > (int)DiceDuelsMenuState.Prizes) { value = (int)DiceDuelsMenuState.Prizes; }
            _menuState = (DiceDuelsMenuState)value;

            // Raised on every assignment, even when the clamped value is the same as before.
            RaisePropertyChanged("MenuState", MenuState);
        }
    }
}
