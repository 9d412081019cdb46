/*
 * Presents one wagering game in the lobby list: tier-themed sprites, both players' names and
 * scores, the outcome, a win streak and time since the game ended. SetData casts its data to
 * GameInfoDto, stores the tier key, builds player and opponent data and scores, counts the streak,
 * starts the elapsed-time coroutine and raises every property. OnRematch selects the game's tier
 * and opens the shared wagering dialog in rematch mode.
 */
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;
using System.Collections;

public class PvpWageringLobbyGameCellViewModel : RentaFen.ViewModel
{
	GameInfoDto _gameInfo;
	string _tierKey = null;
	
	public override void SetData(object data)
	{
		base.SetData(data);
		
		// Direct cast: data of another type throws InvalidCastException, and a null game or tier
		// fails on the next line.
		_gameInfo = (GameInfoDto)data;
		
		_tierKey = _gameInfo.PvPWageringTier.TierKey;
		
		SetupPlayer();
		SetupOpponent();
		
		SetWinStreak();
		
		StartCoroutine(UpdateElapsedTime());
		
		RaiseAllPropertiesChanged();
	}
	
	/// <summary>
	/// Tier getters return null while no tier key is set, so no asset lookup is made with an empty
	/// key.
	/// </summary>
	public Sprite TierStroke { get { return string.IsNullOrEmpty(_tierKey) ? null : CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetStroke(_tierKey); } }
	/// <summary>
	/// Returns the color key itself, not a resolved Color.
	/// </summary>
	public string TierColor { get { return string.IsNullOrEmpty(_tierKey) ? null : CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetColorKey(_tierKey); } }
	
	public Sprite OutcomeImage
	{	
		get 
		{
			Sprite outcomeImage = null;
			
			if (_gameInfo != null)
			{
				// Outcomes other than Win, Loss and Tie leave the image null; LocalizedOutcome
				// likewise falls back to empty text.
				switch (_gameInfo.Outcome)
				{
				case GameOutcome.Win:
					outcomeImage = CommonServiceFactory.GetService<PvpWageringAssetsManager>().GameWonImage;
					break;
				case GameOutcome.Loss:
					outcomeImage = CommonServiceFactory.GetService<PvpWageringAssetsManager>().GameLostImage;
					break;
				case GameOutcome.Tie:
					outcomeImage = CommonServiceFactory.GetService<PvpWageringAssetsManager>().GameTiedImage;
					break;
				}
			}
			
			return outcomeImage;
		}
	}

	public string LocalizedOutcome
	{
		get 
		{
			string localeOutcome = string.Empty;
			if (_gameInfo != null)
			{
				switch (_gameInfo.Outcome)
				{
				case GameOutcome.Win:
					localeOutcome = LocalizationManager.GetString("PvpWageringGameWon");
					break;
				case GameOutcome.Loss:
					localeOutcome = LocalizationManager.GetString("PvpWageringGameLost");
					break;
				case GameOutcome.Tie:
					localeOutcome = LocalizationManager.GetString("PvpWageringGameTied");
					break;
				}
			}
			
			return localeOutcome;
		}
	}
	
	public bool HasWinStreak
	{
		get	{ return _winStreak > 0; }
	}
	
	public Sprite WinStreakImage
	{
		get { return CommonServiceFactory.GetService<PvpWageringAssetsManager>().WinStreakImage; }
	}

	public string LocalizedWinStreak
	{
		// The localized template receives the streak count as its first format argument.
		get { return string.Format(LocalizationManager.GetString("PvpWageringWinStreak"), _winStreak); }
	}
	
	int _winStreak = 0;

	/// <summary>
	/// Counts consecutive wins from the start of the manager's CompletedWageringGames until the
	/// first non-win. For example, Win, Win, Loss, Win gives 2. The count covers that whole list,
	/// not just this cell's game.
	/// </summary>
	void SetWinStreak()
	{
		_winStreak = 0;
		
		foreach (var game in CommonServiceFactory.GetService<GamesManager>().CompletedWageringGames)
		{
			if (game.Outcome == GameOutcome.Win)
			{
				_winStreak++;
			}
			else
			{
				break;
			}
		}
	}
	
