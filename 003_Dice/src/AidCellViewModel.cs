/*
 * Presents one aid inbox entry as a list cell. SetData stores the entry, resets the profile
 * picture and vanity frame to shared defaults, and then starts asynchronous loads that replace
 * them and raise property-changed notifications. A profile picture loads through a coroutine only
 * while the cell is active, so OnEnable retries the load. A loaded picture is released through
 * TextureManager when it is replaced, but the default picture is never released. The help and
 * receive actions, and the received state, are passed to an AidViewModel fetched from the service
 * factory.
 */
using UnityEngine;
using Dice.Client;
using TorneVik.Dice.Common;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class AidCellViewModel : RentaFen.ViewModel 
{
	private BaseAidInboxEntry _playerInfo;
	private Sprite _playerProfilePicture;
	private Sprite _playerVanityFrame;

	/// <summary>
	/// Fetched only once per cell, using the FriendName of the first entry it is given, so later
	/// entries reuse the same default picture.
	/// </summary>
	private Sprite _defaultProfilePicture;
	/// <summary>
	/// Static, so every cell shares one default frame, loaded on the first call to SetData.
	/// </summary>
	private static Sprite _defaultVanityFrame;

	private AidViewModel _parentViewModel;

	public AidCellViewModel()
	{}

	protected override void OnEnable()
	{
		base.OnEnable();
		if ((_playerInfo != null) && (!string.IsNullOrEmpty(_playerInfo.FriendImage)))
		{
			GetProfilePicture();
		}
	}

	public override void SetData(object data)
	{
		_playerInfo = (BaseAidInboxEntry)data;

		if (_defaultProfilePicture == null) {
			_defaultProfilePicture = TorneVik.Common.CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_playerInfo.FriendName);
		}
		// Releases the previous entry's downloaded picture before the cell falls back to the
		// default.
		if (_playerProfilePicture != null && _playerProfilePicture != _defaultProfilePicture) // Default profile picture is a singleton that stays in memory.
		{
			CommonServiceFactory.GetService<TextureManager>().ReleaseTexture(_playerProfilePicture.texture);
		}
		_playerProfilePicture = _defaultProfilePicture;
		
		if (_defaultVanityFrame == null) {
			_defaultVanityFrame = TorneVik.Common.CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		}
		_playerVanityFrame = _defaultVanityFrame;
		
		// The default stays visible until the download callback replaces it.
		if ((_playerInfo != null) && (!string.IsNullOrEmpty(_playerInfo.FriendImage)))
		{
			GetProfilePicture();
		}

		if (_playerInfo != null && _playerInfo.EquippedVanityItems != null)
		{
			TorneVik.Common.CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_playerInfo.EquippedVanityItems, 
			                                                                                                            texture =>
			                                                                                                            { 
				// A null result leaves the default frame in place and sends no notification.
				if (texture != null) 
				{ 
					_playerVanityFrame = texture; 
					RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame); 
				} 
			});
		}

		// Until this runs, IsReceivedAid reports false, so the subtitle reads as needed rather
		// than sent.
		_parentViewModel = TorneVik.Common.CommonServiceFactory.GetService<AidViewModel>();

		RaisePropertyChanged("AwardTextSubtitle", AwardTextSubtitle);
	}

	public void HelpAndAsk()
	{
		_parentViewModel.HelpAndAsk(_playerInfo);
	}

	public void ReceiveAidAndSend()
	{
		_parentViewModel.ReceiveAidAndSend(_playerInfo);
	}

	public bool IsReceivedAid
	{
		get
		{
			return (_parentViewModel != null && _parentViewModel.IsReceivedAid(_playerInfo));
		}
	}

	public Sprite PlayerProfilePicture
	{
		get
		{
			return _playerProfilePicture;
		}
	}

	public Sprite PlayerVanityFrame 
	{
		get
		{
			return _playerVanityFrame;
		}
	}

	public string AwardTextSubtitle
	{ 
	 	get 
	 	{
			// Chooses the "Sent" text for aid already received and the "Needs" text otherwise;
			// both format the entry's commodity credit.
			if (IsReceivedAid)
			{
				return string.Format(LocalizationManager.GetString("AidCellReceivedSubtitle", "Sent {0}", "Subtitle describing how many of a commodity credit is received.}"), _playerInfo.CommodityCredit.FormatName());
			}
			else
			{
				return string.Format(LocalizationManager.GetString("AidCellSubtitle", "Needs {0}", "Subtitle describing how many of a commodity credit is needed.}"), _playerInfo.CommodityCredit.FormatName());
			}
		} 
	}

	private void GetProfilePicture() 
	{
		// Unity cannot start a coroutine on an inactive object, so this only notifies; OnEnable
		// starts the load once the cell becomes active.
		if (!gameObject.activeInHierarchy)
		{
			RaisePropertyChanged ("PlayerProfilePicture", null);
			return;
		}

		var textureManager = CommonServiceFactory.GetService<TextureManager>();
		
		if (_playerProfilePicture != null && _playerProfilePicture != _defaultProfilePicture) // Default profile picture is a singleton that stays in memory.
		{
			textureManager.ReleaseTexture(_playerProfilePicture.texture);
		}
		
		// Captures the entry so the callback can tell whether the cell was given a different entry
		// while the download ran; in that case the sprite is released and dropped.
		BaseAidInboxEntry requestedInfo = _playerInfo;
		StartCoroutine(textureManager.GetSprite (_playerInfo.FriendImage, true, (Sprite sprite) =>
		                                                                                {
			if (requestedInfo != _playerInfo)
			{
				if (sprite != null)
				{
					textureManager.ReleaseTexture(sprite.texture);
				}
				return;
			}
			_playerProfilePicture = sprite;
			RaisePropertyChanged ("PlayerProfilePicture", PlayerProfilePicture); 
		}));
	}

	public string PlayerName
	{
		get
		{
			// SetData must have run first, since _playerInfo is read without a null check.
			return _playerInfo.FriendName;
		}
	}
}
