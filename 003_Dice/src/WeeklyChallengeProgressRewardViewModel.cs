/*
 * Shows the weekly challenge reward popup for two domain events. A milestone prize box fills one
 * of four layouts chosen by item count, while reaching the challenge goal shows the featured dice.
 * OnLoaded registers the instance and waits for WeeklyChallengeManager before registering the
 * event handlers, so no popup appears until that service exists. Each enable reloads the player's
 * vanity frame, picture and rank from current scores. HidePopup pops or removes the view and
 * clears the layout flags.
 */
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Common.RecurringChallenges;
using TorneVik.Dice.Common;

public class WeeklyChallengeProgressRewardViewModel : ViewModel
{
  private PrizeBoxDto _prizeBox;
  private WeeklyChallengeManager _weeklyChallengeManager;
  private TextureManager _textureManager;
  /// <summary>
  /// Indexed by content count minus one: element 0 holds the single-item layout and element 3 the
  /// four-item layout.
  /// </summary>
  public List<GameObject> PrizeLayout;
  private bool _isMegaBox;
  private UserService _userService;

  #region Data Binding
  /// <summary>
  /// True for the goal-earned popup and false for a milestone prize box; it switches which text
  /// PrizeTitle returns.
  /// </summary>
  private bool _isGoalReachedReward;
  private Sprite _diceReward;
  private Sprite _playerPicture;
  private Sprite _playerRank;
  private WeeklyChallengeStaticImages _wcStaticImages;
  private StaticImages _staticImages;
  private Sprite _playerVanityFrame;
  private bool _layout1Reward;
  private bool _layout2Reward;
  private bool _layout3Reward;
  private bool _layout4Reward;

  #endregion

  public WeeklyChallengeProgressRewardViewModel()
      : base()
  {
  }
  
  protected override void OnEnable()
  {
    base.OnEnable();

    // Shows the default frame at once, then swaps in the equipped frame when it loads.
    GetVanityFrame();

    //Get the Player's data
    var currentPlayer = DataTransferObjectShims.DeviceUserInfoToPlayerDto(Singleton<UserService>.Instance.User);
    if (currentPlayer != null)
    {
      // The picture loads only when a medium URL exists; otherwise PlayerPicture falls back to the
      // temporary or default sprite.
      if (currentPlayer.PictureUrlMedium != null)
      {
        _textureManager.GetSpriteAsync(currentPlayer.PictureUrlMedium, true, texture =>
        {
          _playerPicture = texture;
          RaisePropertyChanged("PlayerPicture", PlayerPicture);
        });
      }
    }

    //Get player's rank
    List<int> rankedBuddies = new List<int>();
    // The player's own score sits in the same list as the buddies' progress values.
    rankedBuddies.Add(_weeklyChallengeManager.RealTimeScore);

    if (_weeklyChallengeManager.CurrentChallengeBuddies != null)
    {
      foreach (RecurringChallengeBuddyDto buddy in _weeklyChallengeManager.CurrentChallengeBuddies)
      {
        rankedBuddies.Add(buddy.Progress);
      }
    }

    // Sorting then reversing gives descending order, so the list index is the rank. For example,
    // an own score of 40 with buddies at 70, 40 and 10 gives [70, 40, 40, 10], and IndexOf(40) is
    // 1, so ties take the better position.
    rankedBuddies.Sort();
    rankedBuddies.Reverse();

    // The rank sprite is assigned once the images service is available.
    ServiceUtility.WaitForService<WeeklyChallengeStaticImages>(weeklyChallengeStaticImages =>
    {
      _wcStaticImages = weeklyChallengeStaticImages;
      _playerRank = _wcStaticImages.GetWeeklyChallengeRank(rankedBuddies.IndexOf(_weeklyChallengeManager.RealTimeScore));
    });
  }

