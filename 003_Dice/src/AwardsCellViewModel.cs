/*
 * Backs one cell in an awards list and exposes an AchievementWithProgress as bindable text,
 * images, progress and reward values. SetData stores the achievement, resets the claim state and
 * resolves the achievement's group for the image. When the achievement has an end time, SetData
 * also starts a timer that refreshes once per second; dummy entries only set a flag. Most view
 * properties are computed on every read, so SetData raises a change with a null name after each
 * update. ClaimAward records completion through AwardsManager and raises a claimed event,
 * rate-limited across all cells by a shared static timestamp.
 */
using UnityEngine;
using System;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using System.Collections;
using System.Text;
using Dice.Client.Modules.Achievements;
using Dice.Client;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;

public class AwardsCellViewModel : ViewModel
{
    /// <summary>
    /// Optional effect spawned at the pointer on claim; when it is null, claiming shows no effect.
    /// </summary>
    [SerializeField]
    private GameObject _claimEffectsPrefab;

    private Sprite _achievementImage;
    private bool _hasClaimed;

    protected Coroutine _updateTimerCoroutine;
    /// <summary>
    /// Shared by all cells and reset before each use, so it carries nothing from one read to the
    /// next.
    /// </summary>
    static StringBuilder _builder = new StringBuilder();

    private AchievementGroup _group;
    /// <summary>
    /// AchievementImage asks StaticImages for a group image only when this is true.
    /// </summary>
    private bool _hasGroup;
    AwardsMenuViewModel _parentView;

    private bool _isDummyAchievement;

    /// <summary>
    /// Static, so the delay applies across every cell: after one claim, no cell can claim again for
    /// _minClaimDelay seconds.
    /// </summary>
    static float _lastClaimTime;
    const float _minClaimDelay = 3f;

    protected override void Start()
    {
        base.Start();
        // UpdateTimer reads this parent's IsVisible, so the cell is expected to sit under an
        // AwardsMenuViewModel.
        _parentView = GetComponentInParent<AwardsMenuViewModel>();
    }

