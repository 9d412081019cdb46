/*
 * Supplies the prize cell of the ranked play leaderboard with the active season's top-rank frame
 * and a countdown to the season's end. Start caches services, listens for the manager's
 * "SeasonsUpdated" change and reads the season once. OnEnable starts GetFrames, which waits until
 * vanity items have loaded and a season is known before requesting the frame sprite.
 */
using Dice.Client.Modules.Localization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using RentaFen;

public class RankedPlayLeaderboardPrizeCellPrefabViewModel : ViewModel
{

    private Sprite _championFrame;
    /// <summary>
    /// Set once GetFrames has issued the frame request, so later enables do not start it again; the
    /// sprite itself may arrive afterwards.
    /// </summary>
    private bool framesLoaded = false;


    //rankedplay data
    private RankedPlayManager _rankedPlayManager;
    private RankedPlaySeasonModel _activeSeason;
    private StaticImages _staticImages;

    private Coroutine getFrameCor;
    

    public RankedPlayLeaderboardPrizeCellPrefabViewModel()
    {

    }

    protected override void Start()
    {
        _staticImages = CommonServiceFactory.GetService<StaticImages>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        
        // Subscribing lets later season updates refresh the cell; the direct call picks up the
        // season that is already known.
        _rankedPlayManager.OnPropertyChanged += GetActiveSeason;
        GetActiveSeason("SeasonsUpdated");
        _championFrame = _staticImages.DefaultVanityFrameSprite;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!framesLoaded)
        {
            // Unity runs OnEnable before Start on first activation, so _activeSeason may still be
            // null here; GetFrames waits for it.
            MonoBehaviourExtensions.StartOrRestartCoroutine(this, ref getFrameCor, GetFrames());
        }
    }
    
    #region Public Properties
    public Sprite ChampionFrame
    {
        get { return _championFrame; }
    }

    #endregion

    public IEnumerator GetFrames()
    {
        var vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        // Each loop yields one frame at a time until its condition holds.
        while (!vanItemManager.HasFinishedLoadingItems)
            yield return null;

        //wait for active season to show
        while (_activeSeason == null)
            yield return null;

        //top rank frame
        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(_activeSeason.Season.TopRankFrameCommodityKey, delegate (Sprite sprite)
        {
            _championFrame = sprite;
            RaisePropertyChanged("ChampionFrame", ChampionFrame);
        });

        framesLoaded = true;
    }

    public string CountdownText
    {
        get
        {
            if (_activeSeason != null && _activeSeason.Season != null)
            {
                // Time left is the season end minus the approximate server time, turned into
                // readable text by FriendlyText.
                var countdown = _activeSeason.Season.EndDate - NetworkService.ApproximateServerTime;
                return string.Format(LocalizationManager.GetString("RankedPlaySeasonEnds", "Season Ends: {0}", "Countdown timer shown on ranked play leaderboard prize cell prefab."), countdown.FriendlyText());
            }

            return string.Empty;
        }
    }

    public void GetActiveSeason(string propertyName)
    {
        // Other property names from the manager are ignored; on a season update every bound
        // property is refreshed.
        if (propertyName == "SeasonsUpdated")
        {
            _activeSeason = _rankedPlayManager.ActiveSeason;
            RaisePropertyChanged(null,null);
        }
    }
}
