/*
 * Drives one row of a tournament leaderboard. SetData takes a LeaderboardUserInfoEntry and copies
 * the device user, played state and list mode from the TournamentLeaderboardViewModel service. It
 * then tells parent objects through SendMessageUpwards when the row is the device user's or rank
 * 1, loads the profile picture, vanity frame and level badge, and raises a change for all
 * properties. The display getters format rank, name and score differently for ranks under 100 and
 * for ranks of 100 or more. IsUserPlayable controls the row's button, which leads to CreatePVPGame
 * or InviteToTournament, and BeginScrollTo scrolls the row into view.
 */
using System.Collections.Generic;
using System.Linq;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;

public class TournamentLeaderboardCellViewModel : ViewModel
{
    private LeaderboardUserInfoEntry _leaderboardEntry;
    private LeaderboardUserInfoEntry _deviceUser;
    private TournamentLeaderboardViewModel _tournamentVM;
    private Sprite _profileImage;
    private Sprite _vanityFrame;
    private Sprite _levelBadge;
    private bool _isSearching = false;
    private bool _hasPlayed = false;
    private bool _isDeviceUser = false;
    private ScrollToMeOnCall _scrollingComponent = null;

    private int _levelBadgeLevel = 1;
    private Color _badgeTitleColor = Color.black;

    private bool _showRank = true;

    protected override void Start()
    {
        base.Start();

        // Re-raises UserNameText on each version-change event, because the name text includes a
        // presence prefix.
        RegisterVersionChangeHandler(evt => RaisePropertyChanged("UserNameText", UserNameText));
    }

    /// <summary>
    /// Rows are reused for different entries, so the cached sprites and _showRank are reset here;
    /// LoadImages loads a sprite only while its field is null, so without the reset it would keep
    /// the old row's images.
    /// </summary>
    public override void SetData(object data)
    {
        _leaderboardEntry = data as LeaderboardUserInfoEntry;
        _isDeviceUser = false;
        _tournamentVM = CommonServiceFactory.GetService<TournamentLeaderboardViewModel>();
        _deviceUser = _tournamentVM.DeviceUser;
        _hasPlayed = _tournamentVM.HasPlayed;

        if (_leaderboardEntry != null && _deviceUser != null)
        {
            // A row is marked as the device user's only on the global list; on other lists it is
            // handled like any other player.
            if (_leaderboardEntry.UserId == CommonServiceFactory.GetService<UserService>().User.Id && _tournamentVM.IsGlobalList)
            {
                _isDeviceUser = true;
                RaisePropertyChanged("IsDeviceUser", IsDeviceUser);
                // SendMessageUpwards lets a parent component keep a reference to the device user's
                // cell, and below, to the rank-1 cell.
                SendMessageUpwards("SetDeviceUserCell", this);
            }

            if (_leaderboardEntry.Rank == 1)
            {
                SendMessageUpwards("SetFirstUserCell", this);
            }
        }

        _profileImage = null;
        _vanityFrame = null;
        _levelBadge = null;
        _showRank = true;

        LoadImages();

        RaisePropertyChanged(null, null);
    }

    /// <summary>
    /// The ContextMenu attribute lets the method be run from the component's menu in the Unity
    /// editor.
    /// </summary>
    [ContextMenu("LoadImages")]
    private void LoadImages()
    {
        if (_profileImage == null && _leaderboardEntry != null)
        {
            // The device user's own row uses the locally loaded player data instead of the
            // entry's, once that data has loaded.
            if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
            {
                _profileImage = CommonServiceFactory.GetService<PlayerInfoManager>().MediumProfilePicture;
                RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
            }
            else if (_leaderboardEntry.Player != null && !string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
            {
                // The sprite arrives in a later callback; until then UserProfilePicture returns
                // the default picture sprite.
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, texture =>
                    {
                        _profileImage = texture;
                        RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
                    });
            }
            else
            {
                // With no picture URL, a default picture is picked by user id.
                _profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_leaderboardEntry.UserId);
                RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
            }
        }

