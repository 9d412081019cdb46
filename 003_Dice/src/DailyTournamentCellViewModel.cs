/*
 * Backs the main-menu cell for the free daily tournament: it shows the tournament's name and time
 * left, and enters it on request. From the second OnEnable onward, it fetches the
 * TournamentManager service, reads the free daily and subscribes to the manager's property
 * changes. A "Tournaments" change rereads the daily and refreshes all bindings.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;

public class DailyTournamentCellViewModel : ViewModel
{
    private TournamentManager _tournamentManager;
    private ClientTournamentDto _freeDaily;
    /// <summary>
    /// False until the first OnEnable. That enable only sets the flag, so data is fetched from the
    /// second enable onward.
    /// </summary>
    private bool _hasActivated;

    public string TimeRemaining
    {
        get
        {
            if (this._freeDaily == null)
                return null;
            DateTime? end = this._freeDaily.TournamentMetadata.End;
            if (!end.HasValue)
                return null;
            TimeSpan timeSpan = this._freeDaily.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
            // Hours is the hours part of the span. With 2h30m left it is 2, which gives the
            // hour-count text; 45 minutes, or an end already passed, gives 0 or less and the short
            // text.
            if (timeSpan.Hours >= 1)
                return LocalizationManager.GetString("DailyDiceCellTimer", "~ hours left to enter for free!", "Timer shown on daily dice main menu cell").LeanFormat(timeSpan.Hours);
            return LocalizationManager.GetString("DailyDiceCellTimerShort", "Less than an hour to enter for free!", "Timer shown on daily dice main menu cell has less than an hour left");
        }
    }

    public string Name
    {
        get
        {
            if (this._freeDaily == null || this._freeDaily.TournamentMetadata == null)
                return null;
            return this._freeDaily.TournamentMetadata.Name;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!this._hasActivated)
        {
            this._hasActivated = true;
        }
        else
        {
            this._tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
            this._freeDaily = this._tournamentManager.GetFreeDaily();
            // Bindings refresh here only when a daily exists, while the handler below refreshes on
            // every Tournaments change, even when the daily becomes null.
            if (this._freeDaily != null)
                this.RaisePropertyChanged(null, null);
            this._tournamentManager.OnPropertyChanged += propertyName =>
           {
               if (!(propertyName == "Tournaments"))
                   return;
               this._freeDaily = this._tournamentManager.GetFreeDaily();
               this.RaisePropertyChanged(null, null);
           };
        }
    }

    public void EnterDailyDiceTournament()
    {
        // Does nothing until a later OnEnable has set the manager. A daily that was missing at
        // enable is looked up again here.
        if (!(this._tournamentManager != null))
            return;
        if (this._freeDaily == null)
            this._freeDaily = this._tournamentManager.GetFreeDaily();
        if (this._freeDaily == null)
            return;
        this._tournamentManager.EnterTournament(this._freeDaily.TournamentMetadata.Id, StartContext.DailyTournamentCell);
    }
}
