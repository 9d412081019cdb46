/*
 * Backs one list cell for a regular tournament the player has entered and that is still running.
 * SetData stores the tournament dto, picks or loads the icon, and computes the next standing to
 * aim for. While enabled, a coroutine raises EndTimer once a second, so the countdown text is
 * rebuilt from approximate server time. Subtitle turns the next standing into a points-needed
 * message, or into a leading message when no higher standing remains.
 */
using TorneVik.Common;
using UnityEngine;
using System.Collections;
using Dice.Client.Modules.Localization;
using System;
using TorneVik.Client.Services;
using RentaFen;
using Dice.Client;

/// <summary>
/// Pending tournament cell.
/// </summary>
public class SeasonsTournamentPendingTournamentCellViewModel : ViewModel 
{
	#region Private Members
	
	/// <summary>
	/// Model for this tournament cell
	/// </summary>
	private ClientTournamentDto _tournament = null;
	
	/// <summary>
	/// The icon sprite
	/// </summary>
	private Sprite _tournamentIcon;
	
	/// <summary>
	/// Next standing to show in the cell subtitle
	/// </summary>
	private TournamentRankStanding _nextStanding;

	/// <summary>
	/// Coroutine to keep timer updated
	/// </summary>
	private Coroutine _updateTimerRoutine;

	#endregion // Private Members
	
	#region ViewModel Implementation
	
	/// <summary>
	/// The async icon callback raises "Image", the property that exposes the icon.
	/// </summary>
	public override void SetData(object data)
	{
		_tournament = data as ClientTournamentDto;
		
		if (_tournament == null)
			return;
		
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
				RaisePropertyChanged("Image", _tournamentIcon);
			});
		}
		// Runs after the icon choice and only for valid data; Subtitle depends on its result.
		CalcNextStanding();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		// StartOrRestartCoroutine keeps the routine in the field, so a repeated enable does not
		// start a second timer.
		this.StartOrRestartCoroutine (ref _updateTimerRoutine, RefreshTimerCor() );
	}
	
	/// <summary>
	/// Ends by itself once the object leaves the active hierarchy; the next OnEnable starts it
	/// again.
	/// </summary>
	private IEnumerator RefreshTimerCor()
	{
		while(gameObject.activeInHierarchy)
		{
			RaisePropertyChanged("EndTimer", this.EndTimer);
			
			yield return new WaitForSeconds(1f);
		}
	}
	#endregion // ViewModel Implementation

	#region Properties
	
	public Sprite Image		{ get { return _tournamentIcon != null ? _tournamentIcon : null; } }
	
	public string Name
	{
		get { return (_tournament !=null && _tournament.TournamentMetadata != null)? _tournament.TournamentMetadata.Name : null; }
	}
	
	public string EndTimer
	{
		get
		{
			// Returns null when there is no end time; once the end is at or before server time, it
			// shows the localized "PlayNow" text instead of a countdown.
			if (_tournament != null && _tournament.TournamentMetadata != null && _tournament.TournamentMetadata.End.HasValue)
			{
			    if (_tournament.TournamentMetadata.End > NetworkService.ApproximateServerTime)
			    {
					TimeSpan timeRemaining = _tournament.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
					return LocalizationManager.GetString ("PendingCellEndTimer", "Ends in: ~", "Timer shown on pending cell").LeanFormat(timeRemaining.FriendlyText());
				}
				else
				{
					return LocalizationManager.GetString("PlayNow", null, null);
				}
			}
			return null;
		}
	}
	
	public string Subtitle
	{
		get 
		{ 
			if(_nextStanding == null)
			{
				return LocalizationManager.GetString("YouAreWinning","You're winning!\nStay in the lead!", "The player has the best score in the tournament.  Encourage them to enter again to stay in the lead.");
			}
			
			// A percentage standing gets "%" after its threshold, for example "Top 10%".
			string value = _nextStanding.RankMethod == LeaderboardRankMethod.Percentage ? "%" : "";
			
			string nextStandingPercent = LocalizationManager.GetString("TopStandingPercentage","Top {0}{1}", "Displayed on the pending tournament cell in the tournament lobby when rank threshold is percentage");
			nextStandingPercent = string.Format(nextStandingPercent, _nextStanding.RankThreshold, value);
			
			int nextStandingScore = (int)_nextStanding.RankScore;
			// Example: a next standing at 500 and a high score of 350 give 150 points to go. A
			// missing high score counts as 0.
			int scoreToNextStanding = nextStandingScore - (int)_tournament.PlayerData.HighScore.GetValueOrDefault();

			// A relative threshold of 1 is shown as the first-place string rather than "Top 1".
			if(_nextStanding.RankThreshold == 1 && _nextStanding.RankMethod == LeaderboardRankMethod.Relative)
				nextStandingPercent = LocalizationManager.GetString("1stPlace");

			return string.Format(LocalizationManager.GetString("TournamentLobbyPendingSubtitle"), scoreToNextStanding, nextStandingPercent);
			
		}
	}
	
	#endregion // Properties

	#region Public Methods
	
	public void TournamentStandings() 
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterTournamentDetails( _tournament );
	}
	
	#endregion // Public Methods
	
	#region Private Methods
	/// <summary>
	/// Walks the standings in order and keeps the last one seen before the first whose score the
	/// player's high score meets. Example: scores 500, 300, 100 with a high score of 350 stop at
	/// 300, leaving 500. Meeting the first standing leaves null, which triggers the winning
	/// message. With no high score the loop never stops early, so the last standing is kept. With
	/// null standings the previous value is left unchanged.
	/// </summary>
	private void CalcNextStanding()
	{
		if (_tournament != null
		&&	_tournament.Standings != null )
		{
			_nextStanding = null;
			foreach (TournamentRankStanding rank in _tournament.Standings)
			{
				ActiveTournamentV4PlayerModel player = _tournament.PlayerData;
				if (player.HighScore != null && player.HighScore >= rank.RankScore)
					break;
				_nextStanding = rank;
			}
		}
	}
	#endregion // Private Methods
	
	#region Called from Editor

	/// <summary>
	/// Same action as TournamentStandings; it passes the cell's own dto to the details screen.
	/// </summary>
	public void ClickOnTournamentCell()
	{
		CommonServiceFactory.GetService<TournamentManager>().EnterTournamentDetails ( _tournament );
	}
	#endregion // Called from Editor

}
