/*
 * Drives the weekly challenge info popup. It reads the current challenge, score progress and time
 * left live from the shared WeeklyChallengeManager, and caches the rest in fields: completion
 * state, reward dice name, rarity flags, unlock text and time-left colours. Bound views are
 * updated through RaisePropertyChanged. OnLoaded registers the instance and fetches the manager.
 * Start pushes the initial values and then follows the manager's change events. HidePopup and
 * OnDisable reset the static flag that lobby cells use to block repeat milestone popups.
 */
using System;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Dice.Client;
using TorneVik.Common;
using TorneVik.Client.Services;
using RentaFen;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using TorneVik.Common.RecurringChallenges;

public class WeeklyChallengeInfosViewModel : ViewModel
{
    #region Attributes
    private Color _weeklyChallengeTimeLeftTextColor;
    private Color _weeklyChallengeClockTimerColor;
    private bool _weeklyChallengeCompleted;
    private WeeklyChallengeManager _weeklyChallengeManager;
    private Sprite _face1;
    private Sprite _face2;
    private Sprite _face3;
    private Sprite _face4;
    private Sprite _face5;
    private Sprite _face6;
    private Sprite _diceReward;
    private bool _rarity1;
    private bool _rarity2;
    private bool _rarity3;
    private string _diceName;
    private string _unlockText;
    #endregion
    #region Public Properties
    /// <summary>
    /// Reads straight from the manager; the empty setter discards any assigned value, so the bar
    /// only moves when the manager's progress changes.
    /// </summary>
    public float WeeklyScoreProgress { get { return _weeklyChallengeManager.CurrentChallengeProgress; } set {}}
    public string WeeklyScoreProgressFormatted { get { return _weeklyChallengeManager.CurrentChallengeFormattedProgress; } }

    public string WeeklyChallengeTimeLeft { get { return _weeklyChallengeManager.CurrentChallengeTimeLeft; } }

    /// <summary>
    /// Looks the name up in the commodity manifest on every read and gives an empty string when
    /// there is no challenge; DiceName below returns the cached copy set by SetDiceName instead.
    /// </summary>
    public string Dicename { get{ return (Challenge == null ? string.Empty : CommonServiceFactory.GetService<CommodityService<TorneVik.Dice.Common.DiceCommodityDto>>().CommodityManifest.GetCommodity(Challenge.FeaturedItem.CommodityKey).Name); } }

    /// <summary>
    /// Gives 0 when the featured key is null or empty, and also when the manifest entry has no
    /// StoreRarity, through the trailing null-coalescing operator.
    /// </summary>
    public int Rarity { get { return (string.IsNullOrEmpty(Challenge.FeaturedItem.CommodityKey) ? 0 : CommonServiceFactory.GetService<CommodityService<TorneVik.Dice.Common.DiceCommodityDto>>().CommodityManifest.GetCommodity(Challenge.FeaturedItem.CommodityKey).StoreRarity) ?? 0; } }

    public bool Rarity1 { get { return _rarity1; }}
    public bool Rarity2 { get { return _rarity2; }}
    public bool Rarity3 { get { return _rarity3; }}

    public string UnlockText { get { return _unlockText; }}

    public string GoalString { get { return Challenge == null ? string.Empty : string.Format(LocalizationManager.GetString("WeeklyChallengeScore"), Challenge.Goal); } }
    public Color WeeklyChallengeTimeLeftTextColor{ get{ return _weeklyChallengeTimeLeftTextColor; } }
    public Color WeeklyChallengeClockTimerColor{ get{ return _weeklyChallengeClockTimerColor; } }
    public bool WeeklyChallengeCompleted {get {return _weeklyChallengeCompleted;}}

    public Sprite Face1 {get {return _face1;}}
    public Sprite Face2 {get {return _face2;}}
    public Sprite Face3 {get {return _face3;}}
    public Sprite Face4 {get {return _face4;}}
    public Sprite Face5 {get {return _face5;}}
    public Sprite Face6 {get {return _face6;}}
    /// <summary>
    /// Fetched from the manager on every access, so each null check in this class sees the
    /// manager's current challenge rather than a snapshot.
    /// </summary>
    public RecurringChallengeDto Challenge {get {return _weeklyChallengeManager.CurrentChallenge;}}
    public Sprite DiceReward {get{return _diceReward;}}
    public string HeaderTitle {get {return LocalizationManager.GetString("WeeklyPrize");}}
    public string DiceName {get{return _diceName;}}
    #endregion
    #region Public Methods
    public WeeklyChallengeInfosViewModel()
    {
    }

    /// <summary>
    /// Every property and method here reads _weeklyChallengeManager, so this assignment has to
    /// happen before Start or any binding touches them. It also registers the instance with the
    /// service factory and resets colours, faces and the name to blank defaults.
    /// </summary>
    private void OnLoaded()
    {
        CommonServiceFactory.Register<WeeklyChallengeInfosViewModel>(this);
        _weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
        _weeklyChallengeTimeLeftTextColor = new Color(0, 0, 0, 1);
        _weeklyChallengeClockTimerColor = new Color(0, 0, 0, 1);
        _weeklyChallengeCompleted = false;

        _face1 = null;
        _face2 = null;
        _face3 = null;
        _face4 = null;
        _face5 = null;
        _face6 = null;

        _diceReward = null;
        _diceName = string.Empty;
    }

