/*
 * Defines the data and view model for one cell of the tree climb lobby list. A cell model carries
 * its type, score, ornament visuals and an optional fixed or timed reward. SetData casts the
 * incoming object to that model and raises the type flags; for milestones only, it also resolves
 * the reward icon and labels. Reward icons come from static images, a generic commodity image or,
 * for vanity dice and frames, an asynchronous thumbnail download. ShowMilestoneInfos opens one of
 * two reward info views for the cell's fixed reward.
 */
using UnityEngine;
using System;
using RentaFen;
using System.Collections.Generic;
using System.Linq;

using TorneVik.Common;
using TorneVik.Dice.Common.TreeClimb;

using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Localization;

public class TreeClimbLobbyCellModel : ScrollableLobbyCellModel
{
    /// <summary>
    /// Only Milestone cells get reward setup in SetData. EndGoal, Me and Padding cells just raise
    /// their type flags.
    /// </summary>
    public enum CellType
    {
        Milestone,
        EndGoal,
        Me,
        Padding,
    }

    public TreeClimbLobbyCellModel() : base(){
    }

    public TreeClimbLobbyCellModel(CellType type, int score){
        Type = type;
        Score = score;
    }

    public CellType Type { get; set; }
    public Color OrnamentColor { get; set; }
    public Sprite Ornament { get; set; }
    public Sprite OrnamentHook { get; set; }

    public TreeClimbFixedRewardDto FixedReward { get; set; }
    public TreeClimbTimedRewardDto TimedReward { get; set; }
}

public class TreeClimbLobbyCellViewModel : ScrollableLobbyCellViewModel
{
    #region Variables
    private TreeClimbStaticImages _tcStaticImages;

    private TreeClimbLobbyCellModel _data;
    private string _snowflakeText;
    private string _rewardText;
    private Sprite _rewardSprite;
    private TreeClimbRewardType _rewardType;
	TreeClimbManager _tcManager;
    #endregion //Variables

    #region Overrides

    public override void SetData (object data){
        base.SetData (data);
        // Throws InvalidCastException if data is not a TreeClimbLobbyCellModel. The services below
        // are re-fetched on every call.
        _data = (TreeClimbLobbyCellModel)data;
        _tcStaticImages = CommonServiceFactory.GetService<TreeClimbStaticImages> ();
        _tcManager = CommonServiceFactory.GetService<TreeClimbManager>();
        RaisePropertyChanged("IsMilestone", IsMilestone);
        RaisePropertyChanged("IsEndGoal", IsEndGoal);
        RaisePropertyChanged("IsMe", IsMe);
    
        
        switch(_data.Type){
            case TreeClimbLobbyCellModel.CellType.Milestone:
            // Must run before the notifications below, since it fills the sprite and text fields
            // they publish.
            SetupRewardSpriteAndText(_data.FixedReward);
                RaisePropertyChanged("IsRewardGranted", IsRewardGranted);
                RaisePropertyChanged("OrnamentColor", OrnamentColor);
                RaisePropertyChanged("CaretPosition", CaretPosition);
                RaisePropertyChanged("RewardSprite", RewardSprite);
                RaisePropertyChanged("RewardText", RewardText);
                RaisePropertyChanged("SnowflakeText", SnowflakeText);
               
                break;
            case TreeClimbLobbyCellModel.CellType.Me:
                break;
            case TreeClimbLobbyCellModel.CellType.Padding:
                break;
            default:
                break;
        }
    }

    #endregion //Overrides

    #region Accessors
    public void ShowMilestoneInfos(){
        Views views = CommonServiceFactory.GetService<Views> ();
        ViewModel currentView = CommonServiceFactory.GetService<RootViewStack>().Current;
        // The && short-circuits, so the commodity key, which indexes the first reward, is read
        // only when the reward list is non-empty. Empty lists fall to the generic info view.
        if (!EnumerableExtensions.IsNullOrEmpty (AssertedFixedReward.Rewards) && AssertedFixedRewardCommodityKey.Contains(VanityItemManager.VanityDiceDomain)) {
            ViewModel viewToShow = views.TreeClimbVanityDiceRewardInfosViewModel;
            // The data is refreshed with the current score even when the view is already showing.
            // The early return then avoids pushing it twice.
            views.TreeClimbVanityDiceRewardInfosViewModel.SetFixedRewardData(AssertedFixedReward, _tcManager.CurrentScore);
            if(viewToShow == currentView)
                return;
            // Pops the other reward info view first, so the two never sit on top of each other.
            if(views.TreeClimbRewardInfosViewModel == currentView)
                CommonServiceFactory.GetService<RootViewStack>().Pop();
            CommonServiceFactory.GetService<RootViewStack>().Push(viewToShow, true, true);
        } else {
            ViewModel viewToShow = views.TreeClimbRewardInfosViewModel;
            views.TreeClimbRewardInfosViewModel.SetFixedRewardData (AssertedFixedReward, _tcManager.CurrentScore);
            if(viewToShow == currentView)
                return;
            if(views.TreeClimbVanityDiceRewardInfosViewModel == currentView)
                CommonServiceFactory.GetService<RootViewStack>().Pop();
            CommonServiceFactory.GetService<RootViewStack>().Push (viewToShow, true, true);
        }
    }
    #endregion //Accessors

    

