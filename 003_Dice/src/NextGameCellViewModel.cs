/*
 * Drives one game cell in the main menu list from a GameInfoDto passed to SetData. The cell shows
 * the opponent's name, level, picture and vanity frame, a short last-move line, a game-over
 * summary and, for wager games, a countdown. SetData can be called again on the same cell with
 * another game, so it releases the old picture, restarts the countdown and drops pictures that
 * arrive for the previous game. Picture loads need an active object; while the object is inactive
 * they are marked stale and run on OnEnable. OpenGame loads or downloads the full game and shows
 * it on the PVP game board.
 */
using UnityEngine;
using System;
using System.Collections;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using Dice.Client.Modules.Game;
using Dice.Client;
using Dice.Client.Modules.UI;

public class NextGameCellViewModel : RentaFen.ViewModel
{
	/// <summary>
	/// Display names indexed by a last roll's category ordinal in LastMoveShort; their order must
	/// match that ordinal.
	/// </summary>
	public string[] categories = new string[] {"ones", "twos", "threes", "fours", "fives", "sixes", "3 of a kind", "4 of a kind", "full house", "sm. straight", "large straight", "5 of a kind", "chance"};
    private GameInfoDto _gameInfo;

	private Sprite _opponentPicture;
	private Sprite _userVanityFrame;
	private Sprite defaultProfilePicture;

	private bool _isLoading;
	private UserService _userService;

	private bool _isOpponentPictureStale;
	private bool _isPvpWagering;
	private string _timeRemaining;
	private bool _hasStartedUpdateTimeCoroutine;
	private Coroutine _updateTimeCoroutine;
	
	/// <summary>
	/// Countdown length added to the last move date or the creation date: 23 hours, 59 minutes and
	/// 59 seconds.
	/// </summary>
	private static readonly TimeSpan oneDay = new TimeSpan(0, 23, 59, 59);
	public static TimeSpan OneDay
	{
		get { return oneDay; }
	}
	
	/// <summary>
	/// Amount taken off the remaining time on each one-second tick.
	/// </summary>
	private static readonly TimeSpan oneSecond = new TimeSpan(0, 0, 0, 1);
	public static TimeSpan OneSecond
	{
		get { return oneSecond; }
	}
	
	public override void SetData (object data)
	{
        _userService = CommonServiceFactory.GetService<UserService>();
        _gameInfo = (GameInfoDto)data;

		// A game counts as a wager game when it has a wagering tier.
		IsPvpWagering = _gameInfo != null && _gameInfo.PvPWageringTier != null;

		if(!string.IsNullOrEmpty(_gameInfo.OpponentPictureUrlMedium)) 
		{
			GetOpponentPicture();
		}
		else 
		{
			// With no picture URL, a downloaded opponent picture is released and the default
			// picture for the opponent's id is used instead; the default itself is not released.
			if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
			{
				CommonServiceFactory.GetService<TextureManager>().ReleaseTexture(_opponentPicture.texture);
			}
			defaultProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_gameInfo.OpponentUserId);
			_opponentPicture = defaultProfilePicture;
		}

		RaisePropertyChanged(null, null);
		LoadVanityFrame();

		// Any countdown from a previous game is stopped and the flag is reset, so the cell runs at
		// most one countdown.
		if (_updateTimeCoroutine != null)
		{
			StopCoroutine(_updateTimeCoroutine);
			_updateTimeCoroutine = null;
		}
		_hasStartedUpdateTimeCoroutine = false;

