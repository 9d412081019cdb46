/*
 * Backs one cell in a tower's list of master challenges. SetData unpacks a MasterChallenge into
 * the tower, tier and the cell's indices, derives a normalized difficulty, and starts loading the
 * master's theme and avatars. If the cell is inactive, loading is deferred to OnEnable. The status
 * getters compare the cell's tier and master index with tower.Status to decide whether the master
 * is complete, current, locked or highest reached. GetMasterImages fills the shared _masterImages
 * holder and raises the color, gradient and avatar properties that read from it.
 */
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Localization;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.DiceMasters;


public class DMSMasterCellViewModel : ViewModel
{

    private MasterChallengeModel _masterChallenge;
    private TierModel _tier;
    private TowerInfoModel _tower = null;
    private int _masterIndex;
    private int _masterTierIndex;
    /// <summary>
    /// Shared holder for theme colors and avatar sprites. GetMasterImages writes to it, and the
    /// color, avatar and gradient getters read from it.
    /// </summary>
    private TowerMasterImages _masterImages = new TowerMasterImages();
    /// <summary>
    /// Midpoint of this master's min and max score. AverageScore shows it, and _normalizedScore is
    /// derived from it.
    /// </summary>
    private float _masterAverageScore;
    private float _normalizedScore;
    /// <summary>
    /// Unity cannot start a coroutine on an inactive GameObject. SetData sets this flag instead,
    /// and OnEnable clears it and starts the load.
    /// </summary>
    private bool _areMasterImagesStale;
    /// <summary>
    /// Cached gradient sprite. GetMasterImages sets it to null so the next read rebuilds it from
    /// the new colors.
    /// </summary>
    private Sprite _backgroundTexture;
    private TowerSkinColorSettings _colorSettings;
    
    /// <summary>
    /// Optional reference. Every use checks it for null.
    /// </summary>
    [SerializeField]
    private CanvasGroup _challengeButtonCanvasGroup;

