/*
 * Drives a confirmation dialog for wagering games in one of four modes: starting a game,
 * confirming a rematch, accepting a received challenge, or acknowledging a declined challenge.
 * Each Show method sets its mode flag, which clears the others, and stores the OK and cancel
 * callbacks. It then refreshes tier, opponent and avatar data from PVPWageringManager, raises
 * every property change and pushes the dialog onto the root view stack. The bound properties
 * derive text, sprites, colors and rewards from the selected tier key and opponent. The button
 * handlers pop the dialog and run a stored callback; decline and close also clear the selected
 * opponent.
 */
using UnityEngine;
using System.Linq;
using System;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class PVPWageringDialogViewModel : RentaFen.ViewModel
{
	/// <summary>
	/// Registers this instance both as a service and as the dialog held by Views, which is how
	/// other code, such as the lobby cell's rematch button, reaches it.
	/// </summary>
	protected void Awake()
	{ 
		CommonServiceFactory.Register(this);
		CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel = this;
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		Refresh();
	}
	
	// Binding Values Start //
	[SerializeField]
	private ColorDatabase _colorDatabase;
	/// <summary>
	/// Both managers are set asynchronously in OnLoaded once their services exist; the tier sprite
	/// and color getters dereference _assetsManager, so they need it set first.
	/// </summary>
	private PvpWageringAssetsManager _assetsManager;
	private PVPWageringManager _pvpWageringManager;
	/// <summary>
	/// Copy of the manager's SelectedOpponent taken in UpdateOpponent; null means no opponent,
	/// which the level, avatar and challenge-text members each check for.
	/// </summary>
	private PvPWageringBuddy _opponentInfo;
	
	private bool _isLoading = false;
	
	public Sprite OpponentPicture { get { return _opponentPicture; } }
	public Sprite OpponentVanityFrame { get { return _opponentVanityFrame; } }
	
	public Sprite OpponentLevelImage {
		get
		{
			// With no opponent the badge falls back to level 1. With an opponent it follows the
			// Level shown in OpponentLevel.
			return (_opponentInfo == null) ? CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(1) : CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_opponentInfo.Level);
		}
	}
		
	public string OpponentLevel {
		get
		{
			return (_opponentInfo == null) ? string.Empty : _opponentInfo.Level.ToString();
		}
	}
	
		
	/// <summary>
	/// Tier key copied in UpdateTier; it stays empty, or keeps the previous tier's key, when no
	/// tier is selected, and every tier-themed getter looks its asset up by it.
	/// </summary>
	string _tierKey = string.Empty;
	
	public Sprite TierBanner { get { return _assetsManager.GetTierBanner(_tierKey); } }
	public Sprite TierStroke { get { return _assetsManager.GetStroke(_tierKey); } }
	public Sprite CommodityBg { get { return _assetsManager.GetCommodityBg(_tierKey); } }
	public Sprite SubmitButtonBackground { get { return _assetsManager.GetSubmitButtonBackground(_tierKey); } }
	/// <summary>
	/// Colors take two lookups: the assets manager maps the tier key to a color key, then
	/// ColorDatabase maps that key to an entry whose colorValue is returned.
	/// </summary>
	public Color TierColor { get { return ColorDatabase.Asset.GetEntry(_assetsManager.GetColorKey(_tierKey)).colorValue; } }
	public Color SubmitButtonColor { get { return ColorDatabase.Asset.GetEntry(_assetsManager.GetSubmitLabelColorKey(_tierKey)).colorValue; } }
	public Sprite CommodityIcon { get { return _assetsManager.CommodityIcon; } }
	public Sprite RewardIcon { get { return CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetRewardIcon(_tierKey); } }
	
	/// <summary>
	/// This and the next two getters return "0" until both a manager and a selected tier exist;
	/// otherwise they ask PvpWageringGameRewards for the winner's amount of one commodity.
	/// </summary>
	public string DiamondReward 
	{ 
		get 
		{
			if(_pvpWageringManager != null && (_pvpWageringManager.SelectedTier != null))
				return PvpWageringGameRewards.GetWinnerReward(_pvpWageringManager.SelectedTier, "DiamondDice").ToString(); 
			else
				return "0";
		} 
	}
	
	public string StarsReward 
	{ 
		get 
		{
			if(_pvpWageringManager != null && (_pvpWageringManager.SelectedTier != null))
				return PvpWageringGameRewards.GetWinnerReward(_pvpWageringManager.SelectedTier, "Stars").ToString(); 
			else
				return "0";
		} 
	}
	
	public string BonusRollReward 
	{ 
		get 
		{
			if(_pvpWageringManager != null && (_pvpWageringManager.SelectedTier != null))
				return PvpWageringGameRewards.GetWinnerReward(_pvpWageringManager.SelectedTier, "BonusRoll").ToString(); 
			else
				return "0";
		} 
	}
	
	/// <summary>
	/// Free entry takes precedence: when the manager can create a free game, the localized word
	/// Free is shown instead of a number. Otherwise the wager is the tier's BonusRoll amount.
	/// </summary>
	public string WagerAmount 
	{ 
		get 
		{
			if(IsFreeEntry)
				return LocalizationManager.GetString("Free");
			
			if(_pvpWageringManager.SelectedTier != null)
				return PvpWageringGameRewards.GetWager(_pvpWageringManager.SelectedTier, "BonusRoll").ToString();
			else
				return "0";
		} 
	}
	
	public string WagerCommodity 
	{ 
		get 
		{ 
			return LocalizationManager.GetString("MultipleBonusRolls", "Bonus Rolls", "Label for bonus rolls as a wager commodity");
		} 
	}
	
	public string RewardLabel 
	{ 
		get 
		{ 
			// The same label slot reads as a rematch question in rematch mode and as a
			// winner-rewards heading in every other mode.
			if(_confirmRematch)
				return LocalizationManager.GetString("WageringRematchConfirmation", "Rematch this game?", "Label for a rematch in a High Roller game confirmation dialog.");
			else
				return LocalizationManager.GetString("WinnerRewardLabel", "Winner Gets", "Label for winner rewards in a new High Roller game confirmation dialog.");
		} 
	}
	
	public string ConfirmButtonText
	{ 
		get 
		{ 
			return LocalizationManager.GetString("Accept", "Accept", "Used on confirm dialogs to accept.");
		} 
	}
	
	public string DeclineButtonText
	{ 
		get 
		{ 
			return LocalizationManager.GetString("Decline", "Decline", "Used on confirm dialogs to decline.");
		} 
	}
	
	/// <summary>
	/// Each mode setter calls ResetBoolStates first, so setting one flag clears the other three and
	/// publishes all four as false before storing the new value. At most one mode is true at a
	/// time. The new value itself is published by RaiseAllPropertiesChanged in the Show methods.
	/// </summary>
	public bool GameStart 
	{
		get
		{
			return _gameStart; 
		}
		private set
		{
			ResetBoolStates();
			_gameStart = value;
		}
	}
	
	public bool ConfirmRematch 
	{
		get
		{
			return _confirmRematch; 
		}
		private set
		{
			ResetBoolStates();
			_confirmRematch = value;
		}
	}
	
	public bool AcceptChallenge 
	{
		get
		{
			return _acceptChallenge; 
		}
		private set
		{
			ResetBoolStates();
			_acceptChallenge = value;
		}
	}
	
	public bool ChallengeDeclined 
	{
		get
		{
			return _challengeDeclined; 
		}
		private set
		{
			ResetBoolStates();
			_challengeDeclined = value;
		}
	}
	
	/// <summary>
	/// Text is chosen in priority order: game start with an opponent, declined challenge, received
	/// challenge with an opponent, then a random-opponent line when no opponent is selected, else
	/// empty. The ~ marks in the templates are filled by LeanFormat with the opponent name and, for
	/// a received challenge, with the localized tier name stored under "Tier_" plus TierName.
	/// </summary>
	public string ChallengeDetails 
	{ 
		get 
		{ 
			if(_gameStart && _opponentInfo != null)
				return LocalizationManager.GetString("WageringChallengeConfirmation", "Do you want to start a Game with ~?.", "Confirmation text for a new High Roller game.").LeanFormat( _opponentInfo.DisplayName);
			else if(_challengeDeclined)
				return LocalizationManager.GetString("LuckyMatchConfirmation", "We will find an opponent for you.", "Text for confirmation dialog from a declined wagering game.");
			else if(_acceptChallenge && _opponentInfo != null)
				return LocalizationManager.GetString("WageringChallengeAcceptConfirmation", "~ wants to challenge you to a ~ Wagering Game!", "Confirmation text when challenged to a new High Roller game.").LeanFormat(_opponentInfo.DisplayName, LocalizationManager.GetString("Tier_" + _pvpWageringManager.SelectedTier.TierName, "Tier_Bronze", null));
			else if (_pvpWageringManager.SelectedOpponent == null)
				return LocalizationManager.GetString("RandomOpponent", "Challenging: ???", "This text appears when the user selects 'Im feeling lucky' in the High Rollers lobby opponent selection screen");
			else
				return string.Empty;
		} 
	}
	
	/// <summary>
	/// Set by every Show method. OnOK runs the OK callback and OnDecline the cancel callback after
	/// popping; OnClose runs neither.
	/// </summary>
	public Action OnOkCallback { get; set; }
	public Action OnCancelCallback { get; set; }
	
	
