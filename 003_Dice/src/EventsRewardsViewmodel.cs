/*
 * Backs the events-and-rewards screen. It shows marquees, community and regular events, featured
 * dice, daily achievements, towers, tournaments, fast-play tiers and unclaimed rewards, and
 * switches between an Events tab and a Rewards tab. Awake fetches each manager from the service
 * factory and subscribes to its change notifications, turning each manager-level change into
 * notifications for the bindable properties that read it. Those properties hold no copies and read
 * the managers on every access. OnLoaded registers the instance and handles the deep link that
 * opens the lobby, and the transition callbacks keep the banner-ad flag in step with screen
 * visibility.
 */
using RentaFen;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#region

using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;

using Stores;

#endregion

public class EventsRewardsViewmodel : ViewModel
{
    private EventManager _eventManager;

    private CommunityEventManager _communityEventManager;

    private VanityItemManager _vanityItemManager;

	/// <summary>
	/// The attribute names the same two properties that the Awards handler in Awake raises when the
	/// manager's award list changes.
	/// </summary>
	[RaisesPropertyChanged("HasAchievement", "DailyAchievement")]
	private AwardsManager _awardsManager;

	private TowersManager _towersManager;

    private TournamentManager _tournamentManager;

    private FastPlayManager _fastPlayManager;

    private GamesManager _gamesManager;

    /// <summary>
    /// Paired with the SeasonsUpdated handler in Awake, which raises HasActiveSeason.
    /// </summary>
    [RaisesPropertyChanged("HasActiveSeason")]
    private RankedPlayManager _rankedManager;

	/// <summary>
	/// MenuState casts this enum to and from int and clamps between its two members, so Events is 0
	/// and Rewards is 1, and their order bounds the allowed range.
	/// </summary>
	public enum EventViewState
	{
		Events,
		Rewards
	}

	private EventViewState _menuState;

	public EventsRewardsViewmodel()
    {
    }

