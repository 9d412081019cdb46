/*
 * Drives the weekly-challenge button: completion, progress, time left, the featured reward dice
 * thumbnail and the warning colours, from WeeklyChallengeManager. Start sets defaults, computes
 * completion, starts loading the thumbnail, raises the ready flags and subscribes to manager
 * changes; OnDestroy unsubscribes. Score and challenge notifications compute completion again, and
 * time-left notifications raise the time again and check the warning date. Most values read the
 * manager live, and Challenge may be null, which every user of it checks.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.RecurringChallenges;

public class WeeklyChallengeButtonViewModel : ViewModel
{
	public WeeklyChallengeButtonViewModel() : base()
	{
	}

	protected override void Start()
	{
		base.Start();
		// Both colours start opaque black.
		this._weeklyChallengeTimeLeftTextColor = new Color(0f, 0f, 0f, 1f);
		this._weeklyChallengeClockTimerColor = new Color(0f, 0f, 0f, 1f);
		this._weeklyChallengeCompleted = false;
		this._weeklyChallengeLobbyReady = true;
		this._vanityItemLoaded = false;
		this._weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
		this.SetChallengeScore();
		this._weeklyChallengeReady = true;
		this.SetChallengeScore();
		this.SetChallengeRewardDice();
		// Readiness is raised while the thumbnail may still be loading; its callback later raises
		// DiceReward and VanityItemLoaded.
		this.RaisePropertyChanged("WeeklyChallengeReady", this.WeeklyChallengeReady);
		this.InitWCManagerPropertyChangedHandler();
		this.RaisePropertyChanged("WeeklyChallengeLobbyReady", this.WeeklyChallengeLobbyReady);
	}
	private void InitWCManagerPropertyChangedHandler()
	{
		this._weeklyChallengeManager.OnPropertyChanged += this.OnWCManagerPropertyChanged;
	}

	private void OnWCManagerPropertyChanged(string propertyName)
	{
		// Both the challenge update and the score update compute completion again.
		if (propertyName == "WeeklyChallengeUpdate" || propertyName == "WeeklyChallengeScoreUpdate")
		{
			this.SetChallengeScore();
		}
		else if (propertyName == "WeeklyChallengeTimeLeftUpdate")
		{
			this.RaisePropertyChanged("WeeklyChallengeTimeLeft", this.WeeklyChallengeTimeLeft);
			this.UpdateWarningDate();
		}
	}

	protected override void OnDestroy()
	{
		if (this._weeklyChallengeManager != null)
		{
			this._weeklyChallengeManager.OnPropertyChanged -= this.OnWCManagerPropertyChanged;
		}
		base.OnDestroy();
	}

	private void SetChallengeScore()
	{
		if (this.Challenge != null)
		{
			// The challenge is complete when RealTimeScore reaches Goal; for example, with a goal
			// of 500, a score of 500 completes it.
			this._weeklyChallengeCompleted = (this._weeklyChallengeManager.RealTimeScore >= this.Challenge.Goal);
			// When complete, the incentive text is raised instead of the progress values, so
			// progress values are raised only while incomplete.
			if (this._weeklyChallengeCompleted)
			{
				this.UpdateWeeklyChallengeCompletedIncentiveText();
				this.RaisePropertyChanged("WeeklyChallengeCompleted", this.WeeklyChallengeCompleted);
			}
			else
			{
				this.RaisePropertyChanged("WeeklyChallengeCompleted", this.WeeklyChallengeCompleted);
				this.RaisePropertyChanged("WeeklyScoreProgressFormatted", this.WeeklyScoreProgressFormatted);
				this.RaisePropertyChanged("WeeklyScoreProgress", this.WeeklyScoreProgress);
			}
		}
	}

	private void SetChallengeRewardDice()
	{
		if (this.Challenge != null && this.Challenge.FeaturedItem != null)
		{
			CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(this.Challenge.FeaturedItem.CommodityKey, delegate (Sprite texture)
			{
				this._diceReward = texture;
				this.RaisePropertyChanged("DiceReward", this._diceReward);
				this._vanityItemLoaded = true;
				this.RaisePropertyChanged("VanityItemLoaded", this._vanityItemLoaded);
			});
		}
	}
	private void UpdateWarningDate()
	{
		// A Compare result above -1 means now is at or after WarningDate, so every later time-left
		// tick applies the warning colour again.
		if (this.Challenge != null && this.Challenge.WarningDate != null && DateTime.Compare(DateTime.Now, this.Challenge.WarningDate.Value) > -1)
		{
			// Both colours get the same value, and nothing in this class resets them.
			this._weeklyChallengeTimeLeftTextColor = (this._weeklyChallengeClockTimerColor = new Color(255f, 0f, 0f, 1f));
			this.RaisePropertyChanged("WeeklyChallengeTimeLeftTextColor", this.WeeklyChallengeTimeLeftTextColor);
			this.RaisePropertyChanged("WeeklyChallengeClockTimerColor", this.WeeklyChallengeClockTimerColor);
		}
	}
	private void UpdateWeeklyChallengeCompletedIncentiveText()
	{
		this.RaisePropertyChanged("WeeklyChallengeIncentiveText", this.WeeklyChallengeIncentiveText);
	}

	public Color WeeklyChallengeTimeLeftTextColor
	{
		get
		{
			return this._weeklyChallengeTimeLeftTextColor;
		}
	}

	public Color WeeklyChallengeClockTimerColor
	{
		get
		{
			return this._weeklyChallengeClockTimerColor;
		}
	}

	public bool WeeklyChallengeCompleted
	{
		get
		{
			return this._weeklyChallengeCompleted;
		}
	}

	public string WeeklyChallengeTimeLeft
	{
		get
		{
			return this._weeklyChallengeManager.CurrentChallengeTimeLeft;
		}
	}

	public float WeeklyScoreProgress
	{
		get
		{
			return this._weeklyChallengeManager.CurrentChallengeProgress;
		}
		set
		{
		}
	}

	public string WeeklyScoreProgressFormatted
	{
		get
		{
			return this._weeklyChallengeManager.CurrentChallengeFormattedProgress;
		}
	}

	public string WeeklyChallengeIncentiveText
	{
		get
		{
			if (this.Challenge != null)
			{
				System.Collections.Generic.List<RecurringChallengeMilestoneDto> milestones = this.Challenge.Milestones;
				bool milestoneAhead = false;
				// milestoneAhead becomes true if any milestone score is still above the real-time score,
				// which picks the prize message over "keep rolling".
				foreach (RecurringChallengeMilestoneDto recurringChallengeMilestoneDto in milestones)
				{
					if (recurringChallengeMilestoneDto.Score > this._weeklyChallengeManager.RealTimeScore)
					{
						milestoneAhead = true;
					}
				}
				// With an empty milestone list the keep-rolling text is chosen.
				return (!milestoneAhead) ? LocalizationManager.GetString("WeeklyChallengeKeepRolling", null, null) : LocalizationManager.GetString("WeeklyChallengeKeepPlayingPrize", null, null);
			}
			return string.Empty;
		}
	}

    public RecurringChallengeDto Challenge
    {
        get
        {
            return _weeklyChallengeManager.CurrentChallenge;
        }
    }

    public bool WeeklyChallengeReady
	{
		get
		{
			return this._weeklyChallengeReady;
		}
	}

	public bool WeeklyChallengeLobbyReady
	{
		get
		{
			return this._weeklyChallengeLobbyReady;
		}
	}

    public Sprite DiceReward
    {
        get
        {
            return this._diceReward;
        }
    }

    public bool VanityItemLoaded
    {
        get
        {
            return this._vanityItemLoaded;
        }
    }

	public string Title
	{
		get
		{
			return LocalizationManager.GetString("WeeklyChallengeTitle", null, null);
		}
	}

	public bool ShowSubtitle
	{
		get
		{
			// The subtitle shows for every language code other than "en".
			return LocalizationManager.CurrentLanguageCode != "en";
		}
	}

    private Color _weeklyChallengeTimeLeftTextColor;

    private Color _weeklyChallengeClockTimerColor;

    private bool _weeklyChallengeCompleted;

    private WeeklyChallengeManager _weeklyChallengeManager;

    private bool _weeklyChallengeReady;

    private bool _weeklyChallengeLobbyReady;

    private Sprite _diceReward;

    private bool _vanityItemLoaded;
}
