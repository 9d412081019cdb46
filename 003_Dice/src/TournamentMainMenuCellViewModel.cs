/*
 * Presents one tournament as a main-menu cell. SetData stores the tournament object, and each
 * getter derives its text from that tournament's metadata. Each getter returns an empty string
 * until data has been set.
 */
using RentaFen;
using UnityEngine;
using System;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;
using Dice.Client;

public class TournamentMainMenuCellViewModel : ViewModel
{
	private ClientTournamentDto _tournament;
	private Sprite _tournamentAvatar;
	private Sprite _sideImage;
	
	public TournamentMainMenuCellViewModel ()
	{
	}

	public override void SetData(object data)
	{
		// The data object is cast directly, so passing anything other than a ClientTournamentDto
		// throws an InvalidCastException.
		_tournament = (ClientTournamentDto) data;
	}

	public string TournamentName
	{
		get{ 
			if(_tournament != null )
			{
				return _tournament.TournamentMetadata.Name;
			}
			return string.Empty;
		}
	}

	public string SubText
	{
		get {
			if(_tournament != null)
			{
				return _tournament.TournamentMetadata.Description;
			}
			return string.Empty;
		}
	}

	public string TimeRemaining
	{
		get{ 
			if (_tournament != null && _tournament.TournamentMetadata != null && _tournament.TournamentMetadata.End != null ) 
			{
				// Subtracting from a nullable End gives a nullable TimeSpan. The cast cannot fail
				// because End was checked for null just above.
				var ts = (TimeSpan)(_tournament.TournamentMetadata.End - NetworkService.ApproximateServerTime);
				return string.Format(LocalizationManager.GetString("TournamentEndsIn", "Ends In: {0}", "Shown on tournament main menu cells."), ts.FriendlyText()); 
			} 
			return string.Empty;
		}
	}

	public Sprite TournamentAvatar
	{
		get{ return _tournamentAvatar; }
	}
	
	public Sprite SideImage
	{
		get{ return _sideImage; }
	}

	public void OpenTournament()
	{
	}
}
