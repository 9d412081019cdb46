/*
 * Backs the end-of-game overlay for a Dice Master game. Each getter reads the tower from the
 * parent view model's GameboardTower value and builds button labels, the reward summary, or a
 * countdown that a coroutine started in OnEnable re-raises every second. The fresh-start, reset
 * and rewind actions send requests through TowersManager, with IsMakingRequest set to true before
 * each request and false in its callback. A successful fresh start transitions out and updates the
 * shared DMSTowerViewModel. A successful reset transitions out and pops the root view stack once
 * HandleSegueComplete runs.
 */
using System;
using System.Collections;
using Dice.Client.DiceMasters;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using RewardModel = TorneVik.Common.RewardModel;

namespace Dice.Client
{
    public class DMSGameConsequenceViewModel : GameConsequenceViewModel
    {
        /// <summary>
        /// Fetched from the parent on every access. Returns null when the parent has no
        /// GameboardTower value.
        /// </summary>
        private TowerInfoModel Tower
        {
            get
            {
                return GetParentViewModelValue<TowerInfoModel>("GameboardTower", null);
            }
        }

        public string FreshStartActionText
        {
            get
            {
                TowerInfoModel towerInfo = Tower;
                // The free label is used when there is no resurrection option, when the cost is 0,
                // or when the cost key is empty. Otherwise {0:n0} groups digits by culture, so
                // 1500 prints as "1,500" in en-US, followed by the colored commodity sprite.
                if (towerInfo.Status.ResurrectionOption == null || towerInfo.Status.ResurrectionOption.Cost == 0 || string.IsNullOrEmpty(towerInfo.Status.ResurrectionOption.CostKey))
                {
                    return LocalizationManager.GetString("DMSFreshStartActionTextFree", "Save Progress for Free", "Shown as the label on a button to save progress after losing a DMS game, when there is no cost to save");
                }
                else
                {
                    return string.Format(LocalizationManager.GetString("DMSFreshStartActionTextForCost", "Save Progress {0:n0} {1}", "Shown as the label on a button to save progress after losing a DMS game, including the cost required to save"),
                                         towerInfo.Status.ResurrectionOption.Cost,
                                         CommodityStringHelper.GetColoredSprite(towerInfo.Status.ResurrectionOption.CostKey, Color.white));
                }
            }
        }

        public string RewardText
        {
            get
            {
				string rewardText = string.Empty;
                TowerInfoModel towerInfo = Tower;
	            if (towerInfo != null && towerInfo.Tower != null && towerInfo.Tower.Tiers != null)
	            {
	                // The indices are the ones the game started at, so the rewards are those of
	                // the master just played. Both indices default to 0 when the parent lacks
	                // them.
	                int tierIndex = GetParentViewModelValue<int>("CurrentGameInitialMasterTierIndex", 0);
	                int defeatedIndex = GetParentViewModelValue<int>("CurrentGameInitialMasterIndex", 0);
	                RewardModel[] rewards = towerInfo.Tower.Tiers[tierIndex].MasterChallenges[defeatedIndex].Rewards;
	                if (rewards != null)
	                {
	                    for (int i = 0; i < rewards.Length; ++i)
	                    {
	                        // Entries are joined with " + ", giving text such as "100 A + 5 B".
	                        // When there are no rewards, the result is an empty string.
	                        if (rewardText.Length > 0)
	                        {
	                            rewardText += " + ";
	                        }
	                        rewardText += string.Format("{0:n0} {1}", rewards[i].Quantity, CommodityStringHelper.GetColoredSprite(rewards[i].CommodityKey, Color.white));
	                    }
	                }
				}
                return rewardText;
            }
        }

        public int ScratchersRewardAmount
        {
            get{
                // Reads _game, which OnEnable fills from the parent's Game value.
                return _game.ComputeScratchersRewardAmount();
            }
        }

        public string WonText
        {
            get
            {
				// RewardText is rebuilt here, and its emptiness selects which header is shown.
				return !string.IsNullOrEmpty(RewardText) ? LocalizationManager.GetString("DMSWonHeaderTextForReward",
                                 "You advanced to the next\nDice Master and won:",
                                 "Shown on the overlay when a player has won a game against a Dice Master and there are prizes to be awarded.") : LocalizationManager.GetString("DMSWonHeaderTextNoReward",
                                 "You advanced to the next\nDice Master",
                                 "Shown on the overlay when a player has won a game against a Dice Master and there are no prizes available.");
            }
        }

