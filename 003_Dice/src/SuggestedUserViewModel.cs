/*
 * Shows one suggested opponent card with profile picture, vanity frame and level badge. SetData
 * loads the picture at once when the object is active and otherwise defers the load to OnEnable.
 * After HandleParentSegueComplete and PlayFadeOutAnimation, Update watches for the dragged card
 * leaving the viewport. Leaving to the right counts as play and leaving to the left as pass, and
 * either raises PassFadeOutAnimationCompleteEvent. The ProfilePicture setter releases the previous
 * texture unless it is the shared default sprite.
 */
using RentaFen;


using UnityEngine;
using Debug = UnityEngine.Debug;

using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.Game;
using TorneVik.Dice.Common;

public class SuggestedUserViewModel : ViewModel
{
	#region PrivateFields
	
	private Sprite _profilePicture;
	private Sprite _userVanityFrame;
	private SuggestedUser _suggestedUser;
	private TextureManager _textureManager;
	/// <summary>
	/// Shared by all cards. Set from StaticImages on first SetData, then replaced by the per-id
	/// default whenever a user has no large picture, and used by the setter to skip releasing that
	/// sprite.
	/// </summary>
	private static Sprite _defaultProfilePicture;
	private bool _loadImagePending;
	
	[SerializeField] private Animator _fadeOutAnimator;
	private bool _wasPlay;
	
	#endregion

	private int _opponentLevel;
	
	public SuggestedUserViewModel() : base()
	{

	}
	
	public override void SetData(object data)
	{
		base.SetData(data);
		if( _defaultProfilePicture == null )
		{
			_defaultProfilePicture = CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
		}
		_textureManager = CommonServiceFactory.GetService<TextureManager>();
		
		// Compares references, so passing the same user object again skips reloading; null data
		// clears the user but keeps the current picture.
		if(data as SuggestedUser != _suggestedUser)
		{
			_suggestedUser = data as SuggestedUser;
			if (_suggestedUser != null)
			{
				if( gameObject.activeInHierarchy )
				{
					LoadImage();
				}
				else
				{
					_loadImagePending = true;
				}
			}
		}
		// With no user, the level is 0 for the badge, colour and Level bindings.
		_opponentLevel = _suggestedUser != null ? _suggestedUser.StarLevel : 0;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		if( _loadImagePending && _suggestedUser != null )
		{
			_loadImagePending = false;
			if( !string.IsNullOrEmpty(_suggestedUser.PictureLarge) )
			{
				StartCoroutine(_textureManager.GetSprite(_suggestedUser.PictureLarge, true, tex => {
					ProfilePicture = tex;
				}));
			}
			else
			{
				ProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_suggestedUser.Id);
				_defaultProfilePicture = ProfilePicture;
			}
		}
		
		// The frame resets to the default on each enable and is replaced later if LoadVanityFrame
		// returns a sprite.
		_userVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
		LoadVanityFrame();
		_hasExited = false;
		// -1 keeps Update's exit check off until HandleParentSegueComplete records a frame.
		_entryFrameCount = -1;
	}
	
	public void HandleParentSegueComplete()
	{
		_entryFrameCount = Time.frameCount;
	}
	
	private bool _hasExited = false;
	private int _entryFrameCount;
	private void Update()
	{
		// The check starts more than 10 frames after the segue: a segue finishing on frame 100 is
		// first checked on frame 111. PlayFadeOutAnimation must have run before the check.
		if( !_hasExited && _entryFrameCount > 0 && Time.frameCount > _entryFrameCount + 10 && _playedAnimation )
		{
			// Viewport x runs from 0 at the left edge to 1 at the right edge, so x >= 1 means the
			// card passed the right edge and x < 0 the left.
			var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);
			var viewPortPos = Camera.main.ScreenToViewportPoint(screenPos);
			if( viewPortPos.x >= 1f )
			{
				_hasExited = true;
				_wasPlay = true;
				// Needs a Drag component on the same object. _hasExited makes the event fire at
				// most once per enable.
				GetComponent<Drag>().ForceEndDrag();
				OnPassFadeAnimationComplete();
			}
			else if( viewPortPos.x < 0f )
			{
				_hasExited = true;
				_wasPlay = false;
				GetComponent<Drag>().ForceEndDrag();
				OnPassFadeAnimationComplete();
			}
		}
	}
	
	void OnDisable()
	{
		// Resets the animator so a reused card does not keep its faded state.
		_fadeOutAnimator.SetTrigger("Reset");
	}
	
	private void LoadImage()
	{
		
		if( !string.IsNullOrEmpty(_suggestedUser.PictureLarge) )
		{
			StartCoroutine(_textureManager.GetSprite(_suggestedUser.PictureLarge, true, tex => {
				ProfilePicture = tex;
			}));
		}
		else
		{
			ProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_suggestedUser.Id);
			_defaultProfilePicture = ProfilePicture;
		}
		
		LoadVanityFrame();
	}
	
	private void LoadVanityFrame()
	{
		// Only loads when the equipped items give a non-empty frame key; a null sprite from the
		// loader leaves the current frame.
		if (_suggestedUser != null && _suggestedUser.EquippedVanityItems != null && !string.IsNullOrEmpty(_suggestedUser.EquippedVanityItems.GetCommodityKeyForVanityFrame()))
		{
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_suggestedUser.EquippedVanityItems, texture => {
				if (texture != null)
				{
					_userVanityFrame = texture;
					RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
				}
			});
		}
	}

	public Sprite UserVanityFrame
	{
		get { return _userVanityFrame; }
	}
	
	public SuggestedUser SuggestedUser
	{
		get {
			return _suggestedUser;
		}
	}
	
	public Sprite ProfilePicture
	{
        get
        {
		return _profilePicture;
        }
        set
        {
			var previousSprite = _profilePicture;
			_profilePicture = value;
			RaisePropertyChanged("ProfilePicture", ProfilePicture);
			// The previous texture goes back to the TextureManager unless it is null or the shared
			// default.
			if (previousSprite != null && previousSprite != _defaultProfilePicture)
			{
				_textureManager.ReleaseTexture(previousSprite.texture);
			}
        }
	}

	public string Name
	{
		get {
			return _suggestedUser != null ? _suggestedUser.DisplayName : string.Empty;
		}
	}

	public Sprite LevelImage
	{
		get { 
			// Badge sprite and colour are looked up from the level on every read.
			return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_opponentLevel);
		}
	}
	
	public int Level
	{
		get {
			return _opponentLevel;
		}
	}
	
	public Color BadgeTitleColor
	{
		get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_opponentLevel); }
	}



	private bool _playedAnimation;

	public void PlayFadeOutAnimation(bool isPlay)
	{
		_playedAnimation = true;
		_wasPlay = isPlay;
		// Records the direction for OnPassFadeAnimationComplete and enables the exit check in
		// Update.
		_fadeOutAnimator.SetTrigger(isPlay ? "PlayFadeOut" : "PassFadeOut");
	}

	public void OnPassFadeAnimationComplete()
	{
		var evt = new PassFadeOutAnimationCompleteEvent();
		evt.IsPlay = _wasPlay;
		// IsPlay is true for a play (right exit or play fade) and false for a pass.
		DomainEvents.Raise(evt);
	}

	public class PassFadeOutAnimationCompleteEvent : IDomainEvent
	{
		public bool IsPlay;

		#region Generated constructors
		public PassFadeOutAnimationCompleteEvent() : base()
		{
		}
		#endregion
	}
}
