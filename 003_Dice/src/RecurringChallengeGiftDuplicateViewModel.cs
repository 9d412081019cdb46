/*
 * Drives the gifting-game dialog shown when a recurring-challenge gift turns out to be a duplicate
 * die skin. It pulls the gift, player and chosen buddy from GiftDuplicateManager and
 * SelectBuddiesChallengeManager, and turns their state into bindable properties through
 * RaisePropertyChanged. Awake fetches both managers and subscribes to their change events.
 * OnEnable then refreshes the dice faces, rarity and pictures each time the view transitions in.
 * The static Show finds the instance that OnLoaded registered in Views and pushes it on the root
 * stack. The buddy list loads at most once per visit, guarded by _buddiesLoadedWhileVMActive,
 * which Show, Transition, TransitionOut and CloseDialog all clear.
 */
using System;
using System.Collections.Generic;
using Dice.Client.Modules;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class RecurringChallengeGiftDuplicateViewModel : ViewModel 
{
    private GiftDuplicateManager _giftDuplicateManager;
    private SelectBuddiesChallengeManager _selectBudiesManager;
    
    /// <summary>
    /// Set by CallSelectFriend after the first buddy-list load so that repeat visits to the picker
    /// reuse the loaded data.
    /// </summary>
    private bool _buddiesLoadedWhileVMActive;
    
    /// <summary>
    /// One flag per rarity star. SetRarity fills them up to the gift's StoreRarity.
    /// </summary>
    private bool _rarityIcon1;
    private bool _rarityIcon2;
    private bool _rarityIcon3;
    private bool _rarityIcon4;
    
    protected DieSkinHolder _dieSkin;

    public RecurringChallengeGiftDuplicateViewModel() : base()
    {
    }

    public string GiftPanelTitle
    {
        get { return LocalizationManager.GetString("RChallengeGiftDuplicateTitle", "GIFTING GAME", "When player reach the weekly goal and gift is a duplicate"); }
    }
    
    public string GiftPanelSubTitle
    {
        // If GetDuplicateItemName finds no vanity item, an empty name is formatted into the
        // template.
        get { return string.Format(LocalizationManager.GetString("RChallengeGiftDuplicateGiftPanelSubTitle", "{0} DICE", "SubTitle for the main gift"), GetDuplicateItemName().ToUpper()); }
    }
    
    /// <summary>
    /// Looks up the duplicate gift in the commodity manifest and lights one icon per rarity level.
    /// For example, rarity 3 sets icons 1 to 3 and clears icon 4. When the rarity is null or 0 or
    /// less, the flags keep their previous values and no change is raised.
    /// </summary>
    public void SetRarity()
    {
        var gift =CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(_giftDuplicateManager.DuplicateItemCommodityKey);
        int? commodityRarity = gift.StoreRarity;
        if (commodityRarity.HasValue && commodityRarity.Value > 0)
        {
            _rarityIcon1 = commodityRarity.HasValue && commodityRarity.Value >= 1;
            _rarityIcon2 = commodityRarity.HasValue && commodityRarity.Value >= 2;
            _rarityIcon3 = commodityRarity.HasValue && commodityRarity.Value >= 3;
            _rarityIcon4 = commodityRarity.HasValue && commodityRarity.Value >= 4;
            
            RaisePropertyChanged("RarityIcon1", RarityIcon1);
            RaisePropertyChanged("RarityIcon2", RarityIcon2);
            RaisePropertyChanged("RarityIcon3", RarityIcon3);
            RaisePropertyChanged("RarityIcon4", RarityIcon4);
        }
    }

    public bool RarityIcon1 => _rarityIcon1;
    public bool RarityIcon2 => _rarityIcon2;
    public bool RarityIcon3 => _rarityIcon3;
    public bool RarityIcon4 => _rarityIcon4;


    private bool IsGiftGameStarted {
        get
        {
            return false;
        }
    }

    private string GetDuplicateItemName()
    {
        // A null key or an unknown vanity item both give an empty name.
        if (_giftDuplicateManager.DuplicateItemCommodityKey != null )
        {
            var vItem = CommonServiceFactory.GetService<VanityItemManager>().GetVanityItem(VanityItem.VanityItemType.VanityDice.ToString(), _giftDuplicateManager.DuplicateItemCommodityKey);
            if ( vItem != null )
            {
                return vItem.CommodityName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A null key is turned into an empty string, so bindings never receive null.
    /// </summary>
    public string GiftDuplicateCommodityKey=>( _giftDuplicateManager.DuplicateItemCommodityKey == null ) ? string.Empty : _giftDuplicateManager.DuplicateItemCommodityKey;
    public string PlayerDisplayName => _giftDuplicateManager.PlayerDisplayName.ToUpper();

    public string SelectedFriendDisplayName
    {
        get
        {
            // The feeling-lucky choice wins over a selected buddy, even when a buddy id is also
            // set.
            if (IsFeelLucky)
            {
                return LocalizationManager.GetString("RChallengeGiftDuplicateFeelLuckyFriendDescription", "Feeling lucky", "Text below friend picture, when feeling lucky was selected").ToUpper();

            }
            
            if (!IsFriendSelected)
            {
                return LocalizationManager
                    .GetString("RChallengeGiftDuplicateSelectABuddy", "Select a buddy", "Text below picture").ToUpper();
            }

            // Only reached when SelectedFriendId is not negative, so a buddy is expected to be
            // selected in the list.
            return _selectBudiesManager.GiftDuplicateBuddySelectedInList.User.Name.ToUpper();
        }
    }
    
    public Sprite PlayerProfilePicture { get; private set; }
    public Sprite PlayerVanityFramePicture { get; private set; }
    public Sprite SelectedFriendProfilePicture { get; private set; }
    public Sprite SelectedFriendFramePicture { get; private set; }

    /// <summary>
    /// A negative id (-1) means no buddy is chosen. An id of 0 counts as selected.
    /// </summary>
    public bool IsFriendSelected => _giftDuplicateManager.SelectedFriendId > -1;

    public bool IsFriendSelectedOrFeelingLucky => IsFriendSelected || IsFeelLucky; 

    public bool IsFeelLucky { get; set; }

    /// <summary>
    /// Re-raises the two properties that depend on the current selection, so bindings show the
    /// latest buddy or feeling-lucky state.
    /// </summary>
    public void OnComingBack()
    {
        RaisePropertyChanged("SelectedFriendDisplayName", SelectedFriendDisplayName);
        RaisePropertyChanged("IsFriendSelectedOrFeelingLucky", IsFriendSelectedOrFeelingLucky);
    }

    private void LoadSelectedFriendProfilePicture()
    {
        if(!IsFriendSelected)
        {
            // With no buddy chosen, the default profile picture for id -1 is shown.
            SelectedFriendProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(-1);
        }
        else {
        SelectedFriendProfilePicture = _selectBudiesManager.LastSelectedFriendProfilePicture;
        }
        RaisePropertyChanged("SelectedFriendProfilePicture", SelectedFriendProfilePicture);
    }

    private void LoadSelectedFriendFramePicture()
    {
        if(!IsFriendSelected)
        {
            SelectedFriendFramePicture = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        }
        else 
        {
            SelectedFriendFramePicture = _selectBudiesManager.LastSelectedFriendFramePicture;
        }

        RaisePropertyChanged("SelectedFriendFramePicture", SelectedFriendFramePicture);
    } 
    
    /// <summary>
    /// Each face reads from the loaded skin by face number 1 to 6, and stays null until
    /// LoadDiceFaces has created _dieSkin.
    /// </summary>
    public Sprite DiceTexture1 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(1);
    public Sprite DiceTexture2 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(2);
    public Sprite DiceTexture3 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(3);
    public Sprite DiceTexture4 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(4);
    public Sprite DiceTexture5 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(5);
    public Sprite DiceTexture6 => _dieSkin == null ? null : _dieSkin.GetHeldDieTexture(6);
    
    protected virtual void OnLoaded()
    {
        // Registers this instance so that the static Show can find it later. Show does nothing
        // until this has run.
        CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel = this;
    }

    /// <summary>
    /// Does nothing if no instance has registered yet. Clearing the loaded flag before the push
    /// lets the next friend selection load the buddy list.
    /// </summary>
    public static void Show()
    {
        RecurringChallengeGiftDuplicateViewModel challengeCompleteVM = TorneVik.Common.CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel;
        if (challengeCompleteVM == null) return;
        challengeCompleteVM._buddiesLoadedWhileVMActive = false;
        TorneVik.Common.CommonServiceFactory.GetService<RootViewStack>().Push(challengeCompleteVM, true, true);
    }
    
    private void Awake()
    {
        CommandHandlers.RegisterCommandHandlers(this);
        // The managers must be fetched before the pictures are copied and the handlers below are
        // attached, because everything after this reads them.
        _giftDuplicateManager = TorneVik.Common.CommonServiceFactory.GetService<GiftDuplicateManager>();
        _selectBudiesManager = TorneVik.Common.CommonServiceFactory.GetService<SelectBuddiesChallengeManager>();
        
        PlayerProfilePicture = _giftDuplicateManager.PlayerProfilePicture;
        RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);

        PlayerVanityFramePicture = _giftDuplicateManager.PlayerVanityFramePicture;
        RaisePropertyChanged("PlayerVanityFramePicture", PlayerVanityFramePicture);

        // Keeps the player's pictures in step with whatever the manager later announces, including
        // results of the loads started in OnEnable.
        _giftDuplicateManager.OnPropertyChanged += delegate(string propertyName)
            {
                if (propertyName == "PlayerProfilePicture")
                {
                    PlayerProfilePicture = _giftDuplicateManager.PlayerProfilePicture;
                    RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
                }

                if (propertyName == "PlayerVanityFramePicture")
                {
                    PlayerVanityFramePicture = _giftDuplicateManager.PlayerVanityFramePicture;
                    RaisePropertyChanged("PlayerVanityFramePicture", PlayerVanityFramePicture);
                }
            };
        
        _selectBudiesManager.OnPropertyChanged += delegate(string propertyName)
        {
            if (propertyName == "IsFeelLucky")
            {
                IsFeelLucky = _selectBudiesManager.IsFeelLucky;
                RaisePropertyChanged("IsFeelLucky", IsFeelLucky);
            }
        };

        CommonServiceFactory.GetService<SelectBuddiesChallengeManager>().OnPropertyChanged += delegate(string propertyName)
            {
                // The selected buddy's user id is stored in the manager before the notifications,
                // because IsFriendSelected and the display name read that id.
                if (propertyName == "GiftDuplicateBuddySelectedInList")
                {
                    _giftDuplicateManager.SelectedFriendId = CommonServiceFactory.GetService<SelectBuddiesChallengeManager>()
                        .GiftDuplicateBuddySelectedInList.User.UserId;

                    RaisePropertyChanged("IsFriendSelected", IsFriendSelected);
                    RaisePropertyChanged("IsFriendSelectedOrFeelingLucky", IsFriendSelectedOrFeelingLucky);
                    RaisePropertyChanged("SelectedFriendDisplayName",
                        SelectedFriendDisplayName);

                    LoadSelectedFriendFramePicture();
                    LoadSelectedFriendProfilePicture();
                }
            };
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Skips the refresh when the object is enabled but not actually visible in the hierarchy.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        // Refreshes everything only while the view is transitioning in, so each showing reflects
        // the current gift and selection.
        if(IsTransitioning)
        {
            LoadDiceFaces();
            
            RaisePropertyChanged("GiftPanelSubTitle", GiftPanelSubTitle);
            RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
            
            RaisePropertyChanged("IsFriendSelected", IsFriendSelected);
            RaisePropertyChanged("IsFriendSelectedOrFeelingLucky", IsFriendSelectedOrFeelingLucky);
            
            SetRarity();
            
            // The loaded player pictures reach this view model through the handler attached in
            // Awake.
            _giftDuplicateManager.LoadPlayerVanityFramePicture();
            _giftDuplicateManager.LoadPlayerProfilePicture();
            
            LoadSelectedFriendProfilePicture();
            LoadSelectedFriendFramePicture();
            
        }
    }

    /// <summary>
    /// Loads the skin sprites asynchronously. A null key leaves any previous _dieSkin in place.
    /// </summary>
    public void LoadDiceFaces()
    {
        var key = _giftDuplicateManager.DuplicateItemCommodityKey;
        
        if (key != null)
        {
            StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite(key, false, delegate(Sprite[] textures)
            {
                this._dieSkin = new DieSkinHolder();
                bool loadFailed = false;
                foreach (Sprite texture in textures)
                {
                    // An 8x8 texture is treated as a failed load. One such face cancels the whole
                    // skin.
                    if (texture.texture.height == 8 && texture.texture.width == 8)
                    {
                        Debug.LogError("Failed to load texture " + texture.texture.name + " so vanity dice won't be visible");
                        loadFailed = true;
                        break;
                    }
                }
                // The textures are applied and the six faces announced only when the load
                // succeeded and the component is still active and enabled when the callback runs.
                if (!loadFailed && this._dieSkin != null && base.isActiveAndEnabled)
                {
                    this._dieSkin.SetSkin(textures);
                    RaisePropertyChanged("DiceTexture1", DiceTexture1);
                    RaisePropertyChanged("DiceTexture2", DiceTexture2);
                    RaisePropertyChanged("DiceTexture3", DiceTexture3);
                    RaisePropertyChanged("DiceTexture4", DiceTexture4);
                    RaisePropertyChanged("DiceTexture5", DiceTexture5);
                    RaisePropertyChanged("DiceTexture6", DiceTexture6);
                }
            }));
        }
    }

    /// <summary>
    /// Asks the player to confirm forfeiting the gift game. The dialog closes only if the alert is
    /// accepted.
    /// </summary>
    public void Close()
    {
        DomainEvents.Raise(new AlertEvent
        {
            CustomData = new CustomAlertPayload(CustomAlertPayload.AlertType.GiftForfeit,
                    new Dictionary<string, object>()
                    {
                        {"IsGiftGameForfeit", true},
                        {"IsGiftGameRecipientPlayer", false}
                    }),
                OnAccept = () =>
                {
                    CloseDialog();
                }
        });
    }
    
    /// <summary>
    /// Marks the picker as being in gifting mode, loads the buddy list on the first call of this
    /// visit only, and then opens the picker view.
    /// </summary>
    public void CallSelectFriend()
    {
        _selectBudiesManager.IsGiftingGame = true;
        
        if (!this._buddiesLoadedWhileVMActive)
        {
            CommonServiceFactory.GetService<Views>().SelectBuddyGiftDuplicateView.LoadData();
            this._buddiesLoadedWhileVMActive = true;
        }
        CommonServiceFactory.GetService<Views>().SelectBuddyGiftDuplicateView.Transition(null, false);
    }
    
    public void CallChangeFriend()
    {
        CallSelectFriend();
    }

    public void StartGiftGame()
    {
        // The dialog is popped before the game starts, and the feeling-lucky choice is passed
        // through to the manager.
        CloseDialog();
        
        _giftDuplicateManager.StartGiftGame(IsFeelLucky);
    }

    public override void Transition(Segue segue = null, bool reverseEdge = false)
    {
        base.Transition(segue, reverseEdge);
        // The flag is cleared after the base transition, so the next visit reloads the buddy list.
        this._buddiesLoadedWhileVMActive = false;
    }

    public override void TransitionOut(bool reverseEdge = false)
    {
        base.TransitionOut(reverseEdge);
        this._buddiesLoadedWhileVMActive = false;
    }
    
    public void CloseDialog()
    {
        // Pops the top of the root view stack, which is expected to be this dialog.
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        
        this._buddiesLoadedWhileVMActive = false;
    }
}