        public string LowerText
        {
            get
            {
                TowerInfoModel towerInfo = Tower;
                // With no tower or no entry end time, nothing is shown.
                if (towerInfo == null || towerInfo.Status.EntryEndTime == null)
                {
                    return string.Empty;
                }           
                if (towerInfo.Status.EntryStartTime != null)
                {
                    // When the next entry is in the future, the hours until it decide the wording.
                    // Under 24 hours shows a short time, under 48 shows "tomorrow", and anything
                    // later shows the full date and time. Example: 30 hours ahead gives the
                    // "tomorrow" message. A negative difference measured against the approximate
                    // server time returns empty.
                    if (towerInfo.Status.EntryStartTime.Value.IsFuture())
                    {
                        TimeSpan diff = towerInfo.Status.EntryStartTime.Value - NetworkService.ApproximateServerTime;
                        if (diff.TotalSeconds < 0)
                        {
                            return string.Empty;
                        }
                        if (diff.TotalHours < 24)
                        {
                            return string.Format(LocalizationManager.GetString("DmsComeBackToday", 
                                "Come back at {0:t} to face your next challenge!",
                                "Shown after a DMS game has been completed to show when the next match can begin when the time is within the next day"),
                                towerInfo.Status.EntryStartTime.Value.ToLocalTime());
                        }
                        if (diff.TotalHours < 48)
                        {
                            return string.Format(LocalizationManager.GetString("DmsComeBackTomorrow", 
                                "Come back tomorrow at {0:t} to face your next challenge!",
                                "Shown after a DMS game has been completed to show when the next match can begin when the time is tomorrow"),
                                towerInfo.Status.EntryStartTime.Value.ToLocalTime());
                        }
                        return string.Format(LocalizationManager.GetString("DmsComeBack",
                                "Come back at {0:f} to face your next challenge!",
                                "Shown after a DMS game has been completed to show when the next match can begin when the time is after tomorrow"),
                                towerInfo.Status.EntryStartTime.Value.ToLocalTime());
                    }
                }
                {
                    // If the start time has passed or is missing, the text counts down to the
                    // entry end time instead. Once that time has passed, it returns empty.
                    if (towerInfo.Status.EntryEndTime != null)
                    {
                        TimeSpan diff = towerInfo.Status.EntryEndTime.Value - NetworkService.ApproximateServerTime;
                        if (diff.TotalSeconds < 0)
                        {
                            return string.Empty;
                        }
                        return string.Format(LocalizationManager.GetString("DmsTimespanChallengeEnds",
                            "{0} until the challenge ends!",
                            "Shown after the time remaining in a DMS challenge on the end game overlay"),
                            TimeSpanExtensions.FriendlyText(diff));
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Handle of the once-per-second refresh loop. It is passed by ref to
        /// StartOrRestartCoroutine on each OnEnable.
        /// </summary>
        private Coroutine _timedValuesRoutine;

        public DMSGameConsequenceViewModel()
        {

        }

        protected override void OnEnable()
        {
            // _game is read before base.OnEnable runs. It is checked for null before
            // ScratchersRewardAmount is read, because that getter dereferences _game.
            _game = GetParentViewModelValue<Game>("Game");
            base.OnEnable();
            this.StartOrRestartCoroutine(ref _timedValuesRoutine, UpdateTimedValues());
            if (_game != null && ScratchersRewardAmount > 0)
            {
                CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();
            }
        }
		
        /// <summary>
        /// Loops until stopped. Only LowerText is raised each second, so the countdown ticks while
        /// the other values stay as they are.
        /// </summary>
        private IEnumerator UpdateTimedValues()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                RaisePropertyChanged("LowerText", LowerText);
            }
        }
        
        private bool _isMakingRequest;
        public bool IsMakingRequest
        {
            get { return _isMakingRequest; }
            set {
                _isMakingRequest = value;
                RaisePropertyChanged("IsMakingRequest", IsMakingRequest);
            }    
        }

        public bool CanResurrect
        {
            get
            {
                TowerInfoModel i = Tower;
                return i != null && i.Status.ResurrectionOption != null;
            }
        }
        
        /// <summary>
        /// The result is a nullable bool, and only a true value proceeds. The shared
        /// DMSTowerViewModel is updated only when it is showing a tower with the same Id. A
        /// different instance is swapped in, and the same instance is refreshed.
        /// </summary>
        public void RequestDmsFreshStart()
        {
            TowerInfoModel tower = Tower;
            IsMakingRequest = true;
            CommonServiceFactory.GetService<TowersManager>().RequestResurrectDMSGame(tower, TowersManager.ResurrectionCostType.Paid, (success) =>
            {
                IsMakingRequest = false;
                if (success.HasValue && success.Value)
                {
                    TransitionOut();
                    DMSTowerViewModel dmsTowerVM = CommonServiceFactory.GetService<DMSTowerViewModel>();
                    if (dmsTowerVM.Tower != null && dmsTowerVM.Tower.Tower.Id == tower.Tower.Id)
                    {
                        if (dmsTowerVM.Tower != tower)
                        {
                            CommonServiceFactory.GetService<DMSTowerViewModel>().Tower = tower;
                        }
                        else
                        {
                            CommonServiceFactory.GetService<DMSTowerViewModel>().Refresh();
                        }
                    }
                }
                
            });
        }
        /// <summary>
        /// Set by a successful reset and read after the outgoing transition, so the view stack is
        /// popped only once the segue has finished.
        /// </summary>
        private bool _popAfterSegue;

        public void ResetDmsGame()
        {
            TowerInfoModel tower = Tower;
            IsMakingRequest = true;
            CommonServiceFactory.GetService<TowersManager>().RequestResetDMSGame(tower, false, (success) =>
            {
                IsMakingRequest = false;
                
                if (success)
                {
                    _popAfterSegue = true;
                    TransitionOut();
                }
            });
        }
        
        /// <summary>
        /// The IsMakingRequest guard keeps repeated taps from sending overlapping rewind requests.
        /// The returned game is not used here.
        /// </summary>
        public void RequestRewindDMSGame()
        {
            if (!IsMakingRequest)
            {
                TowerInfoModel tower = Tower;
                IsMakingRequest = true;
                CommonServiceFactory.GetService<TowersManager>().RequestRewindDMSGame(tower, CommonServiceFactory.GetService<DMSGameBoardViewModel>().DMSGameModel,
                    (success, game) =>
                    {
                        IsMakingRequest = false;
                    });
            }
        }

        public override void HandleSegueComplete()
        {
            base.HandleSegueComplete();
            // The flag is cleared before Pop so that a later segue does not pop the stack again.
            if (_popAfterSegue)
            {
                _popAfterSegue = false;
                CommonServiceFactory.GetService<RootViewStack>().Pop();
            }
        }
    }
}
