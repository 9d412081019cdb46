/*
 * Central lookup of view models for the screens. It registers itself with CommonServiceFactory in
 * Awake, which runs before any Start, so other components can find it early. Most properties are
 * plain slots that other code fills in; a few have no setter and fetch the current service on
 * every read. Start waits for a main menu or main lobby service and stores it as MainMenu, which
 * stays null until then.
 */
using System.Collections;
using RentaFen;
using UnityEngine;

public class Views : MonoBehaviour
{
    ViewModel _mainMenu;

    IEnumerator Start() 
    {
        // Checked once per frame; the wait ends as soon as either service exists.
        yield return new WaitWhile(() => !TorneVik.Common.CommonServiceFactory.ServiceExists<MainMenuViewModel>() &&
                                         !TorneVik.Common.CommonServiceFactory.ServiceExists<MainLobbyViewModel>());

        // When both services exist, the main menu wins over the lobby.
        if (TorneVik.Common.CommonServiceFactory.GetService<MainMenuViewModel>() != null) 
        {
            _mainMenu = TorneVik.Common.CommonServiceFactory.GetService<MainMenuViewModel>();
        } 
        else if (TorneVik.Common.CommonServiceFactory.GetService<MainLobbyViewModel>() != null)
        {
            _mainMenu = TorneVik.Common.CommonServiceFactory.GetService<MainLobbyViewModel>();
        }
    }

    void Awake()
    {
        TorneVik.Common.CommonServiceFactory.Register<Views>(this);
    }

    /// <summary>
    /// Virtual so a subclass can supply its own main menu.
    /// </summary>
    public virtual ViewModel MainMenu 
    {
        get {return _mainMenu;}
    }

    /// <summary>
    /// Auto-properties like this one are only set from outside; each stays null until some code
    /// assigns it.
    /// </summary>
    public TournamentConfirmViewModel TournamentConfirmDialog {
        get;
        set;
    }

    public FastPlayConfirmViewModel FastPlayConfirmDialog {
        get;
        set;
    }

    /// <summary>
    /// No setter: each read asks the service factory, so it reflects whatever instance is currently
    /// registered.
    /// </summary>
    public TournamentGameBoardViewModel TournamentGameBoardView 
    {
        get {return TorneVik.Common.CommonServiceFactory.GetService<TournamentGameBoardViewModel>();}
    }

    public Dice.Client.PVPGameConsequenceViewModel TutorialEOGO {
        get;set;
    }

    public PVPGameBoardViewModel PVPGameBoardView 
    {
        get;
        set;
    }

    public DMSGameBoardViewModel DMSGameBoardView 
    {
        get;
        set;
    }

    public DMSTowerViewModel DMSTowerView
    {
        get;
        set;
    }

    public TournamentViewModel TournamentView {
        get; set;
    }

    public FastPlayDetailsViewModel FastPlayDetailsView {
        get; set;
    }
    public StandingsViewModel StandingsView {
        get; set;
    }
    public TournamentLeaderboardViewModel TournamentLeaderboardView {
        get; set;
    }

    public FastPlayLeaderboardViewModel FastPlayLeaderboardView {
        get; set;
    }

    public StatsLeaderboardViewModel StatsLeaderboardView {
        get; set;
    }

    public CommunityEventLeaderboardViewModel CommunityEventLeaderboardView
    {
        get; set;
    }

    /// <summary>
    /// MainStorefrontView and StorefrontView are separate slots of the same type; assigning one
    /// leaves the other unchanged.
    /// </summary>
    public Dice.Client.StorefrontViewModel MainStorefrontView {
        get; set;
    }

    /// <summary>
    /// Like TournamentGameBoardView, RematchBuddyView, SearchBuddyUsernameView,
    /// FreshStartOverlayView, AwardsView and StatsView are read-only service lookups.
    /// </summary>
    public RematchBuddyViewModel RematchBuddyView {
        get { return TorneVik.Common.CommonServiceFactory.GetService<RematchBuddyViewModel>(); }
    }

