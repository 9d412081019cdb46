/*
 * Drives the tournament standings page. Initialize runs from Start and again on every
 * OnWillTransitionIn: it reads the current tournament history and current game from
 * TournamentManager, then raises a change with no property name. The text properties are computed
 * on each read from those two fields. Prize wording compares the player's best score, the larger
 * of Player1's live score and the stored high score, against the rank scores of Standings[0] and
 * Standings[1], and picks in-progress or ended phrasing from TournamentAvailable. While the object
 * is enabled, a coroutine re-raises the countdown strings every second.
 */
using System;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

public class StandingsViewModel : ViewModel
{
	/// <summary>
	/// Tournament record taken from TournamentManager.CurrentHistory in Initialize; most text
	/// properties return null while it is null.
	/// </summary>
	ClientTournamentDto _tournamentDto;
	/// <summary>
	/// Game taken from TournamentManager.CurrentGame; its Player1 score is the live score weighed
	/// against the stored high score.
	/// </summary>
	Game _game;

	/// <summary>
	/// Set asynchronously by the TextureManager callback in Initialize; it stays null until that
	/// callback runs.
	/// </summary>
	Sprite _trophyImage;

	public string HeaderTitle
	{
		get { return LocalizationManager.GetString		("StandingsHeader", "Standings", "Header for the Standings page"); }
	}

