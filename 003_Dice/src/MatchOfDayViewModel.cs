/*
 * Shows one suggested opponent, the "match of the day" held by SuggestedUsersManager, with a
 * profile picture, a vanity frame, up to two trait images, a localized display name and reward
 * text. Start gets the shared services, subscribes to the manager's property changes, sets default
 * images, and then either takes the manager's current user or deactivates the cell. Assigning
 * MatchOfTheDayUser controls visibility: a null user transitions the cell out, and a user
 * transitions it in, loads images and raises a notification for every bound property. Images load
 * through coroutines, so loading while inactive sets a pending flag that OnEnable picks up.
 * StartMatchOfTheDayGame blocks repeat calls with IsLoading and gives any new game to the PVP game
 * board view.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class MatchOfDayViewModel : ViewModel
{
	public MatchOfDayViewModel()
	{
	}

	protected override void Start()
	{
		base.Start();
		this._staticImages = CommonServiceFactory.GetService<StaticImages>();
		this._textureManager = CommonServiceFactory.GetService<TextureManager>();
		this._suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
		this._suggestedUsersManager.OnPropertyChanged += new Action<string>(this.OnSuggestedUsersManagerPropertyChanged);
		// -1 goes to GetDefaultProfilePicture when no user is set yet, which is the usual state at
		// Start unless the setter has already run.
		int userId = -1;
		if (this._matchOfTheDayUser != null)
		{
			userId = this._matchOfTheDayUser.Id;
		}
		this.UserProfilePicture = this._staticImages.GetDefaultProfilePicture(userId);
		this.UserVanityFrame = this._staticImages.DefaultVanityFrameSprite;
		this.TraitOnePicture = null;
		this.TraitTwoPicture = null;
		// With no user, the GameObject is deactivated directly instead of through TransitionOut; a
		// later "MatchOfTheDayUser" notification that carries a user calls Transition to bring it
		// back.
		if (this._suggestedUsersManager.MatchOfTheDayUser != null)
		{
			this.MatchOfTheDayUser = this._suggestedUsersManager.MatchOfTheDayUser;
		}
		else
		{
			this.gameObject.SetActive(false);
		}
		// UserDisplayName is built from a LocalizationManager string, so it is raised again on a
		// version update; RewardText is not raised again here.
		base.RegisterVersionChangeHandler(delegate (VersionUpdatedEvent evt)
		{
			this.RaisePropertyChanged("UserDisplayName", this.UserDisplayName);
		});
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The flag is cleared before LoadImages so that the call runs on an active object and does
		// not set the flag again.
		if (this._isLoadImagePending)
		{
			this._isLoadImagePending = false;
			this.LoadImages();
		}
	}

	protected override void OnDestroy()
	{
		if (this._suggestedUsersManager != null)
		{
			// The null check covers an object destroyed before Start subscribed.
			this._suggestedUsersManager.OnPropertyChanged -= new Action<string>(this.OnSuggestedUsersManagerPropertyChanged);
		}
		base.OnDestroy();
	}

	public void OnSuggestedUsersManagerPropertyChanged(string property)
	{
		// Other notifications from the shared manager are ignored. The setter has no equality
		// check, so the same user sent again still reloads the images.
		if (property == "MatchOfTheDayUser")
		{
			this.MatchOfTheDayUser = this._suggestedUsersManager.MatchOfTheDayUser;
		}
	}

	public SuggestedUser MatchOfTheDayUser
	{
		get
		{
			return this._matchOfTheDayUser;
		}
		set
		{
			this._matchOfTheDayUser = value;
			// A null user hides the cell only if it is showing, and a user shows it only if it is
			// hidden, so the transitions are not repeated.
			if (this._matchOfTheDayUser == null)
			{
				if (this.gameObject.activeInHierarchy)
				{
					base.TransitionOut(false);
				}
			}
			else
			{
				if (!this.gameObject.activeInHierarchy)
				{
					base.Transition(null, false);
				}
				this.LoadImages();
				// The null-named notification refreshes the derived properties UserDisplayName and
				// RewardText, which have no setters of their own.
				this.RaisePropertyChanged(null, null);
			}
		}
	}

	public void LoadImages()
	{
		// Coroutines need an active GameObject, so while the object is inactive the load is
		// deferred through _isLoadImagePending.
		if (this.gameObject.activeInHierarchy)
		{
			// The frame and traits are reset first so a previous user's images are not shown while
			// new sprites load; the profile picture is not reset and keeps the old sprite until
			// the new one arrives.
			this.UserVanityFrame = this._staticImages.DefaultVanityFrameSprite;
			this.TraitOnePicture = null;
			this.TraitTwoPicture = null;
			if (this._matchOfTheDayUser != null)
			{
				if (!string.IsNullOrEmpty(this._matchOfTheDayUser.PictureMedium))
				{
					base.StartCoroutine(this._textureManager.GetSprite(this._matchOfTheDayUser.PictureMedium, true, delegate (Sprite texture)
					{
						this.UserProfilePicture = texture;
					}));
				}
				else
				{
					this.UserProfilePicture = this._staticImages.GetDefaultProfilePicture(this._matchOfTheDayUser.Id);
				}
				// Trait one comes from Behaviors[0] and trait two from Behaviors[1]. A user with a
				// single behavior fills only TraitOnePicture, so HasTrait becomes true and
				// HasSecondTrait stays false.
				if (this._matchOfTheDayUser.Behaviors != null && this._matchOfTheDayUser.Behaviors.Count > 0 && this._matchOfTheDayUser.Behaviors[0] != null && !string.IsNullOrEmpty(this._matchOfTheDayUser.Behaviors[0].MainMenuImage))
				{
					base.StartCoroutine(this._textureManager.GetSprite(this._matchOfTheDayUser.Behaviors[0].MainMenuImage, delegate (Sprite texture)
					{
						this.TraitOnePicture = texture;
					}));
				}
				if (this._matchOfTheDayUser.Behaviors != null && this._matchOfTheDayUser.Behaviors.Count > 1 && this._matchOfTheDayUser.Behaviors[1] != null && !string.IsNullOrEmpty(this._matchOfTheDayUser.Behaviors[1].MainMenuImage))
				{
					base.StartCoroutine(this._textureManager.GetSprite(this._matchOfTheDayUser.Behaviors[1].MainMenuImage, delegate (Sprite texture)
					{
						this.TraitTwoPicture = texture;
					}));
				}
				// The frame callback assigns whatever sprite it gets, with no null check, unlike
				// the suggested-match cell.
				if (this._matchOfTheDayUser.EquippedVanityItems != null)
				{
					CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(this._matchOfTheDayUser.EquippedVanityItems, delegate (Sprite sprite)
					{
						this.UserVanityFrame = sprite;
					});
				}
			}
		}
		else
		{
			this._isLoadImagePending = true;
		}
	}

	public string UserDisplayName
	{
		get
		{
			if (this._matchOfTheDayUser != null)
			{
				// The presence string is put before the formatted display name, and LeanFormat
				// places this text into the "Start a game with: ~" template.
				string text = this._matchOfTheDayUser.GetPresenceString() + CommodityStringHelper.FormatString(this._matchOfTheDayUser.DisplayName, true, false, false);
				return LocalizationManager.GetString("MatchOfTheDayDynamicTextv2", "Start a game with: ~", "Displayed on the DynamicText label of the Match of the Day Cell followed by the user's name").LeanFormat(new object[]
				{
					text
				});
			}
			return string.Empty;
		}
	}

    public Sprite UserProfilePicture
    {
        get
        {
            return this._userProfilePicture;
        }
        private set
        {
            this._userProfilePicture = value;
            this.RaisePropertyChanged("UserProfilePicture", this.UserProfilePicture);
        }
    }

    public Sprite UserVanityFrame
    {
        get
        {
            return this._userVanityFrame;
        }
        private set
        {
            this._userVanityFrame = value;
            this.RaisePropertyChanged("UserVanityFrame", this.UserVanityFrame);
        }
    }

    public Sprite TraitOnePicture
    {
        get
        {
            return this._traitOnePicture;
        }
        private set
        {
            this._traitOnePicture = value;
            this.RaisePropertyChanged("TraitOnePicture", this.TraitOnePicture);
            // HasTrait is derived from TraitOnePicture, so both are raised together.
            this.RaisePropertyChanged("HasTrait", this.HasTrait);
        }
    }

    public Sprite TraitTwoPicture
    {
        get
        {
            return this._traitTwoPicture;
        }
        private set
        {
            this._traitTwoPicture = value;
            this.RaisePropertyChanged("TraitTwoPicture", this.TraitTwoPicture);
            // HasSecondTrait is derived from TraitTwoPicture and is raised with it.
            this.RaisePropertyChanged("HasSecondTrait", this.HasSecondTrait);
        }
    }

	public bool HasTrait
	{
		get
		{
			return this.TraitOnePicture != null;
		}
	}

	public bool HasSecondTrait
	{
		get
		{
			return this.TraitTwoPicture != null;
		}
	}

	public string RewardText
	{
		get
		{
			// Incentives is null-checked here, as in SuggestedMatchViewModel; only the
			// first incentive is shown, for example "Earn 50 <coin sprite> for playing!".
			if (this._matchOfTheDayUser != null && this._matchOfTheDayUser.Incentives != null && this._matchOfTheDayUser.Incentives.Length > 0 && this._matchOfTheDayUser.Incentives[0] != null)
			{
				return string.Format(LocalizationManager.GetString("MatchOfTheDayRewardLabelv2", "Earn {0} for playing!", "Displays the reward information in the Match of the Day cell"), this._matchOfTheDayUser.Incentives[0].Quantity + " " + CommodityStringHelper.GetColoredSprite(this._matchOfTheDayUser.Incentives[0].CommodityKey, ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue, null));
			}
			return string.Empty;
		}
	}

	public bool IsLoading
	{
		get
		{
			return this._isLoading;
		}
		set
		{
			this._isLoading = value;
			this.RaisePropertyChanged("IsLoading", this.IsLoading);
		}
	}

	public void StartMatchOfTheDayGame()
	{
		// IsLoading blocks repeat taps until the callback runs. The callback clears it whether or
		// not a game came back, and with no game or no board view the cell stays as it is.
		if (this._matchOfTheDayUser != null && !this.IsLoading)
		{
			this.IsLoading = true;
			this._suggestedUsersManager.StartMatchOfTheDayGame(delegate (Game newGame)
			{
				this.IsLoading = false;
				if (newGame != null)
				{
					PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					if (pvpgameBoardView != null)
					{
						pvpgameBoardView.Game = newGame;
						// The cell transitions out before the board is shown.
						this.TransitionOut(false);
						pvpgameBoardView.Show(false);
					}
				}
			});
		}
	}

	private SuggestedUser _matchOfTheDayUser;

	private SuggestedUsersManager _suggestedUsersManager;

	private TextureManager _textureManager;

	private StaticImages _staticImages;

	private bool _isLoading;

	/// <summary>
	/// Set by LoadImages while inactive and cleared by OnEnable, which then loads.
	/// </summary>
	private bool _isLoadImagePending;

	private Sprite _userProfilePicture;

	private Sprite _userVanityFrame;

	private Sprite _traitOnePicture;

	private Sprite _traitTwoPicture;
}