    private void SetChallengeScore()
    {
        if (Challenge != null)
        {
            // A score equal to the goal counts as complete; for example RealTimeScore 500 against
            // Goal 500 sets the flag, while 499 raises the progress values instead.
            _weeklyChallengeCompleted = _weeklyChallengeManager.RealTimeScore >= Challenge.Goal;

            if (_weeklyChallengeCompleted)
                RaisePropertyChanged("WeeklyChallengeCompleted", WeeklyChallengeCompleted);
            else
            {
                RaisePropertyChanged("WeeklyScoreProgressFormatted", WeeklyScoreProgressFormatted);
                RaisePropertyChanged("WeeklyScoreProgress", WeeklyScoreProgress);
            }
        }
    }

    private void UpdateWarningDate()
    {
        // CompareTo above -1 means the approximate server time is equal to or later than the
        // warning date; a challenge without a warning date keeps the default colours.
        if (Challenge.WarningDate != null && TorneVik.Client.Services.NetworkService.ApproximateServerTime.CompareTo(Challenge.WarningDate.Value) > -1 )
        {
            // The text and the clock icon share one colour, and both are raised so each bound
            // element refreshes.
            _weeklyChallengeTimeLeftTextColor = _weeklyChallengeClockTimerColor = new Color(255, 0, 0, 1);

            RaisePropertyChanged("WeeklyChallengeTimeLeftTextColor", _weeklyChallengeTimeLeftTextColor);
            RaisePropertyChanged("WeeklyChallengeClockTimerColor", _weeklyChallengeClockTimerColor);
        }
    }

    private void SetRewardDice()
    {
        if (Challenge != null)
        {
            if (Challenge.FeaturedItem != null &&
                Challenge.FeaturedItem.CommodityKey != null)
            {
                // The sprite fetch runs as a coroutine, so the faces arrive later. The callback
                // indexes slots 0 to 5 and needs an array with at least six entries.
                StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(Challenge.FeaturedItem.CommodityKey, false, delegate(Sprite[] textures) {
                    RaisePropertyChanged("Face1", textures[0]);
                    RaisePropertyChanged("Face2", textures[1]);
                    RaisePropertyChanged("Face3", textures[2]);
                    RaisePropertyChanged("Face4", textures[3]);
                    RaisePropertyChanged("Face5", textures[4]);
                    RaisePropertyChanged("Face6", textures[5]);
                 }));
            }
        }
    }

    private void SetDiceName()
    {
        // Assumes FeaturedItem is non-null; Start calls this only inside its FeaturedItem check.
        _diceName = CommonServiceFactory.GetService<CommodityService<TorneVik.Dice.Common.DiceCommodityDto>>().CommodityManifest.GetCommodity(Challenge.FeaturedItem.CommodityKey).Name;
        RaisePropertyChanged("Dicename", DiceName);
    }

    private void SetRarity()
    {
        if (CommonServiceFactory.GetService<CommodityService<TorneVik.Dice.Common.DiceCommodityDto>>().CommodityManifest.GetCommodity(Challenge.FeaturedItem.CommodityKey).StoreRarity != null)
        {
            // Builds cumulative flags, so rarity 2 turns on Rarity1 and Rarity2 but not Rarity3,
            // and only exactly 3 lights all three.
            _rarity1 = (Rarity >= 1) ? true : false;
            _rarity2 = (Rarity >= 2) ? true : false;
            _rarity3 = (Rarity == 3) ? true : false;

            RaisePropertyChanged("Rarity1", Rarity1);
            RaisePropertyChanged("Rarity2", Rarity2);
            RaisePropertyChanged("Rarity3", Rarity3);
        }
    }

    private void SetUnlockText()
    {
        // Starts from the goal text and swaps in the unlocked message when complete. This reads
        // _weeklyChallengeCompleted and _diceName, so SetChallengeScore and SetDiceName must run
        // first, as Start orders them.
        _unlockText = string.Format(LocalizationManager.GetString("WeeklyChallengeUnlockText"), Challenge.Goal);
        if (_weeklyChallengeCompleted)
        {
            _unlockText = string.Format(LocalizationManager.GetString("WcGoalUnlocked"), DiceName);
        }
        RaisePropertyChanged("UnlockText", UnlockText);
    }

    protected override void Start()
    {
        base.Start();

        // Without a current challenge, nothing is subscribed or raised, and the popup keeps the
        // defaults from OnLoaded.
        if (Challenge != null)
        {
            // The manager's time-left tick only re-raises the text, while a challenge update
            // recomputes completion. Other property names are ignored.
            _weeklyChallengeManager.OnPropertyChanged += delegate(string propertyName)
            {
                 switch (propertyName)
                {
                    case "WeeklyChallengeTimeLeftUpdate":
                        RaisePropertyChanged("WeeklyChallengeTimeLeft", WeeklyChallengeTimeLeft);
                        break;
                    case "WeeklyChallengeUpdate":
                        SetChallengeScore();
                        break;
                 }
             };

            // The order matters: completion and the dice name feed SetUnlockText at the end.
            SetChallengeScore();
            SetRewardDice();
            if (Challenge.FeaturedItem != null)
            {
                SetDiceName();
                SetRarity();
            }
            SetUnlockText();
        }
    }

    public void HidePopup()
    {
        // Pops only when this popup is on top of the stack, so another view above it is not
        // removed by mistake.
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop();
        }
        // Cleared in every case so lobby cells can open milestone info again; OnDisable clears it
        // too when the popup is hidden another way.
        WeeklyChallengeLobbyCellViewModel.MilestonePressed = false;
    }

    public void OnDisable()
    {
        WeeklyChallengeLobbyCellViewModel.MilestonePressed = false;
    }

    #endregion
}
