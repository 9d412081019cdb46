/*
 * Promo for the free daily tournament. GetTournament asks the manager for it, refreshes every
 * binding and restarts a one-second timer coroutine. It runs in Start, on every enable and
 * whenever the manager reports a "Tournaments" change. The prize properties read the rewards of
 * the first standing, and TimeRemaining counts down to the tournament end. OnClickPlay pops the
 * top view and enters that tournament.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using System.Linq;
using Dice.Client.Modules.UI;
using RentaFen;

public class EndOfTurnTournamentPrefab : ViewModel
{
    private TournamentManager _tournamentManager;

    private ClientTournamentDto _freeDaily;

    private Coroutine _updateTimerRoutine;

    public EndOfTurnTournamentPrefab()
    {
    }
    
    protected override void Start()
    {
        base.Start();
        _tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
        GetTournament();
        _tournamentManager.OnPropertyChanged += (propertyName) =>
        {
            if (propertyName == "Tournaments")
            {
                GetTournament();
            }
        };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_tournamentManager == null)
        {
            _tournamentManager = CommonServiceFactory.GetService<TournamentManager>();
        }
        GetTournament();
    }

    private void GetTournament()
    {
        if (_tournamentManager != null)
        {
            // The result may be null, and then the time and prize properties fall back to null.
            _freeDaily = _tournamentManager.GetFreeDaily();
            RaisePropertyChanged(null, null);
            this.StartOrRestartCoroutine(ref _updateTimerRoutine, UpdateTimer());
        }
    }

    public bool HasTimer
    {
        get
        {
            return TimeRemaining != null;
        }
    }

    public string TimeRemaining
    {
        get
        {
            string timeRemaining = null;
            if (_freeDaily != null && _freeDaily.TournamentMetadata != null && _freeDaily.TournamentMetadata.End != null)
            {
                TimeSpan timeDifference = _freeDaily.TournamentMetadata.End.Value - NetworkService.ApproximateServerTime;
                // Only a positive remaining time is formatted. An end 90 seconds ahead gives a
                // 90-second span, while an end already past leaves null, so HasTimer turns false
                // once the tournament closes.
                if (timeDifference.TotalSeconds > 0)
                {
                    timeRemaining = LocalizationManager.GetString("EndOfTurnPromoTimer", "~ left", "Timer shown on end of turn promo").LeanFormat(timeDifference.FriendlyText());
                }
            }
            return timeRemaining;
        }
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            RaisePropertyChanged("TimeRemaining", TimeRemaining);
        }
    }

    public string PrizeText
    {
        get
        {
            // Null when there is no tournament, no standings, or no rewards in the first standing.
            if (_freeDaily == null || _freeDaily.Standings.NullSafeCount() == 0 || _freeDaily.Standings[0].Rewards.NullSafeCount() == 0)
            {
                return null;
            }
            // With two or more rewards, PrizeOne and PrizeTwo fill the " + " template, and rewards
            // beyond the second are not shown. With one reward the text is PrizeOne alone.
            if (_freeDaily.Standings[0].Rewards.NullSafeCount() > 1)
            {
                return "~ + ~".LeanFormat(PrizeOne, PrizeTwo);
            }
            return "~".LeanFormat(PrizeOne);
        }
    }

    public string PrizeOne
    {
        get
        {
            if (_freeDaily == null || _freeDaily.Standings.NullSafeCount() == 0 || _freeDaily.Standings[0].Rewards.NullSafeCount() == 0 || _freeDaily.Standings[0].Rewards[0].Key == null || _freeDaily.Standings[0].Rewards[0].CategoryKey == null)
            {
                return null;
            }
            // Category keys that contain "vanityd" after lower-casing, or that contain
            // "VanityFrames" exactly, show only the sprite with no quantity. The lower-casing
            // applies only to the first test.
            if (_freeDaily.Standings[0].Rewards[0].CategoryKey.ToLower().Contains("vanityd") || _freeDaily.Standings[0].Rewards[0].CategoryKey.Contains("VanityFrames"))
            {
                return CommodityStringHelper.GetSprite(_freeDaily.Standings[0].Rewards[0].Key);
            }
            // Otherwise the quantity and the sprite string are joined with no space between them.
            // For example, quantity 3 is followed straight by its sprite.
            return string.Format("{0}{1}", _freeDaily.Standings[0].Rewards[0].Quantity, CommodityStringHelper.GetSprite(_freeDaily.Standings[0].Rewards[0].Key));
        }
    }

    public string PrizeTwo
    {
        get
        {
            // Uses the same rules as PrizeOne for the second reward and needs at least two
            // rewards.
            if (_freeDaily == null || _freeDaily.Standings.NullSafeCount() == 0 || _freeDaily.Standings[0].Rewards.NullSafeCount() < 2)
            {
                return null;
            }
            if (_freeDaily.Standings[0].Rewards[1].CategoryKey.ToLower().Contains("vanityd") || _freeDaily.Standings[0].Rewards[1].CategoryKey.Contains("VanityFrames"))
            {
                return CommodityStringHelper.GetSprite(_freeDaily.Standings[0].Rewards[1].Key);
            }
            return string.Format("{0}{1}", _freeDaily.Standings[0].Rewards[1].Quantity, CommodityStringHelper.GetSprite(_freeDaily.Standings[0].Rewards[1].Key));
        }
    }

    public void OnClickPlay()
    {
        if (_tournamentManager != null && _freeDaily != null)
        {
            // Pops the current view before entering the tournament.
            CommonServiceFactory.GetService<RootViewStack>().Pop();
            _tournamentManager.EnterTournament(_freeDaily.TournamentMetadata.Id, StartContext.EndOfTurnPromo);
        }
    }
}
