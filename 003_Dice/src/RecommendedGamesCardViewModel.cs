/*
 * Drives one card in the recommended games stack from the SuggestedUser given to SetData. SetData
 * caches services, loads the profile picture and the vanity frame and dice sprites, and subscribes
 * to vanity item changes; a sprite that must be fetched arrives later through a callback that
 * raises its property. CardType maps the user's type to a card kind and, as a side effect, sets
 * the flags behind the Active properties, so those flags are only current after CardType has been
 * read; each text property reads it first. Play, Later and cancel are sent up the hierarchy as
 * messages, and the end of the swipe animation is reported as a PassFadeOutAnimationCompleteEvent
 * domain event.
 */
using System;
using System.Runtime.CompilerServices;
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;
using DomainEvents = TorneVik.Client.Services.DomainEvents;

public class RecommendedGamesCardViewModel : ViewModel
{
	/// <summary>
	/// Animator for the swipe-out; PlayFadeOutAnimation enables it before setting a trigger.
	/// </summary>
	[SerializeField]
	private Animator _recommendedGamesCardAnimator;

	/// <summary>
	/// Action of the last swipe, kept so OnPassFadeAnimationComplete can report it once the
	/// animation ends.
	/// </summary>
	private RecommendedGamesModuleViewModel.RecommendedGameAction _action;
	/// <summary>
	/// Static, so it is shared by every card; it holds the generic default, and
	/// ProfilePicture compares against it to decide which textures to release.
	/// </summary>
	private static Sprite _defaultProfilePicture;
	private TextureManager _textureManager;
	private DownloadableContentManager _downloadableContentManager;
	private VanityItemManager _vanityItemManager;
	private SuggestedUser _suggestedUser;
	private int _opponentLevel;
	private Sprite _userVanityFrame;
	private Sprite _userVanityDice;
	private Sprite _profilePicture;
	/// <summary>
	/// Per-user default picture, set when the user has no large picture URL; ProfilePicture never
	/// releases its texture.
	/// </summary>
	private Sprite _userDefaultProfilePicture;
	/// <summary>
	/// True when a user was assigned while the card was inactive, so that user's images still have
	/// to be loaded by a later SetData.
	/// </summary>
	private bool _imageLoadPending;

	/// <summary>
	/// Visibility flags, written only by ActivateBindings, which CardType calls on every read.
	/// </summary>
	private bool _bottomContentTextActive;
	private bool _vanityDiceActive;
	private bool _scoreActive;
	private bool _fullContextTextActive;
	private bool _topContextTextActive;
	
	/// <summary>
	/// Argument order is full text, top text, bottom text, vanity dice, score. No change is raised
	/// here, so bindings see the values only when they next read the properties.
	/// </summary>
	private void ActivateBindings(bool fullText, bool topText, bool bottomText, bool vanityDice, bool avgScore)
	{
		_bottomContentTextActive = bottomText;
		_vanityDiceActive = vanityDice;
        _scoreActive = avgScore;
		_fullContextTextActive = fullText;
		_topContextTextActive = topText;
	}

    public override void SetData(object data)
	{
		base.SetData(data);

		// The shared default is fetched once, by the first SetData of any card.
		if (_defaultProfilePicture == null)
		{
			_defaultProfilePicture = CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
		}

		_textureManager = CommonServiceFactory.GetService<TextureManager>();
		_downloadableContentManager = CommonServiceFactory.GetService<DownloadableContentManager>();
		_vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();

		// Data that is not a SuggestedUser becomes null, which clears the card: CardType turns
		// Unknown and the level drops to 0.
		var suggestedUser = data as SuggestedUser;
		
		// Images are only reloaded when the user reference changes or a load is still pending, so
		// rebinding the same user keeps the textures already loaded.
		if (suggestedUser != _suggestedUser || _imageLoadPending)
		{
			_suggestedUser = suggestedUser;
			// Example: user A bound while inactive sets this flag; a later SetData with A while
			// active passes the check above only because of the flag, then loads the images and
			// clears it.
			_imageLoadPending = _suggestedUser != null && !gameObject.activeInHierarchy;
			
			// LoadImage starts a coroutine, which Unity only allows on an active object, so an
			// inactive card keeps the new user and loads on a later SetData.
			if (_suggestedUser != null && gameObject.activeInHierarchy)
			{
				LoadImage();
			}
		}
		
		// With no user the level is 0, which LevelImage also uses.
		_opponentLevel = _suggestedUser != null ? _suggestedUser.StarLevel : 0;

		// The handler is removed before it is added, so each card holds one subscription.
		CommonServiceFactory.GetService<VanityItemManager>().OnPropertyChanged -= OnVanityItemPropertyChanged;
		CommonServiceFactory.GetService<VanityItemManager>().OnPropertyChanged += OnVanityItemPropertyChanged;
	}

