/*
 * Base for end-of-turn promos that feature one suggested opponent, binding their name, level,
 * badge colour, profile picture and vanity frame. The services are fetched on enable and again in
 * Start. Every enable then calls the overridable GetMatchUser, where subclasses choose a user and
 * call LoadImages. LoadImages publishes placeholder sprites at once and swaps in downloaded ones
 * when their callbacks arrive, raising a change each time. Subclasses toggle IsLoading around
 * starting a game.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using RentaFen;
public class EndOfTurnBaseMatchViewModel : ViewModel
{
    protected SuggestedUser _matchUser;
    protected SuggestedUsersManager _suggestedUsersManager;
    protected StaticImages _staticImages;

    private bool _isLoading;

    private Sprite _opponentProfilePicture;
    protected Sprite _opponentVanityFrame;
    
    protected override void Start()
    {
        base.Start();
        _staticImages = CommonServiceFactory.GetService<StaticImages>();
        _suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
    }

    /// <summary>
    /// Unity runs OnEnable before Start on the first activation, so these null checks are what give
    /// GetMatchUser its services in time. The later fetch in Start only reassigns them.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (_staticImages == null)
        {
            _staticImages = CommonServiceFactory.GetService<StaticImages>();
        }
        if (_suggestedUsersManager == null)
        {
            _suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
        }
        GetMatchUser();
    }

    /// <summary>
    /// Empty by default, so without an override no user is chosen and the opponent properties keep
    /// their fallback values.
    /// </summary>
    protected virtual void GetMatchUser()
    {
        
    }
    
    /// <summary>
    /// Placeholders are raised first so the view has something to show while downloads run. Each
    /// callback then overwrites the field and raises the change again.
    /// </summary>
    protected void LoadImages()
    {
        _opponentProfilePicture = CommonServiceFactory.GetService<StaticImages>().AlternateProfilePictureSprite;
        RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);

        // The profile picture is downloaded only when a non-empty medium picture path exists;
        // otherwise the alternate placeholder stays.
        if (_matchUser != null && !String.IsNullOrEmpty(_matchUser.PictureMedium))
        {
            MojoApplication.StartApplicationCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(_matchUser.PictureMedium, true, delegate(Sprite texture)
            {
                _opponentProfilePicture = texture;
                RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
            }));
        }
        
        _opponentVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);

        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(_matchUser.EquippedVanityItems, delegate(Sprite texture)
        {
            _opponentVanityFrame = texture;
            RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
        });
    }

    public SuggestedUser MatchUser {
        get { return _matchUser; }
        // Assigning null stores it but raises nothing, so bound views keep their last values until
        // some other change is raised.
        set {
            _matchUser = value;
            if (_matchUser != null) {
                RaisePropertyChanged(null, null);
            }
        }
    }

    public Sprite OpponentLevelImage {
        get { 
            return (_matchUser != null && _staticImages != null) ? _staticImages.LevelBadgeImageSprite (_matchUser.StarLevel) : null; 

        }

    }

    public Sprite OpponentProfilePicture
    {
        get { return _opponentProfilePicture; }
        protected set
        {
            _opponentProfilePicture = value;
            RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
        }
    }

    public Sprite OpponentVanityFrame
    {
        get
        {
            return _opponentVanityFrame;
        }
    }

    /// <summary>
    /// With no user the level falls back to 1, the level image to null and the badge title colour
    /// to black.
    /// </summary>
    public int OpponentLevel {
            get { 
            return (_matchUser != null) ? _matchUser.StarLevel : 1; 
        }
    }

    public Color OpponentBadgeTitleColor {
        get { return (_matchUser != null && _staticImages != null) ? _staticImages.GetBadgeTitleColorForLevel(_matchUser.StarLevel) : Color.black; }
    }

    public string OpponentName {
        get { return MatchUser != null ? MatchUser.DisplayName : null; }
    }

    public bool IsLoading {
        get { return _isLoading; }
        set { 
            _isLoading = value;
            RaisePropertyChanged ("IsLoading", IsLoading);
        }
    }
}
