/*
 * Drives the Dice Duels leaderboard tab: community progress, how to reach the master tier, and the
 * champion and master vanity frames. Start caches services, subscribes GetActiveSeason to
 * RankedPlayManager changes and pulls the season at once. OnEnable starts the GetFrames coroutine
 * until a run has finished. The coroutine waits for vanity items and an active season, then
 * resolves the frame names and requests the frame sprites asynchronously. Two actions create a
 * ranked game or push the full leaderboard scene.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;
using System;
using System.Collections.Generic;

public class DiceDuelsLeaderboardTabViewModel : RentaFen.ViewModel
{
    private RankedPlayManager _rankedPlayManager;
	private StaticImages _staticImages;
	private UserService _userService;
    /// <summary>
    /// Copied from RankedPlayManager only when a "SeasonsUpdated" change arrives. GetFrames waits
    /// until it is non-null.
    /// </summary>
    private RankedPlaySeasonModel _activeSeason;
	/// <summary>
	/// Becomes true only at the end of GetFrames. Until then, every enable starts the coroutine
	/// again.
	/// </summary>
	private bool framesLoaded;
	/// <summary>
	/// Holds the running GetFrames so StartOrRestartCoroutine can act on it when the tab is enabled
	/// again.
	/// </summary>
	private Coroutine getFrameCor;

	private string _duelMasterFrameName = string.Empty;
	private Sprite _duelMasterFrame;

	private string _duelChampionFrameName = string.Empty;
	private Sprite _championFrame;
	
	/// <summary>
	/// The sprite name for the master rank icon used in ReachMasterTier.
	/// </summary>
	private static readonly string DefaultMasterRankName = "RankMaster";

	protected override void Start()
    {   
		_staticImages = CommonServiceFactory.GetService<StaticImages>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        // Every manager property change reaches GetActiveSeason, which filters on the property
        // name.
        _rankedPlayManager.OnPropertyChanged += GetActiveSeason;
        GetActiveSeason("SeasonsUpdated");

        // These defaults stand until the load callbacks in GetFrames replace them.
        _duelMasterFrame = _staticImages.DefaultVanityFrameSprite;
        _championFrame = _staticImages.DefaultVanityFrameSprite;
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(!framesLoaded)
		{
			this.StartOrRestartCoroutine(ref getFrameCor, GetFrames());
		}
	}


	public string DuelMasterFrameName
	{
		get
		{
			return _duelMasterFrameName;
		}
	}
	
	public string DuelChampionFrameName
	{
		get
		{
			return _duelChampionFrameName;
		}
	}
	
	public IEnumerator GetFrames()
	{		
		VanityItemManager vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();

		// while you gather data finish waiting for needed pieces
		bool isVanityLoaded = vanItemManager.HasFinishedLoadingItems;
		// Polls once per frame until the vanity items report they are loaded.
		while(isVanityLoaded == false)
		{
			isVanityLoaded = vanItemManager.HasFinishedLoadingItems;
			yield return null;
		}

		// Waits for GetActiveSeason to supply a season. The champion and master lookups below
		// dereference it.
		while(_activeSeason == null)
		{
			yield return null; //null check season but since its in the same thread it should be ok
		}
		
		// grab Champ Frame Name
		VanityItem item = vanItemManager.GetVanityItem(VanityItemManager.VanityFrameDomain, _activeSeason.Season.TopRankFrameCommodityKey);
		
		// If the frame is not found, the champion frame name stays empty.
		if(item != null)
		{
			_duelChampionFrameName = item.VanityFramesMetadata.FrameName;
			RaisePropertyChanged("DuelChampionFrameName", DuelChampionFrameName);
		}

		// grab Champ Frame Image
		vanItemManager.LoadVanityFrameSpriteFromCommodityKey(_activeSeason.Season.TopRankFrameCommodityKey, delegate(Sprite texture) {	
			_championFrame = texture;
			RaisePropertyChanged("ChampionFrame", ChampionFrame);
		});



		// get the master frame
		//get master tier
		RankedPlayTierModel masterTier = _rankedPlayManager.GetMasterTier();
		string masterFrameKey = null;

		// find the frame
		foreach(CommodityAndQuantityModel reward in masterTier.TierThresholdReward.Rewards)
		{
			if(reward.CategoryKey == VanityItemManager.VanityFrameDomain)
			{
				masterFrameKey = reward.CommodityKey;
				//set the name
				item = vanItemManager.GetVanityItem(VanityItemManager.VanityFrameDomain, masterFrameKey);
				if(item != null)
				{
					_duelMasterFrameName = item.VanityFramesMetadata.FrameName;
				}
				
				// This is raised even when no item was found, in which case the name keeps its
				// previous value.
				RaisePropertyChanged("DuelMasterFrameName", DuelMasterFrameName);
				break;
			}
		}

		//Get master frame image
		if(masterFrameKey != null)
		{
			// async so it eventually updates on callback
			vanItemManager.LoadVanityFrameSpriteFromCommodityKey(masterFrameKey, delegate(Sprite texture) {	
				_duelMasterFrame = texture;
				RaisePropertyChanged("DuelMasterFrame", DuelMasterFrame);
			});
		}

		// This is set once both sprite loads are requested, not when they arrive, so a later
		// enable does not repeat them.
		framesLoaded = true;
	}
	
	public void CreateRankedGameButtonPressed()
    {
        _rankedPlayManager.CreateRankedGame(StartContext.RankedPlayLeaderboard);
    }

    public void GetActiveSeason(string propertyName)
    {
        // Any other property name is ignored.
        if (propertyName == "SeasonsUpdated")
        {
            _activeSeason = _rankedPlayManager.ActiveSeason;
            RaisePropertyChanged();
        }
    }
	
	public string RankedCommunityProgress
	{
		get {
            int gamesPlayed = 0;
            int mastersReached = 0;

            // With no season, both counts show as 0.
            if (_activeSeason != null)
            {
                gamesPlayed = _activeSeason.Community.TotalMatchesPlayed;
                mastersReached = _activeSeason.Community.NumMasters;
            }

            return string.Format(LocalizationManager.GetString("RankedCommunityProgress", "<b>{0}</b> Dice Duels played this month \n<b>{1}</b> Players have Reached Master Tier", "Top text displayed on Dice DuelsLeaderboard hub describing monthly games played and Players at Master level."), gamesPlayed, mastersReached);
		}
	}
	
	public void OpenRankedLeaderboard()
	{
		CommonServiceFactory.GetService<TournamentManager>().HasOpenedRankedPlayLeaderboardMenu = true;
		SceneLoader loader = CommonServiceFactory.GetService<SceneLoader>();
		loader.LoadSceneForViewModel<RankedPlayLeaderboardViewModel>(
			(rankedPlayLeaderboard) =>
			{
            	CommonServiceFactory.GetService<RootViewStack>().Push(rankedPlayLeaderboard, false);
			}
		);
	}
	
	public string ReachMasterTier
	{
		get {
			string masterFrame = string.Empty;
			// 3 is the streak shown when no season is known yet.
			int nextMaxWinStreak = 3;

			if(_activeSeason != null)
			{
				// For example, with 5 tiers where tier index 3 has 4 levels, the frame sprite name
				// is "Rank_3_3". The streak is read from the last level of tier index 4.
				int secondToLastTierIdx = _activeSeason.Season.Tiers.Length - 2;
                int secondToLastLevelIdx = _activeSeason.Season.Tiers[secondToLastTierIdx].Levels.Length - 1;
				
				int lastTierIdx = _activeSeason.Season.Tiers.Length - 1;
                int lastLevelIdx = _activeSeason.Season.Tiers[lastTierIdx].Levels.Length - 1;
				
				nextMaxWinStreak = _activeSeason.Season.Tiers[lastTierIdx].Levels[lastLevelIdx].ThresholdRewards.Threshold.WinStreak;
				
				masterFrame = String.Format("Rank_{0}_{1}", secondToLastTierIdx, secondToLastLevelIdx);
				
			}

			// The three values go into the template in order: the master rank icon, the streak,
			// then the second-to-last level's rank sprite.
			return string.Format(LocalizationManager.GetString("ReachMasterTier", "Reach <size=35>{0}</size> by winning {1} matches in a row while at <size=35>{2}</size>", "Text shown on the Dice Duels Leaderboard hub page about reaching Master tier."), CommodityStringHelper.GetSprite(DefaultMasterRankName), nextMaxWinStreak, CommodityStringHelper.GetSprite(masterFrame));
		}
	}
	
	public Sprite DuelMasterFrame
	{
		get
		{
			return _duelMasterFrame;
		}
	}
	
	public Sprite ChampionFrame
	{
		get
		{
			return _championFrame;
		}
	}
}