    public DMSMasterCellViewModel()
    {
        
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_areMasterImagesStale)
        {
            _areMasterImagesStale = false;
            StartCoroutine(GetMasterImages());
        }
    }

    /// <summary>
    /// True only when this cell is the tower's current master and the parent view model's
    /// IsInteractive value is true. If the parent does not supply that value, it defaults to true.
    /// </summary>
    public bool CanChallenge
    {
        get
        {
            return _tower.Status.MasterChallengeIndex == _masterIndex && _tower.Status.TierIndex == _masterTierIndex && GetParentViewModelValue<bool>("IsInteractive", true);
        }
    }

    /// <summary>
    /// Expects a MasterChallenge. The cast throws for any other type.
    /// </summary>
    public override void SetData(object data) 
    {
        var masterInfo = (MasterChallenge)data;
        _tower = masterInfo.Tower;
        _masterChallenge = masterInfo.Dto;
        _masterIndex = masterInfo.IndexInTier;
        _tier = masterInfo.TierModel;
        _masterTierIndex = masterInfo.TierIndex;
        _colorSettings = TowerSkinColorSettings.Get(_tower);
        // The scale's maximum is the MaxScore of the last master in the last tier. Example: min
        // 100 and max 200 give an average of 150, and a scale maximum of 300 gives a normalized
        // score of 0.5.
        float maxMasterScore = _tower.Tower.Tiers[_tower.Tower.Tiers.Length - 1].MasterChallenges[_tower.Tower.Tiers[_tower.Tower.Tiers.Length - 1].MasterChallenges.Length - 1].MaxScore;
        _masterAverageScore = (_masterChallenge.MinScore + _masterChallenge.MaxScore)/ 2f;
        _normalizedScore = _masterAverageScore / maxMasterScore;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(GetMasterImages());    
        }
        else
        {
            _areMasterImagesStale = true;
        }
        if (_challengeButtonCanvasGroup != null)
        {
            var canvas = _challengeButtonCanvasGroup.gameObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                // Before the tower NUX is finished, the button canvas sorts at 8 rather than 2,
                // which places it above canvases with lower orders.
                if (NewUserExperienceManager.HasFinishedDMSTowerNUX)
                {
                    canvas.sortingOrder = 2;
                }
                else
                {
                    canvas.sortingOrder = 8;
                }
            }
            // Cells get new data through SetData, so the alpha that IssuedChallenge set to 0 is
            // restored here.
            _challengeButtonCanvasGroup.alpha = 1;
        }
        RaisePropertyChanged();
    }

    public void IssuedChallenge()
    {
        if (_challengeButtonCanvasGroup != null)
        {
            _challengeButtonCanvasGroup.alpha = 0f;
        }
    }

    public bool MasterComplete
    {
        get
        {
            // Every master in an earlier tier is complete; in the current tier, only those below
            // the current master index.
            return _tower != null && (_masterTierIndex < _tower.Status.TierIndex || (_masterTierIndex == _tower.Status.TierIndex && _masterIndex < _tower.Status.MasterChallengeIndex));
        }
    }
        
    public Color BackgroundTopColor
    {
        get
        {
            return _masterImages.MasterTopColor;            
        }
    }
    
    public Color BackgroundStrokeColor
    {
        get
        {
            return _masterImages.MasterStrokeColor;            
        }
    }
    
    public Color BackgroundBottomColor
    {
        get
        {
            return _masterImages.MasterBottomColor;
        }
    }

    public Color ChallengeButtonTextColor
    {
        get
        {
            return _colorSettings.ChallengeButtonTextColor;
        }
    }

    public Color ChallengeButtonBackgroundColor
    {
        get
        {
            return _colorSettings.ChallengeButtonBackgroundColor;
        }
    }
        
    /// <summary>
    /// Locked masters show the locked avatar. Either sprite stays at its previous value when its
    /// load returned null.
    /// </summary>
    public Sprite MasterAvatar
    {
        get
        {
            if (IsLocked)
            {
                return _masterImages.LockedMasterAvatar;
            }
            else
            {
                return _masterImages.MasterAvatar;
            }
        }
    }
    
    public Sprite LockedMasterAvatar
    {
        get
        {
            return _masterImages.LockedMasterAvatar;
        }
    }
    
    public string MasterName
    {
        get
        {
            return _masterChallenge.Master.Name;
        }
    }
        
    /// <summary>
    /// Locked masters show a localized placeholder. Otherwise the float is concatenated to text, so
    /// 150 shows as "150" and 150.5 as "150.5".
    /// </summary>
    public string AverageScore
    {
        get
        {
            if (IsLocked)
            {
                return LocalizationManager.GetString("Locked Difficulty", "???", "Difficulty level displayed when the Dice Master is locked.");
            }
            return "" + _masterAverageScore;
        }
    }
    
    /// <summary>
    /// Marks the cell directly after the highest defeated master in the same tier. Example: a
    /// defeated entry of tier 1, index 2 marks tier 1, index 3. No cell in the next tier is ever
    /// matched.
    /// </summary>
    public bool IsHighestReached
    {
        get
        {
            if (_tower != null && _tower.Status != null && _tower.Status.HighestDefeatedChallenge != null)
            {
                return _masterTierIndex == _tower.Status.HighestDefeatedChallenge.TierIndex &&
                       _masterIndex == _tower.Status.HighestDefeatedChallenge.MasterChallengeIndex + 1;
            }
            return false;
        }
    }

    public bool IsWinStreak
    {
        get
        {
            return _tower != null && _tower.Status.StreakCount > 0 && IsCurrentMaster;
        }
    }
    
    /// <summary>
    /// Without CurrentHighestDefeatedChallenge, the first master of the first tier counts as
    /// current no matter what the Status indices hold.
    /// </summary>
    public bool IsCurrentMaster
    {
        get
        {
            if (_tower == null || _tower.Status == null)
            {
                return false;
            }
            if (_tower.Status.CurrentHighestDefeatedChallenge != null)
            {
                return _masterTierIndex == _tower.Status.TierIndex &&
                       _masterIndex == _tower.Status.MasterChallengeIndex;
            }
            return _masterTierIndex == 0 &&
                   _masterIndex == 0;
        }
    }
    
    public int MasterTierIndex
    {
        get { return _masterTierIndex; }
    }

    public int MasterIndex
    {
        get { return _masterIndex; }
    }

    public bool IsCurrentInteractiveMaster
    {
        get
        {
            return IsCurrentMaster && GetParentViewModelValue<bool>("IsInteractive", true);
        }
    }
    
    /// <summary>
    /// Example with a defeated entry at tier 0 and Status.TierIndex 1: tier 1 is unlocked and tier
    /// 2 is locked, since a tier must exceed both values. With no defeated entry, every tier except
    /// 0 is locked.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            if (_tower.Status.HighestDefeatedChallenge != null)
            {
                return _masterTierIndex > _tower.Status.HighestDefeatedChallenge.TierIndex && _masterTierIndex > _tower.Status.TierIndex;
            }
            return _masterTierIndex != 0;
        }
    }
    
    /// <summary>
    /// Maps the normalized score onto a range of 0.1 to 0.95. A score of 0.5 gives 0.1 + 0.45 =
    /// 0.55. A score of 1 gives 1.0, which is capped at 0.95.
    /// </summary>
    public float Difficulty
    {
        get
        {
            return Mathf.Min(.1f + (_normalizedScore * .9f), .95f);
        }
    }

    /// <summary>
    /// Builds a 1×256 vertical gradient. Row 0 is the bottom color, and row y is blended y/256
    /// toward the top color, so row 255 stops just short of the top color. The result is cached
    /// until GetMasterImages clears it.
    /// </summary>
    public Sprite BackgroundTexture
    {
        get
        {
            if (_backgroundTexture == null)
            {
                Color bottomColor = _masterImages.MasterBottomColor;
                Color topColor = _masterImages.MasterTopColor;
                const int height = 256;
                Texture2D backgroundRampTexture = new Texture2D(1, height);
                for (int y = 0; y < backgroundRampTexture.height; ++y)
                {
                    Color color = Color.Lerp(bottomColor, topColor, (float)y / backgroundRampTexture.height);
                    backgroundRampTexture.SetPixel(0, y, color);
                }
                backgroundRampTexture.Apply();
                _backgroundTexture = TextureManager.BuildSprite(backgroundRampTexture, Vector4.zero);
            }
            return _backgroundTexture;
        }
    }

    public string CurrentMasterText
    {
        get
        {
            return LocalizationManager.GetString("You", "You", "Used over profile picture on current Master Challenge");
        }
    }
    
    public string MasterLevelText
    {
        get
        {
            // The number counts down from the sibling count. With 5 children under the parent,
            // index 0 shows 5 and index 4 shows 1, formatted as "TierName -5".
            return string.Format(LocalizationManager.GetString("MasterLevel", "{0} -{1}", "Used to display Dice Master level text where 0 is the tier level and 1 is the master index"), _tier.Name, Mathf.Abs(_masterIndex - transform.parent.childCount));
        }
    }
    
	/// <summary>
	/// The theme colors are read back from _masterImages after MasterChallenge is assigned to it.
	/// The cached gradient is cleared before BackgroundTexture is raised, so the getter rebuilds
	/// it. The avatars load one after another because each nested coroutine is yielded.
	/// </summary>
	private IEnumerator GetMasterImages()
    {
        if (_masterChallenge.Master.ThemeSettings != null)
        {
            _masterImages.MasterChallenge = _masterChallenge;
            _backgroundTexture = null;
            RaisePropertyChanged("BackgroundTopColor", BackgroundTopColor);
            RaisePropertyChanged("BackgroundStrokeColor", BackgroundStrokeColor);
            RaisePropertyChanged("BackgroundBottomColor", BackgroundBottomColor);
            RaisePropertyChanged("BackgroundTexture", BackgroundTexture);
        }
        if (_masterChallenge.Master.AvatarPathLarge != null)
        {
            yield return StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(_masterChallenge.Master.AvatarPathLarge, 
                (Sprite texture) =>
                {
                    if (texture != null)
                    {
                        _masterImages.MasterAvatar = texture;
                    }
                })
            );
        }
        if (_masterChallenge.Master.LockedAvatarPathLarge != null)
        {
            yield return StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(_masterChallenge.Master.LockedAvatarPathLarge,
                (Sprite texture) =>
                {
                    if (texture != null)
                    {
                        _masterImages.LockedMasterAvatar = texture;
                    }
                  })
            );
        }
        // After the avatars are loaded, the parent tower view is asked to refresh its button
        // images only while its ChallengeButtonBackground is still null.
        DMSTowerViewModel dmsTowerVM = gameObject.GetComponentInParent<DMSTowerViewModel>();
        if (dmsTowerVM != null && dmsTowerVM.ChallengeButtonBackground == null)
        {
            dmsTowerVM.RefreshChallengeButtonImages();
        }
        // Raised after both loads finish, so bindings see whichever sprites arrived.
        RaisePropertyChanged("LockedMasterAvatar", LockedMasterAvatar);
        RaisePropertyChanged("MasterAvatar", MasterAvatar);
    }
    
    public void OnMasterCompletedAnimationFinished()
    {
        // SendMessageUpwards calls a method of this name on this GameObject and on each of its
        // ancestors.
        SendMessageUpwards("OnAnyMasterCompletedAnimationFinished");
    }

    /// <summary>
    /// Returns empty when there is no challenge or no reward. Otherwise the reward string is
    /// colored with the tower's HighestReachedTextColor.
    /// </summary>
    public string MasterPrizes
    {
        get
        {
            if (_masterChallenge == null || _masterChallenge.Rewards == null || _masterChallenge.Rewards.Length == 0)
            {
                return string.Empty;
            }
            return _masterChallenge.Rewards.GetRewardString(_colorSettings.HighestReachedTextColor);
        }
    }
}
