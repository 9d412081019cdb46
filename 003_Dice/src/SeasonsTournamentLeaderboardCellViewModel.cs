/*
 * Presents one row of a seasons tournament leaderboard. SetData takes a
 * LeaderboardEntry<DiceUserInfo> and works out whether the row is the device's own user and
 * whether it ranks in the top five. It then clears the cached sprites, calls LoadImages and raises
 * a change for the bindings. LoadImages fills each sprite either at once or through async
 * callbacks that raise their own property changes, and the getters fall back to StaticImages
 * defaults until then. For the device user, the picture, frame and level come from
 * PlayerInfoManager once its player is loaded, not from the entry. The row can also open the
 * player's stats or start a PVP game against them.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using RentaFen;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;
using TorneVik.Dice.Common;

public class SeasonsTournamentLeaderboardCellViewModel : ViewModel
{
	/// <summary>
	/// Null until SetData receives a LeaderboardEntry&lt;DiceUserInfo&gt;; the getters treat null
	/// as the loading state.
	/// </summary>
	LeaderboardEntry<DiceUserInfo> _leaderboardEntry;
	SeasonsLeaderboardViewModel _seasonVM;

	/// <summary>
	/// Cached sprites. SetData sets them to null before LoadImages, so a reused cell does not keep
	/// the previous entry's images, and each block in LoadImages runs only while its field is null.
	/// </summary>
	Sprite _profileImage;
	Sprite _vanityFrame;
	Sprite _levelBadge;
	Sprite _rankImage;
	int _levelBadgeLevel = 1;
	Color _badgeTitleColor = Color.black;

	/// <summary>
	/// Set while a CreateGame request is pending, so repeated taps do not start more games.
	/// </summary>
	bool _isSearching;
	bool _isTopFive;
	bool _isRankOne;
	bool _isDeviceUser;

	protected override void Start()
	{
		base.Start();

		// When the handler fires, UserNameText is read again so the bound name refreshes,
		// including the localized loading text.
		RegisterVersionChangeHandler((evt) =>
				{
					RaisePropertyChanged("UserNameText", UserNameText);
				});
	}

	public override void SetData(object data)
	{
		_leaderboardEntry = data as LeaderboardEntry<DiceUserInfo>;
		// A null entry or another data object leaves the cell in its loading state.
		_isDeviceUser = _leaderboardEntry != null && _leaderboardEntry.UserId == CommonServiceFactory.GetService<UserInfo>().UserId;
		_seasonVM = CommonServiceFactory.GetService<SeasonsLeaderboardViewModel>();
		// Written as "not greater than five", so ranks 1 to 5 count, as do ranks of 0 or below.
		// For example, rank 5 is top five and rank 6 is not.
		_isTopFive = _leaderboardEntry != null && !(_leaderboardEntry.Rank > 5);
		_isRankOne = _leaderboardEntry != null && _leaderboardEntry.Rank == 1;

		_profileImage = null;
		_vanityFrame = null;
		_levelBadge = null;
		_rankImage = null;
		LoadImages();

		// Enough data is loaded into the cell to display to screen
		RaisePropertyChanged(null, null);
	}

	void LoadImages()
	{
		if (_profileImage == null && _leaderboardEntry != null && _leaderboardEntry.Player != null)
		{
			// The device user's own row uses PlayerInfoManager's picture once its player is
			// loaded, so changes made on this device show even if the entry is stale.
			if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
			{
				_profileImage = CommonServiceFactory.GetService<PlayerInfoManager>().MediumProfilePicture;
				RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
			}
			else if (!string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
			{
				// Asynchronous: the default sprite from UserProfilePicture shows until the
				// callback stores the loaded sprite and raises the change.
				CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, (texture) =>
						{
							_profileImage = texture;
							RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
						});
			}
			else
			{
				// The entry has no picture URL, so a default picture chosen from the user's id is
				// used.
				_profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_leaderboardEntry.Player.UserId);
				RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
			}
		}

		if (_vanityFrame == null && _leaderboardEntry != null && _leaderboardEntry.Player != null)
		{
			// The device user's frame is built from the latest equipped vanity items held by
			// PlayerInfoManager. In both branches the frame arrives only through the callback.
			if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
			{
				// User has changed their vanity item
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(CommonServiceFactory.GetService<PlayerInfoManager>().LatestPlayerData.EquippedVanityItems, (texture) =>
						{
							_vanityFrame = texture;
							RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
						});
			}
			else
			{
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_leaderboardEntry.Player.EquippedVanityItems, (texture) =>
						{
							_vanityFrame = texture;
							RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
						});
			}
		}

		// This block runs even without an entry. The badge sprite, level and title color are then
		// raised together so the three bindings stay in step.
		if (_levelBadge == null)
		{
			if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
			{
				// For the device user the level comes from LatestPlayerData.Level rather than the
				// entry's StarLevel.
				if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
				{
					_levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(
							CommonServiceFactory.GetService<PlayerInfoManager>().LatestPlayerData.Level);
					_levelBadgeLevel = CommonServiceFactory.GetService<PlayerInfoManager>().LatestPlayerData.Level;
					_badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_levelBadgeLevel);
				}
				else
				{
					_levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_leaderboardEntry.Player.StarLevel);
					_levelBadgeLevel = _leaderboardEntry.Player.StarLevel;
					_badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_levelBadgeLevel);
				}
			}
			else
			{
				_levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
				_levelBadgeLevel = 1;
				_badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(1);
			}

			RaisePropertyChanged("UserLevelIcon", UserLevelIcon);
			RaisePropertyChanged("LevelBadgeLevel", LevelBadgeLevel);
			RaisePropertyChanged("BadgeTitleColor", BadgeTitleColor);
		}

		if (_rankImage == null && _isTopFive)
		{
			if (_leaderboardEntry != null)
			{
				// The entry's rank, cast to int, selects the top-five rank sprite.
				_rankImage = CommonServiceFactory.GetService<StaticImages>().LeaderboardTopFiveRankSprite((int)_leaderboardEntry.Rank);
			}
			else
			{
				_levelBadge = CommonServiceFactory.GetService<StaticImages>().LeaderboardTopFiveRankSprite(1);
			}
		}
	}

	public bool IsUserPlayable
	{
		get
		{
			// Only other players, and only in a list that is not the global one, can be
			// challenged.
			return _seasonVM != null && !_seasonVM.IsGlobalList && _leaderboardEntry != null && !_isDeviceUser;
		}
	}

	public bool IsTopFive
	{
		get
		{
			return _isTopFive;
		}
	}

	public bool IsRankOne
	{
		get
		{
			return _isRankOne;
		}
	}

	/// <summary>
	/// Asks GamesManager to create a game by the opponent's name. The callback clears _isSearching
	/// whether or not the request failed, and only on success hands the game to the PVP board and
	/// shows it.
	/// </summary>
	public void CreatePVPGame()
	{
		if (!_isSearching)
		{
			_isSearching = true;
			if (_leaderboardEntry != null)
			{
				CommonServiceFactory.GetService<GamesManager>().CreateGame(_leaderboardEntry.Player.Name, (err, newGame) =>
						{
							_isSearching = false;
							if (newGame != null)
							{
								// Game has been created successfully
								PVPGameBoardViewModel pvpGameBoard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
								if (pvpGameBoard != null)
								{
									pvpGameBoard.Game = newGame;
									pvpGameBoard.Show(false);
								}
							}
						});
			}
		}
	}

	public void ShowStats()
	{
		Views views = CommonServiceFactory.GetService<Views>();

		if (views.StatsView != null)
		{
			views.StatsView.SetStatsSettings(false, false, PlayerDtoExtensions.FromDiceUserInfo(_leaderboardEntry.Player), null, 0, true, false, -1, 0f);
			CommonServiceFactory.GetService<RootViewStack>().Push(views.StatsView, false, true);
		}
	}

	public string RankText
	{
		get
		{
			// Formatted with "n0", so 12345 shows with group separators, e.g. "12,345" in an
			// English culture. The text is empty while loading.
			return _leaderboardEntry != null ? _leaderboardEntry.Rank.ToString("n0") : string.Empty;
		}
	}

	public string UserNameText
	{
		get
		{
			if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
			{
				// The presence string is put in front of the name for other players only.
				string name = _isDeviceUser == false ? _leaderboardEntry.Player.GetPresenceString() : string.Empty;

				return name + _leaderboardEntry.Player.Name;
			}

			return LocalizationManager.GetString("LoadingLeaderboardEntryName", "Loading...", "Shown as the Name text on a leaderboard cell when the cell is still loading from the server");
		}
	}

	public string ScoreText
	{
		get
		{
			if (_leaderboardEntry != null)
			{
				// Dms seasons put the crown sprite string after the score and other seasons the
				// trophy. With a score of 1500, the text is "1,500", a space, then the sprite
				// string; an empty sprite string leaves just "1,500".
				string currencyString = _seasonVM.SeasonDisplayType == SeasonsLeaderboardViewModel.SeasonType.Dms ?
					CommodityStringHelper.GetSprite("EventCurrencyCrown") : CommodityStringHelper.GetSprite("EventCurrencyTrophy");

				if (string.IsNullOrEmpty(currencyString))
					return _leaderboardEntry.Score.ToString("n0");
				else
					return _leaderboardEntry.Score.ToString("n0") + " " + currencyString;
			}
			return null;
		}
	}

	/// <summary>
	/// Until a loaded or default picture is stored, the getter falls back to the shared default
	/// profile sprite.
	/// </summary>
	public Sprite UserProfilePicture
	{
		get
		{
			return _profileImage != null ? _profileImage : CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
		}
	}

	public Sprite UserVanityFrame
	{
		get
		{
			return _vanityFrame != null ? _vanityFrame : CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		}
	}

	public Sprite UserLevelIcon
	{
		get
		{
			return _levelBadge != null ? _levelBadge : CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
		}
	}

	public Sprite UserRankImage
	{
		get
		{
			return _rankImage != null ? _rankImage : CommonServiceFactory.GetService<StaticImages>().LeaderboardTopFiveRankSprite(1);
		}
	}

	public int LevelBadgeLevel
	{
		get
		{
			return _levelBadgeLevel;
		}
	}

	public Color BadgeTitleColor
	{
		get
		{
			return _badgeTitleColor;
		}
	}
}