  protected virtual void OnLoaded()
  {
    CommonServiceFactory.Register<WeeklyChallengeProgressRewardViewModel>(this);
    _staticImages = CommonServiceFactory.GetService<StaticImages>();

    // Handlers are registered only after the manager arrives, because they read it.
    ServiceUtility.WaitForService<WeeklyChallengeManager>(weeklyChallengeManager =>
    {
      _weeklyChallengeManager = weeklyChallengeManager;
      _textureManager = CommonServiceFactory.GetService<TextureManager>();
      _isGoalReachedReward = false;
      RegisterEventHandlers();
    });

    ServiceUtility.WaitForService<UserService>(userService =>
    {
      _userService = userService;
    });
  }

  private void SetPrizeLayoutContent()
  {
    // Exactly one flag becomes true for one to four items, and any other count leaves all four
    // false.
    _layout1Reward = _prizeBox.Contents.Count == 1;
    _layout2Reward = _prizeBox.Contents.Count == 2;
    _layout3Reward = _prizeBox.Contents.Count == 3;
    _layout4Reward = _prizeBox.Contents.Count == 4;

    RaisePropertyChanged("Layout1Reward", Layout1Reward);
    RaisePropertyChanged("Layout2Reward", Layout2Reward);
    RaisePropertyChanged("Layout3Reward", Layout3Reward);
    RaisePropertyChanged("Layout4Reward", Layout4Reward);

    //Each layout will have a GameObject with the related content to show
    //Grab the related GameObject and assign its content before showing the reward
    var prizeContentGameObject = PrizeLayout[_prizeBox.Contents.Count - 1];
    List<WeeklyChallengeMilestonePrizeContentModel> mainContentList = _weeklyChallengeManager.GetMilestonePrizeBoxContent(_prizeBox);

    //Set player vanity items here
    WeeklyChallengeMilestonePrizeContentViewModel[] weeklyChallengeMilestonePrizeContentViewModelArray = prizeContentGameObject.GetComponentsInChildren<WeeklyChallengeMilestonePrizeContentViewModel>();
    int index = 0;

    //if box doesn't have vanity frames then assign boxes directly
    if (_weeklyChallengeManager.DoesPrizeBoxContainVanityItem(mainContentList) == false)
    {
      foreach (WeeklyChallengeMilestonePrizeContentViewModel layout in weeklyChallengeMilestonePrizeContentViewModelArray)
      {
        layout.SetData(mainContentList[index]);
        index++;
      }
    }
    else
    {//Set vanity frame first followed by other content in the box
      WeeklyChallengeMilestonePrizeContentViewModel vanityLayoutGameObj = null;
      WeeklyChallengeMilestonePrizeContentModel vanityWeeklyChallengeMilestonePrizeContentModelData = null;
      List<WeeklyChallengeMilestonePrizeContentViewModel> weeklyChallengeMilestonePrizeContentViewModelList = new List<WeeklyChallengeMilestonePrizeContentViewModel>();
      List<WeeklyChallengeMilestonePrizeContentModel> weeklyChallengeMilestonePrizeContentModelList = new List<WeeklyChallengeMilestonePrizeContentModel>();

      //First set vanity frame
      foreach (WeeklyChallengeMilestonePrizeContentViewModel layout in weeklyChallengeMilestonePrizeContentViewModelArray)
      {
        if (layout.isVanityHolder == true)
        {
          vanityLayoutGameObj = layout;
        }
        else
        {
          weeklyChallengeMilestonePrizeContentViewModelList.Add(layout);
        }
      }

      // The same split applies to content: the last vanity item found is used, and the others keep
      // their order.
      foreach (WeeklyChallengeMilestonePrizeContentModel prizeContentModel in mainContentList)
      {
        if (_weeklyChallengeManager.IsPrizeVanityItem(prizeContentModel))
        {
          vanityWeeklyChallengeMilestonePrizeContentModelData = prizeContentModel;
        }
        else
        {
          weeklyChallengeMilestonePrizeContentModelList.Add(prizeContentModel);
        }
      }

      // Vanity data is set only when both a holder view and a vanity item were found.
      if (vanityLayoutGameObj != null & vanityWeeklyChallengeMilestonePrizeContentModelData != null) {
        vanityLayoutGameObj.SetData(vanityWeeklyChallengeMilestonePrizeContentModelData);
      }

      //Set other content
      foreach (WeeklyChallengeMilestonePrizeContentViewModel layout in weeklyChallengeMilestonePrizeContentViewModelList)
      {
        // Views beyond the number of non-vanity items stay unassigned. For example, three plain
        // views and two items fill only the first two.
        if (index < weeklyChallengeMilestonePrizeContentModelList.Count)
        {
          layout.SetData(weeklyChallengeMilestonePrizeContentModelList[index]);
          index++;
        }
      }
    }
  }

