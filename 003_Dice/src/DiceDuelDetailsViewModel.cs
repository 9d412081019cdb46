/*
 * Shows the details of one ranked Dice Duel: both players' pictures, vanity frames, rank images
 * and names, plus the reward texts. ShowDetailsView loads the scene, then sets OnOkCallback and
 * Game in the load callback before pushing the view. When the segue completes on an active object,
 * LoadImages first sets default sprites and raises a change for each. Asynchronous loaders then
 * replace them as their callbacks arrive. Start watches version changes so the opponent name,
 * which includes presence, can refresh.
 */
using UnityEngine;
using TorneVik.Dice.Common;
using System;
using Dice.Client.Modules.Game;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Client.Services;
using System.Text;


public class DiceDuelDetailsViewModel  : RentaFen.ViewModel 
{
	/// <summary>
	/// Assigned by ShowDetailsView before the push. The name and reward getters read it directly,
	/// so it must be set before bindings evaluate.
	/// </summary>
	private Game _game;
	/// <summary>
	/// Fetched in Start, and again in LoadImages if it is still null there.
	/// </summary>
	private RankedPlayManager _rankedPlayManager;
	/// <summary>
	/// The sprite fields stay null until LoadImages sets defaults or loaded images.
	/// </summary>
	private Sprite _playerProfilePicture = null;
	private Sprite _playerVanityFrame = null;
	private Sprite _playerRankImage = null;
	private Sprite _opponentProfilePicture = null;
	private Sprite _opponentVanityFrame = null;
	private Sprite _opponentRankImage = null;

	protected override void Start ()
	{
		base.Start ();

		_rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();

		// Only OpponentName is re-raised, because its text includes the opponent's presence
		// string.
		RegisterVersionChangeHandler((evt) => {
			RaisePropertyChanged("OpponentName", OpponentName);
		});
	}
	
	void OnLoaded()
	{
		CommonServiceFactory.Register<DiceDuelDetailsViewModel>(this);
	}

	public static void ShowDetailsView(Game game, Action OnOkCallback)
	{
		SceneLoader loader = CommonServiceFactory.GetService<SceneLoader>();
		loader.LoadSceneForViewModel<DiceDuelDetailsViewModel>(
			(detailsVM) => 
			{
				detailsVM.OnOkCallback = OnOkCallback;
				// Game is set inside the load callback and before the push, so HandleSegueComplete
				// already has it when LoadImages runs.
				detailsVM.Game = game;
				CommonServiceFactory.GetService<RootViewStack>().Push(detailsVM);
			}
		);
	}
	
	public override void HandleSegueComplete ()
	{
		base.HandleSegueComplete ();
		// The image loads run only on an active object, because StartCoroutine is used in
		// LoadImages.
		if(isActiveAndEnabled)
		{
			LoadImages();
			// This raise also publishes the two rank images, which LoadImages sets without raising
			// their own changes.
			RaisePropertyChanged();
		}
	}

	public Game Game
	{
		get
		{
			return _game;
		}

		set
		{
			_game = value;
		}
	}

	public Action OnOkCallback
	{
		get;
		set;
	}

	public void OnOk()
	{   
       	CommonServiceFactory.GetService<RootViewStack>().Pop();
		if(OnOkCallback != null)
		{
			OnOkCallback();
		}
	}

