/*
 * Formats one fast-play entry for a history cell: a title from the tier name, the rank against the
 * tier's player cap, and the entry date.
 */
using UnityEngine;
using RentaFen;
using Stores;
using Dice.Client.Modules.Localization;
using TorneVik.Common;

public class FastPlayHistoryCellViewModel : ViewModel
{
    private SitAndGoPlayerModel _history;

    public FastPlayHistoryCellViewModel()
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
            if (_history == null || _history.SitAndGoTier == null)
            {
                return null;
            }

            // The tier name serves both as the localization key and as the fallback text.
            return LocalizationManager.GetString(_history.SitAndGoTier.TierName, _history.SitAndGoTier.TierName, "Title on fast play history cell");
        }
    }
    
    
    public string Rank
    {
        get
        {
            if (_history == null || _history.SitAndGoTier == null)
            {
                return null;
            }

            // For example, rank 3 in an 8-player tier reads "3/8".
            return string.Format("{0}/{1}", _history.Rank, _history.SitAndGoTier.MaxPlayers);
        }
    }
    
    public string Date
    {
        get { return _history != null ? _history.EntryDate.ToString() : null; }
    }
}
