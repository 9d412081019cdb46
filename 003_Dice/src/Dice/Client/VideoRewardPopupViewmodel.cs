/*
 * Drives a popup that offers a rewarded video for a commodity, defaulting to bonus rolls. Show
 * loads the scene for this view model, copies only non-default arguments into its fields and
 * pushes it onto the root view stack. Those fields then feed the text properties and the ad calls.
 * The keys "BonusRoll"/"BonusRolls" map to the BonusRoll ad context and
 * "UnknownScratcher"/"Scratchers" map to the Scratcher context. Dismiss and WatchVideo both pop
 * the view and put the fields back to their defaults.
 */
using RentaFen;
using System;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

namespace Dice.Client
{
    public class VideoRewardPopupViewmodel : ViewModel
    {
        /// <summary>
        /// These defaults matter because Show leaves a field untouched when its argument is at its
        /// default, so the values here are what the popup uses for omitted arguments.
        /// </summary>
        private int _quantity = 1;
        private string _commodity = "BonusRolls";
        private int _nextVideoQuantity = 1;

        /// <summary>
        /// Re-raises IsVideoAvailable whenever ad availability changes, so the watch button's
        /// binding reads the AdsManager again instead of keeping the value from when the popup
        /// opened.
        /// </summary>
        private void OnLoaded()
        {
            DomainEvents.RegisterDomainEventHandler<AdsAvailabilityChangedEvent>((AdsAvailabilityChangedEvent evt) =>
            {
                RaisePropertyChanged("IsVideoAvailable", IsVideoAvailable);
            });
        }

        /// <summary>
        /// Arguments at or below 1, and a null key, keep the field defaults. For example, Show(0,
        /// null, 3) gives quantity 1, commodity "BonusRolls" and next-video quantity 3. The push
        /// happens inside the callback after the fields are set, so bindings read the final values.
        /// </summary>
        public static void Show(int quantity = 1, string commodityKey = null, int nextVideoQuantity = 1)
        {
            CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<VideoRewardPopupViewmodel>(delegate (VideoRewardPopupViewmodel instance)
            {
                if (quantity > 1)
                {
                    instance._quantity = quantity;
                }

                if (commodityKey != null)
                {
                    instance._commodity = commodityKey;
                }

                if (nextVideoQuantity > 1)
                {
                    instance._nextVideoQuantity = nextVideoQuantity;
                }

                CommonServiceFactory.GetService<RootViewStack>().Push(instance, true, true);
            });
        }

        public override void HandleSegueComplete()
        {
            base.HandleSegueComplete();
            if (isActiveAndEnabled)
            {
                // The default commodity "BonusRolls" and "BonusRoll" both match the animation
                // and the ad branches below.
                if (_commodity != null && (_commodity == "BonusRoll" || _commodity == "BonusRolls"))
                {
                    RaiseTrigger("ReceiveBonusRollAnimation", null);
                }

                // The audio trigger fires for every commodity while the popup is active and
                // enabled; only the animation is limited to bonus rolls.
                RaiseTrigger("ReceiveBonusRollAudio", null);
            }
        }

        public void Dismiss()
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);

            // Restores the defaults because Show only overwrites a field for a non-default
            // argument. If this instance is shown again, values from this showing would otherwise
            // carry over.
            _quantity = 1;
            _commodity = "BonusRolls";
            _nextVideoQuantity = 1;
        }

        public Action OnOkCallback { get; set; }

        public void WatchVideo()
        {
            // The popup is popped before the ad is requested. A commodity outside the four keys
            // handled below closes the popup without showing any ad.
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);

            if (_commodity != null)
            {
                if (_commodity == "BonusRoll" || _commodity == "BonusRolls")
                {
                    CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.BonusRoll, null);
                }
                else if (_commodity == "UnknownScratcher" || _commodity == "Scratchers")
                {
                    CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.Scratcher, null);
                }
            }

            // Same reset as in Dismiss, so the next Show starts from the defaults.
            _quantity = 1;
            _commodity = "BonusRolls";
            _nextVideoQuantity = 1;
        }

        public string RewardText
        {
            get
            {
                // Passes the quantity and the commodity's sprite from CommodityStringHelper to
                // LeanFormat.
                return "~~".LeanFormat(_quantity, CommodityStringHelper.GetSprite(_commodity));
            }
        }

        /// <summary>
        /// Returns false for a null commodity or any key other than the bonus-roll and scratcher
        /// keys. This matches the keys WatchVideo can turn into an ad.
        /// </summary>
        public bool IsVideoAvailable
        {
            get
            {
                if (_commodity != null)
                {
                    if (_commodity == "BonusRoll" || _commodity == "BonusRolls")
                    {
                        return CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.BonusRoll);
                    }
                    else if (_commodity == "UnknownScratcher" || _commodity == "Scratchers")
                    {
                        return CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.Scratcher);
                    }
                }
                return false;
            }
        }

        public string WatchMoreText
        {
            get
            {
                return string.Format(Modules.Localization.LocalizationManager.GetString("WatchMoreButtonText", "Watch more videos to earn more free ~", "Description on video reward popup").LeanFormat(CommodityStringHelper.GetSprite(_commodity)));
            }
        }

        public string ButtonText
        {
            get
            {
                // The button advertises _nextVideoQuantity, the reward for the next video, rather
                // than _quantity, which RewardText shows for the current reward.
                return string.Format(Modules.Localization.LocalizationManager.GetString("RewardWatchMoreButtonText", "Watch Video for ~ Free ~", "Shown on watch video button on video reward popup").LeanFormat(_nextVideoQuantity, CommodityStringHelper.GetSprite(_commodity)));
            }
        }
    }
}
