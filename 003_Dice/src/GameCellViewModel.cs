/*
 * Backs one game cell in a list of games. SetData takes a GameInfoDto and stores it in _gameInfo.
 * It starts async loads of the opponent's picture and vanity frame, and starts a one-second clock
 * coroutine when the game has a turn limit or an expiration. Almost every public property is
 * computed on read from _gameInfo and shared manager services, so the cell refreshes by re-raising
 * property changes rather than by storing results. OnEnable subscribes to the game-mode managers
 * and OnDestroy unsubscribes them. OpenGame, Rematch, Forfeit, NudgeUser and HideGame send
 * requests to GamesManager, and OpenGame and Rematch use IsLoading to block a second tap while a
 * request is pending.
 */
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

using RentaFen;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

using DateTimeExtensions = Dice.Client.DateTimeExtensions;
using TimeSpanExtensions = Dice.Client.TimeSpanExtensions;

using UnityEngine;
using UnityUI = UnityEngine.UI;

/// <summary>
/// View for a game cell.
/// </summary>
public class GameCellViewModel : ViewModel
{
	[SerializeField]
	private bool _isFinishedGame;

	/// <summary>
	/// Set only by SetData. Most property getters dereference it without a null check, so they
	/// depend on SetData having run before they are read.
	/// </summary>
	private GameInfoDto _gameInfo;
	/// <summary>
	/// Holds either defaultProfilePicture or a sprite obtained from TextureManager. Only the
	/// TextureManager sprite is ever handed back through ReleaseTexture.
	/// </summary>
	private Sprite _opponentPicture;
	/// <summary>
	/// Stays null until the vanity frame load calls back. The OpponentVanityFrame getter
	/// substitutes a default sprite while it is null.
	/// </summary>
	private Sprite _opponentVanityFrame;

	/// <summary>
	/// Resolved once, on the first SetData, from that game's opponent id. Later rebinds to other
	/// opponents keep reusing the same sprite.
	/// </summary>
	private Sprite defaultProfilePicture;
	private bool _isLoading;
	private IDomainEventHandler<DomainEntityReceivedEvent<GameInfoDto>> _entityChangeHandler;
	/// <summary>
	/// Filled by LoadOpponent. If neither player record matches OpponentUserId, it keeps the value
	/// from the previous binding, or 0 if there was none.
	/// </summary>
	private int _opponentLevel;

	/// <summary>
	/// Written only inside the picture download callback. A rebind to the same opponent therefore
	/// skips reloading only after a download has completed. While no picture has loaded, each
	/// SetData resets to the default and retries.
	/// </summary>
	private int _loadedOpponentPictureUserId;
	/// <summary>
	/// Written only when the frame sprite arrives. LoadOpponent compares against it to skip loading
	/// the same frame twice.
	/// </summary>
	private string _loadedOpponentVanityFrameCommodityKey;

	private TournamentManager _tournamentManager;
	private FastPlayManager _fastPlayManager;
	private TreeClimbManager _treeClimbManager;
	private RankedPlayManager _rankedPlayManager;
	/// <summary>
	/// Fast play model looked up by room id when a finished fast play game is opened.
	/// </summary>
	private SitAndGoPlayerModel _fastPlayDto;
	private PVPWageringManager _wageringManager;

	/// <summary>
	/// Set before the nudge request is sent, so ShowNudge turns false at once. It is cleared again
	/// only if the server reports an error.
	/// </summary>
	private bool _hasNudged;

	/// <summary>
	/// Shared by SetData and OnEnable, which both pass it by ref to StartOrRestartCoroutine for the
	/// turn clock.
	/// </summary>
	private Coroutine _updateTurnClockCoroutine;

	public GameCellViewModel()
	{
	}