  private void GetVanityFrame()
  {
    _playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
    RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);

    var vim = CommonServiceFactory.GetService<VanityItemManager>();
    // The coroutine finds the equipped key in the VanityFrames domain, then the sprite loads
    // asynchronously and replaces the default.
    StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", key =>
    {
      vim.LoadVanityFrameSpriteFromCommodityKey(key, texture =>
      {
        _playerVanityFrame = texture;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
      });
    }));
  }

  public void HidePopup()
  {
    // If this popup is on top, popping it is enough. Otherwise an active popup is removed from the
    // stack and transitioned out directly, and an inactive one is left alone.
    if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
    {
      CommonServiceFactory.GetService<RootViewStack>().Pop();
      HideLayouts();
    }
    else if(isActiveAndEnabled)
    {
      CommonServiceFactory.GetService<RootViewStack>().Remove(this, false);
      TransitionOut();
      HideLayouts();
    }
  }

  private void HideLayouts()
  {
    _layout1Reward = false;
    _layout2Reward = false;
    _layout3Reward = false;
    _layout4Reward = false;

    RaisePropertyChanged("Layout1Reward", Layout1Reward);
    RaisePropertyChanged("Layout2Reward", Layout2Reward);
    RaisePropertyChanged("Layout3Reward", Layout3Reward);
    RaisePropertyChanged("Layout4Reward", Layout4Reward);
  }

  private void RegisterEventHandlers()
  {
    DomainEvents.RegisterDomainEventHandler<WeeklyChallengeRewardReceivedEvent>((evt) =>
    {
      // A prize box event always resets to the milestone variant.
      _isGoalReachedReward = false;
      _isMegaBox = evt.IsMegaBox;
      if (evt.PrizeBox != null)
      {
        _prizeBox = evt.PrizeBox;

        // The content count must be 1 to 4 to index PrizeLayout; the matching layout object is
        // activated before its content is assigned.
        PrizeLayout[_prizeBox.Contents.Count - 1].SetActive(true);
        SetPrizeLayoutContent();
      }

      RaisePropertyChanged("HeaderTitle", HeaderTitle);
      RaisePropertyChanged("PrizeTitle", PrizeTitle);
      RaisePropertyChanged("PlayerScore", PlayerScore);
      RaisePropertyChanged("PlayerName", PlayerName);
      RaisePropertyChanged("IsGoalReachedReward", IsGoalReachedReward);
      RaisePropertyChanged("IsMegabox", IsMegabox);

      // Pushed after all raises, so the popup opens with current text.
      CommonServiceFactory.GetService<RootViewStack>().Push(this, true, true);

    });

    DomainEvents.RegisterDomainEventHandler<WeeklyChallengeGoalEarnedEvent>((evt) =>
    {
      _isGoalReachedReward = true;
      RaisePropertyChanged("HeaderTitle", HeaderTitle);
      RaisePropertyChanged("PrizeTitle", PrizeTitle);
      RaisePropertyChanged("PlayerScore", PlayerScore);
      RaisePropertyChanged("PlayerName", PlayerName);
      RaisePropertyChanged("IsGoalReachedReward", IsGoalReachedReward);
      RaisePropertyChanged("IsMegabox", IsMegabox);

      // The goal event reads the featured item directly, so the current challenge and its featured
      // item must be set.
      CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(_weeklyChallengeManager.CurrentChallenge.FeaturedItem.CommodityKey, texture =>
      {
        _diceReward = texture;
        RaisePropertyChanged("DiceReward", _diceReward);
      });

      CommonServiceFactory.GetService<RootViewStack>().Push(this, true, true);

      // The inventory refresh is queued. A failure raises a localized alert, and success refreshes
      // vanity items.
      NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().UpdateInventory(inventoryError =>
      {
        if (inventoryError != null)
        {
          var alert = new AlertEvent();
          alert.Title = LocalizationManager.GetString("InventoryRefreshError", "Sorry!", "Shown as the title of a popup message when there's an error refreshing the player's inventory");
          alert.Message = LocalizationManager.GetString("InventoryRefreshErrorMessage", "We ran into an error while updating your account. Please try again in a moment.", "Shown as the body of a popup message when there's an error refreshing the player's inventory");
          DomainEvents.Raise(alert);
        }
        else
        {
          CommonServiceFactory.GetService<VanityItemManager>().UpdateVanityItems();
        }
      }), NetworkRequestPriority.Normal);

    });
  }

  #region Data Binding

  public bool IsMegabox
  {
    get { return _isMegaBox; }
  }

  public string PrizeTitle
  {
    get
    {
      if (!_isGoalReachedReward)
      {
        if (!_isMegaBox)
        {
          return LocalizationManager.GetString("WeeklyChallengeUnlockPrize", "You've unlocked a prize box!", "This message is shown when a user get a prize box for a completed milestone.").ToUpper();
        }
        else
        {
          return LocalizationManager.GetString("WeeklyChallengeUnlockMega", "You've unlocked a mega box!", "This message is shown when a user get a mega box for a completed milestone.").ToUpper();
        }
      }
      else
      {
        var itemName = string.Empty;

        // The item name stays empty when the commodity manifest has not loaded.
        var manifest = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest;
        if (manifest != null)
        {
          itemName = (manifest.GetCommodity(_weeklyChallengeManager.CurrentChallenge.FeaturedItem.CommodityKey) as DiceCommodityDto).Name;
        }

        return string.Format(LocalizationManager.GetString("WcGoalUnlocked"), itemName);
      }
    }
  }

  public string HeaderTitle
  {
    get { return LocalizationManager.GetString("ScratcherWinTitle"); }
  }

  public string PlayerName
  {
    get {
      if (_userService.User != null)
      {
        return _userService.User.DisplayName;
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public string PlayerScore
  {
    get {
      if(_weeklyChallengeManager != null && _weeklyChallengeManager.CurrentChallenge != null)
      {
        return _weeklyChallengeManager.RealTimeScore.ToString();
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public string MilestoneScore
  {
    get {
      if (_weeklyChallengeManager != null)
      {
        // Reads _prizeBox, so it needs a prize box from an earlier reward event.
        return _weeklyChallengeManager.GetMilestoneFromPrizeId(_prizeBox.Id).Score.ToString();
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public bool IsGoalReachedReward
  {
    get { return _isGoalReachedReward; }
  }

  public Sprite DiceReward
  {
    get { return _diceReward; }
  }

  public Sprite PlayerPicture
  {
    get {
      // Priority is the temporary profile sprite first, then a default by user id (-1 with no
      // user) while no picture has loaded, then the loaded picture.
      if (DynamicImages.PlayerTempProfileSprite != null)
      {
				return DynamicImages.PlayerTempProfileSprite;
      }
      else if (_playerPicture == null && _staticImages != null)
      {
        return _staticImages.GetDefaultProfilePicture(_userService.User != null ? _userService.User.Id : -1);
      }

      return _playerPicture;
    }
  }

  public Sprite PlayerRankSprite
  {
    get { return _playerRank; }
  }

  public Sprite PlayerVanityFrame
  {
    get { return _playerVanityFrame; }
  }

  public bool Layout1Reward
  {
    get { return _layout1Reward; }
  }
  public bool Layout2Reward
  {
    get { return _layout2Reward; }
  }
  public bool Layout3Reward
  {
    get { return _layout3Reward; }
  }
  public bool Layout4Reward
  {
    get { return _layout4Reward; }
  }

  #endregion
}
