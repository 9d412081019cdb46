/*
 * Drives the end-of-game screen for gifting games, where one player gives dice to the other.
 * OnGameOver drops tutorials, non-gifting games and games the device player resigned. It then
 * reads a locally stored set of seen game ids: a recipient seeing a game for the first time gets
 * the mystery dice sequence, and every other case goes through PreLoadScreen and LoadScreen.
 * Refresh sets the player's role, rebuilds the gift list from the game, starts loading die face
 * sprites and raises the change notifications that the bound properties need. The opponent picture
 * and frame mirror GiftDuplicateManager through an event hooked in Start.
 */
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Dice.Common;


public class RecurringChallengeGiftCompleteViewModel : PVPGameCompletedViewModel
{
    /// <summary>
    /// Start fills these three services from CommonServiceFactory, so they are null before Start
    /// runs.
    /// </summary>
    private PlayerInfoManager _playerInfoManager;
    private GiftDuplicateManager _giftDuplicateManager;
    private RecurringChallengeGiftCompleteManager _recurringChallengeGiftCompleteManager;

    /// <summary>
    /// Only the sprite callback in LoadDiceFaces sets this, so every die texture getter returns
    /// null until sprites arrive.
    /// </summary>
    protected DieSkinHolder _dieSkin;

    /// <summary>
    /// Refresh rebuilds this list. Entry 0 is the main gift used by GetMainGiftName, and GiftsLine
    /// lists the later entries.
    /// </summary>
    private readonly List<PrizeBoxContentDto> _gifts = new List<PrizeBoxContentDto>();

    public RecurringChallengeGiftCompleteViewModel() { }



    /// <summary>
    /// Points to the stored set of game ids for which the recipient has already seen the mystery
    /// dice sequence. OnGameOver reads and writes it through LocalStorage.
    /// </summary>
    public static string SeenGiftingGamesDataPath
    {
        get { return System.IO.Path.Combine(IOUtility.PersistentDataPath, "SeenGiftingGames-v1.dat"); }
    }

    /// <summary>
    /// Awake sets this to false and Refresh sets it again on each call, so it stays false until a
    /// game has been refreshed.
    /// </summary>
    public bool IsRecipientPlayer{ get; private set; }

    public Sprite OpponentVanityFrame{ get; private set; }

    public Sprite OpponentProfilePicture { get; private set; }

    protected void OnLoaded()
    {
        CommandHandlers.RegisterCommandHandlers(this);
        // Publishes this instance in Views so that other code can reach the gift screen.
        CommonServiceFactory.GetService<Views>().RChallengeGiftViewModel = this;
    }

    private void Awake()
    {
        TestSetRecipientPlayer();
    }

    protected override void Start()
    {
        base.Start();
        if (this._recurringChallengeGiftCompleteManager != null)
        {
            this._recurringChallengeGiftCompleteManager.RcGiftCompleteShowed = false;
        }
        _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
        _giftDuplicateManager = CommonServiceFactory.GetService<GiftDuplicateManager>();
        _recurringChallengeGiftCompleteManager = CommonServiceFactory.GetService<RecurringChallengeGiftCompleteManager>();
        
        // Forwards only the two opponent properties, copying each value from the manager before
        // raising it so bindings update when the manager gets its images later.
        _giftDuplicateManager.OnPropertyChanged += delegate(string propertyName)
        {
            if (propertyName == "OpponentProfilePicture")
            {
                OpponentProfilePicture = _giftDuplicateManager.OpponentProfilePicture;
                RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);
            }else if (propertyName == "OpponentVanityFrame")
            {
                OpponentVanityFrame = _giftDuplicateManager.OpponentVanityFrame;
                RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
            }
        };

        // Syncs once right away, because the manager may already hold images that no event will
        // announce again.
        OpponentProfilePicture = _giftDuplicateManager.OpponentProfilePicture;
        RaisePropertyChanged("OpponentProfilePicture", OpponentProfilePicture);

