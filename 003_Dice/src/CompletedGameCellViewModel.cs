/*
 * Drives one cell in a list of completed games. SetData binds a GameInfoDto, resets the opponent
 * picture to a default, starts a picture download and loads the opponent's level and vanity frame,
 * then raises change notifications so bound views refresh. Stake-related properties apply only
 * when the game has a PvP wagering tier, and they are raised again when the wagering manager
 * reports new tiers. Start listens for domain updates to the bound game, and OnDestroy removes
 * that listener and the wagering one. OpenGame downloads the game and hands it to the PvP game
 * board view, while Dismiss claims its rewards and transitions out.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;
using Newtonsoft.Json;
using Dice.Client;
using RentaFen;

public class CompletedGameCellViewModel : ViewModel
{
    /// <summary>
    /// Replaced on every SetData call; asynchronous callbacks compare against it to detect that the
    /// cell was rebound.
    /// </summary>
    GameInfoDto _gameInfo;
    Sprite _opponentPicture;
    Sprite _opponentVanityFrame;
    int _opponentLevel;
    /// <summary>
    /// Resolved only on the first SetData, from that game's opponent id, and reused afterwards; it
    /// is shared, so it is never released as a texture.
    /// </summary>
    Sprite defaultProfilePicture;
    bool _isLoading;
    IDomainEventHandler<DomainEntityReceivedEvent<GameInfoDto>> _entityChangeHandler;
    PVPWageringManager _wageringManager;

    public CompletedGameCellViewModel()
    {
    }

    /// <summary>
    /// Subscription happens only when the feature is on, and only once the service becomes
    /// available, which may be after this method returns.
    /// </summary>
    protected void OnLoaded()
    {
        var featureService = Singleton<FeatureService>.Instance;
        if (featureService.HasFeature("PvPWagering"))
        {
            ServiceUtility.WaitForService<PVPWageringManager>(delegate(PVPWageringManager manager) {
                _wageringManager = manager;
                _wageringManager.OnPropertyChanged += HandlePvPWageringManagerPropertyChange;
            });
        }
    }

    protected override void Start()
    {
        base.Start();
        // The handler receives every GameInfoDto event; the reference comparison refreshes only
        // when the received instance is the one currently bound.
        _entityChangeHandler = DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<GameInfoDto>>(delegate(DomainEntityReceivedEvent<GameInfoDto> evt) {
            if (evt.Entity == _gameInfo) 
            {
                RaiseAllPropertiesChanged();
            }
        });
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();
        // The manager is set only if the feature was on and the service arrived, so it may still
        // be null here.
        if (_wageringManager != null)
        {
            _wageringManager.OnPropertyChanged -= HandlePvPWageringManagerPropertyChange;
        }
        if(_entityChangeHandler != null) 
        {
            DomainEvents.UnregisterDomainEventHandler(_entityChangeHandler);
        }
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        _gameInfo = (GameInfoDto)data;

        if (defaultProfilePicture == null)
        {
            StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
            defaultProfilePicture = staticImages.GetDefaultProfilePicture(_gameInfo.OpponentUserId);
        }

        // Release the previously downloaded picture before overwriting it; the default sprite is
        // shared and must not be released.
        if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
        {
            CommonServiceFactory.GetService<TextureManager>().ReleaseTexture(_opponentPicture.texture);
        }
        _opponentPicture = defaultProfilePicture;

        // Without a URL the default picture stays in place.
        if (!string.IsNullOrEmpty(_gameInfo.OpponentPictureUrlMedium))
        {
            GetOpponentPicture();
        }
        
        // The opponent is found by matching user ids against either player slot; if neither
        // matches, level and frame keep the values from the previously bound game.
        if (_gameInfo.Player1 != null && _gameInfo.Player1.UserId == _gameInfo.OpponentUserId)
        {
            LoadOpponent(_gameInfo.Player1);
        }
        else if (_gameInfo.Player2 != null && _gameInfo.Player2.UserId == _gameInfo.OpponentUserId)
        {
            LoadOpponent(_gameInfo.Player2);
        }

        RaisePropertyChanged("IsPVPWagering", IsPVPWagering);
        RaiseAllPropertiesChanged();
    }

    private void HandlePvPWageringManagerPropertyChange(string propertyName)
    {
        if (propertyName == "WageringTiers")
        {
            RaisePvPWageringPropertiesChanged();
        }
    }

    private void RaisePvPWageringPropertiesChanged()
    {
        RaisePropertyChanged("GameCellStroke", GameCellStroke);
        RaisePropertyChanged("WageringTierColor", WageringTierColor);
    }
    
    public Sprite GameCellBackgroundImage {
        get {
            if (!IsPVPWagering)
            {
                return null;
            }
            return CommonServiceFactory.GetService<PvpWageringAssetsManager>().WageringBackground;
        }
    }

    public Color WageringTierColor
    {
        get
        {
            var wageringAssetsManager = CommonServiceFactory.GetService<PvpWageringAssetsManager>();
            // Games without a stake have no tier and fall back to white.
            if (!IsPVPWagering)
            {
                return Color.white;
            }
            // The tier key maps to a colour key; an empty key falls back to white instead of
            // looking up the colour database.
            string key = wageringAssetsManager.GetColorKey(_gameInfo.PvPWageringTier.TierKey);
            return !string.IsNullOrEmpty(key) ? ColorDatabase.Asset.GetEntry(key).colorValue : Color.white;
        }
    }

    public Sprite GameCellStroke {
        get {
            var wageringAssetsManager = CommonServiceFactory.GetService<PvpWageringAssetsManager>();
            if (!IsPVPWagering)
            {
                return null;
            }
            Sprite sprite = wageringAssetsManager.GetStroke(_gameInfo.PvPWageringTier.TierKey);
            return (sprite != null) ? sprite : null;
        }
    }

    public Sprite OpponentPicture
    {
        get 
        {
            return _opponentPicture;
        }
    }

    /// <summary>
    /// The default frame shows while the asynchronous frame load is pending or when no frame was
    /// loaded.
    /// </summary>
    public Sprite OpponentVanityFrame 
    {
        get {
            if (_opponentVanityFrame != null)
            {
                return _opponentVanityFrame;
            }
            var sprites = CommonServiceFactory.GetService<StaticImages>();
            return sprites.DefaultVanityFrameSprite;
        }
    }

    public Sprite LevelImage 
    {
        get 
        {
            var sprites = CommonServiceFactory.GetService<StaticImages>();
            return sprites.LevelBadgeImageSprite(_opponentLevel);
        }
    }

    public string OpponentName 
    {
        get
        {
            if (_gameInfo == null)
			{
				return null;
			}
            return LocalizationManager.SwapSearchingText(_gameInfo.OpponentName);
        }
    }

    public bool IsLoading 
    {
        get {
            return _isLoading;
        }
        set {
            _isLoading = value;
            RaisePropertyChanged("IsLoading", value);
        }
    }

    public bool IsPVPWagering {
        // True only when a game is bound and it carries a wagering tier.
        get { return _gameInfo != null && _gameInfo.PvPWageringTier != null; }
    }

    public string PVPWageringGameSummary {
        get {
            string summary = string.Empty;
            if (_gameInfo != null && IsPVPWagering)
            {
                // A declined game where the opponent is Player2 shows the collect-wager text;
                // every other wagering game shows the results text.
                if (_gameInfo.Status == GameStatus.Declined && _gameInfo.Player2.UserId == _gameInfo.OpponentUserId)
                    summary = LocalizationManager.GetString("PVPWageringCompletedGameDecline", "Invite declined, click to collect your wager!", "The results of the PvP wagering game for the completef game cell");
                else
                    summary = LocalizationManager.GetString("PVPWageringCompletedGameResults", "Game complete, see who won!", "The results of the PvP wagering game for the completef game cell");
            }
            return summary;
        }
    }

    private void LoadOpponent(PlayerInfoDto player)
    {
        if (player != null)
        {
            _opponentLevel = player.Level;
            // Cleared before the asynchronous load so the previous opponent's frame is not shown
            // in the meantime.
            _opponentVanityFrame = null;
            if (player.EquippedVanityItems != null)
            {
                string key = player.EquippedVanityItems.GetCommodityKeyForVanityFrame();
                VanityItemManager vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
                vanityItemManager.LoadVanityFrameSpriteFromCommodityKey(key, delegate(Sprite texture) {
                    _opponentVanityFrame = texture;
                    RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
                });
            }
        }
    }

    void GetOpponentPicture()
    {
        TextureManager textureManager = CommonServiceFactory.GetService<TextureManager>();
        // Called from SetData after the picture was already reset to the default, so in that path
        // this release is skipped.
        if (_opponentPicture != null && _opponentPicture != defaultProfilePicture)
        {
            textureManager.ReleaseTexture(_opponentPicture.texture);
        }
        // Coroutines cannot start on an inactive object; in that case no download happens and the
        // default picture remains.
        if (gameObject.activeInHierarchy)
        {
            // If the cell is rebound before the download finishes, the late texture is released
            // and dropped instead of showing the wrong opponent.
            GameInfoDto requestedGame = _gameInfo;
            StartCoroutine(textureManager.GetSprite(_gameInfo.OpponentPictureUrlMedium,true, delegate(Sprite texture) {
                if (requestedGame != _gameInfo)
                {
                    if (texture != null)
                    {
                        textureManager.ReleaseTexture(texture.texture);
                    }
                    return;
                }
                _opponentPicture = texture;
                RaisePropertyChanged("OpponentPicture", OpponentPicture);
            }));
        }
    }

    void DownloadAndTransitionToGame(string gameId)
    {
        GamesManager gamesManager = CommonServiceFactory.GetService<GamesManager>();
        gamesManager.DownloadGame(gameId, delegate(Error error, Dice.Client.Modules.Game.Game game) {
            // Cleared whatever the outcome, so OpenGame can be tried again.
            IsLoading = false;
            // A null game counts as a failure even when no error object was reported, and the user
            // sees an alert.
            if (error != null || game == null)
            {
                if (game == null)
                {
                    UnityEngine.Debug.LogWarning("Null received for GetGame even though there was no error reported");
                }

                AlertEvent alertEvent = new AlertEvent();
                alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null);
                alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null);
                DomainEvents.Raise(alertEvent);
            }

            else 
            {
                PVPGameBoardViewModel pVPGameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                if(pVPGameBoardView != null) 
                {
                    pVPGameBoardView.Game = game;
                    pVPGameBoardView.Show(false);
                }
            }
        });
    }

    public void OpenGame()
    {
        // Prevents a second download while one is already in flight.
        if (!IsLoading)
        {
            DownloadAndTransitionToGame(_gameInfo.GameId);
        }
    }

    public void Dismiss()
    {
        // Rewards are claimed before the cell transitions out.
        ClaimReward();
        TransitionOut(false);
    }

    void ClaimReward()
    {
        EventManager eventManager = CommonServiceFactory.GetService<EventManager>();
        eventManager.ClaimRewardsForGameId(_gameInfo.GameId);
    }

    /// <summary>
    /// Parses each unclaimed reward's metadata as a JSON string map and returns the id of the first
    /// reward whose gameId equals the bound game's id; rewards with empty metadata are skipped, and
    /// null is returned when none match.
    /// </summary>
    string GetRewardId()
    {
        EventManager eventManager = CommonServiceFactory.GetService<EventManager>();
        Dictionary<string, string> metadata = new Dictionary<string, string>();
        foreach(RewardInboxEntryModel reward in eventManager.UnclaimedRewards)
        {
            if (!string.IsNullOrEmpty(reward.Metadata))
            {
                metadata = JsonConvert.DeserializeObject<Dictionary<string, string>>(reward.Metadata);
                string gameId = string.Empty;
                if (metadata.TryGetValue("gameId", out gameId) && gameId == _gameInfo.GameId)
                {
                    return reward.RewardId;
                }
            }
        }
        return null;
    }

    public int Level 
    {   
        get {
            return _opponentLevel;
        }
    }

    public Color BadgeTitleColor
    {
        get 
        {
            StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
            return staticImages.GetBadgeTitleColorForLevel(_opponentLevel);
        }
    }

    public bool ShowLevel 
    {
        get
        {
            // With no game the level is shown; with a game it is hidden for local and ranked
            // games.
            return _gameInfo == null ? true : !_gameInfo.IsLocalGame() && !IsRanked;
        }
    }

    public bool IsRanked 
    {
        get
        {
            return _gameInfo == null ? false : _gameInfo.IsRanked;
        }
    }
}