	/// <summary>
	/// Registration happens in Start, so the entity handler exists only once Unity has run Start on
	/// this component.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		this._entityChangeHandler = DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<GameInfoDto>>(evt =>
		{
			// Uses reference identity. The cell refreshes only when the received entity is the
			// very instance bound by SetData. A new DTO object for the same game does not match.
			if (object.ReferenceEquals(evt.Entity, this._gameInfo))
			{
				this.RaiseAllPropertiesChanged();
			}
		});

		// Only the opponent name is re-raised here, since that is the property whose text passes
		// through the localization swap in OpponentName.
		this.RegisterVersionChangeHandler(evt =>
		{
			this.RaisePropertyChanged("OpponentName", this.OpponentName);
		});
	}

	/// <summary>
	/// Order matters. _gameInfo is replaced first, then the picture, opponent and clock are set up
	/// against the new data, and only then are all properties raised.
	/// </summary>
	public override void SetData(object data)
	{
		base.SetData(data);

		_gameInfo = (GameInfoDto)data;

		if (defaultProfilePicture == null)
		{
			// StaticImages picks the default picture from the user id passed in. Because of the
			// null check, only the first bound opponent's id is ever used.
			defaultProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_gameInfo.OpponentUserId);
		}

		// Example: a cell last showing opponent 10 is rebound to opponent 42. Opponent 10's
		// downloaded sprite is released, the default is shown, and a download for 42 starts if 42
		// has a picture URL.
		if (_loadedOpponentPictureUserId != _gameInfo.OpponentUserId)
		{
			// The default sprite is excluded because it was not obtained from TextureManager.
			if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
			{
				CommonServiceFactory.GetService<TextureManager>().ReleaseTexture(_opponentPicture.texture);
			}

			// Reset back to default while we're loading a new one
			_opponentPicture = defaultProfilePicture;

			// With no medium picture URL, the cell keeps showing the default picture.
			if (!string.IsNullOrEmpty(_gameInfo.OpponentPictureUrlMedium))
			{
				GetOpponentPicture();
			}
		}

		// The opponent record is found by matching user ids, Player1 first. If neither matches, no
		// level or frame update happens for this binding.
		if (_gameInfo.Player1 != null && _gameInfo.Player1.UserId == _gameInfo.OpponentUserId)
		{
			LoadOpponent(_gameInfo.Player1);
		}
		else if (_gameInfo.Player2 != null && _gameInfo.Player2.UserId == _gameInfo.OpponentUserId)
		{
			LoadOpponent(_gameInfo.Player2);
		}

		// Either timestamp is enough to start the clock, because the coroutine refreshes both
		// TurnClock and TimeRemaining.
		if (_gameInfo.TimeLimitLastTurnDate.HasValue || _gameInfo.Expiration.HasValue)
		{
			MonoBehaviourExtensions.StartOrRestartCoroutine(this, ref _updateTurnClockCoroutine, UpdateTurnClock(), () =>
			{
				// && binds tighter than ||. So an unfinished ranked or wagering game yields true,
				// and any tournament game yields true even when it is over. A finished ranked game
				// yields false.
				return (IsRanked || IsPVPWagering) && !IsGameOver || IsTournament;
			}
			);
		}

		// The child avatar, if present, is given a PlayerDto built from the opponent fields of
		// _gameInfo instead of from Player1 or Player2.
		var avatar = GetComponentInChildren<AvatarViewModel>();

		if (avatar != null)
		{
			var opponent = DataTransferObjectShims.GameInfoOpponentToPlayerDto(_gameInfo);
			avatar.SetData(opponent);
		}

		// At this point the picture and frame may still be defaults. Their load callbacks raise
		// OpponentPicture and OpponentVanityFrame again when the sprites arrive.
		RaiseAllPropertiesChanged();
	}

	/// <summary>
	/// Each getter is evaluated here and its current value is pushed to the bindings.
	/// WageringTierColor, GameCellStroke and PVPWageringGameSummary are not in this list; they go
	/// through RaisePvPWageringPropertiesChanged. PVPWageringTimeRemaining is raised only by the
	/// clock coroutine.
	/// </summary>
	private void RaiseAllPropertiesChanged()
	{
		RaisePropertyChanged("IsPVPWagering", IsPVPWagering);

		RaisePropertyChanged("FastPlayImage", this.FastPlayImage);
		RaisePropertyChanged("FastPlayName", this.FastPlayName);
		RaisePropertyChanged("GameOverSummary", this.GameOverSummary);
		RaisePropertyChanged("IsGameOver", this.IsGameOver);
		RaisePropertyChanged("IsFastPlay", this.IsFastPlay);
		RaisePropertyChanged("IsTreeClimb", this.IsTreeClimb);
		RaisePropertyChanged("TreeClimbImage", this.TreeClimbImage);
		RaisePropertyChanged("TreeClimbName", this.TreeClimbName);
		RaisePropertyChanged("TreeClimbFinishedText", this.TreeClimbFinishedText);
		RaisePropertyChanged("IsLoading", this.IsLoading);
		RaisePropertyChanged("IsPvP", this.IsPvP);
		RaisePropertyChanged("IsRanked", this.IsRanked);
		RaisePropertyChanged("ShowLevel", this.ShowLevel);
		RaisePropertyChanged("IsTournament", this.IsTournament);
		RaisePropertyChanged("IsTournamentOrFastPlayOrTreeClimb", this.IsTournamentOrFastPlayOrTreeClimb);
		RaisePropertyChanged("IsYourTurn", this.IsYourTurn);
		RaisePropertyChanged("IsGiftGame", this.IsGiftGame);
		RaisePropertyChanged("IsGiftGameNormalCell", this.IsGiftGameNormalCell);
		RaisePropertyChanged("GameCellBackgroundImage", this.GameCellBackgroundImage);
		RaisePropertyChanged("IsRecipientGiftGameNotStarted", this.IsRecipientGiftGameNotStarted);
		RaisePropertyChanged("LocalizedTurnString", this.LocalizedTurnString);
		RaisePropertyChanged("LevelImage", this.LevelImage);
		RaisePropertyChanged("Level", this.Level);
		RaisePropertyChanged("BadgeTitleColor", this.BadgeTitleColor);
		RaisePropertyChanged("NewChatMessage", this.NewChatMessage);
		RaisePropertyChanged("OpponentName", this.OpponentName);
		RaisePropertyChanged("OpponentPicture", this.OpponentPicture);
		RaisePropertyChanged("OpponentVanityFrame", this.OpponentVanityFrame);
		RaisePropertyChanged("Rank", this.Rank);
		RaisePropertyChanged("RankedPrizeText", this.RankedPrizeText);
		RaisePropertyChanged("Score", this.Score);
		RaisePropertyChanged("ShowNudge", this.ShowNudge);
		RaisePropertyChanged("TierName", this.TierName);
		RaisePropertyChanged("TimeRemaining", this.TimeRemaining);
		RaisePropertyChanged("TournamentImage", this.TournamentImage);
		RaisePropertyChanged("TournamentName", this.TournamentName);
		RaisePropertyChanged("TurnClock", this.TurnClock);
		RaisePropertyChanged("TurnsRemaining", this.TurnsRemaining);
		RaisePropertyChanged("RankedPlayRankBadge", RankedPlayRankBadge);
		RaisePropertyChanged("FinalScore", FinalScore);
		RaisePropertyChanged ("GiftingGameRecipientSubtitle", GiftingGameRecipientSubtitle);
		RaisePropertyChanged ("ShowForfeitButton", ShowForfeitButton);
		RaisePropertyChanged ("PvpActionText", PvpActionText);
		RaisePropertyChanged ("BackdropColor", BackdropColor);
		RaisePropertyChanged ("ActionButtonAlpha", ActionButtonAlpha);
	}

	/// <summary>
	/// GameCellStroke and WageringTierColor read PvPWageringTier.TierKey without their own null
	/// check. The IsPVPWagering guard keeps them from being read for games without a wagering tier.
	/// </summary>
	private void RaisePvPWageringPropertiesChanged()
	{
		if (IsPVPWagering)
		{
			RaisePropertyChanged("WageringTierColor", WageringTierColor);
			RaisePropertyChanged("GameCellStroke", GameCellStroke);
			RaisePropertyChanged("PVPWageringGameSummary", PVPWageringGameSummary);
		}
	}

	/// <summary>
	/// Stores the opponent level and loads the equipped frame sprite only when its commodity key
	/// differs from the last loaded key. The key is recorded when the sprite arrives, together with
	/// the sprite.
	/// </summary>
	private void LoadOpponent(PlayerInfoDto player)
	{
		if (player != null)
		{
			_opponentLevel = player.Level;
			var equippedFrame = player.EquippedVanityItems.GetCommodityKeyForVanityFrame();

			if (_loadedOpponentVanityFrameCommodityKey != equippedFrame)
			{
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(player.EquippedVanityItems, texture =>
				{
					_opponentVanityFrame = texture;
					_loadedOpponentVanityFrameCommodityKey = equippedFrame;
					RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
				});
			}
		}
	}

	/// <summary>
	/// Each subscription is removed before it is added. Removing a handler that is not attached
	/// does nothing in C#, so repeated enable cycles leave exactly one subscription per manager.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		_rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
		_rankedPlayManager.OnPropertyChanged -= HandleRankedPlayManagerPropertyChange;
		_rankedPlayManager.OnPropertyChanged += HandleRankedPlayManagerPropertyChange;

		_tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
		_tournamentManager.OnPropertyChanged -= HandleTournamentManagerPropertyChange;
		_tournamentManager.OnPropertyChanged += HandleTournamentManagerPropertyChange;

		_fastPlayManager = CommonServiceFactory.GetService<FastPlayManager>();
		_fastPlayManager.OnPropertyChanged -= HandleFastPlayManagerPropertyChange;
		_fastPlayManager.OnPropertyChanged += HandleFastPlayManagerPropertyChange;

		// The tree climb manager may not exist yet. It is assigned from the WaitForService
		// callback, and until then TreeClimbName returns null and OpponentName skips the tree
		// climb branch.
		if (FeatureService.Instance.HasFeature("TreeClimb"))
		{
			ServiceUtility.WaitForService<TreeClimbManager>(treeClimbManager =>
			{
				this._treeClimbManager = treeClimbManager;
				this._treeClimbManager.OnPropertyChanged -= this.HandleTreeClimbManagerPropertyChange;
				this._treeClimbManager.OnPropertyChanged += this.HandleTreeClimbManagerPropertyChange;
			});
		}

		// When the feature is off, _wageringManager stays null and OnDestroy skips it.
		if (FeatureService.Instance.HasFeature("PvPWagering"))
		{
			_wageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
			_wageringManager.OnPropertyChanged -= HandlePvPWageringManagerPropertyChange;
			_wageringManager.OnPropertyChanged += HandlePvPWageringManagerPropertyChange;
		}

		// Unity stops a component's coroutines when its GameObject is deactivated, so the clock is
		// started again on enable. This path requires TimeLimitLastTurnDate, and its condition has
		// no tournament clause, unlike the one in SetData.
		if (_gameInfo != null && _gameInfo.TimeLimitLastTurnDate.HasValue)
		{
			MonoBehaviourExtensions.StartOrRestartCoroutine(this, ref _updateTurnClockCoroutine, UpdateTurnClock(), () =>
			{
				return (IsRanked || IsPVPWagering) && !IsGameOver;
			}
			);
		}
	}

	/// <summary>
	/// Only tier and recent entry changes affect the fast play name, image, score and rank, so
	/// other property names are ignored.
	/// </summary>
	private void HandleFastPlayManagerPropertyChange(string propertyName)
	{
		if (propertyName == "FastPlayTiers" || propertyName == "RecentEntries")
		{
			RaiseAllPropertiesChanged();
		}
	}

	/// <summary>
	/// A season update can change the ranked badge and prize text, so everything is re-raised.
	/// </summary>
	private void HandleRankedPlayManagerPropertyChange(string propertyName)
	{
		if (propertyName == "SeasonsUpdated")
		{
			RaiseAllPropertiesChanged();
		}
	}

	/// <summary>
	/// Reacts only when this cell is a tournament game. The fetched dto is not used; the callback
	/// only delays the refresh until the request completes.
	/// </summary>
	private void HandleTournamentManagerPropertyChange(string propertyName)
	{
		if (propertyName == "Tournaments" && _gameInfo != null && _gameInfo.TournamentId != null)
		{
			_tournamentManager.GetDto(_gameInfo.TournamentId, (dto) =>
			{
				this.RaiseAllPropertiesChanged();
			});
		}
	}

	/// <summary>
	/// A tree name change affects several properties, so all are raised. A time-left tick changes
	/// only TimeRemaining.
	/// </summary>
	private void HandleTreeClimbManagerPropertyChange(string propertyName)
	{
		if (propertyName == "CurrentTreeName")
		{
			RaiseAllPropertiesChanged();
		}
		else if (propertyName == "TreeClimbTimeLeftUpdate")
		{
			RaisePropertyChanged("TimeRemaining", this.TimeRemaining);
		}
	}

	/// <summary>
	/// Tier data feeds the stroke, color and summary, which are all routed through the
	/// wagering-only raise.
	/// </summary>
	private void HandlePvPWageringManagerPropertyChange(string propertyName)
	{
		if (propertyName == "WageringTiers")
		{
			RaisePvPWageringPropertiesChanged();
		}
	}

	/// <summary>
	/// Requires a Player2 record. Its id must not be -1 unless the game is local. Example: an
	/// online game whose Player2.UserId is -1 has no opponent.
	/// </summary>
	public bool HasOpponent
	{
		get { return _gameInfo.Player2 != null && (_gameInfo.Player2.UserId != -1 || _gameInfo.IsLocalGame()); }
	}

	/// <summary>
	/// Example: an unranked, non-event game with a real Player2 shows the button. The same game in
	/// a tournament, a fast play or a tree climb does not. Without data it returns false.
	/// </summary>
	public bool ShowForfeitButton
	{
		get
		{
			if (_gameInfo != null)
			{
				return !_gameInfo.IsRanked && HasOpponent && !IsTournamentOrFastPlayOrTreeClimb;
			}
			return false;
		}
	}

	/// <summary>
	/// Passes this cell so the static helper can clear IsLoading when its request returns.
	/// </summary>
	public void Forfeit()
	{
		DownloadAndForfeitGame(_gameInfo, this);
	}

	/// <summary>
	/// Each manager is unsubscribed only if OnEnable, or the WaitForService callback, actually
	/// assigned it.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_entityChangeHandler != null)
		{
			DomainEvents.UnregisterDomainEventHandler<DomainEntityReceivedEvent<GameInfoDto>>(_entityChangeHandler);
		}

		if (_tournamentManager != null)
		{
			_tournamentManager.OnPropertyChanged -= HandleTournamentManagerPropertyChange;
		}

		if (_fastPlayManager != null)
		{
			_fastPlayManager.OnPropertyChanged -= HandleFastPlayManagerPropertyChange;
		}

		if (_rankedPlayManager != null)
		{
			_rankedPlayManager.OnPropertyChanged -= HandleRankedPlayManagerPropertyChange;
		}

		if (_treeClimbManager != null)
		{
			_treeClimbManager.OnPropertyChanged -= HandleTreeClimbManagerPropertyChange;
		}

		if (_wageringManager != null)
		{
			_wageringManager.OnPropertyChanged -= HandlePvPWageringManagerPropertyChange;
		}
	}

	/// <summary>
	/// The checks run in a fixed order: finished fast play, then a tree climb result status, then a
	/// created wagering challenge, then a gift game not yet started, and finally the normal
	/// transition. Every branch clears IsLoading, either right away or in its request callback.
	/// </summary>
	public void OpenGame()
	{
		if (!IsLoading)
		{
			IsLoading = true;

			// Special handling for opening a fast play game that already finished
			if (this.IsFastPlay && this.IsGameOver)
			{
				// If the fast play manager has no model for this room, loading is cleared and
				// nothing opens.
				_fastPlayDto = _fastPlayManager.GetModelForRoomId(_gameInfo.SitAndGoRoomId);
				if (_fastPlayDto == null)
				{
					IsLoading = false;
					return;
				}

				_fastPlayManager.EnterFastPlayStandings(_fastPlayDto);
				IsLoading = false;
				return;
			}

			// Special handling for opening a tree climb game that is a consequence game for the local player
			if (IsTreeClimb && (_gameInfo.Status == GameStatus.Bonus ||_gameInfo.Status == GameStatus.Complete || _gameInfo.Status == GameStatus.Tied))
			{
				// Bonus, Complete and Tied tree climb games go to the consequence flow instead of
				// a game board.
				CommonServiceFactory.GetService<GamesManager>().DownloadGame(_gameInfo.GameId, (error, game) =>
				{
					this.IsLoading = false;
					if (error != null || game == null)
					{
						this.HandleDownloadGameError(game);
					}
					else
					{
						TreeClimbManager treeClimbManager = CommonServiceFactory.GetService<TreeClimbManager>();
						treeClimbManager.EnterTreeClimbConsequence(game);
					}
				});

				return;
			}

			// A created wagering game opens the accept or decline dialog for its tier instead of
			// the board.
			if (IsPVPWagering && _gameInfo.Status == GameStatus.Created)
			{
				CommonServiceFactory.GetService<GamesManager>().DownloadGame(_gameInfo.GameId, (error, game) =>
				{
					this.IsLoading = false;
					if (error != null || game == null)
					{
						this.HandleDownloadGameError(game);
					}
					else
					{
						PVPWageringManager pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
						pvpWageringManager.ShowAcceptOrDeclineChallengeDialog(game, _gameInfo.PvPWageringTier);
					}
				});

				return;
			}
		
			// Wrapped as a delegate so the gift request popup can start the same transition after
			// the recipient accepts.
			Action<string> transitionToGame = gameId =>
			{
				this.DownloadAndTransitionToGame(gameId);
			};

			// if the game is a recipient challenge gifting game that the recipient has not started
			// show the gifting challenge request popup
			if(IsRecipientGiftGameNotStarted)
			{
				// Loading is cleared before the popup opens, because the transition is deferred
				// until the recipient acts.
				this.IsLoading = false;
				RecurringChallengeGiftingGameChallengeRequestViewModel recurringChallengeGiftingGameChallengeRequestView = CommonServiceFactory.GetService<Views>().RecurringChallengeGiftingGameChallengeRequestViewModel;
				recurringChallengeGiftingGameChallengeRequestView.SetDataVM(_gameInfo,transitionToGame, this.OpponentPicture, this.OpponentVanityFrame);
				recurringChallengeGiftingGameChallengeRequestView.Transition();
			}
			else
			{
				transitionToGame(_gameInfo.GameId);
			}
		}
	}

	/// <summary>
	/// An error and a null game both show the same localized alert. The null case also logs a
	/// warning.
	/// </summary>
	private void HandleDownloadGameError(Game game)
	{
		if (game == null)
			Debug.LogWarning ("Null received for GetGame even though there was no error reported");
		var alert = new AlertEvent();
		alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
		alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
		DomainEvents.Raise(alert);
	}

	/// <summary>
	/// A local game is restarted straight on the PVP board. An online rematch requires a finished
	/// game that is not loading, not a tournament and not a fast play.
	/// </summary>
	public void Rematch()
	{
		if (_gameInfo.IsLocalGame())
		{
			var localBoard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
			if (localBoard != null)
			{
				localBoard.PrepareLocalGame(restart: false);
				localBoard.Show();
			}
			return;
		}
		else if (!IsLoading && !IsTournament && !IsFastPlay && IsGameOver)
		{
			// On success IsLoading stays true until DownloadAndTransitionToGame's callback clears
			// it. On failure it is cleared here.
			IsLoading = true;

			CommonServiceFactory.GetService<GamesManager>().CreateGame(
				opponentUserId: _gameInfo.OpponentUserId,
				startContext: StartContext.Rematch,
				onComplete: (error, game) =>
				{
					if (error != null || game == null)
					{
						IsLoading = false;
						if (game == null)
							Debug.LogWarning ("Null received for CreateGame even though there was no error reported");
					}
					else
					{
						DownloadAndTransitionToGame(game.GameId);
					}
				},
				opponentName: _gameInfo.OpponentName
				);
		}
	}

	/// <summary>
	/// Static so it can be called without a cell. A local game is loaded from GamesManager's local
	/// store and always forfeited with the gift flag false. An online game is downloaded first, and
	/// the flag passed in is forwarded.
	/// </summary>
	public static void DownloadAndForfeitGame(GameInfoDto gameinfo, GameCellViewModel cell = null, bool isGiftRecipientPlayer1stForfeitDialog = false)
	{
		if (gameinfo.IsLocalGame())
		{
			CommonServiceFactory.GetService<GamesManager>().GetLocalGame(gameinfo.GameId, game =>
			{
				if (cell != null)
				{
					cell.IsLoading = false;
				}
				CommonServiceFactory.GetService<GamesManager>().ForfeitGame(game, isGiftRecipientPlayer1stForfeitDialog: false);
			});
		}
		else
		{
			CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameinfo.GameId, (error, game) =>
			{
				if (cell != null)
				{
					cell.IsLoading = false;
				}
				if (error != null || game == null)
				{
					if (game == null)
						Debug.LogWarning ("Null received for GetGame even though there was no error reported");
					var alert = new AlertEvent();
					alert.Title = LocalizationManager.GetString("OpenGameErrorTitle");
					alert.Message = LocalizationManager.GetString("OpenGameErrorMessage");
					DomainEvents.Raise(alert);
				}
				else
				{
					CommonServiceFactory.GetService<GamesManager>().ForfeitGame(game ,
                                                                                    isGiftRecipientPlayer1stForfeitDialog: isGiftRecipientPlayer1stForfeitDialog);
				}
			});
		}
	}

	/// <summary>
	/// Routes by this cell's current flags, not by the downloaded game. A finished tournament goes
	/// to standings. An unfinished tournament or fast play goes to the tournament board, a tree
	/// climb to its board, and anything else to the PVP board.
	/// </summary>
	private void DownloadAndTransitionToGame(string gameId)
	{
		if (_gameInfo.IsLocalGame())
		{
			CommonServiceFactory.GetService<GamesManager>().GetLocalGame(gameId, game =>
			{
				this.IsLoading = false;
				var board = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
				if (board != null)
				{
					board.PrepareLocalGame(game);
					board.Show();
				}
			});
		}
		else
		{
			CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameId, (error, game) =>
			{
				this.IsLoading = false;
				if (error != null || game == null)
				{
					this.HandleDownloadGameError(game);
				}
				else if (this.IsTournament && IsGameOver)
				{
					// Go to the standings
					this._tournamentManager.GetDto(this._gameInfo.TournamentId, dto =>
					{
						this.IsLoading = false;
						// Standings are entered only when the dto exists and the standings view is
						// not already on top of the root view stack.
						if (dto != null && CommonServiceFactory.GetService<RootViewStack>().Current != CommonServiceFactory.GetService<Views>().StandingsView)
						{
							this._tournamentManager.EnterTournamentStandings(dto, game);
						}
					});
				}
				else if (this.IsTournament || this.IsFastPlay) // tournament or fast play game not over yet
				{
					var board = CommonServiceFactory.GetService<Views>().TournamentGameBoardView;
					if (board != null)
					{
						board.Game = game;
						board.Show();
					}
				}
				else if(this.IsTreeClimb)
				{
					var board = CommonServiceFactory.GetService<Views>().TreeClimbGameBoardViewModel;
					if (board != null)
					{
						board.Game = game;
						board.Show();
					}
				}
				else
				{
					// The PVP path copies the opponent name from the downloaded game into
					// _gameInfo, then re-raises it so the cell shows that name.
					this._gameInfo.OpponentName = game.OpponentPlayer.Name;
					RaisePropertyChanged("OpponentName", this.OpponentName);

					var board = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					if (board != null)
					{
						board.Game = game;
						board.Show();
					}
				}
			});
		}
	}

	/// <summary>
	/// Only for ordinary unranked games that are not over and not your turn, with a last move at
	/// least one full day old. Example: a last move 30 hours ago gives TotalDays 1.25 and shows the
	/// nudge. A last move 20 hours ago does not.
	/// </summary>
	public bool ShowNudge
	{
		get
		{
			return !IsTournament && !IsFastPlay && !IsTreeClimb && !IsRanked && !_hasNudged && !_gameInfo.IsGameOver && _gameInfo.LastMoveDate.HasValue && !_gameInfo.IsYourTurn && (NetworkService.ApproximateServerTime - _gameInfo.LastMoveDate.Value).TotalDays >= 1;
		}
	}

	/// <summary>
	/// The button is hidden right after the request is sent. The callback raises ShowNudge again
	/// with its recomputed value. After an error, _hasNudged is reset so the button can come back.
	/// </summary>
	public void NudgeUser()
	{
		_hasNudged = true;

		CommonServiceFactory.GetService<GamesManager>().NudgeUser(_gameInfo.GameId, response =>
		{
			if (response != null)
			{
				if (response.Error != null)
				{
					_hasNudged = false;

					var alert = new AlertEvent();
					alert.Title = LocalizationManager.GetString("NudgeFailedTitle", "Nudge Failed", "Shown as the title of a popup message when there is an error nudging a user");
					alert.Message = LocalizationManager.GetString("NudgeFailedMessage", "There was a problem nudging this user, please try again later.", "Shown as the body of a popup message when there's an error nudging a user");
					DomainEvents.Raise(alert);
				}
				else
				{
					// On success _hasNudged stays true, so the recomputed value raised below is
					// also false.
					this.RaisePropertyChanged("ShowNudge", false);
				}
			}
			this.RaisePropertyChanged("ShowNudge", this.ShowNudge);
		});

		this.RaisePropertyChanged("ShowNudge", false);
	}

	/// <summary>
	/// A missing game counts as no unread messages.
	/// </summary>
	public bool NewChatMessage
	{
		get { return _gameInfo != null && _gameInfo.UnreadMessageCount > 0; }
	}

	public bool IsLoading
	{
		get { return _isLoading; }
		// Raises on every assignment, even when the value is unchanged.
		set
		{
			_isLoading = value;
			RaisePropertyChanged("IsLoading", value);
		}
	}

	/// <summary>
	/// True only for a ranked, non-pending game that has both a last turn date and a turn limit,
	/// and whose deadline is still ahead.
	/// </summary>
	public bool IsRankedTimerCountdown
	{
		get
		{
			if (!IsRanked || _gameInfo.Status == GameStatus.Pending || !_gameInfo.TimeLimitLastTurnDate.HasValue || !_gameInfo.TurnTimeLimitMinutes.HasValue)
				return false;

			// The deadline is the last turn time plus the limit. Example: last turn 10:00 with a
			// 60-minute limit gives 11:00. At 10:45 that leaves 15 minutes, so the result is true.
			// At 11:00 or later it is false.
			var elapsed = _gameInfo.TimeLimitLastTurnDate.Value.AddMinutes(_gameInfo.TurnTimeLimitMinutes.Value) - NetworkService.ApproximateServerTime;
			if (elapsed.TotalSeconds <= 0)
				return false;

			return true;
		}
	}

	public bool IsRanked
	{
		get { return _gameInfo != null ? _gameInfo.IsRanked : false; }
	}

	public bool IsPvP
	{
		// Anything that is not a tournament, ranked, fast play, gift or tree climb game counts as
		// plain PvP.
		get { return !IsTournament && !IsRanked && !IsFastPlay && !IsGiftGame && !IsTreeClimb; }
	}

	public bool IsGiftGame
	{
		// Returns the DTO's gifting flag only while the recurring challenges feature is on.
		get {
			// If the recurring challenges feature is disabled then this is always false
			if(!FeatureService.Instance.HasFeature("RecurringChallenges")){
				return false;
			}
			return _gameInfo.IsGiftingGame;
		}
	}

	// "working gifting game" means the recipient has started playing the game
	public bool IsGiftGameNormalCell {
		get {
			// If the recurring challenges feature is disabled then this is always false
			if(!FeatureService.Instance.HasFeature("RecurringChallenges")){
				return false;
			}
			// A gift game the recipient has not started is shown with the request treatment
			// instead of the normal cell.
			return IsGiftGame && !IsRecipientGiftGameNotStarted;
		}
	}

	public bool IsRecipientGiftGameNotStarted {
		get 
		{
			// If the recurring challenges feature is disabled then this is always false
			if(!FeatureService.Instance.HasFeature("RecurringChallenges")){
				return false;
			}
			// All four must hold: a gift game, the local user is not Player1, it is the user's
			// turn, and the status is still Created.
			return IsGiftGame && IsRecipientPlayer && _gameInfo.IsYourTurn && _gameInfo.Status == GameStatus.Created;
		}
	}

	public string GiftingGameRecipientSubtitle{
		get{
			// The localized text is concatenated with the markup returned for the mystery dice
			// sprite.
			return LocalizationManager.GetString ("RChallengeGiftGameCellRecipientSubtitle", "Sent you ", "When recipient player receives invitation to play and has not started yet the game") + CommodityStringHelper.GetSprite ("MisteryDice");
		}

	}

	bool IsRecipientPlayer{
		get{
			// The local user counts as the recipient whenever their id differs from Player1's.
			// Player1 is read without a null check.
			return _gameInfo.Player1.UserId != CommonServiceFactory.GetService<UserService>().User.Id;
		}
	}

	public bool ShowLevel
	{
		// Defaults to true without data. Local games and ranked games hide the level.
		get { return _gameInfo != null ? !_gameInfo.IsLocalGame() && !IsRanked : true; }
	}

	public bool IsYourTurn
	{
		get
		{
			// A finished game never counts as your turn, even if the DTO's turn flag is still set.
			if (_gameInfo.IsGameOver == false && _gameInfo.IsYourTurn)
			{
				return true;
			}
			return false;
		}
	}

	public bool IsGameOver
	{
		get { return _gameInfo.IsGameOver; }
	}

	public string OpponentName
	{
		get
		{
			// An unfinalized tree climb game shows the current tree name in place of an opponent.
			if (IsTreeClimb && _treeClimbManager != null && _treeClimbManager.IsUnfinalizedTreeClimbGame(_gameInfo))
			{
				return TreeClimbName;
			}
			else
			{
				// Wagering games show the bare opponent name. Other games prefix a presence string
				// and pass the result through SwapSearchingText.
				return !IsPVPWagering
				? LocalizationManager.SwapSearchingText(_gameInfo.GetOpponentPresenceString() + _gameInfo.OpponentName)
				: _gameInfo.OpponentName;
			}
		}
	}

	public Sprite OpponentPicture
	{
		get { return _opponentPicture; }
	}

	public Sprite OpponentVanityFrame
	{
		get
		{
			// Falls back to the shared default frame until LoadOpponent's callback supplies a
			// sprite.
			return _opponentVanityFrame == null? CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite : _opponentVanityFrame;
		}
	}

	public Sprite LevelImage
	{
		// The badge is chosen from the opponent level stored by LoadOpponent.
		get { return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_opponentLevel); }
	}

	public Sprite GameCellBackgroundImage
	{
		get
		{
			// A gift game takes priority over wagering. Other games have no background sprite.
			if (IsGiftGame)
			{
				return CommonServiceFactory.GetService<WeeklyChallengeStaticImages>().GiftGameCellBackground;
			}
			else if (IsPVPWagering)
			{
				return CommonServiceFactory.GetService<PvpWageringAssetsManager>().WageringBackground;
			}
			return null;
		}
	}

	public int Level
	{
		get { return _opponentLevel; }
	}

	public Color BadgeTitleColor
	{
		// The color follows the same stored opponent level as LevelImage.
		get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_opponentLevel); }
	}

	/// <summary>
	/// An empty LastMove gives either the finding-opponent text, for a pending game, or no turns. A
	/// local game shows LastMove verbatim. Otherwise the last roll is formatted, with the time
	/// since the last move when that date exists.
	/// </summary>
	public string LocalizedTurnString
	{
		get
		{
			// Default to Status = "No turns" if there's no last move
			if (string.IsNullOrEmpty(_gameInfo.LastMove))
			{
				if (_gameInfo.Status == GameStatus.Pending)
				{
					return LocalizationManager.GetString("FindingOpponent", "Currently finding you an opponent", "Detail text in game cells in the main menu");
				}
				return LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
			}

			// It's a local game, so LastMove is shown as is
			if (_gameInfo.IsLocalGame())
			{
				return _gameInfo.LastMove;
			}

			// Normal case
			if (_gameInfo.LastMoveDate.HasValue && _gameInfo.LastRoll != null)
			{
				// The roll text fills the first placeholder of the template and the elapsed time
				// since LastMoveDate fills the second.
				return LocalizationManager.GetString("GameLastMoveSummaryV2", "~, ~", "Shown on game cells in the main menu where 0 is the player's last move and 1 is the elapsed time since the last move").LeanFormat(
					CreateStringFromLastRoll(),
					_gameInfo.LastMoveDate.Value.LocalizedTimeSince());
			}
			else if (_gameInfo.LastRoll != null)
			{
				return CreateStringFromLastRoll();
			}

			// Reached only when LastMove has text, the game is online and no LastRoll exists.
			if (IsTreeClimb && _gameInfo.Status == GameStatus.Bonus)
			{
				return LocalizationManager.GetString("TreeClimbConsequencePendingStatusDesc", "Waiting for your opponent's game result.");
			}
			// Catch case: Show "No turns"
			return LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
		}
	}

	/// <summary>
	/// The stroke sprite is looked up by the wagering tier key.
	/// </summary>
	public Sprite GameCellStroke
	{
		get
		{
			Sprite strokeSprite = CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetStroke(_gameInfo.PvPWageringTier.TierKey);
			return strokeSprite != null ? strokeSprite : null;
		}
	}

	public Color WageringTierColor
	{
		get
		{
			// Falls back to white when the tier has no color key or the color database has no
			// entry for it.
			string colorKey = CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetColorKey(_gameInfo.PvPWageringTier.TierKey);
			return !string.IsNullOrEmpty(colorKey) && ColorDatabase.Asset.GetEntry(colorKey) != null ? ColorDatabase.Asset.GetEntry(colorKey).colorValue : Color.white;
		}
	}

	private string CreateStringFromLastRoll()
	{
		// Formats the last roll's points with the localized name of its category. CategoryOrdinal
		// is cast directly to the RollCategory enum.
		return LocalizationManager.GetString("LastRollString", "~, ~", "String to show for last roll").LeanFormat(
			_gameInfo.LastRoll.Points,
			RollCategoryLocalizedNames.GetLocalizedName((RollCategory)_gameInfo.LastRoll.CategoryOrdinal));
	}

	/// <summary>
	/// Empty when there is no data, no signed-in user, or a status other than Declined, Complete,
	/// Tied or Forfeit.
	/// </summary>
	public string GameOverSummary
	{
		get
		{
			string result = string.Empty;

			var user = CommonServiceFactory.GetService<UserService>();

			if (_gameInfo != null && user.User != null)
			{
				if (_gameInfo.Status == GameStatus.Declined)
				{
					// The decline counts as yours when you are Player2.
					if (_gameInfo.Status == GameStatus.Declined && _gameInfo.Player2.UserId == user.User.Id)
					{
						result = LocalizationManager.GetString("GameOverYouDeclined", "You declined", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						result = LocalizationManager.GetString("GameOverTheyDeclined", "You were declined", "Shown as the game over blurb in game cells on the main menu");
					}
				}
				else if (_gameInfo.Status == GameStatus.Complete)
				{
					if (user.User.Id == _gameInfo.WinningPlayerId && _gameInfo.WinningPlayerId != null)
					{
						result = LocalizationManager.GetString("GameOverYouWon", "You won!", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						result = LocalizationManager.GetString("GameOverTheyWon", "You lost!", "Shown as the game over blurb in game cells on the main menu");
					}
				}
				else if (_gameInfo.Status == GameStatus.Tied)
				{
					result = LocalizationManager.GetString("GameOverTied", "You tied!", "Shown as the game over blurb in game cells on the main menu");
				}
				else if (_gameInfo.Status == GameStatus.Forfeit)
				{
					// If someone other than you resigned, the summary reads as a win. Example: you
					// are user 7 and ResigningPlayerId is 9, which gives GameOverYouWon.
					if (user.User.Id == _gameInfo.ResigningPlayerId && _gameInfo.ResigningPlayerId != null)
					{
						result = LocalizationManager.GetString("GameOverYouForfeited", "You forfeited", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						result = LocalizationManager.GetString("GameOverYouWon", "You won!", "Shown as the game over blurb in game cells on the main menu");
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// The status blocks run in sequence without else, so each later match overwrites result. The
	/// game-over block comes last and takes precedence over the Created and Waiting text.
	/// </summary>
	public string PVPWageringGameSummary
	{
		get
		{
			string result = string.Empty;
			var user = CommonServiceFactory.GetService<UserService>();
			if (_gameInfo != null && _gameInfo.PvPWageringTier != null)
			{
				if (_gameInfo.Status == GameStatus.Created)
				{
					// Created and your turn: with a LastMoveDate this is the opponent's challenge
					// text, and without one it is the no-turns text further down.
					if (_gameInfo.IsYourTurn && _gameInfo.LastMoveDate != null)
					{
						result = LocalizationManager.GetString("PvpWageringOpponentRequesting", "~ is Challenging you to a ~ Match", "Shown as the game Summary for PVP Wagering in the game cell of the main menu").LeanFormat(_gameInfo.OpponentDisplayName,
																																																_gameInfo.PvPWageringTier.TierName);
					}
					// Not your turn on a created challenge: waiting for the opponent to join.
					if (!_gameInfo.IsYourTurn)
					{
						result = LocalizationManager.GetString("PvpWageringPlayerRequesting", "Waiting for ~ to Join", "Shown as the game Summary for PVP Wagering in the game cell of the main menu").LeanFormat(_gameInfo.OpponentDisplayName);
					}
					else if (_gameInfo.IsYourTurn && _gameInfo.LastMoveDate == null)
					{
						result = LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
					}
				}

				if (_gameInfo.Status == GameStatus.Waiting)
				{
					// A waiting game shows the last roll only when both the move date and the roll
					// are present.
					if (_gameInfo.LastMoveDate != null && _gameInfo.LastRoll != null)
					{
						result = CreateStringFromLastRoll();
					}
					else
					{
						result = LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
					}

				}

				if (IsGameOver && user.User != null)
				{
					if (_gameInfo.Status == GameStatus.Declined)
					{
						if (_gameInfo.Status == GameStatus.Declined && _gameInfo.Player2.UserId == user.User.Id)
						{
							result = LocalizationManager.GetString("GameOverYouDeclined", "You declined", "Shown as the game Summary for PVP Wagering in the game cell of the main menu");
						}
						else
						{
							result = LocalizationManager.GetString("GameOverTheyDeclined", "You were declined", "Shown as the game Summary for PVP Wagering in the game cell of the main menu");
						}
					}
					else if (_gameInfo.Status == GameStatus.Complete)
					{
						if (user.User.Id == _gameInfo.WinningPlayerId && _gameInfo.WinningPlayerId != null)
						{
							result = LocalizationManager.GetString("PvpWageringGameOverYouWon", "Way to go, you won!", "Shown as the game Summary for PVP Wagering in the game cell of the main menu");

						}
						else
						{
							result = LocalizationManager.GetString("PvpWageringGameOverTheyWon", "~ won, Good luck next match!", "Shown as the game Summary for PVP Wagering in the game cell of the main menu").LeanFormat(_gameInfo.OpponentDisplayName);
						}
					}
					else if (_gameInfo.Status == GameStatus.Tied)
					{
						result = LocalizationManager.GetString("PvpWageringGameOverTied", "It's a draw Challenge ~ to a Rematch?", "Shown as the game Summary for PVP Wagering in the game cell of the main menu").LeanFormat(_gameInfo.OpponentDisplayName);

					}
					else if (_gameInfo.Status == GameStatus.Forfeit)
					{
						if (user.User.Id == _gameInfo.ResigningPlayerId && _gameInfo.ResigningPlayerId != null)
						{
							result = LocalizationManager.GetString("PvpWageringGameOverTheyWon", "~ won, Good luck next match!", "Shown as the game Summary for PVP Wagering in the game cell of the main menu").LeanFormat(_gameInfo.OpponentDisplayName);
						}
						else
						{
							result = LocalizationManager.GetString("PvpWageringGameOverYouWon", "Way to go, you won!", "Shown as the game Summary for PVP Wagering in the game cell of the main menu");
						}
					}
				}
			}

			return result;
		}
	}

	public string FinalScore
	{
		get
		{
			// Null unless both player records exist.
			if (_gameInfo == null || _gameInfo.Player1 == null || _gameInfo.Player2 == null)
				return null;

			// Player1's score fills the first placeholder and Player2's the second, whichever side
			// the local user is on.
			return LocalizationManager.GetString("FinalScore", "~ to ~", "Final score shown on game cell.").LeanFormat(_gameInfo.Player1.Score, _gameInfo.Player2.Score);
		}
	}

	/// <summary>
	/// Releases any downloaded sprite and shows the default, then requests the opponent's medium
	/// picture.
	/// </summary>
	private void GetOpponentPicture()
	{
		TextureManager textureManager = CommonServiceFactory.GetService<TextureManager>();

		if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
		{
			textureManager.ReleaseTexture(_opponentPicture.texture);
		}

		_opponentPicture = defaultProfilePicture;

		// Captured so the callback can tell whether the cell was rebound to another opponent while
		// the download was pending.
		var requestedUserId = _gameInfo.OpponentUserId;
		// Unity cannot start a coroutine on an inactive GameObject. When inactive, nothing is
		// requested, the default stays and _loadedOpponentPictureUserId is unchanged, so a later
		// SetData tries again.
		if (gameObject.activeInHierarchy)
			StartCoroutine(textureManager.GetSprite(_gameInfo.OpponentPictureUrlMedium, true, texture =>
			{
				// A stale result for a previous opponent is released instead of shown. This stops
				// the wrong face from appearing on a recycled cell.
				if (requestedUserId != this._gameInfo.OpponentUserId)
				{
					if (texture != null)
					{
						textureManager.ReleaseTexture(texture.texture);
					}
					return;
				}
				_opponentPicture = texture;
				this._loadedOpponentPictureUserId = this._gameInfo.OpponentUserId;
				RaisePropertyChanged("OpponentPicture", OpponentPicture);
			}));
	}

	/// <summary>
	/// Counts down from 13 using Player1's turn count. Example: TurnCount 5 gives 8. Null without
	/// Player1.
	/// </summary>
	public string TurnsRemaining
	{
		get
		{
			if (_gameInfo == null || _gameInfo.Player1 == null)
			{
				return null;
			}
			return
				LocalizationManager
				.GetString("TurnsRemainingV2", "~ Turns left to play!", "Shown on main menu game cells")
				.LeanFormat(13 - _gameInfo.Player1.TurnCount);
		}
	}

	public bool IsTournament
	{
		// Any tournament id marks a tournament game.
		get { return _gameInfo.TournamentId != null; }
	}

	public bool IsTournamentOrFastPlayOrTreeClimb
	{
		get { return IsTournament || IsFastPlay || IsTreeClimb; }
	}

	public Sprite TournamentImage
	{
		get
		{
			StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
			// Premium tournaments get the premium icon. A missing type or any other type gets the
			// standard one.
			return _gameInfo.TournamentType.HasValue && _gameInfo.TournamentType == TournamentType.Premium ? staticImages.DefaultPremiumTournamentIconSprite : staticImages.DefaultTournamentIconSprite;
		}
	}

	/// <summary>
	/// Falls back to the literal "Tournament" when the manager, the data, the type or the metadata
	/// name is missing.
	/// </summary>
	public string TournamentName
	{
		get
		{
			if (_tournamentManager == null || _gameInfo == null || _gameInfo.TournamentType == null)
			{
				return "Tournament";
			}

			TournamentType tourneyType = _gameInfo.TournamentType.Value;
			// Looks up the current tournament of this game's type, not the tournament with this
			// game's id.
			ClientTournamentDto currentTournament = _tournamentManager.GetCurrentTournament(tourneyType);
			if (currentTournament != null && currentTournament.TournamentMetadata != null)
			{
				string name = currentTournament.TournamentMetadata.Name;
				return name != null ? name : "Tournament";
			}
			else
			{
				return "Tournament";
			}
		}
	}

	/// <summary>
	/// Null without an expiration. Once the expiration has passed it shows Ended. An unexpired tree
	/// climb shows the manager's own time-left text, or empty when there is no current climb.
	/// Anything else shows the remaining time formatted as Ends in.
	/// </summary>
	public string TimeRemaining
	{
		get
		{
			if (_gameInfo.Expiration != null)
			{
				var elapsed = _gameInfo.Expiration.Value - NetworkService.ApproximateServerTime;
				if (elapsed.TotalSeconds < 0)
				{
					return LocalizationManager.GetString("GameCellTimeRemainingPast", "Ended", "Shown as the time remaining on main menu game cells when the end time has passed");
				}
				else if (this.IsTreeClimb)
				{
					if (this._treeClimbManager && this._treeClimbManager.CurrentTreeClimb != null)
					{
						return this._treeClimbManager.CurrentTreeClimbTimeLeft;
					}
					else
					{
						return string.Empty;
					}
				}
				return LocalizationManager.GetString("CellEndTimerV2", "Ends in: ~", "Timer shown on event cell").LeanFormat(elapsed.FriendlyText());
			}

			return null;
		}
	}

	/// <summary>
	/// Uses a 23:59:59 window. It counts from CreatedDate for a Created game, and from
	/// LastMoveDate, falling back to CreatedDate, for a Waiting game. Example: created at 12:00 and
	/// now 18:00 leaves 17:59:59. Other statuses give an empty string.
	/// </summary>
	public string PVPWageringTimeRemaining
	{
		get
		{
			TimeSpan expiration = new TimeSpan(23, 59, 59);
			TimeSpan elapsed;
			string result = string.Empty;

			if (_gameInfo.Status == GameStatus.Created)
			{
				elapsed = _gameInfo.CreatedDate + expiration - NetworkService.ApproximateServerTime;

				if (elapsed.TotalSeconds < 0)
				{
					result = LocalizationManager.GetString("GameCellTimeRemainingPast", "Ended", "Shown as the time remaining on main menu game cells when the end time has passed");
				}
				else
				{
					result = CommodityStringHelper.GetSprite("TimeClock") + elapsed.FriendlyText();
				}
			}
			if (_gameInfo.Status == GameStatus.Waiting)
			{

				// LastMoveDate is nullable, so the lifted arithmetic yields a nullable span. It is
				// non-null here because the date was checked.
				elapsed = _gameInfo.LastMoveDate != null ? (_gameInfo.LastMoveDate + expiration - NetworkService.ApproximateServerTime).Value : _gameInfo.CreatedDate + expiration - NetworkService.ApproximateServerTime;

				if (elapsed.TotalSeconds < 0)
				{
					result = LocalizationManager.GetString("GameCellTimeRemainingPast", "Ended", "Shown as the time remaining on main menu game cells when the end time has passed");
				}
				else
				{
					result = CommodityStringHelper.GetSprite("TimeClock") + elapsed.FriendlyText();
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Pending games show the finding-opponent text. Without both a last turn date and a limit it
	/// returns null. At zero or below it shows Expired. Example: a deadline of 11:00 at 10:58 shows
	/// about 2 minutes.
	/// </summary>
	public string TurnClock
	{
		get
		{
			if (_gameInfo.Status == GameStatus.Pending)
			{
				return LocalizationManager.GetString("FindingOpponent", "Currently finding you an opponent", "Detail text in game cells in the main menu");
			}
			if (!_gameInfo.TimeLimitLastTurnDate.HasValue || !_gameInfo.TurnTimeLimitMinutes.HasValue)
				return null;

			var elapsed = _gameInfo.TimeLimitLastTurnDate.Value.AddMinutes(_gameInfo.TurnTimeLimitMinutes.Value) - NetworkService.ApproximateServerTime;
			if (elapsed.TotalSeconds <= 0)
			{
				return LocalizationManager.GetString("RankedTimerExpired", "Expired", "Shown as the time remaining on a main menu game cell when the time to play has elapsed");
			}

			return LocalizationManager.GetString("RankedTimer", "Turn Clock: <b>~</b>", "Timer shown on event cell").LeanFormat(elapsed.FriendlyText());
		}
	}

	public bool IsPVPWagering
	{
		// Any wagering tier on the DTO marks a wagering game.
		get { return _gameInfo.PvPWageringTier != null; }
	}

	/// <summary>
	/// Timer coroutine: it waits one second and refreshes the three clock strings, repeatedly.
	/// Stopping the handle kept in _updateTurnClockCoroutine stops the whole timer.
	/// </summary>
	private IEnumerator UpdateTurnClock()
	{
		while (true)
		{
			// The first wait comes before the first refresh, because the caller has just raised
			// these values itself.
			yield return new WaitForSeconds(1f);
			RaisePropertyChanged("TurnClock", TurnClock);
			RaisePropertyChanged("TimeRemaining", TimeRemaining);
			RaisePropertyChanged("PVPWageringTimeRemaining", PVPWageringTimeRemaining);
		}
	}

	/// <summary>
	/// Null when there is no manager, no current tier or no win rewards. Only the first reward is
	/// shown: its quantity followed by its commodity sprite, colored from the color database.
	/// </summary>
	public string RankedPrizeText
	{
		get
		{
			if (_rankedPlayManager == null || _rankedPlayManager.GetCurrentTier() == null || _rankedPlayManager.GetCurrentTier().WinRewards.Length == 0)
				return null;

			return LocalizationManager
				.GetString("RankedPrize", "Winner gets <b>~</b>", "Prize shown on ranked cell")
				.LeanFormat(
					_rankedPlayManager.GetCurrentTier().WinRewards[0].Quantity +
						_rankedPlayManager.GetCurrentTier().WinRewards[0].CommodityKey.GetColoredSprite(ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue));
		}
	}

	public Sprite RankedPlayRankBadge
	{
		// Built from the active season's Player rank wins and master win streak, not from anything
		// in _gameInfo.
		get { return _rankedPlayManager == null || _rankedPlayManager.ActiveSeason == null ? null : _rankedPlayManager.GetRankImage(_rankedPlayManager.ActiveSeason.Player.Rank.Wins, _rankedPlayManager.ActiveSeason.Player.Rank.MasterWinStreak); }
	}

	public bool IsFastPlay
	{
		// Any fast play tier id marks a fast play game.
		get { return _gameInfo.SitAndGoTierId != null; }
	}

	public Sprite FastPlayImage
	{
		get
		{
			StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
			string tierName = this.TierName;
			// Substring checks run in the order Bronze, Silver, Gold, and the first match wins.
			// Example: a tier named "Gold Rush" gets the gold icon. An empty or unmatched name
			// gets the generic icon.
			return tierName.Contains("Bronze") ? staticImages.DefaultFastPlayBronzeIconSprite :
				 tierName.Contains("Silver") ? staticImages.DefaultFastPlaySilverIconSprite :
				 tierName.Contains("Gold") ? staticImages.DefaultFastPlayGoldIconSprite : staticImages.DefaultFastPlayIconSprite;
		}
	}

	public string FastPlayName
	{
		// Uses TierName, which is empty when the manager has no matching model.
		get { return LocalizationManager.GetString("FastPlayNameV2", "~ Fast Play", "Shown on game summary cells").LeanFormat(this.TierName); }
	}

	public bool IsTreeClimb
	{
		get { return this._gameInfo.IsTreeClimb; }
	}

	public Sprite TreeClimbImage
	{
		get { StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
			return staticImages.TreeClimbGameCellIconSprite;
			}
	}

	public string TreeClimbFinishedText
	{
		get
		{
			// Empty unless the status is Complete or Tied. Not being the winner of a Complete game
			// shows the second-place title.
			string result = string.Empty;

			var user = CommonServiceFactory.GetService<UserService>();

			if (_gameInfo.Status == GameStatus.Complete)
			{
				if (user.User.Id == _gameInfo.WinningPlayerId && _gameInfo.WinningPlayerId != null)
				{
					result = LocalizationManager.GetString("GameOverYouWon", "You won!");
				}
				else
				{
					result = LocalizationManager.GetString("TreeClimbConsequenceResultSecondPlaceTitle");
				}
			}
			else if (_gameInfo.Status == GameStatus.Tied)
			{
				result = LocalizationManager.GetString("GameOverTied", "You tied!");
			}

			return result;
		}
	}

	public string TreeClimbName
	{
		// Null until the WaitForService callback has supplied the manager.
		get { return this._treeClimbManager != null ? this._treeClimbManager.CurrentTreeName : null; }
	}

	public string TierName
	{
		get
		{
			// A room id takes priority over a tier id. The name comes from the room's tier or from
			// the tier metadata, and it stays empty when the manager or the model is missing.
			string result = string.Empty;

			if (_fastPlayManager != null)
			{
				if (_gameInfo.SitAndGoRoomId != null)
				{
					var dto = _fastPlayManager.GetModelForRoomId(_gameInfo.SitAndGoRoomId);
					if (dto != null && dto.SitAndGoTier != null)
					{
						result = dto.SitAndGoTier.TierName;
					}
				}
				else if (_gameInfo.SitAndGoTierId != null)
				{
					var dto = _fastPlayManager.GetModelForTierId(_gameInfo.SitAndGoTierId.Value);
					if (dto != null && dto.TierMetadata != null)
					{
						result = dto.TierMetadata.TierName;
					}
				}
			}

			return result;
		}
	}

	public string Score
	{
		get
		{
			// A fast play game's score comes from the room model. Otherwise it is Player1's score.
			// It stays 0 when neither source is available.
			long score = 0;

			if (_gameInfo.SitAndGoRoomId != null)
			{
				if (_fastPlayManager != null)
				{
					var currentFastPlayDto = _fastPlayManager.GetModelForRoomId(_gameInfo.SitAndGoRoomId);
					if (currentFastPlayDto != null)
					{
						score = currentFastPlayDto.Score;
					}
				}
			}
			else if (_gameInfo != null && _gameInfo.Player1 != null)
			{
				score = _gameInfo.Player1.Score;
			}

			return LocalizationManager.GetString("ScoreV2", "Score: ~", "Shown on game summary cell").LeanFormat(score);
		}
	}

	public string Rank
	{
		get
		{
			// Only fast play rooms have a standing. The room model's rank and the tier's maximum
			// player count fill the two placeholders.
			if (_fastPlayManager == null || _gameInfo.SitAndGoRoomId == null)
				return null;

			var currentFastPlayDto = _fastPlayManager.GetModelForRoomId(_gameInfo.SitAndGoRoomId);
			if (currentFastPlayDto != null)
			{
				return LocalizationManager.GetString("StandingV2", "Standing: ~/~", "Shown on game summary cell").LeanFormat(currentFastPlayDto.Rank, currentFastPlayDto.SitAndGoTier.MaxPlayers);
			}

			return null;
		}
	}

	public Sprite GiftingGameRewardImage
	{
		get
		{
			// The opponent's slot decides the image: the mega box when the opponent is Player2,
			// the mystery dice otherwise.
			Sprite rewardImage = null;
			WeeklyChallengeStaticImages staticImage = CommonServiceFactory.GetService<WeeklyChallengeStaticImages>();
			bool isPlayer2 = _gameInfo.Player2.UserId == _gameInfo.OpponentUserId;
			rewardImage = isPlayer2 ? staticImage.MegaBoxCircle : staticImage.MysteryDiceWithShadow;
			return rewardImage;
		}
	}

	/// <summary>
	/// Shows an indeterminate popup while the hide request is pending and releases it first thing
	/// in the callback, whatever the outcome.
	/// </summary>
	public void HideGame()
	{
		if (_gameInfo == null)
		{
			return;
		}
		var popup = new IndeterminateOperationPopup(LocalizationManager.GetString("HidingGamePopupText", "Hiding this game...", "Text displayed when a game is being hidden."));
		CommonServiceFactory.GetService<GamesManager>().HideGame(_gameInfo.GameId, (response) =>
		{
			popup.ReleaseReservation();
			if (response.Error != null)
			{
				//Show an error popup if the hide game request failed.
				var alert = new AlertEvent();
				alert.Title = LocalizationManager.GetString("HidingGameErrorTitle", "Sorry!", "Shown when a request to hide a game has failed");
				alert.Message = LocalizationManager.GetString("HidingGameErrorMessage", "We could not hide this game. Please try again in a moment.", "Shown when a request to hide a game has failed");
				DomainEvents.Raise(alert);
			}
			// remove hidden recurring challenge gifting game in seen gifting game list
			else if (FeatureService.Instance.HasFeature("RecurringChallenges"))
			{
				// After a successful hide, the game id is removed from the stored set of seen
				// gifting games and the set is saved back.
				TorneVik.Client.Services.LocalStorage.GetObjectAsync<HashSet<string>>(RecurringChallengeGiftCompleteViewModel.SeenGiftingGamesDataPath, (seenGames) =>
					{
						if(seenGames != null){
							seenGames.Remove(_gameInfo.GameId);
						}
						TorneVik.Client.Services.LocalStorage.SaveObjectAsync(RecurringChallengeGiftCompleteViewModel.SeenGiftingGamesDataPath, seenGames);
					});
			}
		}
		);
	}

	public bool IsDms
	{
		get { return false; }
	}

	public string PvpActionText
	{
		get
		{
			// With an expiration the label is a countdown or Ended, just as in TimeRemaining.
			// Otherwise a finished game or not your turn shows View, and your turn shows Play.
			if (_gameInfo.Expiration != null)
			{
				var elapsed = _gameInfo.Expiration.Value - NetworkService.ApproximateServerTime;
				if (elapsed.TotalSeconds < 0)
				{
					return LocalizationManager.GetString("GameCellTimeRemainingPast", "Ended", "Shown as the time remaining on main menu game cells when the end time has passed");
				}
				else
				{
					return LocalizationManager.GetString("CellEndTimerV2", "Ends in: ~", "Timer shown on event cell").LeanFormat(elapsed.FriendlyText());
				}
			}

			if (IsGameOver == true || IsYourTurn == false)
			{
				return LocalizationManager.GetString("View");
			}
			else
			{
				return LocalizationManager.GetString("Play");
			}
		}
	}

	public Color BackdropColor
	{

		get
		{
			// Game over is checked first, so a finished game is green even if the turn flag is
			// set.
			if (IsGameOver == true)
			{
				return Color.green;
			}
			else if (IsYourTurn == true)
			{
				return Color.blue;
			}
			else
			{
				return Color.black;
			}
		}
	}

	public string LastTurnTime
	{
		get
		{
			if (this._gameInfo.LastMoveDate != null)
			{
				// The elapsed span is made positive either way round, whether the last move date
				// lies in the past or the future.
				var _elapsed = this._gameInfo.LastMoveDate.Value - NetworkService.ApproximateServerTime;
				if (_elapsed.TotalSeconds < 0)
				{
					_elapsed = NetworkService.ApproximateServerTime - this._gameInfo.LastMoveDate.Value;
				}

				// Only the first space-separated token of the friendly text is kept. Example: a
				// text of "3 hours" becomes "3".
				return LocalizationManager.GetString("CellEndTimerV3", "~", "Timer shown on new UX Game Cells").LeanFormat((_elapsed.FriendlyText()).Split(' ').Get(0, String.Empty));
			}
			return null;
		}
	}

	public float ActionButtonAlpha
	{
		get {
			// Full opacity on your turn, half otherwise.
			return IsYourTurn ? 1f : 0.5f;
		}
	}

	public bool ShowTimer
	{
		get
		{
			// True whenever LastMoveDate is set, because LastTurnTime then returns text.
			return this.LastTurnTime != null;
		}
	}

	public override void OnWillTransitionOut()
	{
		base.OnWillTransitionOut();

	}
}
