/*
 * Backs the PvP end-of-game overlay: read-only properties turn _game and _pvpStatsData into win
 * state, outcome text and a trophy sprite. Dismiss is triggered by the hardware back event, by
 * OnGameChanged or by callers, and CanDismiss blocks repeat back presses until the next enable.
 * Rematch either restarts a local game on the PvP board or requests a buddy game, downloads it and
 * hands it to the board.
 */
using System;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using TorneVik.Client.Services;

public class PVPGameCompletedViewModel : ViewModel
{
	/// <summary>
	/// Only read in this class; each derived property treats null as no game or no streak.
	/// </summary>
	protected Game _game;
	protected DicePvPStatisticsDocument _pvpStatsData;

	private bool _canDismiss;
	
	public PVPGameCompletedViewModel()
	{

	}

	/// <summary>
	/// Auto property with no change event, so Rematch raises the change by hand each time it sets
	/// it.
	/// </summary>
	public bool IsRequestingRematch
	{
		get;
		set;
	}

	/// <summary>
	/// Dismisses only while the overlay is active and enabled.
	/// </summary>
	public void OnGameChanged()
	{
		if (isActiveAndEnabled)
		{
			Dismiss();
		}
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this covers two cases. One is a forfeit where the
	/// resigning id differs from the device player's. The other is a completed game whose non-null
	/// winning id matches the device player's. Ties and declines give false.
	/// </summary>
	public bool DevicePlayerWonGame
	{
		get
		{
			if (_game != null && ( _game.Status == GameStatus.Forfeit && _game.ResigningPlayerId != _game.DevicePlayer.UserId ||
				_game.Status ==  GameStatus.Complete && _game.WinningPlayerId == _game.DevicePlayer.UserId &&  _game.WinningPlayerId != null))
			{
				return true;
			}

			
			return false;
		}
	}
	/// <summary>
	/// The streak sign says who holds it: positive for the device player, negative for the
	/// opponent, zero for neither.
	/// </summary>
	public bool PlayerDefendingChamp
	{
		get
		{
			return (_pvpStatsData != null && _pvpStatsData.WinLossStreak > 0);
		}
	}
	public bool OpponentDefendingChamp
	{
		get
		{
			return (_pvpStatsData != null && _pvpStatsData.WinLossStreak < 0);
		}
	}
	/// <summary>
	/// Chooses by the absolute streak, so an opponent streak of -3 also gives gold. A streak of 2
	/// gives silver, and 0 or 1 fall through to bronze. Returns null only when StaticImages is not
	/// registered.
	/// </summary>
	public Sprite DefendingChampTexture
	{
		get
		{
		    if (CommonServiceFactory.ServiceExists<StaticImages>())
		    {
		        if (PlayerDefendingChampStreak >= 3)
		        {
		            return CommonServiceFactory.GetService<StaticImages>().PVPGoldTrophySprite;
		        }

		        if (PlayerDefendingChampStreak >= 2)
		        {
		            return CommonServiceFactory.GetService<StaticImages>().PVPSilverTrophySprite;
		        }

                return CommonServiceFactory.GetService<StaticImages>().PVPBronzeTrophySprite;
	        }

		    return null;
		}
	}
	public int PlayerDefendingChampStreak
	{
		get
		{
			if (_pvpStatsData != null)
			{
				return Mathf.Abs(_pvpStatsData.WinLossStreak);
			}
			return 0;
		}
	}

	public bool CanDismiss
	{
		get
		{
			return _canDismiss;
		}
		set
		{
			_canDismiss = value;
			RaisePropertyChanged("CanDismiss", CanDismiss);
		}
	}

	
	#region Lifecycle
	protected override void Start()
	{
		base.Start();
		DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>((HardwareBackEvent evt) =>
		{
			if (isActiveAndEnabled && CanDismiss)
			{
				Dismiss();
			}
		});
	}
	
	/// <summary>
	/// CanDismiss is re-armed on every enable. The computed properties raise no change events of
	/// their own, and this class sends them no other notification.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		CanDismiss = true;
		RaisePropertyChanged(null, null);
	}
	#endregion

	public virtual void HandlerGameOver()
	{
	}

	/// <summary>
	/// Claims rewards for the current game id only when a game is set and the user is logged in.
	/// </summary>
	protected void ApplyRewards()
	{
		if (_game != null && Singleton<UserService>.Instance.IsLoggedIn)
		{
			CommonServiceFactory.GetService<EventManager>().ClaimRewardsForGameId(_game.GameId);
		}
	}