    protected IEnumerator UpdateTimer()
    {
        // Loops until stopped, refreshing the countdown text each second only while the parent
        // menu is visible.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (_parentView.IsVisible)
            {
                RaisePropertyChanged("EndTimerText", EndTimerText);
            }
        }
    }

    public override void SetData(object data)
    {
        Achievement = (AchievementWithProgress)data;
        _hasClaimed = false;
        _isDummyAchievement = false;

        // Only non-dummy achievements with metadata get a group and a timer.
        if (Achievement != null && Achievement.Metadata != null && Achievement.GetIsDummy() == false)
        {
            AchievementGroupMetadata groupData = Achievement.GetAchievementGroupMetaData();
            if (groupData != null)
            {
                _group = groupData.AchievementGroup;
                _hasGroup = true;
            }

            if (Achievement.ValidTo.HasValue)
            {
                this.StartOrRestartCoroutine(ref _updateTimerCoroutine, UpdateTimer());
            }
        }
        else if(Achievement.GetIsDummy())
        {
            _isDummyAchievement = true;
            RaisePropertyChanged("IsDummyAchievement", IsDummyAchievement);
        }

        // A null property name notifies every bound property at once, since most getters compute
        // from Achievement.
        RaisePropertyChanged(null, null);
    }

    public bool IsDummyAchievement { get { return _isDummyAchievement; } }

    #region View Properties

    /// <summary>
    /// Turns false as soon as ClaimAward sets _hasClaimed, before the achievement's own status
    /// changes.
    /// </summary>
    public bool Claimable
    {
        // Only an award ready for completion can be claimed.
        get { return Achievement != null && Achievement.Status == AchievementStatus.ReadyForCompletion && !_hasClaimed; }
    }

    public Sprite AchievementImage
    {
        get
        {
            // With no group and a non-null achievement, the last computed image is returned
            // unchanged.
            if (_hasGroup)
            {
                _achievementImage = CommonServiceFactory.GetService<StaticImages>().AchievementImageSprite(_group, Achievement.Status == AchievementStatus.ClientMarkedReadyForCompletion, Achievement.Scope);
            }
            else if (Achievement == null)
            {
                _achievementImage = null;
            }
            return _achievementImage;
        }
    }

    public string AchievementTitleText
    {
        get
        {
            if (Achievement != null)
            {
                if (ShowProgress && Achievement.Status != AchievementStatus.ClientMarkedReadyForCompletion)
                {
                    // Progress is appended in color; e.g. a title with 3 of 5 done gets "(3/5)"
                    // after it, tinted with the theme entry or the green fallback.
                    string progressString = string.Format("({0}/{1})", Achievement.MetricProgress, Achievement.MetricQuantity);
                    Color progressColor = new Color32(20, 152, 65, 255); // default color
                    ColorDatabaseEntry entry = ColorDatabase.Asset.GetEntry("WBThemeColorProgressEmbeddedOnTitle");
                    // The color database entry overrides the hard-coded green when present.
                    progressColor = entry == null ? progressColor : entry.colorValue;
                    progressString = CommodityStringHelper.ColorString(progressString, progressColor);

                    _builder.Length = 0;
                    _builder.Append(Achievement.Title).Append(progressString);

                    return _builder.ToString();
                }

                return Achievement.Title;
            }

            return string.Empty;
        }
    }

    public string AchievementTitle
    {
        get { return Achievement != null ? Achievement.Title : string.Empty; }
    }

    public long ProgressAmount
    {
        get { return Achievement != null ? Achievement.MetricProgress : 0; }
    }
    
    public int MaximumProgressNeeded
    {
        get { return Achievement != null ? Achievement.MetricQuantity : 0; }
    }

    public bool ShowProgress { get { return Achievement != null && Achievement.Status != AchievementStatus.ClientMarkedReadyForCompletion && Achievement.ShowProgress; } }
    public float AchievementProgress
    {
        get
        {
            // Fraction of the goal reached, e.g. MetricProgress 3 of MetricQuantity 4 gives 0.75;
            // zero when progress is hidden or the client has marked the achievement ready.
            return Achievement != null && Achievement.ShowProgress && Achievement.Status != AchievementStatus.ClientMarkedReadyForCompletion ?
                (float)Achievement.MetricProgress / Achievement.MetricQuantity :
                0;
        }
        set { }
    }

    public void DailyGoalTapped()
    {
        DomainEvents.Raise(new DailyGoalTappedEvent(Achievement));
    }

    public string AchievementDescription
    {
        get { return Achievement != null ? Achievement.Description : string.Empty; }
    }
    
    public string EndTimerText
    {
        get
        {
            string value = null;
            if (Achievement != null)
            {
                if (Achievement.ValidTo.HasValue)
                {
                    // Measured against approximate server time, so the countdown follows the
                    // server clock; once the end time passes, the text is null.
                    TimeSpan timeLeft = Achievement.ValidTo.Value - NetworkService.ApproximateServerTime;
                    if (timeLeft.TotalSeconds > 0)
                    {
                        value = string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), timeLeft.FriendlyText());
                    }
                }
            }

            return value;
        }
    }

    public string CommodityRewardQuantity
    {
        get
        {
            if (Achievement != null
                && Achievement.AchievementRewards != null
                && Achievement.AchievementRewards.Count > 0
                && Achievement.AchievementRewards[0] != null)
            {
                // Only the first reward is shown; a missing or non-positive quantity falls through
                // to "0" below.
                if (Achievement.AchievementRewards[0].Quantity.HasValue && Achievement.AchievementRewards[0].Quantity.Value > 0)
                {
                    int value = Achievement.AchievementRewards[0].Quantity.Value;
                    string valueString = value.ThousandsFormattedString();

                    // A Stars reward is tinted with the awards menu's XP color and then formatted
                    // by CommodityStringHelper; other commodities show only the formatted number.
                    if (Achievement.AchievementRewards[0].CommodityKey == "Stars")
                    {
                        // AwardsMenuViewModel is fetched here as a service, not through
                        // _parentView.
                        AwardsMenuViewModel service = CommonServiceFactory.GetService<AwardsMenuViewModel>();
                        string xpImageString = CommodityStringHelper.ColorString(valueString, service.XpTextColor);

                        return CommodityStringHelper.FormatString(xpImageString, true);
                    }

                    return valueString;
                }
            }

            return "0";
        }
    }

    public Sprite CommoditySprite
    {
        get
        {
            StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
            if (Achievement != null
                && Achievement.AchievementRewards != null
                && Achievement.AchievementRewards.Count > 0)
            {
                return staticImages.CommodityImageSprite(Achievement.AchievementRewards[0].CommodityKey, true);
            }

            return null;
        }
    }

    public string CommodityTextString
    {
        get
        {
            return Achievement != null ? Achievement.AchievementRewards[0].CommodityKey.GetSprite() : string.Empty;
        }
    }

    public AchievementStatus? Status
    {
        get
        {
            return Achievement != null ? Achievement.Status : (AchievementStatus?)null;
        }
    }

    #endregion

    #region Public Methods

    #region Public Helpers

    /// <summary>
    /// Uses the same server-time comparison as EndTimerText but returns an empty string rather than
    /// null when no time is left.
    /// </summary>
    public string TimeUntilEnd(DateTime? endTime)
    {
        if (endTime != null)
        {
            TimeSpan timeUntilEnd;

            if (endTime != null && endTime.Value > NetworkService.ApproximateServerTime)
            {
                timeUntilEnd = (TimeSpan)(endTime.Value - NetworkService.ApproximateServerTime);
            }
            else
            {
                return string.Empty;
            }
            
            return timeUntilEnd.FriendlyText();
        }

        return string.Empty;
    }

    public bool ShowTimer
    {
        get
        {
            // True only while EndTimerText has a value, so the timer hides once the end time
            // passes.
            return !string.IsNullOrEmpty(this.EndTimerText);
        }
    }
    #endregion

    public void ClaimAward()
    {
        // Three gates: an achievement is set, this cell has not claimed yet, and more than
        // _minClaimDelay (3) seconds have passed since any cell's last claim; e.g. a claim at
        // 10.0s blocks all claims until Time.time exceeds 13.0.
        if (Achievement != null && !_hasClaimed && Time.time > _lastClaimTime + _minClaimDelay)
        {
            _lastClaimTime = Time.time;
            if (_claimEffectsPrefab != null)
            {
                // The effect is placed 500 units along the camera ray through the pointer, so it
                // appears in front of the camera under the touch point.
                Vector3 mousePos = MojoApplication.Instance.Input.PointerPos;
                Ray ray = Camera.main.ScreenPointToRay(mousePos);
                Instantiate(_claimEffectsPrefab, ray.origin + ray.direction * 500, Quaternion.identity);
            }

            // Marked claimed before recording, so Claimable turns false and the bound view updates
            // at once.
            _hasClaimed = true;

            RaisePropertyChanged("Claimable", Claimable);
            RaiseTrigger("ClaimAward", null);

            CommonServiceFactory.GetService<AwardsManager>().RecordAchievementCompletion(Achievement);

            DomainEvents.Raise(new AchievementClaimedEvent() { RewardKey = Achievement.RewardCommodityKey });
        }
    }

    public void FinishedAnimation()
    {
        // Unity's SendMessageUpwards calls OnSectionCellAnimationComplete on components of this
        // object and its ancestors.
        SendMessageUpwards("OnSectionCellAnimationComplete");
    }

    #endregion

    /// <summary>
    /// Set by SetData; most getters above treat null as an empty cell.
    /// </summary>
    public AchievementWithProgress Achievement { get; set; }
}
