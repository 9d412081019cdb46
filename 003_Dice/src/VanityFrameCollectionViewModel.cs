/*
 * Extends the collection view model for vanity frames and adds the images the frame screen shows.
 * Start forces the item type to frames, caches the services and loads images; an equip-change
 * event reloads them. LoadImages waits for the managers, then fetches the player's profile picture
 * and the equipped frame sprite asynchronously and raises a change for each as it arrives. Badge,
 * level, picture and frame properties each fall back to a default when a service or image is
 * missing.
 */
using Dice.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using System.Collections;
using UnityEngine;

public class VanityFrameCollectionViewModel : VanityCollectionViewModel
{
    protected Sprite _profilePicture;
    protected Sprite _equippedVanityFrame;
    protected TextureManager _textureManager;
    private UserService _userService;
    private IDomainEventHandler<VanityDetailsItemEquipChangeEvent> _equipChangeHandler;

    public VanityFrameCollectionViewModel()
    {
    }

    protected override void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

    protected override void Start()
    {
        base.Start();

        // Assigned after base.Start, so the base class's dice-only subscription check still sees
        // the serialized value.
        _vanityItemType = VanityItem.VanityItemType.VanityFrames;
        _textureManager = CommonServiceFactory.GetService<TextureManager>();
        _vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
        RefreshImages();
        
        // The handler is kept so OnDestroy can unregister it; every equip change reloads both
        // images.
        _equipChangeHandler = DomainEvents.RegisterDomainEventHandler<VanityDetailsItemEquipChangeEvent>((VanityDetailsItemEquipChangeEvent evt) => 
        {
            RefreshImages();
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DomainEvents.UnregisterDomainEventHandler(_equipChangeHandler);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // base.OnEnable already starts LoadItems, so the extra LoadItems here returns at once
        // through the base class's loading flag.
        StartCoroutine(LoadImages());
        StartCoroutine(LoadItems());
    }

    public void RefreshImages()
    {
        // StartCoroutine needs an active GameObject; when inactive, the next OnEnable loads the
        // images instead.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LoadImages());
        }
    }

    protected IEnumerator LoadImages()
    {
        //Wait until the datahas been pulled from the vanity manager.
        while (_vanityItemManager == null || !_vanityItemManager.HasSetEquippedVanityItems || _textureManager == null)
        {
            yield return null;
        }

        _userService = CommonServiceFactory.GetService<UserService>();
        // Without a large user picture, no request is made and ProfilePicture falls back to the
        // temporary or default image.
        if (_userService.User.UserPicture != null && _userService.User.UserPicture.Large != null)
        {
            _textureManager.GetSpriteAsync(_userService.User.UserPicture.Large, true, (texture) =>
            {
                _profilePicture = texture;
                RaisePropertyChanged("ProfilePicture", ProfilePicture);
            });
        }

        // Resolves the equipped frame's commodity key first, then loads its sprite; each callback
        // raises its own property change when it completes.
        StartCoroutine(_vanityItemManager.GetEquippedCommodityKeyFromDomain(VanityItem.VanityItemType.VanityFrames.ToString(), (key) =>
        {
            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(key, (texture) =>
            {
                _equippedVanityFrame = texture;
                RaisePropertyChanged("EquippedVanityFrame", EquippedVanityFrame);
            });
        }));
        // This null-named change is raised right after the requests start, before their callbacks
        // have run.
        RaisePropertyChanged(null, null);
    }

    public Sprite PlayerBadgeRank
    {
        get
        {
            StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
            if (staticImages != null)
            {
                AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
                if (awardsManager != null)
                {
                    // Uses the awards level when an AwardsManager exists and the level-1 badge
                    // otherwise. It returns null only when StaticImages is missing.
                    return staticImages.LevelBadgeImageSprite(CommonServiceFactory.GetService<AwardsManager>().Level);
                }
                return staticImages.LevelBadgeImageSprite(1);
            }

            return null;
        }
    }

    public string Level
    {
        get
        {
            AwardsManager awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            if (awardsManager != null)
            {
                return awardsManager.Level.ToString();
            }
            return "1";
        }
    }

    public Sprite ProfilePicture
    {
        get
        {
            // Priority order: the temporary player sprite, then the loaded picture, then a default
            // picture chosen by user id.
            if (DynamicImages.PlayerTempProfileSprite != null)
            {
                return DynamicImages.PlayerTempProfileSprite;
            }            
            if (_profilePicture == null)
            {
                // The id is -1 when either the user service or its user is missing.
                int myId = _userService != null ? _userService.User != null ? _userService.User.Id : -1 : -1;
                return CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(myId);
            }
            
            return _profilePicture;
        }
    }

    public Sprite EquippedVanityFrame
    {
        get
        {
            if (_equippedVanityFrame == null)
            {
                return CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
            }

            return _equippedVanityFrame;
        }
    }
}
