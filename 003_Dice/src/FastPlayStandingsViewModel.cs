/*
 * Backs the standings screen for the player's current fast play result, held as the manager's
 * CurrentStandings and reloaded on each enable. Its properties turn rank and tier data into header
 * text, rank text, prize strings for first place and for second and third, prize-qualification
 * flags and a trophy sprite. EnterTournament replays the tier from this screen. It picks the
 * manager's CurrentFastPlay, or else looks up the tier by the standings' tier id. It asks for
 * confirmation before a paid entry, in the same flag-and-callback loop the details screen uses.
 */
using RentaFen;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using UnityEngine;
using System.Collections.Generic;
using TorneVik.Client.Services;

/// <summary>
/// Model for the various fast play views
/// </summary>
public class FastPlayStandingsViewModel : ViewModel 
{
	#region Private Members

	/// <summary>
	/// The current fast play instance
	/// </summary>
	private SitAndGoPlayerModel _fastPlay = null;
	
	/// <summary>
	/// Denotes if the user has confirmed this fast play for payment
	/// </summary>
	private bool _fastPlayConfirmed = false;

	/// <summary>
	/// Manages the fast play logic
	/// </summary>
	private FastPlayManager _fpManager = null;

	#endregion // Private Members

	#region Properties

	public string HeaderTitle
	{
		get{ return LocalizationManager.GetString("StandingsHeader", "Standings", "Header for the Standings page"); }
	}

	#endregion // Properties

	#region Construction

	protected override void Start ()
	{
		base.Start ();

		_fpManager = CommonServiceFactory.GetService<FastPlayManager>();
	}

