/*
 * Backs the toast prefab's view. Each time it is enabled, it reads the toast the toaster manager
 * is currently showing and exposes that toast's fields as bound properties, which are empty when
 * there is no toast. Tapping the toast or calling an action can open the awards menu, a scratcher,
 * the events page or a rematch game. One flag, cleared when a new toast is read, allows only one
 * navigation. Dismiss asks the manager to move to the next toast, but it does nothing while a
 * transition runs or after a navigation.
 */
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using System;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

using Dice.Client;

public class AchievementToastViewModel : ViewModel
{
	private bool _hasNavigated;
	/// <summary>
	/// Stays NotSet until OnEnable finds a toast, so tap and rematch checks match no toast type.
	/// </summary>
	private ToastType _currentType = ToastType.NotSet;
	private ToasterManager _toastManager;
	private Toast _currentToast;

	/// <summary>
	/// Exposes the enum as its integer value for bindings.
	/// </summary>
	public int	CurrentTypeValue	{ get { return (int)_currentType; } }
	public string Title				{ get { return _currentToast != null ? _currentToast.Title : String.Empty; } }
	public string Name				{ get { return _currentToast != null ? _currentToast.Name : String.Empty; } }
	public string Description		{ get { return _currentToast != null ? _currentToast.Description : String.Empty; } }
	public string PrizeCount		{ get { return _currentToast != null ? _currentToast.PrizeCount.ThousandsFormattedString() : String.Empty; } }
	public Sprite PrizeTexture		{ get { return _currentToast != null ? _currentToast.PrizeTexture : null; } }

	void Awake()
	{
		_toastManager = CommonServiceFactory.GetService<ToasterManager>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Top toast may change while it's transitioning
		// This allows you to set the toast after it's faded in
		_currentToast = _toastManager.CurrentToast;
		// When there is no toast, the navigation flag keeps the value it had for the previous
		// toast.
		if (_currentToast != null)
		{
			_currentType = _currentToast.ToastType;
			_hasNavigated = false;
		}
		else
		{
			_currentType = ToastType.NotSet;
		}

		// Raised only after the toast and type are updated, so bindings that reread these
		// properties see the new toast.
		RaisePropertyChanged(null, null);
	}

	/// <summary>
	/// Runs only for a ranked game-over toast. It asks the server for a buddy game against the
	/// opponent, then downloads that game and shows it on the PvP board. The flag is set before the
	/// request is queued, so calling this again does not queue a second request.
	/// </summary>
	private void Rematch()
	{
		if(!_hasNavigated && _currentType == ToastType.RankedGameOver && _currentToast != null)
		{
			_hasNavigated = true;
			// The cast depends only on the stored ToastType being RankedGameOver.
			var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame(((RankedGameOverToast)_currentToast).GameDto.OpponentUserId, StartContext.Standard, false, gameResponse =>
				{
					// A server error shows a game-not-found alert. A response with null data is
					// only logged, and the user sees nothing.
					if (gameResponse.Error != null)
					{
						Debug.LogError("Error creating game from API: " + gameResponse.Error);
						var alertEvent = new AlertEvent();
						alertEvent.Title = LocalizationManager.GetString("GameNotFoundErrorTitle", "Game Not Found", "Shown when a game has failed to be created when requesting a random game");
						alertEvent.Message = LocalizationManager.GetString("GameNotFoundErrorMessage", "We could not find a game at this time. Please try again in a moment.", "Shown when a game has failed to be created when requesting a random game");
						DomainEvents.Raise(alertEvent);
					}
					else if (gameResponse.Data != null)
					{
						// Second step: the new game's id is used to download the full game before
						// any view opens.
						CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, (error,game) =>
						{
							if (error != null || game == null)
							{
								AlertEvent alertEvent = new AlertEvent();
								alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle");
								alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage");
								DomainEvents.Raise(alertEvent);
							}
							else
							{
								PVPGameBoardViewModel gameView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
								// If no board view is registered, the downloaded game is not
								// shown.
								if (gameView != null)
								{
									gameView.Game = game;
									gameView.Show();
								}
							}
						});
					}
					else
					{
						Debug.LogError("Got response with null data");
					}
				});

			NetworkService.QueueNetworkRequest(request);
		}
	}

	public void Scratch()
	{
		if(!_hasNavigated)
		{
			// Because the flag is now set, the Dismiss call below does not reach the manager.
			_hasNavigated = true;
			CommonServiceFactory.GetService<ScratchersManager>().PresentScratcher();
		}
		Dismiss();
	}

	public void EventsPage()
	{
		if(!_hasNavigated)
		{
			_hasNavigated = true;
			var eventsController = CommonServiceFactory.GetService<Views>().EventsRewardsView;
			if(eventsController != null ) CommonServiceFactory.GetService<RootViewStack>().Push(eventsController);
		}
	}

	public void Dismiss()
	{
		// All three conditions must hold: a manager exists, no transition is running and no
		// navigation has happened.
		if(_toastManager !=null && !IsTransitioning && !_hasNavigated) _toastManager.DismissToast();
	}

	public void OnTapToast()
	{
		if(!_hasNavigated)
		{
			// Only achievement, daily achievement and vanity-item toasts react to a tap. Taps on
			// other types do nothing.
			if(_currentType == ToastType.Achievement || _currentType == ToastType.DailyAchievement || _currentType == ToastType.VanityItemUnlocked )
			{
				// The flag is set even when the menu is missing or the FTUE popup blocks it, so
				// later taps on this toast do nothing.
				_hasNavigated = true;
				var menu = CommonServiceFactory.GetService<Views>().AwardsView;
				if (menu != null && !CommonServiceFactory.GetService<FtueMenuViewModel>().isActiveAndEnabled) //do not show dependent daily achievement menu while ftue popup is up
				{
					menu.OpenAwardsMenu();
					// OpenAwardsMenu is called first. The menu is pushed only if it is not already
					// visible.
					if (!menu.IsVisible) CommonServiceFactory.GetService<RootViewStack>().Push(menu);
				}
			}
		}
	}

}
