/*
 * Shows a gift-game invitation to the recipient and lets them accept or decline it. SetDataVM has
 * to be called first, and it works in one of two modes. From a list, it keeps the game info, a
 * start callback and the gifter's pictures. From a push notification, it keeps only the game info
 * and downloads the full game. Accept then either calls the start callback with the game id or
 * pushes the PVP board with the downloaded game. Dismiss forfeits the game.
 */
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using System;
using UnityEngine.UI;
using Dice.Client.Modules.Economy;

public class RecurringChallengeGiftingGameChallengeRequestViewModel : ViewModel
{
	private GameInfoDto _gameInfo;
	private Dice.Client.Modules.Game.Game _game;
	private Action<string> _startGame;

	private bool _isOpenedFromPushNotification;
	
	
	public RecurringChallengeGiftingGameChallengeRequestViewModel()
	{
		
	}

	public Sprite GifterPicture { get; set; }
	public Sprite GifterVanityFramePicture { get; set; }

	public string GiftPanelTitle
	{
		get { return LocalizationManager.GetString("RChallengeGiftDuplicateTitle", "GIFTING GAME", "When player reach the weekly goal and gift is a duplicate"); }
	}

	public string SubTitle
	{
		get
		{
			// An empty name is used while no game info is set.
			return string.Format(LocalizationManager.GetString("RChallengeGiftingGameChallengeRequestSubtitle", "{0} sent you Mistery Dice!", "SubTitle when recipient player receives gift game invitation"), _gameInfo != null ? _gameInfo.OpponentDisplayName : string.Empty);
		}
	}

	public void SetDataVM(GameInfoDto gameInfo, Action<string> startGame, Sprite gifterPicture, Sprite gifterVanityFramePicture, bool isOpenedFromPushNotification = false )
	{
		this._isOpenedFromPushNotification = isOpenedFromPushNotification;

		if (!isOpenedFromPushNotification)
		{

			this._gameInfo = gameInfo;
			this._startGame = startGame;
			this.GifterPicture = gifterPicture;
			this.GifterVanityFramePicture = gifterVanityFramePicture;

			RaisePropertyChanged("GifterPicture", GifterPicture);
			RaisePropertyChanged("GifterVanityFramePicture", GifterVanityFramePicture);
			RaisePropertyChanged("SubTitle", SubTitle);
		}
		else {

			this._gameInfo = gameInfo;
			this._game = null;

			//Download Game to have the necessary data.

			CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameInfo.GameId, delegate(Error err, Dice.Client.Modules.Game.Game game)
			{
				if (err != null || game == null)
				{
					DomainEvents.Raise(new AlertEvent
					{
						Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null),
						Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null)
					});

					TransitionOut();

					return;
				}

				this._game = game;
			});
				
			// This is raised straight away, before the download completes. The subtitle needs only
			// the game info.
			RaisePropertyChanged("SubTitle", SubTitle);
		}
	}

	protected virtual void OnLoaded()
	{
		CommonServiceFactory.GetService<Views>().RecurringChallengeGiftingGameChallengeRequestViewModel = this;
	}

	public void Dismiss()
	{
		TransitionOut();

		// The view leaves first, and then the game is forfeited.
		GameCellViewModel.DownloadAndForfeitGame(_gameInfo, null, true);
		this._isOpenedFromPushNotification = false;
	}

	public void Accept()
	{
		TransitionOut();

		if (!_isOpenedFromPushNotification)
		{
			// Expects SetDataVM to have supplied a non-null callback in the non-push mode.
			_startGame(_gameInfo.GameId);
		}
		else {

			StartGameFromPN();
			this._isOpenedFromPushNotification = false;
		}
	}
	
	public void StartGameFromPN()
	{
		var pvpGameBoard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
		
		// Nothing happens if the download has not finished yet or the board view is not
		// registered.
		if (pvpGameBoard != null && _game != null )
		{
			pvpGameBoard.Game = _game;
			CommonServiceFactory.GetService<RootViewStack>().Push(pvpGameBoard, false, true);
		}
	}
}
