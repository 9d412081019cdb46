/*
 * Binds one entered tournament to a cell. SetData stores the tournament DTO and picks an icon, and
 * Update raises the results countdown again every frame. Standing describes the points still
 * needed to reach the next prize tier. The icon is either a built-in default chosen by tournament
 * type or a sprite loaded asynchronously from the icon URL. EnterTournament re-enters the
 * tournament by id through the tournament manager.
 */
using UnityEngine;
using Dice.Client;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

public class EnteredTournamentCellViewModel : ViewModel
{
	private ClientTournamentDto _tournament;
	
	private Sprite _tournamentIcon;
	
	public override void SetData(object data)
	{
		_tournament = data as ClientTournamentDto;
		
		if(_tournament == null)
		{
			CommonServiceFactory.GetService<TournamentManager>().GetDto(_tournament.TournamentMetadata.Id, (dto) =>
			{
	        	_tournament = dto;
	        	SetImages();
				RaisePropertyChanged();
			});
		}
		
		SetImages();
	}
	
	public void SetImages()
	{
		if(_tournament.TournamentMetadata == null || _tournament.TournamentMetadata.IconUrl == null)
		{
			var icons = CommonServiceFactory.GetService<StaticImages>();
			
			// Without an icon URL, premium tournaments get the premium default sprite and every
			// other type gets the standard one.
			if(_tournament.TournamentMetadata.Type == TournamentType.Premium)
			{
				_tournamentIcon = icons.DefaultPremiumTournamentIconSprite;
			}
			else
			{
				_tournamentIcon = icons.DefaultTournamentIconSprite;	
			}
				
		}
		else
		{
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_tournament.TournamentMetadata.IconUrl, (texture) =>
			{
				// This callback only stores the sprite and raises nothing itself, so a sprite that
				// arrives after the Image change raised below shows up on a later read of Image.
				_tournamentIcon = texture;
			});
		}
		
		RaisePropertyChanged("Image", Image);
	}	
	
	void Update()
	{
		RaisePropertyChanged("TimeRemaining", TimeRemaining);
	}
	
	public Sprite Image
	{
		get
		{
			return (_tournamentIcon != null)?_tournamentIcon:null;
		}
	}
	
	
	public string Title
	{
		get
		{
			return (_tournament!= null && _tournament.TournamentMetadata != null)? _tournament.TournamentMetadata.Name : null;
		}
	}
	
	public string Standing
	{
		get
		{
			if(_tournament == null || _tournament.Standings == null)
				return null;

			// Standings are checked from index 2 up to index 0, so the player is told about the
			// nearest tier above their high score. For example, a high score of 400 with rank
			// scores of 1000, 700 and 500 at indexes 0, 1 and 2 gives "100 More Points for
			// Honorable Mention". A null high score fails every comparison and falls through to
			// the winning text.
			if(_tournament.PlayerData.HighScore < _tournament.Standings[2].RankScore)
			{
				long pointsNeeded = (long)(_tournament.PlayerData.HighScore.GetValueOrDefault());
				pointsNeeded = _tournament.Standings[2].RankScore - pointsNeeded;
				return string.Format(LocalizationManager.GetString("EnteredTournamentStandingHonorable", "{0} More Points \n for Honorable Mention", "Shown on entered tournament cell"), pointsNeeded);
			}
			else if(_tournament.PlayerData.HighScore < _tournament.Standings[1].RankScore)
			{
				long pointsNeeded = (long)(_tournament.PlayerData.HighScore.GetValueOrDefault());
				pointsNeeded = _tournament.Standings[1].RankScore - pointsNeeded;
				return string.Format(LocalizationManager.GetString("EnteredTournamentStandingHonorable", "{0} More Points \n for Honorable Mention", "Shown on entered tournament cell"), pointsNeeded);
			}
			else if(_tournament.PlayerData.HighScore < _tournament.Standings[0].RankScore)
			{
				long pointsNeeded = (long)(_tournament.PlayerData.HighScore.GetValueOrDefault());
				pointsNeeded = _tournament.Standings[0].RankScore - pointsNeeded;
				return string.Format(LocalizationManager.GetString("EnteredTournamentStandingGrandPrize", "{0} More Points \n for Grand Prize", "Shown on entered tournament cell"), pointsNeeded);
			}

			// Reached when the high score meets or beats the rank score at index 0.
			return LocalizationManager.GetString("EnteredTournamentStandingsWinning", "You're winning!", "Shown on entered tournament cell");
		}
	}	
	
	public string TimeRemaining
	{
		get
		{
			if(_tournament == null || _tournament.TournamentMetadata == null || _tournament.TournamentMetadata.End == null)
				return null;
			
			// Counts down to the tournament end on the approximate server clock.
			var timeRemaining =  _tournament.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
			return string.Format(LocalizationManager.GetString("ResultsEndTimer", "Results in: {0}", "Timer shown on entered tournament cell"), timeRemaining.FriendlyText());
		}
	}
	
	public void EnterTournament()
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterTournament(_tournament.TournamentMetadata.Id, StartContext.EnteredTournamentCell);
	}
	
}