		// Only start the update coroutine if you haven't...and you're a wager game
		if (IsPvpWagering && !_hasStartedUpdateTimeCoroutine)
		{
			_hasStartedUpdateTimeCoroutine = true;
			_updateTimeCoroutine = StartCoroutine(UpdateRemainingTime());
		}
	}

	protected override void OnEnable() 
	{
		base.OnEnable();
		// Finishes a picture load that was skipped while the object was inactive.
		if(_isOpponentPictureStale) 
		{
			_isOpponentPictureStale = false;
			GetOpponentPicture();
		}

		LoadVanityFrame();
	}

	private void OnDisable()
	{
		// Stops the countdown and clears the handle and the flag; OnEnable does not restart the
		// countdown, only the next SetData does.
		if (_updateTimeCoroutine != null)
		{
			StopCoroutine (_updateTimeCoroutine);
			_updateTimeCoroutine = null;
		}
		_hasStartedUpdateTimeCoroutine = false;
	}

	#region Vanity methods

	private void LoadVanityFrame() 
	{
		if (_gameInfo != null && _gameInfo.Player1 != null && _gameInfo.Player2 != null) 
		{
			// Picks the player who is not the opponent.
			PlayerInfoDto playerInfo = (_gameInfo.OpponentUserId != _gameInfo.Player1.UserId ? _gameInfo.Player1 : _gameInfo.Player2);

			if(playerInfo != null && playerInfo.EquippedVanityItems != null && !string.IsNullOrEmpty(playerInfo.EquippedVanityItems.GetCommodityKeyForVanityFrame())) 
			{
				VanityItemManager vmanager = CommonServiceFactory.GetService<VanityItemManager>();
				// The loaded frame is kept only when it is non-null, so a failed load leaves the
				// previous frame or the default one.
				vmanager.LoadVanityFrameSprite(playerInfo.EquippedVanityItems, delegate(Sprite texture) {
					if(texture != null) 
					{
						_userVanityFrame = texture;
						RaisePropertyChanged("UserVanityFrame", UserVanityFrame);
					}
				});
			}
		}
	}

	public Sprite UserVanityFrame 
	{
		get 
		{
			// Falls back to the default frame until one has been loaded.
			return (_userVanityFrame == null ? CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite : _userVanityFrame);
		}
	}

	#endregion

    public void OpenGame()
    {
		// IsLoading blocks repeated taps while a download is running.
		if (!IsLoading)
		{
			// Local games come from the games manager without a download and without the loading
			// state.
			if (_gameInfo.IsLocalGame())
			{
				GamesManager manager = CommonServiceFactory.GetService<GamesManager>();
				string gameId = _gameInfo.GameId;
				manager.GetLocalGame(gameId, delegate(Game game) {
					PVPGameBoardViewModel gameboard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					if (gameboard != null)
					{
						gameboard.Game = game;
						// Show is skipped when the board is already the current view, so the board
						// only receives the new game.
						if (gameboard != CommonServiceFactory.GetService<RootViewStack>().Current)
						{
							gameboard.Show(false);
						}
					}
				});
			}
			else
			{
				IsLoading = true;
				CommonServiceFactory.GetService<GamesManager>().DownloadGame(_gameInfo.GameId, delegate(Error error, Game game)
				{
					// Cleared before the result is checked, so a failed download lets the cell be
					// tapped again.
					IsLoading = false;
					if (error != null || game == null)
					{
						// A null game with no error is logged, and both failure cases raise the
						// same alert event.
						if (game == null)
						{
							Debug.LogError("Null received for GetGame even though there was no error reported");
						}
	
						AlertEvent eventData = new AlertEvent();
						eventData.Title = LocalizationManager.GetString("OpenGameErrorTitle");
						eventData.Message = LocalizationManager.GetString("OpenGameErrorMessage");
						DomainEvents.Raise(eventData);
					}
					else
					{
						PVPGameBoardViewModel gameboard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
						if (gameboard != null)
						{
							gameboard.Game = game;
	
							if (gameboard != CommonServiceFactory.GetService<RootViewStack>().Current)
							{
								gameboard.Show(false);
							}
						}
					}
				});
			}
		}
    }

	public void GoToNewGameScreen()
	{
		Views views = CommonServiceFactory.GetService<Views>();
		CreateGameViewModel createGameView = views.CreateGameView;
		
		RootViewStack root = CommonServiceFactory.GetService<RootViewStack>();

		if (createGameView != null)
		{	
			// Removing and then pushing moves the create-game view to the top of the stack; the
			// PVP board is then removed.
			root.Remove(views.CreateGameView, false);
			root.Push(createGameView, false);
			root.Remove(views.PVPGameBoardView, false);
		}
	}

	#region Properties

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
		set
		{
			_isLoading = value;
			RaisePropertyChanged("IsLoading", value);
		}
	}

	public bool IsGameOver
	{
		get
		{
            return _gameInfo.IsGameOver;
		}
	}

    public string OpponentName
    {
        get
        {
			return (_gameInfo == null ? string.Empty : LocalizationManager.SwapSearchingText(_gameInfo.OpponentName));
        }
    }

	public string OpponentLevel
	{
		get 
		{
			return (_gameInfo == null ? string.Empty : _gameInfo.GetOpponentPlayerInfo().Level.ToString());
		}
	}

	public Sprite OpponentPicture
	{
		get
		{
			return _opponentPicture;
		}
	}

    public string LastMoveShort
    {
        get
        {
            // Checks run in order. A game with no last move gives a finding-opponent or a no-turns
            // text, depending on status. A pending game with a move reads as requested. A scored
            // last roll gives its points and category name, for example points on full house for
            // ordinal 8. Anything else returns the raw last-move text.
            if (_gameInfo == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(_gameInfo.LastMove))
            {
                string ret = "";
                if (_gameInfo.Status == GameStatus.Pending)
                {
                    ret = LocalizationManager.GetString("FindingOpponent", "Currently finding you an opponent", "Detail text in game cells in the main menu");
                }
                else
                {
                    ret = LocalizationManager.GetString("NoTurns", "No turns have been made", "Detail text in game cells in the main menu, shown in place of the opponent's last move");
                }
                return ret;
            }

            if (_gameInfo.Status == GameStatus.Pending)
            {
                return LocalizationManager.GetString("GameRequested", "Game Requested", "Text on next game cell when opponent requested game");
            }

			// Negative points mean there is no scored roll, so the plain move text is used.
			if (_gameInfo.LastRoll != null && _gameInfo.LastRoll.Points >= 0)
			{
				return string.Format(LocalizationManager.GetString("GameLastMoveSummaryShort", "{0} points on \n {1}", "Shown on game cells in the main menu where 0 is the player's last move opints and 1 is the category played"), _gameInfo.LastRoll.Points, categories[(int)_gameInfo.LastRoll.CategoryOrdinal]);
			}

			return _gameInfo.LastMove;
        }
    }

	public string GameOverSummary
	{
		get
		{
			string summary = string.Empty;
			
			// Returns an empty string when there is no game or no signed-in user, and for any
			// status not handled below.
			if (_gameInfo != null && _userService.User != null)
			{
				if (_gameInfo.Status == GameStatus.Declined)
				{
					// The user declined when they are the second player; otherwise the opponent
					// declined.
					if (_gameInfo.Status == GameStatus.Declined && _gameInfo.Player2.UserId == _userService.User.Id)
					{
						summary = LocalizationManager.GetString("GameOverYouDeclined", "You declined", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						summary = LocalizationManager.GetString("GameOverTheyDeclined", "You were declined", "Shown as the game over blurb in game cells on the main menu");
					}
				}
				else if (_gameInfo.Status == GameStatus.Complete)
				{
					// A null winner id never counts as the user winning, even if the user's id is
					// also null.
					if (_userService.User.Id == _gameInfo.WinningPlayerId && _gameInfo.WinningPlayerId != null)
					{
						summary = LocalizationManager.GetString("GameOverYouWon", "You won!", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						summary = LocalizationManager.GetString("GameOverTheyWon", "You lost!", "Shown as the game over blurb in game cells on the main menu");
					}
				}
				else if (_gameInfo.Status == GameStatus.Tied)
				{
					summary = LocalizationManager.GetString("GameOverTied", "You tied!", "Shown as the game over blurb in game cells on the main menu");
				}
				else if (_gameInfo.Status == GameStatus.Resigned)
				{
					// If the user resigned, they lost; a resignation by anyone else counts as a
					// win.
					if (_userService.User.Id == _gameInfo.ResigningPlayerId && _gameInfo.ResigningPlayerId != null)
					{
						summary = LocalizationManager.GetString("GameOverTheyWon", "You lost!", "Shown as the game over blurb in game cells on the main menu");
					}
					else
					{
						summary = LocalizationManager.GetString("GameOverYouWon", "You won!", "Shown as the game over blurb in game cells on the main menu");
					}
				}
			}
			
			return summary;
		}
	}

	public bool IsPvpWagering
	{
		get
		{ 
			return _isPvpWagering;
		}
		set 
		{
			// Notifies only when the value changes.
			if (_isPvpWagering != value)
			{
				_isPvpWagering = value;
				RaisePropertyChanged("IsPvpWagering", IsPvpWagering);
			}
		}
	}

	public virtual string TimeRemaining
	{
		get 
		{
			return _timeRemaining;
		}
		set 
		{
			// Notifies only when the text differs, so ticks that produce the same text send
			// nothing.
			if (!string.Equals(_timeRemaining, value, StringComparison.Ordinal))
			{
				_timeRemaining = value;
				RaisePropertyChanged("TimeRemaining", TimeRemaining);
			}
		}
	}

	#endregion

	#region Private Methods

	private void GetOpponentPicture()
	{
		// The download runs as a coroutine on this object, so it is deferred while the object is
		// inactive.
		if (gameObject.activeInHierarchy)
		{
			TextureManager textureManager = CommonServiceFactory.GetService<TextureManager>();
			if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
			{
				textureManager.ReleaseTexture(_opponentPicture.texture);
			}

			// The game is captured so that a sprite arriving after SetData has switched games is
			// released and dropped instead of shown.
			GameInfoDto requestedGame = _gameInfo;
			StartCoroutine(textureManager.GetSprite(_gameInfo.OpponentPictureUrlMedium, true, delegate(Sprite texture) 
			{
				if (requestedGame != _gameInfo)
				{
					if (texture != null)
					{
						textureManager.ReleaseTexture(texture.texture);
					}
					return;
				}
				_opponentPicture = texture;
				RaisePropertyChanged("OpponentPicture", OpponentPicture);
			}));
		}
		else
		{
			_isOpponentPictureStale = true;
		}
	}

	private IEnumerator UpdateRemainingTime()
	{
		if (_gameInfo != null)
		{
			// The deadline is the last move date, or the creation date if there is no move, plus
			// OneDay. Server time is read once; after that the count drops by one second per
			// one-second wait. Example: with 90 seconds left, the first step shows 89, and the
			// times-up text appears after 90 ticks. A deadline already past shows the times-up
			// text straight away.
			DateTime endTime = (_gameInfo.LastMoveDate == null ? _gameInfo.CreatedDate + OneDay : _gameInfo.LastMoveDate + OneDay).Value;
			TimeSpan remainingTime = endTime - NetworkService.ApproximateServerTime;
			TimeRemaining = remainingTime.FriendlyText();

			while (remainingTime.TotalSeconds > 0)
			{
				remainingTime -= OneSecond;
				TimeRemaining = remainingTime.FriendlyText();

				yield return new WaitForSeconds(1);
			}

			TimeRemaining = LocalizationManager.GetString("TimesUp", "Time's up.", "in a game cell when the time limit is reached");
		}
	}

	#endregion
}
