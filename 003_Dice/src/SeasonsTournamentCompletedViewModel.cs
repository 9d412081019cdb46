/*
 * Backs one list cell for a completed regular tournament, built from a TournamentHistoryModel
 * passed to SetData. The icon is a default sprite (the premium one for premium tournaments) when
 * there is no icon URL; otherwise it loads asynchronously and raises TournamentIcon when done. The
 * other properties show name, time since the end, and score and rank. TournamentStandings fetches
 * the tournament's dto by id from TournamentManager and opens its details.
 */
using TorneVik.Common;
using UnityEngine;
using Dice.Client.Modules.Localization;
using Dice.Client;
using RentaFen;

/// <summary>
/// Completed tournament cell
/// </summary>
public class SeasonsTournamentCompletedViewModel : ViewModel 
{
	#region Private Members

	/// <summary>
	/// Model for the tournament
	/// </summary>
	private TournamentHistoryModel _tournament = null;
	
	/// <summary>
	/// The icon for the tournament
	/// </summary>
	private Sprite _tournamentIcon;

	#endregion // Private Members

	#region ViewModel implementation

	public override void SetData(object data)
	{
		_tournament = data as TournamentHistoryModel;
		
		if (_tournament == null)
			return;
		
		// Missing metadata also falls to the non-premium default, because the premium check needs
		// metadata.
		if (_tournament.TournamentMetadata == null || _tournament.TournamentMetadata.IconUrl == null)
		{
			StaticImages images = CommonServiceFactory.GetService<StaticImages>();
			if (_tournament.TournamentMetadata != null && _tournament.TournamentMetadata.Type == TournamentType.Premium)
				_tournamentIcon = images.DefaultPremiumTournamentIconSprite;
			else
				_tournamentIcon = images.DefaultTournamentIconSprite;
		}
		else 
		{
			TextureManager tm = CommonServiceFactory.GetService<TextureManager>();
			tm.GetSpriteAsync(_tournament.TournamentMetadata.IconUrl, texture => 
			{
				_tournamentIcon = texture;
				RaisePropertyChanged("TournamentIcon", TournamentIcon);
			});
		}
	} 
	
	#endregion // ViewModel implementation
	
	#region Properties
	
	public Sprite TournamentIcon { get { return _tournamentIcon; } }
	
	public string Name
	{
		get
		{
			return (_tournament != null && _tournament.TournamentMetadata != null) ? _tournament.TournamentMetadata.Name : LocalizationManager.GetString("CompletedTournamentTitle", "Completed Tournament", "Default title shown on a completed tournament cell");
		}
	}
	
	/// <summary>
	/// Calls End.Value, so metadata with no end time throws InvalidOperationException here.
	/// </summary>
	public string TimeElapsed
	{
		get	{ return (_tournament != null && _tournament.TournamentMetadata != null) ? string.Format(LocalizationManager.GetString("CompletedTournamentTimeSince", "{0}", "Time elapsed displayed on completed fast play tournament cell"), _tournament.TournamentMetadata.End.Value.LocalizedTimeSince()) : string.Empty; }
	}
	
	/// <summary>
	/// Dereferences the model directly, so SetData must have stored a TournamentHistoryModel before
	/// this is read.
	/// </summary>
	public string TournamentSubtitle
	{
		get { return (_tournament.TournamentPlayer == null || _tournament.TournamentMetadata == null) ? string.Empty : string.Format(LocalizationManager.GetString("CompletedTournamentSubtitle", "Score: {0} Rank: {1}", "Score and rank text for the completed tournament cell"), _tournament.TournamentPlayer.Score, _tournament.TournamentPlayer.Rank); }
	}
	
	#endregion // Properties
	#region Public Methods
	
	/// <summary>
	/// Needs metadata with an id; the manager's dto for that id is what the details screen gets,
	/// not the history model.
	/// </summary>
	public void TournamentStandings() 
	{
		var dto = CommonServiceFactory.GetService<TournamentManager>().GetDto(_tournament.TournamentMetadata.Id);
		CommonServiceFactory.GetService<TournamentManager>().EnterTournamentDetails( dto );
	}
	
	#endregion //Public Methods

}
