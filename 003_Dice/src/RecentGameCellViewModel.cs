/*
 * Shows one recent or running duel from the local player's side, against the opponent. Start puts
 * default sprites in place and marks the cell in progress. SetData while active, or OnEnable once
 * data exists, runs Setup and the one-second UpdateTimer coroutine. Setup waits for services and
 * authentication, chooses the opponent, and loads their picture and vanity frame. It then sets the
 * result text from the game status, picks the rank icon and raises a general property change.
 * While a non-searching game is in progress, Update rewrites the result with the turn clock every
 * frame, and UpdateTimer pushes both values to the view.
 */
using System;
using UnityEngine;
using System.Collections;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;
using UnityEngine.UI;

public class RecentGameCellViewModel : RentaFen.ViewModel
{
	private Sprite _opponentPicture;
	private Sprite _opponentVanityFrame;
	private Sprite _opponentRankIcon;

	private string _result;
	private bool _inProgress;
	private GameInfoDto _gameInfo;

	private RankedPlayManager _rankedPlayManager;

	private Coroutine _setupCellCor;
	private Coroutine _updateTimerRoutine;
	
	public RecentGameCellViewModel()
	{
	}

	protected override void Start()
	{
		_rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
		StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
		_opponentPicture = staticImages.DefaultProfilePictureSprite;
		_opponentVanityFrame = staticImages.DefaultVanityFrameSprite;
		_opponentRankIcon = staticImages.DefaultRankIconSprite;

		_inProgress = true;
		RaisePropertyChanged();
	}

	void Update()
	{
		if (_inProgress && _gameInfo.Status != GameStatus.Searching)
		{
			_result = TurnClock;
		}
	}

	public override void SetData(object data)
	{
		_gameInfo = (GameInfoDto)data;
		
		// An inactive object cannot start coroutines, so data set while inactive waits for
		// OnEnable, which runs Setup once _gameInfo is non-null.
		if (isActiveAndEnabled)
		{
			this.StartOrRestartCoroutine(ref _setupCellCor, Setup(_gameInfo));
			this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (_gameInfo != null)
		{
			this.StartOrRestartCoroutine(ref _setupCellCor, Setup(_gameInfo));
		}
		this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
	}

	private IEnumerator UpdateTimer()
	{
		while (gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(1f);
			RaisePropertyChanged("TurnClock", TurnClock);
			RaisePropertyChanged("Result", Result);
		}
	}

	private IEnumerator Setup(GameInfoDto gameInfo)
	{
		var _userService = CommonServiceFactory.GetService<UserService>();

		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay);

		// The opponent is Player2 unless OpponentUserId matches Player1's id; for example,
		// OpponentUserId equal to Player1.UserId selects Player1.
		PlayerInfoDto opponent = ((gameInfo.OpponentUserId != gameInfo.Player1.UserId) ? gameInfo.Player2 : gameInfo.Player1);

		StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();

		_opponentPicture = staticImages.GetDefaultProfilePicture(opponent.UserId);
		_opponentVanityFrame = staticImages.DefaultVanityFrameSprite;
		_opponentRankIcon = staticImages.DefaultRankIconSprite;

		// Refresh to ensure we're displaying _something_ while we do the rest.
		RaisePropertyChanged();

		if (_userService != null && opponent.PictureUrlLarge != null)
		{
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(opponent.PictureUrlLarge, true, delegate(Sprite texture)
			{
				if (texture != null)
				{
					_opponentPicture = texture;
					RaisePropertyChanged("OpponentPicture", OpponentPicture);
				}
			});
		}

		// Fetch their equipped vanity, and rank icon.
		var vanItemManager = CommonServiceFactory.GetService<VanityItemManager>();
		// Polls once per frame until the vanity items have finished loading, before the opponent's
		// frame is requested from the same manager.
		var finished = vanItemManager.HasFinishedLoadingItems;

		while(!finished)
		{
			finished = vanItemManager.HasFinishedLoadingItems;
			yield return null;
		}

		vanItemManager.LoadVanityFrameSprite(opponent.EquippedVanityItems, delegate(Sprite texture)
		{
			if (texture != null)
			{
				_opponentVanityFrame = texture;
				RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
			}
		});
		
		// Only Active and Searching games set _inProgress back to true. Every finished game stays
		// false, which halves AlphaValue and stops Update from overwriting the result.
		_inProgress = false;

		if (gameInfo.Status == GameStatus.Active)
		{
			_result = TurnClock;
			_inProgress = true;

			RaisePropertyChanged("InProgress", InProgress);
		}
		else if (gameInfo.Status == GameStatus.Searching)
		{
			_result = LocalizationManager.GetString("Searching", "Searching...", "Searching label for recent dice duel game cell");

			_inProgress = true;
			RaisePropertyChanged("InProgress", InProgress);
		}
		else if ((gameInfo.Status == GameStatus.Resigned && gameInfo.ResigningPlayerId != _userService.User.Id))
		{
			_result = LocalizationManager.GetString("RecentRankedResultWin", "You Won!", "Subtitle shown in Dice Duels Main Tab recent game cell when the player won this match.");
		}
		else if ((gameInfo.Status == GameStatus.Complete && (_gameInfo.WinningPlayerId == _userService.User.Id)))
		{
			_result = LocalizationManager.GetString("RecentRankedResultWin", "You Won!", "Subtitle shown in Dice Duels Main Tab recent game cell when the player won this match.");
		}
		else if (gameInfo.Status == GameStatus.Tied)
		{
			_result = LocalizationManager.GetString("RecentRankedResultTied", "You Tied!", "Subtitle shown in Dice Duels Main Tab recent game cell when the player tied this match.");
		}
		else
		{
			_result = LocalizationManager.GetString("RecentRankedResultLoss", "You Lost!", "Subtitle shown in Dice Duels Main Tab recent game cell when the player lost this match.");
		}

		// The rank icon uses the opponent's wins and master win streak, falling back to the
		// default when the manager, the opponent or the rank record is missing.
		if (_rankedPlayManager == null || opponent == null || opponent.RankedPlayRank == null)
		{
			_opponentRankIcon = staticImages.DefaultRankIconSprite;
		}
		else
		{
			_opponentRankIcon = _rankedPlayManager.GetRankImage(opponent.RankedPlayRank.Wins, opponent.RankedPlayRank.MasterWinStreak);
		}

		RaisePropertyChanged();
	}

