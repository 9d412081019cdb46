/*
 * Extends the help screen with weekly challenge texts and the featured dice image. Start fetches
 * WeeklyChallengeManager, subscribes to its ready and update notifications, then tries to load the
 * thumbnail at once. Each attempt needs a current challenge with a featured item, and the
 * asynchronous callback stores the sprite and sets VanityItemLoaded. OnLoaded registers the
 * instance as a service.
 */
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using System.Text;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class WeeklyChallengeHelpScreenViewModel : HelpScreenViewModel
{
  private Sprite _diceReward;
  private bool _vanityItemLoaded = false;
  private WeeklyChallengeManager _weeklyChallengeManager;

  public WeeklyChallengeHelpScreenViewModel()
      : base()
  {
  }

  protected override void Start()
  {
    base.Start();
    // Reset on each Start, so the view reports no image until a thumbnail callback arrives.
    _vanityItemLoaded = false;
    _weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();

    InitWCManagerPropertyChangedHandler();
    SetChallengeRewardDice();
  }

  private void OnLoaded()
  {
    CommonServiceFactory.Register<WeeklyChallengeHelpScreenViewModel>(this);
  }

  private void InitWCManagerPropertyChangedHandler()
  {
    _weeklyChallengeManager.OnPropertyChanged += propertyName =>
    {
      // Only these two property names trigger a reload; any other change is ignored.
      if (propertyName == "WeeklyChallengeReady" || propertyName == "WeeklyChallengeUpdate")
      {
        SetChallengeRewardDice();
      }
    };
  }

  private void SetChallengeRewardDice()
  {
    // CurrentChallenge may not be set yet; the ready handler loads the dice once it arrives.
    if (_weeklyChallengeManager.CurrentChallenge != null && _weeklyChallengeManager.CurrentChallenge.FeaturedItem != null)
    {
      CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(_weeklyChallengeManager.CurrentChallenge.FeaturedItem.CommodityKey, texture =>
      {
        _diceReward = texture;
        _vanityItemLoaded = true;
        // Both values are raised together after the callback, so bindings see the sprite and the
        // loaded flag at the same time.
        RaisePropertyChanged("DiceReward", _diceReward);
        RaisePropertyChanged("VanityItemLoaded", _vanityItemLoaded);
      });
    }
  }

  #region Data Binding
  /// <summary>
  /// Page titles and contents are plain localization lookups by key.
  /// </summary>
  public string WcHelpPage1Title
  {
    get { return LocalizationManager.GetString("WcHelpPage1Title"); }
  }

  public string WcHelpPage2Title
  {
    get { return LocalizationManager.GetString("WcHelpPage2Title"); }
  }

  public string WcHelpPage3Title
  {
    get { return LocalizationManager.GetString("WcHelpPage3Title"); }
  }

  public string WcHelpPage1Content
  {
    get { return LocalizationManager.GetString("WcHelpPage1Content"); }
  }

  public string WcHelpPage2Content
  {
    get { return LocalizationManager.GetString("WcHelpPage2Content"); }
  }

  public string WcHelpPage3Content
  {
    get { return LocalizationManager.GetString("WcHelpPage3Content"); }
  }

  public Sprite DiceReward
  {
    get { return _diceReward; }
  }

  public bool VanityItemLoaded
  {
    get { return _vanityItemLoaded; }
  }

  #endregion
}
