/*
 * Backs one list cell for a finished fast play. SetData receives a SitAndGoPlayerModel and either
 * uses the default fast play icon or requests the tier icon asynchronously. When the icon arrives,
 * the callback stores it and raises FastPlayIcon. The other properties format tier name, time
 * since entry, and score and rank. They fall back to default text when data is missing.
 */
using TorneVik.Common;
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;

/// <summary>
/// Completed fast play cell
/// </summary>
public class SeasonsTournamentCompletedFastPlayViewModel : ViewModel
{
	#region Private Members

	/// <summary>
	/// Model for the completed fast play instance
	/// </summary>
	private SitAndGoPlayerModel _fastPlay = null;

	/// <summary>
	/// The icon for the fast play instance
	/// </summary>
	private Sprite _fastPlayIcon;

	#endregion // Private Members

	/// <summary>
	/// Input that is not a SitAndGoPlayerModel leaves the model null and the icon field as it was,
	/// and no icon load starts.
	/// </summary>
	public override void  SetData(object data)
	{
		_fastPlay = data as SitAndGoPlayerModel;
		if (_fastPlay == null) return;

		if (_fastPlay.SitAndGoTier == null || _fastPlay.SitAndGoTier.TierIconUrl == null)
		{
			_fastPlayIcon = CommonServiceFactory.GetService<StaticImages>().DefaultFastPlayIconSprite;
		}
		else
		{
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_fastPlay.SitAndGoTier.TierIconUrl, texture =>
			{
				_fastPlayIcon = texture;
				RaisePropertyChanged("FastPlayIcon", FastPlayIcon);
			});
		}
	}

	#region Properties

	public Sprite FastPlayIcon
	{
		get { return _fastPlayIcon; }
	}

	public string Name
	{
		get
		{
			if (_fastPlay != null && _fastPlay.SitAndGoTier != null)
				return string.Format(LocalizationManager.GetString("CompletedFastPlayTierName", "{0} Fast Play", "Tier name shown on the completed fast play tournament cell"), _fastPlay.SitAndGoTier.TierName);
			else
				return LocalizationManager.GetString("CompletedFastPlayTitle", "Fast Play Tournament", "Default title shown on the completed fast play tournament cell");
		}
	}

	/// <summary>
	/// Uses the player's entry date, not an end time, for the elapsed text.
	/// </summary>
	public string TimeElapsed
	{
		get	{ return (_fastPlay != null && _fastPlay.SitAndGoTier != null) ? _fastPlay.EntryDate.LocalizedTimeSince() : string.Empty; }
	}

	public string FastPlaySubtitle
	{
		// Example: score 1200, rank 3 and a five-player tier give "Score: 1200 Rank: 3/5" with the
		// default text.
		get { return (_fastPlay == null || _fastPlay.SitAndGoTier == null) ? string.Empty : string.Format(LocalizationManager.GetString("CompletedFastPlaySubtitle", "Score: {0} Rank: {1}/{2}", "Score and rank text for the fast play completed tournament cell"), _fastPlay.Score, _fastPlay.Rank, _fastPlay.SitAndGoTier.MaxPlayers); }
	}

	#endregion // Properties

	#region Public Methods

	/// <summary>
	/// Fires the view trigger before asking the manager to open the standings for this result.
	/// </summary>
	public void FastPlayStandings()
	{
		RaiseTrigger("FastPlayStandings");
		CommonServiceFactory.GetService<FastPlayManager>().EnterFastPlayStandings(_fastPlay);
	}

	#endregion //Public Methods
}
