/*
 * Presents one tier of a master tower: SetData takes a Tier wrapper and stores its model, index
 * and tower, then looks up skin colours and loads header and background images. The getters build
 * the reward line, the completion flag and the list of master challenges from that state. A domain
 * event handler swaps in newer data for the same tower. Image loading runs as a coroutine, started
 * at once if the object is active and otherwise from OnEnable.
 */
using Dice.Client;
using Dice.Client.DiceMasters;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public class DMSTierViewModel : RentaFen.ViewModel
{
    TierModel _tier;
    int _index;
    /// <summary>
    /// Static, so the localized prefix is looked up once and shared by every tier.
    /// </summary>
    static string prizesPreambleText;
    TowerSkinColorSettings _colorSettings;
    TowerTierImages _tierImages = new TowerTierImages();
    MasterChallengeModelComparer _mastersComparer = new MasterChallengeModelComparer();
    TowerInfoModel _tower;

    /// <summary>
    /// Matches MasterChallenge items by master Id. Masters builds new objects on each read, so
    /// matching by reference would never find the same item again.
    /// </summary>
    public class MasterChallengeModelComparer : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;

            MasterChallenge a = x as MasterChallenge;
            MasterChallenge b = y as MasterChallenge;
            // Two non-null objects count as equal only when both are MasterChallenge and share a
            // master Id.
            return (a != null && b != null && a.Dto.Master.Id == b.Dto.Master.Id);
        }

        public int GetHashCode(object obj)
        {
            MasterChallenge converted = obj as MasterChallenge;
            if (converted != null)
                return converted.Dto.Master.Id.GetHashCode();
            return obj.GetHashCode();
        }
    }

    protected override void Start()
    {
        DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>>(evt =>
        {
            // Only events for the tower this tier already shows are applied, and nothing is
            // applied before SetData.
            if (_tower != null && evt.Entity.Tower.Id == _tower.Tower.Id)
            {
                _tower = evt.Entity;
                // Raises a change notification with no property name after the whole tower model
                // is replaced.
                RaisePropertyChanged(null, null);
            }
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Unity cannot start a coroutine on an inactive object, so a load that SetData skipped is
        // started here once the object becomes active.
        if (_tier != null)
            StartCoroutine(GetTierImages());
    }

    public override void SetData(object data)
    {
        // This is a direct cast, so data that is not a Tier throws instead of being ignored.
        Tier tierModel = (Tier)data;
        _tier = tierModel.Dto;
        _index = tierModel.Index;
        _tower = tierModel.Tower;
        _colorSettings = TowerSkinColorSettings.Get(_tower);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(GetTierImages());
        }

        RaisePropertyChanged("Masters", Masters);
    }

    public int TierIndex
    {
        get { return _index; }
    }

    public void RaiseAllProperties()
    {
        RaisePropertyChanged("TierComplete", TierComplete);
    }

    public bool TierComplete
    {
        get
        {
            // A tier is complete when its index is below the tower's current tier, so a status
            // index of 2 marks tiers 0 and 1 complete.
            if (_tower != null && _index < _tower.Status.TierIndex)
                return true;
            return false;
        }
    }

    public string TierPrizes
    {
        get
        {
            if (_tier == null || _tier.TierRewards.Length == 0)
                return string.Empty;

            if (prizesPreambleText == null)
                prizesPreambleText = LocalizationManager.GetString("Prizes", "Prizes: {0}", "Text displayed at the beginning of rewards lists.");
            StringBuilder prizeStringBuilder = new StringBuilder();
            for (int i = 0; i < _tier.TierRewards.Length; i++)
            {
                int iQuantity = _tier.TierRewards[i].Quantity;
                string sQuantity = string.Empty;
                // Vanity frames and dice show only their sprite, with no quantity in front.
                if (_tier.TierRewards[i].CategoryKey == "VanityFrames"
                    || _tier.TierRewards[i].CategoryKey == "VanityDice")
                {
                    sQuantity = string.Empty;
                }
                else
                {
                    sQuantity = iQuantity.ThousandsFormattedString();
                }
                // Each reward adds its quantity text and a coloured commodity sprite, with " + "
                // between rewards; for two rewards the result is "q1 s1 + q2 s2".
                prizeStringBuilder.Append(sQuantity);
                prizeStringBuilder.Append(CommodityStringHelper.GetColoredSprite(_tier.TierRewards[i].CommodityKey, _colorSettings.HighestReachedTextColor, -3));
                if (i < _tier.TierRewards.Length - 1)
                    prizeStringBuilder.Append(" + ");
            }
            return string.Format(prizesPreambleText, prizeStringBuilder.ToString());
        }
    }

    public Sprite TierHeaderAvatar
    {
        get { return _tierImages.TierHeaderAvatar; }
    }

    public IEnumerable<MasterChallenge> Masters
    {
        get
        {
            if (_tier != null)
            {
                // Walks the challenges from last to first, so the last challenge in the model is
                // yielded first, while IndexInTier keeps its original position.
                for (int i = _tier.MasterChallenges.Length - 1; i >= 0; i--)
                {
                    MasterChallenge challenge = new MasterChallenge(_tier.MasterChallenges[i]);
                    challenge.IndexInTier = i;
                    challenge.TierIndex = _index;
                    challenge.TierModel = _tier;
                    challenge.Tower = _tower;
                    yield return challenge;
                }
            }
        }
    }

    public IEqualityComparer<object> MastersComparer
    {
        get { return _mastersComparer; }
    }

    public Sprite MasterTierBackground
    {
        get 
        {
            if (_tierImages != null && _tierImages.MasterTierBackground != null)
                return _tierImages.MasterTierBackground;
            else
                return CommonServiceFactory.GetService<StaticImages>().DefaultDMSMasterBackgroundSprite;
        }
    }

    public bool HasRewards
    {
        get
        {
            return (_tier != null && _tier.TierRewards.Length > 0);
        }
    }

    /// <summary>
    /// Does all of its work on the first step and then yields once; the sprites arrive later
    /// through the TextureManager callbacks.
    /// </summary>
    IEnumerator GetTierImages()
    {
        try
        {
            // get the image paths from the skin
            if (_tier.Skin != null)
            {
                var properties = _tier.Skin.Deserialize();
                var values = JsonUtilities.CoerceMap(properties["ImagePaths"]);
                _tierImages.SetTierBackgroundPath(values);
            }
        }
        catch (Exception e)
        {
            // A skin that fails to parse is logged and the header load still goes ahead; the
            // background then falls back to the default sprite.
            Debug.LogException(e, this);
            Debug.LogError("Did not set Images for " + _tier.Name + " properly");
        }

        if (_tier.HeaderPathLarge != null)
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_tier.HeaderPathLarge, delegate(Sprite texture)
            {
                // A null sprite leaves the previous image in place, so MasterTierBackground keeps
                // returning the default until a real texture arrives.
                if (texture != null)
                {
                    _tierImages.TierHeaderAvatar = texture;
                    RaisePropertyChanged("TierHeaderAvatar", texture);
                }
            });
        }

        if (_tierImages.MasterTierBackgroundImagePath != null)
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_tierImages.MasterTierBackgroundImagePath, delegate(Sprite texture)
            {
                if (texture != null)
                {
                    _tierImages.MasterTierBackground = texture;
                    RaisePropertyChanged("MasterTierBackground", texture);
                }
            });
        }

        yield return null;
    }
}
