/*
 * Supplies a player's avatar picture, vanity frame, level and level badge to a bound view. SetData
 * takes a PlayerDto and publishes default sprites right away. A coroutine then waits until the
 * user service reports a login before filling in the level and starting the picture and frame
 * loads. Each load replaces its default sprite and raises a change when it completes.
 */
using RentaFen;
using System;
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;

public class AvatarViewModel : ViewModel
{
    private Sprite _playerAvatar;
    private Sprite _playerVanityFrame;
    private Sprite defaultProfilePicture;
    private int _playerLevel;

    private PlayerDto _playerDto;
    private UserService _userService;
    private int _loadedPlayerPictureUserId;
    /// <summary>
    /// Commodity key of the frame currently shown, so a repeated SetData with the same equipped
    /// frame skips reloading once it has loaded.
    /// </summary>
    private string _loadedPlayerVanityFrameCommodityKey;

    public Sprite PlayerAvatar { get { return _playerAvatar; } }
    public Sprite PlayerVanityFrame { get { return _playerVanityFrame; } }

    public int Level { get { return _playerLevel; } }
    /// <summary>
    /// Both badge values are computed on each read from the current level through StaticImages.
    /// </summary>
    public Color BadgeTitleColor { get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(_playerLevel); } }
    public Sprite LevelImage { get { return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(_playerLevel); } }

    public override void SetData(object data)
    {
        base.SetData(data);

        _playerDto = (PlayerDto) data;
        // A null player hides the whole object and stops; a later non-null SetData reactivates it.
        if (_playerDto == null)
        {
            Debug.LogWarning("Null Player info passed to AvatarViewModel");
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        
        // default sprites
        _playerAvatar = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_playerDto.UserId);
        RaisePropertyChanged("PlayerAvatar", PlayerAvatar);
        
        _playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);

        // Each SetData starts a new LoadManagers coroutine without stopping earlier ones; every
        // one of them populates from the latest _playerDto.
        StartCoroutine(LoadManagers());
    }

    private IEnumerator LoadManagers()
    {
        _userService = CommonServiceFactory.GetService<UserService>();

        // Polls every frame until the user is logged in; nothing beyond the defaults is populated
        // before that.
        yield return new WaitWhile(() => !_userService.IsLoggedIn);
        PopulateAvatar();
    }

    private void PopulateAvatar()
    {
        LoadAvatarImages();

        // The color and badge properties derive from the level, so they are raised as well to make
        // bindings reread their getters.
        _playerLevel = _playerDto.Level;
        RaisePropertyChanged("Level", Level);
        RaisePropertyChanged("BadgeTitleColor", BadgeTitleColor);
        RaisePropertyChanged("LevelImage", LevelImage);
    }

    private void LoadAvatarImages()
    {
        // The picture coroutine calls back only when the player has a medium picture URL;
        // otherwise the default sprite stays.
        StartCoroutine(LoadPlayerProfilePicture(_playerDto, (texture) =>
        {
            _playerAvatar = texture;
            RaisePropertyChanged("PlayerAvatar", PlayerAvatar);
        }));

        // load the equipped vanity frame unless it is already loaded
        string equippedFrame = _playerDto.EquippedVanityItems.GetCommodityKeyForVanityFrame();

        // Skipped when no frame is equipped or the same key is already loaded.
        if (!string.IsNullOrEmpty(equippedFrame) && _loadedPlayerVanityFrameCommodityKey != equippedFrame)
        {
            CommonServiceFactory.GetService<VanityItemManager>()
                .LoadVanityFrameSprite(_playerDto.EquippedVanityItems, texture =>
                {
                    // A null sprite leaves the previous frame and the recorded key untouched, so a
                    // later call tries again.
                    if (texture != null)
                    {
                        _loadedPlayerVanityFrameCommodityKey = equippedFrame;
                        _playerVanityFrame = texture;
                        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
                    }
                });
        }
    }
    
    /// <summary>
    /// Yields the nested coroutine, so this one finishes only after TextureManager's GetSprite
    /// does.
    /// </summary>
    protected virtual IEnumerator LoadPlayerProfilePicture(PlayerDto player, Action<Sprite> handler)
    {
        if (player != null && !string.IsNullOrEmpty(player.PictureUrlMedium))
        {
            yield return StartCoroutine(CommonServiceFactory.GetService<Dice.Client.TextureManager>()
                .GetSprite(player.PictureUrlMedium, true, sprite => handler(sprite)));
        }
    }
}
