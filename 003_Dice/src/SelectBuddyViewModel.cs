/*
 * Base for the buddy picker screens. Awake looks up PlayerInfoManager and the shared
 * SelectBuddiesChallengeManager and mirrors three of the manager's properties, BuddySelected,
 * IsFeelLucky and IsGiftingGame, into local copies, raising the same names for bindings.
 * Subclasses override UpdateList, OnLoaded and NavigateBack and call LoadData to set the frame.
 * The search term lives in _searchTerm, from which HasEnteredSearchTerm and the check-button state
 * are derived.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Client;
using TorneVik.Client.Services;
using TorneVik.Common;

public class SelectBuddyViewModel : ViewModel
{
	public SelectBuddyViewModel()
	{
	}

	protected virtual void Awake()
	{
		this._playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
		this._selectBuddiesChallengeManager = CommonServiceFactory.GetService<SelectBuddiesChallengeManager>();
		// Each handler copies one value from the manager and re-raises it here. Views bound to
		// this view model thereby follow state that cells change on the manager.
		this._selectBuddiesChallengeManager.OnPropertyChanged += delegate(string propertyName)
		{
			if (propertyName == "BuddySelected")
			{
				this.BuddySelected = this._selectBuddiesChallengeManager.BuddySelected;
				this.RaisePropertyChanged("BuddySelected", this.BuddySelected);
			}
		};
		this._selectBuddiesChallengeManager.OnPropertyChanged += delegate(string propertyName)
		{
			if (propertyName == "IsFeelLucky")
			{
				this.IsFeelLucky = this._selectBuddiesChallengeManager.IsFeelLucky;
				this.RaisePropertyChanged("IsFeelLucky", this.IsFeelLucky);
			}
		};
		this._selectBuddiesChallengeManager.OnPropertyChanged += delegate(string propertyName)
		{
			if (propertyName == "IsGiftingGame")
			{
				this.IsGiftingGame = this._selectBuddiesChallengeManager.IsGiftingGame;
				this.RaisePropertyChanged("IsGiftingGame", this.IsGiftingGame);
			}
		};
	}

	public virtual void OnLoaded()
	{
	}

	public virtual void LoadData()
	{
		this.GetVanityFrame();
	}

	protected virtual void UpdateList(string filter = null)
	{
	}

	protected void GetVanityFrame()
	{
		// This is the StaticImages default frame, not a frame loaded for the player.
		this._playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		this.RaisePropertyChanged("PlayerVanityFrame", this.PlayerVanityFrame);
	}

	public virtual void NavigateBack()
	{
		this.RaiseTrigger("NavigateBack", null);
		// Going back notifies the gift-duplicate view and pops the root view stack. The PvP picker
		// overrides this to only transition out.
		CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel.OnComingBack();
		CommonServiceFactory.GetService<RootViewStack>().Pop(null);
	}

	public Sprite PlayerVanityFrame
	{
		get
		{
			return this._playerVanityFrame;
		}
	}

	public Sprite PlayerPicture
	{
		get
		{
			return this._playerInfoManager.SmallProfilePicture;
		}
	}

	public bool IsGiftingGame
	{
		get
		{
			return this._isGiftingGame;
		}
		set
		{
			this._isGiftingGame = value;
		}
	}

	public bool HasEnteredSearchTerm
	{
		get
		{
			// Every read writes into the shared manager whether _searchTerm is non-empty, with
			// null treated as empty. For example, "" gives false and "a" gives true.
			this._selectBuddiesChallengeManager.HasEnteredSearchTerm = (this._searchTerm ?? string.Empty).Length > 0;
			return this._selectBuddiesChallengeManager.HasEnteredSearchTerm;
		}
	}

	public bool ActivateCheckButton
	{
		get
		{
			// The check button is active once a term is typed or a buddy has been picked.
			return this.HasEnteredSearchTerm || this.BuddySelected;
		}
	}

	public bool BuddySelected
	{
		get
		{
			return this._buddySelected;
		}
		set
		{
			this._buddySelected = value;
		}
	}

	public bool IsFeelLucky
	{
		get
		{
			return this._isFeelLucky;
		}
		set
		{
			this._isFeelLucky = value;
		}
	}

	private PlayerInfoManager _playerInfoManager;

	[SerializeField]
	private HorizontalPageSnapScrollRect scrollRect;

	protected SelectBuddiesChallengeManager _selectBuddiesChallengeManager;

	private Sprite _playerVanityFrame;

	private bool _isGiftingGame;

	private bool _buddySelected;

	private bool _isFeelLucky;

	protected string _searchTerm = string.Empty;
}
