/*
 * Holds the state for choosing a buddy in the gifting-game and PvP wagering flows, and fetches
 * suggestion lists for both. Awake registers the component and caches the gift duplicate manager,
 * but only when the RecurringChallenges feature is on. The two Update methods queue server
 * requests; their handlers store the returned list and call onComplete only on success. Selection
 * properties raise change notifications so bound views refresh, and the command handlers push the
 * matching view onto the root view stack.
 */
using System;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Networking;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using TorneVik.Dice.Common.GiftingGame;

[RegisteredSingleton]
// ReSharper disable once CheckNamespace
public class SelectBuddiesChallengeManager : PropertyNotifyingMonoBehaviour
{
    #region Members

    /// <summary>
    /// Null until the first successful gifting suggestion response arrives.
    /// </summary>
    private List<SuggestedGiftingGameUserDto> _suggestedGiftingGameUserDtoList;
    private bool _buddySelected;
    private bool _isGiftingGame;
    private SuggestedGiftingGameUserDto _giftDuplicateBuddySelectedInList;
    private PvPWageringBuddy _pvpWageringBuddySelectedInList;
    private bool _isFeelLucky;
    private bool _hasEnterSearchTerm;
    private GiftDuplicateManager _giftDuplicateManager;
    /// <summary>
    /// Starts empty; each successful wagering response replaces it.
    /// </summary>
    private List<PvPWageringBuddy> _suggestedUsers = new List<PvPWageringBuddy>();

    #endregion

    #region Properties

    /// <summary>
    /// These two list setters raise no change notification, unlike the selection properties below,
    /// so assigning them does not notify bound views.
    /// </summary>
    public List<SuggestedGiftingGameUserDto> SuggestedGiftingGameUserDtoList
    {
        get { return _suggestedGiftingGameUserDtoList; }
        set { _suggestedGiftingGameUserDtoList = value; }
    }

    public List<PvPWageringBuddy> SuggestedUsers
    {
        get { return _suggestedUsers; }
        set { _suggestedUsers = value; }
    }

    /// <summary>
    /// Each of these setters notifies even when the value is unchanged, and the string passed must
    /// match the property name for bindings to react.
    /// </summary>
    public bool BuddySelected
    {
        get { return _buddySelected; }
        set
        {
            _buddySelected = value;
            RaisePropertyChanged("BuddySelected");
        }
    }

    public bool IsGiftingGame
    {
        get { return _isGiftingGame; }
        set
        {
            _isGiftingGame = value;
            RaisePropertyChanged("IsGiftingGame");
        }
    }

    public SuggestedGiftingGameUserDto GiftDuplicateBuddySelectedInList
    {
        get { return _giftDuplicateBuddySelectedInList; }
        set
        {
            _giftDuplicateBuddySelectedInList = value;
            RaisePropertyChanged("GiftDuplicateBuddySelectedInList");
        }
    }

    public PvPWageringBuddy PVPWageringBuddySelectedInList
    {
        get { return _pvpWageringBuddySelectedInList; }
        set
        {
            _pvpWageringBuddySelectedInList = value;
            RaisePropertyChanged("PVPWageringBuddySelectedInList");
        }
    }

    public bool IsFeelLucky
    {
        get { return _isFeelLucky; }
        set
        {
            _isFeelLucky = value;
            RaisePropertyChanged("IsFeelLucky");
        }
    }

    public bool HasEnteredSearchTerm
    {
        get { return _hasEnterSearchTerm; }
        set
        {
            _hasEnterSearchTerm = value;
            RaisePropertyChanged("HasEnteredSearchTerm");
        }
    }

    public Sprite LastSelectedFriendProfilePicture { get; set; }

    public Sprite LastSelectedFriendFramePicture { get; set; }

    #endregion

    #region Private Methods

    private void Awake()
    {
        // With the feature off, the component is not registered and _giftDuplicateManager stays
        // null, so UpdateSuggestedGiftDuplicateUsers needs the feature on because it reads that
        // manager.
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges"))
        {
            return;
        }

        CommonServiceFactory.Register(this);
        _giftDuplicateManager = CommonServiceFactory.GetService<GiftDuplicateManager>();
    }

    public void UpdateSuggestedGiftDuplicateUsers(Action onComplete = null)
    {
        // Suggestions are requested for the duplicate item's commodity key taken from the gift
        // duplicate manager.
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .GetSuggestedBuddies(
                _giftDuplicateManager.DuplicateItemCommodityKey,
                response => HandleReceivedSuggestedBuddies(response, onComplete), true);
        NetworkService.QueueNetworkRequest(request);
    }

    private void HandleReceivedSuggestedBuddies(Response<SuggestedGiftingGameUsersResponse> response,
        Action onComplete)
    {
        // On error the previous list is kept and onComplete is not called, so a caller waiting on
        // it gets no signal.
        if (response.Error == null)
        {
            _suggestedGiftingGameUserDtoList = response.Data.SuggestedUsers;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public void UpdateSuggestedUsers(string wageringTier, Action onComplete = null)
    {
        // The suggested wagering buddies depend on the tier passed in.
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .GetPvPWageringBuddies(wageringTier, response => HandleReceivedSuggestedUsers(response, onComplete));
        NetworkService.QueueNetworkRequest(request);
    }

    private void HandleReceivedSuggestedUsers(
        Response<PvPWageringBuddiesListResponse> response,
        Action onComplete)
    {
        if (response.Error == null)
        {
            // Replaces the list instance, so a list obtained earlier from SuggestedUsers still
            // holds the old entries.
            _suggestedUsers = response.Data.Buddies;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    #endregion

    #region Commands

    [CommandHandler(Name = "loadselectbuddieschallenge", Description = "Just opens panel")]
    public void LoadSelectBuddyChallengePanel()
    {
        // Same feature check as Awake, so the panel is not opened when the feature is off.
        if (!Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges"))
        {
            return;
        }

        var rootView = CommonServiceFactory.GetService<RootViewStack>();
        rootView.Push(CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel, false, true);
    }

    [CommandHandler(Name = "loadselectpvpwageringbuddies",
        Description = "This opens the pvpwagering select buddy scene")]
    public void LoadSelectPVPWageringBuddyScene()
    {
        if (!Singleton<FeatureService>.Instance.HasFeature("PvPWagering"))
        {
            return;
        }

        // Marks the flow as wagering and has the view load its data before the view is pushed.
        IsGiftingGame = false;
        CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView.LoadData();
        var rootView = CommonServiceFactory.GetService<RootViewStack>();
        rootView.Push(CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView, false, true);
    }

    #endregion
}