	/// <summary>
	/// Loads data once, then subscribes to the hardware back event. The handler navigates back only
	/// when this view is active and on top of the view stack, so a back press meant for another
	/// view leaves this one alone.
	/// </summary>
	protected override void Start()
	{ 
		Initialize();


		DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
		{
			if (this.IsActiveAndOnTopOfViewStack())
			{
				this.NavigateBack();
			}
		});
	}

	/// <summary>
	/// Each enable starts a fresh countdown coroutine, and that coroutine's loop ends on its own
	/// once the object leaves the active hierarchy.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(RefreshTimerCor());
	}

	/// <summary>
	/// Re-raises both countdown properties, then waits one second, so the getters recompute against
	/// the current server time on each pass. The loop condition is checked after each wait, which
	/// ends the coroutine once the object is no longer active in the hierarchy.
	/// </summary>
	System.Collections.IEnumerator RefreshTimerCor()
	{
		while(this.gameObject.activeInHierarchy)
		{
			RaisePropertyChanged("EnterAgainTimeRemaining", EnterAgainTimeRemaining);
			RaisePropertyChanged("EnterAgainCostTime", EnterAgainCostTime);
			yield return new WaitForSeconds(1);
		}
	}


	/// <summary>
	/// Re-reads the service state so the page shows the latest game and tournament. The scratchers
	/// update runs only when a game exists, because ScratchersRewardAmount reads _game without a
	/// null check. It also needs the game to yield a positive reward amount.
	/// </summary>
	void Initialize()
	{
		TournamentManager tournamentManager = CommonServiceFactory.GetService<TournamentManager>();

		_tournamentDto = tournamentManager.CurrentHistory;	
		_game = tournamentManager.CurrentGame;		

		if(_game != null && ScratchersRewardAmount > 0)
		{
			CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
		}

		if(_tournamentDto != null && _tournamentDto.TournamentMetadata != null && _tournamentDto.TournamentMetadata.IconUrl != null)
        {
			// The sprite arrives through a callback, so the full refresh below may run before
			// _trophyImage is set; the callback raises its own change when it arrives.
			CommonServiceFactory.GetService<TextureManager>().GetSprite(_tournamentDto.TournamentMetadata.IconUrl, (texture) => { _trophyImage = texture; RaisePropertyChanged("TrophyImage", TrophyImage); });
        }

		// Raised after both fields are set, so the page's bindings refresh from the new data.
		RaisePropertyChanged(null,null);
	}

	/// <summary>
	/// Runs Initialize again before each transition in, so returning to the page after another game
	/// shows that game's score, not the one seen at Start.
	/// </summary>
	public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
        Initialize();		
	}

	/// <summary>
	/// Registers this instance with CommonServiceFactory and stores it on Views.StandingsView.
	/// </summary>
	private void OnLoaded()
	{
		CommonServiceFactory.Register (this);
		CommonServiceFactory.GetService<Views>().StandingsView = this;
	}

	/// <summary>
	/// Pops the root view stack with the main menu view as the argument; the hardware back handler
	/// calls this too.
	/// </summary>
	public virtual void NavigateBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);
	}


	
	/// <summary>
	/// Reads _game directly, so it must only be read when _game is non-null, as Initialize ensures.
	/// </summary>
	int ScratchersRewardAmount
	{
		get
		{
			return _game.ComputeScratchersRewardAmount();
		}
	}

	public string EventName
	{
		get 
		{ 
			return _tournamentDto != null && _tournamentDto.TournamentMetadata != null ?  _tournamentDto.TournamentMetadata.Name : null; 
		}
	}

	/// <summary>
	/// Falls back to 0 when there is no game or Player1, so this nullable value never carries null.
	/// </summary>
	public int? Score
	{
		get
		{
			return _game != null && _game.Player1 != null ?_game.Player1.Score : 0;
		}
	}

	/// <summary>
	/// The grand prize is checked first, so a score that clears both thresholds gets the grand
	/// prize text. Each case has an in-progress wording and an ended wording, chosen by
	/// TournamentAvailable.
	/// </summary>
	public string QualifiedText{
		get {
			if (_tournamentDto != null)
			{
				if (QualifyForGrandPrize)
				{
					return TournamentAvailable ? LocalizationManager.GetString("QualifiedForGrandPrize", "You're currently qualified for the grand prize!", "Shown on standings view if tournament has not ended and player has high score") : 
						LocalizationManager.GetString("WonGrandPrize", "You won the grand prize!", "Shown on standings view if tournament has ended and player won grand prize.");
				}
				else if (QualifyForHonorableMentionPrize)
				{
					return TournamentAvailable ? LocalizationManager.GetString("QualifiedForHonorableMention", "You're qualified for an honorable mention!", "Shown on standings view if tournament has not ended and player has honorable mention") :
						LocalizationManager.GetString("ReceivedHonorableMention", "You won an honorable mention!", "Shown on standings view if tournament has ended and player received an honorable mention");
				}
				else
				{
					return TournamentAvailable ? LocalizationManager.GetString("NotQualifiedForGPrize", "You're not qualified for a prize", "Shown on standings view if tournament has not ended and player does not qualify for a prize") : 
						LocalizationManager.GetString("DidNotWinPrize", "You didn't win a prize.", "Shown on standings view if tournament has ended and player did not win a prize");
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Shows the first standing's RankScore as the score to beat, colored with the theme entry.
	/// </summary>
	public string ScoreToBeatText
	{
		get
		{
			return 
				_tournamentDto != null && !_tournamentDto.Standings.IsNullOrEmpty() 
				? string.Format(LocalizationManager.GetString("ScoreToBeat", "Score to Beat:{0}", "The current top score for the tournament on standings view"), _tournamentDto.Standings[0].RankScore.ToString().ColorString(ColorDatabase.Asset.GetEntry("WBThemeTournamentStandingScoreToBeatText").colorValue))
				: null; 
		}
	}

	/// <summary>
	/// Builds the first-place prize line from Standings[0].Rewards, choosing the template by reward
	/// count and the tense by TournamentAvailable. Only the first three rewards appear: with 4
	/// rewards the count is above 2, so the three-prize template is used and the fourth is dropped.
	/// With zero rewards every branch misses and the getter returns null.
	/// </summary>
	public string ScoreToBeatPrizeText
	{
		get
		{
			// Null or empty standings fall through to null.
			if (_tournamentDto != null && !_tournamentDto.Standings.IsNullOrEmpty()) 
			{
				if (TournamentAvailable)
				{
					if (_tournamentDto.Standings[0].Rewards.NullSafeCount() > 2)
					{
						return string.Format(LocalizationManager.GetString("WinThreeGrandPrizes", "Win {0} + {1} + {2}!", "Grand prizes line shown when tournament has not ended - three prizes"),
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[0].Quantity, _tournamentDto.Standings[0].Rewards[0].Key),
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[1].Quantity, _tournamentDto.Standings[0].Rewards[1].Key), 
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[2].Quantity, _tournamentDto.Standings[0].Rewards[2].Key));
					}
					else if (_tournamentDto.Standings[0].Rewards.NullSafeCount() == 2)
					{
						return string.Format (LocalizationManager.GetString("WinTwoGrandPrizes", "Win {0} + {1}!", "Grand prizes line shown when tournament has not ended - two prizes"),
							GetCommodityString ((int)_tournamentDto.Standings[0].Rewards[0].Quantity, _tournamentDto.Standings[0].Rewards[0].Key),
							GetCommodityString ((int)_tournamentDto.Standings[0].Rewards[1].Quantity, _tournamentDto.Standings[0].Rewards[1].Key));
					}
					else if (_tournamentDto.Standings[0].Rewards.NullSafeCount() == 1)
					{
						return string.Format(LocalizationManager.GetString("WinOneGrandPrize", "Win {0}!", "Grand prize line shown when tournament has not ended - one prize"),
							GetCommodityString ((int)_tournamentDto.Standings [0].Rewards [0].Quantity, _tournamentDto.Standings [0].Rewards [0].Key));
					}
				}
				else
				{
					if (_tournamentDto.Standings[0].Rewards.NullSafeCount() > 2)
					{
						return string.Format(LocalizationManager.GetString("ThreeGrandPrizes", "{0} + {1} + {2}!", "Grand prizes line shown when tournament has ended - three prizes"),
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[0].Quantity, _tournamentDto.Standings[0].Rewards[0].Key),
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[1].Quantity, _tournamentDto.Standings[0].Rewards[1].Key), 
							GetCommodityString((int)_tournamentDto.Standings[0].Rewards[2].Quantity, _tournamentDto.Standings[0].Rewards[2].Key));
					}
					else if (_tournamentDto.Standings[0].Rewards.NullSafeCount() == 2)
					{
						return string.Format (LocalizationManager.GetString("TwoGrandPrizes", "{0} + {1}!", "Grand prizes line shown when tournament has ended - two prizes"),
							GetCommodityString ((int)_tournamentDto.Standings[0].Rewards[0].Quantity, _tournamentDto.Standings[0].Rewards[0].Key),
							GetCommodityString ((int)_tournamentDto.Standings[0].Rewards[1].Quantity, _tournamentDto.Standings[0].Rewards[1].Key));
					}
					else if (_tournamentDto.Standings[0].Rewards.NullSafeCount() == 1)
					{
						return string.Format(LocalizationManager.GetString("OneGrandPrize", "{0}!", "Grand prize line shown when tournament has ended - one prize"),
							GetCommodityString ((int)_tournamentDto.Standings [0].Rewards [0].Quantity, _tournamentDto.Standings [0].Rewards [0].Key));
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Shows the larger of the live score and the stored high score. For example, a live 800
	/// against a stored 650 shows 800, and a missing stored high score counts as 0.
	/// </summary>
	public string HighScoreText
	{
		get
		{ 
			if(_tournamentDto != null && _tournamentDto.PlayerData != null && _game != null && _game.Player1 != null)
			{
				string value;
				if(_game.Player1.Score > _tournamentDto.PlayerData.HighScore.GetValueOrDefault())
				{
					value = _game.Player1.Score.ToString();	
				}
				else
				{
					value = _tournamentDto.PlayerData.HighScore.GetValueOrDefault().ToString();
				}

				return _tournamentDto != null && _tournamentDto.PlayerData != null ? string.Format(LocalizationManager.GetString("YourHighScore", "Your High Score: {0}", "The current top score for the tournament on standings view"), value.ColorString(ColorDatabase.Asset.GetEntry("WBThemeTournamentStandingPlayerScoreText").colorValue)) : null; 
			}
			return null;
		}
	}
		
	/// <summary>
	/// Prize line for the player's own rank. A grand prize qualifier takes rewards from
	/// Standings[0]; an honorable-mention-only qualifier takes them from Standings[1]. The same
	/// index is recomputed below to pick the template by reward count. A player with a record and
	/// standings who qualifies for neither gets the Try Again text.
	/// </summary>
	public string HighScorePrizeText
	{
		get
		{
			if (_tournamentDto != null && _tournamentDto.Standings != null) 
			{
				if (QualifyForGrandPrize || QualifyForHonorableMentionPrize)
				{
					// Three slots for up to three reward strings; unfilled slots stay null, and
					// string.Format renders a null argument as an empty string.
					string[] qualifiedPrizeStrings = new string[3];
					if(QualifyForGrandPrize)
					{
						if(_tournamentDto.Standings[0].Rewards.NullSafeCount () < 1)
						{
							// This can happen occasionally.
							return null;
						}
						qualifiedPrizeStrings[0] = GetCommodityString((int)_tournamentDto.Standings[0].Rewards[0].Quantity, _tournamentDto.Standings [0].Rewards [0].Key);
						if(_tournamentDto.Standings[0].Rewards.NullSafeCount () >= 2)
						{
							qualifiedPrizeStrings[1] = GetCommodityString((int)_tournamentDto.Standings[0].Rewards[1].Quantity, _tournamentDto.Standings [0].Rewards [1].Key);
						}
						if(_tournamentDto.Standings[0].Rewards.NullSafeCount () >= 3)
						{
							qualifiedPrizeStrings[2] = GetCommodityString((int)_tournamentDto.Standings[0].Rewards[2].Quantity, _tournamentDto.Standings [0].Rewards [2].Key);
						}
					}
					else
					{
						if(_tournamentDto.Standings[1].Rewards.NullSafeCount () < 1)
						{
							// This can happen occasionally.
							return null;
						}
						qualifiedPrizeStrings[0] = GetCommodityString((int)_tournamentDto.Standings[1].Rewards[0].Quantity, _tournamentDto.Standings [1].Rewards [0].Key);
						if(_tournamentDto.Standings[1].Rewards.NullSafeCount () >= 2)
						{
							qualifiedPrizeStrings[1] = GetCommodityString((int)_tournamentDto.Standings[1].Rewards[1].Quantity, _tournamentDto.Standings [1].Rewards [1].Key);
						}
						if(_tournamentDto.Standings[1].Rewards.NullSafeCount () == 3)
						{
							qualifiedPrizeStrings[2] = GetCommodityString((int)_tournamentDto.Standings[1].Rewards[2].Quantity, _tournamentDto.Standings [1].Rewards [2].Key);
						}
					}

					if (TournamentAvailable)
					{
						// Available, top score not posted.
						int index = 0;
						// Index 1 only when the player reaches second place's score but not
						// first's, matching the standing whose rewards filled the slots above.
						if (!QualifyForGrandPrize && QualifyForHonorableMentionPrize)
							index = 1;

						if (_tournamentDto.Standings [index].Rewards.NullSafeCount () > 2)
						{
							return string.Format(LocalizationManager.GetString("CouldWinThreeGrandPrizes", "You could win {0} + {1} + {2}!", "Prize line shown on standings view if player is qualified for a prize -- three prizes"), qualifiedPrizeStrings[0], qualifiedPrizeStrings[1], qualifiedPrizeStrings[2]);
						}
						else if (_tournamentDto.Standings [index].Rewards.NullSafeCount () == 2)
						{
							return string.Format (LocalizationManager.GetString("CouldWinTwoGrandPrizes", "You could win {0} + {1}!", "Prize line shown on standings view if player is qualified for a prize -- two prizes"), qualifiedPrizeStrings [0], qualifiedPrizeStrings [1]);
						}
						else if (_tournamentDto.Standings [index].Rewards.NullSafeCount () == 1)
						{
							return string.Format (LocalizationManager.GetString("CouldWinOneGrandPrize", "You could win {0}!", "Prize line shown on standings view if player is qualified for a prize -- one prize"), qualifiedPrizeStrings [0]);
						}
					}
					else
					{
						// Results pending or results available.
						int index = 0;
						if (!QualifyForGrandPrize && QualifyForHonorableMentionPrize)
							index = 1;

						if (_tournamentDto.Standings [index].Rewards.NullSafeCount () > 2)
						{
							return string.Format (LocalizationManager.GetString("YouWonThreeGrandPrizes", "You Won {0} + {1} + {2}!", "Prizes won by player shown when tournament has ended -- three prizes"), qualifiedPrizeStrings [0], qualifiedPrizeStrings [1], qualifiedPrizeStrings [2]);
						}
						else if (_tournamentDto.Standings [index].Rewards.NullSafeCount () > 1)
						{
							// Reached with exactly two rewards, since more than two is handled by
							// the branch above.
							return string.Format (LocalizationManager.GetString("YouWonTwoGrandPrizes", "You Won {0} + {1}!", "Prizes won by player shown when tournament has ended - two prizes"), qualifiedPrizeStrings [0], qualifiedPrizeStrings [1]);
						}
						else if (_tournamentDto.Standings [index].Rewards.NullSafeCount () == 1)
						{
							return string.Format (LocalizationManager.GetString("YouWonOneGrandPrize", "You Won {0}!", "Prizes won by player shown when tournament has ended - one prize"), qualifiedPrizeStrings [0]);
						}
					}
					return null; //Shouldn't reach here, this means there was a 0 prize.
				}
				else
				{
					return LocalizationManager.GetString("TryAgain", "Try Again!", "Shown on standings view when player did not win a prize.");
				}
			}
			return null;
		}
	}
		
	/// <summary>
	/// Takes the first EntryCost entry with its quantity cast to int; any further entries are
	/// ignored.
	/// </summary>
	public string EnterAgainCost
	{
		get 
		{ 
			if(_tournamentDto != null && _tournamentDto.TournamentMetadata != null)
			{
				return GetCommodityString((int)_tournamentDto.TournamentMetadata.EntryCost[0].Quantity, _tournamentDto.TournamentMetadata.EntryCost[0].Key);
			}
			return null;
		}
	}
		
	/// <summary>
	/// Combines cost and time left in one localized string; when either part is null, its slot
	/// comes out empty.
	/// </summary>
	public string EnterAgainCostTime
	{
		get
		{ 
			return string.Format(LocalizationManager.GetString("EnterTournamentCostAndTimeLeft", "{0} - Closes in {1}", "Cost and time left to re enter a daily tournament."), EnterAgainCost, EnterAgainTimeRemaining);
		}
	}
		
	/// <summary>
	/// Time left is the metadata End minus the approximate server time. For example, End at 20:00
	/// with server time 19:15 gives a 45-minute span for FriendlyText. Returns null when there is
	/// no record, no metadata or no End value.
	/// </summary>
	public string EnterAgainTimeRemaining
	{
		get 
		{ 
			if(_tournamentDto != null && _tournamentDto.TournamentMetadata != null)
			{
				if(_tournamentDto.TournamentMetadata.End.HasValue)
				{
                    TimeSpan remainingTime = _tournamentDto.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
					return remainingTime.FriendlyText();
				}
			}

			return null;
		}
	}
		
	/// <summary>
	/// Uses the better of the live score and the stored high score. For example, live 1200, stored
	/// 1500 and first place at 1500 gives 1500 &gt;= 1500, which is true.
	/// </summary>
	public bool QualifyForGrandPrize
	{
		get
		{
			if(_tournamentDto != null && _tournamentDto.PlayerData != null && _game != null && _game.Player1 != null)
			{
				int highestScore;
				if(_game.Player1.Score > _tournamentDto.PlayerData.HighScore.GetValueOrDefault())
				{
					highestScore = _game.Player1.Score;
				}
				else
				{
					highestScore = (int)_tournamentDto.PlayerData.HighScore.GetValueOrDefault();
				}

				// Meeting the top score ties for first; false when there are no standings.
				return _tournamentDto.Standings.NullSafeCount() > 0 && highestScore >= _tournamentDto.Standings[0].RankScore;
			}
			return false;
		}
	}

	/// <summary>
	/// Same best-score rule, but against Standings[1]. It can be true together with
	/// QualifyForGrandPrize, so callers test the grand prize first.
	/// </summary>
	public bool QualifyForHonorableMentionPrize
	{
		get
		{
			if(_tournamentDto != null && _tournamentDto.PlayerData != null && _game != null && _game.Player1 != null)
			{
				int highestScore;
				if(_game.Player1.Score > _tournamentDto.PlayerData.HighScore.GetValueOrDefault())
				{
					highestScore = _game.Player1.Score;
				}
				else
				{
					highestScore = (int)_tournamentDto.PlayerData.HighScore.GetValueOrDefault();
				}

				// False when there are fewer than two standings.
				return _tournamentDto.Standings.NullSafeCount() > 1 && highestScore >= _tournamentDto.Standings[1].RankScore;
			}
			return false;
		}
	}

	/// <summary>
	/// True only for status InProgress. A record without metadata gives false, so the text
	/// properties use their ended wording in that case.
	/// </summary>
	public bool TournamentAvailable
	{
		get
		{
			if(_tournamentDto != null && _tournamentDto.TournamentMetadata != null)
			{
				return _tournamentDto.TournamentMetadata.Status == TournamentStatus.InProgress;
			}
			return false;
		}
	}

	/// <summary>
	/// True only for status Ended; false without a record or metadata.
	/// </summary>
	public bool ResultsPending
	{
		get
		{
			if(_tournamentDto != null && _tournamentDto.TournamentMetadata != null)
			{
				return _tournamentDto.TournamentMetadata.Status == TournamentStatus.Ended;
			}
			return false;
		}
	}

	/// <summary>
	/// Null until the sprite callback started in Initialize has run.
	/// </summary>
	public Sprite TrophyImage
	{
		get
		{
			return _trophyImage != null? _trophyImage : null;
		}
	}

	/// <summary>
	/// Formatted quantity followed directly by the sprite text for the category key, with no
	/// separator; every reward string in this class goes through here.
	/// </summary>
	string GetCommodityString(int quantity, string categoryKey)
	{
		string returnString = string.Empty;
		returnString += quantity.ThousandsFormattedString();
		returnString += CommodityStringHelper.GetSprite(categoryKey);
		return returnString;
	}

	/// <summary>
	/// Pops the top view with no target, unlike NavigateBack, which passes the main menu.
	/// </summary>
	public void ClickClose()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop();		
	}

	/// <summary>
	/// Re-enters the same tournament with the StandingsViewEnterAgain context; it reads the
	/// metadata Id, so it needs a loaded record with metadata.
	/// </summary>
	public void EnterTournament()
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterTournament(_tournamentDto.TournamentMetadata.Id, StartContext.StandingsViewEnterAgain);	
	}

	/// <summary>
	/// Same entry path through the manager's incentivized-video override; WatchVideo calls it only
	/// after the ad reports an unlock.
	/// </summary>
	void EnterTournamentWithIncentivizedVideoOverride()
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterTournamentWithIncentivizedVideoOverride(_tournamentDto.TournamentMetadata.Id, StartContext.StandingsViewEnterAgain);	
	}

	public void EnterLeaderboards()
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterLeaderboards(_tournamentDto);	
	}

	/// <summary>
	/// Asks AdsManager on every read, using the tournament-entry ad context.
	/// </summary>
	public bool IsIncentivizedVideoAvailable
	{
		get
		{
			return CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.TournamentEntry);
		}
	}

	/// <summary>
	/// Shows the tournament-entry ad; the tournament is entered only when the callback reports an
	/// unlock, and nothing happens otherwise.
	/// </summary>
	public void WatchVideo()
	{
		CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.TournamentEntry
			, (didUnlockTournament) =>
			{
				if(didUnlockTournament)
				{
					EnterTournamentWithIncentivizedVideoOverride();
				}
			});
	}
}