	/// <summary>
	/// Checks status in order. A forfeit by the device player reads as the opponent winning, and
	/// any other forfeit as a win. For Declined, a current player other than the device player
	/// means the device player declined. Any other status returns null and is logged.
	/// </summary>
	public string GameOutcomeText
	{
		get
		{
			string outcome = null;
			
			if (_game != null)
			{
				if (_game.Status == GameStatus.Complete && _game.WinningPlayerId == _game.DevicePlayer.UserId && _game.WinningPlayerId != null)
				{
					outcome = String.Format(LocalizationManager.GetString("EndOfGameOverlayYouWon", "YOU WON!", "Displayed on the end of game overlay"), _game.DevicePlayer.DisplayName);
				}
				else if (_game.Status == GameStatus.Complete)
				{
					outcome = String.Format(LocalizationManager.GetString("EndOfGameOverlayNameWon", "{0} WON!", "Displayed on the end of game overlay"), _game.OpponentPlayer.DisplayName);
				}
				else if (_game.Status == GameStatus.Tied)
				{
					outcome = LocalizationManager.GetString("EndOfGameOverlayTied", "YOU TIED", "Shown to the user then they the same points as their opponent in a finished game");
				}
				else if (_game.Status == GameStatus.Forfeit && _game.ResigningPlayerId != null && _game.ResigningPlayerId == _game.DevicePlayer.UserId)
				{
					outcome = String.Format(LocalizationManager.GetString("EndOfGameOverlayNameWon", "{0} WON!", "Displayed on the end of game overlay"), _game.OpponentPlayer.DisplayName);
				}
				else if (_game.Status == GameStatus.Forfeit)
				{
					outcome = String.Format(LocalizationManager.GetString("EndOfGameOverlayYouWon", "YOU WON!", "Displayed on the end of game overlay"), _game.DevicePlayer.DisplayName);
				}
				else if (_game.Status == GameStatus.Declined)
				{
					if (_game.CurrentPlayerId != _game.DevicePlayer.UserId)
					{
						outcome = LocalizationManager.GetString("EndOfGameOverlayDeclined2", "YOU DECLINED", "Shown to the user after they have rejected an invited game");
					}
					else
					{
						outcome = LocalizationManager.GetString("EndOfGameOverlayWereDeclinedv3", "~ DECLINED", "Shown to the user after they have been rejected from an invited game").LeanFormat(_game.OpponentPlayer.DisplayName);
					}
				}

				if (outcome == null)
				{
					Debug.Log("Unknown game outcome status = " + _game.Status + " WinningPlayerId = " + _game.WinningPlayerId);
				}
			}

			return outcome;
		}
	}

	/// <summary>
	/// A Player2 id of -1 takes the local path with no request sent. Otherwise _game.OpponentPlayer
	/// must be set, since its id is read without a check.
	/// </summary>
	public virtual void Rematch()
	{
		if (_game.Player2.UserId == -1)
		{
			var pvpGameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
			if (pvpGameBoardView != null)
			{
				pvpGameBoardView.PrepareLocalGame(false);
				TransitionOut(false);
			}
			return;
		}

		IsRequestingRematch = true;
		RaisePropertyChanged("IsRequestingRematch", IsRequestingRematch);

		// Created before the request and released first thing in the callback, whatever the
		// response.
		var popup = new IndeterminateOperationPopup();

		var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame(_game.OpponentPlayer.UserId, StartContext.Rematch, false, (gameResponse) => {

			popup.ReleaseReservation();
			
			IsRequestingRematch = false;
			RaisePropertyChanged("IsRequestingRematch", IsRequestingRematch);


			// A block error gets its own alert naming the opponent; any other error gets the
			// generic game-not-found alert.
			if (gameResponse.Error != null)
			{
				if (gameResponse.Error.ErrorCode == TorneVik.Common.Errors.Games.UserHasBlockedYou.ErrorCode)
				{
					var alertEvent = new AlertEvent();
					alertEvent.Title = LocalizationManager.GetString("CannotPlayBlockedTitle", "Blocked Request", "Shown when a game has failed to be created after the user tries to play against a user who has blocked him.");
					alertEvent.Message = LocalizationManager.GetString("CannotPlayBlockedMessage", "~ has blocked game requests from you.", "Shown when a game has failed to be created after the user tries to start a game with a user who has blocked him.").LeanFormat(_game.OpponentPlayer.DisplayName);
					DomainEvents.Raise<AlertEvent>(alertEvent);
				}
				else
				{
					var alertEvent = new AlertEvent();
					alertEvent.Title = LocalizationManager.GetString("GameNotFoundErrorTitle", "Game Not Found", "Shown when a game has failed to be created when requesting a random game");
					alertEvent.Message = LocalizationManager.GetString("GameNotFoundErrorMessage", "We could not find a game at this time. Please try again in a moment.", "Shown when a game has failed to be created when requesting a random game");
					DomainEvents.Raise<AlertEvent>(alertEvent);
				}
			}
			else if (gameResponse.Data != null)
			{
				
				CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, (error, game) => {
					if (error != null || game == null)
					{
						var alertEvent = new AlertEvent();
						alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null);
						alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null);
						DomainEvents.Raise<AlertEvent>(alertEvent);
					}
					else
					{
						var pvpGameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
						if (pvpGameBoardView != null)
						{
							// The board is reused for the rematch: its game-over flag is reset and
							// its Game replaced before this overlay leaves.
							pvpGameBoardView.HasRaisedGameOver = false;
							pvpGameBoardView.Game = game;
							TransitionOut(false);
						}
					}
				});
			}
			else
			{
				Debug.LogError("Got response with null data");
			}

		});
		
		// Only queues the request; the callback runs later, so IsRequestingRematch stays true
		// until a response arrives.
		NetworkService.QueueNetworkRequest(request);
	}
	
	/// <summary>
	/// CanDismiss is cleared so later back presses are ignored until OnEnable sets it again.
	/// </summary>
	public void Dismiss()
	{
		TransitionOut(false);
		CanDismiss = false;
	}
}
