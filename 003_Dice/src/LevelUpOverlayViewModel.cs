/*
 * Runs the level-up overlay. OnLoaded registers a LeveledUpEvent handler that records the new
 * level and achievement, pushes this view onto RootViewStack, fetches the vanity, texture and user
 * services, and classifies the reward through SetUpOverlayType. When the push's segue completes,
 * LoadImages fills in the profile picture, frame sprite and badge colour asynchronously. The bound
 * properties read the shared level, achievement, new-frame and overlay-type fields, so the title
 * text, checkmark and frame name follow the chosen overlay type.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.Localization;
using Dice.Client;
using TorneVik.Client.Services;

public class LevelUpOverlayViewModel : ViewModel
{
    private AchievementWithProgress _achievement;
	
    /// <summary>
    /// _lastLevelShown only ever increases, so a repeated or lower level event never reopens the
    /// overlay.
    /// </summary>
    private int _lastLevelShown;
    private int _levelReached = 1;
	protected Sprite _profilePicture;
	protected Sprite _profileVanityFrame;

    protected VanityItemManager _vanityItemManager;
    private UserService _userService;
    protected TextureManager _textureManager;

    /// <summary>
    /// The overlay type picks the title template and decides whether the checkmark and profile
    /// picture are shown.
    /// </summary>
    private enum LevelUpOverlayType
    {
        NoVanityItem = 1,
        UnlockFrame,
        UpgradedUnequipped,
        UpgradedEquipped,
    }

    private Color _badgeTitleColor = Color.black;
    private LevelUpOverlayType _usedOverlayType;
    private VanityItem _newVanityFrame;

    private void OnLoaded()
    {
        DomainEvents.RegisterDomainEventHandler<LeveledUpEvent>((@evt) => 
        {
            // The event is ignored while the overlay is already showing, or when its level is not
            // above the last one shown.
            if (!gameObject.activeInHierarchy && evt.LevelReached > _lastLevelShown)
            {
                // Clears the sprites and frame from the previous level-up before the new one is
                // shown.
                _newVanityFrame = null;
                _profilePicture = null;
                _profileVanityFrame = null;

                _lastLevelShown = _levelReached = evt.LevelReached;
                _achievement = evt.Achievement;
                
                CommonServiceFactory.GetService<RootViewStack>().Push(this, true, true);
                // The services are fetched only after the push, which is why LoadImages polls for
                // them.
                _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
                _textureManager = CommonServiceFactory.GetService<TextureManager>();
                _userService = CommonServiceFactory.GetService<UserService>();

                SetUpOverlayType();
                RaisePropertyChanged();
            }
        });
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        if (isActiveAndEnabled)
        {
            StartCoroutine(LoadImages());
        }
    }
    
    /// <summary>
    /// The last reward whose commodity key resolves to a vanity frame wins. Example: a new frame at
    /// FrameLevel 2 whose name matches the equipped, non-classic frame gives UpgradedEquipped. The
    /// same frame while the classic frame is equipped gives UpgradedUnequipped. A new frame at
    /// FrameLevel 1 always gives UnlockFrame.
    /// </summary>
    private void SetUpOverlayType()
    {
        AchievementReward reward;
        VanityItem newVanityItem;
        for (int i = 0; i < _achievement.AchievementRewards.Count; i++)
        {
            reward = _achievement.AchievementRewards[i];
            newVanityItem = _vanityItemManager.GetVanityItem(VanityItemManager.VanityFrameDomain, reward.CommodityKey);

            if (newVanityItem != null)
            {
                _newVanityFrame = newVanityItem;
            }
        }

        VanityItem _oldVanityFrame = _vanityItemManager.GetEquippedVanityItemForCurrentPlayer(VanityItemManager.VanityFrameDomain);
        
        if (_newVanityFrame == null)
        {
            _usedOverlayType = LevelUpOverlayType.NoVanityItem;
        }
        else if (_newVanityFrame.VanityFramesMetadata.FrameLevel == 1)
        {
            _usedOverlayType = LevelUpOverlayType.UnlockFrame;
        }
		else if (!_vanityItemManager.IsClassicFrameEquipped && _oldVanityFrame.VanityFramesMetadata.FrameName == _newVanityFrame.VanityFramesMetadata.FrameName)
        {
            _usedOverlayType = LevelUpOverlayType.UpgradedEquipped;
        }
        else
        {
            _usedOverlayType = LevelUpOverlayType.UpgradedUnequipped;
        }
    }

    protected IEnumerator LoadImages()
    {
		// Waits frame by frame until the LeveledUpEvent handler has assigned all three services.
		while(_vanityItemManager == null || _textureManager == null || _userService == null)
        {
			yield return null;
		}

        // The picture is requested only when a large picture exists; otherwise ProfilePicture
        // falls back to its defaults.
        if(_userService.User.UserPicture != null && _userService.User.UserPicture.Large != null)
        {
            _textureManager.GetSpriteAsync(_userService.User.UserPicture.Large, true, (texture) =>
            {
                _profilePicture = texture;
				RaisePropertyChanged("ProfilePicture", ProfilePicture);
            });
        }

		// With no new frame, the currently equipped frame is shown instead.
		string profileVanityFrameKey = _newVanityFrame == null ? _vanityItemManager.GetEquippedVanityItem(VanityItemManager.VanityFrameDomain).CommodityKey : _newVanityFrame.CommodityKey;
        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(profileVanityFrameKey, texture =>
        {
            _profileVanityFrame = texture;
            RaisePropertyChanged("ProfileVanityFrame", ProfileVanityFrame);
        }
        );

		// The final RaisePropertyChanged refreshes every binding, including BadgeTitleColor. The
		// two sprite callbacks each raise their own property whenever their load finishes.
		_badgeTitleColor = CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_levelReached);
		RaisePropertyChanged();
    }

    public Sprite ProfilePicture
    {
        get
        {
            // Priority order: the temporary profile sprite from DynamicImages, then the loaded
            // picture, then a default picture chosen by user id, which is -1 when no user is
            // known.
            if(DynamicImages.PlayerTempProfileSprite != null)
            {
               return DynamicImages.PlayerTempProfileSprite;
            }

            if (_profilePicture == null)
            {
                var userId = (_userService != null && _userService.User != null) ? _userService.User.Id : -1;
                return CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);
            }
           
            return _profilePicture;
         }
    }

	public Sprite PlayerBadgeRank
	{
		get
		{
			var staticImages = CommonServiceFactory.GetService<StaticImages>();

            if (staticImages !=null)
            {
                return staticImages.LevelBadgeImageSprite(_levelReached);
            }		

			return null;
		}
	}

	public string Level
	{
		get
		{
			return _levelReached.ToString();
		}
	}

	public Sprite ProfileVanityFrame
	{
		get
		{
			return _profileVanityFrame;
		}
	}

	public string PlayerLevel
	{
		get
		{
			// Each overlay type has its own localized template, and the reached level is passed to
			// LeanFormat for it. Any unmatched type uses the no-vanity-item text.
			switch(_usedOverlayType)
            {
                case LevelUpOverlayType.NoVanityItem:
                    return  LocalizationManager.GetString("LevelUpRewardTitleNoVanityItem", "You reached <b>Level ~</b>", "This is shown on the LevelUpOverlay when the player Levels up with no vanity item rewarded").LeanFormat(_levelReached.ToString());

                case LevelUpOverlayType.UnlockFrame:
					return LocalizationManager.GetString("LevelUpRewardTitleUnlockFrame", "You reached <b>Level ~</b> & unlocked the", "This is shown on the LevelUpOverlay when the player Levels up with a new vanity item rewarded").LeanFormat(_levelReached.ToString());

                case LevelUpOverlayType.UpgradedUnequipped:
					return LocalizationManager.GetString("LevelUpRewardTitleUpgradedUnequipped", "You reached <b>Level ~</b> & upgraded the", "This is shown on the LevelUpOverlay when the player Levels up with a vanity item upgrade").LeanFormat(_levelReached.ToString());

                case LevelUpOverlayType.UpgradedEquipped:
					return LocalizationManager.GetString("LevelUpRewardTitleUpgradedEquipped", "You reached <b>Level ~</b> & upgraded your currently equipped", "This is shown on the LevelUpOverlay when the player Levels up with an equipped vanity item upgrade").LeanFormat(_levelReached.ToString());
                    
                default:
					return LocalizationManager.GetString("LevelUpRewardTitleNoVanityItem", "You reached <b>Level ~</b>", "This is shown on the LevelUpOverlay when the player Levels up with no vanity item rewarded").LeanFormat(_levelReached.ToString());
            }
		}
	}

    public bool ShowCheckmark
    {
        get
        {
            // The checkmark and profile picture appear only when the upgraded frame is the one
            // already equipped.
            return _usedOverlayType == LevelUpOverlayType.UpgradedEquipped;
        }
    }

    public bool ShowProfilePicture
    {
        get
        {
            return _usedOverlayType == LevelUpOverlayType.UpgradedEquipped;
        }
    }

    public string FrameName
    {
        get
        {
            if (_newVanityFrame == null)
            {
                return string.Empty;
            }
            
            return _newVanityFrame.CommodityName;
        }
    }    

    public Color BadgeTitleColor
    {
        get
        {           
			return _badgeTitleColor;
        }
    }
    
	public string BannerTitle
	{
		get
		{
			return LocalizationManager.GetString("BannerTitle", "CONGRATULATIONS!", "This is the banner title on the LevelUpOverlay when the player levels up").LeanFormat(_levelReached.ToString());
		}
	}

	public string Rewards
	{
		get
		{
            // Lists each reward that is not a vanity frame as its quantity followed by
            // CommodityStringHelper's sprite text, with a plus before every entry except index 0.
            // Example: 100 coins, a frame and 5 gems give "100 <coin>+5 <gem>". Returns empty when
            // there is no achievement, no reward list, or an empty one.
            if (_achievement != null && _achievement.AchievementRewards != null)
            {
                var rewardsText = new StringBuilder();
                if (_achievement.AchievementRewards.Count > 0)
                {
                    for(int i = 0; i < _achievement.AchievementRewards.NullSafeCount(); i++)
                    {
                        VanityItem item = _vanityItemManager.GetVanityItem(VanityItemManager.VanityFrameDomain, _achievement.AchievementRewards[i].CommodityKey);
                        if (item == null)
                        {
                            rewardsText.Append(string.Format("{0}{1} {2}", (i == 0 ? string.Empty : "+"), _achievement.AchievementRewards[i].Quantity, CommodityStringHelper.GetSprite(_achievement.AchievementRewards[i].CommodityKey)));
                        }
                    }
                    return rewardsText.ToString();
                }
            }

            return string.Empty;
		}
	}
	
	public void Continue()
	{
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }
}
