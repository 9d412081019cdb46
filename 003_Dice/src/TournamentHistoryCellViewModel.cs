/*
 * Binds one past tournament entry. SetData stores it and republishes the bindings. Title reads the
 * tier name, Standing formats rank over entry count, Date gives the entry date, and clicking opens
 * the fast-play standings for that entry.
 */
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using System;

public class TournamentHistoryCellViewModel : ViewModel
{
	private SitAndGoPlayerModel _history;
	
	public TournamentHistoryCellViewModel()
	{
		
	}
	
	public override void SetData(object data)
	{
		_history = data as SitAndGoPlayerModel;
		RaisePropertyChanged();
	}
	
	public string Title
    {
        get 
        { 
			return _history != null && _history.SitAndGoTier != null ? _history.SitAndGoTier.TierName : null;
        }
    }
	
	public string Standing
    {
        get 
        { 
            if (_history == null)
			{
				return null;
			}
			
			// With the default template, rank 3 of 8 entries reads "Standing: 3/8".
			return string.Format(LocalizationManager.GetString("TournamentHistoryStanding", "Standing: {0}/{1}", "Shown on tournament history cell"), _history.Rank, _history.NumEntries);
        }
    }
	
	public DateTime Date
	{
		get
		{
			// Like the other bindings, this checks _history for null first.
			return _history != null ? _history.EntryDate : default(DateTime);
		}
	}
	
	public void OnClickHistoryCell()
    {
        // The stored entry is passed as is, so this relies on SetData having supplied one.
        CommonServiceFactory.GetService<FastPlayManager>().EnterFastPlayStandings(_history);
    }
}
