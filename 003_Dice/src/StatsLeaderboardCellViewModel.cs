/*
 * Presents one row of the stats XP leaderboard from a LeaderboardUserInfoEntry. SetData compares
 * the entry with StatsLeaderboardViewModel's DeviceUser to flag the device's own row, clears the
 * cached sprites, runs LoadImages and raises a change for the bindings. The sprite getters show
 * StaticImages defaults until the async loads finish. At rank 100 and above, the rank number moves
 * into the name slot, the player's name moves into the sub text, and the rank field is hidden. The
 * row can also open the player's stats or start a PVP game; whether a challenge is offered depends
 * on whether the list is global.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using RentaFen;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;

public class StatsLeaderboardCellViewModel : ViewModel
{
	LeaderboardUserInfoEntry _leaderboardEntry;
	LeaderboardUserInfoEntry _deviceUser;

	Sprite _profileImage;
	Sprite _vanityFrame;
	Sprite _levelBadge;
	int _levelBadgeLevel = 1;
	Color _badgeTitleColor = Color.black;
	/// <summary>
	/// Starts true. Reading RankText sets it to false, and raises ShowRank, for a null entry or a
	/// rank of 100 or more.
	/// </summary>
	bool _showRank = true;

	bool _isSearching;
	bool _isDeviceUser;

	public StatsLeaderboardCellViewModel()
	{

	}

	protected override void Start()
	{
		base.Start();

		// Both texts are built from localized strings, so both are read again when the handler
		// fires.
		RegisterVersionChangeHandler((evt) =>
			{
				RaisePropertyChanged("UserNameText", UserNameText);
				RaisePropertyChanged("SubText", SubText);
			});
	}

	public override void SetData(object data)
	{
		// Null for a missing or different data object; the getters then show loading text.
		_leaderboardEntry = data as LeaderboardUserInfoEntry;
		// DeviceUser is read again from the shared StatsLeaderboardViewModel on every SetData
		// call.
		_deviceUser = CommonServiceFactory.GetService<StatsLeaderboardViewModel>().DeviceUser;

		if (_leaderboardEntry != null && _deviceUser != null && _leaderboardEntry.UserId == _deviceUser.UserId)
		{
			_isDeviceUser = true;
			RaisePropertyChanged("IsDeviceUser", IsDeviceUser);
		}

		_profileImage = null;
		_vanityFrame = null;
		_levelBadge = null;
		LoadImages();

		// Enough data is loaded into the cell to display to screen
		RaisePropertyChanged(null, null);
	}

	public bool IsDeviceUser
	{
		get
		{
			return _isDeviceUser;
		}
	}

	public void ShowStats()
	{
		Views views = CommonServiceFactory.GetService<Views>();

		if (views.StatsView != null)
		{
			views.StatsView.SetStatsSettings(false, false, PlayerDtoExtensions.FromUserInfo(_leaderboardEntry.Player), null, 0, true, false, -1, 0f);
			CommonServiceFactory.GetService<RootViewStack>().Push(views.StatsView, false, true);
		}
	}

	void LoadImages()
	{
		if (_profileImage == null && _leaderboardEntry != null)
		{
			// With a picture URL, the sprite loads asynchronously through TextureManager.
			// Otherwise a default picture chosen from the user's id is set at once.
			if (_leaderboardEntry.Player.UserPicture != null && !string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
			{
				CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, true, (texture) =>
					{
						_profileImage = texture;
						RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
					});
			}
			else
			{
				_profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_leaderboardEntry.Player.UserId);
			}
		}

		if (_vanityFrame == null && _leaderboardEntry != null)
		{
			// The frame arrives only through the callback, which raises UserVanityFrame.
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_leaderboardEntry.Player.EquippedVanityItems, (texture) =>
					{
						_vanityFrame = texture;
						RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
					});
		}

		// Without an entry the badge falls back to level 1. The three changes are raised together
		// so their bindings agree.
		if (_levelBadge == null)
		{
			if (_leaderboardEntry != null)
			{
				_levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_leaderboardEntry.Player.StarLevel);
				_levelBadgeLevel = _leaderboardEntry.Player.StarLevel;
				_badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_levelBadgeLevel);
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
	}

	public bool IsUserPlayable
	{
		get
		{
			// In the global list, a challenge is offered only to the two ranks on each side of a
			// device user with a positive rank, and only while ShowNearbyUsers is set. For
			// example, device rank 10 allows ranks 8, 9, 11 and 12.
			if (CommonServiceFactory.GetService<StatsLeaderboardViewModel>().IsGlobalList)
			{
				if (_leaderboardEntry != null && _deviceUser != null && _leaderboardEntry.Rank != _deviceUser.Rank && _deviceUser.Rank > 0 &&
					_leaderboardEntry.Rank <= _deviceUser.Rank + 2 && _leaderboardEntry.Rank >= _deviceUser.Rank - 2 && CommonServiceFactory.GetService<StatsLeaderboardViewModel>().ShowNearbyUsers)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				// In other lists, any row except the device user's own can be challenged.
				if (_leaderboardEntry != null && _deviceUser != null && _leaderboardEntry.UserId != _deviceUser.UserId)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}

	public bool ShowRank
	{
		get
		{
			return _showRank;
		}
	}

	public void CreatePVPGame()
	{
		// Blocks further taps until the CreateGame callback clears the flag.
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

	public string RankText
	{
		get
		{
			// Reading this getter has a side effect: the else branch hides the rank field. For
			// example, rank 42 gives "42", while rank 150 gives empty text and clears ShowRank.
			if (_leaderboardEntry != null && _leaderboardEntry.Rank < 100)
			{
				return _leaderboardEntry.Rank.ToString("n0");
			}
			else
			{
				_showRank = false;
				RaisePropertyChanged("ShowRank", ShowRank);
				return string.Empty;
			}
		}
	}

	public string UserNameText
	{
		get
		{
			if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
			{
				// At rank 100 and above, the name slot shows the rank number, e.g. "150", and the
				// name moves to SubText.
				if (_leaderboardEntry.Rank < 100)
				{
					string name = _isDeviceUser == false ? _leaderboardEntry.Player.GetPresenceString() : string.Empty;

					return name + _leaderboardEntry.Player.Name;
				}
				else
				{
					return _leaderboardEntry.Rank.ToString("n0");
				}
			}

			return LocalizationManager.GetString("LoadingLeaderboardEntryName", "Loading...", "Shown as the Name text on a leaderboard cell when the cell is still loading from the server");
		}
	}

	public string SubText
	{
		get
		{
			if (_leaderboardEntry != null)
			{
				if (_leaderboardEntry.Rank < 100)
				{
					// Below rank 100 the sub text is just the XP; with the default English string,
					// a score of 2300 gives "2,300 XP".
					return string.Format(LocalizationManager.GetString("AwardsLeaderboardCellSubText", "{0:n0} XP", "Shown as the XP text on a leaderboard cell when the cell is loaded from the server"), _leaderboardEntry.Score);
				}
				else
				{
					// High ranks show the presence-prefixed name followed by the XP, e.g. the name
					// then "2,300 XP".
					string name = _isDeviceUser == false ? _leaderboardEntry.Player.GetPresenceString() : string.Empty;
					string nameText = name + _leaderboardEntry.Player.Name;
					return string.Format(LocalizationManager.GetString("AwardsLeaderboardCellHighRankSubText", "{0} {1:n0} XP", "Shown as the XP text on a leaderboard cell when the users rank is higher than 99"), nameText, _leaderboardEntry.Score);
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Until the async load stores a sprite, the getter falls back to the shared default profile
	/// sprite.
	/// </summary>
	public Sprite UserProfilePicture
	{
		get
		{
			if (_profileImage != null)
			{
				return _profileImage;
			}
			else
			{
				return CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
			}
		}
	}

	public Sprite UserVanityFrame
	{
		get
		{
			if (_vanityFrame != null)
			{
				return _vanityFrame;
			}
			else
			{
				return CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
			}
		}
	}

	public Sprite UserLevelIcon
	{
		get
		{
			if (_levelBadge != null)
			{
				return _levelBadge;
			}
			else
			{
				return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
			}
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
