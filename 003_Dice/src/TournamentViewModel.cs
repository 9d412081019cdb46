/*
 * Drives the detail view for the tournament the manager currently marks as current. OnEnable takes
 * a snapshot of that tournament and starts a coroutine that re-raises the countdown every second,
 * and the getters format the snapshot's metadata and player data for display. The enter and
 * leaderboard actions pass the snapshot back to the manager, and they log a warning instead of
 * acting when the manager or tournament is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using Dice.Client;

public class TournamentViewModel : ViewModel
{
	private ClientTournamentDto _tournament;
    private string _enterTournamentText;
    private TournamentManager _tm;
    
    public TournamentViewModel()
    {
	} 

    protected override void OnEnable()
    {
        base.OnEnable();
        _tm = CommonServiceFactory.GetService<TournamentManager>();
        if (_tm != null)
        { 
			// The tournament is read only on enable, so a change to CurrentTournament shows up the
			// next time the view is enabled.
			_tournament = _tm.CurrentTournament;
            RaisePropertyChanged(null, null);
        }  
        StartCoroutine(UpdateTimedValues());
    }

    private void OnLoaded()
    {
        // Registers this instance with the service factory and also stores it on the Views
        // service, so other code can reach the view through either path.
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().TournamentView = this;
    }

    private IEnumerator UpdateTimedValues()
    {
		// Waits first and then raises, so the countdown's first refresh comes one second after
		// enable. The loop has no exit of its own and runs until Unity stops the coroutine.
		while(true)
		{
			yield return new WaitForSeconds(1);
			RaisePropertyChanged("CountdownText", CountdownText);
		}
    }
    
    public void EnterLeaderboards()
    {
		if (_tm != null && _tournament != null)
		{ 
			_tm.EnterLeaderboards(_tournament);
		}
		else
		{
			Debug.LogWarning("Ignoring attempt to enter leaderboards because required state is null");
		}
    }

    public void IssueChallenge()
    {
        // Issuing a challenge is treated the same as entering the tournament.
        EnterTournament();
    }
    
    public void EnterTournament()
    {
		if (_tm != null && _tournament != null)
		{ 
			_tm.EnterTournament(_tournament.TournamentMetadata.Id, StartContext.MainView);
		}
		else
		{
			Debug.LogWarning("Ignoring attempt to enter tournament because required state is null");
		}
    }

	private bool IsEnterable
	{
		get
		{
			// Requires a LastEntry and a server time strictly between Start and LastEntry. For
			// example, with Start at 10:00 and LastEntry at 12:00, 11:00 is enterable, but 10:00
			// and 12:00 are not. The getter does not check _tournament for null, so callers must
			// check it first.
			DateTime? lastEntryTime = _tournament.TournamentMetadata.LastEntry;
			return lastEntryTime.HasValue && NetworkService.ApproximateServerTime < lastEntryTime.Value &&
			       NetworkService.ApproximateServerTime > _tournament.TournamentMetadata.Start;
		}
	}
	
	public bool IsPremium
	{
		get
		{
			return _tournament != null ? _tournament.TournamentMetadata.Type == TournamentType.Premium : false;
		}
	}

    public string CountdownText
    {
        get
        {
			if(_tournament != null && _tournament.TournamentMetadata != null && _tournament.TournamentMetadata.End != null )
			{
				// A tournament that has an End but is outside its entry window shows the "No
				// Current Tournament" text instead of a countdown.
				if(IsEnterable)
				{
					var ts = (TimeSpan)(_tournament.TournamentMetadata.End - NetworkService.ApproximateServerTime);
					return ts.FriendlyText();  
				}
				return LocalizationManager.GetString("NoTournament", "No Current Tournament", "Shown in tournament view when no time to display."); 
			}
			return null;
        }
    }

    public string TournamentName
    {
        get
        { 
            if (_tournament != null && _tournament.TournamentMetadata != null && _tournament.TournamentMetadata.Name != null )
            {
                return _tournament.TournamentMetadata.Name;
            }
            return LocalizationManager.GetString("NoCurrentTournament", "No Current Tournament", "Displayed in place of tournament name when there is no tournament.");
        } 
    }
    
    public string PlayerScore
    {
        get
        {
            if (_tournament != null && _tournament.PlayerData != null)
            {
                return string.Format( 
						LocalizationManager.GetString("MyTournamentScore", "My Score: <color=yellow>{0}</color>", "Formated score string showing current score in the tournament."),
						_tournament.PlayerData.HighScore > 0 ? _tournament.PlayerData.HighScore : 0);
            }
            return LocalizationManager.GetString("TournamentNotEntered", "Tournament not Entered", "Displayed in place of score when there is no tournament.");
        }
    }

    public string EnterTournamentText
    {
        get
        {
            if (_tournament == null || _tournament.TournamentMetadata == null)
            {
                return null;
            }
            // A price is shown only when the tournament has an entry cost and the player has no
            // free entry. Only the first cost entry is formatted, as its quantity followed by its
            // commodity sprite.
            if (!_tournament.TournamentMetadata.EntryCost.IsNullOrEmpty() && !_tournament.HasFreeEntry())
            { 
                return string.Format( 
						LocalizationManager.GetString("EnterCostText", "Enter {0}{1}", "Display cost to enter tournament early."),
						_tournament.TournamentMetadata.EntryCost[0].Quantity, 
						CommodityStringHelper.GetSprite(_tournament.TournamentMetadata.EntryCost[0].Key));
			}
			return LocalizationManager.GetString("EnterFreeText", "Enter FREE!", "Enter free String to be used in tournament view when you have a free entrance.");
		}
    }
    
    public IEnumerable<TournamentRankStanding> TournamentCells
    {
        get
        {
			yield break;
         }
    }
}
