/*
 * Backs a main-menu wagering button that shows the player's and a buddy's names, pictures and
 * vanity frames, and is only visible from a given player level. It also mirrors the wagering
 * manager's game-started and game-completed notifications. SetData accepts either a buddy
 * selection model or a game info object. Start resets the state flags, reads the opponent from
 * game info, subscribes to the manager and calls Refresh. Refresh raises all properties and starts
 * the asynchronous sprite loads.
 */
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class PVPWageringMenuButtonViewModel : RentaFen.ViewModel
{
	PVPWageringManager _pvpWageringManager;
	
	protected void Awake()
	{
		// Fetched in Awake so Start and OnDestroy can subscribe and unsubscribe on the same
		// manager instance.
		_pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		_pvpWageringCompleted = false;
		_pvpWageringChallengeCompleted = false;
		_pvpReady = false;
		
		// _gameInfo is set only by SetData, so the opponent is read here only if game info arrived
		// before Start.
		if(_gameInfo != null)
			_opponentInfo = _gameInfo.GetOpponentPlayerInfo();
		
		
		// These handlers are added on Start and removed when this view model is destroyed.
		_pvpWageringManager.OnPropertyChanged += OnManagerGameStarted;
		
		_pvpWageringManager.OnPropertyChanged += OnManagerGameCompleted;
		
		Refresh();
	}
	
	/// <summary>
	/// Both handlers share the manager's OnPropertyChanged event and filter by property name; this
	/// one re-raises the local GameStarted value.
	/// </summary>
	void OnManagerGameStarted(string propertyName) {
		if (propertyName == "GameStarted") {
		       RaisePropertyChanged("GameStarted", GameStarted);
			}
	}
	
	/// <summary>
	/// A GameCompleted notice latches the challenge-completed flag to true; only Start sets it back
	/// to false.
	/// </summary>
	void OnManagerGameCompleted(string propertyName) {
		if (propertyName == "GameCompleted") {
		       _pvpWageringChallengeCompleted = true;
		       RaisePropertyChanged("PVPWageringChallengeCompleted", PVPWageringChallengeCompleted);
			}
	}
	
	protected override void OnDestroy()
	{
		_pvpWageringManager.OnPropertyChanged -= OnManagerGameStarted;
		_pvpWageringManager.OnPropertyChanged -= OnManagerGameCompleted;
		base.OnDestroy();
	}
	
	void Refresh()
	{
		RaiseAllPropertiesChanged();
		UpdatePlayerVanityFrame ();
		UpdateBuddyVanityFrame ();
		UpdateBuddyPicture ();
	}
	
	public bool GameStarted {
		get{return _gameStarted;}
		set{_gameStarted = value;}
	}
	
	bool _gameStarted = false;
	
	bool _showPVPWageringCell = false;
	public bool ShowPVPWageringCell {
		get {
			// Visible while player data has not arrived (null) and from level 5 up; for example,
			// level 4 hides it and level 5 shows it.
			return (_pvpWageringManager.PlayerInfoManager.LatestPlayerData == null) || (_pvpWageringManager.PlayerInfoManager.LatestPlayerData.Level >= 5);
		}
	}
	
	bool _pvpWageringChallengeCompleted = false;
	
	public bool PVPWageringChallengeCompleted {
		get {
			return _pvpWageringChallengeCompleted;
		}
	}

	
	bool _pvpReady = false;
	
	public bool PVPReady {
		get {
			return _pvpReady;
		}
	}
	
	bool _pvpWageringCompleted = false;
	public bool PVPWageringCompleted {
		get {
			return _pvpWageringCompleted;
		}
	}
	
	Sprite _buddyPicture;
	public Sprite BuddyPicture {
		get {
			return _buddyPicture;
		}
	}
	
	Sprite _buddyVanityFrame;
	public Sprite BuddyVanityFrame {
		get {
			return _buddyVanityFrame;
		}
	}
	
	Sprite _playerPicture;
	public Sprite PlayerPicture {
		get {
			// Read from the player info manager on every access.
			return _pvpWageringManager.PlayerInfoManager.SmallProfilePicture;
		}
	}
	
	Sprite _playerVanityFrame;
	public Sprite PlayerVanityFrame {
		get {
			return _playerVanityFrame;
		}
	}
	
	public string PlayerName {
		get {
			return (_pvpWageringManager != null && _pvpWageringManager.UserService != null && _pvpWageringManager.UserService.User != null) ? _pvpWageringManager.UserService.User.Name : string.Empty;
		}
	}
	
	public string BuddyName 
	{
		get
		{
			 return(_opponentInfo == null) ? string.Empty : _opponentInfo.DisplayName;
		}
	}
	
	public string PVPWageringAwaitingforOpponent 
	{
		get
		{
			 // A missing opponent gives an empty name, so {0} in the template is replaced by
			 // nothing rather than failing.
			 string opponentDisplayName = (_opponentInfo == null) ? string.Empty : _opponentInfo.DisplayName;
			 return string.Format(LocalizationManager.GetString("PVPWageringAwaitingforOpponent", "Awaiting {0} to join,\nor your bet will be returned", "Description in the PVPWageringChallenge cell in the main menu."),opponentDisplayName);
		}
	}
	
	public bool Me
	{
		get
		{
			// True when the current user is Player1 of the manager's game; it needs a game, a user
			// service and a user.
			return (_pvpWageringManager.Game != null && _pvpWageringManager.UserService != null && _pvpWageringManager.Game.Player1.UserId == _pvpWageringManager.UserService.User.Id);
		}
	}
	
	
	SelectGiftDuplicateBuddyCellChallengeModel _selectBuddydata;
	GameInfoDto _gameInfo;
	PlayerInfoDto _opponentInfo;
	
	public override void SetData(object data)
	{
		base.SetData(data);
		
		// Each as cast yields null when the type does not match, so at most one of buddy data or
		// game info is set per call.
		_selectBuddydata = data as SelectGiftDuplicateBuddyCellChallengeModel;
		
		_gameInfo = data as GameInfoDto;
		
	}
	
	/// <summary>
	/// Publishes the default frame at once. A coroutine then looks up the equipped key in the
	/// VanityFrames domain and loads that frame, replacing the default when it arrives.
	/// </summary>
	void UpdatePlayerVanityFrame()
	{		
		_playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);		
		var vim = CommonServiceFactory.GetService<VanityItemManager>();
		StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", delegate (string key) {
			vim.LoadVanityFrameSpriteFromCommodityKey(key, 
				delegate (Sprite texture) {
					_playerVanityFrame = texture;
					RaisePropertyChanged("PlayerVanityFrame", _playerVanityFrame);				
				});
		}));
	}

	/// <summary>
	/// Loads only when a buddy user exists; otherwise the previous frame, initially null, remains.
	/// </summary>
	void UpdateBuddyVanityFrame()
	{
		if(_selectBuddydata != null && _selectBuddydata.buddy != null && _selectBuddydata.buddy.User != null)
		{
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_selectBuddydata.buddy.User.EquippedVanityItems, delegate(Sprite texture) {
				_buddyVanityFrame = texture;
				RaisePropertyChanged("BuddyVanityFrame", _buddyVanityFrame);
			});
		}
	}
	
	void UpdateBuddyPicture()
	{
		if (_selectBuddydata != null)
		{
			var textureManager = CommonServiceFactory.GetService<TextureManager>();
			
			if(_selectBuddydata.buddy != null && _selectBuddydata.buddy.User != null)
			{
				
				// Loads the buddy's small picture in a coroutine; the callback stores it and
				// raises BuddyPicture.
				StartCoroutine(textureManager.GetSprite(_selectBuddydata.buddy.User.UserPicture.Small,
					delegate(Sprite texture) {
						_buddyPicture = texture;
						RaisePropertyChanged("BuddyPicture", _buddyPicture);
					}));
			}
		}
	}
	
	public void OnPVPWageringButtonClick()
	{
		_pvpWageringManager.OnWageringLobbyOpen();
	}
}