    public SearchBuddyUsernameViewModel SearchBuddyUsernameView {
        get { return TorneVik.Common.CommonServiceFactory.GetService<SearchBuddyUsernameViewModel>(); }
    }

    public FreshStartViewModel FreshStartOverlayView {
        get { return TorneVik.Common.CommonServiceFactory.GetService<FreshStartViewModel>(); }
    }

    /// <summary>
    /// Unlike the lookups around it, this is a plain slot that must be assigned.
    /// </summary>
    public CreateGameViewModel CreateGameView {
        get; 
        set;
    }

    public AwardsMenuViewModel AwardsView {
        get { return TorneVik.Common.CommonServiceFactory.GetService<AwardsMenuViewModel>(); }
    }

    public StatsHeaderViewModel StatsView {
        get { return TorneVik.Common.CommonServiceFactory.GetService<StatsHeaderViewModel>(); }
    }

    public EventsRewardsViewmodel EventsRewardsView
    {
        get; set;
    }

    public WeeklyChallengeLobbyViewModel WeeklyChallengeLobbyView
    {
        get; set;
    }

    public DiceEventDetailsViewModel EventDetailsView
    {
        get; set;
    }

    public CommunityEventViewModel CommunityEventView
    {
        get; set;
    }

    public ChatViewModel ChatView {
        get; set;
    }

    public FtueMenuViewModel FtueView
    {
        get; set;
    }

    public BlockUserDialogViewModel BlockedUserDialog
    {
        get; set;
    }

    public UnblockUserDialogViewModel UnblockUserDialog
    {
        get; set;
    }

    public BlockListViewModel BlockListView
    {
        get; set;
    }

    public AddBlockedBuddyViewModel AddBlockedBuddyView
    {
        get; set;
    }

    public Dice.Client.StorefrontViewModel StorefrontView
    {
        get; set;
    }

    public ConfirmDiceDuelDialogViewModel ConfirmDiceDuelDialogViewModel
    {
        get;set;
    }

    /// <summary>
    /// The Dice.Client prefix picks that namespace's view model type for this slot.
    /// </summary>
    public Dice.Client.InsufficientInventoryViewModel InsufficientInventoryViewModel
    {
        get;set;
    }

    public DiceDuelsRankUpViewModel DiceDuelsRankUpViewModel
    {
        get;set;
    }

    public PvpConfirmationViewModel PvpConfirmationViewModel
    {
        get;set;
    }

    public RecurringChallengeGiftCompleteViewModel RChallengeGiftViewModel
    {
        get; set;
    }

    public RecurringChallengeGiftDuplicateViewModel RChallengeGiftDuplicateViewModel
    {
        get; set;
    }

    public SelectBuddyGiftDuplicateViewModel SelectBuddyGiftDuplicateView
    {
        get; set;
    }

    public SelectBuddyPVPWageringViewModel SelectBuddyPVPWageringView {
        get;
        set;
    }

    public RecurringChallengeGiftingGameChallengeRequestViewModel RecurringChallengeGiftingGameChallengeRequestViewModel
    {
        get; set;
    }

    public WageringLobbyViewModel WageringLobbyViewModel
    {
        get; set;
    }

    public PVPWageringDialogViewModel PVPWageringDialogViewModel
    {
        get; set;
    }

    /// <summary>
    /// The property name differs from its type's name; callers use it as written.
    /// </summary>
    public RecurringChallengeMysteryDiceSequenceViewModel RecurringChallengeMisteryDiceSequenceViewModel {
        get; set;
    }

    public TreeClimbConsequenceViewModel TreeClimbConsequenceViewModel
    {
        get; set;
    }

    public TreeClimbLobbyViewModel TreeClimbLobbyView
    {
        get;set;
    }

    public TreeClimbGameBoardViewModel TreeClimbGameBoardViewModel
    {
        get; set;
    }

    public TreeClimbRewardInfosViewModel TreeClimbRewardInfosViewModel
    {
        get; set;
    }

    public TreeClimbVanityDiceRewardInfosViewModel TreeClimbVanityDiceRewardInfosViewModel
    {
        get; set;
    }
}
