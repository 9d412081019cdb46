/*
 * Keeps the current DMS season fetched from the server and announces each fetch through the
 * Seasons property notification. Start registers the manager as a service, waits until services
 * are initialized and authentication is ready, then forces a first fetch. Later callers use
 * UpdateSeasons, which throttles unforced requests to one per 30 minutes of server time. A
 * successful response stores the first active season and loads its tracked commodity texture into
 * the sprite sheet.
 */
using Dice.Client;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Dice.Client.Modules;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Economy;
using TorneVik.Dice.Common;

[RegisteredSingleton]
public class DMSSeasonManager : PropertyNotifyingMonoBehaviour
{
    public static readonly string SeasonProperty = "Seasons";
    /// <summary>
    /// Minutes between unforced refreshes, compared against approximate server time.
    /// </summary>
    private const long UpdateTimer = 30;
    
    public bool isUpdating{ get { return _isUpdating; }}
    private bool _isUpdating;

    private DateTime _lastUpdated;

    public DmsSeasonDto ActiveSeason { get { return _activeSeason; } }
    private DmsSeasonDto _activeSeason;

    public bool HasOpenedSeasonLeaderboardMenu { get; set; }
    public bool HasOpenedRankedPlayLeaderboardMenu { get; set; }

    public bool FinishedRetrievingSeasons{
        get{ return _finishedRetrievingSeasons; }
    }

    private bool _finishedRetrievingSeasons;

    IEnumerator Start()
    {
        CommonServiceFactory.Register(this);
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();

        //wait until all services are intialized 
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

        UpdateSeasons(true);

        yield return null;
    }
		
    public void UpdateSeasons(bool force)
	{
        // Since && binds tighter than ||, _isUpdating only blocks the timed refresh; a null season
        // or force still sends a request. Example: last update at 10:00, a call at 10:31 refreshes
        // because 31 > 30, but a call at 10:30 does not.
        if(ActiveSeason == null || force || (NetworkService.ApproximateServerTime - _lastUpdated).TotalMinutes > UpdateTimer && !_isUpdating){
            // Set before the request is sent, so the 30-minute window counts from the request, not
            // from the reply.
            _lastUpdated = NetworkService.ApproximateServerTime;

            _isUpdating = true;
            var request = CommonServiceFactory
                .GetService<DiceNetworkRequestFactory>()
                .GetDMSSeasons((response) =>
            {
                if (response.Error == null && response.Data != null && !response.Data.ActiveSeasons.IsNullOrEmpty())
                {
                    // Only the first listed season is used; on an error or empty data the previous
                    // season stays in place.
                    _activeSeason = response.Data.ActiveSeasons.First();
                    StartCoroutine(
                        CommonServiceFactory.GetService<CommodityAssetManager>()
                            .GetCommunityEventCurrency(
                                _activeSeason.Season.TrackedCommodityKey,
                                textures =>
                                {
                                    if (textures == null || textures.Length <= 0)
                                    {
                                        return;
                                    }
                                    // Only the last texture is added to the sprite sheet, under
                                    // the tracked commodity key.
                                    CommonServiceFactory.GetService<CommoditySpritesheetBuilder>()
                                        .AddSprite(textures[textures.Length - 1], _activeSeason.Season.TrackedCommodityKey);
                                }));
                    }
                
                // Raised, and the flag cleared, on every response, including failed ones.
                RaisePropertyChanged(SeasonProperty);
                _isUpdating = false;
            });
            NetworkService.QueueNetworkRequest(request);
        }
	}
}