	/// <summary>
	/// Most properties below dereference the managers assigned here, so they need this to have run
	/// first. Each handler maps one manager property name to the dependent view-model properties,
	/// so a new bindable property that reads a manager also needs its name raised in the matching
	/// handler.
	/// </summary>
	private void Awake()
    {
        _menuState = EventViewState.Events;

        _communityEventManager = CommonServiceFactory.GetService<CommunityEventManager>();
        _communityEventManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "CommunityEvents")
            {
                RaisePropertyChanged("CommunityEvent", CommunityEvent);
            }
        };

        _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        _vanityItemManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "FeaturedDice")
            {
                RaisePropertyChanged("HasDice", HasDice);
                RaisePropertyChanged("FeaturedDice", FeaturedDice);
            }
        };

		_awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        _awardsManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Awards")
            {
                RaisePropertyChanged("HasAchievement", HasAchievement);
                RaisePropertyChanged("DailyAchievement", DailyAchievement);
            }
        };

        _tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
        _tournamentManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Tournaments")
            {
                RaisePropertyChanged("HasTournaments", HasTournaments);
                RaisePropertyChanged("Tournaments", Tournaments);
                RaisePropertyChanged("EnteredTournaments", EnteredTournaments);
            }
        };

		_towersManager = CommonServiceFactory.GetService<TowersManager>();
		_towersManager.OnPropertyChanged += (propertyName) => 
		{
			if (propertyName == "Towers")
			{
				RaisePropertyChanged("HasDMS", HasDMS);
				RaisePropertyChanged("ActiveDMS", ActiveDMS);
			}
		};

        _eventManager = CommonServiceFactory.GetService<EventManager>();
        _eventManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Events")
            {
                RaisePropertyChanged("HasEvents", HasEvents);
                RaisePropertyChanged("ActiveEvents", ActiveEvents);
            }

            if (propertyName == "Marquees")
            {
                RaisePropertyChanged("HasMarquees", HasMarquees);
                RaisePropertyChanged("Marquees", Marquees);
            }

            // On a rewards change the tournament-lobby count is recalculated first, so
            // HasUnclaimedTournamentLobbyRewards is raised from the new list before the Rewards
            // properties themselves.
            if (propertyName == "Rewards")
            {
                CalcTournamentRewards();
                RaisePropertyChanged("Rewards", Rewards);
                RaisePropertyChanged("HasRewards", HasRewards);
                RaisePropertyChanged("NoRewards", NoRewards);
                RaisePropertyChanged("UnclaimedRewardsCount", UnclaimedRewardsCount);
            }
        };

        _fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();
        _fastPlayManager.OnPropertyChanged += (propertyName) =>
        {
            // Both fast-play lists feed this set: the tiers feed HasTournaments and FastPlay, and
            // the recent entries feed the history, active and completed entry properties. For that
            // reason either name refreshes the whole group.
            if (propertyName == "FastPlayTiers" || propertyName == "RecentEntries")
            {
                RaisePropertyChanged("HasTournamentHistory", HasTournamentHistory);
                RaisePropertyChanged("HasActiveTournament", HasActiveTournament);
                RaisePropertyChanged("NoRewards", NoRewards);
                RaisePropertyChanged("HasTournaments", HasTournaments);
                RaisePropertyChanged("FastPlay", FastPlay);
                RaisePropertyChanged("CompletedTournaments", CompletedTournaments);
                RaisePropertyChanged("EnteredFastPlays", EnteredFastPlays);
            }
        };

        _gamesManager = CommonServiceFactory.GetService<GamesManager>();
        _gamesManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Games")
            {
                RaisePropertyChanged("HasActiveTournament", HasActiveTournament);
                RaisePropertyChanged("NoRewards", NoRewards);
                RaisePropertyChanged("EnteredTournaments", EnteredTournaments);
            }
        };

        _rankedManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _rankedManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "SeasonsUpdated")
            {
                RaisePropertyChanged("HasActiveSeason", HasActiveSeason);
            }
        };

        // Ad availability can change while the screen is up, so the banner flag is re-evaluated on
        // each such domain event.
        DomainEvents.RegisterDomainEventHandler<AdsAvailabilityChangedEvent>(evt =>
        {
            RaisePropertyChanged("ShowBannerAds", ShowBannerAds);
        });
    }

	/// <summary>
	/// Called once a segue finishes. It clears the transition flag set by the WillTransition
	/// callbacks so banners may show again, runs the first-time-user check only when this component
	/// is active and enabled, and always returns to the Events tab.
	/// </summary>
	public override void HandleSegueComplete()
    {
    	base.HandleSegueComplete();

    	_isTransitioning = false;
    	RaisePropertyChanged("ShowBannerAds", ShowBannerAds);

        if (isActiveAndEnabled)
        {
            CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.Active);
        }

        OpenEventsMenu();
    }

	public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        
        // Banners stay hidden for the whole transition; the flag remains set until
        // HandleSegueComplete.
        _isTransitioning = true;
        RaisePropertyChanged("ShowBannerAds", ShowBannerAds);
    }

	public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        
        _isTransitioning = true;
        RaisePropertyChanged("ShowBannerAds", ShowBannerAds);
    }

	public void OpenEventsMenu()
    {
        MenuState = (int)EventViewState.Events;
    }

	/// <summary>
	/// The rewards refresh is requested before the tab switch; updated lists reach the bindings
	/// only through the Rewards change handler in Awake.
	/// </summary>
	public void OpenRewardsMenu()
    {
        _eventManager.UpdateRewards(null);
        MenuState = (int)EventViewState.Rewards;
    }

	/// <summary>
	/// Raises the view trigger first, then pushes the tournament lobby with the event-lobby context
	/// only if that view model is registered; otherwise nothing is pushed.
	/// </summary>
	public void ShowTournamentLobby()
    {
        RaiseTrigger("ShowTournamentLobby");

        var view = CommonServiceFactory.GetService<TournamentLobbyViewModel>();
        if (view != null)
        {
            view.Context = TournamentLobbyViewModel.ShowContext.EventLobby;
            CommonServiceFactory.GetService<RootViewStack>().Push(view, false, true);
        }
    }

	public void ShowDmsLobby()
	{
		RaiseTrigger("ShowDmsLobby");

		// Unlike the tournament lobby, the towers lobby push waits until the EventsDMSViewmodel
		// service is available and then pushes it.
		ServiceUtility.WaitForService<EventsDMSViewmodel>(delegate(EventsDMSViewmodel dmsLobby)
		{
			CommonServiceFactory.GetService<RootViewStack>().Push(dmsLobby, false, true);
		});
	}

	/// <summary>
	/// True only when the ads manager wants banners, no transition is in progress and the view is
	/// visible. For example, after OnWillTransitionOut it is false even if ads are enabled.
	/// </summary>
	public bool ShowBannerAds
    {
        get
        {
            var show = false;

            if (CommonServiceFactory.GetService<AdsManager>().ShouldShowBannerAds)
            {
                show = !_isTransitioning && IsVisible;
            }

            return show;
        }
    }

	public int MenuState
	{
		get { return (int)_menuState; }
		set
		{
            // Out-of-range ints are clamped, not rejected: 5 becomes Rewards and -1 becomes
            // Events. Every set raises both MenuState and IsEventsTab, even when the value did not
            // change.
            _menuState = (EventViewState)Mathf.Clamp(value, (int)EventViewState.Events, (int)EventViewState.Rewards);

            RaisePropertyChanged("MenuState", MenuState);
            RaisePropertyChanged("IsEventsTab", IsEventsTab);
        }
    }

	public bool IsEventsTab
    {
        get { return _menuState == EventViewState.Events; }
    }

	/// <summary>
	/// Registers this instance as a service and as the Views events screen, then listens for deep
	/// links. A link whose host is "game" and whose path matches the event-lobby open path,
	/// ignoring case, pushes this screen onto the root stack.
	/// </summary>
	public virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().EventsRewardsView = this;

        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt => 
        {
            if (evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/eventLobby/open", StringComparison.InvariantCultureIgnoreCase))
            {
                CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
            }
        });
    }

	#region events
    private int _tournamentRewardCount;
    private bool _isTransitioning;
    /// <summary>
    /// Filled as a side effect of reading HasDice; FeaturedDice reads HasDice first so this value
    /// is current.
    /// </summary>
    private VanityItem _featuredDiceStoreDto;

    public bool HasMarquees { get { return _eventManager.HasMarquees; } }
    public IEnumerable<MarqueeModel> Marquees { get { return _eventManager.Marquees; } }
    /// <summary>
    /// True when either community events or regular events exist.
    /// </summary>
    public bool HasEvents { get { return _communityEventManager.HasCommunityEvents || _eventManager.HasEvents; } }
    public IEnumerable<CommunityEventModel> CommunityEvent { get { return _communityEventManager.CommunityEvents; } }
    /// <summary>
    /// Events flagged HideFromEventLobby are left out of the lobby list.
    /// </summary>
    public IEnumerable<EventModel> ActiveEvents { get { return _eventManager.Events.Where(x => !x.HideFromEventLobby); } }
    public bool HasDice
    {
        get
        {
            // Reads the vanity dice storefront SKUs and wraps each as a StorefrontVanityDie. It
            // keeps featured, valid items whose commodity key is one of the two classic dice or
            // frame keys or has a downloadable content manifest entry. The first such item becomes
            // the cached featured die, and an empty result clears the cache.
            var items = CommonServiceFactory.GetService<StorefrontsManager>().GetSkusForStorefront("VanityDiceStore").Select(item => new StorefrontVanityDie(item)).Where(item => { return item.IsFeaturedItem && item.Valid && (item.CommodityKey == VanityItemManager.ClassicVanityDiceCommodityKey || item.CommodityKey == VanityItemManager.ClassicVanityFrameCommodityKey || CommonServiceFactory.GetService<Dice.Client.Modules.DownloadableContent.DownloadableContentManager>().HasContentManifestItem(item.CommodityKey)); }).Cast<VanityItem>().ToList();
            var hasDice = items.Count() > 0;

            if (!hasDice)
            {
                _featuredDiceStoreDto = null;
            }
            else
            {
                _featuredDiceStoreDto = items.First();
            }

            return hasDice;
        }
    }

    /// <summary>
    /// Yields exactly one element: the cached die when HasDice finds one, otherwise a single null,
    /// so a bound list always has one cell.
    /// </summary>
    public IEnumerable<VanityItem> FeaturedDice
    {
        get
        {
            if (HasDice && (_featuredDiceStoreDto != null))
                yield return _featuredDiceStoreDto;
            else
                yield return null;
        }
    }

    public bool HasAchievement { get { return _awardsManager.DailyAwards.NullSafeCount() > 0; } }
    public IEnumerable<AchievementWithProgress> DailyAchievement { get { return _awardsManager.DailyAwards; } }
	public bool HasDMS { get { return _towersManager.Towers.NullSafeCount() > 0; } }
	public IEnumerable<TowerInfoModel> ActiveDMS { get { return _towersManager.Towers; } }
	/// <summary>
	/// Tournaments count as present when there are active tournaments or any fast-play tiers, so
	/// the section can show with only fast play.
	/// </summary>
	public bool HasTournaments { get { return _tournamentManager.ActiveTournaments.NullSafeCount() > 0 || _fastPlayManager.FastPlayTiers.NullSafeCount() > 0; } }

    public IEnumerable<ClientTournamentDto> Tournaments
    {
        // Only enterable active tournaments are listed.
        get { return _tournamentManager.ActiveTournaments.NullSafeEnumerable().Where(x => x.IsEnterable); }
    }

    public IEnumerable<SitAndGoTierModel> FastPlay { get { return _fastPlayManager.FastPlayTiers; } }

    public virtual bool HasRewards { get { return _eventManager.HasUnclaimedRewards; } }
    public IEnumerable<RewardInboxEntryModel> Rewards { get { return _eventManager.UnclaimedRewards; } }

    public bool HasActiveTournament
    {
        // True when a finished game belongs to a tournament or a fast-play entry is still Active.
        get { return _gamesManager.GameSummaries.Any(x => x.TournamentId != null && x.IsGameOver) || _fastPlayManager.RecentEntries.Any(x => x.Status == SitAndGoStatus.Active);}
    }

    /// <summary>
    /// Walks game summaries lazily. A summary is yielded only when it has a tournament id, its game
    /// is over, the manager knows its tournament DTO, and the tournament's end is still after
    /// approximate server time. For example, a finished tournament game whose tournament ended an
    /// hour ago is skipped.
    /// </summary>
    public IEnumerable<ClientTournamentDto> EnteredTournaments
    {
        get
        {
            foreach (var tournament in _gamesManager.GameSummaries)
            {
                if (tournament.TournamentId != null && tournament.IsGameOver)
                {
                    var t = _tournamentManager.GetDto(tournament.TournamentId);
                    if (t != null)
                    {
                        if (t.TournamentMetadata.End > NetworkService.ApproximateServerTime)
                        {
                            yield return t;
                        }
                    }
                }
            }
        }
    }

    public IEnumerable<SitAndGoPlayerModel> EnteredFastPlays
    {
        get { return _fastPlayManager.RecentEntries.Where(x => x.Status == SitAndGoStatus.Active);}
    }

    public bool HasTournamentHistory
    {
        get { return _fastPlayManager.RecentEntries.NullSafeCount() > 0; }
    }

    public IEnumerable<SitAndGoPlayerModel> CompletedTournaments
    {
        get { return _fastPlayManager.RecentEntries.Where(x => x.Status == SitAndGoStatus.Finished); }
    }

    public bool HasUnclaimedTournamentLobbyRewards { get { return _tournamentRewardCount > 0; } }
    /// <summary>
    /// Reads the manager's own count and returns 0 if the manager is not yet assigned, unlike
    /// UnclaimedTournamentRewardsCount, which is counted locally.
    /// </summary>
    public int UnclaimedRewardsCount { get { return _eventManager != null ? _eventManager.UnclaimedTournamentLobbyRewardCount : 0; } }

    /// <summary>
    /// Recounts from zero over the unclaimed rewards, counting only tournament awards, fast-play
    /// rewards and participation, and daily and regular achievement rewards. For example, two
    /// tournament awards plus one item of another type give 2. It then raises the two count-based
    /// properties; the Rewards handler in Awake calls it.
    /// </summary>
    public void CalcTournamentRewards()
    {
        _tournamentRewardCount = 0;
        foreach (var reward in _eventManager.UnclaimedRewards)
        {
            if (reward.ItemType == RewardInboxItemType.TournamentAward || reward.ItemType == RewardInboxItemType.FastPlayReward || reward.ItemType == RewardInboxItemType.FastPlayParticipation || reward.ItemType == RewardInboxItemType.DailyAchievementReward || reward.ItemType == RewardInboxItemType.AchievementReward)
            {
                _tournamentRewardCount++;
            }
        }

        RaisePropertyChanged("HasUnclaimedTournamentLobbyRewards", HasUnclaimedTournamentLobbyRewards);
        RaisePropertyChanged("UnclaimedTournamentRewardsCount", UnclaimedTournamentRewardsCount);
    }

    public int UnclaimedTournamentRewardsCount { get { return _tournamentRewardCount; } }
    public bool HasActiveSeason
    {
        // Null-checked, so it reads false before Awake assigns the manager.
        get { return _rankedManager != null && _rankedManager.ActiveSeason != null; }
    }
    #endregion events

    // Don't show if we don't have rewards to show
    public bool NoRewards { get { return !HasRewards; } }
}