	/// <summary>
	/// A "VanityMaps" change can alter frame, dice and dice name, so every property is re-raised.
	/// </summary>
	private void OnVanityItemPropertyChanged(string property)
	{
		if (property == "VanityMaps")
		{
			RaiseAllPropertiesChanged();
		}
	}

	/// <summary>
	/// Unsubscribes from the VanityItemManager so a destroyed card gets no more vanity events.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_vanityItemManager != null)
		{
			_vanityItemManager.OnPropertyChanged -= OnVanityItemPropertyChanged;
		}
	}

	/// <summary>
	/// Card kinds returned by CardType; Unknown covers a missing user and any user type without its
	/// own case.
	/// </summary>
	public enum RecommendedGamesCardType
	{
        Unknown,
		MatchOfTheDay,
		FacebookFriends,
		PhantomGames,
		Buddies,
        SmartMatch
	}

	/// <summary>
	/// Bot maps to SmartMatch, FacebookFriendsWithoutAccounts to PhantomGames, Facebook to
	/// FacebookFriends, and MatchOfTheDay and Buddy keep their names.
	/// </summary>
	public RecommendedGamesCardType CardType
	{
		get
		{
            // This return comes before any ActivateBindings call, so the flags keep the values
            // stored by the last read.
            if (_suggestedUser == null)
            {
                return RecommendedGamesCardType.Unknown;
            }

			switch (_suggestedUser.Type)
			{
                // A Bot card shows top text, vanity dice and score, but no full or bottom text.
                case SuggestedUserType.Bot:
                ActivateBindings(false, true, false, true, true);
                return RecommendedGamesCardType.SmartMatch;

                case SuggestedUserType.MatchOfTheDay:
                    ActivateBindings(false, true, true, false, false);
                    return RecommendedGamesCardType.MatchOfTheDay;

                case SuggestedUserType.FacebookFriendsWithoutAccounts:
                    ActivateBindings(true, false, false, false, false);
                    return RecommendedGamesCardType.PhantomGames;
                case SuggestedUserType.Facebook:
					ActivateBindings(true, false, false, false, false);
					return RecommendedGamesCardType.FacebookFriends;
				case SuggestedUserType.Buddy:
                    // Placeholder until we get better information about opponent types
					ActivateBindings(false, true, true, false, false);
					return RecommendedGamesCardType.Buddies;
                default:
					ActivateBindings(false, false, false, false, false);
					return RecommendedGamesCardType.Unknown;
			}
		}
	}

	/// <summary>
	/// The frame comes from the VanityItemManager callback when the frame slot holds a key, and
	/// from the classic frame otherwise; each path raises UserVanityFrame once a sprite is set.
	/// </summary>
	private void LoadVanityFrame()
	{
		if (_suggestedUser != null && _suggestedUser.EquippedVanityItems != null)
		{
            // Gets a valid string if there is an item equipped in the Frame slot, otherwise, that slot is empty
			if (!string.IsNullOrEmpty(_suggestedUser.EquippedVanityItems.GetCommodityKeyForVanityFrame()))
			{
                // Given the valid commodityKey of the Vanity Frame, get it's texture
                CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_suggestedUser.EquippedVanityItems,
                                                            (texture) =>
                {
                    // A null texture leaves the previous frame in place and raises nothing.
                    if (texture != null)
                    {
                        _userVanityFrame = (texture == null) ?
                                        // User is missing frame data so use default
                                                CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite :
                                        // Use equipped vanity frame
                                                texture;

                        RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
                    }
                });
			}
			else // Empty slot in the model data means the user needs the default/classic frame
			{
                UseClassicVanityFrame();
			}
		}
		else // There is no vanity data to check, so User needs the default/classic frame
		{
            UseClassicVanityFrame();
			
		}
	}

	/// <summary>
	/// Assigns the built-in frame and notifies bindings at once, with no download.
	/// </summary>
	private void UseClassicVanityFrame()
	{
        _userVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
	}

	/// <summary>
	/// The classic dice key maps to the built-in die sprite. Any other key is looked up in the
	/// downloadable content manifest and its large thumbnail is fetched asynchronously, raising
	/// UserVanityDice when it arrives. The synchronous assignments raise no change themselves.
	/// </summary>
	private void LoadVanityDice()
	{
		if (_suggestedUser != null && _suggestedUser.EquippedVanityItems != null)
		{
            // Gets a valid string if there is an item equipped in the Dice slot, otherwise, that slot is empty
			if (!string.IsNullOrEmpty(_suggestedUser.EquippedVanityItems.GetCommodityKeyForVanityDice()))
			{
                // The classic key is checked before any manifest lookup, so the classic dice never
                // needs a download.
                if (_suggestedUser.EquippedVanityItems.GetCommodityKeyForVanityDice() ==
						VanityItemManager.ClassicVanityDiceCommodityKey)
				{
                    _userVanityDice = CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite;
				}
				else
				{	
					var vanityItemContent = _downloadableContentManager
                        .GetContentManifestItem(_suggestedUser.EquippedVanityItems.GetCommodityKeyForVanityDice());

					// A key with no manifest item leaves the previous dice sprite unchanged.
					if (vanityItemContent != null)
					{
						_textureManager.GetSpriteAsync(vanityItemContent.ThumbnailLargeUrl, (texture) =>
                        {
                            _userVanityDice = texture;
                            RaisePropertyChanged("UserVanityDice", UserVanityDice);
                        });
					}
				}
			}
		}
		else // There is no vanity data to check, so User needs the default/classic dice
		{
            _userVanityDice = CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite;
		}
	}

	public SuggestedUser SuggestedUser
	{
		get { return _suggestedUser; }
	}

	public Sprite UserVanityFrame
	{
		get
		{
			return _userVanityFrame;
		}
	}

	public Sprite UserVanityDice
	{
		get
		{
			return _userVanityDice;
		}
	}

	/// <summary>
	/// Needs a non-null _suggestedUser; SetData only calls it in that case. A large picture URL is
	/// fetched by a coroutine whose callback sets ProfilePicture, and the frame and dice loads
	/// start right after without waiting for the picture.
	/// </summary>
	private void LoadImage()
	{
        if (!String.IsNullOrEmpty(_suggestedUser.PictureLarge))
        {
            StartCoroutine(_textureManager.GetSprite(_suggestedUser.PictureLarge, true, (tex) =>
                {
                    ProfilePicture = tex;
                }));
        }
        else
        {
            // This user's default is kept per card, so ProfilePicture will not release it when it
            // is later replaced.
            var defaultPicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_suggestedUser.Id);
            ProfilePicture = defaultPicture;
            _userDefaultProfilePicture = defaultPicture;
        }
		LoadVanityFrame ();
		LoadVanityDice ();
	}
	
	/// <summary>
	/// Each assignment raises ProfilePicture, then releases the old sprite's texture through the
	/// TextureManager unless it is null, the shared default or this card's user default. Example:
	/// replacing downloaded picture A with B releases A, while replacing the per-user default keeps
	/// it.
	/// </summary>
	public Sprite ProfilePicture
	{
		get
		{
			return _profilePicture;
		}
		set
		{
			var oldValue = _profilePicture;
			_profilePicture = value;
			RaisePropertyChanged("ProfilePicture", ProfilePicture);
			
			// Free old texture
			if (oldValue != null && oldValue != _defaultProfilePicture && oldValue != _userDefaultProfilePicture)
			{
                _textureManager.ReleaseTexture(oldValue.texture);
			}
		}
	}
	
	/// <summary>
	/// Badge sprite for the opponent level, which is 0 when the card has no user.
	/// </summary>
	public Sprite LevelImage
	{
		get
		{
			return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_opponentLevel);
		}
	}
	
	public int Level
	{
		get
		{
			return _opponentLevel;
		}
	}

	/// <summary>
	/// Play fires "PlaySwipe"; Defer and Dismiss both fire "LaterSwipe". The action is stored for
	/// the completion event.
	/// </summary>
	public void PlayFadeOutAnimation(RecommendedGamesModuleViewModel.RecommendedGameAction action)
	{
		_action = action;
		
		_recommendedGamesCardAnimator.enabled = true;
		_recommendedGamesCardAnimator.SetTrigger(_action == RecommendedGamesModuleViewModel.RecommendedGameAction.Play ? "PlaySwipe" : "LaterSwipe");
	}

	/// <summary>
	/// Reports the stored action. If PlayFadeOutAnimation never ran, the action is 0, which matches
	/// no RecommendedGameAction member.
	/// </summary>
	public void OnPassFadeAnimationComplete()
	{ 
		var evt = new PassFadeOutAnimationCompleteEvent();
		evt.Action = _action;
		
		TorneVik.Client.Services.DomainEvents.Raise(evt);
	}

	/// <summary>
	/// Carries the swipe action to domain event handlers; RecommendedGamesModuleViewModel registers
	/// one in its Start.
	/// </summary>
	public class PassFadeOutAnimationCompleteEvent : IDomainEvent
	{
		public RecommendedGamesModuleViewModel.RecommendedGameAction Action;
	}

	/// <summary>
	/// The named cases read _suggestedUser without a null check; they are only reached for a user
	/// because CardType returns Unknown for null. Facebook, phantom and match of the day titles add
	/// a coloured BonusRolls sprite.
	/// </summary>
	public string CardTitle
	{
		get
		{
			switch (CardType)
			{
				case RecommendedGamesCardType.Buddies:
                    return _suggestedUser.Name;
				case RecommendedGamesCardType.FacebookFriends:
					return CommodityStringHelper.GetColoredSprite(
						"BonusRolls",
						ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue) +
						" " + _suggestedUser.Name;
				case RecommendedGamesCardType.MatchOfTheDay:

					return string.Format(LocalizationManager.GetString("RecommendedGamesCardMatchOfTheDayTitle", "{0} Match of the Day", "Displays Match of the Day Title in Recommended Games Card"),
						" " + CommodityStringHelper.GetColoredSprite(
						"BonusRolls",
						ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue));
				case RecommendedGamesCardType.PhantomGames:
					return CommodityStringHelper.GetColoredSprite(
						"BonusRolls",
						ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue) +
						" " + _suggestedUser.Name;
                case RecommendedGamesCardType.SmartMatch:
                    return _suggestedUser.Name;
				default:
					return _suggestedUser != null ? _suggestedUser.Name : string.Empty;
			}
		}
	}
	
	/// <summary>
	/// The SmartMatch line is chosen at random on every read, so repeated reads can return
	/// different text.
	/// </summary>
	public string TopContentText
	{
		get
		{
			switch (CardType)
			{
			case RecommendedGamesCardType.Buddies:
			    return "Extend your rivalry to rank 2";
			case RecommendedGamesCardType.MatchOfTheDay:
			    return string.Format(LocalizationManager.GetString("RecommendedGamesCardMatchOfTheDayDescription", "Start a game with <b>{0}</b>","Recommended Games Card Match of the Day description"), " " + _suggestedUser.Name);
            case RecommendedGamesCardType.SmartMatch:
                    var smartMatchContextText = new string[]{
                        "Online now",
                        "Plays back quickly",
                        "Friends with your friend Mike"};

                    return smartMatchContextText[UnityEngine.Random.Range(0, 2)];
			default:	
				return string.Empty;
				
			}
		}
	}

	/// <summary>
	/// Only FacebookFriends and PhantomGames cards have full text; every other kind returns an
	/// empty string.
	/// </summary>
	public string FullContentText
	{
		get
		{
			switch (CardType)
			{
			    case RecommendedGamesCardType.FacebookFriends:
				    return LocalizationManager.GetString("RecommendedGamesCardFacebookGamesFullContextText",
                                                "Start a rivalry with your Facebook Friend", "Recommended Games Card Facebook Friends FullContext Text");
			    case RecommendedGamesCardType.PhantomGames:
				    return string.Format(LocalizationManager.GetString("RecommendedGamesCardPhantomGamesFullContextText",
                                                "Play with {0} and earn 3 {1} bonus rolls when the player plays back", "Recommended Games Card PhantomGames FullContext Text"),
								_suggestedUser.Name, CommodityStringHelper.GetColoredSprite("BonusRolls", ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue));
			    default:
				return string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Returns a random entry from a fixed list on every read rather than a value from the user
	/// data; WinRateValue works the same way.
	/// </summary>
	public string AvgScoreValue
	{
		get
		{
			var headerData = new string[]{
				"220",
				"230",
				"180",
				"150",
				"200",
				"210",
				"100",
				"120",
				"130",
				"70"};
			
			return headerData[UnityEngine.Random.Range(0, 9)];
		}
	}
	
	public string WinRateValue
	{
		get
		{
			var winrData = new string[]{
				"80%",
				"50%",
				"60%",
				"35%",
				"70%",
				"30%",
				"20%",
				"90%",
				"65%",
				"75%"};
			
			return winrData[UnityEngine.Random.Range(0, 9)];
		}
	}

	/// <summary>
	/// FacebookFriends and PhantomGames fall through to the default, which returns the user's name,
	/// or an empty string when there is no user.
	/// </summary>
	public string BottomContentText
	{
		get
		{
			switch (CardType)
			{
			    case RecommendedGamesCardType.Buddies:
				    return "Rank Information";
			    case RecommendedGamesCardType.MatchOfTheDay:
				    return string.Format(LocalizationManager.GetString("RecommendedGamesCardMatchOfTheDayBottomText",
					 "Earn 2 {0} for playing!", "Recommended Games Card Match of the Day bottom text"),
						 (" " + CommodityStringHelper.GetColoredSprite("BonusRolls", ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue)));
			    case RecommendedGamesCardType.FacebookFriends:
			    case RecommendedGamesCardType.PhantomGames:
					
			    default:
				    return _suggestedUser != null ? _suggestedUser.Name : string.Empty;				
			}
		}
	}

    // Determine what components get shown for each respective card
	public bool BottomContentTextActive
	{
		get
		{
			return _bottomContentTextActive;
		}
	}
	
	/// <summary>
	/// Shares its flag with VanityDiceActive; ScoreTitleActive likewise shares ScoreActive's flag.
	/// </summary>
	public bool VanityDiceTitleActive
	{
		get
		{
			return _vanityDiceActive;
		}
	}
	
	public bool VanityDiceActive
	{
		get
		{
			return _vanityDiceActive;
		}
	}
	
	public bool ScoreActive
	{
		get
		{
            return _scoreActive;
		}
	}
	
	public bool ScoreTitleActive
	{
		get
		{
            return _scoreActive;
		}
	}
	
	public bool FullContextTextActive
	{
		get
		{
			return _fullContextTextActive;
		}
	}
	
	public bool TopContentTextActive
	{
		get
		{
			return _topContextTextActive;
		}
	}

	/// <summary>
	/// The VanityDice type name is used as the category key; the equipped item is looked up only
	/// when that category lists at least one item, otherwise an empty string is returned.
	/// </summary>
	public string VanityDiceName
	{
		get
		{
			string vanityDice = VanityItem.VanityItemType.VanityDice.ToString();

			if (_vanityItemManager != null && _vanityItemManager.GetAllVanityItemsList(vanityDice).Count > 0)
			{
				return _vanityItemManager.GetEquippedVanityItemForSuggestedUser(_suggestedUser, vanityDice).CommodityName;
			}
			
			return string.Empty;
		}
	}

    /// <summary>
    /// These send messages up the transform hierarchy, so a parent component needs a method named
    /// ReceivedClickPlay, ReceivedClickDefer or DismissCurrent to react;
    /// RecommendedGamesModuleViewModel defines all three.
    /// </summary>
    public void ClickPlay()
    {
        SendMessageUpwards("ReceivedClickPlay");
    }

    public void ClickLater()
    {
        SendMessageUpwards("ReceivedClickDefer");
    }

    public void Cancel()
    {
        SendMessageUpwards("DismissCurrent");
    }
}
