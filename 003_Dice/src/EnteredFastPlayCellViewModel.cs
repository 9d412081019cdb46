/*
 * Binds one entered fast play history entry to a cell, showing its tier name, the player's rank
 * and the entry count. SetData stores the model and raises a full refresh. The cell's button hands
 * the entry to the fast play manager, which opens its standings.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class EnteredFastPlayCellViewModel : ViewModel 
{
	SitAndGoPlayerModel _history;
	
	public override void SetData (object data)
	{
		_history = data as SitAndGoPlayerModel;
		RaisePropertyChanged();
	}
	
	public string Title
	{
		get
		{
			return (_history != null && _history.SitAndGoTier != null)? _history.SitAndGoTier.TierName : null;
		}
	}
	
	public string Standing
	{
		get
		{
			if(_history == null)
				return null;
			
			// The rank is inserted as is into the localized text; for example, rank 2 gives
			// "Standing: 2".
			return  string.Format(LocalizationManager.GetString("EnteredFastPlayStanding", "Standing: {0}", "Shown on entred fast play cell"),_history.Rank);
		}
	}
	
	public string PlayersEntered
	{
		get
		{
			if(_history == null)
				return null;
			
			// Shows entries against the tier's player cap, e.g. "Players Completed: 3/8"; like
			// Title, this returns null for a missing tier.
			if(_history.SitAndGoTier == null)
				return null;
			return  string.Format(LocalizationManager.GetString("EnteredFastPlayPlayers", "Players Completed: {0}/{1}", "Shown on entered fast play cell"),_history.NumEntries,_history.SitAndGoTier.MaxPlayers);
		}
	}
	
	public void EnterFastPlayStandings()
	{
		CommonServiceFactory.GetService<FastPlayManager>().EnterFastPlayStandings(_history);	
	}
	
}
