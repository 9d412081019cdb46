/*
 * Backs one main-menu cell for a tower event led by dice masters. SetData takes a TowerInfoModel
 * and picks the tier and master to show. When the cell and the tower are both active, it also
 * starts a game download. DownloadImages then fetches the menu and text settings and loads sprites
 * asynchronously; each callback stores its sprite and raises a change for the property bound to
 * it. A domain event handler registered in Start reruns SetData when an updated model for the same
 * tower arrives. A once-a-second coroutine started in OnEnable raises GameInfo only when its text
 * changes, and an avatar download requested while the object is inactive waits for OnEnable
 * through a stale flag.
 */
using Dice.Client;
using Dice.Client.DiceMasters;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.Modules.Localization;
using RentaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DMSCellViewModel : ViewModel
{
    /// <summary>
    /// Tint applied to each reward icon that MasterPrizes builds.
    /// </summary>
    private static readonly Color commodityColor = new Color(0.011764706f, 0.34901962f, 0.5764706f, 1f);
    private TowerInfoModel _tower;
    private TowerMainMenuSettings _menuSettings;
    private TowerSkinTextSettings _textSettings;
    private string _dmsName;
    private int _tierIndex;
    private int _diceMasterIndex;
    private Sprite _DMSButtonTexture;
    private Sprite _DMSButtonHighlightTexture;
    private Sprite _DMSBackgroundTexture;
    private Sprite _DMSBackgroundHighlightTexture;
    private Sprite _DMS2BackgroundTexture;
    private Sprite _DMS2BackgroundHighlightTexture;
    private Sprite _DMS2BackgroundTitleTexture;
    private Sprite _DMS2CellBackgroundTexture;
    /// <summary>
    /// Set when DownloadImages finds an avatar path while the object is inactive. OnEnable then
    /// downloads the avatar and clears the flag, because the download runs as a coroutine, which
    /// needs an active object.
    /// </summary>
    private bool _isMasterAvatarStale;
    private IDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>> _towerReceivedHandler;
    /// <summary>
    /// Last GameInfo text raised by UpdateTimedValues; it starts null.
    /// </summary>
    private string _previousGameInfo;
    private Dictionary<string, string> _skinImagePaths;
    private Dictionary<string, string> _skinText;
    /// <summary>
    /// Created with the field and never reassigned here, so it is not null in this class.
    /// DownloadImages sets its MasterChallenge and DownloadMasterAvatar sets its MasterAvatar.
    /// </summary>
    private TowerMasterImages _masterSettings = new TowerMasterImages();
    /// <summary>
    /// Starts at int.MinValue so the first DownloadGame passes the frame check. A second request in
    /// the same frame is skipped: for example, two SetData calls in frame 120 send one download.
    /// </summary>
    private int _previousDownloadGameRequestFrame = -2147483648;

    public string CurrentDMSName
    {
        get
        {
            return this._dmsName;
        }
    }

    public Sprite DMSAvatar
    {
        get
        {
            return this._masterSettings.MasterAvatar;
        }
    }

    public Sprite DMSButton
    {
        get
        {
            return this._DMSButtonTexture;
        }
    }

    public Sprite DMSButtonHighlight
    {
        get
        {
            return this._DMSButtonHighlightTexture;
        }
    }

    public Sprite DMSMainMenuBackground
    {
        get
        {
            return this._DMSBackgroundTexture;
        }
    }

    public Sprite DMSMainMenuBackgroundHighlight
    {
        get
        {
            return this._DMSBackgroundHighlightTexture;
        }
    }

    public string CurrentDMSTierText
    {
        get
        {
            // The second number counts down within the tier. With 5 challenges and
            // MasterChallengeIndex 1, it shows 4. This reads the tier and master indexes as
            // SetData adjusted them.
            if (this._tower != null)
                return string.Format(LocalizationManager.GetString("MasterLevel", "{0} -{1}", "Used to display Dice Master level text where 0 is the tier level and 1 is the master index"), this._tower.Tower.Tiers[this._tierIndex].Name, this._tower.Tower.Tiers[this._tierIndex].MasterChallenges.Length - this._diceMasterIndex);
            return string.Empty;
        }
    }

    public Color MainMenuTitleColor
    {
        get
        {
            // The colour getters fall back to gray until DownloadImages has fetched the menu
            // settings.
            if (this._menuSettings != null)
                return this._menuSettings.MainMenuTitleColor;
            return Color.gray;
        }
    }

    public Color MainMenuSubtitleColor
    {
        get
        {
            if (this._menuSettings != null)
                return this._menuSettings.MainMenuSubtitleColor;
            return Color.gray;
        }
    }

    public Color DMSProfileStroke
    {
        get
        {
            return this._masterSettings.MasterStrokeColor;
        }
    }

    public Color MainMenuBackgroundColor
    {
        get
        {
            if (this._menuSettings != null)
                return this._menuSettings.MainMenuBackgroundColor;
            return Color.gray;
        }
    }

    public Color MainMenuBackgroundHighlightColor
    {
        get
        {
            if (this._menuSettings != null)
                return this._menuSettings.MainMenuBackgroundHighlightColor;
            return Color.gray;
        }
    }

    public string LockedMasterName
    {
        get
        {
            // The text getters return an empty string until the skin text settings have been
            // fetched.
            if (this._textSettings != null)
                return this._textSettings.LockedMasterName;
            return string.Empty;
        }
    }

    public string MainMenuTitleFontPath
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.MainMenuTitleFontPath;
            return string.Empty;
        }
    }

    public string MainMenuTitleFontName
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.MainMenuTitleFontName;
            return string.Empty;
        }
    }

    public string MainMenuSubtitleText
    {
        get
        {
            // An empty subtitle in the settings also falls back to the localized default.
            if (this._textSettings != null && !string.IsNullOrEmpty(this._textSettings.MainMenuSubtitleText))
                return this._textSettings.MainMenuSubtitleText;
            return LocalizationManager.GetString("DMMainMenuSubtitle", "Play Now!", "Shown on main menu DMS cell if no text settings were retrieved from the tower.");
        }
    }

    public string FtueAdvertisementTopText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtueAdvertisementTopText;
            return string.Empty;
        }
    }

    public string FtueAdvertisementTitleText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtueAdvertisementTitleText;
            return string.Empty;
        }
    }

    public string FtueAdvertisementBottomText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtueAdvertisementBottomText;
            return string.Empty;
        }
    }

    public string FtuePage1TitleText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage1TitleText;
            return string.Empty;
        }
    }

    public string FtuePage1BodyText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage1BodyText;
            return string.Empty;
        }
    }

    public string FtuePage2TitleText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage2TitleText;
            return string.Empty;
        }
    }

    public string FtuePage2BodyText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage2BodyText;
            return string.Empty;
        }
    }

    public string FtuePage3TitleText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage3TitleText;
            return string.Empty;
        }
    }

    public string FtuePage3BodyText
    {
        get
        {
            if (this._textSettings != null)
                return this._textSettings.FtuePage3BodyText;
            return string.Empty;
        }
    }

    /// <summary>
    /// If there is no tower status, return MainMenuSubtitleText, which is "Play Now!" by default,
    /// but can be overridden by tower settings.
    /// If the challenge has expired, return the expired text.
    /// If the start time still lies ahead, return the text "Starts at x", where x is the start time
    /// formatted into a local time string.
    /// If there is an end time, return the time remaining as text; otherwise return MainMenuSubtitleText.
    /// </summary>
    public string GameInfo
    {
        get
        {
            if (this._tower == null || this._tower.Status == null)
                return this.MainMenuSubtitleText;
            // An Expired status is checked before any time, so it wins even when the start or end
            // times would give other text.
            if (this._tower.Status.MasterChallengeStatus == MasterChallengeStatus.Expired)
                return LocalizationManager.GetString("DMSChallengeExpired", null, null);
            if (this._tower.Status.EntryStartTime.HasValue)
            {
                DateTime? entryStartTime = this._tower.Status.EntryStartTime;
                DateTime approximateServerTime = NetworkService.ApproximateServerTime;
                // True only when a start time exists and lies after the approximate server time. A
                // start time in the past falls through to the end-time check.
                if ((entryStartTime.HasValue ? (entryStartTime.GetValueOrDefault() > approximateServerTime ? 1 : 0) : 0) != 0)
                    return string.Format(LocalizationManager.GetString("DMSStartsAt", null, null), this._tower.Status.EntryStartTime.Value.ToLocalTime().ToString("t"));
            }
            if (this._tower.Status.EntryEndTime.HasValue)
            {
                // An end time that has passed shows the expired text even when the status has not
                // yet changed to Expired.
                if (NetworkService.ApproximateServerTime > this._tower.Status.EntryEndTime.Value)
                    return LocalizationManager.GetString("DMSChallengeExpired", null, null);
                // Example: an end of 18:00 and a server time of 16:30 give a span of 1h30m, which
                // is passed to FriendlyText.
                TimeSpan timeSpan = this._tower.Status.EntryEndTime.Value - NetworkService.ApproximateServerTime;
                return string.Format(LocalizationManager.GetString("DMSChallengeEndsIn", null, null), timeSpan.FriendlyText());
            }
            return this.MainMenuSubtitleText;
        }
    }

    public Color[] ProfileBackgroundGradient
    {
        get
        {
            if (this._masterSettings == null)
                return null;
            // The top colour comes first and the bottom colour second.
            return new Color[2]
            {
        this._masterSettings.MasterTopColor,
        this._masterSettings.MasterBottomColor
            };
        }
    }

    public bool PlayableDMSGame
    {
        get
        {
            if (this._tower != null)
                return this._tower.IsActive();
            return false;
        }
    }

    public bool IsDefaultTower
    {
        get
        {
            // Reads _tower without a check, so it is for use after SetData.
            TowerModel tower = this._tower.Tower;
            // No start date means default. With a start date, the tower is default only when there
            // is no end date, so setting both dates gives false.
            if (tower.StartDate.HasValue)
                return !tower.EndDate.HasValue;
            return true;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Registered once in Start and removed in OnDestroy. The handler ignores events until
        // SetData has set _tower, and it ignores models for other tower Ids. A match reruns
        // SetData with the new model, which picks the master again and reloads images.
        this._towerReceivedHandler = DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>>(evt =>
       {
           if (this._tower == null || evt.Entity.Tower.Id != this._tower.Tower.Id)
               return;
           this.SetData(evt.Entity);
           this.RaisePropertyChanged(null, null);
       });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Completes an avatar download that DownloadImages deferred while the object was inactive.
        if (this._isMasterAvatarStale)
        {
            this.DownloadMasterAvatar();
            this._isMasterAvatarStale = false;
        }
        // Unity stops coroutines when the object is deactivated, so the timer is started again on
        // each enable.
        this.StartCoroutine(this.UpdateTimedValues());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DomainEvents.UnregisterDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>>(this._towerReceivedHandler);
    }

    private IEnumerator UpdateTimedValues()
    {
        while (true)
        {
            // Checked once a second. Listeners hear only real text changes, such as the countdown
            // from FriendlyText moving on.
            yield return new WaitForSeconds(1f);
            string newGameInfo = this.GameInfo;
            if (newGameInfo != this._previousGameInfo)
            {
                this.RaisePropertyChanged("GameInfo", newGameInfo);
                this._previousGameInfo = newGameInfo;
            }
        }
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        // The cast throws InvalidCastException for data of any other type.
        this._tower = (TowerInfoModel)data;
        // SetData requires Status to be non-null, although GameInfo and OpenTower allow a null
        // Status.
        // When every master in the current tier is beaten, the displayed master moves to the first
        // one of the next tier (the last one on the highest tier).
        this._tower.GetNextMasterIndexes(out this._tierIndex, out this._diceMasterIndex);
        // Only an active cell for an active tower requests the game. OnEnable does not request it
        // later for a cell that was inactive here.
        if (this.gameObject.activeInHierarchy && this._tower.IsActive())
            this.StartCoroutine(this.DownloadGame());
        // The name is read with the indexes GetNextMasterIndexes just set, so it matches the tier
        // text and the prizes.
        this._dmsName = this._tower.Tower.Tiers[this._tierIndex].MasterChallenges[this._diceMasterIndex].Master.Name;
        this.RaisePropertyChanged(null, null);
        // Reloads the settings and sprites for the newly chosen master.
        this.DownloadImages();
    }

    private IEnumerator DownloadGame()
    {
        // Skips when there is no tower model or when a request was already made in this frame.
        if (this._tower.Tower != null && Time.frameCount > this._previousDownloadGameRequestFrame)
        {
            this._previousDownloadGameRequestFrame = Time.frameCount;
            // On an error or a null game the callback raises a localized alert; on success it
            // refreshes GameInfo.
            CommonServiceFactory.GetService<Dice.Client.Modules.Game.TowersManager>().DownloadTowerGame(this._tower, (error, game) =>
           {
               if (error != null || game == null)
               {
                   Dice.Client.Modules.UI.AlertEvent alertEvent = new Dice.Client.Modules.UI.AlertEvent();
                   alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle", null, null);
                   alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage", null, null);
                   DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alertEvent);
               }
               else
                   this.RaisePropertyChanged("GameInfo", this.GameInfo);
           });
        }
        // The request is made before the first yield, which StartCoroutine runs at once; the
        // coroutine ends on the next frame.
        yield return null;
    }

    private void DownloadImages()
    {
        // The master images are tied to the shown master before any colour or avatar is read.
        this._masterSettings.MasterChallenge = this._tower.Tower.Tiers[this._tierIndex].MasterChallenges[this._diceMasterIndex];
        this._textSettings = TowerSkinTextSettings.Get(this._tower);
        this._menuSettings = TowerMainMenuSettings.Get(this._tower);
        // The colours are raised at once because they are already in the settings, while the
        // sprites arrive later through callbacks.
        this.RaisePropertyChanged("MainMenuTitleColor", this._menuSettings.MainMenuTitleColor);
        this.RaisePropertyChanged("MainMenuSubtitleColor", this._menuSettings.MainMenuSubtitleColor);
        this.RaisePropertyChanged("MainMenuBackgroundColor", this._menuSettings.MainMenuBackgroundColor);
        this.RaisePropertyChanged("MainMenuBackgroundHighlightColor", this._menuSettings.MainMenuBackgroundHighlightColor);
        this.RaisePropertyChanged("DMS2Overlay", this.DMS2Overlay);
        // Each texture callback ignores a null texture, which leaves the earlier sprite in place;
        // otherwise it stores the sprite and raises the property bound to it.
        this._menuSettings.GetDmsBackgroundTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMSBackgroundTexture = tex;
           this.RaisePropertyChanged("DMSMainMenuBackground", this.DMSMainMenuBackground);
       });
        this._menuSettings.GetDmsButtonHighlightTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMSButtonHighlightTexture = tex;
           this.RaisePropertyChanged("DMSButtonHighlight", this.DMSButtonHighlight);
       });
        this._menuSettings.GetDmsButtonTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMSButtonTexture = tex;
           this.RaisePropertyChanged("DMSButton", this.DMSButton);
       });
        this._menuSettings.GetDmsBackgroundHighlightTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMSBackgroundHighlightTexture = tex;
           this.RaisePropertyChanged("DMSMainMenuBackgroundHighlight", this.DMSMainMenuBackgroundHighlight);
       });
        // No avatar request is made when the large avatar path is null. On an inactive object the
        // request waits for OnEnable through _isMasterAvatarStale.
        if (this._tower.Tower.Tiers[this._tierIndex].MasterChallenges[this._diceMasterIndex].Master.AvatarPathLarge != null)
        {
            if (this.gameObject.activeInHierarchy)
                this.DownloadMasterAvatar();
            else
                this._isMasterAvatarStale = true;
        }
        this._menuSettings.GetDmsLobbyBackgroundImagePathTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMS2BackgroundTexture = tex;
           // DMS2ElementsAvailable depends only on this lobby background sprite, although the
           // title callback raises it too.
           this.RaisePropertyChanged("DMS2Overlay", this.DMS2Overlay);
           this.RaisePropertyChanged("DMS2ElementsAvailable", this.DMS2ElementsAvailable);
       });
        this._menuSettings.GetDmsLobbyBackgroundImageHighlightPath(tex =>
       {
           if (!(tex != null))
               return;
           this._DMS2BackgroundHighlightTexture = tex;
           this.RaisePropertyChanged("DMS2OverlayHighlighted", this.DMS2OverlayHighlighted);
       });
        // Requests the same background texture as the first callback and stores it a second time,
        // as the cell background.
        this._menuSettings.GetDmsBackgroundTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMS2CellBackgroundTexture = tex;
           this.RaisePropertyChanged("CellBackground", this.CellBackground);
       });
        this._menuSettings.GetDmsLobbyTitleImagePathTexture(tex =>
       {
           if (!(tex != null))
               return;
           this._DMS2BackgroundTitleTexture = tex;
           this.RaisePropertyChanged("DMS2OverlayTitle", this.DMS2OverlayTitle);
           this.RaisePropertyChanged("DMS2ElementsAvailable", this.DMS2ElementsAvailable);
       });
    }

    private void DownloadMasterAvatar()
    {
        // The indexes are read when this runs, so a deferred download fetches the master chosen by
        // the latest SetData.
        this.StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(this._tower.Tower.Tiers[this._tierIndex].MasterChallenges[this._diceMasterIndex].Master.AvatarPathLarge, texture =>
       {
           if (!(texture != null))
               return;
           this._masterSettings.MasterAvatar = texture;
           this.RaisePropertyChanged("DMSAvatar", texture);
       }));
    }

    public string MasterPrizes
    {
        get
        {
            if (this._tower == null || this._tower.Tower == null)
                return null;
            // Like the displayed name, this uses the indexes after the tier rollover from
            // SetData.
            MasterChallengeModel challenge = this._tower.Tower.Tiers[this._tierIndex].MasterChallenges[this._diceMasterIndex];
            // A missing challenge or an empty reward list shows the localized PlayNow text instead
            // of prizes.
            if (challenge == null || challenge.Rewards.Length == 0)
                return LocalizationManager.GetString("PlayNow", null, null);
            string[] quantities = new string[challenge.Rewards.Length];
            string[] symbols = new string[challenge.Rewards.Length];
            // Each reward gives a formatted quantity and an icon tinted with commodityColor, kept
            // at matching positions in the two arrays.
            for (int index = 0; index < challenge.Rewards.Length; ++index)
            {
                quantities[index] = challenge.Rewards[index].Quantity.ThousandsFormattedString();
                symbols[index] = challenge.Rewards[index].CommodityKey.GetColoredSprite(DMSCellViewModel.commodityColor, new int?());
            }
            // One reward uses the single-prize format. Two or more rewards use the two-prize
            // format with the first two only.
            if (quantities.Length == 1)
                return string.Format(LocalizationManager.GetString("EvemtMasterSinglePrize", "Win: {0}{1}", "Used for tier prize line with only one prize"), quantities[0], symbols[0]);
            return string.Format(LocalizationManager.GetString("EventMasterTwoPrizes", "Win: {0}{1} + {2}{3}", "Used for tier prize line with two prizes"), quantities[0], symbols[0], quantities[1], symbols[1]);
        }
    }

    public bool DMS2ElementsAvailable
    {
        get
        {
            // True once the lobby background sprite has loaded.
            return this._DMS2BackgroundTexture != null;
        }
    }

    public Sprite DMS2Overlay
    {
        get
        {
            return this._DMS2BackgroundTexture;
        }
    }

    public Sprite DMS2OverlayHighlighted
    {
        get
        {
            return this._DMS2BackgroundHighlightTexture;
        }
    }

    public Sprite CellBackground
    {
        get
        {
            return this._DMS2CellBackgroundTexture;
        }
    }

    public Sprite DMS2OverlayTitle
    {
        get
        {
            return this._DMS2BackgroundTitleTexture;
        }
    }

    public string DMS2OverlayTitleSubtext
    {
        get
        {
            // Reads _menuSettings directly, so it is for use after DownloadImages has run.
            return this._menuSettings.DmsLobbySubtitleText;
        }
    }

    public Color DMS2OverlayTitleSubtextColor
    {
        get
        {
            return this._menuSettings.DmsLobbySubtitleTextColor;
        }
    }

    public string PrizeText
    {
        get
        {
            string str = null;
            // Rewards come from GetCurrentMaster, not from the indexes chosen in SetData. The
            // reward text is coloured with MainMenuSubtitleColor, which is gray before the
            // settings load. The result is null when there is no tower.
            if (this._tower != null)
                str = CommodityStringHelper.ColorString(this._tower.GetCurrentMaster().Rewards.NullSafeEnumerable<RewardModel>().GetRewardString(new Color?(), new int?()), this.MainMenuSubtitleColor);
            return str;
        }
    }

    public void OpenTower()
    {
        // Without a tower or a status nothing happens, not even the OpenTower trigger.
        if (this._tower == null || this._tower.Status == null)
            return;
        this.RaiseTrigger("OpenTower", null);
        DMSTowerViewModel dmsTowerViewModel = CommonServiceFactory.GetService<Views>().DMSTowerView;
        // The shared tower view gets this model before it is pushed onto the root view stack.
        dmsTowerViewModel.Tower = this._tower;
        CommonServiceFactory.GetService<RootViewStack>().Push(dmsTowerViewModel, false, true);
    }
}
