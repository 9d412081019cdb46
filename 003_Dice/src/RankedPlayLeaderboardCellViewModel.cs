/*
 * Drives one row of the ranked play leaderboard. SetData takes a leaderboard entry, decides
 * whether it belongs to the device user, clears the cached sprites and calls LoadImages.
 * LoadImages fills some sprites at once and others through asynchronous callbacks that each raise
 * their own change notice. While no entry or sprite is set, the getters fall back to default
 * sprites, a loading name or empty text. CreatePVPGame starts a game against the row's player and
 * opens the game board when a game comes back.
 */
using Dice.Client.Modules.Game;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

public class RankedPlayLeaderboardCellViewModel : ViewModel
{
    /// <summary>
    /// Null when SetData received something other than a LeaderboardEntry&lt;DiceUserInfo&gt;.
    /// </summary>
    private LeaderboardEntry<DiceUserInfo> _leaderboardEntry;
    /// <summary>
    /// Read from CommunityEventLeaderboardViewModel in SetData and used only to decide
    /// _isDeviceUser.
    /// </summary>
    private LeaderboardDiceUserInfoEntry _deviceUser;
    private RankedPlayLeaderboardViewModel _rankedPlayVM;
    private Sprite _profileImage;
    private Sprite _vanityFrame;
    private Sprite _levelBadge;
    private Sprite _tierImage;
    private int _levelBadgeLevel = 1;
    private Color _badgeTitleColor = Color.black;
    /// <summary>
    /// Blocks repeat CreatePVPGame calls until the game request answers.
    /// </summary>
    private bool _isSearching;
    private bool _isDeviceUser;
    private RankedPlayManager _rankedPlayManager;

    public RankedPlayLeaderboardCellViewModel()
    {


    }

    protected override void Start()
    {
        base.Start();
        // When the registered version change handler fires, only the name is refreshed, which
        // rebuilds its presence prefix.
        RegisterVersionChangeHandler(evt =>
        {
            RaisePropertyChanged("UserNameText", UserNameText);
        });
    }

    public override void SetData(object data)
    {
        _leaderboardEntry = data as LeaderboardEntry<DiceUserInfo>;
        _rankedPlayVM = CommonServiceFactory.GetService<RankedPlayLeaderboardViewModel>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
        _deviceUser = CommonServiceFactory.GetService<CommunityEventLeaderboardViewModel>().DeviceUser;

        //isDeviceUser
        _isDeviceUser = _leaderboardEntry != null && _deviceUser != null && _leaderboardEntry.UserId == _deviceUser.UserId;
        RaisePropertyChanged("IsDeviceUser", IsDeviceUser);
            
        _profileImage = null;
        _vanityFrame = null;
        _levelBadge = null;
        _tierImage = null;
        LoadImages();
        // LoadImages assigns the tier image and any default profile picture without their own
        // notices; this catch-all raise after it makes the view pick them up.
        RaisePropertyChanged(null, null);
    }
    public bool IsDeviceUser
    {
        get { return _isDeviceUser; }
    }


    /// <summary>
    /// Each image loads only while its field is still null; SetData clears the fields so each entry
    /// loads its own images.
    /// </summary>
    private void LoadImages()
    {
        // Captured so each callback can tell whether the cell has since been given another entry;
        // a late sprite for an old entry is dropped.
        var entry = _leaderboardEntry;
        if (_profileImage == null && _leaderboardEntry != null)
        {
            if (!string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
            {
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, true, delegate (Sprite texture)
                {
                   if (entry != _leaderboardEntry) return;
                   _profileImage = texture;
                    RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
                });
               
            }
            else
            {
                // With no picture URL, a default picture is picked synchronously from the user id.
                _profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_leaderboardEntry.Player.UserId);
            }
        }