	private string TurnClock
	{
		get
		{
			// Without a last-turn time or a turn limit there is no clock, so null is returned.
			if (_gameInfo.TimeLimitLastTurnDate == null || _gameInfo.TurnTimeLimitMinutes == null)
			{
				return null;
			}

			// The deadline is the last turn time plus the limit in minutes. For example, a last
			// turn 45 minutes ago with a 60-minute limit leaves 15 minutes, while a last turn 60
			// or more minutes ago gives Expired.
			TimeSpan expirationTimeSpan = _gameInfo.TimeLimitLastTurnDate.Value.AddMinutes((double) _gameInfo.TurnTimeLimitMinutes.Value) - NetworkService.ApproximateServerTime;

			if (expirationTimeSpan.TotalSeconds <= 0)
			{
				return LocalizationManager.GetString("RankedTimerExpired", "Expired", "Shown as the time remaining on a main menu game cell when the time to play has elapsed");
			}

			string friendlyTimeSpan;
			friendlyTimeSpan = expirationTimeSpan.FriendlyText();
			return LocalizationManager.GetString("DiceDuelTurnClock", "~", "Timer shown on recent game cell").LeanFormat(friendlyTimeSpan);
		}
	}

	public Sprite OpponentVanityFrame
	{
		get
		{
			return this._opponentVanityFrame;
		}
	}

	public Sprite OpponentPicture
	{
		get
		{
			return this._opponentPicture;
		}
	}

	public Sprite OpponentRankIcon
	{
		get
		{
			return this._opponentRankIcon;
		}
	}

	public string Result
	{
		get
		{
			return _result;
		}
	}

	public bool InProgress
	{
		get
		{
			return _inProgress;
		}
	}

	public float AlphaValue
	{
		get
		{
			if (!_inProgress)
			{
				return 0.5f;
			}

			return 1f;
		}
	}
}
