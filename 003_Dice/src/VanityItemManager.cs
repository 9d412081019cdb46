/*
 * Keeps the cosmetic dice and frame catalogue for each domain, tracks which items this player owns
 * and has equipped, and answers which item other players show. Start registers the manager,
 * creates empty containers for every known domain, waits for the services it reads, then calls
 * FetchAllVanityItems. That refreshes the achievement map first. After it, each domain is rebuilt
 * from the commodity manifest, split by inventory into unlocked, locked and featured items in a
 * coroutine, and sorted by VanityItemsChanged into the lists the getters return. Equipped keys
 * come from a queued server request, equip and unequip change local state only on a successful
 * response, and seen items persist in a local storage file.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System;
using Dice.Client;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;
using System.Linq;
using TorneVik.Dice.Common;
using UnityEngine;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Economy;

[RegisteredSingleton]
public partial class VanityItemManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// VanityItemsChanged caps the published featured list at this size; for example, five active
    /// featured candidates become the first three after sorting.
    /// </summary>
    private const int MaxFeaturedItemCount = 3;

    /// <summary>
    /// Domain strings are the enum member names. They key every per-domain dictionary and are
    /// matched against the domain keys in the server's equipped-items response.
    /// </summary>
    public static readonly string VanityDiceDomain = VanityItem.VanityItemType.VanityDice.ToString();
    public static readonly string VanityFrameDomain = VanityItem.VanityItemType.VanityFrames.ToString();
    /// <summary>
    /// ParseCommodityKeyIntoDomain tests for the same text with its own literal, not with this
    /// field.
    /// </summary>
    public static readonly string VanityFrameAbbreviatedDomain = "VF";

    /// <summary>
    /// Both classic items get this display name through WithName.
    /// </summary>
    private static readonly string DefaultVanityName = "classic";

    /// <summary>
    /// EquipFacebookItem picks this key for the dice domain and the frame key below for any other
    /// domain.
    /// </summary>
    public static readonly string FacebookVanityDiceCommodityKey = "Social.VanityDice";
    public static readonly string FacebookVanityFrameCommodityKey = "Social.VanityFrame.1";

    /// <summary>
    /// Both classic keys mean the default look. GetVanityItem returns null for them,
    /// IsStoreVanityItem returns false, GetAchievementForCommodityKey returns the shared classic
    /// achievement, and FetchEquippedVanityItems skips the content lookup and event for them.
    /// </summary>
    public static readonly string ClassicVanityDiceCommodityKey = "Classic.FakeVanityDice";
    public static readonly string ClassicVanityFrameCommodityKey = "VanityFrame.default";

    /// <summary>
    /// Key = type of vanity item: dice or frame
    /// Value = all vanity items (unlocked or locked)
    /// </summary>
    private Dictionary<string, Dictionary<string, VanityItem>> _allVanityItems = new Dictionary<string, Dictionary<string, VanityItem>>();
    /// <summary>
    /// Rebuilt per domain by UpdateVanityItemsMaps. UnlockItemForLocalSession also writes into it
    /// directly, so it can hold items that the inventory does not yet show.
    /// </summary>
    private Dictionary<string, Dictionary<string, VanityItem>> _unlockedVanityItems = new Dictionary<string, Dictionary<string, VanityItem>>();
    /// <summary>
    /// Items that are neither always available nor in the inventory. VanityItemsChanged reads this
    /// map and keeps only the active items.
    /// </summary>
    private Dictionary<string, Dictionary<string, VanityItem>> _lockedVanityItems = new Dictionary<string, Dictionary<string, VanityItem>>();

    /// <summary>
    /// Key = type of vanity item: dice or frame
    /// Value = commodity key of equipped item
    /// </summary>
    private Dictionary<string, string> _equippedVanityItemCommodityKeys = new Dictionary<string, string>();

    /// <summary>
    /// Key = vanity item type.  Value = user id of player to view their vanity items inventory
    /// </summary>
    private Dictionary<string, Dictionary<long, List<VanityItem>>> _otherPlayersVanityItems = new Dictionary<string, Dictionary<long, List<VanityItem>>>();

    /// <summary>
    /// Commodity key to the achievement that rewards it, filled by UpdateAchievementMap. Set
    /// overwrites, so the last write for a key wins.
    /// </summary>
    private Dictionary<string, AchievementWithProgress> _commodityAchievementsMap = new Dictionary<string, AchievementWithProgress>();
    /// <summary>
    /// One shared instance is returned for both classic keys. SetClassicVanityAchievement fills its
    /// localized text in Start.
    /// </summary>
    private AchievementWithProgress _classicVanityItemAchievement = new AchievementWithProgress();

    /// <summary>
    /// The three update flags together make up IsUpdating. _isUpdatingAchievementMap is raised
    /// before the achievement coroutine starts and cleared at its end. The other two flags are
    /// raised in WaitForAchievements: the all-items flag is cleared after the domain loop, and the
    /// equipped flag is cleared in the equipped-items response.
    /// </summary>
    private bool _isUpdatingAllItems;
    private bool _isUpdatingEquippedItems;
    private bool _isUpdatingAchievementMap;

    /// <summary>
    /// Set when the last entry of KnownDomains has been fetched. This happens before that domain's
    /// inventory split coroutine finishes, so the locked and unlocked lists can still be empty.
    /// </summary>
    private bool _hasFinishedLoadingItems;
    /// <summary>
    /// Set only inside the equipped-items response callback, whether the request succeeded or
    /// failed. GetEquippedCommodityKeyFromDomain polls it.
    /// </summary>
    private bool _hasSetEquippedVanityItems;

    /// <summary>
    /// Caches the content manifest entry of each domain's equipped item. FetchEquippedVanityItems
    /// fills it for non-classic keys, and UnequipItem removes the domain entry.
    /// </summary>
    private Dictionary<string, ContentItem> _equippedVanityContentItems = new Dictionary<string, ContentItem>();

    /// <summary>
    /// Shared static instances. IsItemEquipped, IsItemUnlocked and IsItemNew compare against them
    /// with ReferenceEquals, so a separately built item with the same key is not treated as
    /// classic. IsAlwaysAvailable makes such an item land in the unlocked map if the manifest ever
    /// lists it.
    /// </summary>
    public static readonly VanityItem ClassicDie = new VanityItem(ClassicVanityDiceCommodityKey) { IsAlwaysAvailable = true }.WithName(DefaultVanityName);
    public static readonly VanityItem ClassicFrame = new VanityItem(ClassicVanityFrameCommodityKey) { IsAlwaysAvailable = true }.WithName(DefaultVanityName);

    /// <summary>
    /// Key = domain.  Value = Frames or dice to be featured on the first page of the details screen
    /// </summary>
    private Dictionary<string, List<VanityItem>> _unsortedFeaturedItems = new Dictionary<string, List<VanityItem>>();
    /// <summary>
    /// The sorted maps are replaced with new lists on every VanityItemsChanged. The getters hand
    /// out the stored list, so a caller that keeps an old reference keeps the old contents.
    /// </summary>
    private Dictionary<string, List<VanityItem>> _sortedFeaturedItems = new Dictionary<string, List<VanityItem>>();
    private Dictionary<string, List<VanityItem>> _sortedUnlockedItems = new Dictionary<string, List<VanityItem>>();
    private Dictionary<string, List<VanityItem>> _sortedLockedItems = new Dictionary<string, List<VanityItem>>();

    /// <summary>
    /// The order matters: the last entry marks loading as finished in FetchAllVanityItems. Every
    /// "for each domain" loop in this class walks this array.
    /// </summary>
    public readonly string[] KnownDomains = new string[] { VanityDiceDomain, VanityFrameDomain };

    /// <summary>
    /// These references are resolved in Start. _facebookManager is assigned only after both waits
    /// finish.
    /// </summary>
    private DownloadableContentManager _dlcManager;
    private TextureManager _textureManager;
    private FacebookManager _facebookManager;

    /// <summary>
    /// Unity runs this as a coroutine. The manager registers itself first so that other services
    /// can resolve it while it is still waiting.
    /// </summary>
    private IEnumerator Start()
    {
        CommonServiceFactory.Register<VanityItemManager>(this);
        
        // Every per-domain container exists before any data arrives, so the getters that index by
        // domain do not throw on a known domain during loading.
        foreach (string domain in KnownDomains)
        {
            _allVanityItems.Set(domain, new Dictionary<string, VanityItem>());
            _unlockedVanityItems.Set(domain, new Dictionary<string, VanityItem>());
            _lockedVanityItems.Set(domain, new Dictionary<string, VanityItem>());
            // Starts with room for five other players per domain.
            // AcquireUnlockedVanityItemsForUser fills it by user id.
            _otherPlayersVanityItems.Set(domain, new Dictionary<long, List<VanityItem>>(5));

            _sortedFeaturedItems.Set(domain, new List<VanityItem>());
            _sortedUnlockedItems.Set(domain, new List<VanityItem>());
            _sortedLockedItems.Set(domain, new List<VanityItem>());
            _unsortedFeaturedItems.Set(domain, new List<VanityItem>());
        }

        SetClassicVanityAchievement();

        AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        _dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
        _textureManager = CommonServiceFactory.GetService<TextureManager>();
        CommodityService<DiceCommodityDto> commodityService = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
        AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();
                                
        // Waits until the services are initialized and authentication reports ready to play, then
        // until awards are populated and the commodity manifest exists.
        // FetchAllVanityItems(domain) reads CommodityManifest without a null check.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
        yield return new WaitWhile(() => !awardsManager.AwardsPopulated || commodityService.CommodityManifest == null);
        
        // Starts the load: the achievement map first, then each domain.
        FetchAllVanityItems();

        if (_facebookManager == null)
        {
            _facebookManager = CommonServiceFactory.GetService<FacebookManager>();
        }
    }

    /// <summary>
    /// True if fetching from the server
    /// </summary>
    public bool IsUpdating
    {
        get
        {
            // FetchAllVanityItems returns at once while any of the three phases is running, so a
            // second full refresh is dropped rather than queued.
            return _isUpdatingAllItems || _isUpdatingEquippedItems || _isUpdatingAchievementMap;
        }
    }

    public bool HasFinishedLoadingItems
    {
        get
        {
            return _hasFinishedLoadingItems;
        }
    }

    public bool HasSetEquippedVanityItems
    {
        get
        {
            return _hasSetEquippedVanityItems;
        }
    }

    /// <summary>
    /// Connects the current account through the social manager. One of the callbacks passed in
    /// closes the detailed vanity view.
    /// </summary>
    public void FacebookItemSignIn()
    {
        _facebookManager.ConnectCurrentAccount(true, null, () =>
        {
            CommonServiceFactory.GetService<VanityOverlayViewModel>().CloseDetailedView(null);
        }, null);
    }

    /// <summary>
    /// Gives the classic items an achievement entry with localized title and description, and turns
    /// off the progress display.
    /// </summary>
    private void SetClassicVanityAchievement()
    {
        _classicVanityItemAchievement.Title = LocalizationManager.GetString("ClassicDiceName", "Classic", "The name of the default dice commodity that the user can see when equipping dice");
        _classicVanityItemAchievement.Description = LocalizationManager.GetString("ClassicDiceDescription", "The classic Dice torneVik look", "Description of classic dice.");
        _classicVanityItemAchievement.ShowProgress = false;
    }

    /// <summary>
    /// Resolves the frame key from another player's equipped items and loads its sprite through the
    /// method below.
    /// </summary>
    public void LoadVanityFrameSprite(EquippedVanityItems equippedItems, Action<Sprite> textureHandler)
    {
        LoadVanityFrameSpriteFromCommodityKey(equippedItems.GetCommodityKeyForVanityFrame(), textureHandler);
    }

    /// <summary>
    /// The handler may be called right away (classic key or unknown key) or later (async thumbnail
    /// load). The classic frame key maps to the built-in frame sprite. A key with a manifest entry
    /// loads that entry's large thumbnail. Any other key falls back to the built-in die or frame
    /// sprite.
    /// </summary>
    public void LoadVanityFrameSpriteFromCommodityKey(string commodityKey, Action<Sprite> textureHandler)
    {
        if (commodityKey == ClassicVanityFrameCommodityKey)
        {
            textureHandler(CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite);
        }
        else
        {
            ContentItem item = _dlcManager.GetContentManifestItem(commodityKey);
            if (item != null)
            {
                _textureManager.GetSpriteAsync(item.ThumbnailLargeUrl, (sprite) =>
                {
                    textureHandler(sprite);
                });
            }
            else
            {
                // This is a case-sensitive substring test on the key. A key with no manifest entry
                // that contains "Dice" gets the built-in die sprite; every other unknown key gets
                // the built-in frame sprite.
                if (commodityKey.Contains("Dice"))
                {
                    textureHandler(CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite);
                }
                else
                {
                    textureHandler(CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite);
                }
            }
        }
    }

    /// <summary>
    /// Returns what the cache lookup found. On a miss it stores the classic item's manifest entry
    /// for the domain, the die for the dice domain and the frame for any other domain. Later calls
    /// then return that entry until FetchEquippedVanityItems or UnequipItem changes the cache.
    /// </summary>
    public ContentItem GetEquippedVanityContentItem(string domain)
    {
        ContentItem item = null;
        _equippedVanityContentItems.TryGetValue(domain, out item);
        if (item == null)
        {
            if (domain == VanityDiceDomain)
            {
                _equippedVanityContentItems.Set(domain, CommonServiceFactory.GetService<DownloadableContentManager>().GetContentManifestItem(ClassicDie.CommodityKey));

            }
            else
            {
                _equippedVanityContentItems.Set(domain, CommonServiceFactory.GetService<DownloadableContentManager>().GetContentManifestItem(ClassicFrame.CommodityKey));
            }
        }
        return item;
    }

    /// <summary>
    /// Logs and returns null for a domain outside KnownDomains. Otherwise it returns the live map
    /// of all catalogue items for the domain, locked or unlocked.
    /// </summary>
    private Dictionary<string, VanityItem> GetAllVanityItems(string domain)
    {
        Dictionary<string, VanityItem> vanityItemsMap = null;
        if (_allVanityItems.TryGetValue(domain, out vanityItemsMap))
        {
            return vanityItemsMap;
        }

        Debug.LogWarning("GetAllVanityItems came back null with domain: \"" + domain + "\"");
        return null;
    }

    /// <summary>
    /// Returns null for an empty key, a classic key or a domain outside KnownDomains. The loop only
    /// checks that the domain is known. The lookup then searches that one domain's map, so a frame
    /// key asked for under the dice domain gives null.
    /// </summary>
    public VanityItem GetVanityItem(string domain, string commodityKey)
    {
        VanityItem vanityItem = null;

        if (string.IsNullOrEmpty(commodityKey) || commodityKey == ClassicVanityDiceCommodityKey || commodityKey == ClassicVanityFrameCommodityKey)
        {
            return null;
        }

        foreach (string currentDomain in KnownDomains)
        {
            if (domain == currentDomain)
            {
                _allVanityItems[domain].TryGetValue(commodityKey, out vanityItem);
                return vanityItem;
            }
        }

        return vanityItem;
    }

    /// <summary>
    /// Applies the same key and domain rules as GetVanityItem. It is true only when the found
    /// item's runtime type is StorefrontVanityDie or derives from it.
    /// </summary>
    public bool IsStoreVanityItem(string domain, string commodityKey)
    {
        VanityItem vanityItem = null;

        if (string.IsNullOrEmpty(commodityKey) || commodityKey == ClassicVanityDiceCommodityKey || commodityKey == ClassicVanityFrameCommodityKey)
        {
            return false;
        }

        foreach (string currentDomain in KnownDomains)
        {
            if (domain == currentDomain)
            {
                _allVanityItems[domain].TryGetValue(commodityKey, out vanityItem);
                return vanityItem is StorefrontVanityDie;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a new list copied from the map, so callers may change it freely. An unknown domain
    /// gives an empty list instead of null.
    /// </summary>
    public List<VanityItem> GetAllVanityItemsList(string domain)
    {
        Dictionary<string, VanityItem> vanityItems;
        _allVanityItems.TryGetValue(domain, out vanityItems);
        List<VanityItem> retItems = new List<VanityItem>();
        if (vanityItems != null)
        {
            foreach (VanityItem vanityItem in vanityItems.Values)
            {
                retItems.Add(vanityItem);
            }
        }

        return retItems;
    }

    /// <summary>
    /// Returns the live, unsorted locked map, which still holds inactive items. The List variant
    /// below holds only the sorted, active subset.
    /// </summary>
    public Dictionary<string, VanityItem> GetLockedVanityItems(string domain)
    {
        Dictionary<string, VanityItem> vanityItemsMap = null;
        _lockedVanityItems.TryGetValue(domain, out vanityItemsMap);
        if (vanityItemsMap == null)
        {
            Debug.LogWarning("GetLockedVanityItems came back null with domain: \"" + domain + "\"");
            return null;
        }

        return vanityItemsMap;
    }

    /// <summary>
    /// Returns the stored sorted list built by VanityItemsChanged, with active items only and
    /// frames thinned to one per frame name. Other domains give null.
    /// </summary>
    public List<VanityItem> GetLockedVanityItemsList(string domain)
    {
        if (domain == VanityDiceDomain || domain == VanityFrameDomain)
        {
            return _sortedLockedItems[domain];
        }

        return null;
    }

    private Dictionary<string, VanityItem> GetUnlockedVanityItems(string domain)
    {
        Dictionary<string, VanityItem> vanityItemsMap = null;
        _unlockedVanityItems.TryGetValue(domain, out vanityItemsMap);
        if (vanityItemsMap == null)
        {
            Debug.LogWarning("GetUnlockedVanityItems came back null with domain: \"" + domain + "\"");
            return null;
        }

        return vanityItemsMap;
    }

    /// <summary>
    /// The sorted unlocked list always ends with the classic item of the domain, because
    /// VanityItemsChanged appends it after sorting.
    /// </summary>
    public List<VanityItem> GetUnlockedVanityItemsList(string domain)
    {
        if (domain == VanityDiceDomain || domain == VanityFrameDomain)
        {
            return _sortedUnlockedItems[domain];
        }

        return null;
    }

    /// <summary>
    /// Returns the highest-ranked featured item, or null when the featured list is empty.
    /// </summary>
    public VanityItem GetFirstFeaturedVanityItem(string domain)
    {
        return GetFeaturedVanityItems(domain).Count != 0 ? GetFeaturedVanityItems(domain)[0] : null;
    }

    /// <summary>
    /// Returns the stored, capped featured list for the two known domains and null for any other
    /// domain.
    /// </summary>
    public List<VanityItem> GetFeaturedVanityItems(string domain)
    {
        if ((domain == VanityDiceDomain || domain == VanityFrameDomain))
        {
            List<VanityItem> vanityItems = null;
            _sortedFeaturedItems.TryGetValue(domain, out vanityItems);
            if (vanityItems == null)
            {
                Debug.LogWarning("GetFeaturedVanityItems came back null with domain: \"" + domain + "\"");
                return null;
            }
            return vanityItems;
        }

        return null;
    }

    /// <summary>
    /// Both classic keys share one achievement. Other keys return the mapped achievement or null.
    /// An item with no achievement is never active, so IsVanityItemActive drops it from the locked
    /// and featured lists.
    /// </summary>
    public AchievementWithProgress GetAchievementForCommodityKey(string commodityKey)
    {
        if (commodityKey == ClassicVanityDiceCommodityKey || commodityKey == ClassicVanityFrameCommodityKey)
        {
            return _classicVanityItemAchievement;
        }

        AchievementWithProgress achievement = null;
        _commodityAchievementsMap.TryGetValue(commodityKey, out achievement);
        if (achievement == null)
        {
            return null;
        }

        return achievement;
    }

    /// <summary>
    /// Looks up the stored equipped key in the catalogue. When there is no stored key, or the key
    /// is not in the catalogue, it returns the static classic die for the dice domain and the
    /// static classic frame for any other domain. This keeps the ReferenceEquals checks elsewhere
    /// working.
    /// </summary>
    public VanityItem GetEquippedVanityItem(string vanityDomain)
    {
        VanityItem vanityItem = null;
        if (_equippedVanityItemCommodityKeys != null && _equippedVanityItemCommodityKeys.ContainsKey(vanityDomain) &&
            GetAllVanityItems(vanityDomain).TryGetValue(_equippedVanityItemCommodityKeys[vanityDomain], out vanityItem))
        {
            return vanityItem;
        }
        else if (vanityDomain == VanityDiceDomain)
        {
            return ClassicDie;
        }
        else
        {
            return ClassicFrame;
        }
    }

    /// <summary>
    /// Coroutine that polls once per frame until the equipped keys are set, then calls the handler
    /// with the stored key or the classic key. The handler is called without a null check, so
    /// callers must pass one.
    /// </summary>
    public IEnumerator GetEquippedCommodityKeyFromDomain(string domain, Action<string> handler = null)
    {
        while (!_hasSetEquippedVanityItems)
        {
            yield return null;
        }

        if (_equippedVanityItemCommodityKeys != null && _equippedVanityItemCommodityKeys.ContainsKey(domain))
        {
            handler(_equippedVanityItemCommodityKeys[domain]);
        }
        else if (domain == VanityDiceDomain)
        {
            handler(ClassicVanityDiceCommodityKey);
        }
        else
        {
            handler(ClassicVanityFrameCommodityKey);
        }
    }

    /// <summary>
    /// Reads the domain key from another player's equipped map and resolves it against this
    /// client's catalogue. It returns null when the data is missing, the domain is unknown, or the
    /// key is not in the local catalogue.
    /// </summary>
    public VanityItem GetEquippedVanityItemFromList(EquippedVanityItems equippedVanityItems, string vanityDomain)
    {
        VanityItem vanityItem = null;
        if (equippedVanityItems != null && equippedVanityItems.Items != null)
        {
            string commodityKey = null;
            if (equippedVanityItems.Items.TryGetValue(vanityDomain, out commodityKey))
            {
                Dictionary<string, VanityItem> map = GetAllVanityItems(vanityDomain);
                if (map != null)
                {
                    map.TryGetValue(commodityKey, out vanityItem);
                }
            }
        }

        return vanityItem;
    }

    /// <summary>
    /// Reads the player's equipped items, so player must not be null. When the item cannot be
    /// resolved it falls back to the classic item for the domain.
    /// </summary>
    public VanityItem GetEquippedVanityItemForDicePlayer(PlayerDto player, string vanityDomain)
    {
        EquippedVanityItems equippedVanityItems = player.EquippedVanityItems;
        VanityItem vanityItem = GetEquippedVanityItemFromList(equippedVanityItems, vanityDomain);

        if (vanityItem == null)
        {
            vanityItem = GetDefaultVanityItemForDomain(vanityDomain);
        }

        return vanityItem;
    }

    public VanityItem GetEquippedVanityItemForSuggestedUser(SuggestedUser user, string vanityDomain)
    {
        EquippedVanityItems equippedVanityItems = user.EquippedVanityItems;
        VanityItem vanityItem = GetEquippedVanityItemFromList(equippedVanityItems, vanityDomain);

        if (vanityItem == null)
        {
            vanityItem = GetDefaultVanityItemForDomain(vanityDomain);
        }

        return vanityItem;
    }

    /// <summary>
    /// Reads the PlayerDto cached in local storage under a file name built from the user id. If
    /// there is no cache it falls back to the domain's classic item.
    /// </summary>
    public VanityItem GetEquippedVanityItemForUserId(long userId, string vanityDomain)
    {
        VanityItem vanityItem = null;
        PlayerDto playerDto = LocalStorage.GetObject<PlayerDto>(CommonServiceFactory.GetService<PlayerInfoManager>().GetPlayerDtoCacheFilename(userId.ToString()));
        if (playerDto != null)
        {
            vanityItem = GetEquippedVanityItemForDicePlayer(playerDto, vanityDomain);
        }

        if (vanityItem == null)
        {
            vanityItem = GetDefaultVanityItemForDomain(vanityDomain);
        }

        return vanityItem;
    }

    /// <summary>
    /// The logged-in user is answered from this manager's own equipped keys, not from the UserInfo
    /// data. For others the order is: the UserInfo equipped items, then the cached PlayerDto, then
    /// the classic item.
    /// </summary>
    public VanityItem GetEquippedVanityItemForUser(UserInfo user, string vanityDomain)
    {
        EquippedVanityItems equippedVanityItems = null;

        if (user.UserId == CommonServiceFactory.GetService<UserService>().User.Id)
        {
            return GetEquippedVanityItemForCurrentPlayer(vanityDomain);
        }

        equippedVanityItems = user.EquippedVanityItems;
        VanityItem vanityItem = GetEquippedVanityItemFromList(equippedVanityItems, vanityDomain);

        if (vanityItem == null)
        {
            PlayerDto playerDto = LocalStorage.GetObject<PlayerDto>(CommonServiceFactory.GetService<PlayerInfoManager>().GetPlayerDtoCacheFilename(user.UserId.ToString()));
            if (playerDto != null)
            {
                vanityItem = GetEquippedVanityItemForDicePlayer(playerDto, vanityDomain);
            }
        }

        if (vanityItem == null)
        {
            vanityItem = GetDefaultVanityItemForDomain(vanityDomain);
        }

        return vanityItem;
    }

    /// <summary>
    /// GetEquippedVanityItem already falls back to a classic item, so the default below is reached
    /// only if that method returns null.
    /// </summary>
    public VanityItem GetEquippedVanityItemForCurrentPlayer(string vanityDomain)
    {
        VanityItem vanityItem = GetEquippedVanityItem(vanityDomain);
        if (vanityItem != null)
        {
            return vanityItem;
        }

        vanityItem = GetDefaultVanityItemForDomain(vanityDomain);
        return vanityItem;
    }

    /// <summary>
    /// Unknown domains also get the classic die, because it is the starting value.
    /// </summary>
    public VanityItem GetDefaultVanityItemForDomain(string vanityDomain)
    {
        VanityItem vanityItem = ClassicDie;
        if (vanityDomain == VanityDiceDomain)
        {
            vanityItem = ClassicDie;
        }
        else if (vanityDomain == VanityFrameDomain)
        {
            vanityItem = ClassicFrame;
        }
        return vanityItem;
    }

    /// <summary>
    /// Rebuilds one domain from the current manifest without refreshing achievements and without
    /// the IsUpdating guard. Each call also queues another equipped-items request.
    /// </summary>
    public void UpdateVanityItems(string domain)
    {
        FetchAllVanityItems(domain);
    }

    /// <summary>
    /// Queues one rebuild, and so one equipped-items request, for each known domain.
    /// </summary>
    public void UpdateVanityItems()
    {
        foreach (string domain in KnownDomains)
        {
            UpdateVanityItems(domain);
        }
    }

    /// <summary>
    /// Equips an unlocked frame that has the same FrameName as the current frame and a higher
    /// FrameLevel. If several higher levels are unlocked, one EquipItem request is queued for each,
    /// in dictionary enumeration order.
    /// </summary>
    private void EquipIfLatestFrameIsHigherLevel(VanityItem currentlyEquipped, Dictionary<string, VanityItem> unlockedVanityItemsMap)
    {
        if (currentlyEquipped == null || unlockedVanityItemsMap.IsNullOrEmpty())
        {
            return;
        }

        VanityFramesMetadata currentFrameData = currentlyEquipped.VanityFramesMetadata;
        if (currentFrameData == null)
        {
            return;
        }

        foreach (VanityItem unlockedVanityItem in unlockedVanityItemsMap.Values)
        {
            VanityFramesMetadata unlockedFrame = unlockedVanityItem.VanityFramesMetadata;
            if (unlockedFrame == null)
            {
                continue;
            }

            if (currentFrameData.FrameName != null && unlockedFrame.FrameName != null &&
                currentFrameData.FrameName == unlockedFrame.FrameName && currentFrameData.FrameLevel < unlockedFrame.FrameLevel)
            {
                // Highest frame level requirements are met, so the highest level should be equipped instead
                EquipItem(VanityFrameDomain, unlockedVanityItem);
            }
        }
    }

    /// <summary>
    /// Asks the awards manager to refresh, polls each frame until population ends, then fills the
    /// commodity-to-achievement map. In-progress awards map only their first reward. The later loop
    /// over every award maps all rewards through AchievementWithProgress.Create and overwrites
    /// earlier entries for the same key. Clearing the flag at the end is what releases
    /// WaitForAchievements.
    /// </summary>
    private IEnumerator UpdateAchievementMap()
    {
        AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        awardsManager.UpdateAwards(false);

        while (awardsManager.PopulateInProgress)
        {
            yield return null;
        }

        List<AchievementWithProgress> progressedAchievements = awardsManager.AllAwardsInProgress;
        foreach (AchievementWithProgress achievement in progressedAchievements)
        {
            AchievementReward reward = achievement != null && !((Achievement)achievement).AchievementRewards.IsNullOrEmpty() ? ((Achievement)achievement).AchievementRewards[0] : null;

            if (reward != null)
            {
                _commodityAchievementsMap.Set(reward.CommodityKey, achievement);
            }
        }

        foreach (Achievement achievement in awardsManager.AllAwards)
        {
            if (achievement != null && !achievement.AchievementRewards.IsNullOrEmpty())
            {
                foreach (AchievementReward reward in achievement.AchievementRewards)
                {
                    _commodityAchievementsMap.Set(reward.CommodityKey, AchievementWithProgress.Create(achievement));
                }
            }
        }

        ClaimPendingVanityItemAchievements();
        
        _isUpdatingAchievementMap = false;
    }

    /// <summary>
    /// Collects goal achievements that are ready for completion in the frames group and in the dice
    /// group. It records completion for both sets in one call.
    /// </summary>
    public void ClaimPendingVanityItemAchievements()
    {
        var service = CommonServiceFactory.GetService<AwardsManager>();
        var builder = new AwardsFilterBuilder();

        var allAwardsInProgress = service.AllAwardsInProgress;
        var readyToClaimVanity = builder.SetStatus(AchievementStatus.ReadyForCompletion).SetType(AchievementType.Goal).SetAchievementGroup(AchievementGroup.VanityFrames).Filter(allAwardsInProgress);
        readyToClaimVanity.AddRange(builder.SetStatus(AchievementStatus.ReadyForCompletion).SetType(AchievementType.Goal).SetAchievementGroup(AchievementGroup.VanityDice).Filter(allAwardsInProgress));

        service.RecordAchievementCompletion(readyToClaimVanity);
    }

    /// <summary>
    /// Both coroutines start in the same frame. WaitForAchievements polls
    /// _isUpdatingAchievementMap, so the domain fetches always run after the achievement map is
    /// rebuilt, and the comparators and activity checks see current achievements.
    /// </summary>
    public void FetchAllVanityItems()
    {
        if (IsUpdating)
        {
            return;
        }

        _isUpdatingAchievementMap = true;
        StartCoroutine(UpdateAchievementMap());
        StartCoroutine(WaitForAchievements());
    }

    /// <summary>
    /// Each domain fetch queues its own equipped-items request, so two requests go out. The first
    /// response clears _isUpdatingEquippedItems. _isUpdatingAllItems is cleared as soon as the
    /// synchronous loop ends, while the inventory split coroutines may still be waiting.
    /// </summary>
    private IEnumerator WaitForAchievements()
    {
        while (_isUpdatingAchievementMap)
        {
            yield return null;
        }

        _isUpdatingAllItems = true;
        _isUpdatingEquippedItems = true;

        foreach (string domain in KnownDomains)
        {
            FetchAllVanityItems(domain);
        }

        _isUpdatingAllItems = false;
    }

    /// <summary>
    /// Builds the domain's catalogue from the manifest category for that domain. A null category
    /// gives an empty catalogue, not an error.
    /// </summary>
    private void FetchAllVanityItems(string domain)
    {
        CommodityService<DiceCommodityDto> commodityService = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
        IEnumerable<DiceCommodityDto> retCommodities;
        if (domain == VanityFrameDomain)
        {
            retCommodities = commodityService.CommodityManifest.GetCommoditiesByCategory("VanityFrames");
        }
        else
        {
            retCommodities = commodityService.CommodityManifest.GetCommoditiesByCategory(domain);
        }

        List<VanityItem> vanityItems = null;
        if (retCommodities != null)
        {
            vanityItems = new List<VanityItem>();
            foreach (var dat in retCommodities)
            {
                vanityItems.Add(VanityItem.FromCommodityDto(dat));
            }
        }
        else
        {
            vanityItems = new List<VanityItem>();
        }

        // Sort all items by the current domain
        Dictionary<string, VanityItem> vanityItemsMap = new Dictionary<string, VanityItem>();
        // Items whose key does not parse to the requested domain are dropped, including keys that
        // parse to the empty string. For example, a dice-category key containing "VF" is left out.
        // Duplicate keys keep the last item.
        foreach (VanityItem item in vanityItems)
        {
            string currentDomain = ParseCommodityKeyIntoDomain(item.CommodityKey);
            if (currentDomain == domain)
            {
                vanityItemsMap.Set(item.CommodityKey, item);
            }
        }
        // The map is replaced, not merged, so item instances held from before this fetch no longer
        // pass the reference checks in IsItemEquipped.
        _allVanityItems.Set(domain, vanityItemsMap);

        // The split into locked and unlocked may wait for the inventory. Until it finishes, the
        // locked and unlocked maps still describe the previous catalogue.
        StartCoroutine(UpdateVanityItemsMaps(domain));

        if (domain == KnownDomains[KnownDomains.Length - 1])
        {
            _hasFinishedLoadingItems = true;
        }

        FetchEquippedVanityItems();
    }

    /// <summary>
    /// Once the inventory is there, splits the domain's items into unlocked (always available or
    /// held in the inventory) and locked ones; locked items with a FeaturePriority are the
    /// featured ones. Then the sorted lists are rebuilt through VanityItemsChanged.
    /// </summary>
    private IEnumerator UpdateVanityItemsMaps(string domain)
    {
        // Polls each frame until the inventory service is registered and its inventory is loaded.
        InventoryService inventoryService;
        while ((inventoryService = CommonServiceFactory.GetService<InventoryService>()) == null || inventoryService.Inventory == null)
        {
            yield return null;
        }

        var unlocked = new Dictionary<string, VanityItem>();
        var locked = new Dictionary<string, VanityItem>();
        var featured = new List<VanityItem>();
        foreach (VanityItem item in _allVanityItems[domain].Values)
        {
            // An item counts as unlocked if it is always available or its inventory quantity is
            // above zero. A quantity of 0 makes it locked.
            if (item.IsAlwaysAvailable || inventoryService.Inventory.GetQuantity(item.CommodityKey) > 0)
            {
                unlocked.Set(item.CommodityKey, item);
            }
            else
            {
                locked.Set(item.CommodityKey, item);
                // Only locked items can be featured, so owning an item removes it from the
                // featured candidates on the next rebuild.
                if (item.FeaturePriority.HasValue)
                {
                    featured.Add(item);
                }
            }
        }

        _unlockedVanityItems.Set(domain, unlocked);
        _lockedVanityItems.Set(domain, locked);
        _unsortedFeaturedItems.Set(domain, featured);
        VanityItemsChanged(domain);
    }

    /// <summary>
    /// The callback first stores a key for every known domain: the server's key, or the classic key
    /// when the domain is missing or the request failed. Setting a default raises an equip change
    /// event. The second loop then caches manifest entries and raises the event only for
    /// non-classic keys.
    /// </summary>
    private void FetchEquippedVanityItems()
    {
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetEquippedItems(response =>
        {
            if (response.Error == null && response.Data != null)
            {
                foreach (string domain in KnownDomains)
                {
                    if (response.Data.Items.ContainsKey(domain))
                    {
                        string commodityKey;
                        if (response.Data.Items.TryGetValue(domain, out commodityKey))
                        {
                            _equippedVanityItemCommodityKeys.Set(domain, commodityKey);
                        }
                        else
                        {
                            SetDefaultEquippedCommodityKey(domain);
                        }
                    }
                    else
                    {
                        SetDefaultEquippedCommodityKey(domain);
                    }
                }
            }
            else
            {
                foreach (string domain in KnownDomains)
                {
                    SetDefaultEquippedCommodityKey(domain);
                }
            }

            foreach (string domain in KnownDomains)
            {
                // This indexer cannot miss, because the first part of the callback stored a key
                // for every known domain.
                string commodityKey = _equippedVanityItemCommodityKeys[domain];
                if (commodityKey != ClassicVanityDiceCommodityKey && commodityKey != ClassicVanityFrameCommodityKey)
                {
                    DownloadableContentManager contentManager = CommonServiceFactory.GetService<DownloadableContentManager>();
                    _equippedVanityContentItems.Set(domain, contentManager.GetContentManifestItem(commodityKey));

                    VanityDetailsItemEquipChangeEvent equipItemEvent = new VanityDetailsItemEquipChangeEvent();
                    equipItemEvent.itemEquipped = GetEquippedVanityItem(domain);
                    equipItemEvent.domain = domain;
                    DomainEvents.Raise(equipItemEvent);
                }
            }

            _isUpdatingEquippedItems = false;
            _hasSetEquippedVanityItems = true;
           
        });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Any domain other than dice is treated as the frame domain. The event carries the static
    /// classic instance.
    /// </summary>
    private void SetDefaultEquippedCommodityKey(string domain)
    {
        if (domain == VanityDiceDomain)
        {
            _equippedVanityItemCommodityKeys.Set(domain, ClassicVanityDiceCommodityKey);

            VanityDetailsItemEquipChangeEvent subscriberEvent = new VanityDetailsItemEquipChangeEvent();
            subscriberEvent.itemEquipped = ClassicDie;
            subscriberEvent.domain = VanityDiceDomain;
            DomainEvents.Raise(subscriberEvent);
        }
        else
        {
            _equippedVanityItemCommodityKeys.Set(domain, ClassicVanityFrameCommodityKey);

            VanityDetailsItemEquipChangeEvent subscriberEvent = new VanityDetailsItemEquipChangeEvent();
            subscriberEvent.itemEquipped = ClassicFrame;
            subscriberEvent.domain = VanityFrameDomain;
            DomainEvents.Raise(subscriberEvent);
        }
    }

    /// <summary>
    /// Local state changes only after a successful response; on error nothing is updated and no
    /// event is raised. On success the key is stored and the equip change event is raised. Dice
    /// skins are preloaded with an empty callback. A second event reports whether the item is
    /// classic and the size of the domain's unlocked map, which excludes the classic item appended
    /// only to the sorted list.
    /// </summary>
    public void EquipItem(string domain, VanityItem item)
    {
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().EquipItem(domain, item,
            response =>
            {
                if (response.Error == null)
                {
                    _equippedVanityItemCommodityKeys.Set(domain, item.CommodityKey);

                    VanityDetailsItemEquipChangeEvent subscriberEvent = new VanityDetailsItemEquipChangeEvent();
                    subscriberEvent.itemEquipped = item;
                    subscriberEvent.domain = domain;
                    DomainEvents.Raise(subscriberEvent);

                    if (domain == VanityDiceDomain)
                    {
                        StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(item.CommodityKey, false, (textures) => { }));
                    }

                    int unlockedCount = 0;
                    if (_unlockedVanityItems != null)
                    {
                        Dictionary<string, VanityItem> vanityItemDict = null;
                        if (_unlockedVanityItems.TryGetValue(domain, out vanityItemDict))
                        {
                            unlockedCount = vanityItemDict.Count;
                        }
                    }

                    DomainEvents.Raise<VanityItemEquippedEvent>(new VanityItemEquippedEvent
                    {
                        CommodityKey = item.CommodityKey,
                        VanityDomain = domain,
                        IsStandard = (item.CommodityKey == ClassicVanityDiceCommodityKey || item.CommodityKey == ClassicVanityFrameCommodityKey),
                        CollectionSize = unlockedCount
                    });
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Equips the social item only if it is already in the unlocked map. Otherwise it does nothing.
    /// </summary>
    public void EquipFacebookItem(string domain)
    {
        string commodityKey = domain == VanityDiceDomain ? FacebookVanityDiceCommodityKey : FacebookVanityFrameCommodityKey;
        VanityItem item = null;
        if (GetUnlockedVanityItems(domain).TryGetValue(commodityKey, out item))
        {
            EquipItem(domain, item);
        }
    }

    /// <summary>
    /// On success it drops the cached content entry and stores the domain's classic key. Any
    /// non-dice domain is reset to the classic frame.
    /// </summary>
    public void UnequipItem(string domain)
    {
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().UnEquipItem(domain,
            response =>
            {
                if (response.Error == null)
                {
                    _equippedVanityContentItems.Remove(domain);

                    if (domain == VanityDiceDomain)
                    {
                        _equippedVanityItemCommodityKeys.Set(domain, ClassicDie.CommodityKey);

                        VanityDetailsItemEquipChangeEvent subscriberEvent = new VanityDetailsItemEquipChangeEvent();
                        subscriberEvent.itemEquipped = ClassicDie;
                        subscriberEvent.domain = VanityDiceDomain;
                        DomainEvents.Raise(subscriberEvent);
                    }
                    else
                    {
                        _equippedVanityItemCommodityKeys.Set(domain, ClassicFrame.CommodityKey);

                        VanityDetailsItemEquipChangeEvent subscriberEvent = new VanityDetailsItemEquipChangeEvent();
                        subscriberEvent.itemEquipped = ClassicFrame;
                        subscriberEvent.domain = VanityFrameDomain;
                        DomainEvents.Raise(subscriberEvent);
                    }
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Requests another user's inventory for one domain. On success it stores the items, built from
    /// the inventory data rather than looked up in this catalogue, under the user id, replacing
    /// earlier data. It then raises a domain-specific property change.
    /// </summary>
    public void AcquireUnlockedVanityItemsForUser(long userId, string domain)
    {
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetVanityItemInventory(userId, domain,
            response =>
            {
                if (response.Error == null && response.Data != null)
                {
                    var vanityItems = new List<VanityItem>();
                    foreach (InventoryInfo inventoryInfo in response.Data.Items)
                    {
                        vanityItems.Add(VanityItem.FromInventoryItem(inventoryInfo));
                    }

                    _otherPlayersVanityItems[domain].Set(userId, vanityItems);

                    if (domain == VanityDiceDomain)
                    {
                        RaisePropertyChanged("OpponentVanityDiceRetrieved");
                    }
                    else
                    {
                        RaisePropertyChanged("OpponentVanityFramesRetrieved");
                    }
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Equality is by reference to the instance returned by GetEquippedVanityItem. An item taken
    /// from the catalogue before a refetch, or from another source, does not match even with the
    /// same key. The null branches apply only if that lookup returns null.
    /// </summary>
    public bool IsItemEquipped(VanityItem vanityItem, string domain)
    {
        var equippedItem = GetEquippedVanityItem(domain);
        return ((equippedItem != null && ReferenceEquals(equippedItem, vanityItem)) || (equippedItem == null && domain == VanityDiceDomain && ReferenceEquals(vanityItem, ClassicDie))
            || (equippedItem == null && domain == VanityFrameDomain && ReferenceEquals(vanityItem, ClassicFrame)));
    }

    /// <summary>
    /// True when nothing resolvable is equipped for dice, because GetEquippedVanityItem then
    /// returns the static ClassicDie.
    /// </summary>
    public bool IsClassicDieEquipped
    {
        get { return IsItemEquipped(ClassicDie, VanityDiceDomain); }
    }

    public bool IsClassicFrameEquipped
    {
        get { return IsItemEquipped(ClassicFrame, VanityFrameDomain); }
    }

    /// <summary>
    /// Checks across the domains to see if it is unlocked
    /// </summary>
    public bool IsItemUnlocked(VanityItem vanityItem)
    {
        foreach (string domain in KnownDomains)
        {
            if (IsItemUnlocked(vanityItem, domain))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The static classic items count as unlocked in any domain.
    /// </summary>
    private bool IsItemUnlocked(VanityItem vanityItem, string domain)
    {
        return GetUnlockedVanityItems(domain).ContainsKey(vanityItem.CommodityKey) || ReferenceEquals(vanityItem, ClassicDie) || ReferenceEquals(vanityItem, ClassicFrame);
    }

    /// <summary>
    /// Checks across the domains to see if it is new
    /// </summary>
    public bool IsItemNew(VanityItem vanityItem)
    {
        foreach (string domain in KnownDomains)
        {
            if (IsItemNew(vanityItem, domain))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An item is new when all of these hold: for frames, no higher level of the same frame is
    /// unlocked; it is unlocked; it is not equipped; it is not a classic item; and its key is not
    /// in the seen list. The seen list is loaded from local storage on every call, so HasNewItems
    /// reads it once per unlocked item.
    /// </summary>
    private bool IsItemNew(VanityItem vanityItem, string domain)
    {
        List<string> seenCommodityKeys = LocalStorage.GetObject<List<string>>(SeenItemsDataPath);

        return (domain != VanityFrameDomain || !IsFrameHigherLevelUnlocked(vanityItem)) &&
            (IsItemUnlocked(vanityItem, domain) && !IsItemEquipped(vanityItem, domain) && !ReferenceEquals(vanityItem, ClassicDie) && !ReferenceEquals(vanityItem, ClassicFrame) &&
             (seenCommodityKeys == null || !seenCommodityKeys.Contains(vanityItem.CommodityKey)));
    }

    /// <summary>
    /// For example, an Ice frame at level 1 returns true when an Ice frame at level 2 is in the
    /// unlocked map. An item without frame metadata returns false.
    /// </summary>
    private bool IsFrameHigherLevelUnlocked(VanityItem vanityItem)
    {
        VanityFramesMetadata currentFrameData = vanityItem.VanityFramesMetadata;
        if (currentFrameData == null)
        {
            return false;
        }

        foreach (VanityItem unlockedVanityItem in GetUnlockedVanityItems(VanityFrameDomain).Values)
        {
            VanityFramesMetadata unlockedFrame = unlockedVanityItem.VanityFramesMetadata;
            if (unlockedFrame == null)
            {
                continue;
            }

            if (currentFrameData.FrameName != null && unlockedFrame.FrameName != null &&
                currentFrameData.FrameName == unlockedFrame.FrameName && currentFrameData.FrameLevel < unlockedFrame.FrameLevel)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts as limited only when the rewarding achievement has both a start and an end date.
    /// </summary>
    public bool IsItemLimitedTime(VanityItem vanityItem)
    {
        AchievementWithProgress achievement = GetAchievementForCommodityKey(vanityItem.CommodityKey);
        return (achievement != null && achievement.StartDate != null && achievement.EndDate != null);
    }

    public bool IsVanityDiceAwardingAchievement(Achievement achievement)
    {
        return IsVanityItemAwardingAchievement(achievement, VanityDiceDomain);
    }

    public bool IsVanityFramesAwardingAchievement(Achievement achievement)
    {
        return IsVanityItemAwardingAchievement(achievement, VanityFrameDomain);
    }

    /// <summary>
    /// Checks across the domains if the achievement is in any of them
    /// </summary>
    public bool IsVanityItemAwardingAchievement(Achievement achievement)
    {
        foreach (string domain in KnownDomains)
        {
            if(IsVanityItemAwardingAchievement(achievement, domain))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first reward is checked, and it must be in the catalogue for that domain. An
    /// achievement with no rewards returns false.
    /// </summary>
    private bool IsVanityItemAwardingAchievement(Achievement achievement, string domain)
    {
        // Achievements should only grant a single commodity at a time and there shouldn't be
        // two achievements granting the exact same commodity. If this assumption ever becomes
        // false, this method will not work as expected:
        AchievementReward achievementReward = achievement.AchievementRewards.IsNullOrEmpty() ? null : achievement.AchievementRewards[0];

        return (achievementReward != null && GetAllVanityItems(domain).ContainsKey(achievementReward.CommodityKey));
    }

    public bool HasNewItems()
    {
        foreach (string domain in KnownDomains)
        {
            if (HasNewItems(domain))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans the live unlocked map, not the sorted list, so the appended classic item is never
    /// checked here.
    /// </summary>
    private bool HasNewItems(string domain)
    {
        if (GetUnlockedVanityItems(domain) != null && GetUnlockedVanityItems(domain).Count > 0)
        {
            foreach (VanityItem vanityItem in GetUnlockedVanityItems(domain).Values)
            {
                if (IsItemNew(vanityItem, domain))
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Adds the key to the persisted seen list, so IsItemNew returns false for it afterwards.
    /// </summary>
    public void MarkItemAsSeen(VanityItem vanityItem)
    {
        MarkItemAsSeen(vanityItem.CommodityKey);
    }

    /// <summary>
    /// file format
    /// ["vanitydice.Hot", "vanityframe.Ice"]
    /// </summary>
    private void MarkItemAsSeen(string commodityKey)
    {
        List<string> seenCommodityKeys = LocalStorage.GetObject<List<string>>(SeenItemsDataPath) ?? new List<string>();
        seenCommodityKeys.Add(commodityKey);        
        LocalStorage.SaveObjectAsync(SeenItemsDataPath, seenCommodityKeys, null);
    }

    /// <summary>
    /// Seen state lives in a file under the persistent data path. Renaming the file starts every
    /// player with an empty seen list.
    /// </summary>
    private string SeenItemsDataPath
    {
        get
        {
            return Path.Combine(IOUtility.PersistentDataPath, "SeenItems-v3.dat");
        }
    }

    /// <summary>
    /// Items with no rewarding achievement count as inactive, so VanityItemsChanged keeps them out
    /// of the locked and featured lists. With both dates present, both ends of the window count as
    /// active.
    /// </summary>
    public bool IsVanityItemActive(VanityItem vanityItem)
    {
        AchievementWithProgress achievement = GetAchievementForCommodityKey(vanityItem.CommodityKey);
        if (achievement == null)
        {
            return false;
        }

        if (achievement.StartDate == null && achievement.EndDate == null)
        {
            // Always available
            return true;
        }

        // Item is available if the current time is after the start date and before the end date
        return NetworkService.ApproximateServerTime >= achievement.StartDate && NetworkService.ApproximateServerTime <= achievement.EndDate;
    }

    /// <summary>
    /// The queue is copied and then cleared, so items that fail the time check are dropped rather
    /// than kept for later. Unlike IsVanityItemActive, this check needs both dates and uses strict
    /// bounds, so an achievement without dates shows no toast.
    /// </summary>
    public static void ShowQueuedVanityDiceUnlockMoments()
    {
        List<VanityItem> queuedUnlockedVanityItems = new List<VanityItem>();
        queuedUnlockedVanityItems.AddRange(CommonServiceFactory.GetService<AwardsManager>().QueuedUnlockedVanityItems);
        if (queuedUnlockedVanityItems != null && queuedUnlockedVanityItems.Count > 0)
        {
            CommonServiceFactory.GetService<AwardsManager>().ClearQueuedUnlockedVanityItems();
            VanityItemManager vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
            foreach (VanityItem vanityItem in queuedUnlockedVanityItems)
            {
                AchievementWithProgress vanityAchievement = vanityItemManager.GetAchievementForCommodityKey(vanityItem.CommodityKey);
                // Make sure the achievement passes time checks
                if (vanityAchievement != null && vanityAchievement.StartDate != null && vanityAchievement.EndDate != null
                    && vanityAchievement.StartDate != null && NetworkService.ApproximateServerTime > vanityAchievement.StartDate
                    && vanityAchievement.EndDate != null && NetworkService.ApproximateServerTime < vanityAchievement.EndDate)
                {
                    // The dice domain is checked before the frame domain, so an achievement whose
                    // reward is in the dice catalogue gets a dice toast.
                    if (vanityItemManager.IsVanityItemAwardingAchievement(vanityAchievement, VanityDiceDomain))
                    {
                        new VanityItemUnlockedToast(vanityAchievement, VanityDiceDomain, CommonServiceFactory.GetService<ToasterManager>().Enqueue);
                    }
                    else if (vanityItemManager.IsVanityItemAwardingAchievement(vanityAchievement, VanityFrameDomain))
                    {
                        new VanityItemUnlockedToast(vanityAchievement, VanityFrameDomain, CommonServiceFactory.GetService<ToasterManager>().Enqueue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first item whose CommodityName matches and whose level and FrameName match too,
    /// or null when no item matches.
    /// </summary>
    public VanityItem GetVanityFrameWithLevel(string frameName, int level)
    {
        // Besides the FrameName and level in the metadata, the item's CommodityName must also
        // equal frameName.
        foreach(VanityItem vanityItem in GetAllVanityItems(VanityFrameDomain).Values)
        {
            if(vanityItem.CommodityName == frameName)
            {
                VanityFramesMetadata vanityFrameData = vanityItem.VanityFramesMetadata;
                if (vanityFrameData != null && level == vanityFrameData.FrameLevel && frameName == vanityFrameData.FrameName)
                {
                    return vanityItem;
                }
            }
        }
        return null;
    }

    // Common to any change in vanity item dictionaries, sort everything and update information
    public void VanityItemsChanged(string domain)
    {
        List<VanityItem> sortedLockedList = new List<VanityItem>(GetLockedVanityItems(domain).Values.Where(x => IsVanityItemActive(x)));
        List<VanityItem> sortedUnlockedList = new List<VanityItem>(GetUnlockedVanityItems(domain).Values);
        List<VanityItem> sortedFeaturedList = new List<VanityItem>(_unsortedFeaturedItems[domain].Where(x => IsVanityItemActive(x)));

        VanityFramesMetadata frameMetadata = null;
        if (domain.Equals(VanityDiceDomain))
        {
            // Featured items are sorted only in the dice domain before the cap. Frame featured
            // items keep the map's enumeration order.
            sortedFeaturedList.Sort(FeaturedDiceComparator);

            sortedLockedList.Sort(LockedDiceComparator);
            sortedUnlockedList.Sort(UnlockedDiceComparator);
        }
        else if (domain.Equals(VanityFrameDomain))
        {
            sortedLockedList.Sort(LockedFramesComparator);
            sortedUnlockedList.Sort(UnlockedFramesComparator);

            // Would like a cleaner way of doing it, but this determines if any unlocked frames have the same name as the locked frame
            // remove them if they do, saving on clutter
            if (sortedLockedList.Count > 0)
            {
                // Removes each locked frame that shares a name with an unlocked frame unless its
                // level is exactly one higher. For example, with Ice 2 unlocked and Ice 1, 3 and 4
                // locked, only Ice 3 stays locked.
                foreach (VanityItem unlockedFrame in sortedUnlockedList)
                {
                    frameMetadata = (unlockedFrame == null) ? null : unlockedFrame.VanityFramesMetadata;
                    for (int i = 0; i < sortedLockedList.Count; i++)
                    {
                        VanityFramesMetadata lockedFrame = (sortedLockedList[i] == null) ? null : sortedLockedList[i].VanityFramesMetadata;
                        if (frameMetadata != null && lockedFrame != null && frameMetadata.FrameName != null &&
                            lockedFrame.FrameName != null && frameMetadata.FrameName.Equals(lockedFrame.FrameName)
                            && ((frameMetadata.FrameLevel + 1) != lockedFrame.FrameLevel))
                        {
                            sortedLockedList.RemoveAt(i);
                            // Stepping i back after RemoveAt makes the next pass read the element
                            // that moved into slot i.
                            i--;
                        }
                    }
                }
            }
            // The locked list is sorted by ascending level, so passing -1 keeps the lowest level
            // per frame name. The unlocked list is sorted by descending level, so passing 1 keeps
            // the highest.
            RemoveFramesWithTheSameFrameName(sortedLockedList, -1);
            RemoveFramesWithTheSameFrameName(sortedUnlockedList, 1);
        }

        // Copies the first min(count, MaxFeaturedItemCount) sorted items; for example, two
        // candidates give a list of two.
        List<VanityItem> finalizedFeaturedList = new List<VanityItem>(Mathf.Min(sortedFeaturedList.Count, MaxFeaturedItemCount));
        if (sortedFeaturedList.Count >= MaxFeaturedItemCount)
        {
            for (int i = 0; i < MaxFeaturedItemCount; i++)
            {
                finalizedFeaturedList.Add(sortedFeaturedList[i]);
            }
        }
        else
        {
            for (int i = 0; i < sortedFeaturedList.Count; i++)
            {
                finalizedFeaturedList.Add(sortedFeaturedList[i]);
            }
        }

        if (domain.Equals(VanityDiceDomain))
        {
            sortedFeaturedList.Sort(FeaturedDiceComparator);

            sortedLockedList.Sort(LockedDiceComparator);
            sortedUnlockedList.Sort(UnlockedDiceComparator);
        }
        else if (domain.Equals(VanityFrameDomain))
        {
            // Frame lists are sorted and thinned again only when they have at least two entries.
            if (sortedLockedList.Count > 1)
            {
                sortedLockedList.Sort(LockedFramesComparator);
                RemoveFramesWithTheSameFrameName(sortedLockedList, -1);
            }
            if (sortedUnlockedList.Count > 1)
            {
                sortedUnlockedList.Sort(UnlockedFramesComparator);
                RemoveFramesWithTheSameFrameName(sortedUnlockedList, 1);
            }
        }

        // Added after every sort, so the classic item always sits at the end of the unlocked list
        // and never goes through the frame thinning.
        if (domain == VanityDiceDomain)
        {
            sortedUnlockedList.Add(ClassicDie);
        }
        else if (domain == VanityFrameDomain)
        {
            sortedUnlockedList.Add(ClassicFrame);
        }

        // Swaps in new list instances; earlier references returned by the getters keep the old
        // contents.
        _sortedUnlockedItems.Set(domain, sortedUnlockedList);
        _sortedLockedItems.Set(domain, sortedLockedList);
        _sortedFeaturedItems.Set(domain, finalizedFeaturedList);

        RaisePropertyChanged("FeaturedDice");
    }

    /// <summary>
    /// For each pair with equal FrameName, the later entry is removed when Int32.CompareTo of the
    /// earlier level against the later one equals levelCheck. For example, [Ice 3, Ice 2, Fire 1]
    /// with levelCheck 1 becomes [Ice 3, Fire 1]. Equal levels are never removed, and entries
    /// without metadata are skipped.
    /// </summary>
    public void RemoveFramesWithTheSameFrameName(List<VanityItem> vanityFramesList, int levelCheck)
    {
        for (int i = 0; i < vanityFramesList.Count; i++)
        {
            VanityFramesMetadata firstFrameData = vanityFramesList[i].VanityFramesMetadata;
            for (int j = (i + 1); j < vanityFramesList.Count; j++)
            {
                VanityFramesMetadata secondFrameData = vanityFramesList[j].VanityFramesMetadata;
                if (firstFrameData != null && secondFrameData != null && firstFrameData.FrameName.CompareTo(secondFrameData.FrameName) == 0)
                {
                    if (firstFrameData.FrameLevel.CompareTo(secondFrameData.FrameLevel) == levelCheck)
                    {
                        vanityFramesList.RemoveAt(j);
                        j--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Items with frame metadata sort before items without it. Then items with a FeaturePriority
    /// come before those without, and higher priority comes first. For example, priorities 5 and 2
    /// give CompareTo 1, which flips to -1, so 5 goes first. When all items lack metadata they all
    /// compare equal, and List.Sort does not keep their order.
    /// </summary>
    private int FeaturedDiceComparator(VanityItem lhs, VanityItem rhs)
    {
        if (lhs.VanityFramesMetadata == null && rhs.VanityFramesMetadata == null)
        {
            return 0;
        }

        if (lhs.VanityFramesMetadata == null)
        {
            return 1;
        }

        if (rhs.VanityFramesMetadata == null)
        {
            return -1;
        }

        if (lhs.FeaturePriority == null && rhs.FeaturePriority == null)
        {
            return 0;
        }

        if (lhs.FeaturePriority == null)
        {
            return 1;
        }

        if (rhs.FeaturePriority == null)
        {
            return -1;
        }

        int featuredPriorityState = ((int)lhs.FeaturePriority).CompareTo((int)rhs.FeaturePriority);
        if (featuredPriorityState > 0)
        {
            featuredPriorityState = -1;
        }
        else if (featuredPriorityState < 0)
        {
            featuredPriorityState = 1;
        }
        return featuredPriorityState;
    }

    /// <summary>
    /// Nulls sort first. ClassicDie on the left sorts first, but on the right it compares equal.
    /// Earlier UnlockDate comes first, and equal dates, including both missing, compare equal. Any
    /// other case returns 1, including when only one date is missing.
    /// </summary>
    private int UnlockedDiceComparator(VanityItem lhs, VanityItem rhs)
    {
        if (lhs == null && rhs == null)
        {
            return 0;
        }

        if (lhs == null)
        {
            return -1;
        }

        if (rhs == null)
        {
            return 1;
        }

        if (lhs.Equals(ClassicDie))
        {
            return -1;
        }

        if (rhs.Equals(ClassicDie))
        {
            return 0;
        }

        if (lhs.UnlockDate != null && rhs.UnlockDate != null && lhs.UnlockDate < rhs.UnlockDate)
        {
            return -1;
        }

        if (lhs.UnlockDate == rhs.UnlockDate)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Orders locked dice by the rewarding achievement's Order, ascending. Locked lists keep only
    /// active items, and an item without an achievement is never active, so the null branches do
    /// not occur for the lists built in VanityItemsChanged.
    /// </summary>
    private int LockedDiceComparator(VanityItem lhs, VanityItem rhs)
    {
        AchievementWithProgress lhsAchievement = GetAchievementForCommodityKey(lhs.CommodityKey);
        AchievementWithProgress rhsAchievement = GetAchievementForCommodityKey(rhs.CommodityKey);

        if (lhsAchievement == null && rhsAchievement == null)
        {
            return 0;
        }

        if (lhsAchievement == null)
        {
            return -1;
        }

        if (rhsAchievement == null)
        {
            return 1;
        }

        return lhsAchievement.Order.CompareTo(rhsAchievement.Order);
    }

    /// <summary>
    /// Frames without metadata come first, then frames by ascending FrameLevel, so
    /// RemoveFramesWithTheSameFrameName with -1 keeps the lowest locked level of each name.
    /// </summary>
    private int LockedFramesComparator(VanityItem lhs, VanityItem rhs)
    {
        if (lhs.VanityFramesMetadata == null && rhs.VanityFramesMetadata == null)
        {
            return 0;
        }

        if (lhs.VanityFramesMetadata == null)
        {
            return -1;
        }

        if (rhs.VanityFramesMetadata == null)
        {
            return 1;
        }

        return lhs.VanityFramesMetadata.FrameLevel.CompareTo(rhs.VanityFramesMetadata.FrameLevel);
    }

    /// <summary>
    /// Frames without metadata come first, then frames by descending FrameLevel, so thinning with 1
    /// keeps the highest unlocked level of each name.
    /// </summary>
    private int UnlockedFramesComparator(VanityItem lhs, VanityItem rhs)
    {
        if (lhs.VanityFramesMetadata == null && rhs.VanityFramesMetadata == null)
        {
            return 0;
        }

        if (lhs.VanityFramesMetadata == null)
        {
            return -1;
        }

        if (rhs.VanityFramesMetadata == null)
        {
            return 1;
        }

        return rhs.VanityFramesMetadata.FrameLevel.CompareTo(lhs.VanityFramesMetadata.FrameLevel);
    }

    /// <summary>
    /// These are case-sensitive substring tests, and the frame markers are checked first, so a key
    /// containing both "VF" and "VanityD" counts as a frame. A key with neither marker gives the
    /// empty string, which drops it from both catalogues. The key must not be null.
    /// </summary>
    public string ParseCommodityKeyIntoDomain(string commodityKey)
    {
        string domain = string.Empty;

        if (commodityKey.Contains("VanityFrame") || commodityKey.Contains("VF"))
        {
            domain = VanityFrameDomain;
        }
        else if (commodityKey.Contains("VanityD"))
        {
            domain = VanityDiceDomain;
        }

        return domain;
    }

    /// <summary>
    /// Marks an item unlocked on this client only. The domain must already be in the unlocked map.
    /// The item is not removed from the locked map, so it can appear in both sorted lists until the
    /// next UpdateVanityItemsMaps rebuild replaces both maps.
    /// </summary>
    public void UnlockItemForLocalSession(string domain, VanityItem item)
    {
        _unlockedVanityItems[domain][item.CommodityKey] = item;
        StartCoroutine(DelayForNewLabel(item.CommodityKey));
        VanityItemsChanged(domain);
    }

    /// <summary>
    /// Raises the new-item event one frame later, after VanityItemsChanged has already rebuilt the
    /// lists in the same call.
    /// </summary>
    private IEnumerator DelayForNewLabel(string commodityKey)
    {
        yield return null;

        DomainEvents.Raise(new VanityItemNewEvent
        {
            CommodityKey = commodityKey,
            IsNew = true,
        });
    }
}