	private void LoadImages()
	{
		if(_game == null)
		{
			return;
		}

		TextureManager tm = CommonServiceFactory.GetService<TextureManager>();
		
		// The default picture is published first so something shows while the medium-size picture
		// downloads.
		_playerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_game.DevicePlayer.UserId);
		RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);

		if(_game.DevicePlayer.PictureUrlMedium != null)
		{
			tm.GetSpriteAsync(_game.DevicePlayer.PictureUrlMedium, true, delegate(Sprite texture) {
				_playerProfilePicture = texture;
				RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
			});
		}

		_playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
		
		VanityItemManager vim = CommonServiceFactory.GetService<VanityItemManager>();
		// Works in two steps: the coroutine finds the equipped frame key, then a second callback
		// loads that frame's sprite.
		StartCoroutine(vim.GetEquippedCommodityKeyFromDomain(VanityItemManager.VanityFrameDomain, delegate(string key) {
				vim.LoadVanityFrameSpriteFromCommodityKey(key, delegate(Sprite texture) {
					_playerVanityFrame = texture;
					RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
				});
		}));
		
		// With no opponent yet, the default picture for no user (-1) is shown.
		_opponentProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_game.OpponentPlayer != null ? _game.OpponentPlayer.UserId : -1);
		RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);

		// The opponent gets the default frame even when there is no opponent. It is replaced only
		// inside the opponent branch below.
		_opponentVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);

		// Covers a call that arrives before Start has assigned the field.
		if(_rankedPlayManager == null)
		{
			_rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
		}

		if(_game.OpponentPlayer != null)
		{
			if(_game.OpponentPlayer.PictureUrlMedium != null)
			{
				tm.GetSpriteAsync(_game.OpponentPlayer.PictureUrlMedium, true, delegate(Sprite texture) {
					_opponentProfilePicture = texture;
					RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
				});
			}

			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_game.OpponentPlayer.EquippedVanityItems, delegate(Sprite texture) {
				_opponentVanityFrame = texture;
				RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
			});

			// The rank image is picked from the opponent's win count and master win streak.
			_opponentRankImage = _rankedPlayManager.GetRankImage(_game.OpponentPlayer.RankedPlayRank.Wins, _game.OpponentPlayer.RankedPlayRank.MasterWinStreak);
		}	
		
		// The player's rank comes from the manager's active season, not from Game.
		_playerRankImage = _rankedPlayManager.GetRankImage(_rankedPlayManager.ActiveSeason.Player.Rank.Wins, _rankedPlayManager.ActiveSeason.Player.Rank.MasterWinStreak);

	}

	public string PlayerName
	{
		get
		{
			UserService userService = CommonServiceFactory.GetService<UserService>();
			
			// Without a user service, or when not logged in, the name stored on the game's device
			// player is used.
			if(userService == null || !userService.IsLoggedIn)
			{
				return _game.DevicePlayer.DisplayName;
			}
			else
			{
				return userService.User.Name; 
			}
		}
	}

	public string OpponentName
	{
		get
		{
			if(_game.OpponentPlayer == null)
			{
				return LocalizationManager.GetString("DiceDuelsSearching", "Searching...", "This message is shown as the name of the opponent when the opponent of a Dice Duel has not been found for the player yet.");
			}
			else
			{		
				// The presence prefix is concatenated to the display name before SwapSearchingText
				// processes the whole string.
				return LocalizationManager.SwapSearchingText(_game.OpponentPlayer.GetPresenceString()+ _game.OpponentPlayer.DisplayName);
			}
		}
	}

	public Sprite PlayerProfilePicture
	{
		get {
			return _playerProfilePicture;
		}
	}
	
	public Sprite PlayerVanityFrame
	{
		get {
			return _playerVanityFrame;
		}
	}

	public Sprite PlayerRankImage
	{
		get {
			return _playerRankImage;
		}
	}
	
	public Sprite OpponentProfilePicture
	{
		get {
			return _opponentProfilePicture;
		}
	}
	
	public Sprite OpponentVanityFrame
	{
		get {
			return _opponentVanityFrame;
		}
	}

	public Sprite OpponentRankImage
	{
		get {
			return _opponentRankImage;
		}
	}
	
	public bool HasOpponent
	{
		get {
			// Both a missing opponent and one whose UserId is -1 count as no opponent.
			return _game.OpponentPlayer != null && _game.OpponentPlayer.UserId != -1;
		}
	}
	
	public string BothPlayerReward
	{
		get {
			string reward = string.Empty;
			// Uses the same join as WinnerReward, over the creator's complete-game incentives.
			for(int x = 0; x < Game.PlayerCreatedRankedPlayAnteRewards.CompleteGameIncentive.Length; x++)
			{
				reward +=  Game.PlayerCreatedRankedPlayAnteRewards.CompleteGameIncentive[x].Quantity + CommodityStringHelper.GetSprite(Game.PlayerCreatedRankedPlayAnteRewards.CompleteGameIncentive[x].CommodityKey);
				if(x+1 < Game.PlayerCreatedRankedPlayAnteRewards.CompleteGameIncentive.Length)
					reward += " + ";
			}

			return LocalizationManager.GetString("RankedDetailsTwoIncentives", "Both players receive ~", "Multiple incentives shown on ranked details screen").LeanFormat(new object[]{ reward });
		}
	}
	
	public string WinnerReward
	{
		get {
			// If the device player is Player1, the creator's ante rewards are used; otherwise
			// Player2's are used. For example, when the device player's UserId equals Player2's,
			// Player2RankedPlayAnteRewards.WinRewards is used.
			CommodityAndQuantityModel[] tierRewards = (Game.DevicePlayer.UserId == Game.Player1.UserId) ? Game.PlayerCreatedRankedPlayAnteRewards.WinRewards : Game.Player2RankedPlayAnteRewards.WinRewards;

			StringBuilder reward = new StringBuilder();
			for(int x = 0; x < tierRewards.Length; x++)
			{
				reward.Append(tierRewards[x].Quantity + CommodityStringHelper.GetSprite(tierRewards[x].CommodityKey));
				if(x+1 < tierRewards.Length)
					reward.Append(" + ");
			}

			return LocalizationManager.GetString("RankedDetailsWinnerPrize", "Winner receives ~", "Prize shown on ranked cell").LeanFormat(new object[]{ reward });
		}
	}
}