	public bool TiedGame
	{
		get
		{
			return _gameInfo != null && _gameInfo.Outcome == GameOutcome.Tie;
		}
	}
	
	public Sprite TierBanner { get { return string.IsNullOrEmpty(_tierKey) ? null : CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetGameTierBanner(_tierKey); } }
	public Sprite SubmitButtonBackground { get { return string.IsNullOrEmpty(_tierKey) ? null : CommonServiceFactory.GetService<PvpWageringAssetsManager>().GetSubmitButtonBackground(_tierKey); } }
	
	
	public PlayerDto PlayerData {  get; private set; }
	public PlayerDto OpponentData { get; private set; }
	
	public string PlayerScore { get { return _playerScore; } }
	public string OpponentScore { get { return _opponentScore; } }
	string _playerScore;
	string _opponentScore;

	public string ElapsedTime { get; private set; }
	
	static readonly float _elapsedTimeUpdateInterval = 30.0f;
	
	public string PlayerName { get { return (PlayerData == null) ? null : PlayerData.DisplayName; } }
	public string OpponentName { get { return (_gameInfo == null) ? null : _gameInfo.OpponentDisplayName; } }

	public bool PlayerWinner { get { return _gameInfo != null && _gameInfo.Outcome == GameOutcome.Win; } }
	public bool OpponentWinner { get { return _gameInfo != null && _gameInfo.Outcome == GameOutcome.Loss; } }
	


	void SetupPlayer()
	{
		PlayerData = DataTransferObjectShims.DeviceUserInfoToPlayerDto(UserService.Instance.User);
		SetScore( ref _playerScore, PlayerData.UserId);
	}
	
	void SetupOpponent()
	{
		OpponentData = DataTransferObjectShims.GameInfoOpponentToPlayerDto(_gameInfo);
		SetScore(ref _opponentScore, _gameInfo.OpponentUserId);
	}
		
	/// <summary>
	/// Writes, through ref, the score of whichever player slot has the given id, checking Player1
	/// first. If neither slot matches, the score is left unchanged, which is null on a first call.
	/// </summary>
	void SetScore( ref string score, int userId)
	{
		if (_gameInfo.Player1 != null && _gameInfo.Player1.UserId == userId)
		{
			score = _gameInfo.Player1.Score.ToString();
		}
		else if (_gameInfo.Player2 != null && _gameInfo.Player2.UserId == userId)
		{
			score = _gameInfo.Player2.Score.ToString();
		}
	}
	
	
	/// <summary>
	/// Recomputes the label every 30 seconds for as long as the coroutine runs; a game with no
	/// GameOverDate shows empty text.
	/// </summary>
	IEnumerator UpdateElapsedTime()
	{
		while (true)
		{
			if (_gameInfo.GameOverDate != null)
			{
				ElapsedTime = _gameInfo.GameOverDate.Value.LocalizedTimeSince();
			}
			else
			{
				ElapsedTime = string.Empty;
			}
			
			RaisePropertyChanged("ElapsedTime", ElapsedTime);
			
			yield return new WaitForSeconds(_elapsedTimeUpdateInterval);
		}
	}
	
	#region Rematch
	public void OnRematch()
	{
		// The tier is set first because the dialog reads SelectedTier for its theme, rewards and
		// wager.
		CommonServiceFactory.GetService<PVPWageringManager>().SelectedTier = _gameInfo.PvPWageringTier;
		CommonServiceFactory.GetService<Views>().PVPWageringDialogViewModel.ShowConfirmRematch(OnRematchConfirmed, OnRematchCancelled);
	}
	
	void OnRematchConfirmed()
	{
		// Rematches against the OpponentData built in SetupOpponent.
		CommonServiceFactory.GetService<PVPWageringManager>().Rematch(OpponentData);
	}
	
	void OnRematchCancelled()
	{

	}
	#endregion
}
