/*
 * Drives a modal screen shown before and after a match against a master bot in a tower of tiers.
 * SetData stores a DMSPrePostDto, and its DisplayState decides which panels, rewards and texts the
 * bindable properties expose. Refresh starts async sprite loads and raises a property-changed
 * notification as each one arrives. PostContinue moves the state from PostWinMaster to PostWinTier
 * to PostWinTower as each applies, then pops back to the tower view. Fresh start, reset, ad and
 * pay-ahead actions call out to managers and report back through animator triggers or AlertEvents.
 * OnEnable and OnDisable raise ModalActiveEvent true and false around the time the screen is up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RentaFen;
using TorneVik;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.DiceMasters;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;

/// <summary>
/// Most properties read _data on every get, so after a state change a single
/// RaiseAllPropertiesChanged makes the bound UI show the new values.
/// </summary>
public class DMSPrePostViewModel : ViewModel
{
	public Animator animator;
	public Sprite[] emoticons;
	public Sprite[] chests;               // Icons to display in the front end
	/// <summary>
	/// Indexed by ChestIndex, as chests is, so it needs an entry for every rank GetStreakChestRank
	/// can return.
	/// </summary>
	public Sprite[] chestBottomSprites;
	public Sprite[] chestLidSprites;

	/// <summary>
	/// Set only in SetData, and null until then, which is why most getters guard against a null
	/// _data.
	/// </summary>
	public DMSPrePostDto _data { get; private set; }
	/// <summary>
	/// Null-safe shortcut to the DTO's master challenge, used by BotName.
	/// </summary>
	private MasterChallengeModel _master { get { return _data == null ? null : _data.master; } }
	private Sprite _playerAvater;
	private Sprite _playerFrame;
	private Sprite _botAvatar;
	private Sprite _botEmoticon;
	/// <summary>
	/// Stays 1 until Refresh reads the real level from AwardsManager.
	/// </summary>
	private int _level = 1;
	private Sprite _playerLevelBadge;
	private Color _badgeColor;
	/// <summary>
	/// These three start fully transparent and stay that way when the master has no ThemeSettings.
	/// </summary>
	private Color _masterStrokeColor = new Color(0f, 0f, 0f, 0f);
	private Color _masterBottomColor = new Color(0f, 0f, 0f, 0f);
	private Color _masterTopColor = new Color(0f, 0f, 0f, 0f);
	/// <summary>
	/// Lets PayAhead act once per enable; OnEnable clears it.
	/// </summary>
	private bool _hasPressedPayAhead;

	#region Metrics
	// Because I don't trust C#'s approximation of time values, I'm going to have our servers, which store
	// these values, manually enter them.
	private int GetDaysInEachTier(int tier)
	{
		// -1 means "no value"; the DaysTier properties turn it into an empty string.
		if (_data == null) { return -1; }
		// The try covers the tier index into DynamicChestRewards and the .Value reads on the
		// nullable dates; any exception logs and returns -1.
		try {
			//create timespan tower -> last tier
			DateTime endTimeOfSeason = NetworkService.ApproximateServerTime;

			// end date of a tier = valid until date of the chest at the end of the tier if set, otherwise tower end date
			if(_data.tower.Tower.DynamicChestRewards[tier].ValidUntil.HasValue)
			{
				// A chest's own ValidUntil takes priority over the tower's EndDate as the end of
				// that tier.
				endTimeOfSeason = _data.tower.Tower.DynamicChestRewards[tier].ValidUntil.Value;
			}
			else
			{
				endTimeOfSeason = _data.tower.Tower.EndDate.Value;
			}

			// Both ends go to UTC before subtracting, and Days counts only whole days, e.g. a span
			// of 3 days and 18 hours yields 3.
			TimeSpan diff = endTimeOfSeason.ToUniversalTime() - _data.tower.Tower.StartDate.Value.ToUniversalTime();
			return diff.Days;
		} catch(Exception e) {
			UnityEngine.Debug.Log("DMS 2.0 Not configured properly. Durations are wrong.");
			return -1;
		}
	}
	#endregion

	/// <summary>
	/// Marks the screen as modal to the view system.
	/// </summary>
	public override bool IsModal { get { return true; } }

	/// <summary>
	/// Reads None when there is no data, and writes are dropped then; otherwise it writes straight
	/// into the DTO, so the object the caller passed in sees the new state.
	/// </summary>
	private DMSPrePostDto.DisplayState _state
	{
		get { return _data == null ? DMSPrePostDto.DisplayState.None : _data.state; }
		set { if (_data != null) _data.state = value; }
	}

	#region Unity Lifecycle

	protected void OnLoaded()
	{
		// Registered as a service so other code can look up this instance.
		CommonServiceFactory.Register<DMSPrePostViewModel>(this);
		DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>((evt)=>
		{
			// Hardware back leaves to the main menu only when this screen is on top and in Pre; in
			// StreakInfo it just unblocks the tower view behind it.
			if (this.IsActiveAndOnTopOfViewStack() && _state == DMSPrePostDto.DisplayState.Pre)
				CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);
			else if(_data != null && _data.state == DMSPrePostViewModel.DMSPrePostDto.DisplayState.StreakInfo){
                EnableTowerViewInteractivity();
			}
		});
		// Ad availability feeds WatchVideo, so every binding is re-raised when it changes.
		DomainEvents.RegisterDomainEventHandler<AdsAvailabilityChangedEvent>(evt => this.RaiseAllPropertiesChanged());
	}
	

	public void OnFreshStartViewFinished()
	{
		// Only a PostLoss screen starts a restart when the fresh-start view finishes.
		if (_data != null && _data.state == DMSPrePostDto.DisplayState.PostLoss)
		{
			this.DmsRestartGame();
		}
	}

	public override void SetData(object data)
	{
		// An object that is not a DMSPrePostDto becomes null through the as cast, which clears
		// _data.
		SetData(data as DMSPrePostDto);
	}

	public void SetData(DMSPrePostDto data)
	{
		base.SetData(data);
		_data = data;
        
		// Data is stored before this check, so a DTO without a master is kept but shows nothing
		// new.
		if (data == null || data.master == null) { return; }
        
		// While inactive the data is only stored; OnEnable's Refresh shows it later.
		if(!gameObject.activeInHierarchy) return;
        
		if (data.state == DMSPrePostDto.DisplayState.None)
		{
			// A DTO in state None closes the screen instead of showing it.
			Back();
			return;
		}

		// Puts the animator back in its idle pose before the bindings are refreshed.
		animator.SetTrigger("Show/Idle");
		Refresh();
        
	}

	protected override void OnEnable()
	{
		base.OnEnable();
        
		// Guards the sprite loads and the modal event from running on an object that is not live
		// in the hierarchy.
		if (!this.gameObject.activeInHierarchy) return;
		_hasPressedPayAhead = false;
        
		Refresh();
		//vanity frame stuff
		_playerFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
		StartCoroutine(CommonServiceFactory.GetService<VanityItemManager>().GetEquippedCommodityKeyFromDomain(
			"VanityFrames", (string key) => 
			{
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(key, (Sprite texture) =>
				{
					_playerFrame = texture;
					RaisePropertyChanged("PlayerFrameTexture", PlayerFrameTexture);
				});
			}));
		//pop up a modal in case the user clicks something else
		ModalActiveEvent evt = new ModalActiveEvent();
		evt.IsActive = true;
		DomainEvents.Raise(evt);
	}

	private void OnDisable()
	{
		//tell the rentafen these aren't longer meant to receive taps
		ModalActiveEvent evt = new ModalActiveEvent();
		evt.IsActive = false;
		DomainEvents.Raise(evt);
	}

	public void Refresh ()
	{
		// Refresh does nothing on an inactive object or with no data.
		if (!gameObject.activeInHierarchy || _data == null)
			return;

		// Only a PostWinMaster screen loads the large tier header.
		if (_data.state == DMSPrePostDto.DisplayState.PostWinMaster)
		{
			var path = _data.tier.HeaderPathLarge;
			// Cleared first so the header from an earlier tier is not shown; a failed load leaves
			// it null.
			_tierTexture = null;
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(path, texture =>
			{
				if (texture != null)
				{
					_tierTexture = texture;
					RaisePropertyChanged("TierTexture", this.TierTexture);
				}
			});
		}

		// LostWithStreak is pushed as false first; the full refresh that follows then publishes
		// its computed value.
		RaisePropertyChanged("LostWithStreak", false);
		RaiseAllPropertiesChanged();
		var tex = CommonServiceFactory.GetService<TextureManager>();

		if(_data.master != null)
		{
			tex.GetSpriteAsync(_data.master.Master.AvatarPathLarge, tex2d =>
			{
				_botAvatar = tex2d;
				RaisePropertyChanged("BotIconTexture", this.BotIconTexture);
			});
		}

		// masterPlayer dereferences gameModel, so the emoji load needs gameModel (and tower) to be
		// present.
		if (_data.tower != null && _data.gameModel != null)
		{
			tex.GetSpriteAsync(_data.masterPlayer.EmojiImagePath, emojiTex =>
			{
				_botEmoticon = emojiTex;
				RaisePropertyChanged("BotEmoticonTexture", this.BotEmoticonTexture);
			});
		}

		if (_data.tower != null)
		{
			RaisePropertyChanged("HeaderTitle", this.HeaderTitle);
		}

		DeviceUserDto user = CommonServiceFactory.GetService<UserService>().User;
		if (user != null && user.UserPicture != null && user.UserPicture.Large != null)
		{
			// With a profile picture the large image loads async; otherwise a default picture
			// chosen by user id is set at once, using -1 when there is no user.
			tex.GetSpriteAsync(user.UserPicture.Large, true, tex2d =>
			{
				_playerAvater = tex2d;
				RaisePropertyChanged("PlayerTexture", this.PlayerTexture);
			});
		}
		else
		{
			int id = (user != null) ? user.Id : -1;
			_playerAvater = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(id);
			RaisePropertyChanged("PlayerTexture", this.PlayerTexture);
		}
		
		
		// The theme colors are HTML color strings parsed in SetMasterColors.
		if(_data.master != null && _data.master.Master != null && _data.master.Master.ThemeSettings != null)
		{
			//Gets the master colors.
			SetMasterColors(_data.master.Master.ThemeSettings.BackgroundStrokeColor, _data.master.Master.ThemeSettings.BackgroundBottomColor, _data.master.Master.ThemeSettings.BackgroundTopColor);
		}
		
		RaisePropertyChanged("ProfileBackgroundGradient", this.ProfileBackgroundGradient);
		RaisePropertyChanged("DMSProfileStroke", this.DMSProfileStroke);

		AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
		_level = awardsManager.Level;
		StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
		// Both the badge sprite and its title color depend on the player level read just above.
		_playerLevelBadge = staticImages.LevelBadgeImageSprite(_level);
		_badgeColor = staticImages.GetBadgeTitleColorForLevel(_level);
		RaisePropertyChanged("Level", this.Level);
		RaisePropertyChanged("PlayerLevelBadge", this.PlayerLevelBadge);
	}

	#endregion
	#region Content
	/// <summary>
	/// A tie hides the fresh-start text even when a fresh start is available.
	/// </summary>
	public bool ShowFreshStartText { get { return !IsTie && FreshStartAvailable; } }
	public bool IsTie
	{
		// A tie counts only on a PostLoss screen.
		get { return _data != null && _data.isTie && _state == DMSPrePostDto.DisplayState.PostLoss; }
	}

	/// <summary>
	/// Exposes the enum's numeric value, e.g. None gives -3 and PostWinTower gives 4.
	/// </summary>
	public int DisplayState { get { return (int) _state; } }
	public string BotName { get { return _master == null ? "???" : _master.Master.Name; } }
	/// <summary>
	/// Empty on a tie; otherwise the bot name goes into the localized "{0} Won" text, upper-cased.
	/// </summary>
	public string BotNameWon { get { return _data.isTie? string.Empty : string.Format(LocalizationManager.GetString("DMS2Won", "{0} Won", "Shown as a title in DMS2 when a bot with name {0} wins."), BotName).ToUpper(); } }
	public string PlayerName { get { return CommonServiceFactory.GetService<UserService>().User.Name; } }
	/// <summary>
	/// "???" in Pre, with no data, or when the game has no score yet.
	/// </summary>
	public string PlayerScore { get { return _data != null && _data.state != DMSPrePostDto.DisplayState.Pre ? (_data.playerScore != null ? _data.playerScore.ToString() : "???") : "???"; } }
	public object BotScore { get { return _data == null || _data.gameModel == null ? null : _data.gameModel.Player2.ProjectedScore; } }
	public bool VideoAvailable { get { return false; } }
	public int RewardCycle { get { return _data == null ? 0 : _data.tower.GetRewardCycle(); } }
	public int StreakLength { get { return _data == null ? 0 : _data.streakLength; } }
	/// <summary>
	/// True only on a PostLoss that is not a tie while the streak (after fresh-start rules) is
	/// above zero.
	/// </summary>
	public bool LostWithStreak { get { return StreakLength > 0 && !IsTie && _data != null && _state == DMSPrePostDto.DisplayState.PostLoss; } }
	public bool IsCompletedTier { get { return _state == DMSPrePostDto.DisplayState.PostWinTier; } }
	/// <summary>
	/// Any of the three win states counts as a player win.
	/// </summary>
	public bool PlayerWon { get { return _state == DMSPrePostDto.DisplayState.PostWinMaster || _state == DMSPrePostDto.DisplayState.PostWinTier || _state == DMSPrePostDto.DisplayState.PostWinTower; } }
	public bool ShowWinLossInfoPanel { get { return _state == DMSPrePostDto.DisplayState.Pre || _state == DMSPrePostDto.DisplayState.PostLoss || _state == DMSPrePostDto.DisplayState.PostWinMaster; } }
	public bool ShowPrePost { get { return _state == DMSPrePostDto.DisplayState.Pre || _state == DMSPrePostDto.DisplayState.PostLoss || _state == DMSPrePostDto.DisplayState.PostWinMaster; } }
	public Sprite BotIconTexture { get { return _botAvatar; } }
	public Sprite PlayerTexture { get { return _playerAvater; } }
	public Sprite PlayerFrameTexture { get { return _playerFrame; } }
	public int Level { get { return _level; } }
	public Color BadgeTitleColor { get { return _badgeColor; } }
	/// <summary>
	/// Builds a new array on each read, top color first and bottom color second.
	/// </summary>
	public Color[] ProfileBackgroundGradient { get { return new Color[]{_masterTopColor, _masterBottomColor}; } }
	public Color DMSProfileStroke { get { return _masterStrokeColor; } }	
	public Sprite PlayerLevelBadge { get{ return _playerLevelBadge; } }
	/// <summary>
	/// Shows the loading spinner until the master's emoji sprite has loaded.
	/// </summary>
	public Sprite BotEmoticonTexture { get { return _botEmoticon ?? CommonServiceFactory.GetService<StaticImages>().LoadingSpinnerSprite; } }
	/// <summary>
	/// Taken from the tower view, and null when there is no tower view.
	/// </summary>
	public Sprite HeaderTitle { get { var tower = CommonServiceFactory.GetService<Views>().DMSTowerView; return tower == null ? null : tower.HeaderTitle; } }
	public Sprite PrizeWonTexture { get { return null; } }
	public Sprite NextTierTexture { get { return null; } }
	public Sprite TowerTitleTexture { get { return null; } }
	public string StreakPrizeBannerText { get { return string.Format(LocalizationManager.GetString("StreakAward", "{0} Streak Award", "Title saying {0} Streak Award"), _data == null ? 0 : _data.streakLength); } }
    public string StreakText { get { return string.Format(LocalizationManager.GetString("Streak", "{0} Streak", "snippet saying saying {0} Streak"), _data == null ? 0 : _data.streakLength); } }
	/// <summary>
	/// Uses the same "Streak" text as StreakText, always filled with 0.
	/// </summary>
	public string ZeroStreakText { get { return string.Format(LocalizationManager.GetString("Streak", "{0} Streak", "snippet saying saying {0} Streak"), 0); } }
    public string TierName
    {
        get
        {
            if(_data == null || _data.tier == null)
                return string.Empty;

            // The tier name is its own localization key and fallback, and the result goes into
            // "{0} Tier".
            var unlocalized = _data.tier.Name;
            var loc = LocalizationManager.GetString(unlocalized, unlocalized, "Name of the cleared tier");
            var tierTitle = LocalizationManager.GetString("TierName", "{0} Tier", "Name displayed when a tier is cleared.");
            return string.Format(tierTitle, loc);
        }
    }

    public string TierNamePrize
    { 
        get
        {
            var prizeText = LocalizationManager.GetString("TierNamePrize", "{0} Prize:", "Prize for a tier");
            return string.Format(prizeText, TierName);
        }

    }

    public string RewardText
    {
		get
        {
            // Pre and PostWinMaster list the master's rewards, passing different second arguments
            // to GetRewardString.
            if(_data.state == DMSPrePostDto.DisplayState.Pre)
                return _data.master.Rewards.GetRewardString(null, -15);
            if (_data.state == DMSPrePostDto.DisplayState.PostWinMaster)
                return _data.master.Rewards.GetRewardString(null, -5);
            // Tier rewards leave out vanity items, which VanityItemRewards lists on their own.
            if (_data.state == DMSPrePostDto.DisplayState.PostWinTier)
                return _data.tier.TierRewards.Where(reward => StorefrontConstants.Credits.IsVanityItem((reward.CommodityKey)) == false).GetRewardString(null, -5);
            if (_data.state == DMSPrePostDto.DisplayState.PostWinTower)
			{
				if(_data.tower.HasDynamicRewards())
				{
					// The streak reward entry is chosen by streak length minus one, clamped to the
					// list, e.g. a streak of 5 with 3 entries uses index 2 and a streak of 0 uses
					// index 0.
					int rewardsCount = _data.tower.Tower.DynamicChestRewards[_data.tower.GetRewardCycle()].StreakRewards.Count;
					return _data.tower.Tower.DynamicChestRewards[_data.tower.GetRewardCycle()].StreakRewards[Mathf.Clamp(_data.streakLength - 1, 0, rewardsCount - 1)].Rewards.ToArray().GetRewardString(null, -5);
				}else
				{
					return string.Empty;
				}
			}
            
			return string.Empty;
        }
    }

	/// <summary>
	/// Rank of the chest for the current streak, or 0 without a tower; it indexes the chests, lid
	/// and bottom arrays.
	/// </summary>
	private int ChestIndex 
	{ get	{ return (_data == null || _data.tower == null) ? 0 : _data.tower.GetStreakChestRank(StreakLength); } }

	public Sprite StreakPrizeBannerTexture { get	{
			return chests[ChestIndex]; }  }
	/// <summary>
	/// A lost streak always shows the first chest.
	/// </summary>
	public Sprite LostStreakPrizeBannerTexture { get { return chests[0]; } }

	public Sprite ChestLid { get{ return chestLidSprites[ChestIndex];} }
	public Sprite ChestBottom { get{ return chestBottomSprites[ChestIndex];} }
	#endregion

	#region Actions

	public void PreContinue()
	{
		// The trigger fires before Back pops the screen, and then the gameboard NUX starts.
		RaiseTrigger("PreContinueButton");

		Back();
		NewUserExperienceManager.StartDMSGameboardNUX();
	}

	public void PostContinue()
	{
		// A master win refreshes seasons and queues an immediate inventory update, then refreshes
		// vanity items once the inventory response arrives.
		if (_state == DMSPrePostDto.DisplayState.PostWinMaster)
		{
			CommonServiceFactory.GetService<DMSSeasonManager>().UpdateSeasons(true);
			NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().UpdateInventory(response =>
			{
				CommonServiceFactory.GetService<VanityItemManager>().UpdateVanityItems();
			}, NetworkRequestPriority.Immediate));	
		}

		// Each press moves one step, e.g. beating the last master of the last tier: first press
		// PostWinMaster to PostWinTier, second press to PostWinTower, third press rebuilds the
		// tower and pops back to it.
		if (_state == DMSPrePostDto.DisplayState.PostWinMaster && _data.tierComplete)
		{
			_state = DMSPrePostDto.DisplayState.PostWinTier;
			RaiseAllPropertiesChanged();
			animator.SetTrigger("Show/Tier");
		}
		else if (_state == DMSPrePostDto.DisplayState.PostWinTier && _data.towerComplete)
		{
			_state = DMSPrePostDto.DisplayState.PostWinTower;
			RaiseAllPropertiesChanged();
			animator.SetTrigger("Show/Tower");
			
		}
		else
		{
			// Get a hold of the TowerView
			var tv = CommonServiceFactory.GetService<Views>().DMSTowerView;

			//this is the only way to refresh the tower after winning it
			if (_state == DMSPrePostDto.DisplayState.PostWinTower)
			{
				// After a tower win the tower is rebuilt before the view stack pops back to it.
				tv.RebuildTower();
			}

			// Pops back to the tower view, and the animator returns to idle for the next showing.
			CommonServiceFactory.GetService<RootViewStack>().Pop(tv);
			animator.SetTrigger("Show/Idle");
		}
	}

	public void Back()
	{
		// In StreakInfo the tower view is unblocked before this screen is popped.
		if(_data != null && _data.state == DMSPrePostViewModel.DMSPrePostDto.DisplayState.StreakInfo){
            EnableTowerViewInteractivity();
		}
		CommonServiceFactory.GetService<RootViewStack>().Pop();
	}

    private void EnableTowerViewInteractivity()
    {
        DMSTowerViewModel tv = CommonServiceFactory.GetService<Views>().DMSTowerView;
        // Clearing IsLoading is what unblocks the tower view.
        tv.IsLoading = false;
    }
	#endregion
	public Sprite TierTexture { get { return _tierTexture; } }
	/// <summary>
	/// Live check with AdsManager on each read.
	/// </summary>
	public bool WatchVideo { get { return CommonServiceFactory.GetService<AdsManager>().IsIncentivizedAdAvailable(IncentivizedVideoContext.DmsResurrection); } }
	#region Fresh Start
	public void RequestDmsFreshStart()
	{
		// The button path uses the paid cost type; the ad path uses AdsVideoFree through the same
		// helper.
		RequestDmsFreshStartHelper(TowersManager.ResurrectionCostType.Paid);
	}
	public void DmsRestartGame()
	{
		DMSTowerViewModel dmsTower = CommonServiceFactory.GetService<DMSTowerViewModel>();
		// The tower is assigned before Refresh so the tower view refreshes with it before the
		// fresh start is issued.
		dmsTower.Tower = _data.tower;
		dmsTower.Refresh();
		dmsTower.IssueFreshStart();
	}
	private void RequestDmsFreshStartHelper(TowersManager.ResurrectionCostType costType)
	{
		// Make sure we have sufficient inventory
		int inventory = 0;
		int cost = 0;
		// Cost and inventory stay 0 when there is no cost key or the cost is not positive, so the
		// request goes ahead.
		if (_data.tower.Status.ResurrectionOption.CostKey != null && _data.tower.Status.ResurrectionOption.Cost > 0)
		{
			inventory = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(_data.tower.Status.ResurrectionOption.CostKey);
			cost = _data.tower.Status.ResurrectionOption.Cost;
		}

		// For example, a cost of 3 with 1 in inventory shows a shortfall of 2 and sends the player
		// to the BonusRollStore.
		if (inventory < cost)
		{
			var shortfall = cost - inventory;
			// The cost key itself is passed to the insufficient-inventory screen.
			var sprite = _data.tower.Status.ResurrectionOption.CostKey;
			var title = LocalizationManager.GetString("InsufficientDMSFreshStartInventoryAction");
			// Clicking on the dynamite should take them to the bonus roll screen to make sure they get the right kind.
			InsufficientInventoryViewModel.Show(shortfall, sprite, title, "BonusRollStore");
		}
		else
		{
			var zcopyOfTower = _data.tower;
			// The popup stays up until the server callback releases it.
			var popup = new IndeterminateOperationPopup(LocalizationManager.GetString("FreshStartRequestedPopup", "Refreshing your game...", "Displayed in DMS2 when a fresh start is being applied."));
			CommonServiceFactory.GetService<TowersManager>().RequestResurrectDMSGame(zcopyOfTower, costType, (success) =>
			{
				popup.ReleaseReservation();
				// A null result releases the popup and shows nothing more.
				if (success == null) return;
				if (success.Value)
				{
					// On success the FreshStart trigger plays.
					RaiseTrigger("FreshStart");
				}
				else
				{
					var evt = new AlertEvent();
					evt.Title = LocalizationManager.GetString("FreshStartDMSErrorTitle", "Sorry!", "The title of a popup message that's shown when the user encounters a server error while trying to resurrect a dms");
					evt.Message = LocalizationManager.GetString("FreshStartDMSErrorMessage", "There was an error while trying to restart your tower. Please try again soon.", "The popup message that's shown when the user encounters a server error while trying to resurrect a dms");
					DomainEvents.Raise(evt);
				}
			});
		}		
	}
	public void ResetDmsGame()
	{
		var zcopyOfTower = _data.tower;
		var popup = new IndeterminateOperationPopup();
		// On success the screen carries on as if the player had pressed continue.
		CommonServiceFactory.GetService<TowersManager>().RequestResetDMSGame(zcopyOfTower, false, (success) =>
		{
			popup.ReleaseReservation();
			if (success)
			{
				PostContinue();
			}
			else
			{
				var evt = new AlertEvent();
				evt.Title = LocalizationManager.GetString("ResetDMSErrorTitle", "Sorry!", "The title of a popup message that's shown when the user encounters a server error while trying to reset a dms");
				evt.Message = LocalizationManager.GetString("ResetDMSErrorMessage", "There was an error while trying to rewind your tower. Please try again soon.", "The title of a popup message that's shown when the user encounters a server error while trying to reset a dms");
				DomainEvents.Raise(evt);
			}
		});
	}

	public void RequestWatchVideo()
	{
		CommonServiceFactory.GetService<AdsManager>().ShowIncentivizedAd(IncentivizedVideoContext.DmsResurrection, rewarded =>
		{
			// The fresh start is requested only when the ad reports a reward.
			if (rewarded)
			{
				RequestDmsFreshStartHelper(TowersManager.ResurrectionCostType.AdsVideoFree);
			}	
		});
	}
	public string FreshStartCost //can't be used as a button (losing a streak anyway)
	{
		get
		{
			// Without a positive cost and a cost item the plain fresh-start label is shown.
			if (_data == null ||
				_data.tower == null ||
				_data.tower.Status.ResurrectionOption == null || 
				_data.tower.Status.ResurrectionOption.CostKey == null || 
				_data.tower.Status.ResurrectionOption.Cost <= 0) { return LocalizationManager.GetString("LabelFreshStart"); }
			 var powerupSprite = _data.tower.Status.ResurrectionOption.CostKey.GetSprite();
			 // The label, the cost and the cost item's sprite string are passed to LeanFormat with
			 // the "~ ~ ~" template.
			 return "~ ~ ~".LeanFormat(LocalizationManager.GetString("LabelFreshStartv2", "Fresh Start: ", "Shown on buttons that can be tapped to request a fresh start in DMS games, at a cost"), _data.tower.Status.ResurrectionOption.Cost, powerupSprite);
		}
	}
	#endregion
	/// <summary>
	/// Mirrors the DTO's rule: a resurrection option exists and the loss did not happen at a zero
	/// streak.
	/// </summary>
	public bool FreshStartAvailable { get { return _data != null && _data.freshStartAvailable; } }
	public IEnumerable<string> VanityItemRewards {
		get
		{
			if (_data == null) return Enumerable.Empty<string>();
			if (_data.state == DMSPrePostDto.DisplayState.Pre) return Enumerable.Empty<string>();
			if (_data.state == DMSPrePostDto.DisplayState.PostWinMaster) return Enumerable.Empty<string>();
			// Only a tier win lists vanity rewards, as their commodity keys; the query runs each
			// time it is enumerated.
			if (_data.state == DMSPrePostDto.DisplayState.PostWinTier) return _data.tier.TierRewards.Where(reward => StorefrontConstants.Credits.IsVanityItem((reward.CommodityKey))).Select(reward => reward.CommodityKey);
			return Enumerable.Empty<string>();
		}
	}

	public bool VanityItemRewardsAvailable { get { return VanityItemRewards.Any(); } }

	public bool TierPrizeBoxAvailable {
		get
		{
			// NullSafeEnumerable lets a tier with no reward list count as having no prize box.
			return _data != null && _state == DMSPrePostDto.DisplayState.PostWinTier  && _data.tier.TierRewards.NullSafeEnumerable().Where(reward => StorefrontConstants.Credits.IsVanityItem((reward.CommodityKey)) == false).Any();
		}
	}

	public bool TierPrizeBoxAndVanityItemsAvailable { get {
			return TierPrizeBoxAvailable && VanityItemRewardsAvailable;
		} }

	#region StreakRewards
	private string GetCommodityKeyForDynamicReward(int index)
	{
		// Returns null when the tower has no dynamic rewards or the index is past the rewards for
		// the current streak.
		if(_data == null || !_data.tower.HasDynamicRewards()) return null;
		var rewards = _data.tower.GetRewardModelForStreak(StreakLength);
		return rewards == null || index >= rewards.Count ? null : rewards[index].CommodityKey;
	}
	
	private string GetRewardSpriteStringForDynamicReward(int index)
	{
		var commodityKey = GetCommodityKeyForDynamicReward(index);
		// Turns the commodity key into its sprite string, or empty when there is no key.
		return string.IsNullOrEmpty(commodityKey)?string.Empty:commodityKey.GetSprite();
	}

	private string GetStreakReward(int rewardIndex, int tier)
	{
		// The key comes from the current streak's reward list, and its quantity is then looked up
		// in the given tier's chest.
		var commodityKey = GetCommodityKeyForDynamicReward(rewardIndex);

		if(string.IsNullOrEmpty(commodityKey)) return string.Empty;
		string value;
		try
		{
			// Needs a streak entry whose StreakCount equals StreakLength exactly and a reward with
			// the same key; if First finds none it throws, and the catch returns an empty string.
			var quantity = _data.tower.Tower.DynamicChestRewards[tier].StreakRewards.Where(reward =>
			                                                             {
				return reward.StreakCount == StreakLength;
			}).First().Rewards.Where(rm => rm.CommodityKey == commodityKey).First().Quantity;
			value = quantity.ToString();

		}catch(Exception e)
		{
			value = string.Empty;
		}

		return value;
	}

	/// <summary>
	/// Sprite strings for the first three dynamic rewards of the current streak.
	/// </summary>
	public string DynamicRewardKey0 { get { return GetRewardSpriteStringForDynamicReward(0); } }
	public string DynamicRewardKey1 { get { return GetRewardSpriteStringForDynamicReward(1); } }
	public string DynamicRewardKey2 { get { return GetRewardSpriteStringForDynamicReward(2); } }

	/// <summary>
	/// Grid of quantities: the first number is the reward index, the second the tier, e.g.
	/// Index1Reward2 is the second reward's quantity in tier 2.
	/// </summary>
	public string Index0Reward0 { get { 	return GetStreakReward(0, 0);		} }
	public string Index0Reward1 { get { 	return GetStreakReward(0, 1);		} }
	public string Index0Reward2 { get { 	return GetStreakReward(0, 2);		} }
	
	public string Index1Reward0 { get { 	return GetStreakReward(1, 0);		} }
	public string Index1Reward1 { get { 	return GetStreakReward(1, 1);		} }
	public string Index1Reward2 { get { 	return GetStreakReward(1, 2);		} }
	
	public string Index2Reward0 { get { 	return GetStreakReward(2, 0);		} }
	public string Index2Reward1 { get { 	return GetStreakReward(2, 1);		} }
	public string Index2Reward2 { get { 	return GetStreakReward(2, 2);		} }

	/// <summary>
	/// Day count for each tier with the localized suffix, or empty when GetDaysInEachTier returns
	/// -1.
	/// </summary>
	public string DaysTier0 { get { int days = GetDaysInEachTier(0); if (days == -1) { return string.Empty; } else { return string.Format(LocalizationManager.GetString("DayPostfix", "{0}D", "snippet displaying some amount of days. Ex: 34D, 1D, 3D"), days); } } }
	public string DaysTier1 { get { int days = GetDaysInEachTier(1); if (days == -1) { return string.Empty; } else { return string.Format(LocalizationManager.GetString("DayPostfix", "{0}D", "snippet displaying some amount of days. Ex: 34D, 1D, 3D"), days); } } }
	public string DaysTier2 { get { int days = GetDaysInEachTier(2); if (days == -1) { return string.Empty; } else { return string.Format(LocalizationManager.GetString("DayPostfix", "{0}D", "snippet displaying some amount of days. Ex: 34D, 1D, 3D"), days); }  } }

	public string PayAheadText { get {
			if (_data != null && _data.tower != null && _data.tower.Status.PayAheadCost != null)
			{
				string s = LocalizationManager.GetString("PayAheadDmsSnippet", "Use {0} to play now?",
				                                             "the snippet that plays in the skip wait time section of dms. {0} is the cost.");
				// The cost number and the cost item's sprite string are joined, then put into the
				// localized question.
				return string.Format(s, _data.tower.Status.PayAheadCost.Value + _data.tower.Status.PayAheadCostKey.GetSprite());
			}
        return string.Empty;
    } }

	public void PayAhead()
	{
		// Stops a double tap from popping twice or paying twice until the screen is enabled again.
		if(!_hasPressedPayAhead)
		{
			_hasPressedPayAhead = true;
			Back();
			CommonServiceFactory.GetService<Views>().DMSTowerView.DMSPayAhead();
		}
	}

	#endregion

	/// <summary>
	/// The lost-streak chest shows on every PostLoss, ties included.
	/// </summary>
	public bool ShowStreakLostChest { get { return _data != null && _data.state == DMSPrePostDto.DisplayState.PostLoss; } }

	#region DMSColoring
	private void SetMasterColors(string s1, string s2, string s3)
	{
		// Each out parameter takes the parsed value of one HTML color string.
		ColorUtility.TryParseHtmlString(s1, out _masterStrokeColor);
		ColorUtility.TryParseHtmlString(s2, out _masterBottomColor);
		ColorUtility.TryParseHtmlString(s3, out _masterTopColor);
	}
	#endregion
	/// <summary>
	/// Carries everything one showing of the screen needs; the view model writes its state back
	/// into it.
	/// </summary>
	public class DMSPrePostDto
	{
		public DisplayState state = DisplayState.None;
		// Could be null: to be initialized when user closes the DMS
		public GameModel gameModel;
		public MasterChallengeModel master;
		public TierModel tier;

		private TowerInfoModel _tower;
		/// <summary>
		/// A copy of the tower's streak count, taken when the tower is set; later changes to the
		/// status are not seen until tower is set again.
		/// </summary>
		private int _entryStreak;
		public TowerInfoModel tower
		{
			get { return _tower; }
			set
			{
				_tower = value;
				_entryStreak = (tower == null || tower.Status == null) ? 0 : tower.Status.StreakCount;
			}
		}

		public bool isTie
		{
			get
			{
				if (gameModel == null)
					return false;
				
				return gameModel.Status == PvEGameStatus.Tied;
			}
		}

		/// <summary>
		/// For example, entering with a streak of 4: the win states give 5, PostLoss gives 4 with a
		/// fresh start available and 0 without, and any other state gives 4.
		/// </summary>
		public int streakLength
		{
			get
			{
				// Depends on the enum's numbers: every state from PostWinMaster upward is a win.
				if (state >= DisplayState.PostWinMaster)
					return _entryStreak + 1;
				if (state == DisplayState.PostLoss)
					return freshStartAvailable ? _entryStreak : 0;
				return _entryStreak;
			}
		}

		/// <summary>
		/// A loss entered at a zero streak never offers a fresh start.
		/// </summary>
		public bool freshStartAvailable { get { return tower != null && tower.Status.ResurrectionOption != null && !zeroStreakLoss; } }
		public bool zeroStreakLoss { get { return state == DisplayState.PostLoss && _entryStreak == 0; } }
		// This is just a helper method. Ensure you null check against both
		// [tower] and [master] before calling this method
		public GamePlayerModel masterPlayer { get { return gameModel.Player2; } }

		// Note: If we add the ability to win v. real players in any mode,
		// we should probably rethink this method
		public int? playerScore { get { return (gameModel == null) ? null : (int?) gameModel.Player1.Score; } }
		public bool tierComplete
		{
			get
			{
				if (tower == null || master == null || tier == null) return false;
				// The cast to object makes this a reference comparison with the tier's last
				// master.
				return (((object) master) == tier.MasterChallenges.Last());
			}
		}

		public bool towerComplete
		{
			get
			{
				if (!tierComplete)
					return false;
				// Only when the tier is complete: also checks, by reference, that this is the
				// tower's last tier.
				return ((object) tier == tower.Tower.Tiers.Last());
			}
		}

		//Sets the display state to none without setting it to null for data checking when MME is around.
		public void ClearDisplayState()
		{
			state = DisplayState.None;
		}

		/// <summary>
		/// The numbers matter: streakLength compares with &gt;=, and the UI reads them through
		/// DisplayState.
		/// </summary>
		public enum DisplayState
		{
			None 		 = -3,
			StreakInfo   = -2,
			SkipWaitTime = -1,
			Pre  		 = 0,
			PostLoss 	 = 1,
			PostWinMaster= 2,
			PostWinTier  = 3,
			PostWinTower = 4,
		}
	}

	private Sprite _tierTexture;
}
