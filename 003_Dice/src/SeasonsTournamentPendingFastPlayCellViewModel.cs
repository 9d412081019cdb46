/*
 * Backs one list cell for a fast play still waiting on other players. SetData stores the
 * SitAndGoPlayerModel and either sets the default icon or starts an async tier icon load that
 * raises FastPlayIcon when done. The properties give the tier name, the count of players completed
 * against the tier's maximum, and the current rank. A tap fires a trigger and asks FastPlayManager
 * to open the standings.
 */
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.Localization;
using UnityEngine;
using Dice.Client;

/// <summary>
/// Pending fast play cell
/// </summary>
public class SeasonsTournamentPendingFastPlayCellViewModel : ViewModel 
{
	#region Private Members

	/// <summary>
	/// Model for the pending fast play instance
	/// </summary>
	private SitAndGoPlayerModel _fastPlay = null;
	
	/// <summary>
	/// The icon for the fast play instance
	/// </summary>
	private Sprite _fastPlayIcon;

	#endregion // Private Members
	
	/// <summary>
	/// Returns early, with no icon work, when the data is not a SitAndGoPlayerModel.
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
			TextureManager tm = CommonServiceFactory.GetService<TextureManager>();
			tm.GetSpriteAsync(_fastPlay.SitAndGoTier.TierIconUrl, texture => 
			{
				// Raised so the bound view shows the loaded icon.
				_fastPlayIcon = texture;
				RaisePropertyChanged("FastPlayIcon", FastPlayIcon);
			});
		}
	}

	#region Properties

	/// <summary>
	/// Returns the default sprite while the async load is pending, so the cell never binds a null
	/// icon.
	/// </summary>
	public Sprite FastPlayIcon
	{
		get { return (_fastPlayIcon != null) ? _fastPlayIcon : CommonServiceFactory.GetService<StaticImages>().DefaultFastPlayIconSprite; }
	}
	
	public string Name
	{
		get
		{
			return (_fastPlay != null && _fastPlay.SitAndGoTier != null) ? _fastPlay.SitAndGoTier.TierName : LocalizationManager.GetString("PendingFastPlayTitle", "Fast Play Tournament", "Default title shown on the pending fast play tournament cell");
		}
	}
	
	/// <summary>
	/// Example: 3 entries in a five-player tier give "Players Completed: 3/5" with the default
	/// text.
	/// </summary>
	public string PlayersCompleted
	{
		get { return (_fastPlay == null || _fastPlay.SitAndGoTier == null) ? string.Empty : string.Format(LocalizationManager.GetString("PendingFastPlayPlayersCompleted", "Players Completed: {0}/{1}", "Players completed text for the fast play pending tournament cell"), _fastPlay.NumEntries, _fastPlay.SitAndGoTier.MaxPlayers); }
	}

	/// <summary>
	/// Needs only the model, not the tier, so the rank shows even without tier data.
	/// </summary>
	public string Standing
	{
		get { return (_fastPlay == null) ? string.Empty : string.Format(LocalizationManager.GetString("PendingFastPlayStanding", "Standing: {0}", "Standing text for the fast play pending tournament cell"),  _fastPlay.Rank); }
	}

	#endregion // Properties

	#region Public Methods

	public void FastPlayStandings() 
	{
		RaiseTrigger("FastPlayStandings");
		CommonServiceFactory.GetService<FastPlayManager>().EnterFastPlayStandings(_fastPlay);
	}
	
	#endregion //Public Methods
	
}
