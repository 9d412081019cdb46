/*
 * Drives the result screen for a PvP match played with a wagering tier. The GameOverEvent handler
 * registered in OnLoaded takes only games that have a wagering tier: it stores the game, pushes
 * this view onto the root view stack and marks the game end as viewed. Start and OnEnable then
 * call Refresh, which expects _game to be set. Refresh reads the tier, starts loading both
 * portraits, claims rewards and recomputes the outcome flags. The bound properties read those
 * flags, the tier key and the asset manager, and Rematch or OnCancel decide where the view stack
 * goes next.
 */
using System.Linq;
using RentaFen;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
	public class PVPWageringConsequenceViewModel : ViewModel
	{
		/// <summary>
		/// Set by the GameOverEvent handler; every score, name, outcome and reward property reads
		/// from it.
		/// </summary>
		protected Game _game;
		protected PvPWageringTierDto _tier;

		protected Sprite _userPicture;

		/// <summary>
		/// Key passed to every asset-manager and colour lookup below, copied from the tier in
		/// Refresh.
		/// </summary>
		protected string _tierKey;

		private Sprite _opponentPicture;

		protected StaticImages _staticImages;
		protected PVPWageringManager _pvpWageringManager;

		protected PvpWageringAssetsManager _assetManager;

		/// <summary>
		/// Outcome flags: UpdateGameStatus clears all four and then sets at most one of them.
		/// </summary>
		protected bool _won;
		protected bool _lost;
		protected bool _declined;
		protected bool _tied;
		/// <summary>
		/// Kept so OnDestroy can unregister the layout handler.
		/// </summary>
		private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;


		protected override void Start()
		{
			base.Start();
			_pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();

			// Refresh runs only when the wagering manager service was found.
			if(_pvpWageringManager != null)
            {
				Refresh();
			}
		}

		/// <summary>
		/// Unity calls OnEnable before Start on the first activation, so _pvpWageringManager is
		/// still null then and Refresh is skipped; on later activations it refreshes.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			if (_pvpWageringManager != null) { Refresh(); }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
		}

		/// <summary>
		/// Registers the event handlers and resolves the image and tier-asset services into fields
		/// when they become available.
		/// </summary>
		private void OnLoaded()
		{
			// Show this consequence when a wagering game is over
			DomainEvents.RegisterDomainEventHandler<GameOverEvent>(evt =>
			{
				// Only games with a wagering tier are handled here
				if (evt.Game.PvPWageringTier != null)
				{
					// Store the game before pushing, so the Refresh triggered on activation reads
					// this game.
					_game = evt.Game;
					CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);

					// Update the timestamp for the viewed game
					CommonServiceFactory.GetService<GamesManager>().ViewedGameEnd(_game.GameId);
				}
			});

			
			// 디바이스 사이의, 줌 혹은 축소 같은 기능을 감지합니다.
			_layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt =>
			{
				// Layout changes and the back button close the screen through OnCancel, but only
				// while it is active.
				if (isActiveAndEnabled) { OnCancel(); }
			});

			// Android의 경우 뒤로가기 버튼을 눌렀을 때 결과창을 닫습니다.
			DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
			{
				if (isActiveAndEnabled) { OnCancel(); }
			});

            // 게임 보상에 대한 이미지를 호출합니다.
            ServiceUtility.WaitForService<StaticImages>(staticImages => 
                { _staticImages = staticImages; });

			// 티어별 에셋 매니저를 불러옵니다.
			ServiceUtility.WaitForService<PvpWageringAssetsManager>(manager =>
				{ _assetManager = manager; });

		}

		/// <summary>
		/// Order matters: the tier and key are set first, portraits load in the background, then
		/// rewards are claimed and the flags are recomputed before a full property-change
		/// notification.
		/// </summary>
		protected void Refresh()
		{
            // Pull the tier from the game
			_tier = _game.PvPWageringTier;

			_tierKey = _tier.TierKey;

			// save pictures
			_opponentPicture = null;
			// Clearing both portraits makes the image getters fall back to the default sprite
			// until the async callbacks arrive.
			_userPicture = null;

			var textureManager = CommonServiceFactory.GetService<TextureManager>();

			if (_game.OpponentPlayer != null && textureManager != null && _game.OpponentPlayer.PictureUrlMedium != null)
			{
				textureManager.GetSpriteAsync(_game.OpponentPlayer.PictureUrlMedium, true, (texture) =>
				{
					_opponentPicture = texture;
					RaisePropertyChanged("OpponentImage", OpponentImage);
				});
			}

			// The device user's picture comes from the user service, not from the game DTO.
			var user = Singleton<UserService>.Instance.User;
			var currentPlayer = DataTransferObjectShims.DeviceUserInfoToPlayerDto(user);

			if (currentPlayer != null && currentPlayer.PictureUrlMedium != null && textureManager != null)
			{
				textureManager.GetSpriteAsync(currentPlayer.PictureUrlMedium, true, (texture) =>
				{
					_userPicture = texture;
					RaisePropertyChanged("PlayerImage", PlayerImage);
				});
			}

			// Runs on every Refresh, so rewards are claimed again on each re-enable.
			HandlerGameOver();

			UpdateGameStatus();
			RaisePropertyChanged();
		}

		/// <summary>
		/// Example: Resigned with ResigningPlayerId equal to the opponent's id sets _won. Tied sets
		/// _tied. A status matching no branch leaves all four flags false.
		/// </summary>
		private void UpdateGameStatus()
		{
			if (_game != null)
			{
				_won = false;
				_lost = false;
				_tied = false;
				_declined = false;

				if ((_game.Status == GameStatus.Resigned && _game.ResigningPlayerId == _game.OpponentPlayer.UserId) ||
					_game.Status == GameStatus.Complete && _game.WinningPlayerId == _game.DevicePlayer.UserId)
				{
					_won = true;
				}
				else if (_game.Status == GameStatus.Tied)
				{
					_tied = true;
				}
				else if(_game.Status  == GameStatus.Declined)
				{
					_declined = true;
				}
				else if ((_game.Status == GameStatus.Resigned && _game.ResigningPlayerId == _game.DevicePlayer.UserId) ||
					_game.Status == GameStatus.Complete && _game.WinningPlayerId != _game.DevicePlayer.UserId)
				{
					_lost = true;
				}
			}

			RaisePropertyChanged("Won", Won);
			RaisePropertyChanged("Tie", Tied);
			RaisePropertyChanged("Lost", Lost);
		}

		public Sprite PlayerImage
		{
			get
			{
				// A temporary profile sprite takes precedence over the downloaded picture.
				if (DynamicImages.PlayerTempProfileSprite != null)
				{
					return DynamicImages.PlayerTempProfileSprite;
				}

				return _userPicture ?? _staticImages.DefaultProfilePictureSprite;
			}
		}

		public string PlayerScore
		{
			get
			{
				// Shows "0" when no game is set.
				return _game == null ? "0" : _game.DevicePlayer.Score.AsString();
			}
		}

		public Sprite OpponentImage
		{
			get
			{
				return _opponentPicture ?? _staticImages.DefaultProfilePictureSprite;
			}
		}

		public string OpponentScore
		{
			get
			{
				return _game == null ? "0" : _game.OpponentPlayer.Score.ToString();
			}
		}

		/// <summary>
		/// Reading the label calls UpdateGameStatus first, which recomputes the flags and raises
		/// their change notifications. The final branch covers tie and also any status that set no
		/// flag.
		/// </summary>
		public string RewardLabel
		{
			get
			{
				UpdateGameStatus();

				if (_won)
				{
					return LocalizationManager.GetString("WageringWin", "CONGRATS, YOU WON!",
						"Display for Consequence Display for when User wins");
				}
				else if (_lost)
				{
					return LocalizationManager.GetString("WageringLoss", "YOU LOST AND EARNED",
						"Display for Consequence Display for when User losses");
				}
				else if (_declined)
				{
					// The device player was the one who declined
					if (_game.Player1.UserId != _game.DevicePlayer.UserId)
					{
						// When the device player is Player1, the opponent declined, so the next
						// return names the opponent and adds that the bet was returned.
						return LocalizationManager.GetString("PlayerWageringDecline", " You declined",
							"Display for Consequence Display for when you declined");
					}

					// Otherwise view the decline message to player1
					return StringExtensions.LeanFormat(LocalizationManager.GetString("WageringDecline",
                        "~ has declined", "Display for Consequence Display for when Opponent declined"),
                        _game.OpponentPlayer.DisplayName) + "\n" +
						 LocalizationManager.GetString("WageringDeclineBet",
							"Your bet has been returned.",
							"Display telling the user that their bet has been returned");
				}
				else
				{
					return LocalizationManager.GetString("WageringTie", "You tied.",
						"Display for Consequence Display for when User ties") + "\n" +
						LocalizationManager.GetString("WageringTieBet",
							"Your bet has been returned.",
							"Display telling the user that their bet was been returned");
				}
			}
		}

		public string PlayerName
		{
			get
			{
				return _game.DevicePlayer.DisplayName;
			}
		}

		public string OpponentName
		{
			get
			{
				return _game.OpponentPlayer.DisplayName;
			}
		}

		public string ConfirmButtonText
		{
			get
			{
				// A declined game offers a random match instead of a rematch.
				return _declined ? 
						LocalizationManager.GetString("WageringLuckyMatch", "Lucky Match Me", "For declined game instead of rematch finds random opponent") :
						LocalizationManager.GetString("Rematch", "Rematch", "Shows Rematch on the rematch button");
			}
		}

		public string DeclineButtonText
		{
			get
			{
				return LocalizationManager.GetString("Continue", "Continue", "Labels the continue button");
			}
		}

		// Cf. PVPGameCompletedViewModel
		public bool Won
		{
			get
			{
				return _won;
			}
		}

		public bool Tied
		{
			get
			{
				// Declined games are shown through the same tie state.
				return _declined || _tied;
			}
		}

		public bool Lost
		{
			get
			{
				return _lost;
			}
		}

		/// <summary>
		/// _assetManager is assigned in the WaitForService callback in OnLoaded; these getters
		/// dereference it.
		/// </summary>
		public Sprite TierBanner {
			get { return _assetManager.GetTierBanner(_tierKey); }
		}

		public Sprite TierStroke {
			get { return _assetManager.GetStroke(_tierKey); }
		}

		public Sprite CommodityBg {
			get { return _assetManager.GetCommodityBg(_tierKey); }
		}

		public Sprite SubmitButtonBackground {
			get { return _assetManager.GetSubmitButtonBackground(_tierKey); }
		}
		
		public Color TierColor {
			get {
				// The asset manager gives a colour key, which ColorDatabase resolves to the actual
				// colour.
				return ColorDatabase.Asset.GetEntry(_assetManager.GetColorKey(_tierKey)).colorValue;
			}
		}

		public Color SubmitButtonColor {
			get {
				return ColorDatabase.Asset.GetEntry(_assetManager.GetSubmitLabelColorKey(_tierKey)).colorValue;
			}
		}
		
		public Sprite CommodityIcon {
			get { return _assetManager.CommodityIcon; }
		}

		public Sprite RewardIcon {
			get { return _assetManager.GetRewardIcon(_tierKey); }
		}

		public string DiamondReward {
			get {
				// "N0" adds digit grouping with no decimals, e.g. 1234 becomes "1,234" in an
				// English culture.
				return PvpWageringGameRewards.GetPvPWageringCurrentPlayerGameOverReward(_game, "DiamondDice").ToString("N0");
            }
		}

		public string StarsReward {
			get {
				return PvpWageringGameRewards.GetPvPWageringCurrentPlayerGameOverReward(_game, "Stars").ToString("N0");
            }
		}

		public string BonusRollReward {
			get {
				return PvpWageringGameRewards.GetPvPWageringCurrentPlayerGameOverReward(_game, "BonusRoll").ToString("N0");
            }
		}

		public string WagerAmount {
			get {
				// The wager is read from the tier in BonusRoll, matching the WagerCommodity label.
				return PvpWageringGameRewards.GetWager(_tier, "BonusRoll").ToString("N0");
            }
		}

		public string WagerCommodity {
			get {
				return LocalizationManager.GetString("MultipleBonusRolls", "Bonus Rolls", "Label for bonus rolls as a wager commodity");
			}
		}

		public void HandlerGameOver()
		{
			// Go fetch scratchers rewards and update scratchers
			var scratchersManager = CommonServiceFactory.GetService<ScratchersManager>();
			scratchersManager.UpdateScratchers();

			// Claim the rewards for this game
			var eventManager = CommonServiceFactory.GetService<EventManager>();
			// Claims the rewards for this game id through the event manager, after the scratchers
			// update.
			eventManager.ClaimRewardsForGameId(_game.GameId);
		}

		public bool IsRequestingRematch { get; private set; }

		/// <summary>
		/// When declined, sets IsFeelLucky, clears the selected opponent, notifies opponent
		/// selection with null and pops the view. Otherwise it sets the tier on the manager and
		/// opens a confirm dialog; both dialog callbacks clear IsRequestingRematch.
		/// </summary>
		public void Rematch()
		{
			if (_declined)
			{
				CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().IsFeelLucky = true;
				// Lucky match me
				// Make sure the next step will generate new matches
				_pvpWageringManager.SelectedOpponent = null;
				CommonServiceFactory.GetService<PVPWageringManager>().OnOpponentSelection(null);
				CommonServiceFactory.GetService<RootViewStack>().Pop(null);
			}
			else
			{
				// Confirm that the rematch is ok
				IsRequestingRematch = true;
				// The tier is set before the dialog so a confirmed rematch uses this game's tier.
				CommonServiceFactory.GetService<PVPWageringManager>().SelectedTier = _game.PvPWageringTier;
				CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowConfirmRematch(OnRematchConfirmed, OnRematchCancelled);
			}
		}

		private void OnRematchConfirmed()
		{
			IsRequestingRematch = false;
			// Rematch
			CommonServiceFactory.GetService<PVPWageringManager>().Rematch(_game.OpponentPlayer);

			// Rematches the same opponent, then pops this view.
			CommonServiceFactory.GetService<RootViewStack>().Pop(this);
		}

		private void OnRematchCancelled()
		{
			IsRequestingRematch = false;
		}
		
		public void OnCancel()
		{
			// Pops the view stack back to the main menu view.
			CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);
		}
	}
}