// Binding Value End //

	public bool IsFreeEntry {
		get 
		{
			return _pvpWageringManager.CanCreateFreeGame();
		} 
	}
		
	/// <summary>
	/// Publishes free-entry state and challenge text just before the dialog appears, since both are
	/// computed from the manager's current state on each read.
	/// </summary>
	public override void OnWillTransitionIn() 
	{
		base.OnWillTransitionIn();
		RaisePropertyChanged("IsFreeEntry", IsFreeEntry);
		RaisePropertyChanged("ChallengeDetails", ChallengeDetails);
	}
	
	/// <summary>
	/// Until the wagering manager arrives, UpdateTier and UpdateOpponent leave the tier key and
	/// opponent as they were.
	/// </summary>
	protected void OnLoaded()
	{
		Opencoding.CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(this);
		CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel = this;
		ServiceUtility.WaitForService<PvpWageringAssetsManager>(delegate(PvpWageringAssetsManager manager) {
			_assetsManager = manager;
		});
		ServiceUtility.WaitForService<PVPWageringManager>(delegate(PVPWageringManager pvpManager) {
			_pvpWageringManager = pvpManager;
		});
	}
	
	/// <summary>
	/// Publishes every mode as off, so bound views see no stale mode while the new flag is being
	/// stored.
	/// </summary>
	protected void ResetBoolStates()
	{
		_gameStart = false;
		_confirmRematch = false;
		_acceptChallenge = false;
		_challengeDeclined = false;
		RaisePropertyChanged("GameStart", GameStart);
		RaisePropertyChanged("ConfirmRematch", ConfirmRematch);
		RaisePropertyChanged("AcceptChallenge", AcceptChallenge);
		RaisePropertyChanged("ChallengeDeclined", ChallengeDeclined);
		
	}
	
	/// <summary>
	/// Order matters: UpdateOpponent must run before UpdateOpponentAvatar, which reads
	/// _opponentInfo to decide what to load.
	/// </summary>
	protected void Refresh()
	{
		UpdateTier();
		UpdateOpponent();
		UpdateOpponentAvatar();
	}
	
	// Sprite Variables
	Sprite _opponentPicture = null;
	Sprite _opponentVanityFrame = null;
		
	bool _gameStart = false;
	bool _confirmRematch = false;
	bool _acceptChallenge = false;
	bool _challengeDeclined = false;
	
	void UpdateTier() 
	{
		
		if(_pvpWageringManager != null && (_pvpWageringManager.SelectedTier != null))
		{
			_tierKey = _pvpWageringManager.SelectedTier.TierKey;
		}
		
		RaisePropertyChanged("TierColor", TierColor);
		RaisePropertyChanged("SubmitButtonColor", SubmitButtonColor);
		RaisePropertyChanged("TierBanner", TierBanner);
		RaisePropertyChanged("TierStroke", TierStroke);
		RaisePropertyChanged("CommodityBg", CommodityBg);
		RaisePropertyChanged("SubmitButtonBackground", SubmitButtonBackground);
		RaisePropertyChanged("RewardIcon", RewardIcon);
	}
	
	void UpdateOpponent()
	{	
		if(_pvpWageringManager != null)
			_opponentInfo = _pvpWageringManager.SelectedOpponent;
	}
	
	/// <summary>
	/// Resets to the default frame and picture first, so a missing or still-loading item shows the
	/// default and no opponent leaves only the defaults. Each asynchronous callback replaces its
	/// own sprite and raises its own property.
	/// </summary>
	private void UpdateOpponentAvatar()
	{	
		var staticImages = CommonServiceFactory.GetService<StaticImages>();
		_opponentVanityFrame = staticImages.DefaultVanityFrameSprite;
		_opponentPicture = staticImages.GetDefaultProfilePicture(-1);
		
		var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
		var textureManager = CommonServiceFactory.GetService<TextureManager>();

		if(_opponentInfo != null)
		{
			if (_opponentInfo.EquippedVanityItems != null)
				{
					vanityItemManager.LoadVanityFrameSprite(_opponentInfo.EquippedVanityItems, delegate(Sprite texture) {
					_opponentVanityFrame = texture;
					RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
				});
			}
			
			if (_opponentInfo.PictureUrlMedium != null)
			{
				textureManager.GetSpriteAsync(_opponentInfo.PictureUrlMedium, true, delegate(Sprite texture) {
					_opponentPicture = texture;
					RaisePropertyChanged("OpponentPicture", OpponentPicture);	
				});
			}
		}
	}
		
	/// <summary>
	/// Game-start mode. Like the other Show methods, it pushes the view registered in Views, which
	/// Awake and OnLoaded set to this instance.
	/// </summary>
	public void ShowGameStart(Action onOkCallback, Action onCancelCallback)
	{
		GameStart = true;
		
		OnOkCallback = onOkCallback;
		OnCancelCallback = onCancelCallback;

		Refresh();
		RaiseAllPropertiesChanged();
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel, true, true); 
	}
	
	public void ShowConfirmRematch(Action onOkCallback, Action onCancelCallback)
	{
		ConfirmRematch= true;
		
		OnOkCallback = onOkCallback;
		OnCancelCallback = onCancelCallback;

		Refresh();
		RaiseAllPropertiesChanged();
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel, true, true); 
	}
	
	public void ShowChallengeReceived(Action onOkCallback, Action onCancelCallback)
	{
		AcceptChallenge = true;
		
		OnOkCallback = onOkCallback;
		OnCancelCallback = onCancelCallback;

		Refresh();
		RaiseAllPropertiesChanged();
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel, true, true); 
	}
	
	/// <summary>
	/// Differs from the other three Show methods only in its mode flag and in passing false as the
	/// second Push argument.
	/// </summary>
	public void ShowChallengeDeclined(Action onOkCallback, Action onCancelCallback)
	{
		ChallengeDeclined = true;
		
		OnOkCallback = onOkCallback;
		OnCancelCallback = onCancelCallback;

		Refresh();
		RaiseAllPropertiesChanged();
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel, false, true); 
	}
	
	#region Button_Actions
	/// <summary>
	/// Clears the selected opponent before popping, so the next Show reads no opponent, then runs
	/// the cancel callback if one is set.
	/// </summary>
	public void OnDecline()
	{
		ResetOpponentSelected();
		CommonServiceFactory.GetService<RootViewStack>().Pop();
		
		if (OnCancelCallback != null)
			OnCancelCallback();
	}
	
	public void OnClose()
	{
		ResetOpponentSelected();
		CommonServiceFactory.GetService<RootViewStack>().Pop();
	}
	
	/// <summary>
	/// Marks the lobby as loading before popping and running the OK callback; unlike OnDecline and
	/// OnClose, it keeps the selected opponent.
	/// </summary>
	public void OnOK()
	{
		
		CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.IsLoading = true;
		CommonServiceFactory.GetService<RootViewStack>().Pop();
		
		if (OnOkCallback != null)
			OnOkCallback();
	}
	#endregion
	
	/// <summary>
	/// Needs _pvpWageringManager to be set. Clears the manager's selection as well as the local
	/// opponent copy and sprites.
	/// </summary>
	private void ResetOpponentSelected()
	{
		_pvpWageringManager.SelectedOpponent = null;
		_opponentInfo = null;
		_opponentVanityFrame = null;
		_opponentPicture = null;
	}
}
