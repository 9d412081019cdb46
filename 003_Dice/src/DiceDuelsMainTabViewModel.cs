/*
 * Backs the Dice Duels main tab, which shows the player's name, picture and vanity frame, ranked
 * wins, average score, rank icons, play button text, a free-duel countdown and the newest ranked
 * games. Start registers this instance, caches the ranked-play and games managers, and subscribes
 * to their change events. OnEnable asks for fresh seasons and starts the Setup coroutine, which
 * loads the profile images once services are ready. Most values are computed on read from the
 * cached active season and pushed to the view through RaisePropertyChanged. The free-duel
 * countdown runs by NextFreeTitle starting UpdateNextFreeTime, which re-reads NextFreeTitle in
 * turn.
 */
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// This ViewModel manages the tab that shows a players profile picture, name, rank, and recent games.
/// </summary>
public class DiceDuelsMainTabViewModel : ViewModel 
{
    RankedPlayManager _rankedPlayManager;
    StaticImages _staticImages;
    RankedPlaySeasonModel _activeSeason;
    UserService _userService;
    Sprite _playerProfilePicture;
    Sprite _playerProfileFrame;
    GamesManager _gamesManager;
    /// <summary>
    /// The maximum number of recent games to be shown on this tab at a time.
    /// </summary>
    int _maxRecentGames = 20;
    /// <summary>
    /// -1 means the value has not been read from the active season yet; NextFreeTitle loads it on
    /// its next read, and RankedPlayUpdate sets it back to -1 whenever seasons change.
    /// </summary>
    int _nextFreeTimeRemaining = -1;   // seconds until next ranked game will be free
    /// <summary>
    /// Holds the running countdown coroutine so that NextFreeTitle can stop it before starting a
    /// new one.
    /// </summary>
    Coroutine _nextFreeCountdown;
    
    protected override void Start()
    {
        // Registered so that other code can get this instance through CommonServiceFactory.
        CommonServiceFactory.Register<DiceDuelsMainTabViewModel>(this);

        _staticImages = CommonServiceFactory.GetService<StaticImages>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _rankedPlayManager.OnPropertyChanged += RankedPlayUpdate;

        _gamesManager = CommonServiceFactory.GetService<GamesManager>();
        // Any change on the games manager refreshes the ranked games list, whatever property name
        // it carries.
        _gamesManager.OnPropertyChanged += delegate(string propertyName) {
            RaisePropertyChanged("RankedGames", RankedGames);
        };

        // Runs the season handler once directly, so the tab shows the current season without
        // waiting for the manager's next event.
        RankedPlayUpdate("SeasonsUpdated");
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(Setup());

        // Unity calls OnEnable before Start on the first enable, so the managers can still be null
        // here; the checks skip the refresh then and leave the first load to Start.
        if (_rankedPlayManager != null)
        {
            // A resulting "SeasonsUpdated" change reaches RankedPlayUpdate through the
            // subscription made in Start.
            _rankedPlayManager.UpdateSeasons(false);
        }
        
        if (_gamesManager != null)
        {
            RaisePropertyChanged("RankedGames", RankedGames);
        }
    }

    /// <summary>
    /// This coroutine setups up player specific info including Name, Profile Picture, and Profile Frame.
    /// These can't be guaranteed to be loaded at the time the view is opened, so we have to check for !null and subscribe to their data.
    /// </summary>
    private IEnumerator Setup()
    {
        _userService = CommonServiceFactory.GetService<UserService>();
        // The user's id and picture are read right after this, so the coroutine waits until
        // services are initialised and authentication reports ready to play.
        yield return new WaitWhile(()=> AppConfig.IsTorneVikServicesInitialized == false || CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay == false );
        // The default picture and frame are shown first, so the view has images while the real
        // ones load.
        _playerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_userService.User.Id);
        _playerProfileFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("ProfileImage", ProfileImage);
        RaisePropertyChanged("Frame", Frame);