    #region Update / Refresh
    private void SetupRewardSpriteAndText(TreeClimbFixedRewardDto reward){
		LoadRewardIcon (_data.FixedReward);
		_snowflakeText = string.Format (LocalizationManager.GetString ("TreeClimbScore", "{0}{1}", "Scores shown in tree climb to display a number for the score, and the commodity next to it"), _data.Score, CommodityStringHelper.GetSprite ("Snowflake"));
		// Reset here so that mystery rewards and vanity items end with no quantity text.
		_rewardText = null;
		if (_rewardType == TreeClimbRewardType.Fixed) {
			string commodityKey = AssertedFixedRewardCommodityKey;
			// Non-vanity fixed rewards show the first reward's quantity; for example, Quantity 3
			// gives "x3".
			if(commodityKey != null && !StorefrontConstants.Credits.IsVanityDie(commodityKey) && !StorefrontConstants.Credits.IsVanityFrame(commodityKey))
				_rewardText = string.Format ("x{0}", AssertedFixedRewardLineItemAdjustment.Quantity);
        }
	}

	void LoadRewardIcon(TreeClimbFixedRewardDto reward){
		// Only the first reward's commodity key picks the icon. A null or empty list marks the
		// reward as Mystery.
		if (!EnumerableExtensions.IsNullOrEmpty (reward.Rewards)) {
			_rewardType = TreeClimbRewardType.Fixed;
			LoadFixedRewardIcon (reward.Rewards [0].CommodityKey); 
		} else {
			_rewardType = TreeClimbRewardType.Mystery;
			_rewardSprite = _tcStaticImages.MysteryReward;
		}
	}

	void LoadFixedRewardIcon(string commodityKey){
        // Vanity dice and frames are loaded as downloadable content. BonusRoll and DiamondDice
        // have dedicated tree climb images, and other keys use the shared commodity image.
        if (StorefrontConstants.Credits.IsVanityDie(commodityKey) || StorefrontConstants.Credits.IsVanityFrame(commodityKey)) {
            LoadItem(commodityKey);
        } else {
		    switch (commodityKey) {
		    case "BonusRoll":
			    _rewardSprite = CommonServiceFactory.GetService<TreeClimbStaticImages> ().BonusRollFixedReward;
			    break;
		    case "DiamondDice":
			    _rewardSprite = CommonServiceFactory.GetService<TreeClimbStaticImages> ().DiamondFixedReward;
			    break;
		    default:
			    _rewardSprite = CommonServiceFactory.GetService<StaticImages> ().CommodityImageSprite (commodityKey, false);
			    break;
		    }
        }
	}

	void LoadItem(string commodityKey){
		DownloadableContentManager contentManager = CommonServiceFactory.GetService<DownloadableContentManager>();
		ContentItem contentItem = contentManager.GetContentManifestItem (commodityKey);
		if (contentItem != null) {
			TextureManager _textureManager = CommonServiceFactory.GetService<TextureManager> ();
            // The sprite arrives later, so the callback raises RewardSprite itself. Until then,
            // _rewardSprite keeps its earlier value, which SetData publishes.
            _textureManager.GetSpriteAsync(contentItem.ThumbnailLargeUrl, (Sprite texture)=>{
                _rewardSprite = texture;
                RaisePropertyChanged("RewardSprite", RewardSprite);
            });
        } else {
            // With no manifest entry, the cell has no reward sprite.
            _rewardSprite = null;
        }

	}
	#endregion //Update/Refresh
	
	#region Bindable Properties
    public override int Index {
        get {
            return _data.Index;
        }
    }

    public string Score {
        get {
            // Uses the weekly challenge score string. With the default pattern, a score of 150
            // shows "150 pts".
            return string.Format(LocalizationManager.GetString ("WeeklyChallengeScore", "{0} pts", "Scores shown in the weekly challenge lobby."), _data.Score);
        }
    }

    public bool AnchorLeft {
        get {
            return _data.AnchorLeft;
        }
    }

    public float CaretPosition {
        get {
            return _data.CaretPosition;
        }
    }

    public bool IsMilestone {
        get {
            return _data.Type == TreeClimbLobbyCellModel.CellType.Milestone;
        }
    }

    public bool IsEndGoal {
        get {
            return _data.Type == TreeClimbLobbyCellModel.CellType.EndGoal;
        }
    }

    public override bool IsMe {
        get {
            // Always false, even for cells of type Me.
            return false;
        }
    }

    public bool IsPadding {
        get {
            return _data.Type == TreeClimbLobbyCellModel.CellType.Padding;
        }
    }

    public Color OrnamentColor {
        get {
            return _data.OrnamentColor;
        }
    }

    public Sprite RewardSprite {
        get {
            return _rewardSprite;
        }
    }

    public string RewardText {
        get {
            return _rewardText;
        }
    }

	public string SnowflakeText{
		get{
			return _snowflakeText;
		}
	}

	public bool IsRewardGranted{
		get{
			// The reward counts as granted once the climb's current score reaches the cell's
			// score. For example, 120 against 100 is true, and 99 is false.
			return _tcManager.CurrentTreeClimb.CurrentScore >= _data.Score;
		}
	}

    public int ScoreInt{
        get{
            return _data.Score;
        }
    }

    private TreeClimbFixedRewardDto AssertedFixedReward{
        get {
            return _data.FixedReward;
        }
    }

    private LineItemAdjustmentDto AssertedFixedRewardLineItemAdjustment{
        get {
            // Indexes the first reward without a check, so callers must ensure the list is
            // non-empty. SetupRewardSpriteAndText does this by testing for the Fixed reward type.
            List<LineItemAdjustmentDto> rewards = AssertedFixedReward.Rewards;
            return rewards[0];
        }
    }

    private string AssertedFixedRewardCommodityKey{
        get {
            return AssertedFixedRewardLineItemAdjustment.CommodityKey;
        }
    }
    #endregion //Bindable Properties
}
