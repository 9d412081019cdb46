/*
 * Binds one tournament entry into a lobby cell. SetData chooses the icon: missing metadata or a
 * missing icon URL gives a static premium or standard icon; otherwise the sprite loads
 * asynchronously and Image is republished. While the object is active in the hierarchy, a
 * coroutine republishes EndTimer every second. The text bindings build the first-entry prize line
 * (at most four commodities), the entry cost (free, one cost, or two costs), and an end countdown.
 * The click handlers pass this tournament to the tournament manager.
 */
using System;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

public class TournamentCellViewModel : ViewModel
{
    private ClientTournamentDto _tournament;
    private Sprite _tournamentIcon;
    private Coroutine _updateTimerRoutine;

    public TournamentCellViewModel()
    {
	}
	
	public override void SetData(object data)
    {
        _tournament = data as ClientTournamentDto;
        
        if (_tournament != null)
        {
            if (_tournament.TournamentMetadata == null
              || _tournament.TournamentMetadata.IconUrl == null)
            {
                var staticImages = CommonServiceFactory.GetService<StaticImages>();
              
                // The premium icon needs both metadata and a Premium type; null metadata falls
                // through to the standard icon.
                if (_tournament.TournamentMetadata != null && _tournament.TournamentMetadata.Type == TournamentType.Premium)
                {
                    _tournamentIcon = staticImages.DefaultPremiumTournamentIconSprite;
                }
                else
                {
                    _tournamentIcon = staticImages.DefaultTournamentIconSprite;
                }
            }
            else
            {
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_tournament.TournamentMetadata.IconUrl, (texture) =>
                    {
                        _tournamentIcon = texture;
                        // The loaded sprite is published under "Image" along with its value.
                        RaisePropertyChanged("Image", _tournamentIcon);
                    });
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.StartOrRestartCoroutine(ref _updateTimerRoutine, RefreshTimerCor());
    }

    public Sprite Image
    {
        get 
        { 
            return _tournamentIcon != null ? _tournamentIcon : null;
        }
    }
	
	public string Name
    {
        get 
        { 
            return _tournament != null && _tournament.TournamentMetadata != null ? _tournament.TournamentMetadata.Name : null;
        }
    }
	
	public string PrizeLine
    {
        get 
        { 
			// The prizes are read from the rewards of the first standings entry; the line is null
			// when that entry has no rewards.
			if (_tournament == null || _tournament.Standings == null || (_tournament.Standings[0].Rewards.NullSafeCount() == 0))
			{
				return null;
			}
			
			List<TournamentCommodity> winCommodities = new List<TournamentCommodity>();
			winCommodities.AddRange(_tournament.Standings[0].Rewards);
			// At most four prizes are listed; with 6 rewards, only the first 4 appear.
			int numShown = Mathf.Min(winCommodities.Count, 4);
            string outStr = LocalizationManager.GetString("WinPrefix", "Win: ", "The prefix before a set of prizes that can be won. Include a space at the end.");             
			
			for (int i = 0; i < numShown; ++i)
			{
				// Commodities whose category contains "vanityd" (in any case) or exactly
				// "VanityFrames" show only their sprite, with no quantity.
				if (!winCommodities[i].CategoryKey.ToLower().Contains("vanityd")
				    && !winCommodities[i].CategoryKey.Contains("VanityFrames"))
				{
					// The quantity is truncated to an int before thousands formatting.
					outStr += ((int) (winCommodities[i].Quantity)).ThousandsFormattedString();
				} 
				outStr += CommodityStringHelper.GetSprite(winCommodities[i].Key);
                // The separator goes between shown items only; 3 items give "Win: A + B + C".
                if (i != numShown - 1)
                {
                    outStr += " + ";
                }
			}
			
			return outStr;
        }
    }

    public string FastPlayButtonEnterText
    {
        get
        {
            return LocalizationManager.GetString("FastPlayButtonText", "Enter", "FastPlayCellButtonText");
        }
    }

    public string ButtonText
    {
        get
        {
            // ButtonText uses the same key and default as FastPlayButtonEnterText.
            return LocalizationManager.GetString("FastPlayButtonText", "Enter", "FastPlayCellButtonText");
        }
    }
	
	public string EndTimer
    {
        get 
        { 
            if (_tournament == null || _tournament.TournamentMetadata == null || (_tournament.TournamentMetadata.End == null))
			{
				return null;
			}
			
			// End was checked for null above, so this takes its value.
			var nextUpdate = _tournament.TournamentMetadata.End ?? new DateTime();
            if (nextUpdate != null &&  nextUpdate <= NetworkService.ApproximateServerTime)
            {
                // At or after the end time, the cell shows the localized PlayNow text instead of a
                // countdown.
                return LocalizationManager.GetString("PlayNow");
            } else {
             TimeSpan timeRemaining = _tournament.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
             // Before the end, the remaining span fills the "Ends in: {0}" template.
             return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), timeRemaining.FriendlyText());
            }
        }
    }

	private IEnumerator RefreshTimerCor()
    {
        // The first update runs immediately, then once per second; the loop ends when the object
        // leaves the active hierarchy.
        while (gameObject.activeInHierarchy)
        {
			RaisePropertyChanged("EndTimer", EndTimer);
 			yield return new WaitForSeconds(1);
        }
    }
	
	public string EntryCost
    {
        get 
        { 
			// Free entry overrides any listed costs.
			if (HasFreeEntry)
			{
				return LocalizationManager.GetString("FastPlayFreeText", "FREE", "Cost text on Fast play cell - FREE");
			}
			
			if (_tournament != null && _tournament.TournamentMetadata != null && _tournament.TournamentMetadata.EntryCost.NullSafeCount() > 1)
			{
				// With two or more costs, only the first two are shown, separated by a space.
				return EntryCostOne + " " + EntryCostTwo;
			}
			
			return EntryCostOne;
        }
    }
	
	public string EntryCostOne
    {
        get 
        { 
            if (_tournament == null || _tournament.TournamentMetadata == null || (_tournament.TournamentMetadata.EntryCost.NullSafeCount() == 0))
			{
				return null;
			}
			
            // Each cost is its quantity followed directly by the commodity's sprite markup, so a
            // quantity of 50 starts with "50".
            return string.Format("{0}{1}", _tournament.TournamentMetadata.EntryCost[0].Quantity, CommodityStringHelper.GetSprite(_tournament.TournamentMetadata.EntryCost[0].Key, null, -5));
        }
    }
	
	public string EntryCostTwo
    {
        get 
        { 			
			// EntryCostTwo is null unless there are at least two costs.
			if (_tournament == null || _tournament.TournamentMetadata == null || (_tournament.TournamentMetadata.EntryCost.NullSafeCount() < 2))
			{
				return null;
			}
			
            return string.Format("{0}{1}", _tournament.TournamentMetadata.EntryCost[1].Quantity, CommodityStringHelper.GetSprite(_tournament.TournamentMetadata.EntryCost[1].Key, null, -5));
        }
    }
	
	public bool HasFreeEntry
	{
		get 
        { 
            // HasFreeEntry is false without player data, and the tournament's own HasFreeEntry is
            // not consulted in that case.
            return _tournament != null && _tournament.PlayerData != null ? _tournament.HasFreeEntry() : false;
        }
	}

    public void ClickOnTournamentCell()
    {
       CommonServiceFactory.GetService<TournamentManager>().EnterTournamentDetails(_tournament);
    }

    public void EnterTournament()
    {
		// The tournament is entered by its metadata Id, with the Tournaments start context.
		CommonServiceFactory.GetService<TournamentManager>().EnterTournament(_tournament.TournamentMetadata.Id, StartContext.Tournaments);
    }
}
