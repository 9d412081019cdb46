/*
 * Backs the details screen for the fast play tier currently chosen in the shared FastPlayManager.
 * OnEnable takes the manager's CurrentFastPlay as its model and refreshes every bound property.
 * Start also refreshes them when the manager reports a change to its tier list. Entering goes
 * through IssueChallenge: a paid entry first opens a confirmation dialog, whose callback sets a
 * flag and calls IssueChallenge again. EnterTournament then creates the game and clears the flag,
 * so each later paid entry is confirmed again.
 */
using System.Collections.Generic;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

/// <summary>
/// Model for the fast play details view
/// </summary>
public class FastPlayDetailsViewModel : ViewModel
{
	#region Private Members
	
	/// <summary>
	/// Manages fast play logic
	/// </summary>
	private FastPlayManager _fpManager = null;

	/// <summary>
	/// Model for the current fast play instance
	/// </summary>
	private SitAndGoTierModel _fastPlayModel = null;
	
	/// <summary>
	/// Denotes if the user has confirmed this fast play for payment
	/// </summary>
	private bool _fastPlayConfirmed = false;
	
	#endregion // Private Members

	#region Construction

	/// <summary>
	/// Subscribes once to manager changes; the refresh runs only for an active view that already
	/// holds a model, and Unity's Invoke delays it by a tenth of a second.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();

		_fpManager = CommonServiceFactory.GetService<FastPlayManager>();
		_fpManager.OnPropertyChanged += propertyName =>
		{
			if (propertyName == "FastPlayTiers" && isActiveAndEnabled)
			{
				if (_fastPlayModel != null)
					Invoke("RaiseAllPropertiesChanged", .1f);
			}
		};
	}

	/// <summary>
	/// Unity runs OnEnable before Start, so the manager may not be fetched yet on the first enable.
	/// Passing a null property name raises a change for all properties.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();

		if (_fpManager == null)
			_fpManager = CommonServiceFactory.GetService<FastPlayManager>();

		_fastPlayModel = _fpManager.CurrentFastPlay;

		RaisePropertyChanged(prop: null);
	}

	/// <summary>
	/// When called, publishes this instance through the service factory and the Views service so
	/// other code can reach it.
	/// </summary>
	private void OnLoaded()
	{
		CommonServiceFactory.Register(this);
		CommonServiceFactory.GetService<Views>().FastPlayDetailsView = this;
	}

	#endregion Construction

	/// <summary>
	/// Reads the tier metadata without null checks, so it needs a model from OnEnable.
	/// </summary>
	public string MaxPlayers
	{
		get { return string.Format(LocalizationManager.GetString("MaxPlayers", "{0} Players", "Shown on top of fast play details screen"), _fastPlayModel.TierMetadata.MaxPlayers); }
	}

	/// <summary>
	/// Called when the fast play button is tapped, initiates a fast play instance
	/// </summary>
	public void IssueChallenge()
	{
		if (_fastPlayConfirmed || _fastPlayModel.NextEntryCommodityQuantity <= 0)
		{
			EnterTournament();
		}
		else
		{
			FastPlayConfirmViewModel.ShowConfirmDialog(_fpManager.CurrentFastPlay, ConfirmFastPlay);
		}
	}

	public void EnterTournament()
	{
		_fpManager.CreateFastPlayGame(_fastPlayModel.TierMetadata.TierId, _fastPlayModel.NextEntryCommodityQuantity, _fastPlayModel.NextEntryCommodityKey, StartContext.FastPlay);
		_fastPlayConfirmed = false;
	}
	
	/// <summary>
	/// Called back by the confirmation dialog; the flag makes the second IssueChallenge pass go
	/// straight to EnterTournament.
	/// </summary>
	private void ConfirmFastPlay()
	{
		_fastPlayConfirmed = true;
		IssueChallenge();
	}
	
	public string TournamentName
	{
		get
		{
			if (_fastPlayModel != null
			&&	_fastPlayModel.TierMetadata != null
			&&	_fastPlayModel.TierMetadata.TierName != null)
				return string.Format(LocalizationManager.GetString("SeasonsTournamentFastPlayName", "{0}", "The title of the fast play tournament cell"), _fastPlayModel.TierMetadata.TierName);
			else
				return LocalizationManager.GetString("NoCurrentTournament", "No Current Tournament", "Displayed in place of tournament name when there is no tournament.");
		}
	}

	/// <summary>
	/// Shows the cost only when the tier has rank rewards and a commodity key; otherwise it shows
	/// the free-entry text, even if a quantity is set.
	/// </summary>
	public string EnterTournamentText
	{
		get
		{
			if (!_fastPlayModel.TierMetadata.RankRewards.IsNullOrEmpty() && _fastPlayModel.NextEntryCommodityKey != null)
			{
				return string.Format(LocalizationManager.GetString("EnterCostText", "Enter {0}{1}", "Display cost to enter tournament early."),
			                                 _fastPlayModel.NextEntryCommodityQuantity, CommodityStringHelper.GetSprite(_fastPlayModel.NextEntryCommodityKey));
			}
			else
			{
				return LocalizationManager.GetString ("EnterFreeText", "Enter FREE!", "Enter free String to be used in tournament view when you have a free entrance.");
			}
		}
	}
	
	public string NumEntries
	{
		get{ return _fastPlayModel.TierMetadata.MaxPlayers.ToString(); }
	}

	/// <summary>
	/// Yields the tier's rank rewards one by one, reading the model only when the sequence is
	/// enumerated.
	/// </summary>
	public IEnumerable<SitAndGoRankReward> RewardCells
	{
		get
		{
			foreach (var reward in _fastPlayModel.TierMetadata.RankRewards)
				yield return reward;
		}
	}
}
