/*
 * Drives the tree climb reward info popup, which previews a vanity dice set, the progress toward
 * its unlock score and its face sprites. A caller fills it through SetFixedRewardData or
 * SetGrandPrizeRewardData. Each stores the first reward, the scores and the granted state,
 * refreshes all bindings, and loads the dice faces, deferring that load to OnEnable when the
 * object is inactive. Transitioning out resets most of the reward data, and HidePopup pops the
 * view and notifies TreeClimbManager. OnLoaded registers the instance with the Views service.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RentaFen;
using TorneVik.Common;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.TreeClimb;
using TorneVik.Client.Services;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;

public class TreeClimbVanityDiceRewardInfosViewModel : ViewModel
{
	TreeClimbRewardType _type;
	LineItemAdjustmentDto _reward;
    bool _isRewardGranted;
    int _unlockScore;
    int _currentScore;
    bool _loadRewardDiceOnEnable;
    /// <summary>
    /// Holds the face sprites, of which only the first six are exposed; LoadRewardDice replaces the
    /// whole array with whatever the asset manager returns.
    /// </summary>
    Sprite[] _faces = new Sprite[12];
	
	public float TreeClimbScoreProgress 
	{
        get
        {
            // A zero unlock score counts as complete; otherwise, for example, 30 out of 120 gives
            // 0.25.
            return _unlockScore != 0 ? (float)_currentScore / (float)_unlockScore : 1.0f;
        }
        set
        {}
    }
    
    public string TreeClimbProgressFormatted
    {
        get
        {
            string format = LocalizationManager.GetString("TreeClimbScoreProgress", "{0}/{1}{2}", 
                "Tree climb score progress");
            string concatStr = string.Format(format, _currentScore, _unlockScore, 
                                             CommodityStringHelper.GetSprite("Snowflake"));
            return concatStr;
        }
    }
    
    public int Rarity
    {
        get
        {
            if(_reward != null)
            {
                string commKey = _reward.CommodityKey;
                // Commodities without a store rarity report 0.
                return AssertedDiceCommodityManifest.GetCommodity(commKey).StoreRarity ?? 0;
            }
            
            return 0;
        }
    }
    
    public string UnlockText
    {
        get
        {
            string unlockText;
            if(!_isRewardGranted)
            {
                unlockText = LocalizationManager.GetString("TreeClimbUnlockText", 
                                                           "Reach {0}{1} to unlock this awesome Dice set!", 
                                                           "To be displayed in the tree climb grand prize dialog.");
                unlockText = string.Format(unlockText, _unlockScore,
                                           CommodityStringHelper.GetSprite("Snowflake"));
            }
            else
            {
                unlockText = LocalizationManager.GetString("TreeClimbGoalUnlocked", "Congrats! You have unlocked the {0} dice. Check it out in your Dice Collection.",
                                                           "Subtitle on the dialog when you obtain the tree climb goal reward");
                unlockText = string.Format(unlockText, DiceName);
            }
            return unlockText;
        }
    }
    
    public bool TreeClimbCompleted
    {
        get { return _isRewardGranted; }
    }
    
	public Sprite Face1
	{
        get { return _faces[0]; }
	}

	public Sprite Face2
	{
        get { return _faces[1]; }
	}

	public Sprite Face3
	{
        get { return _faces[2]; }
	}

	public Sprite Face4
	{
        get { return _faces[3]; }
	}

	public Sprite Face5
	{
        get { return _faces[4]; }
	}

	public Sprite Face6
	{
        get { return _faces[5]; }
	}
	
	public string HeaderTitle
	{
		get
		{
			switch (_type)
			{
			case TreeClimbRewardType.Fixed:
                // The default text and the description are passed in the same order as the
                // other calls here.
                return LocalizationManager.GetString("TreeClimbRewardInfosFixedRewardHeader", "PRIZE", "Header for the Tree Climb Reward Infos Page when reward type is fixed");
			case TreeClimbRewardType.Grand:
                return LocalizationManager.GetString("TreeClimbGrandPrizeTitle", "Grand Prize", "The title of tree climb grand prize screen");
			case TreeClimbRewardType.Mystery:
			case TreeClimbRewardType.Timed:
			default:
				// Mystery, Timed and any other type get no header.
				return string.Empty;
			}
		}
	}
    
    public string DiceName
	{
		get
		{
            if(_reward != null)
            {
                return CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(_reward.CommodityKey).Name;
            }
            else
            {
                return string.Empty;
            }
		}
	}
    
    CommodityManifest<DiceCommodityDto> AssertedDiceCommodityManifest
    {
        get
        {
            var commodityService = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
            var manifest = commodityService.CommodityManifest;
            return manifest;
        }
    }
    
	private void OnLoaded()
	{
		var treeClimbManager = CommonServiceFactory.GetService<Views>();
		treeClimbManager.TreeClimbVanityDiceRewardInfosViewModel = this;
	}

	#region Overrides
	protected override void OnEnable()
	{
        base.OnEnable();
		// Set when reward data arrived while the object was inactive, because Unity cannot start a
		// coroutine on an inactive GameObject.
		if (_loadRewardDiceOnEnable)
        {
            _loadRewardDiceOnEnable = false;
            LoadRewardDice();
        }
	}
    
    public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
	}
    
    public override void OnWillTransitionOut()
	{
		base.OnWillTransitionOut();
		// Resets the type, reward, granted flag, unlock score and faces; the current score keeps
		// its last value.
		SetInvalidType();
	}
	#endregion
	
	public void SetFixedRewardData(TreeClimbFixedRewardDto rewardInfo, int currentScore)
	{
		_type = TreeClimbRewardType.Fixed;
		// Only the first reward is used; a null or empty list leaves _reward null, which makes
		// Rarity 0 and DiceName empty and skips the face load.
		_reward = rewardInfo.Rewards.IsNullOrEmpty() ? null : rewardInfo.Rewards[0];
		_unlockScore = rewardInfo.Score;
        _currentScore = currentScore;
        // Granted only when the score is strictly above the goal, so 100 against a goal of 100 is
        // not yet granted.
        _isRewardGranted = _currentScore > _unlockScore;
        RaiseAllPropertiesChanged();
        if(gameObject.activeInHierarchy)
        {
            LoadRewardDice();
        }
        else
        {
            _loadRewardDiceOnEnable = true;
        }
	}
	
	public void SetGrandPrizeRewardData(TreeClimbDto rewardInfo)
	{
		_type = TreeClimbRewardType.Grand;
		_reward = rewardInfo.CompletionRewards.IsNullOrEmpty() ? null : rewardInfo.CompletionRewards[0];
        // For the grand prize, the granted state comes from the DTO's Complete flag rather than
        // from a score comparison.
        _isRewardGranted = rewardInfo.Complete;
        _unlockScore = rewardInfo.Goal;
        _currentScore = rewardInfo.CurrentScore;
        RaiseAllPropertiesChanged();
        if(gameObject.activeInHierarchy)
        {
            LoadRewardDice();
        }
        else
        {
            _loadRewardDiceOnEnable = true;
        }
	}
	
	private void SetInvalidType()
	{
		_type = TreeClimbRewardType.Invalid;
		_reward = null;
        _isRewardGranted = false;
		_unlockScore = 0;
        System.Array.Clear(_faces, 0, _faces.Length);
	}
    
    private void LoadRewardDice()
    {
        // When the reward list was empty, _reward is null and there are no faces to load.
        if (_reward == null) return;
        string diceCommKey = _reward.CommodityKey;
        
		var commodityAssetManager = CommonServiceFactory.GetService<CommodityAssetManager>();
        
        // The face properties are raised one by one after the sprites arrive, so bound images
        // update only when the coroutine finishes.
        StartCoroutine(commodityAssetManager.GetDiceSkinSprite(diceCommKey, false, (textures) => {
			_faces = textures;
			RaisePropertyChanged("Face1", Face1);
		   	RaisePropertyChanged("Face2", Face2);
		   	RaisePropertyChanged("Face3", Face3);
		   	RaisePropertyChanged("Face4", Face4);
		   	RaisePropertyChanged("Face5", Face5);
		   	RaisePropertyChanged("Face6", Face6);
		}));
    }
	
	public void HidePopup()
	{
		// Does nothing unless this view is on top of the stack, so the closed event is raised only
		// when a pop actually happens.
		if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
			var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
			rootViewStack.Pop();
			var treeClimbManager = CommonServiceFactory.GetService<TreeClimbManager>();
			treeClimbManager.RaiseRewardInfosClosedEvent();
		}
	}
}