        OpponentVanityFrame = _giftDuplicateManager.OpponentVanityFrame;
        RaisePropertyChanged("OpponentVanityFrame", OpponentVanityFrame);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnEnable can run while a parent object is inactive, and then the refresh is skipped.
        // Refresh also returns at once while no game is stored.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Refresh();
    }

    private string GetOpponentName()
    {
        // Returns an empty string when no opponent is recorded, so the recipient subtitle then
        // formats {0} as blank.
        return _playerInfoManager.LastOpponentAdded != null
                   ? _playerInfoManager.LastOpponentAdded.DisplayName
                   : string.Empty;
    }

    public string Subtitle
    {
        get
        {
            // A recipient gets the thank-you text with the opponent's name in {0}, and a gifter
            // gets the bonus box text.
            return IsRecipientPlayer
                       ? string.Format(
                           LocalizationManager.GetString(
                               "WChGiftingcompleteForRecipientTitle",
                               "Don't forget to thank {0}\nfor your new Dice!",
                               "When recipient player receives gifted dice for finishing gifting game"),
                           this.GetOpponentName())
                       : LocalizationManager.GetString(
                           "RChallengeGiftingcompleteForGifterTitle",
                           "You've received a Bonus Box for your generosity!",
                           "When gifter player receives gift for finishing gifting game");
        }
    }

    /// <summary>
    /// Returns null when the list is empty, the first key is null, or no VanityDice item matches
    /// that key. The "{0} Dice" title then formats as " Dice".
    /// </summary>
    private string GetMainGiftName()
    {
        if (!_gifts.IsNullOrEmpty() && _gifts[0].CommodityKey != null)
        {
            var item = CommonServiceFactory.GetService<VanityItemManager>().GetVanityItem("VanityDice", _gifts[0].CommodityKey);
            if (item != null)
            {
                return item.CommodityName;
            }
        }
        return null;
    }
    public string GiftDetailsPrimaryPanelTitle
    {
        get { return string.Format(LocalizationManager.GetString("RChallengeGiftDetailsPrimaryPanelTitle", "{0} Dice", "Title for the main gift"), GetMainGiftName()); }
    }

    public bool ShowReceiveMegaBoxUI
    {
        get { return !IsRecipientPlayer; }
    }

    public bool ShowReceiveOnlyPrices
    {
        get
        {
            // For gifters, HasDice chooses between this flag and ShowReceiveDiceAndPrices.
            // ShowPlayerReceiveDiceUI covers the recipient with dice, so a recipient whose gifts
            // hold no dice gets none of the three flags.
            return ShowReceiveMegaBoxUI &&
                   !_gifts.IsNullOrEmpty() &&
                   !HasDice;
        }
    }

    public bool ShowReceiveDiceAndPrices
    {
        get
        {
            return ShowReceiveMegaBoxUI &&
            !_gifts.IsNullOrEmpty() &&
            HasDice;
        }
    }

    public bool ShowPlayerReceiveDiceUI
    {
        get
        {
            return IsRecipientPlayer &&
            !_gifts.IsNullOrEmpty() &&
            HasDice;
        }
    }

    public int Rarity
    {
        get
        {
            // Looks up the duplicate item's rarity in the dice commodity manifest. The result is 0
            // when the key is empty or the rarity is null, and Rarity1 to Rarity3 are then all
            // false.
            var rarity =
                !string.IsNullOrEmpty(_giftDuplicateManager.DuplicateItemCommodityKey)
                ? CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>()
                      .CommodityManifest.GetCommodity(_giftDuplicateManager.DuplicateItemCommodityKey).Rarity
                : 0;

            return rarity == null ? 0 : rarity.Value;
        }
    }

    private bool Rarity1
    {
        get { return Rarity == 1; }
    }

    private bool Rarity2
    {
        get { return Rarity == 2; }
    }

    private bool Rarity3
    {
        get { return Rarity == 3; }
    }

    private bool HasDice
    {
        get
        {
            // Case-insensitive substring test: for example "SkyBlue.VanityDice" lowers to
            // "skyblue.vanitydice", which contains "vanityd". A gift with a null key throws here.
            return _gifts.Any(item => item.CommodityKey.ToLower().Contains("vanityd"));
        }
    }

    private bool HasSeveralGifts
    {
        get
        {
            return _gifts.Count > 1;
        }
    }

    public Sprite GiftGeneralPicture
    {
        get
        {
            // With dice the picture is face 1 of the loaded skin, which is null until it loads.
            // Without dice it is a fixed prize image.
            if(HasDice)
            {
                return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(1);
            }
            
            return CommonServiceFactory.GetService<WeeklyChallengeStaticImages>().MilestonePrizeForfeitWithFrame;
        }
    }

    /// <summary>
    /// DiceTexture1 to DiceTexture6 read faces 1 to 6 of the held skin and give null while no skin
    /// is held.
    /// </summary>
    public Sprite DiceTexture1
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(1); }
    }

    public Sprite DiceTexture2
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(2); }
    }
    public Sprite DiceTexture3
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(3); }
    }
    public Sprite DiceTexture4
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(4); }
    }
    public Sprite DiceTexture5
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(5); }
    }
    public Sprite DiceTexture6
    {
        get { return _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(6); }
    }

    public void LoadDiceFaces()
    {
        // Takes the first dice gift, asks CommodityAssetManager for its skin sprites in a
        // coroutine on this component, and applies them in the callback.
        if (!HasDice)
        {
            return;
        }

        var vanityDie = _gifts.FirstOrDefault(x => x.CommodityKey.ToLower().Contains("vanityd"));
        var commodity = vanityDie.CommodityKey;
        // vanityDie cannot be null here, because HasDice has just found a matching entry.
        if (commodity != null)
            StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(commodity, false, textures =>
            {
                // Each load makes a new holder, so a previous skin is dropped even when this set
                // is rejected below.
                _dieSkin = new DieSkinHolder();
                var errorInTexture = false; 
                //We have 8px height textures inside every texture bundle as variable, 
                //we should not use that textures as skin textures
                foreach (var texture in textures)
                {
                    // A single 8x8 texture rejects the whole set, and none of the seven properties
                    // is raised.
                    if (texture.texture.height == 8 && texture.texture.width ==8)
                    {
                        Debug.LogError("Failed to load texture " + texture.texture.name + " so vanity dice won't be visible");
                        errorInTexture = true;
                        break;
                    }
                }

                if (!errorInTexture && _dieSkin != null)
                {
                    _dieSkin.SetSkin(textures);
                    // The texture properties and GiftGeneralPicture are raised only after SetSkin,
                    // so bindings read the new sprites.
                    RaisePropertyChanged("DiceTexture1", DiceTexture1);
                    RaisePropertyChanged("DiceTexture2", DiceTexture2);
                    RaisePropertyChanged("DiceTexture3", DiceTexture3);
                    RaisePropertyChanged("DiceTexture4", DiceTexture4);
                    RaisePropertyChanged("DiceTexture5", DiceTexture5);
                    RaisePropertyChanged("DiceTexture6", DiceTexture6);
                    RaisePropertyChanged("GiftGeneralPicture", GiftGeneralPicture);
                }
            }));
    }

    private void TestSetGifts()
    {
        // Fills a fixed sample list: one die for a recipient, and for a gifter a die plus XP and
        // BonusRolls, which gives GiftsLine two entries.
        _gifts.Clear();

        if (IsRecipientPlayer)
        {
            _gifts.Add(new PrizeBoxContentDto
            {
                CommodityKey = "SkyBlue.VanityDice",
                Quantity = 1
            });
        }
        else
        {
            _gifts.Add(new PrizeBoxContentDto
            {
                CommodityKey = "SkyBlue.VanityDice",
                Quantity = 1
            });
            _gifts.Add(new PrizeBoxContentDto
            {
                CommodityKey = "XP",
                Quantity = 1
            });
            _gifts.Add(new PrizeBoxContentDto
            {
                CommodityKey = "BonusRolls",
                Quantity = 1
            });
        }
    }

    private Sprite TestGetSpriteMegabox()
    {
        return CommonServiceFactory.GetService<StaticImages>().DailyAwardCellIconSprite;
    }

    private void TestSetRecipientPlayer()
    {
        // Sets the role to gifter.
        IsRecipientPlayer = false;
    }
    public override void Rematch()
    {
        base.Rematch();        
        // Marks a rematch on the manager after the base rematch has run.
        if (_recurringChallengeGiftCompleteManager != null)
        {
            _recurringChallengeGiftCompleteManager.RcGiftCompleteRematch = true;
        }
    }

    public void OnGameOver(Dice.Client.Modules.Game.Game game, DicePvPStatisticsDocument pvpStatsData)
    {
        // The game and stats are stored before the early returns, so LoadScreen and Refresh can
        // use them later.
        _game = game;
        _pvpStatsData = pvpStatsData;

        if (NewUserExperienceManager.IsTutorial)
        {
            return;
        }

        if (_game != null && !_game.IsGiftingGame)
        {
            return;
        }
        // Stops only when the device player is the one who resigned. If the opponent resigned, the
        // method goes on.
        if (_game.Status == GameStatus.Resigned && (_game.ResigningPlayerId == _game.DevicePlayer.UserId && _game.ResigningPlayerId != null))
        {
            return;
        }
        CommonServiceFactory.GetService<ScratchersManager>().UpdateScratchers();

        var userService = CommonServiceFactory.GetService<UserService>();

        // Here the recipient is Player2, while Refresh counts anyone who is not Player1 as the
        // recipient.
        var isRecipientPlayer = _game.Player2.UserId == userService.User.Id;
        // The load is asynchronous, so the screen is chosen in the callback after this method
        // returns. A missing file gives null, which becomes an empty set.
        LocalStorage.GetObjectAsync<HashSet<string>>(SeenGiftingGamesDataPath, seenGames =>
        {
            if (seenGames == null)
                seenGames = new HashSet<string>();
            // A gifting game that was offered but never accepted shows no screen at all.
            bool isOfferedGiftingGameNotAccepted = _game.IsGiftingGame && !_game.IsGameAccepted;
            bool isGameSeen = seenGames.Contains(_game.GameId);
            if (!isOfferedGiftingGameNotAccepted)
            {
                // On the recipient's first view the mystery sequence plays and the game id is
                // saved, so a later game over for the same game goes to PreLoadScreen. Gifters and
                // repeat views go there directly.
                if (isRecipientPlayer && !isGameSeen)
                {
                    CommonServiceFactory.GetService<Views>().RecurringChallengeMisteryDiceSequenceViewModel.Show();
                    seenGames.Add(_game.GameId);
                    LocalStorage.SaveObjectAsync(SeenGiftingGamesDataPath, seenGames);
                }
                else
                {
                    this.PreLoadScreen();
                }
            }
        });
    }

    public void PreLoadScreen()
    {
        // Activating the object runs OnEnable, which refreshes the role and gifts if the object is
        // active in the hierarchy.
        this.gameObject.SetActive(true);
        if (this._recurringChallengeGiftCompleteManager != null)
        {
            this._recurringChallengeGiftCompleteManager.RcGiftCompleteShowing = true;

            DuplicateDiceGiftEvent duplicateDiceGiftEvent = new DuplicateDiceGiftEvent();
            // The event gets -1 for a recipient and +1 for a gifter, based on the role from the
            // latest Refresh, together with the manager's duplicate die key.
            duplicateDiceGiftEvent.Quantity = IsRecipientPlayer ? -1 : 1;
            duplicateDiceGiftEvent.DuplicateDiceItem = this._giftDuplicateManager.DuplicateItemCommodityKey;
            DomainEvents.Raise<DuplicateDiceGiftEvent>(duplicateDiceGiftEvent);
        }

        LoadScreen();
    }

    public void LoadScreen()
    {
        // For ranked games the refresh, rewards, stats fetch and viewed-game call are all skipped,
        // and only the final notification runs.
        if (!_game.IsRanked)
        {
            Refresh();
            Transition(null, false);
            ApplyRewards();
            var playerIds = new long[]
            {
                _game.DevicePlayer.UserId,
                _game.OpponentPlayer.UserId,
            };
            // Requests stats for both players. The response replaces _pvpStatsData and raises the
            // four champion properties that read it.
            CommonServiceFactory.GetService<StatsManager>().FetchPvPStats(playerIds, true, pvpStatsGetResponse =>
            {
                _pvpStatsData = pvpStatsGetResponse;
                RaisePropertyChanged("PlayerDefendingChamp", PlayerDefendingChamp);
                RaisePropertyChanged("OpponentDefendingChamp", OpponentDefendingChamp);
                RaisePropertyChanged("DefendingChampTexture", DefendingChampTexture);
                RaisePropertyChanged("PlayerDefendingChampStreak", PlayerDefendingChampStreak);
            });
            CommonServiceFactory.GetService<GamesManager>().ViewedGameEnd(_game.GameId);
        }
        RaisePropertyChanged(null);
    }

    private void Refresh()
    {
        var userService = CommonServiceFactory.GetService<UserService>();
        if(_game == null)
        {
            return;
        }

        // The Player1 user counts as the gifter and every other user as the recipient.
        if (_game.Player1.UserId == userService.User.Id)
        {
            IsRecipientPlayer = false;
        }
        else
        {
            IsRecipientPlayer = true;
        }

        _gifts.Clear();
        // Gifts come from the other player's slot: a recipient reads Player1Gift and a gifter
        // reads Player2Gift. A direct commodity key becomes entry 0 with quantity 1, and prize box
        // contents follow it. A die key plus a box holding XP and BonusRolls gives three entries.
        var giftReward = IsRecipientPlayer ? _game.Player1Gift : _game.Player2Gift;
        if (!string.IsNullOrEmpty(giftReward.CommodityKey))
        {
            _gifts.Add(new PrizeBoxContentDto
            {
                CommodityKey = giftReward.CommodityKey,
                Quantity = 1
            });
        }
        if (giftReward.PrizeBox != null)
        {
            foreach (var item in (giftReward.PrizeBox.Contents))
            {
                _gifts.Add(item);
            }
        }

        // Runs after the list is rebuilt, because LoadDiceFaces finds the die in _gifts.
        LoadDiceFaces();

        RaisePropertyChanged("Subtitle", Subtitle);
        RaisePropertyChanged("IsRecipientPlayer", IsRecipientPlayer);
        RaisePropertyChanged("ShowReceiveMegaBoxUI", ShowReceiveMegaBoxUI);
        RaisePropertyChanged("ShowReceiveOnlyPrices", ShowReceiveOnlyPrices);
        RaisePropertyChanged("ShowReceiveDiceAndPrices", ShowReceiveDiceAndPrices);
        RaisePropertyChanged("ShowPlayerReceiveDiceUI", ShowPlayerReceiveDiceUI);
        RaisePropertyChanged("Rarity1", Rarity1);
        RaisePropertyChanged("Rarity2", Rarity2);
        RaisePropertyChanged("Rarity3", Rarity3);
    }

    public void Close()
    {
        // Marks the screen as shown and no longer showing before the transition out. Start resets
        // the shown flag.
        if (this._recurringChallengeGiftCompleteManager != null)
        {
            this._recurringChallengeGiftCompleteManager.RcGiftCompleteShowed = true;
        }
        if (this._recurringChallengeGiftCompleteManager != null)
        {
            this._recurringChallengeGiftCompleteManager.RcGiftCompleteShowing = false;
        }
        TransitionOut(false);
    }

    public string GiftsLine
    {
        get
        {
            // With fewer than two gifts there is no line at all, because entry 0 is shown as the
            // main gift instead.
            if (_gifts.IsNullOrEmpty() || _gifts.Count <= 1)
            {
                return null;
            }
            
            var additionalGifts = string.Empty;
            for (var i = 1; i < _gifts.Count; i++)
            {                
                // Dice and frame keys add only their sprite, and other gifts add the formatted
                // quantity before the sprite, all joined with " + ". The "VanityFrames" test is
                // case-sensitive, while the dice test is not. For gifts die, XP and BonusRolls the
                // line is the XP amount and sprite, " + ", then the rolls amount and sprite.
                if (_gifts[i].CommodityKey.ToLower().Contains("vanityd") || _gifts[i].CommodityKey.Contains("VanityFrames"))
                {
                    additionalGifts += CommodityStringHelper.GetSprite(_gifts[i].CommodityKey);
                }
                else
                {
                    additionalGifts += _gifts[i].Quantity.ThousandsFormattedString() +
                                       CommodityStringHelper.GetSprite(_gifts[i].CommodityKey);
                }
                if (i != _gifts.Count - 1)
                {
                    additionalGifts += " + ";
                }                
            }

            return additionalGifts;
        }
    }

    public string RarityLine
    {
        get
        {
            var localizedRarity = string.Empty;
            // Returns only the localized "Rarity" label, without any rarity value.
            localizedRarity = LocalizationManager.GetString("RChallengeRarity", "Rarity", "Vanity item rarity");
            return localizedRarity;
        }
    }
}
