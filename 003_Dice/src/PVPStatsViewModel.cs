/*
 * Builds the head-to-head statistics screen between the signed-in user and one opponent, and lets
 * the user start a PvP game from it. Setting OpponentDto or OpponentUserId fetches the stats for
 * the pair through _statsManager if the object is active in the hierarchy; otherwise the fetch
 * waits in _refreshStatsNextEnable until OnEnable. The callback stores the response in
 * _pvpStatsData, clears the loading flag and refreshes every bound property. Almost all getters
 * derive from _pvpStatsData and fall back to 0, an empty string or a 0.5 bar fill when no data
 * exists. Opponent images are loaded on each enable from the dto alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

/// <summary>
/// View model for PVPStatsView
/// Handles the logic and content to display player data, including wins, average score, high score, winning streaks and visuals
/// such as profile picture and vanity items for the player and his / her opponent.
/// </summary>
public class PVPStatsViewModel : PlayerStatsViewModel
{
	/// <summary>
	/// Latest head-to-head stats response. It stays null until the first fetch completes, so every
	/// stat getter checks it before reading.
	/// </summary>
	protected DicePvPStatisticsDocument _pvpStatsData;
	/// <summary>
	/// Backing field of OpponentUserId. It is the second id in each stats request.
	/// </summary>
	protected int _opponentUserId;
	/// <summary>
	/// May be null when only the user id was set. In that case name-based properties return empty
	/// strings and the images use defaults.
	/// </summary>
	protected PlayerDto _opponentDto;
	protected string _opponentFrameNameShort;
	protected string _opponentFrameNameFull;

	// Compliment vars
	protected bool _allowComplimentDice = false;
	protected bool _allowComplimentFrame = false;

	/// <summary>
	/// Set when the opponent changes while the object is inactive. OnEnable consumes it and clears
	/// it.
	/// </summary>
	protected bool _refreshStatsNextEnable = false;

	// View Consumption
	Sprite _opponentProfilePicture;
	Sprite _opponentVanityFrame;
	Sprite _opponentVanityDice;

	/// <summary>
	/// The dto of the opponent.
	/// </summary>
	public PlayerDto OpponentDto
	{
		get {
			return _opponentDto;
		}
		set {
			_opponentDto = value;
			// The value must not be null, since its UserId is read here. Routing through
			// OpponentUserId makes a new dto also trigger the fetch or the deferral.
			OpponentUserId = _opponentDto.UserId;
		}
	}

	/// <summary>
	/// The opponent's user ID. This determines who stats are shown against.
	/// This should be used rarely! Only when the view's ViewModel does not have the
	/// opponent's DTO on hand.
	/// </summary>
	public int OpponentUserId
	{
		get {
			return _opponentUserId;
		}
		set {
			_opponentUserId = value;

			// Only load new data if we are currently enabled, otherwise
			// wait until OnEnable to load the data, so that we don't end up with out of sync data.
			// The reason these are different is because setting OpponentUserId, then setting userId
			// while the state is the same will not trigger a refresh, because of a check of userId being different.
			// In OnEnable, this check is skipped.

			if (this.gameObject.activeInHierarchy)
			{
				// The request always lists the signed-in user first and the opponent second, and
				// the getters below read the document from the signed-in user's side.
				long[] users = { _userService.User.Id, OpponentUserId };
				// Cleared only inside the callback, so the flag stays true for as long as the
				// request is outstanding.
				IsLoadingPlayerStats = true;
				_statsManager.FetchPvPStats(users, false, pvpStatsGetResponse =>
					{
						_pvpStatsData = pvpStatsGetResponse;
						IsLoadingPlayerStats = false;
						// Runs after _pvpStatsData is replaced, so bindings re-read the getters
						// against the new document.
						RefreshAllProperties();

						// Need to get images after all.  (Test case)
						LoadImages();
					});
			}
			else
			{
				// No request is sent while inactive. OnEnable sends it with whatever opponent id
				// is current at that time.
				_refreshStatsNextEnable = true;
			}
		}
	}

	public PVPStatsViewModel()
	{
	}

	protected override void OnEnable()
	{
		// Resolved before base.OnEnable and before the image loading below, because the default
		// pictures, badges and trophies all read _staticImages.
		if (_staticImages == null)
		{
			_staticImages = CommonServiceFactory.GetService<StaticImages>();      // use the mage handler we have dropped onto the scene
		}

		base.OnEnable();

		if (_refreshStatsNextEnable)
		{
			// Same request and callback as the OpponentUserId setter.
			long[] users = { _userService.User.Id, OpponentUserId };

			IsLoadingPlayerStats = true;

			_statsManager.FetchPvPStats(users, false, pvpStatsGetResponse =>
				{
					_pvpStatsData = pvpStatsGetResponse;
					IsLoadingPlayerStats = false;
					RefreshAllProperties();

					// Need to get images after all.  (Test case)
					LoadImages();
				});

			// Cleared as soon as the request starts, not when the response arrives, so a later
			// enable does not fetch again unless the opponent is set again.
			_refreshStatsNextEnable = false;
		}

		// Runs on every enable whether or not stats were fetched. It needs only _opponentDto.
		LoadOpponentImages();
	}

	/// <summary>
	/// Loads the opponent images.
	/// </summary>
	protected void LoadOpponentImages()
	{
		// A remote picture is requested only when a dto with a medium picture URL exists. Every
		// other case takes the default picture synchronously.
		if ((_opponentDto != null) && (!String.IsNullOrEmpty(_opponentDto.PictureUrlMedium)))
		{
			_textureManager.GetSpriteAsync(_opponentDto.PictureUrlMedium, true, texture =>
				{
					if (texture == null)
					{
						// A failed or empty download falls back to the default picture chosen by
						// the opponent's user id.
						_opponentProfilePicture = _staticImages.GetDefaultProfilePicture(_opponentDto.UserId);
					}
					else
					{
						_opponentProfilePicture = texture;
					}

					// Raised again here because the sprite can arrive after the synchronous
					// notification below has already gone out.
					RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
				});
		}
		else
		{
			// -1 stands for "no opponent" when asking for a default picture.
			int tenantId = _opponentDto != null ? _opponentDto.UserId : -1;

			_opponentProfilePicture = _staticImages.GetDefaultProfilePicture(tenantId);
		}

		// Reports whatever sprite is set at this moment. On the async path the callback raises the
		// property again once the download ends.
		RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);

		if (_opponentDto != null)
		{
			// vanity items for opponent
			_vanityItemManager.LoadVanityFrameSprite(_opponentDto.EquippedVanityItems, texture =>
				{
					OpponentVanityFrame = texture;
				});

			string commodityKey = _opponentDto.EquippedVanityItems.GetCommodityKeyForVanityDice();
			// The thumbnail loader runs as a coroutine on this component, so it only progresses
			// while the component can run coroutines.
			StartCoroutine(
				CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceThumbnailSprite(commodityKey, (Sprite texture) =>
					{
						if (texture == null)
						{
							OpponentVanityDice = _staticImages.DefaultDieSprite;
						}
						else
						{
							OpponentVanityDice = texture;
						}
					}));
		}
	}

	protected override void Start()
	{
		// Registers this view model with the service factory only once, even if Start runs again,
		// so other code can look it up.
		if (!_hasRegisteredWithServiceFactory)
		{
			CommonServiceFactory.Register(this);
			_hasRegisteredWithServiceFactory = true;
		}

		base.Start();

		// The opponent label combines presence and localized text, so it is raised again whenever
		// the version-change handler fires.
		RegisterVersionChangeHandler(evt =>
			{
				this.RaisePropertyChanged("OpponentNameWithDice", OpponentNameWithDice);
			});
	}
	#region VM Properties
	public Sprite OpponentProfilePicture
	{
		get {
			return _opponentProfilePicture;
		}
	}

	public Sprite OpponentVanityFrame
	{
		get {
			return _opponentVanityFrame;
		}
		// Substitutes the default frame for null, so once set, bindings never receive a null
		// frame.
		private set {
			if (value == null)
			{
				_opponentVanityFrame = _staticImages.DefaultVanityFrameSprite;
			}
			else
			{
				_opponentVanityFrame = value;
			}

			this.RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
		}
	}

	/// <summary>
	/// Returns the level 1 badge when there is no dto, and null if _staticImages is not yet
	/// resolved.
	/// </summary>
	public Sprite OpponentBadgeRank
	{
		get {
			if (_staticImages != null)
			{
				if (OpponentDto == null)
				{
					return _staticImages.LevelBadgeImageSprite(1);
				}

				return _staticImages.LevelBadgeImageSprite(OpponentDto.Level);
			}

			return null;
		}
	}

	public string OpponentLevel
	{
		get {
			// Matches the level 1 badge shown when no opponent dto exists.
			if (OpponentDto == null)
				return "1";

			return OpponentDto.Level.ToString();
		}
	}

	public Sprite OpponentVanityDice
	{
		get {
			return _opponentVanityDice;
		}
		private set {
			if (value == null)
			{
				_opponentVanityDice = _staticImages.DefaultDieSprite;
			}
			else
			{
				_opponentVanityDice = value;
			}

			this.RaisePropertyChanged("OpponentVanityDice", OpponentVanityDice);
		}
	}

	/// <summary>
	/// Because a zero streak counts as the player's, this is true for a fresh pair with data but no
	/// streak.
	/// </summary>
	public bool PlayerDefendingChamp
	{
		get {
			return PlayerHasCurrentStreak;
		}
	}

	/// <summary>
	/// Tiers use the absolute streak: 3 or more gives gold, 2 gives silver, and anything lower
	/// gives bronze. A WinLossStreak of -3 therefore also shows gold. Without a dto the result is
	/// always bronze.
	/// </summary>
	public Sprite DefendingChampTexture
	{
		get {
			if (_staticImages != null)
			{
				if (OpponentDto == null)
				{
					return _staticImages.PVPBronzeTrophySprite;
				}

				if (PlayerDefendingChampStreak >= 3)
				{
					return _staticImages.PVPGoldTrophySprite;
				}
				else if (PlayerDefendingChampStreak >= 2)
				{
					return _staticImages.PVPSilverTrophySprite;
				}
				else
				{
					return _staticImages.PVPBronzeTrophySprite;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Drops the sign of WinLossStreak. PlayerHasCurrentStreak reads the sign separately; for
	/// example, -4 gives 4 here and false there.
	/// </summary>
	public int PlayerDefendingChampStreak
	{
		get {
			if (_pvpStatsData != null)
			{
				return Mathf.Abs(_pvpStatsData.WinLossStreak);
			}
			return 0;
		}
	}

	public string RivalsSince
	{
		get {
			if (_pvpStatsData != null)
			{
				// Formats the date with ToShortDateString, so the layout follows the current
				// culture.
				return String.Format(LocalizationManager.GetString("RivalsSince", "Rivals since {0}", "Header in PVP stats view to know since whent the player and opponent are rivals"), _pvpStatsData.RivalsSince.ToShortDateString());
			}
			return string.Empty;
		}
	}

	public int PvpPlayerWins
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.Wins;
			}
			return 0;
		}
	}

	/// <summary>
	/// The document is from the signed-in user's side, so the opponent's wins are that user's
	/// losses.
	/// </summary>
	public int OpponentWins
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.Losses;
			}
			return 0;
		}
	}

	/// <summary>
	/// Raised as a domain event. It is the single alert used by every failure path of both play
	/// methods.
	/// </summary>
	private void DisplayRivalConnectionError()
	{
		AlertEvent evt = new AlertEvent();
		evt.Title = LocalizationManager.GetString("NoRivalsFoundErrorTitle", "Sorry!", "Shown when no rivals can be found for a player to fight.");
		evt.Message = LocalizationManager.GetString("NoRivalsFoundErrorMessage", "No rivals can be found at this time. Please try again soon.", "Shown when no rivals can be found for a player to fight.");
		DomainEvents.Raise(evt);
	}

	/// <summary>
	/// Requires _opponentDto, because its name is read to create the game.
	/// </summary>
	public void PlayRivalOpponent()
	{
		IndeterminateOperationPopup popup = new IndeterminateOperationPopup();

		GamesManager gameManager = CommonServiceFactory.GetService<GamesManager>();
		// Only newGame is tested. err is not read, so any null game leads to the same alert.
		gameManager.CreateGame(_opponentDto.Name, (err, newGame) =>
			{
				// Released first on every path, success or failure, so the busy popup never
				// outlives the callback.
				popup.ReleaseReservation();

				if (newGame != null)
				{
					// A missing board view is treated like a failed game creation.
					PVPGameBoardViewModel vm = CommonServiceFactory.GetService<Views>().PVPGameBoardView;

					if (vm != null)
					{
						vm.Game = newGame;
						vm.Show(false);
					}
					else
					{
						DisplayRivalConnectionError();
					}
				}
				else
				{
					DisplayRivalConnectionError();
				}
			});
	}

	/// <summary>
	/// First asks the server for rivals, picks one at random, then creates a game against that
	/// rival's name, with the same success and error handling as PlayRivalOpponent.
	/// </summary>
	public void PlayRandomRivalOpponent()
	{
		IndeterminateOperationPopup popup = new IndeterminateOperationPopup(
			LocalizationManager.GetString("SearchingForRivalsPopup", "Searching for a rival...",
				"Shown when searching for a rival."));

		// Lookup rivals
		var request = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetRivals(response =>
			{
				// A transport error and an empty payload are handled the same way: release the
				// popup and show the alert.
				if ((response.Error != null) || (response.Data == null))
				{
					popup.ReleaseReservation();
					DisplayRivalConnectionError();
					return;
				}

				// Pick a rival at random
				List<UserInfo> rivals = response.Data.Rivals;
				// NullSafeCount turns a null list into 0, so the indexing below runs only when at
				// least one rival exists.
				int rivalCount = rivals.NullSafeCount();
				if (rivalCount == 0)
				{
					popup.ReleaseReservation();
					DisplayRivalConnectionError();
					return;
				}

				// The int overload of Random.Range excludes its maximum, so with 3 rivals the
				// index is 0, 1 or 2.
				UserInfo randomRival = rivals[UnityEngine.Random.Range(0, rivals.Count)];

				GamesManager gameManager = CommonServiceFactory.GetService<GamesManager>();
				gameManager.CreateGame(randomRival.Name, (err, newGame) =>
					{
						popup.ReleaseReservation();

						if (newGame != null)
						{
							PVPGameBoardViewModel vm = CommonServiceFactory.GetService<Views>().PVPGameBoardView;

							if (vm != null)
							{
								vm.Game = newGame;
								vm.Show(false);
							}
							else
							{
								DisplayRivalConnectionError();
							}
						}
						else
						{
							DisplayRivalConnectionError();
						}
					});
			});

		// The request built above does nothing until it is queued here.
		NetworkService.QueueNetworkRequest(request);
	}

	public float WinsFillPercentage
	{
		get {
			// Returns 0.5 when there is no data, no games, or wins equal losses. For example, 3
			// wins, 3 losses and 4 other games give 0.5, not 0.3; 7 wins of 10 give 0.7.
			if (_pvpStatsData != null && _pvpStatsData.TotalPlayed != 0 && _pvpStatsData.Wins != _pvpStatsData.Losses)
			{
				return (float)_pvpStatsData.Wins / _pvpStatsData.TotalPlayed;
			}

			return 0.5f;
		}
	}

	public int PvpPlayerAverageScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.TotalPlayed != 0)
			{
				// Integer division truncates, so a total of 1000 over 3 games gives 333.
				return _pvpStatsData.TotalScore / _pvpStatsData.TotalPlayed;
			}
			return 0;
		}
	}

	public int OpponentAverageScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.TotalPlayed != 0)
			{
				return _pvpStatsData.OpponentTotalScore / _pvpStatsData.TotalPlayed;
			}
			return 0;
		}
	}

	public float AverageScoreFillPercentage
	{
		get {
			// Player's share of the two averages. Averages of 250 and 150 give 250/400 = 0.625;
			// two zero averages give an even 0.5 bar.
			float totalAverageScore = PvpPlayerAverageScore + OpponentAverageScore;
			if (totalAverageScore != 0)
			{
				return (float)PvpPlayerAverageScore / totalAverageScore;
			}

			return 0.5f;
		}
	}

	public int PvpPlayerHighScore
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.HighScore;
			}
			return 0;
		}
	}

	public int OpponentHighestScore
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.OpponentHighScore;
			}
			return 0;
		}
	}

	public float HighestScoreFillPercentage
	{
		get {
			// Same share rule applied to the two high scores.
			float highestScore = PvpPlayerHighScore + OpponentHighestScore;
			if (highestScore != 0)
			{
				return (float)PvpPlayerHighScore / highestScore;
			}

			return 0.5f;
		}
	}

	public bool PlayerHasCurrentStreak
	{
		get {
			if (_pvpStatsData != null)
			{
				// Zero counts as the player's streak. Only a negative value means the opponent
				// holds it.
				return _pvpStatsData.WinLossStreak >= 0;
			}
			return false;
		}
	}

	public int CurrentStreak
	{
		get {
			if (_pvpStatsData != null)
			{
				return Mathf.Abs(_pvpStatsData.WinLossStreak);
			}
			return 0;
		}
	}

	public int CloseGames
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.CloseGames != null && _pvpStatsData.TotalPlayed != 0)
			{
				// Reports the percentage of close games, floored. For example, 2 close games out
				// of 7 give 28.57, shown as 28.
				return Mathf.FloorToInt((float)_pvpStatsData.CloseGames.Count / _pvpStatsData.TotalPlayed * 100);
			}
			return 0;
		}
	}

	public int LifetimeGames
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.TotalPlayed;
			}
			return 0;
		}
	}

	public int HighestCombined
	{
		get {
			if (_pvpStatsData != null)
			{
				return _pvpStatsData.HighCombinedScore;
			}
			return 0;
		}
	}

	public int ClosesGamePlayerScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.ClosestGame != null)
			{
				return _pvpStatsData.ClosestGame.Score;
			}
			return 0;
		}
	}

	public int ClosesGameOpponentScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.ClosestGame != null)
			{
				return _pvpStatsData.ClosestGame.OpponentScore;
			}
			return 0;
		}
	}

	public string ClosestGameDate
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.ClosestGame != null && _pvpStatsData.ClosestGame.CreationDate != null)
			{
				// Uses the default DateTime ToString, which follows the current culture, unlike
				// the fixed format for the blowout date.
				return _pvpStatsData.ClosestGame.CreationDate.Value.ToString();
			}
			return string.Empty;
		}
	}

	public float ClosesGameFillPercentage
	{
		get {
			float closestGameScore = ClosesGamePlayerScore + ClosesGameOpponentScore;
			if (closestGameScore != 0)
			{
				return (float)ClosesGamePlayerScore / closestGameScore;
			}

			return 0.5f;
		}
	}

	public int BiggestBlowoutPlayerScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.BiggestBlowout != null)
			{
				return _pvpStatsData.BiggestBlowout.Score;
			}
			return 0;
		}
	}

	public int BiggestBlowoutOpponentScore
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.BiggestBlowout != null)
			{
				return _pvpStatsData.BiggestBlowout.OpponentScore;
			}
			return 0;
		}
	}

	public string BiggestBlowoutDate
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.BiggestBlowout != null && _pvpStatsData.BiggestBlowout.CreationDate != null)
			{
				// Custom format with the full month name, the day, and a 12-hour hour with
				// minutes. No AM/PM marker is included.
				return _pvpStatsData.BiggestBlowout.CreationDate.Value.ToString("MMMM dd, h:mm");
			}
			return string.Empty;
		}
	}

	public float BiggestBlowoutFillPercentage
	{
		get {
			// Same share rule as the closest game bar, using the blowout scores.
			float biggestBlowoutScore = BiggestBlowoutPlayerScore + BiggestBlowoutOpponentScore;
			if (biggestBlowoutScore != 0)
			{
				return (float)BiggestBlowoutPlayerScore / biggestBlowoutScore;
			}

			return 0.5f;
		}
	}

	public float PvpPlayerUpperSectionBonus
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey("UpperBonuses") &&
				_pvpStatsData.TotalPlayed != 0)
			{
				// Counts upper bonuses per game played. 4 bonuses in 10 games give 0.4; a missing
				// key gives 0.
				return (float)_pvpStatsData.RollCategories.Statistics["UpperBonuses"].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerUpperSectionBonusPercentage
	{
		get {
			// Floored, so 0.456 becomes 45.
			return Mathf.FloorToInt(PvpPlayerUpperSectionBonus * 100);
		}
	}

	public float OpponentUpperSectionBonus
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey("UpperBonuses") &&
				_pvpStatsData.TotalPlayed != 0)
			{
				// Reads the opponent's categories but divides by the same shared game count as the
				// player's.
				return (float)_pvpStatsData.OpponentRollCategories.Statistics["UpperBonuses"].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentUpperSectionBonusPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentUpperSectionBonus * 100);
		}
	}

	public float PvpPlayerThreeOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.ThreeOfAKind)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				// The key comes from GetRollCategoryStatPctName, for example "ThreeOfAKindPct".
				// Its TimesPlayed is divided by the number of games played.
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.ThreeOfAKind)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerThreeOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerThreeOfAKind * 100);
		}
	}

	public float OpponentThreeOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.ThreeOfAKind)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.ThreeOfAKind)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentThreeOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentThreeOfAKind * 100);
		}
	}

	public float PvpPlayerFourOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.FourOfAKind)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				// Same pattern with the FourOfAKind key. The remaining category pairs below repeat
				// it for their own keys.
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.FourOfAKind)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerFourOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerFourOfAKind * 100);
		}
	}

	public float OpponentFourOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.FourOfAKind)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.FourOfAKind)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentFourOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentFourOfAKind * 100);
		}
	}

	public float PvpPlayerFullHouse
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.FullHouse)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.FullHouse)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerFullHousePercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerFullHouse * 100);
		}
	}

	public float OpponentFullHouse
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.FullHouse)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.FullHouse)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentFullHousePercentage
	{
		get {
			return Mathf.FloorToInt(OpponentFullHouse * 100);
		}
	}

	public float PvpPlayerSmallStraight
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.SmallStraight)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.SmallStraight)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerSmallStraightPercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerSmallStraight * 100);
		}
	}

	public float OpponentSmallStraight
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.SmallStraight)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.SmallStraight)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentSmallStraightPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentSmallStraight * 100);
		}
	}

	public float PvpPlayerLargeStraight
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.LargeStraight)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.LargeStraight)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerLargeStraightPercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerLargeStraight * 100);
		}
	}

	public float OpponentLargeStraight
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.LargeStraight)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.LargeStraight)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentLargeStraightPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentLargeStraight * 100);
		}
	}

	public float PvpPlayerFiveOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.RollCategories != null &&
				_pvpStatsData.RollCategories.Statistics != null &&
				_pvpStatsData.RollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.Yahtzee)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				// Five of a kind is stored under the key built from RollCategory.Yahtzee.
				return (float)_pvpStatsData.RollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.Yahtzee)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int PvpPlayerFiveOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(PvpPlayerFiveOfAKind * 100);
		}
	}

	public float OpponentFiveOfAKind
	{
		get {
			if (_pvpStatsData != null && _pvpStatsData.OpponentRollCategories != null &&
				_pvpStatsData.OpponentRollCategories.Statistics != null &&
				_pvpStatsData.OpponentRollCategories.Statistics.ContainsKey(GetRollCategoryStatPctName(RollCategory.Yahtzee)) &&
				_pvpStatsData.TotalPlayed != 0)
			{
				return (float)_pvpStatsData.OpponentRollCategories.Statistics[GetRollCategoryStatPctName(RollCategory.Yahtzee)].TimesPlayed / _pvpStatsData.TotalPlayed;
			}

			return 0;
		}
	}

	public int OpponentFiveOfAKindPercentage
	{
		get {
			return Mathf.FloorToInt(OpponentFiveOfAKind * 100);
		}
	}

	public float LifetimePointsPlayed
	{
		get {
			if (_pvpStatsData != null)
			{
				// Unlike PvpPlayerAverageScore, this is the raw total, not divided by the number
				// of games.
				return _pvpStatsData.TotalScore;
			}
			return 0;
		}
	}

	public string OpponentNameWithDice
	{
		get {
			if (_opponentDto == null)
				return string.Empty;
			
			// The presence string is joined straight onto the localized label with no separator.
			return _opponentDto.GetPresenceString() + String.Format(LocalizationManager.GetString("StatsRivalsDice", "{0}'s Dice", "Label for the rival's dice skin"), _opponentDto.Name);
		}
	}

	public string PlayRivalButtonText
	{
		get {
			if (_opponentDto == null)
				return string.Empty;

			return String.Format(LocalizationManager.GetString("PlayRivalButtonText", "Play {0}", 
				"Button allowing user to play against a rival."), _opponentDto.Name);
		}
	}
	#endregion

	private string GetRollCategoryStatPctName(RollCategory cat)
	{
		// Appends "Pct" to the enum name, so RollCategory.FullHouse becomes "FullHousePct". The
		// server's statistics keys must match this form.
		return cat.ToString() + "Pct";
	}

	public void OpenDiceOpponentDice()
	{
		// Passes the opponent dto to the inherited compliment flow, which can receive null if no
		// dto was set.
		this.ComplimentVanityDice(this._opponentDto);
	}

	public void OpenOpponentFrames()
	{
		this.ComplimentVanityFrame(this._opponentDto);
	}
}