        if (_vanityFrame == null && _leaderboardEntry != null)
        {
            if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
            {
                CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(CommonServiceFactory.GetService<PlayerInfoManager>().LatestPlayerData.EquippedVanityItems,
                    texture =>
                    {
                        _vanityFrame = texture;
                        RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
                    });
            }
            else if (_leaderboardEntry.Player != null)
            {
                CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_leaderboardEntry.Player.EquippedVanityItems,
                    texture =>
                    {
                        _vanityFrame = texture;
                        RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
                    });
            }
        }

        // Without player data the badge falls back to level 1, with the title color for level 1.
        if (_levelBadge == null)
        {
            if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
            {
                if (_leaderboardEntry.Player != null && _isDeviceUser && CommonServiceFactory.GetService<PlayerInfoManager>().IsPlayerLoaded)
                {
                    _levelBadge = CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(CommonServiceFactory.GetService<PlayerInfoManager>().LatestPlayerData.Level);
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
    }

    public bool ShowButton
    {
        get { return IsUserPlayable; }
    }

    public bool IsUserPlayable
    {
        // Worked example on the global list for a row that is not the device user's: if the user
        // has not played, ranks 1–5 are playable; otherwise, with the device user at rank 20,
        // ranks 15 to 25 are playable, and a device rank of 0 or less allows none. Off the global
        // list, every row except the signed-in user's is playable.
        get
        {
            if (_tournamentVM != null && _tournamentVM.IsGlobalList && _leaderboardEntry != null)
            {
                if (_isDeviceUser)
                {
                    return false;
                }

                if (!_hasPlayed && _leaderboardEntry.Rank <= 5)
                {
                    return true;
                }

                if (_deviceUser != null)
                {
                    if (_deviceUser.Rank > 0)
                    {
                        if (_leaderboardEntry.Rank <= _deviceUser.Rank + 5 && _leaderboardEntry.Rank >= _deviceUser.Rank - 5)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            if (_leaderboardEntry != null && _leaderboardEntry.UserId != CommonServiceFactory.GetService<UserService>().User.Id)
            {
                return true;
            }

            return false;
        }
    }

    public bool ShowRank
    {
        get { return _showRank; }
    }

    public bool IsDeviceUser
    {
        get { return _isDeviceUser; }
    }

    public void CreatePVPGame()
    {
        // _isSearching blocks repeated game creation until the CreateGame callback clears it; the
        // callback opens the PVP board with the new game when one is returned.
        if (!_isSearching)
        {
            _isSearching = true;
            if (_leaderboardEntry != null)
            {
                CommonServiceFactory.GetService<GamesManager>().CreateGame(_leaderboardEntry.Player.Name, ((err, newGame) =>
                {
                    _isSearching = false;
                    if (newGame != null)
                    {
                        PVPGameBoardViewModel pvpGameView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                        if (pvpGameView != null)
                        {
                            pvpGameView.Game = newGame;
                            pvpGameView.Show(false);
                        }
                    }
                }));
            }
        }
    }

    public void InviteToTournament()
    {
        if (_leaderboardEntry != null)
        {
            // Sends an invite for this single player to the tournament that TournamentManager
            // currently holds.
            List<int> selectedBuddyIdList = new List<int>();
            selectedBuddyIdList.Add(_leaderboardEntry.Player.UserId);
            TournamentManager tm = CommonServiceFactory.GetService<TournamentManager>();
            tm.Invite(tm.CurrentTournament.TournamentMetadata.Id, selectedBuddyIdList);
        }
    }

    public string RankText
    {
        // This getter has a side effect: for rank 100 or more, or no entry, it hides the rank
        // column and raises ShowRank, and the rank number then moves into UserNameText.
        get
        {
            if (_leaderboardEntry != null && _leaderboardEntry.Rank < 100)
            {
                return _leaderboardEntry.Rank.ToString("n0");
            }

            _showRank = false;
            RaisePropertyChanged("ShowRank", ShowRank);

            return string.Empty;
        }
    }

    public string UserNameText
    {
        get
        {
            if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
            {
                if (_leaderboardEntry.Rank < 100)
                {
                    // The presence prefix is left off for the device user's own row.
                    string tempString = _isDeviceUser ? string.Empty : _leaderboardEntry.Player.GetPresenceString();
                    return tempString + _leaderboardEntry.Player.Name;
                }
                else
                {
                    // For rank 100 or more the name slot shows the rank, for example 1234
                    // formatted with group separators, and the name moves into ScoreText.
                    return _leaderboardEntry.Rank.ToString("n0");
                }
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
                // Only the score is shown when the rank is under 100, or when there is no player
                // to name.
                if (_leaderboardEntry.Rank < 100 || _leaderboardEntry.Player == null)
                {
                    return _leaderboardEntry.Score.ToString("n0");
                }
            
                string tempString = _isDeviceUser ? string.Empty : _leaderboardEntry.Player.GetPresenceString();

                // For rank 100 or more the score slot carries the presence prefix, the name and
                // the score.
                return tempString + _leaderboardEntry.Player.Name + " " + _leaderboardEntry.Score.ToString("n0");
            }
            return string.Empty;
        }
    }

    public Sprite UserProfilePicture
    {
        // Each sprite getter falls back to a default from StaticImages until its loader has set
        // the cached field.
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

    public int LevelBadgeLevel
    {
        get { return _levelBadgeLevel; }
    }

    public Color BadgeTitleColor
    {
        get { return _badgeTitleColor; }
    }

    public void BeginScrollTo()
    {
        // Reuses an existing ScrollToMeOnCall or adds one, then anchors the scroll to the top
        // before starting it.
        _scrollingComponent = gameObject.GetComponent<ScrollToMeOnCall>();
        if (_scrollingComponent == null)
            _scrollingComponent = gameObject.AddComponent<ScrollToMeOnCall>();
        if (_scrollingComponent != null)
        {
            _scrollingComponent.SetAnchorTop(true);
            _scrollingComponent.BeginScroll(false);
        }
    }
}
