/*
 * Promo for the tower mode. It finds the first active tower, works out which master the player
 * faces next, and exposes that master's name, avatar and entry countdown. UpdateDMS runs in Start
 * and on every enable. A coroutine re-raises TimeRemaining each second so the countdown text
 * moves. OnClickPlay opens the tower view for the chosen tower at most once per enable, guarded by
 * _hasBeenUsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.DiceMasters;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client.Modules.UI;
using RentaFen;

public class EndOfTurnDMSViewModel : ViewModel
{
    private TowersManager _towersManager;
    
    private TowerInfoModel _tower;

    private int _tierIndex = 0;
    /// <summary>
    /// Together with _tierIndex this selects
    /// Tower.Tiers[_tierIndex].MasterChallenges[_diceMasterIndex]. Both indexes are filled by
    /// GetNextMasterIndexes.
    /// </summary>
    private int _diceMasterIndex = 0;
    
    private string _dmsName = string.Empty;
    private TowerMasterImages _masterSettings = new TowerMasterImages();
    
    private Coroutine _updateTimerRoutine;

    private bool _hasBeenUsed;
    
    protected override void Start()
    {
        base.Start();
        _towersManager = CommonServiceFactory.GetService<TowersManager>();
        UpdateDMS();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_towersManager == null)
        {
            _towersManager = CommonServiceFactory.GetService<TowersManager>();
        }
        UpdateDMS();
        // Restarts the one-second timer on every enable, even when UpdateDMS found no tower.
        // _hasBeenUsed is then reset so the play button works again.
        this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
        _hasBeenUsed = false;
    }

    /// <summary>
    /// _tower is never cleared here. If no tower is active on this call, the one found on an
    /// earlier call stays selected and its master data is read again.
    /// </summary>
    private void UpdateDMS()
    {
        if (_towersManager != null)
        {
            foreach (TowerInfoModel tower in _towersManager.Towers)
            {
                if (tower.IsActive())
                {
                    _tower = tower;
                    break;
                }
            }
            if (_tower != null)
            {
                // Sets both indexes before the lookups below and before DownloadMasterAvatar,
                // which reads them when it starts the download.
                _tower.GetNextMasterIndexes(out _tierIndex, out _diceMasterIndex);

                _masterSettings.MasterChallenge = _tower.Tower.Tiers[_tierIndex].MasterChallenges[_diceMasterIndex];
                _dmsName = _tower.Tower.Tiers[_tierIndex].MasterChallenges[_diceMasterIndex].Master.Name;
                DownloadMasterAvatar();
                RaisePropertyChanged(null, null);
                this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
            }
        }
    }

    public string MasterName {
        get { return _dmsName; }
    }

    public Sprite MasterImage {
        get { 
            return _masterSettings != null ? _masterSettings.MasterAvatar : null;
        }
    }

    private void DownloadMasterAvatar()
    {
        // A null texture is ignored, so the previous avatar, or none, stays shown.
        StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(_tower.Tower.Tiers[_tierIndex].MasterChallenges[_diceMasterIndex].Master.AvatarPathLarge, (Sprite texture) => {
            if (texture != null) {
                _masterSettings.MasterAvatar = texture;
                RaisePropertyChanged("MasterImage", texture);
            }
        }));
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
            // Returns null when there is no tower, status or entry end time, which is what makes
            // HasTimer false.
            if (_tower == null || _tower.Status == null || _tower.Status.EntryEndTime == null)
            {
                return null;
            }
            // Remaining time is the entry end minus the approximate server time. For example, an
            // end two hours ahead gives a two-hour span, which FriendlyText turns into text.
            TimeSpan timer = _tower.Status.EntryEndTime.Value - NetworkService.ApproximateServerTime;
            return LocalizationManager.GetString("EndOfTurnPromoTimer", "~ left", "Timer shown on end of turn promo").LeanFormat(timer.FriendlyText());
        }
    }

    /// <summary>
    /// Loops for as long as the coroutine runs, recomputing the countdown text about once per
    /// second.
    /// </summary>
    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            RaisePropertyChanged("TimeRemaining", TimeRemaining);
        }
    }
    
    /// <summary>
    /// _hasBeenUsed blocks a second tap from opening the tower again and is reset only in OnEnable.
    /// In landscape the tower view is pushed on top; otherwise it is swapped in with Swap.
    /// </summary>
    public void OnClickPlay()
    {
        if (_tower != null && _tower.Status != null && !_hasBeenUsed)
        {
            RaiseTrigger("OpenTower", null);
            var tower = CommonServiceFactory.GetService<Views>().DMSTowerView;
            tower.Tower = _tower;
            if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(tower, false, true);
            }
            else
            {
                CommonServiceFactory.GetService<RootViewStack>().Swap(tower, false, true);
            }
            
            _hasBeenUsed = true;
        }
    }
}
