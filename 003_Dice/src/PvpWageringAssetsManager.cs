/*
 * Supplies the sprites and color keys for the PvP wagering screens, both fixed result images and
 * per-tier assets. The inspector fills parallel arrays, and Init pairs them with the server's tier
 * list by position, so each array must be ordered like that list. Each GetX method then looks its
 * asset up by tier key. Awake registers the instance with CommonServiceFactory so other code can
 * reach it. Tier getters work only after Init has run with the key asked for.
 */
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class PvpWageringAssetsManager : MonoBehaviour {

    [SerializeField]
    private Sprite _gameWonImage;
    [SerializeField]
    private Sprite _gameLostImage;
    [SerializeField]
    private Sprite _gameTiedImage;
    [SerializeField]
    private Sprite _winStreakImage;
    [SerializeField]
    private Sprite _wageringBackground;

    [SerializeField]
    private Sprite[] _gameBanners;

    [SerializeField]
    private Sprite _commodityIcon;
    [SerializeField]
    private Sprite _lockedTierIcon;
    [SerializeField]
    private Sprite _lockedTierBtnBkg;

    [SerializeField]
    private Sprite[] _banners;
    [SerializeField]
    private Sprite[] _commodities;
    [SerializeField]
    private Sprite[] _buttons;
    [SerializeField]
    private Sprite[] _rewardIcons;
    [SerializeField]
    private string[] _colorKeys;
    [SerializeField]
    private string[] _submitLabelColorKeys;
    [SerializeField]
    private Sprite[] _wagerIcons;
    [SerializeField]
    private Sprite[] _strokes;
    [SerializeField]
    private Sprite[] _btnBkgs;
    [SerializeField]
    private Sprite _defaultStroke;

    /// <summary>
    /// Each of these maps goes from a tier key to that tier's asset. Only Init fills them, and
    /// nothing clears them.
    /// </summary>
    private Dictionary<string, Sprite> _gameTierBanners = new Dictionary<string, Sprite>();

    private Dictionary<string, Sprite> _tierBanners = new Dictionary<string, Sprite>();

    private Dictionary<string, Sprite> _tierCommodities = new Dictionary<string, Sprite>();

    private Dictionary<string, Sprite> _tierButtons = new Dictionary<string, Sprite>();
    
    private Dictionary<string, Sprite> _tierRewards = new Dictionary<string, Sprite>();
    
    private Dictionary<string, string> _tierColorKeys = new Dictionary<string, string>();
    
    private Dictionary<string, string> _tierSubmitLabelColorKeys = new Dictionary<string, string>();
    
    private Dictionary<string, Sprite> _tierWagerIcons = new Dictionary<string, Sprite>();

    private Dictionary<string, Sprite> _tierStrokes = new Dictionary<string, Sprite>();

    private Dictionary<string, Sprite> _tierBtnBkgs = new Dictionary<string, Sprite>();

    public Sprite GameWonImage {
        get {
            return _gameWonImage;
        }
    }

    public Sprite GameLostImage {
        get {
            return _gameLostImage;
        }
    }

    public Sprite GameTiedImage {
        get {
            return _gameTiedImage;
        }
    }

    public Sprite WinStreakImage {
        get {
            return _winStreakImage;
        }
    }

    public Sprite WageringBackground
    {
        get
        {
            return _wageringBackground;
        }
    }

    public Sprite GetGameTierBanner(string tierKey)
    {
        // This and the other plain indexer getters throw KeyNotFoundException for a key Init never
        // added, including any call made before Init.
        return _gameTierBanners[tierKey];
    }

    public Sprite CommodityIcon {
        get
        {
            return _commodityIcon;
        }
    }

    public Sprite LockedTierIcon {
        get
        {
            return _lockedTierIcon;
        }
    }

    public Sprite LockedTierBtnBkg {
        get
        {
            return _lockedTierBtnBkg;
        }
    }

    public Sprite GetTierBanner(string tierKey)
    {
        return _tierBanners[tierKey];
    }

    public Sprite GetCommodityBg(string tierKey)
    {
        return _tierCommodities[tierKey];
    }

    public Sprite GetSubmitButtonBackground(string tierKey)
    {
        return _tierButtons[tierKey];
    }

    public Sprite GetRewardIcon(string tierKey)
    {
        return _tierRewards[tierKey];
    }

    public string GetColorKey(string tierKey)
    {
        // The IsNullOrEmpty check returns null while the map is unfilled, so a caller asking
        // before Init gets null instead of an exception. A filled map with an unknown key still
        // throws.
        return _tierColorKeys.IsNullOrEmpty() ? null : _tierColorKeys[tierKey];
    }

    public string GetSubmitLabelColorKey(string tierKey)
    {
        return _tierSubmitLabelColorKeys[tierKey];
    }

    public Sprite GetWagerIcon(string tierKey)
    {
        return _tierWagerIcons[tierKey];
    }

    public Sprite GetStroke(string tierKey)
    {
        // Like GetColorKey, but it falls back to the inspector's default stroke instead of null
        // while the map is unfilled.
        return _tierStrokes.IsNullOrEmpty() ? _defaultStroke : _tierStrokes[tierKey];
    }

    public Sprite GetBtnBkg(string tierKey)
    {
        return _tierBtnBkgs[tierKey];
    }

    public void Awake()
    {
        // Registering in Awake makes the instance reachable through the factory before any Start
        // method runs.
        CommonServiceFactory.Register <PvpWageringAssetsManager>(this);
    }

    /// <summary>
    /// Pairs tiers by index. For tiers [A, B], A gets element 0 of every array and B gets element
    /// 1. Any array shorter than the tier list throws IndexOutOfRangeException partway through,
    /// leaving the maps partly filled. Dictionary.Add throws on a repeated key, so a duplicate tier
    /// key, or a second Init with the same tiers, fails.
    /// </summary>
    public void Init(List<PvPWageringTierDto> tiers)
    {
        for (int i = 0; i < tiers.Count; i++)
        {
            var tierKey = tiers[i].TierKey;
            _gameTierBanners.Add(tierKey, _gameBanners[i]);
            
            _tierBanners.Add(tierKey, _banners[i]);
            
            _tierCommodities.Add(tierKey, _commodities[i]);

            _tierButtons.Add(tierKey, _buttons[i]);

            _tierRewards.Add(tierKey, _rewardIcons[i]);
            
            _tierColorKeys.Add(tierKey, _colorKeys[i]);

            _tierSubmitLabelColorKeys.Add(tierKey, _submitLabelColorKeys[i]);

            _tierWagerIcons.Add(tierKey, _wagerIcons[i]);

            _tierStrokes.Add(tierKey, _strokes[i]);

            _tierBtnBkgs.Add(tierKey, _btnBkgs[i]);
        }
    }
}
