/*
 * Drives one cell of the dice score board: it shows the category's icon, title and subtitle, and
 * the device player's and the opponent's scores for that category. Assigning Game loads the
 * display data and notifies the view. Scores are read from each player's GameBoard array, indexed
 * by the category's enum value. Tapping the cell through PlayDice asks the parent board for a
 * tentative score, which is held here until ClearScore drops it. A score above a per-category
 * table value is shown with 50 taken off, and a bonus flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Game;

public class GameBoardCellViewModel : RentaFen.ViewModel
{
	#region Data Members

	[SerializeField]
	private RollCategory _rollCategory;

	/// <summary>
	/// Tentative score from the parent board for the current turn; while it is set,
	/// DevicePlayerScore uses it instead of the stored device player score.
	/// </summary>
	private int? _pendingScore;
	private bool _hasYahtzeeBonus;
	private bool _oppHasYahtzeeBonus;
	/// <summary>
	/// When true, a tap is reported to a tutorial board instead of scoring; it is set from outside
	/// through SetPendingScoreLock.
	/// </summary>
	private bool _isPendingScoreLocked;

	private string _cellSubtitle;
	private Sprite _cellIcon;

	private RentaFen.ScrollToMeOnCall _scrollingComponent;
	/// <summary>
	/// Per-category limit used by the score getters: a score above it is read as carrying a
	/// 50-point bonus.
	/// </summary>
	private Dictionary<RollCategory, int> _sectionThreshold;

	private Game _game;
		
	#endregion
	
	#region Constructor

	public GameBoardCellViewModel()
		: base()
	{		
		_sectionThreshold = new Dictionary<RollCategory, int>
		{
			{RollCategory.Ones, 5},
			{RollCategory.Twos, 10},
			{RollCategory.Threes, 15},
			{RollCategory.Fours, 20},
			{RollCategory.Fives, 25},
			{RollCategory.Sixes, 30},
			{RollCategory.ThreeOfAKind, 30},
			{RollCategory.FourOfAKind, 30},
			{RollCategory.FullHouse, 25},
			{RollCategory.SmallStraight, 30},
			{RollCategory.LargeStraight, 40},
			{RollCategory.Yahtzee, 50},
			{RollCategory.Chance, 30}
		};
	}
	
	#endregion

	#region Properties

	public Game Game
	{
		get
		{
			return _game;
		}
		set
		{ 	
			_game = value;

			// The icon is picked by the category's enum value; a category beyond the end of the
			// array gets no icon, which makes HasIcon false.
			StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
			Sprite[] cellIcons = staticImages.GameBoardsCellIcons;

			if ((int)_rollCategory < cellIcons.Length)
			{
				_cellIcon = cellIcons[(int)_rollCategory];
			}
			else
			{
				_cellIcon = null;
			}

			_cellSubtitle = RollCategoryLocalizedNames.GetLocalizedSubtitle(_rollCategory);

			RaisePropertyChanged("CellIcon", CellIcon);
			RaisePropertyChanged("HasIcon", HasIcon);
			RaisePropertyChanged("CellTitle", CellTitle);
			RaisePropertyChanged("CellSubtitle", CellSubtitle);
			RaisePropertyChanged("HasSubtitle", HasSubtitle);
		}
	} 

	public Sprite CellIcon
	{
		get
		{
			return _cellIcon;
		}
	}

	public bool HasIcon
	{
		get
		{
			ScreenManager screenManager = CommonServiceFactory.GetService<ScreenManager>();

			// Icons show only on small screens, outside tournament, fast play and tree climb
			// games, and only when an icon was found.
			return (!screenManager.IsLargeScreen && (Game == null || !(Game.IsTournament || Game.IsFastPlay || Game.IsTreeClimb)) && _cellIcon != null);
		}
	}

	public string CellTitle
	{
		get
		{	
			ScreenManager screenManager = CommonServiceFactory.GetService<ScreenManager>();

			// Tournament games use the large-screen name even on small screens.
			if (!screenManager.IsLargeScreen && (Game == null || !Game.IsTournament))
			{
				return RollCategoryLocalizedNames.GetLocalizedName(_rollCategory);
			}
			else
			{
				return RollCategoryLocalizedNames.GetLocalizedLargeScreenName(_rollCategory);
			}

		}
	}

	public string CellSubtitle
	{
		get
		{
			return _cellSubtitle;
		}
	}

	public bool HasSubtitle
	{
		get
		{
			// A subtitle of only whitespace counts as none.
			return (_cellSubtitle == null || string.IsNullOrEmpty(_cellSubtitle.Trim()) ? false : true);
		}
	}

	public bool ShowYahtzeeLogo
	{
		get
		{
			return (_rollCategory == RollCategory.Yahtzee && ThemesDatabase.CurrentTheme == ThemesDatabase.Themes.Yahtzee);
		}
	}
	 
	public Transform ScoreTargetTransform 
	{
		get
		{
			return _inputScoreTargetTransform;
		}
	}

	[SerializeField]
	private Transform _inputScoreTargetTransform;

	public RollCategory RollCategory
	{
		get
		{
			return _rollCategory;
		}
	}

	public bool IsScoreLocked
	{
		get
		{
			// False until a game is assigned; after that, true once the device player's board
			// entry for this category is filled.
			return Game != null && IsPlayerScoreLocked(Game.DevicePlayer);
		}
	}

	public bool GameboardIsPlayerTurn
	{
		get
		{
			return GetParentViewModelValue<bool>("IsPlayerTurn");
		}
	}

	public bool HasPendingScore
	{
		get
		{
			return _pendingScore.HasValue;
		}
	}

	public int DevicePlayerScore
	{
		get
		{
			if (Game != null)
			{
				// A pending score takes priority over the stored one. Example: Fives stores 75,
				// which is above 25, so the flag is set and 25 is shown. The flag is only set
				// here; ClearScore resets it.
				int score = (HasPendingScore ? _pendingScore.Value : GetScore(Game.DevicePlayer));
				if (score > _sectionThreshold[_rollCategory])
				{
					_hasYahtzeeBonus = true;
					score = score - 50;
					RaisePropertyChanged("HasYahtzeeBonus", HasYahtzeeBonus);
				}

				return score;
			}
			else
			{
				return 0;
			}
		}
	}

	public int OpponentPlayerScore
	{
		get
		{
			// Same bonus split as DevicePlayerScore, applied to the opponent, and with no pending
			// score.
			int score = (Game != null ? GetScore(Game.OpponentPlayer) : 0);
			if (score > _sectionThreshold[_rollCategory])
			{
				_oppHasYahtzeeBonus = true;
				score = score - 50;
				RaisePropertyChanged("OppHasYahtzeeBonus", OppHasYahtzeeBonus);
			}

			return score;
		}
	}
	
	public bool HasYahtzeeBonus
	{
		get { return _hasYahtzeeBonus; }
	}

	public bool OppHasYahtzeeBonus
	{
		get { return _oppHasYahtzeeBonus; }
	}

	public string OpponentPlayerScoreText
	{
		get
		{
			string scoreText = string.Empty;
			// Empty until the opponent has filled this category, so open cells show no number;
			// filled cells use group separators and no decimals.
			if (Game != null && IsPlayerScoreLocked(Game.OpponentPlayer))
			{
				scoreText = string.Format("{0:n0}", OpponentPlayerScore);
			}

			return scoreText;
		}
	}

	#endregion

	#region Public Methods

	public void PlayDice()
	{
		BaseGameBoardViewModel gameboard = GetComponentInParent<BaseGameBoardViewModel>();

		// Ignored before the device player rolls, while the turn is being submitted, or once this
		// category is already filled.
		if (!gameboard.DevicePlayerHasRolled || gameboard.IsSubmittingTurn || IsScoreLocked)
		{
			return; //nothing to do here
		}

		// In the tutorial a locked cell only reports the tap; outside a tutorial board, nothing
		// happens.
		if (_isPendingScoreLocked)
		{
			TutorialGameboardViewModel tutorialGameboard = GetComponentInParent<TutorialGameboardViewModel>();
			if(tutorialGameboard != null)
			{
				tutorialGameboard.LockedCellClicked(_rollCategory);
			}
		}
		else 
		{
			// The board clears its cells before this cell takes its pending score from the board's
			// PlayDice for this category.
			gameboard.ClearAllScores();
			_pendingScore = gameboard.PlayDice(_rollCategory);
			RaisePropertyChanged("HasPendingScore", HasPendingScore);
			RaisePropertyChanged("DevicePlayerScore", DevicePlayerScore);
			RaisePropertyChanged("HasYahtzeeBonus", HasYahtzeeBonus);
		}
	}

	public void ClearScore()
	{
		if (Game != null)
		{

			// Drops the pending score and both bonus flags, then renotifies; the score getters may
			// set a flag again from the stored scores. Does nothing before a game is assigned.
			_pendingScore = null;
			_hasYahtzeeBonus = false;
			_oppHasYahtzeeBonus = false;
			RaisePropertyChanged("DevicePlayerScore", DevicePlayerScore);
			RaisePropertyChanged("OpponentPlayerScore", OpponentPlayerScore);
			RaisePropertyChanged("HasPendingScore", HasPendingScore);
			RaisePropertyChanged("IsScoreLocked", IsScoreLocked);
			RaisePropertyChanged("HasYahtzeeBonus", HasYahtzeeBonus);
			RaisePropertyChanged("OppHasYahtzeeBonus", OppHasYahtzeeBonus);
		}
	}

	public void ClearOppScore()
	{
		if (Game != null)
		{
			// Only the opponent's bonus flag is reset; no score is renotified here.
			_oppHasYahtzeeBonus = false;
			RaisePropertyChanged("OppHasYahtzeeBonus", OppHasYahtzeeBonus);
		}
	}

	public void RefreshAllProperties()
	{
		RaisePropertyChanged(null, null);
	}

	public void SetPendingScoreLock(bool isLocked)
	{
		_isPendingScoreLocked = isLocked;
	}

	public bool IsUpperCell()
	{
		if (RollCategory == RollCategory.Ones || 
		    RollCategory == RollCategory.Twos || 
		    RollCategory == RollCategory.Threes || 
		    RollCategory == RollCategory.Fours || 
		    RollCategory == RollCategory.Fives || 
		    RollCategory == RollCategory.Sixes) 
		{
			return true;
		}

		return false;
	}

	#endregion

	#region Private Methods

	private int GetScore(PlayerDto player)
	{
		// An open category reads as 0.
		return (IsPlayerScoreLocked(player) ? player.State.GameBoard[(int)_rollCategory] : 0);
	}

	private bool IsPlayerScoreLocked(PlayerDto player)
	{
		// A board entry of 0 or more means the category is filled; a negative entry, a missing
		// board or an index past its end means the category is open.
		return (player.State != null && player.State.GameBoard != null && player.State.GameBoard.Length > (int)_rollCategory && player.State.GameBoard[(int)_rollCategory] >= 0);
	}
	
	#endregion

	#region ScrollWrapper

	public void BeginScrollTo(float timeToArrive = 1f)
	{
		// Reuses the scroll component on this object, or adds one on first use.
		_scrollingComponent = gameObject.GetComponent<RentaFen.ScrollToMeOnCall> ();
		if (_scrollingComponent == null)
			_scrollingComponent = gameObject.AddComponent<RentaFen.ScrollToMeOnCall> ();


		if (_scrollingComponent != null) {
						_scrollingComponent.SetScrollDuration (timeToArrive);
						_scrollingComponent.BeginScroll ();
				}
	}

	#endregion ScrollWrapper
}
