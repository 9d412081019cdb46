/*
 * Shows one suggested opponent from SuggestedUsersManager with a picture, a vanity frame, a level
 * badge and a reward line, and starts a game against that user. Start subscribes to the manager
 * and takes a user if any are available; each later "SuggestedUsers" notification fetches one
 * again. The SuggestedMatch setter ignores an unchanged value, transitions the cell in or out, and
 * loads images at once when active or flags them for OnEnable. After GamesManager creates a game,
 * the board is shown, the user is reported as challenged and the cell moves to the next suggestion
 * or hides.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SuggestedMatchViewModel : ViewModel
{
    public SuggestedMatchViewModel()
    {
    }

    protected override void Start()
    {
        base.Start();
        _staticImages = CommonServiceFactory.GetService<StaticImages>();
        _textureManager = CommonServiceFactory.GetService<TextureManager>();
        _suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
        _suggestedUsersManager.OnPropertyChanged += new Action<string>(OnSuggestedUsersManagerPropertyChanged);
        // -1 is the id given to GetDefaultProfilePicture while no match is set.
        int userId = -1;
        if (_suggestedMatch != null)
        {
            userId = _suggestedMatch.Id;
        }
        UserProfilePicture = _staticImages.GetDefaultProfilePicture(userId);
        UserVanityFrame = _staticImages.DefaultVanityFrameSprite;
        // When no users are available the cell keeps whatever state it has; it is not deactivated
        // here.
        if (_suggestedUsersManager.AreSuggestedUsersAvailable)
        {
            SuggestedMatch = _suggestedUsersManager.GetSuggestedUser();
        }
        base.RegisterVersionChangeHandler(delegate (VersionUpdatedEvent evt)
        {
            RaisePropertyChanged("UserDisplayName", UserDisplayName);
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The pending path also raises the all-properties notification, which the setter skipped
        // while the object was inactive.
        if (_isLoadImagesPending)
        {
            LoadImages();
            RaisePropertyChanged(null, null);
            _isLoadImagesPending = false;
        }
    }

    protected override void OnDestroy()
    {
        if (_suggestedUsersManager != null)
        {
            _suggestedUsersManager.OnPropertyChanged -= new Action<string>(OnSuggestedUsersManagerPropertyChanged);
        }
        base.OnDestroy();
    }

    public void OnSuggestedUsersManagerPropertyChanged(string property)
    {
        // GetSuggestedUser may return the user already shown, and the setter's inequality check
        // then makes the assignment a no-op.
        if (property == "SuggestedUsers" && _suggestedUsersManager.AreSuggestedUsersAvailable)
        {
            SuggestedMatch = _suggestedUsersManager.GetSuggestedUser();
        }
    }

    public SuggestedUser SuggestedMatch
    {
        get
        {
            return _suggestedMatch;
        }
        set
        {
            // The comparison is by reference, so assigning the same user object does not reload
            // anything.
            if (_suggestedMatch != value)
            {
                _suggestedMatch = value;
                if (_suggestedMatch == null)
                {
                    TransitionOut(false);
                }
                else
                {
                    // Transition is called on every change to a non-null user, even when the cell
                    // is already showing.
                    Transition(null, false);
                    if (gameObject.activeInHierarchy)
                    {
                        LoadImages();
                        RaisePropertyChanged(null, null);
                    }
                    else
                    {
                        _isLoadImagesPending = true;
                    }
                }
            }
        }
    }

    public void LoadImages()
    {
        UserVanityFrame = _staticImages.DefaultVanityFrameSprite;
        if (_suggestedMatch != null)
        {
            if (!string.IsNullOrEmpty(_suggestedMatch.PictureMedium))
            {
                StartCoroutine(_textureManager.GetSprite(_suggestedMatch.PictureMedium, true, delegate (Sprite texture)
                {
                    UserProfilePicture = texture;
                }));
            }
            else
            {
                UserProfilePicture = _staticImages.GetDefaultProfilePicture(_suggestedMatch.Id);
            }
            if (_suggestedMatch.EquippedVanityItems != null)
            {
                CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_suggestedMatch.EquippedVanityItems, delegate (Sprite texture)
                {
                    // A null frame sprite is ignored, so the default frame set above stays.
                    if (texture != null)
                    {
                        UserVanityFrame = texture;
                    }
                });
            }
            // The pending flag is cleared only when a user exists.
            _isLoadImagesPending = false;
        }
    }

    public string UserDisplayName
    {
        get
        {
            if (_suggestedMatch != null)
            {
                // This is plain concatenation with no localized template, so the version handler
                // raises the same text again.
                return _suggestedMatch.GetPresenceString() + _suggestedMatch.DisplayName;
            }
            return string.Empty;
        }
    }

    public Sprite UserProfilePicture
    {
        get
        {
            return _userProfilePicture;
        }
        private set
        {
            _userProfilePicture = value;
            RaisePropertyChanged("UserProfilePicture", UserProfilePicture);
        }
    }

    public Sprite UserVanityFrame
    {
        get
        {
            return _userVanityFrame;
        }
        private set
        {
            _userVanityFrame = value;
            RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
        }
    }

	public Sprite LevelImage
	{
		get
		{
            return (_suggestedMatch != null) ? CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_suggestedMatch.StarLevel) : null;
		}
	}

	public int Level
	{
		get
		{
            // Level defaults to 1 with no user, so BadgeTitleColor always has a level to look up.
            return (_suggestedMatch != null) ? _suggestedMatch.StarLevel : 1;
		}
	}

	public Color BadgeTitleColor
	{
		get
		{
			return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(this.Level);
		}
	}

	public string RewardText
	{
		get
		{
			if (_suggestedMatch != null && _suggestedMatch.Incentives != null && _suggestedMatch.Incentives.Length > 0 && _suggestedMatch.Incentives[0] != null)
			{
				// Only the first incentive is shown, for example "Earn 50 <green coin sprite>".
				return string.Format(LocalizationManager.GetString("SuggestedMatchReward", "Earn {0}", "Displays the reward information in the Match of the Day cell"), _suggestedMatch.Incentives[0].Quantity + " " + CommodityStringHelper.GetColoredSprite(_suggestedMatch.Incentives[0].CommodityKey, Color.green, null));
			}
			return string.Empty;
		}
	}

	public void StartSuggestedMatch()
	{
		if (_suggestedMatch != null)
		{
			// The popup is created before the request and is released in the callback whatever the
			// error, so a failed call only releases it.
			IndeterminateOperationPopup popup = new IndeterminateOperationPopup();
			CommonServiceFactory.GetService<GamesManager>().CreateGame(_suggestedMatch.Id, StartContext.SuggestedMatch, delegate (Error err, Game newGame)
			{
				popup.ReleaseReservation();
				if (newGame != null)
				{
					PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					if (pvpgameBoardView != null)
					{
						pvpgameBoardView.Game = newGame;
						pvpgameBoardView.Show(false);
						// The challenged user is reported only after the board is shown, and then
						// the next suggestion replaces it or the cell transitions out.
						_suggestedUsersManager.ChallengedUser(_suggestedMatch);
						if (_suggestedUsersManager.AreSuggestedUsersAvailable)
						{
							SuggestedMatch = _suggestedUsersManager.GetSuggestedUser();
						}
						else
						{
							TransitionOut(false);
						}
					}
				}
			}, null);
		}
	}

	private SuggestedUser _suggestedMatch;

	private SuggestedUsersManager _suggestedUsersManager;

	private TextureManager _textureManager;

	private StaticImages _staticImages;

	private bool _isLoadImagesPending;

	private Sprite _userProfilePicture;

	private Sprite _userVanityFrame;
}