	/// <summary>
	/// Reloads the standings on every enable and raises a change for all properties, passing a null
	/// name.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable();
		_fastPlay = CommonServiceFactory.GetService<FastPlayManager>().CurrentStandings;
		this.RaisePropertyChanged(prop: null);

	}

	public string EventName
	{
		get
		{
			// Returns null when there are no standings or the tier has no name; the tier itself is
			// not null-checked.
			if (_fastPlay != null && _fastPlay.SitAndGoTier.TierName != null)
				return string.Format(LocalizationManager.GetString("FastPlayLeaderboardTierName", "Fast Play: {0}", "Tier name shown on the fast play tournament leaderboard"), _fastPlay.SitAndGoTier.TierName);
			else return null;
		}
	}
	
	public int? Score
	{
		get{ return (_fastPlay != null && _fastPlay != null) ? (int)_fastPlay.Score : 0; }
	}
	
	public void NavigateBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop();
	}

	public void EnterLeaderboards()
	{
		CommonServiceFactory.GetService<FastPlayManager>().EnterLeaderboards(CommonServiceFactory.GetService<FastPlayManager>().CurrentFastPlay);
	}

	private void OnLoaded()
	{
		CommonServiceFactory.Register(this);
	}

	/// <summary>
	/// A zero entry quantity yields null, which hides the cost.
	/// </summary>
	public string EnterAgainCost
	{
		get
		{
			if (_fastPlay != null 
			&& 	_fastPlay.SitAndGoTier.EntryCommodityQuantity != 0)
			{
				return GetCommodityString(_fastPlay.SitAndGoTier.EntryCommodityQuantity, _fastPlay.SitAndGoTier.EntryCommodityKey);
			}
			else 
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Builds text for up to the first four first-place rewards joined by " + ". For example, three
	/// rewards give "q1 s1 + q2 s2 + q3 s3", where q is the formatted quantity and s the sprite
	/// tag. Index 0 of RankRewards is read without a count check, so the tier needs at least one
	/// rank entry.
	/// </summary>
	public string FastPlayGrandPrizes
	{
		get
		{
			if (_fastPlay == null)
				return null;
			if (_fastPlay.SitAndGoTier == null)
				return null;
			if (_fastPlay.SitAndGoTier.RankRewards[0].Rewards.Count == 0)
				return null;

			List<SitAndGoReward> rewards = new List<SitAndGoReward>();
			rewards.AddRange(_fastPlay.SitAndGoTier.RankRewards[0].Rewards);
			int count = Mathf.Min(rewards.Count, 4);
			string prizeString = string.Empty;

			// Rewards whose category key matches either substring get only a sprite, with no
			// quantity.
			for (int i = 0; i < count; i++)
			{
				//Hide quantities for trophies
				if (!(rewards[i].CommodityCategoryKey.ToLower().Contains("vanityd") ||
					rewards[i].CommodityCategoryKey.Contains("VanityFrames")))
				{
					prizeString += rewards[i].Quantity.ThousandsFormattedString();
				}
				prizeString += CommodityStringHelper.GetSprite(rewards[i].CommodityKey);
				if (i != (count - 1))
					prizeString += " + ";
			}

			return prizeString;
		}
	}

	/// <summary>
	/// Same format as the grand prize, taken from RankRewards[1] (the second rank entry). All
	/// checks must pass or the result is null, so a tier with a single rank entry shows no place
	/// prizes.
	/// </summary>
	public string PlacePrizes
	{
		get
		{
			string prizeString = null;

			if (_fastPlay != null &&
				_fastPlay.SitAndGoTier != null &&
				_fastPlay.SitAndGoTier.RankRewards != null &&
				_fastPlay.SitAndGoTier.RankRewards.Count > 1 &&
				_fastPlay.SitAndGoTier.RankRewards[1].Rewards.Count > 0)
			{
				List<SitAndGoReward> rewards = new List<SitAndGoReward>();
				rewards.AddRange(_fastPlay.SitAndGoTier.RankRewards[1].Rewards);

				int count = Mathf.Min(rewards.Count, 4);

				prizeString = string.Empty;
				for (int i = 0; i < count; i++)
				{
					//Hide quantities for trophies
					if (!(rewards[i].CommodityCategoryKey.ToLower().Contains("vanityd") ||
						rewards[i].CommodityCategoryKey.Contains("VanityFrames")))
					{
						prizeString += rewards[i].Quantity.ThousandsFormattedString();
					}
					prizeString += CommodityStringHelper.GetSprite(rewards[i].CommodityKey);
					if (i != (count - 1))
						prizeString += " + ";
				}
			}
			return prizeString;
		}
	}

	#region Leaderboard

	/// <summary>
	/// Passes the rank and the entry count to LeanFormat for the two ~ placeholders, for example
	/// rank 2 of 10 entries.
	/// </summary>
	public string Rank
	{
		get{ return (_fastPlay != null) ? LocalizationManager.GetString("RankString", "~ of ~", "Rank shown on standings screen").LeanFormat(_fastPlay.Rank, _fastPlay.NumEntries) : null; }
	}

	/// <summary>
	/// Rank 1 matches the gold trophy in TrophyImage, and ranks 2 and 3 match the silver trophy and
	/// QualifyForPlacePrize.
	/// </summary>
	public bool QualifyForGrandPrize
	{
		get { return (_fastPlay != null && _fastPlay.SitAndGoTier != null &&  _fastPlay.Rank == 1); }
	}

	public bool QualifyForPlacePrize
	{
		get { return (_fastPlay != null && _fastPlay.SitAndGoTier != null && (_fastPlay.Rank == 2 || _fastPlay.Rank == 3)); }
	}

	public bool QualifyForPrize
	{
		get { return (QualifyForPlacePrize || QualifyForGrandPrize); }
	}

	public bool ResultsPending
	{
		get { return (_fastPlay != null && _fastPlay.SitAndGoTier != null && _fastPlay.Status == SitAndGoStatus.Finished); }
	}
	
	/// <summary>
	/// Any rank other than 1, 2 or 3 gets no trophy sprite.
	/// </summary>
	public Sprite TrophyImage
	{
		get
		{
			if (_fastPlay == null)
				return null;
			switch (_fastPlay.Rank)
			{
			case 1:
				return CommonServiceFactory.GetService<StaticImages>().DefaultGoldTrophySprite;
			case 2:
			case 3:
				return CommonServiceFactory.GetService<StaticImages>().DefaultSilverTrophySprite;
			default:
				return null;
			}
		}
	}
	#endregion //Leaderboard

	#endregion Properties

	#region Private Methods
	/// <summary>
	/// The quantity text comes first and the sprite second, as in the prize strings.
	/// </summary>
	private string GetCommodityString(int quantity, string categoryKey)
	{
		string commodityString = string.Empty;

		commodityString += quantity.ThousandsFormattedString();
		commodityString += CommodityStringHelper.GetSprite(categoryKey);

		return commodityString;
	}
	#endregion //Private Methods

	#region Public Methods
	/// <summary>
	/// Falls back to a lookup by the standings' tier id only when the manager has no current fast
	/// play. Without either model it logs a warning and does nothing.
	/// </summary>
	public void EnterTournament()
	{
		SitAndGoTierModel model = _fpManager.CurrentFastPlay;
		if ( model == null
		&&	 _fastPlay != null
		&&	 _fastPlay.SitAndGoTier != null )
			model = _fpManager.GetModelForTierId(_fastPlay.SitAndGoTier.TierId);

		if (model != null)
		{
			if (_fastPlayConfirmed || model.NextEntryCommodityQuantity <= 0)
			{
				ConfirmEnterTournament(model);
			}
			else
			{
				FastPlayConfirmViewModel.ShowConfirmDialog(model, ConfirmFastPlay);
			}
		}
		else
		{
			Debug.LogWarning("Couldn't find model for tournament to enter");
		}
	}

	/// <summary>
	/// Casts the entry quantity to int for CreateFastPlayGame and clears the confirmation flag, so
	/// the next paid entry prompts again.
	/// </summary>
	public void ConfirmEnterTournament(SitAndGoTierModel model)
	{
		CommonServiceFactory.GetService<FastPlayManager>().CreateFastPlayGame(model.TierMetadata.TierId, (int)model.NextEntryCommodityQuantity, model.NextEntryCommodityKey, StartContext.FastPlay);
		_fastPlayConfirmed = false;
	}

	/// <summary>
	/// Dialog callback: with the flag set, the second EnterTournament pass enters directly.
	/// </summary>
	private void ConfirmFastPlay()
	{
		_fastPlayConfirmed = true;
		EnterTournament();
	}
	#endregion // Public Methods
}
