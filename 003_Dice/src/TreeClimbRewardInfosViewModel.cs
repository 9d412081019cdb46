using System;
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common.TreeClimb;
using TorneVik.Common;

public class TreeClimbRewardInfosViewModel : RentaFen.ViewModel
{
    /// <summary>
    /// Selects the branch each getter takes; Invalid makes every text property return an empty
    /// string and HeaderTitle empty too.
    /// </summary>
    private TreeClimbRewardType _type;
    /// <summary>
    /// For fixed and mystery rewards this comes from comparing scores, while for timed rewards it
    /// is the DTO's Claimed flag.
    /// </summary>
    private bool _isRewardGranted;
    private int _unlockScore;
    /// <summary>
    /// Holds the first entry of the DTO's reward list, or null for mystery rewards and the invalid
    /// state.
    /// </summary>
    private LineItemAdjustmentDto _reward;
    /// <summary>
    /// Filled either synchronously from the static image services or later by the asynchronous
    /// callback in LoadVanityFrame.
    /// </summary>
    private Sprite _rewardImage;
    public TreeClimbRewardInfosViewModel()
    {
    }
    /// <summary>
    /// Registers this instance on the shared Views service so other code can reach the popup's view
    /// model.
    /// </summary>
    public void OnLoaded()
    {
        Views views = CommonServiceFactory.GetService<Views>();
        views.TreeClimbRewardInfosViewModel = this;
    }
    /// <summary>
    /// A null DTO resets to Invalid. A non-empty reward list makes the reward Fixed with its first
    /// item, and a null or empty list makes it Mystery. Example: Score 50 with currentScore 50
    /// marks it granted, and currentScore 49 does not.
    /// </summary>
    public void SetFixedRewardData(TreeClimbFixedRewardDto rewardInfo, int currentScore)
    {
        if (rewardInfo != null)
        {
            if (!rewardInfo.Rewards.IsNullOrEmpty())
            {
                _type = TreeClimbRewardType.Fixed;
                _reward = rewardInfo.Rewards[0];
            }
            else
            {
                _type = TreeClimbRewardType.Mystery;
                _reward = null;
            }
            _unlockScore = rewardInfo.Score;
            _isRewardGranted = (currentScore >= _unlockScore);
            // Cleared before loading, so an earlier reward's image does not linger while a vanity
            // frame is still being fetched.
            _rewardImage = null;
            LoadRewardImage();
            // Fires after the image step, so bindings see the new type, grant state and any
            // synchronously loaded image together.
            RaiseAllPropertiesChanged();
        }
        else
        {
            SetInvalidType();
        }
    }
    /// <summary>
    /// A timed reward needs a non-null DTO with at least one reward, otherwise the state becomes
    /// Invalid. The grant state comes from Claimed rather than from a score comparison.
    /// </summary>
    public void SetTimedRewardData(TreeClimbTimedRewardDto rewardInfo)
    {
        if (rewardInfo != null &&
            !rewardInfo.Rewards.IsNullOrEmpty())
        {
            _type = TreeClimbRewardType.Timed;
            _isRewardGranted = rewardInfo.Claimed;
            _unlockScore = rewardInfo.Score;
            _reward = (rewardInfo.Rewards.IsNullOrEmpty()) ? null : rewardInfo.Rewards[0];
            _rewardImage = null;
            LoadRewardImage();
            RaiseAllPropertiesChanged();
        }
        else
        {
            SetInvalidType();
        }
    }
    /// <summary>
    /// Pops only when this view model is on top of the root view stack, so a call while another
    /// view is on top does nothing and raises no closed event.
    /// </summary>
    public void HidePopup()
    {
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
            CommonServiceFactory.GetService<TreeClimbManager>().RaiseRewardInfosClosedEvent();
        }
    }
    /// <summary>
    /// Must run after _type and _reward are set. The Fixed branch reads _reward.CommodityKey, which
    /// the fixed setter only reaches with a non-empty reward list.
    /// </summary>
    private void LoadRewardImage()
    {
        switch (_type)
        {
            case TreeClimbRewardType.Fixed:
                LoadFixedRewardImage(_reward.CommodityKey);
                break;
            case TreeClimbRewardType.Mystery:
                _rewardImage = CommonServiceFactory.GetService<TreeClimbStaticImages>().MysteryReward;
                break;
            case TreeClimbRewardType.Timed:
                _rewardImage = CommonServiceFactory.GetService<TreeClimbStaticImages>().TimedReward;
                break;
            default:
                _rewardImage = CommonServiceFactory.GetService<TreeClimbStaticImages>().MysteryReward;
                break;
        }
    }
    /// <summary>
    /// Resets every field and notifies bindings, so a bound view clears its text and image.
    /// </summary>
    private void SetInvalidType()
    {
        _type = TreeClimbRewardType.Invalid;
        _isRewardGranted = false;
        _unlockScore = 0;
        _reward = null;
        _rewardImage = null;
        RaiseAllPropertiesChanged();
    }
    /// <summary>
    /// Vanity frames are fetched through downloadable content. Two keys map to dedicated Tree Climb
    /// images, and any other key falls back to the generic commodity sprite.
    /// </summary>
    private void LoadFixedRewardImage(string commodityKey)
    {
        if (StorefrontConstants.Credits.IsVanityFrame(commodityKey))
        {
            LoadVanityFrame(commodityKey);
        }
        else
        {
            switch (commodityKey)
            {
                case "BonusRoll":
                    _rewardImage = CommonServiceFactory.GetService<TreeClimbStaticImages>().BonusRollFixedReward;
                    break;
                case "DiamondDice":
                    _rewardImage = CommonServiceFactory.GetService<TreeClimbStaticImages>().DiamondFixedReward;
                    break;
                default:
                    _rewardImage = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(commodityKey, false);
                    break;
            }
        }
    }
    /// <summary>
    /// Looks up the manifest entry for the key. When one is found, its large thumbnail is requested
    /// asynchronously; when none is found, the image stays null.
    /// </summary>
    private void LoadVanityFrame(string commodityKey)
    {
        DownloadableContentManager manager = CommonServiceFactory.GetService<DownloadableContentManager>();
        ContentItem manifestItem = manager.GetContentManifestItem(commodityKey);
        if (manifestItem != null)
        {
            TextureManager tm = CommonServiceFactory.GetService<TextureManager>();
            tm.GetSpriteAsync(
                manifestItem.ThumbnailLargeUrl,
                (Sprite texture) =>
                {
                    // The callback runs after the setter's RaiseAllPropertiesChanged has already
                    // fired, so it must notify RewardImage on its own.
                    _rewardImage = texture;
                    RaisePropertyChanged("RewardImage", RewardImage);
                });
        }
        else
        {
            _rewardImage = null;
        }
    }
    public TreeClimbRewardType Type { get { return _type; } }
    public bool IsRewardGranted { get { return _isRewardGranted; } }
    /// <summary>
    /// Picks a localized header per reward type and returns an empty string for Invalid.
    /// </summary>
    public string HeaderTitle
    {
        get
        {
            string headerText;
            switch (_type)
            {
                case TreeClimbRewardType.Fixed:
                    headerText = LocalizationManager.GetString("TreeClimbRewardInfosFixedRewardHeader", "PRIZE", "Header for the Tree Climb Reward Infos Page when reward type is fixed");
                    break;
                case TreeClimbRewardType.Mystery:
                    headerText = LocalizationManager.GetString("TreeClimbRewardInfosMysteryRewardHeader", "Header for the Tree Climb Reward Infos Page when reward type is mystery", "MYSTERY REWARD");
                    break;
                case TreeClimbRewardType.Timed:
                    headerText = LocalizationManager.GetString("TreeClimbRewardInfosTimedRewardHeader", "Header for the Tree Climb Reward Infos Page when reward type is timed", "TIME-LIMITED REWARD");
                    break;
                default:
                    headerText = string.Empty;
                    break;
            }
            return headerText;
        }
    }
    public UnityEngine.Sprite RewardImage { get { return _rewardImage; } }
    /// <summary>
    /// True only for a timed reward that has not been claimed yet.
    /// </summary>
    public bool ShowTimeLeft { get { return (_type == TreeClimbRewardType.Timed && !_isRewardGranted); } }
    public string TimeLeftText
    {
        get
        {
            string timeLeft;
            if (_type == TreeClimbRewardType.Timed)
            {
                timeLeft = LocalizationManager.GetString("TreeClimbRewardInfosTimeLeftInHoursDesc", "Description shown above unlock conditions if the reward type is timed, has hours left, and not granted", "Time left: {0}h {0}m {0}s");
                timeLeft = String.Format(timeLeft, 0, 0, 0);
            }
            else
            {
                timeLeft = String.Empty;
            }            
            return timeLeft;
        }
    }
    /// <summary>
    /// When the reward is not granted, the unlock score plus snowflake sprite markup replaces {0}
    /// in the localized template. Example: _unlockScore 120 yields "120" followed by the snowflake
    /// markup.
    /// </summary>
    public string UnlockText
    {
        get
        {
            string unlockText;
            switch (_type)
            {
                case TreeClimbRewardType.Fixed:
                case TreeClimbRewardType.Mystery:
                case TreeClimbRewardType.Timed:
                    if (_isRewardGranted)
                    {
                        unlockText = LocalizationManager.GetString("TreeClimbRewardInfosUnlockGrantedDesc", "You earned a reward", "Description shown above reward quantity if the reward has been granted");
                    }
                    else
                    {
                        unlockText = LocalizationManager.GetString("TreeClimbRewardInfosUnlockNotGrantedDesc", "Reach {0} to earn:", "Description shown above reward quantity if the reward has not been granted");
                        string score = String.Format("{0}{1}", _unlockScore, CommodityStringHelper.GetSprite("Snowflake"));
                        unlockText = String.Format(unlockText, score);
                    }
                    break;
                default:
                    unlockText = string.Empty;
                    break;
            }
            return unlockText;
        }
    }
    /// <summary>
    /// Fixed and Timed always show quantity and commodity sprite, and they rely on _reward being
    /// set by their setters. Mystery shows the reward only once granted and present, otherwise a
    /// localized placeholder. Example: Quantity 5 with key BonusRoll gives "5" followed by that
    /// commodity's sprite markup.
    /// </summary>
    public string QuantityText
    {
        get
        {
            string quantityText;
            switch (_type)
            {
                case TreeClimbRewardType.Fixed:
                case TreeClimbRewardType.Timed:
                    quantityText = String.Format("{0}{1}", _reward.Quantity, CommodityStringHelper.GetSprite(_reward.CommodityKey, null, null));
                    break;
                case TreeClimbRewardType.Mystery:
                    if (_isRewardGranted && _reward != null)
                    {
                        quantityText = String.Format("{0}{1}", _reward.Quantity, CommodityStringHelper.GetSprite(_reward.CommodityKey, null, null));
                    }
                    else
                    {
                        quantityText = LocalizationManager.GetString("TreeClimbRewardInfosMysteryRewardQuantityDesc", "Description shown below the unlock text if the reward is a mystery and has not been granted", "?");
                    }                    
                    break;
                default:
                    quantityText = String.Empty;
                    break;
            }
            return quantityText;
        }
    }
}