        if (_vanityFrame == null && _leaderboardEntry != null)
        {
            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_leaderboardEntry.Player.EquippedVanityItems, delegate (Sprite texture)
            {
                if (entry != _leaderboardEntry) return;
                _vanityFrame = texture;
                RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
            });
        }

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
                // With no entry, the badge shows level 1 with its matching colour.
                _levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
                _levelBadgeLevel = 1;
                _badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(1);
            }

            RaisePropertyChanged("UserLevelIcon", UserLevelIcon);
			RaisePropertyChanged("LevelBadgeLevel", LevelBadgeLevel);
			RaisePropertyChanged("BadgeTitleColor", BadgeTitleColor);
		}

        if (_tierImage == null)
        {
            if (_leaderboardEntry != null)
            {
 					   // The tier image comes from the player's ranked wins and master win streak.
 					   _tierImage = _rankedPlayManager.GetRankImage(_leaderboardEntry.Player.RankedPlayRank.Wins, _leaderboardEntry.Player.RankedPlayRank.MasterWinStreak);
            }
            else
            {
                _tierImage = CommonServiceFactory.GetService<StaticImages>().GetSeasonIconSprite(0,0);
            }
        }
    }
    
    public bool IsUserPlayable
    {
        get
        {
            // Only rows of a non-global list that hold a loaded entry can be challenged.
            return (_rankedPlayVM != null && !_rankedPlayVM.IsGlobalList && _leaderboardEntry != null) ? true : false;
        }
    }

    /// <summary>
    /// Creates a game by the row player's name. The callback clears _isSearching; the game board is
    /// shown only if a game came back and the PVP board view is registered.
    /// </summary>
    public void CreatePVPGame()
    {
        if (!_isSearching)
        {
            _isSearching = true;

            if (_leaderboardEntry != null)
            {
                CommonServiceFactory.GetService<GamesManager>().CreateGame(_leaderboardEntry.Player.Name, delegate (Error err, Game newGame)
                {
                    _isSearching = false;

                    if (newGame != null)
                    {
                        PVPGameBoardViewModel gameView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                        if (gameView != null)
                        {
                            gameView.Game = newGame;
                            gameView.Show(false);
                        }
                    }
                });
            }
        }
    }
    #region Public Properties

    public string RankText
    {
        get
        {
            if (_leaderboardEntry != null)
            {
                // Formats the rank with group separators and no decimals, so rank 1234 shows as "#
                // 1,234" in cultures that group with commas.
                return "# " + _leaderboardEntry.Rank.ToString("n0");
            }

            return string.Empty;
        }
    }

    public string UserNameText
    {
        get
        {
            if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
            {
                // The presence prefix is left off the device user's own row.
                var isOnlineString = !_isDeviceUser ? _leaderboardEntry.Player.GetPresenceString() : string.Empty;
                return isOnlineString + _leaderboardEntry.Player.Name;
            }

            //localization
            return LocalizationManager.GetString("LoadingLeaderboardEntryName", "Loading...", "Shown as the Name text on a leaderboard cell when the cell is still loading from the server");
        }
    }

    public string ScoreText
    {
        get
        {
            if (_leaderboardEntry != null)
            {
                // The entry's score fills the wins template; a score of 12 reads "12 Wins" in the
                // default text.
                return string.Format(LocalizationManager.GetString("RankedPlayLeaderboardCellScore", "{0} Wins", "Wins shown on the Ranked Play leaderbaord cell"), _leaderboardEntry.Score);
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// This and the next three sprite getters return a default from StaticImages until the loaded
    /// sprite is set.
    /// </summary>
    public Sprite UserProfilePicture
    {
        get
        {
            if (_profileImage != null)
            {
                return _profileImage;
            }
            return CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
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
            return CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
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
            return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1);
        }
    }

    public Sprite UserTierImage
    {
        get
        {
            if (_tierImage != null)
            {
                return _tierImage;
            }
            return CommonServiceFactory.GetService<StaticImages>().GetSeasonIconSprite(0,0);
        }
    }

    public int LevelBadgeLevel
    {
        get { return _levelBadgeLevel; }
    }

    public Color BadgeTitleColor
    {
        get { return _badgeTitleColor; }
    }
    #endregion
}
