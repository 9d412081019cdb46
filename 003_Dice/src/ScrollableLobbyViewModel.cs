/*
 * Provides the base types for scrollable lobby lists: a plain cell data record, an abstract cell
 * view model, and a generic list view model that holds the typed cells along with the player's
 * picture, frame and name. Subclasses call GetBaseServices before anything else. That call fetches
 * the shared services, shows the default frame at once, and starts an asynchronous load of the
 * equipped frame. When the load finishes, the frame field is replaced and bindings are notified
 * through RaisePropertyChanged.
 */
using Dice.Client;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using TorneVik.Client.Services;

public class ScrollableLobbyCellModel
{

	public ScrollableLobbyCellModel() { }

	public int Score { get; set; }
	public int Index { get; set; }
	public float CaretPosition { get; set; }
	public bool AnchorLeft { get; set; }
}

public abstract class ScrollableLobbyCellViewModel : RentaFen.ViewModel
{
	public abstract int Index { get;}
	public abstract bool IsMe { get; }

	protected ScrollableLobbyCellViewModel() { }
}

public abstract class ScrollableLobbyViewModel<T> : RentaFen.ViewModel where T : ScrollableLobbyCellModel 
{
	[SerializeField]
	protected ScrollRect _scrollrect;

	protected TextureManager _textureManager;
	protected VanityItemManager _vanityItemManager;
	protected UserService _userService;
	protected StaticImages _staticImages;
	protected Sprite _playerPicture;
	protected Sprite _playerVanityFrame;
    protected bool _lobbyReady;
    protected IndeterminateOperation _op;
    
    public ScrollRect Scrollrect { get { return _scrollrect; } }

    protected List<T> _cells;

    public Action<int, int, int> OnListUpdatedCallback;

    protected ScrollableLobbyViewModel(){}

    /// <summary>
    /// Must run before SetPlayerVanityFrame or PlayerName is used, because both read the service
    /// fields filled here.
    /// </summary>
    protected void GetBaseServices()
    {
        _userService = TorneVik.Common.CommonServiceFactory.GetService<UserService>();
        _staticImages = TorneVik.Common.CommonServiceFactory.GetService<StaticImages>();
        _vanityItemManager = TorneVik.Common.CommonServiceFactory.GetService<VanityItemManager>();
        SetPlayerVanityFrame(true);
    }
    
    public void SetVerticalScrolling(bool enable)
    {
        Scrollrect.vertical = enable;
    }

    protected void SetPlayerVanityFrame(bool hideLoading)
    {
        // With hideLoading true, the default frame shows at once while the equipped one loads.
        // With false, the current frame stays until the load's callback replaces it.
        if (hideLoading)
            SetDefaultVanityFrame();
            
        // Two chained callbacks run inside a coroutine on this component: the first gets the
        // equipped key for the VanityFrames domain, the second loads the sprite for that key, and
        // only the second stores and announces the result.
        StartCoroutine(_vanityItemManager.GetEquippedCommodityKeyFromDomain("VanityFrames", (key) =>
        {
            _vanityItemManager.LoadVanityFrameSpriteFromCommodityKey(key, (sprite) =>
            {
                _playerVanityFrame = sprite;
                RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
            });
        }));
    }

    protected void SetDefaultVanityFrame()
    {
        _playerVanityFrame = TorneVik.Common.CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
    }

    public Sprite PlayerPicture
    {
        get
        {
            // A temporary profile sprite wins. Otherwise, if no picture is stored and StaticImages
            // is available, a default picture is chosen by user id, using -1 when there is no
            // user. Otherwise the stored sprite is returned, which may be null.
            if (DynamicImages.PlayerTempProfileSprite != null)
                return DynamicImages.PlayerTempProfileSprite;
            if (_playerPicture == null && _staticImages != null)
                return _staticImages.GetDefaultProfilePicture(_userService.User != null? _userService.User.Id : -1);
            return _playerPicture;
        }
    }

    public Sprite PlayerVanityFrame
    {
        get
        {
            return _playerVanityFrame;
        }
    }

    public string PlayerName
    {
        // Needs _userService and its User to be non-null.
        get { return _userService.User.DisplayName; }
    }
}
