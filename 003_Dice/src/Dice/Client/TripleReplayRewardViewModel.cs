/*
 * Shows a one-time popup telling the player about the reward earned by using a triple replay. When
 * a TripleReplayUsedEvent arrives and the popup has not been shown before, it refreshes the event
 * rewards and picks the first unclaimed triple-replay reward. It then starts a delayed coroutine
 * that pushes this view over the game board. A PlayerPrefs flag, written only after a successful
 * push, stops it from appearing again. Segue callbacks drive TransitionComplete, and Dismiss pops
 * the view.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Economy;

namespace Dice.Client
{
    public class TripleReplayRewardViewModel : ViewModel
    {
        [Tooltip("When a triple replay is used and has a reward, how many seconds after the triple replay is used should pass before the popup appears?")]
        [SerializeField]
        float _showDelaySeconds = 0f;
        
        int _rewardAmount;
        
        string _rewardCommodityKey;

        bool _segueInProgress = false;
        
        #region ViewModel

        /// <summary>
        /// Once this PlayerPrefs key exists, the handler below skips all work, so the popup is
        /// shown at most once while the stored prefs persist.
        /// </summary>
        private const string _shownPrefsKey = "TripleReplayRewardShown";

        private void OnLoaded()
        {
            DomainEvents.RegisterDomainEventHandler<TripleReplayUsedEvent> ((TripleReplayUsedEvent evt) =>
            {
                if (!PlayerPrefs.HasKey(_shownPrefsKey))
                {
                    EventManager eventsManager = CommonServiceFactory.GetService<EventManager>();
                    // The reward list is refreshed first, and the lookup runs inside the callback
                    // so that it reads the updated UnclaimedRewards.
                    eventsManager.UpdateRewards(() =>
                    {
                        if (eventsManager.UnclaimedRewards != null)
                        {
                            RewardInboxEntryModel tripleReplayReward = eventsManager.UnclaimedRewards.FirstOrDefault(x => x.ItemType == RewardInboxItemType.TripleReplay);
                            if (tripleReplayReward != null && tripleReplayReward.Rewards != null && tripleReplayReward.Rewards.Count > 0)
                            {
                                // Only the first reward line of the entry is shown; any further
                                // lines are ignored.
                                _rewardAmount = tripleReplayReward.Rewards[0].Quantity;
                                _rewardCommodityKey = tripleReplayReward.Rewards[0].CommodityKey;
                                ((MonoBehaviour)MojoApplication.Instance).StartCoroutine(Show());
                            } 
                            else
                            {
                                Debug.Log("No triple replay reward available");
                            }
                        }
                    });
                }
            });
        }

        private IEnumerator Show()
        {
            yield return new WaitForSeconds(_showDelaySeconds);

            RootViewStack rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
            // If another view is on top, nothing is pushed and the flag stays unset, so the next
            // triple replay use tries again.
            if (rootViewStack.Current is BaseGameBoardViewModel)
            {
                rootViewStack.Push(this, true, true);
                RaiseAllPropertiesChanged();
                PlayerPrefs.SetInt(_shownPrefsKey, 1);
            }
        }
        #endregion

		#region Segue
		public override void HandleSegueBegin()
		{
			base.HandleSegueBegin();
			// Bindings read TransitionComplete as false while a segue runs and as true once
			// HandleSegueComplete clears the flag.
			_segueInProgress = true;
			RaisePropertyChanged("TransitionComplete", TransitionComplete);
		}

		public override void HandleSegueComplete()
		{
			base.HandleSegueComplete();
			_segueInProgress = false;
			RaisePropertyChanged("TransitionComplete", TransitionComplete);
		}
		#endregion
		
		public string RewardText
        {
            get
            {
				// {0:n0} formats the amount with group separators, so 2500 shows as 2,500 in an
				// English culture, and {1} inserts the sprite tag for the reward commodity.
				return string.Format(
                    LocalizationManager.GetString(
                       "TripleReplayRewardHeader",
                       "Wow that was powerful. You have {0:n0}{1} to use more Triple Replays in your Event Rewards!",
                       "Shown on the popup when a player uses a rewarded triple replay (such as the first one usually)"),
                    _rewardAmount, CommodityStringHelper.GetSprite(_rewardCommodityKey));
            }
        }

        public bool TransitionComplete
		{
			get { return !_segueInProgress; }
		}
		
		public void Dismiss()
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}
    }
}
