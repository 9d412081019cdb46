/*
 * Backs one row of the fast play leaderboard. SetData receives an entry and compares it with the
 * current user's entry held by FastPlayLeaderboardViewModel, then notifies parent objects when the
 * row is the user's own or the rank-one row. LoadImages fetches the row's images and keeps them
 * until the row gets a different entry, dropping async results that arrive after a change. The
 * text properties lay a row out two ways: ranks below 100 get separate rank, name and score text,
 * while higher ranks move the rank into the name slot and name plus score into the score slot.
 * CreatePVPGame starts a game against the row's player and shows the game board.
 */
using UnityEngine;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;


    public class FastPlayLeaderboardCellViewModel : ViewModel
    {
        /// <summary>
        /// Entry shown by this row; null while the row is still loading, which the text properties
        /// turn into placeholder text.
        /// </summary>
        private LeaderboardDiceUserInfoEntry _leaderboardEntry;
        /// <summary>
        /// The current user's entry, read from FastPlayLeaderboardViewModel on each SetData; used
        /// for the own-row check and IsUserPlayable.
        /// </summary>
        private LeaderboardDiceUserInfoEntry _deviceUser;
        private Sprite _profileImage;
        private Sprite _vanityFrame;
        private Sprite _levelBadge;
        /// <summary>
        /// Level 1 until LoadImages reads the entry's StarLevel.
        /// </summary>
        private int _levelBadgeLevel = 1;
        private Color _badgeTitleColor = Color.black;
        /// <summary>
        /// Blocks repeated CreatePVPGame calls until the game-creation callback returns.
        /// </summary>
        private bool _isSearching;
        private bool _isDeviceUser;
        /// <summary>
        /// Cleared by the RankText getter for rows without a rank below 100.
        /// </summary>
        private bool _showRank = true;
        private ScrollToMeOnCall _scrollingComponent;

        public FastPlayLeaderboardCellViewModel()
        {
        }

        /// <summary>
        /// Re-raises the score and name text whenever the version change handler fires.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            RegisterVersionChangeHandler(evt =>
                                         {
                RaisePropertyChanged("ScoreText", ScoreText);
                RaisePropertyChanged("UserNameText", UserNameText);
            });
        }

        /// <summary>
        /// The row may be given a different entry over time. Cached sprites are dropped only when
        /// the entry reference changes, so a repeated call with the same entry keeps them and
        /// LoadImages loads nothing new. The own-row and rank-one messages go to parent objects
        /// through SendMessageUpwards and need no receiver; RaisePropertyChanged(null, null) then
        /// refreshes every binding.
        /// </summary>
        public override void SetData(object data)
        {
            LeaderboardDiceUserInfoEntry previousEntry = _leaderboardEntry;
            _leaderboardEntry = data as LeaderboardDiceUserInfoEntry;
            // Reset first so a row that held the user's entry before loses its own-row state.
            _isDeviceUser = false;
            if (previousEntry != _leaderboardEntry)
            {
                _profileImage = null;
                _vanityFrame = null;
                _levelBadge = null;
            }

            _deviceUser = CommonServiceFactory.GetService<FastPlayLeaderboardViewModel>().DeviceUser;
            if (_leaderboardEntry != null && _deviceUser != null)
            {
                if (_leaderboardEntry.UserId == _deviceUser.UserId)
                {
                    _isDeviceUser = true;
                    RaisePropertyChanged("IsDeviceUser", IsDeviceUser);
                    SendMessageUpwards("SetFastPlayDeviceUserCell", this, SendMessageOptions.DontRequireReceiver);
                }
                if (_leaderboardEntry.Rank == 1L)
                {
                    SendMessageUpwards("SetFastPlayFirstUserCell", this, SendMessageOptions.DontRequireReceiver);
                }
            }

            LoadImages();
            RaisePropertyChanged(null, null);
        }

        /// <summary>
        /// Each image is loaded once per entry. Fields that are already set are kept until
        /// SetData gives the cell a different entry.
        /// </summary>
        private void LoadImages()
        {
            // Captured so each async callback can tell whether the row got another entry before
            // the image arrived; a stale result is dropped.
            LeaderboardDiceUserInfoEntry entry = _leaderboardEntry;
            if (_profileImage == null && _leaderboardEntry != null) {
                if (_leaderboardEntry.Player.UserPicture != null && !string.IsNullOrEmpty(_leaderboardEntry.Player.UserPicture.Medium))
                {
                    CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_leaderboardEntry.Player.UserPicture.Medium, (texture) =>
                                                                                    {
                        if (entry != _leaderboardEntry)
                        {
                            return;
                        }
                        _profileImage = texture;
                        RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
                    });
                }
                else
                {
                    // Without a picture URL a default picture is picked by the player's user id,
                    // synchronously.
                    _profileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_leaderboardEntry.Player.UserId);
                }
            }

            if (_vanityFrame == null)
            {
                if (_leaderboardEntry != null)
                {
                    string frameKey = _leaderboardEntry.Player.EquippedVanityItems.GetCommodityKeyForVanityFrame();
                    // The classic frame uses the shared default sprite without any load.
                    if (frameKey != VanityItemManager.ClassicVanityFrameCommodityKey)
                    {
                        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(frameKey, (texture) =>
                                                                                    {
                            if (entry != _leaderboardEntry)
                            {
                                return;
                            }
                            _vanityFrame = texture;
                            RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
                        });
                    }
                    else
                    {
                        _vanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
                    }
                }
            }

            // Badge and title color come from StaticImages synchronously; a null entry falls back
            // to level 1.
            if (_levelBadge == null) {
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

        /// <summary>
        /// Requires both entries and excludes the user's own row. With the user at rank 10, rows
        /// ranked 5 to 15 are playable, both ends included.
        /// </summary>
        public bool IsUserPlayable 
        {
            get
            {
                // Only let them play people's games within 5 spots of them.
                return (_leaderboardEntry != null
                    && _deviceUser != null
                    && !_isDeviceUser
                    && _leaderboardEntry.Rank <= _deviceUser.Rank + 5
                    && _leaderboardEntry.Rank >= _deviceUser.Rank - 5);
            }
        }

        public bool ShowRank
        {
            get
            {
                return _showRank;
            }
        }

        public bool IsDeviceUser
        {
            get
            {               
                return _isDeviceUser;
            }
        }
        
        /// <summary>
        /// Starts a game against the row's player by name; when the callback returns a game and the
        /// board view is registered, the board takes the game and is shown. A failed creation only
        /// clears _isSearching.
        /// </summary>
        public void CreatePVPGame()
        {
            if (!_isSearching)
            {
                _isSearching = true;
                if (_leaderboardEntry != null)
                {
                    CommonServiceFactory.GetService<GamesManager>().CreateGame(_leaderboardEntry.Player.Name, (Error err, Game newGame) =>
                    {
                        _isSearching = false;
                        if (newGame != null)
                        {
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

        /// <summary>
        /// Ranks below 100 are shown with the current culture's "n0" group separators. Any other
        /// case, null entry included, returns empty and, as a side effect of being read, clears
        /// ShowRank and raises its change.
        /// </summary>
        public string RankText
        {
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

        /// <summary>
        /// Below rank 100 the name slot shows presence text plus name, without presence on the
        /// user's own row; from rank 100 on it shows the rank instead, e.g. 1234 as 1,234 under an
        /// English culture. A null entry or player shows the localized loading text.
        /// </summary>
        public string UserNameText
        {
            get
            {
                if (_leaderboardEntry != null && _leaderboardEntry.Player != null)
                {
                    if (_leaderboardEntry.Rank < 100)
                    {
                        return (_isDeviceUser ? string.Empty : _leaderboardEntry.Player.GetPresenceString()) + _leaderboardEntry.Player.Name;
                    }
                    
                    return _leaderboardEntry.Rank.ToString("n0");
                }
                
                return LocalizationManager.GetString("LoadingLeaderboardEntryName",
                                              "Loading...",
                                              "Shown as the Name text on a leaderboard cell when the cell is still loading from the server");
            }
        }
        
        /// <summary>
        /// Mirrors UserNameText: below rank 100 only the formatted score; from rank 100 on,
        /// presence, name, a space and the formatted score in one string. Returns null while no
        /// entry is set.
        /// </summary>
        public string ScoreText
        {
            get
            {
                if (_leaderboardEntry != null)
                {
                    if (_leaderboardEntry.Rank < 100)
                    {
                        return (_leaderboardEntry.Score).ToString("n0");
                    }

                    return (_isDeviceUser ? string.Empty : _leaderboardEntry.Player.GetPresenceString()) + _leaderboardEntry.Player.Name + " " + _leaderboardEntry.Score.ToString("n0");
                }
                
                return null;
            }
        }

        /// <summary>
        /// Falls back to the shared default picture while the async load is pending.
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

        /// <summary>
        /// Falls back to the default frame until the frame sprite arrives.
        /// </summary>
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
        
        /// <summary>
        /// Shows the level 1 badge until LoadImages sets one.
        /// </summary>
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

        /// <summary>
        ///  Scrolls leaderboard to show the device user's cell, if user cell is a cell inside this view model
        /// </summary>
        public void BeginScrollTo()
        {
            // Reuses the object's existing scroll component or adds one, then scrolls with the row
            // anchored to the top.
            _scrollingComponent = gameObject.GetComponent<ScrollToMeOnCall>();

            if (_scrollingComponent == null)
            {
                _scrollingComponent = gameObject.AddComponent<ScrollToMeOnCall>();
            }

            if (_scrollingComponent != null)
            {
                _scrollingComponent.SetAnchorTop(true);
                _scrollingComponent.BeginScroll(false);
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
