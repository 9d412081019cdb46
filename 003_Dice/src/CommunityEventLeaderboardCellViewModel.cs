/*
 * Backs one row of a community event leaderboard. SetData takes a LeaderboardDiceUserInfoEntry,
 * compares it with the device user held by the shared CommunityEventLeaderboardViewModel service,
 * loads the row's images and then raises a property change with a null name. The profile picture
 * and vanity frame may arrive later through callbacks that raise their own notifications. The
 * level badge and its colour are set at once. The getters read these fields and fall back to
 * default sprites or a loading text while data is missing, and CreatePVPGame uses _isSearching to
 * keep only one game request open at a time.
 */
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class CommunityEventLeaderboardCellViewModel : ViewModel
{
	private LeaderboardDiceUserInfoEntry _leaderboardEntry;

	private LeaderboardDiceUserInfoEntry _deviceUser;

	private Sprite _profileImage;

	private Sprite _vanityFrame;

	private Sprite _levelBadge;

	private bool _isSearching;

	private bool _isDeviceUser;

	private int _levelBadgeLevel = 1;

	private Color _badgeTitleColor = Color.black;

	private bool _showRank = true;

	public override void SetData(object data)
	{
		_leaderboardEntry = (data as LeaderboardDiceUserInfoEntry);
		// The device user is read again from the list-level view model on every SetData, so it
		// reflects the list's current state.
		_deviceUser = CommonServiceFactory.GetService<CommunityEventLeaderboardViewModel>().DeviceUser;
		// Rows are matched to the device user by UserId; if either side is null, the flag is left
		// unchanged.
		if (_leaderboardEntry != null && _deviceUser != null && _leaderboardEntry.UserId == _deviceUser.UserId)
		{
			_isDeviceUser = true;
			RaisePropertyChanged("IsDeviceUser", IsDeviceUser);
		}
		LoadImages();
		RaisePropertyChanged(null, null);
	}

	public bool IsDeviceUser => _isDeviceUser;

	private void LoadImages()
	{
		// Each image block runs only while its field is still null, so calling SetData again on
		// the same cell keeps the images it loaded first.
		if (_profileImage ==  null)
		{
			if (_leaderboardEntry != null && _leaderboardEntry.Player != null && _leaderboardEntry.Player.UserPicture != null && !string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
			{
				// The sprite is stored in the callback, so UserProfilePicture returns null until
				// the texture arrives.
				CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, delegate(Sprite texture)
				{
					_profileImage = texture;
					RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
				});
			}
			else
			{
				// When there is no player, -1 is passed as the user id for the default picture.
				int userId = ((_leaderboardEntry != null && _leaderboardEntry.Player != null) ? _leaderboardEntry.Player.UserId : (-1));
				_profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);
			}
		}
		if (_vanityFrame == null && _leaderboardEntry != null && _leaderboardEntry.Player != null)
		{
			string commodityKeyForVanityFrame = _leaderboardEntry.Player.EquippedVanityItems.GetCommodityKeyForVanityFrame();
			// The classic frame key uses the static default sprite and starts no async load.
			if (commodityKeyForVanityFrame != VanityItemManager.ClassicVanityFrameCommodityKey)
			{
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(commodityKeyForVanityFrame, delegate(Sprite texture)
				{
					_vanityFrame = texture;
					RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
				});
			}
			else
			{
				_vanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
			}
		}
		// Once a badge is set, the method returns here, so the three badge notifications are
		// raised only on the first load.
		if (_levelBadge != null)
		{
			return;
		}
		if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
		{
			// For example, StarLevel 7 gives the badge sprite, the level number and the title
			// colour all for level 7; with no player, all three use level 1.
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

	/// <summary>
	/// For example, with the device user at rank 10, entries ranked 5 to 15 except 10 are playable.
	/// The entry matching the signed-in user's Id is never playable. Entries outside the window are
	/// playable only when the list is not global, and nothing is playable while either entry is
	/// null.
	/// </summary>
	public bool IsUserPlayable
	{
		get
		{
			if (_leaderboardEntry != null && _deviceUser != null)
			{
				if (_leaderboardEntry.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
				{
					return false;
				}
				// A device rank of 0 or below skips the window test and falls through to the
				// global-list check.
				if (_leaderboardEntry.Rank != _deviceUser.Rank && _deviceUser.Rank > 0 && _leaderboardEntry.Rank <= _deviceUser.Rank + 5 && _leaderboardEntry.Rank >= _deviceUser.Rank - 5)
				{
					return true;
				}
				if (!CommonServiceFactory.GetService<CommunityEventLeaderboardViewModel>().IsGlobalList)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool ShowRank => _showRank;

	public void CreatePVPGame()
	{
		if (!_isSearching)
		{
			_isSearching = true;
			if (_leaderboardEntry != null)
			{
				// The opponent is chosen by player name, and _isSearching is cleared in the
				// callback whether or not an error came back.
				CommonServiceFactory.GetService<GamesManager>().CreateGame(_leaderboardEntry.Player.Name, delegate(Error err, Game newGame)
				{
					_isSearching = false;
					if (newGame != null)
					{
						// The new game is shown only if the PVP board view is registered with
						// Views.
						PVPGameBoardViewModel pVPGameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
						if (pVPGameBoardView != null)
						{
							pVPGameBoardView.Game = newGame;
							pVPGameBoardView.Show();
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
			// Ranks below 100 are returned formatted with ShowRank left alone. Any other rank, or
			// a missing entry, makes this getter set _showRank to false and notify, so reading
			// RankText has a side effect. For example, rank 250 gives the text "250" and ShowRank
			// false, and nothing in this class sets it back to true.
			if (_leaderboardEntry != null && _leaderboardEntry.Rank < 100)
			{
				long rank = _leaderboardEntry.Rank;
				return rank.ToString("n0");
			}
			_showRank = false;
			RaisePropertyChanged("ShowRank", ShowRank);
			return (_leaderboardEntry != null) ? _leaderboardEntry.Rank.ToString("n0") : string.Empty;
		}
	}

	public string UserNameText
	{
		get
		{
			if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
			{
				return _leaderboardEntry.Player.Name;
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
				// The score is formatted with n0 and followed by the sprite string for the current
				// event's commodity; for example, 12345 becomes "12,345" in an English culture.
				return $"{_leaderboardEntry.Score:n0}{CommodityStringHelper.GetSprite(CommonServiceFactory.GetService<CommunityEventManager>().CurrentEvent.CommodityKey)}";
			}
			return null;
		}
	}

	public Sprite UserProfilePicture => _profileImage;

	public Sprite UserVanityFrame
	{
		get
		{
			// When no frame is loaded, the default frame sprite is returned instead of null.
			if (_vanityFrame !=  null)
			{
				return _vanityFrame;
			}
			return CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		}
	}

	public Sprite UserLevelIcon
	{
		get
		{
			if (_levelBadge !=  null)
			{
				return _levelBadge;
			}
			return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
		}
	}

	public int LevelBadgeLevel => _levelBadgeLevel;

	public Color BadgeTitleColor => _badgeTitleColor;
}