        // A download is only requested when a large picture URL exists; its callback swaps in the
        // downloaded sprite and raises the change again.
        if (_userService.User != null && _userService.User.UserPicture.Large != null)
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_userService.User.UserPicture.Large, true, delegate(Sprite texture)
            {
                _playerProfilePicture = texture;
                RaisePropertyChanged("ProfileImage", ProfileImage);
            });
        }

        VanityItemManager vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        var vanReady = vanItemManager.HasSetEquippedVanityItems;
        // Polls once per frame until the equipped vanity items are set, because the frame key is
        // read from them.
        while (vanReady == false)
        {
            vanReady = vanItemManager.HasSetEquippedVanityItems;
            yield return null;
        }

        // Looks up the equipped key in the "VanityFrames" domain and loads that frame's sprite,
        // which replaces the default frame.
        StartCoroutine(vanItemManager.GetEquippedCommodityKeyFromDomain("VanityFrames", delegate(string key)
        {
            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(key, delegate (Sprite texture)
            {
                _playerProfileFrame = texture;
                RaisePropertyChanged("Frame", Frame);
            });
        }));
    }
    
    /// <summary>
    /// For "SeasonsUpdated" it re-caches the active season, clears the free-duel countdown and
    /// raises a change with a null name instead of one per property. For "QueuedTierUp" it
    /// refreshes only the three rank properties. Any other name is ignored.
    /// </summary>
    public void RankedPlayUpdate(string propertyName)
    {
        if (propertyName == "SeasonsUpdated")
        {
            _activeSeason = _rankedPlayManager.ActiveSeason;
            _nextFreeTimeRemaining = -1;

            RaisePropertyChanged(null, null);
        }
        else if (propertyName == "QueuedTierUp")
        {
            RaisePropertyChanged("RankIcon", RankIcon);
            RaisePropertyChanged("NextRankIcon", NextRankIcon);
            RaisePropertyChanged("GamesToNextRank", GamesToNextRank);
        }
    }

    
    public float GamesToNextRank
    {
        get
        {
            if(_rankedPlayManager == null) { return 0f; }
            return _rankedPlayManager.GamesToNextRank;
        }
        // The setter discards assignments, so the value always comes from the manager, or is 0
        // when there is no manager.
        set { }
    }

    public string PlayerName
    {
        get
        {
            UserService s = CommonServiceFactory.GetService<UserService>();
            if (s != null && s.User != null) { return s.User.Name; }
            else { return string.Empty; }
        }
    }

    public string RankedWins
    {
        get 
        {
            if (_activeSeason != null)
            {
                // "{0:n0}" adds group separators and drops decimals; for example 12345 becomes
                // "12,345" in an English culture.
                return string.Format("{0:n0}", _activeSeason.Player.Rank.Wins);
            }
            else
            {
                return "0";
            }
        }
    }
    public string AverageScore
    {
        get
        {
            if (_activeSeason != null)
            {
                return string.Format("{0:n0}", _activeSeason.Player.AverageScore);
            }
            else
            {
                return "0";
            }
        }
    }

    public Sprite ProfileImage { get { return  _playerProfilePicture; } }
    public Sprite Frame { get { return _playerProfileFrame; } }

    public Sprite RankIcon {
        get {

            if (_activeSeason != null && _staticImages != null)
            {
                // Only a two-element result of tier and level picks a season icon; any other
                // length falls through to the default icon.
                var rankIndexes = _rankedPlayManager.GetTierAndLevel(_activeSeason);
                if (rankIndexes.Length == 2)
                {
                    return _staticImages.GetSeasonIconSprite(rankIndexes[0], rankIndexes[1]);
                }
            }
            
            return CommonServiceFactory.GetService<StaticImages>().DefaultRankIconSprite;
        }
    }

    public Sprite NextRankIcon
    {
        get
        {
            Sprite rank = _rankedPlayManager.GetNextRankImage();
            return rank != null ? rank : CommonServiceFactory.GetService<StaticImages>().DefaultRankIconSprite;
        }
    }

    public void CreateRankedGameButtonPressed()
    {
        _rankedPlayManager.CreateRankedGame(StartContext.DiceDuelsCarousel);
    }
    
    public string PlayText
    {
        get 
        {
            // Until the manager knows the current tier, the button shows the fixed text "Please
            // wait".
            if (_rankedPlayManager != null && _rankedPlayManager.GetCurrentTier() != null)
            {
                if(_activeSeason.Player.HasFreeAnte == false)
                {
                    CommodityAndQuantityModel anteCost = _rankedPlayManager.GetCurrentTier().AnteCost;
                    string amt = string.Empty;
                    // For example, a quantity of 50 gives " 50 " followed by the commodity's
                    // sprite text, which is placed into "Play Ranked -{0}".
                    amt += " " + anteCost.Quantity + " ";
                    amt += CommodityStringHelper.GetSprite(anteCost.CommodityKey);

                    return string.Format(LocalizationManager.GetString("DiceDuelsPlay", "Play Ranked -{0}", "Text shown on the play button in the DiceDuelsMenu"), amt);
                }
                else
                {
                    return LocalizationManager.GetString("DiceDuelsPlayFree", "Play Ranked - FREE", "Text shown on the play button in the DiceDuelsMenu when the player has free entry");
                }
            }
            else
            {
                return "Please wait";
            }
        }
    }
    
    public IEnumerable<GameInfoDto> RankedGames  {
        get
        {
            // Only ranked games are kept, ordered with the most recent move first.
            var games = _gamesManager.GameSummaries.Where(game => game.IsRanked == true).OrderByDescending(game => game.LastMoveDate);
            // Keeps at most the _maxRecentGames (20) newest games.
            if (games.Count() > _maxRecentGames)
            {
                return games.Take(_maxRecentGames);
            }
            else
            {
                return games;
            }
        }
    }

    public bool HasFreeDuel
    {
        get
        {
            // True when there is no season, when the countdown is not positive (this includes the
            // unread -1), or when a free ante is already held. False only while a positive
            // countdown runs without a free ante.
            if(_activeSeason == null || _nextFreeTimeRemaining <= 0 || _activeSeason.Player.HasFreeAnte == true)
            {
                return true;
            }
            return false;
        }
    }

    public string NextFreeTitle
    {
        get
        {
            
            if (_nextFreeTimeRemaining == -1 && _activeSeason != null && _activeSeason.Player != null)
            {
                // The first read after a reset loads the seconds from the season, clamped at zero,
                // and re-raises HasFreeDuel because that property depends on this count.
                _nextFreeTimeRemaining = Mathf.Max(0, _activeSeason.Player.RemainingSecondsBeforeNextFreeAnte);
                RaisePropertyChanged("HasFreeDuel", HasFreeDuel);
            }

            var t = new TimeSpan(0, 0, _nextFreeTimeRemaining);
            string text = string.Empty;
            if (_nextFreeTimeRemaining > 0)
            {
                // Above one hour it shows days, hours and minutes and refreshes every 60 s. For
                // example, 90061 s is 1d 1h 1m 1s and shows "01d 01h 01m". Zero parts are left
                // out.
                if (_nextFreeTimeRemaining > 3600)
                {
                    text += t.Days > 0 ? t.Days.ToString("00") + "d " : string.Empty;
                    text += t.Hours > 0 ? t.Hours.ToString("00") + "h " : string.Empty;
                    text += t.Minutes > 0 ? t.Minutes.ToString("00") + "m" : string.Empty;

                    // Each read of this property replaces the running countdown coroutine. Reading it again from
                    // the refresh raises a new property change, which keeps the countdown going.
                    if(isActiveAndEnabled) { if (_nextFreeCountdown != null) { StopCoroutine(_nextFreeCountdown); } _nextFreeCountdown = StartCoroutine(UpdateNextFreeTime(60f)); }
                }
                else
                {
                    // At one hour or less it shows minutes and seconds and refreshes every second;
                    // 125 s shows "02m 05s". At zero the text is empty and no coroutine is
                    // started, so the countdown stops.
                    text += t.Minutes > 0 ? t.Minutes.ToString("00") + "m " : string.Empty;
                    text += t.Seconds > 0 ? t.Seconds.ToString("00") + "s" : string.Empty;
                    if (isActiveAndEnabled) { if (_nextFreeCountdown != null) { StopCoroutine(_nextFreeCountdown); } _nextFreeCountdown = StartCoroutine(UpdateNextFreeTime(1f)); }
                } 
            }

            return string.Format(LocalizationManager.GetString("NextFreeTitle", "Next FREE Dice Duel in: {0}", "Title text displayed for the dice duels next free duel header"), text);
        }
    }

    /// <summary>
    /// After the delay it subtracts the whole seconds of that delay and re-raises NextFreeTitle,
    /// whose read starts the next step. A 60 s step can take the count below zero, which
    /// HasFreeDuel also treats as free.
    /// </summary>
    public IEnumerator UpdateNextFreeTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (_nextFreeTimeRemaining > 0 && isActiveAndEnabled)
        {
            _nextFreeTimeRemaining -= (int)delay;
            RaisePropertyChanged("NextFreeTitle", NextFreeTitle);
        }
    }
}
