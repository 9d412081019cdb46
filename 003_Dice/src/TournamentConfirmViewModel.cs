/*
 * Confirmation dialog shown before entering a tournament, listing the buy-in and the grand prize.
 * ShowConfirmDialog fetches the instance registered in OnLoaded, stores the callbacks and the
 * tournament, and pushes it on the root view stack. If no instance is registered, it does nothing
 * and the callbacks never run. OK and Cancel pop the dialog before running their callback.
 */
using System;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

/* Example of how this page appears, and what the data sources are 
 * GRAND PRIZE: 150 Rerolls <- Standings(1)(first element in array).Rewards[0]
 * Tournament Buy-In: 50 Rerolls <- Tournamentmetadata.entryfee
 */
public class TournamentConfirmViewModel : ViewModel
{
  private ClientTournamentDto _tournament;
  
  private void OnLoaded()
	{
	  CommonServiceFactory.Register(this);
	  CommonServiceFactory.GetService<Views>().TournamentConfirmDialog = this;
	}

	public static void ShowConfirmDialog(ClientTournamentDto tournamentData, Action OnOkCallback, Action OnCancelCallback = null)
	{
	  var alertMessage = CommonServiceFactory.GetService<TournamentConfirmViewModel>();
		if (alertMessage != null)
		{
			alertMessage.OnOkCallback = OnOkCallback;
			alertMessage.OnCancelCallback = OnCancelCallback;
	    alertMessage.TournamentData =  tournamentData;
	    CommonServiceFactory.GetService<RootViewStack>().Push(alertMessage,true,true);
		}
		
	}

	public ClientTournamentDto TournamentData
	{
	  get { return _tournament; }
	  set
	  {
	    // Raises a change with no property name after storing the tournament, so the buy-in and
	    // prize texts are re-read.
	    _tournament = value;
      RaisePropertyChanged(null,null);
	  }
	}
	  

  public Action OnOkCallback { get; set; }
  public Action OnCancelCallback { get; set; }

  /// <summary>
  /// The dialog is popped before the callback runs; a null callback is skipped.
  /// </summary>
  public void OnOK()
  {
    CommonServiceFactory.GetService<RootViewStack>().Pop();  
    if (OnOkCallback != null)
    {
      OnOkCallback();
    }
  }
  
  public void OnCancel()
  {
    CommonServiceFactory.GetService<RootViewStack>().Pop();
    if (OnCancelCallback != null)
    {
      OnCancelCallback();
    }

  }
  
  
  /// <summary>
  /// Uses only the first EntryCost entry: its quantity cast to int, with the key's sprite text as
  /// the second argument.
  /// </summary>
  public string TournamentBuyIn
  {
    get
    {
      if (_tournament == null || _tournament.TournamentMetadata == null)
      {
        return null;
      }
      return string.Format(LocalizationManager.GetString("TournamentConfirmationBuyIn", "Tournament buy-in: {0} {1}", "Cost shown on tournament confirmation dialog pop-up"),
                           (int) _tournament.TournamentMetadata.EntryCost[0].Quantity, _tournament.TournamentMetadata.EntryCost[0].Key.GetSprite());  
      
    }
  }
  
  
  /// <summary>
  /// Takes the first reward of the first standing as the grand prize, matching the example at the
  /// top.
  /// </summary>
  public string GrandPrize
  {
    get
    {
      if (_tournament == null || _tournament.Standings == null)
      {
        return null;
      }
      return string.Format(LocalizationManager.GetString("TournamentConfirmationPrize", "Grand Prize: {0} {1}", "Prize shown on tournament confirmation dialog pop-up"),
                           (int)_tournament.Standings[0].Rewards[0].Quantity, _tournament.Standings[0].Rewards[0].Key.GetSprite());
    } 
  }
}
