/*
 * Drives the stats screen's level panel: player name, XP, progress toward the next level, the rank
 * badge, and buttons for the leaderboard and achievements. Each enable starts a coroutine that
 * waits until services are initialized and the player is ready, then until vanity items finish
 * loading, then until the awards manager has user progress. After that it refreshes all bindings
 * once. Before then, most properties fall back to 0, empty text or the level 1 badge.
 */
using System.Collections;
using Dice.Client;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class StatsXPLevelViewModel : ViewModel
{
	#region private members

	private UserService _userService;
	private UserAchievementsV4Dto _userProgress;
	private AwardsManager _awardsManager;

	#endregion

	#region Getters

	/// <summary>
	/// Depends only on the awards manager's own flag, not on whether the setup coroutine has
	/// finished.
	/// </summary>
	public bool		IsLoaded				{ get { return _awardsManager != null && _awardsManager.AwardsPopulated; } }

	#endregion

	#region Lifecycle

	protected override void OnEnable()
	{
		base.OnEnable();

		StartCoroutine(Setup());
	}

	private IEnumerator Setup()
	{
		_userService = CommonServiceFactory.GetService<UserService>();

		var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		// WaitWhile checks the condition again on every frame until both services are ready.
		yield return new WaitWhile(() => { return !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay; });

		var vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();
		bool isDone = vanItemManager.HasFinishedLoadingItems;

		while (!isDone)
		{
			isDone = vanItemManager.HasFinishedLoadingItems;
			yield return null;
		}

		_awardsManager = CommonServiceFactory.GetService<AwardsManager>();
		_userProgress = _awardsManager.UserProgress;
		// Polls once per frame until progress exists. Bindings are not refreshed before that
		// point.
		while (_userProgress == null)
		{
			yield return null;
			_userProgress = _awardsManager.UserProgress;
		}

		// Raised once. Later changes to progress or level do not refresh the view unless this
		// panel is enabled again.
		RaisePropertyChanged(null, null);
		while (!vanItemManager.HasSetEquippedVanityItems)
		{
			yield return null;
		}
	}

	#endregion

	#region Properties

	public string PlayerName
	{
		get { return _userService != null ? _userService.User.Name : string.Empty; }
	}

	/// <summary>
	/// Returns the same StarsInInventory value as the StarsInInventory property.
	/// </summary>
	public int TotalXPEarnedThisLevel
	{
		get { return _userProgress != null ? _userProgress.StarsInInventory : 0; }
	}

	public string PlayerInformation
	{
		// The format puts the player name in {0} and the XP number in {1}.
		get { return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("AchievementsPlayerInformation", "{0} | {1} XP", "Player name and current xp displayed on achievements view"), PlayerName, TotalXPEarnedThisLevel); }
	}

	public int TotalXPToNextLevel
	{
		get { return _awardsManager != null && _awardsManager.NextLevel != null ? _awardsManager.NextLevel.MetricQuantity : 0; }
	}

	public string XPToNextLevelInfo
	{
		get
		{
			// The level shown is the next one: at level 4 the text says "reach level 5".
			return _awardsManager != null ? string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("StatsViewXPToNextLevelInfo", "<color=#008000ff>{0} XP</color> <color=#0679A5FF>needed to reach level {1}</color>", "Text displayed in the stats view to indicate the players XP needed till the next level"), CurrentXPToNextLevel.ToString("n0"), _awardsManager.Level + 1) : string.Empty;
		}
	}

	public int CurrentXPToNextLevel
	{
		// Progress is truncated. With a quantity of 500 and progress of 320.7, this gives 500 -
		// 320 = 180.
		get { return _awardsManager != null && _awardsManager.NextLevel != null ? _awardsManager.NextLevel.MetricQuantity - (int)_awardsManager.NextLevel.MetricProgress : 0; }
	}

	public float ProgressPercentage
	{
		// Checking TotalXPToNextLevel against 0 also ensures NextLevel is not null. For example,
		// 320 / 500 gives 0.64. The setter ignores any value it is given.
		get { return _awardsManager != null && TotalXPToNextLevel != 0 ? (float)_awardsManager.NextLevel.MetricProgress / TotalXPToNextLevel : 0; }
		set { }
	}

	public int StarsInInventory
	{
		get { return _userProgress != null ? _userProgress.StarsInInventory : 0; }
	}

	public Sprite RankBadge
	{
		get
		{
			var staticImages = CommonServiceFactory.GetService<StaticImages>();
			// Uses the level 1 badge until setup has found the awards manager.
			return _awardsManager != null ? staticImages.LevelBadgeImageSprite(_awardsManager.Level) : staticImages.LevelBadgeImageSprite(1);
		}
	}

	#endregion

	#region Button Actions

	public void OpenLeaderboard()
	{
		RaiseTrigger("StatsButton");

		CommonServiceFactory.GetService<StatsManager>().HasOpenedLeaderboardsMenu = true;
		var statsLeaderboardView = CommonServiceFactory.GetService<Views>().StatsLeaderboardView;
		if (statsLeaderboardView != null)
		{
			var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
			// Removing the view first means a copy already in the stack is not left below the
			// newly pushed one.
			rootViewStack.Remove(statsLeaderboardView, false);
			rootViewStack.Push(statsLeaderboardView);
		}
	}

	public void OpenAchievements()
	{
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().AwardsView);
	}

	public UserAchievementsV4Dto UserProgress
	{
		// Replaces the cached progress until the next setup run reads it again from the awards
		// manager.
		set { _userProgress = value; }
	}

	public string PlayerXP
	{
		get
		{
			// Reads the manager directly, so it does not wait for setup. It returns null when
			// there is no progress yet.
			var awardsManager = CommonServiceFactory.GetService<AwardsManager>();
			UserAchievementsV4Dto userprogress = awardsManager.UserProgress;
			if (userprogress != null)
			{
				return userprogress.StarsInInventory.ToString("n0");
			}
			else
			{
				return null;
			}
		}
	}
	#endregion
}
