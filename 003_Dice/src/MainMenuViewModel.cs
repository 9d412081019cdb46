/*
 * Drives the main menu screen, exposing game lists, tower entries, subtitle text, banner-ad
 * visibility and edit-mode labels as bindable properties. Start resolves shared services from
 * CommonServiceFactory and subscribes to their change notifications, re-raising the matching view
 * properties while the view is visible. The transition hooks toggle a transitioning flag that
 * hides banner ads until the segue completes. When the segue completes and this view is on top of
 * the root stack, it checks for tutorial lessons, occasionally asks for a suggested opponent, and
 * refreshes every binding. Button handlers raise animation triggers and push or show other views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using RentaFen;

using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;

using Facebook.Unity;

using UnityEngine;

using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

using Common = TorneVik.Common;
using Game = Dice.Client.Modules.Game;

// This is the view model for the Main Menu.
public class MainMenuViewModel : ViewModel
{
    #region Private Fields

    /// <summary>
    /// Service references filled in Start; until Start runs they are null, which is why most
    /// property getters below guard against null.
    /// </summary>
    private RootViewStack _rootViewStack;
    private GamesManager _gamesManager;
    private TowersManager _towersManager;
    private FacebookManager _facebookManager;
    private TournamentManager _tournamentManager;
    private SuggestedUsersManager _suggestedUsersManager;
    private FtueManager _ftueManager;
    private Views _views;
    /// <summary>
    /// Flipped on each logged-in transition-in, so the Facebook-based subtitle and the
    /// rematch/default subtitle alternate between visits.
    /// </summary>
    private bool _newGameSubtitleToggle;
    /// <summary>
    /// Makes sure the new-game tutorial coroutine is started only on the first enable.
    /// </summary>
    private bool _firstOpen = true;
    /// <summary>
    /// Set true in OnWillTransitionIn and OnWillTransitionOut, and back to false in
    /// HandleSegueComplete; while it is true, ShowBannerAds returns false.
    /// </summary>
    private bool _isTransitioning;

    /// <summary>
    /// A single comparer instance, handed out by YourActiveDMSComparer.
    /// </summary>
    private TowerInfoComparer _towerInfoComparer = new TowerInfoComparer(); 
    
    /// <summary>
    /// Filled by SetNewGameSubtitle; while it is empty, the NewGameSubtitle getter falls back to
    /// the default localized text.
    /// </summary>
    private string _newGameSubtitle = string.Empty;

    /// <summary>
    /// Backing field for ShowDelete; it also picks the Edit or Done label returned by EditGames.
    /// </summary>
    private bool _deleteShown;

    /// <summary>
    /// Starts at float.MinValue so the first check against Time.time is always more than 60 and the
    /// first suggestion request goes out.
    /// </summary>
    private float _previousSuggestNewUserTime = float.MinValue;
    #endregion

    #region RentaFen Methods

    /// <summary>
    /// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// http://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Resolved once here; the handlers and properties below read these fields, so nothing may
        // use them before Start has run.
        _rootViewStack = TorneVik.Common.CommonServiceFactory.GetService<RootViewStack>();
        _gamesManager = TorneVik.Common.CommonServiceFactory.GetService<GamesManager>();
        _towersManager = TorneVik.Common.CommonServiceFactory.GetService<TowersManager>();
        _tournamentManager = TorneVik.Common.CommonServiceFactory.GetService<TournamentManager>();
        _ftueManager = TorneVik.Common.CommonServiceFactory.GetService<FtueManager>();
        _facebookManager = TorneVik.Common.CommonServiceFactory.GetService<FacebookManager>();
        _views = TorneVik.Common.CommonServiceFactory.GetService<Views>();

        // Ad availability changes re-evaluate ShowBannerAds whether or not the view is visible.
        DomainEvents.RegisterDomainEventHandler<AdsAvailabilityChangedEvent>(evt => {
            this.RaisePropertyChanged("ShowBannerAds", this.ShowBannerAds);
        });

        // Tower and game updates are forwarded only while visible; anything missed while hidden is
        // picked up by RaiseAllPropertiesChanged in HandleSegueComplete.
        _towersManager.OnPropertyChanged += propertyName => {
            if (this.IsVisible && propertyName == "Towers") {
                this.RaisePropertyChanged("YourActiveDMS", this.YourActiveDMS);
            }
        };

        _gamesManager.OnPropertyChanged += propertyName => {
            if (this.IsVisible) {
                this.RaisePropertyChanged("FinishedWageringGames", this.FinishedWageringGames);
                this.RaisePropertyChanged("YourTurnGames", this.YourTurnGames);
                this.RaisePropertyChanged("TheirTurnGames", this.TheirTurnGames);
                this.RaisePropertyChanged("PendingCompletedGames", this.PendingCompletedGames);
                this.RaisePropertyChanged("FinishedGames", this.FinishedGames);
                this.RaisePropertyChanged("ShowEdit", this.ShowEdit);
                this.RaisePropertyChanged("HasAnyTheirTurnGames", this.HasAnyTheirTurnGames);
            }
        };

        _ftueManager.OnPropertyChanged += propertyName => {
            // A lessons update re-runs the main menu FTUE check only when visible and after the
            // new-game tutorial is finished, so a lesson cannot cut into that tutorial.
            if (propertyName == "Lessons") {
                if (this.IsVisible && NewUserExperienceManager.HasFinishedNewGameNUX) {
                    // Check for new lessons for this view to potentially reset the FTUE.
                    _ftueManager.CheckFtue(ScreenTrigger.MainMenu);
                }
            }
        };

        _tournamentManager.OnPropertyChanged += propertyName => {
            if (this.IsVisible && propertyName == "Tournaments") {
                this.RaisePropertyChanged("HasFreeTournamentEntry", this.HasFreeTournamentEntry);
            }
        };

        // Register for SuggestedOpponents update events.
        _suggestedUsersManager = TorneVik.Common.CommonServiceFactory.GetService<SuggestedUsersManager>();
        // Unlike the game and tower handlers, suggested-user changes are forwarded even when the
        // view is hidden.
        _suggestedUsersManager.OnPropertyChanged += propertyName => {
            if (propertyName == "SuggestedUsers" || propertyName == "MatchOfTheDayUser") {
                this.RaisePropertyChanged("HasSuggestedMatch", this.HasSuggestedMatch);
                this.RaisePropertyChanged("ShowPlayYourBuddiesCell", this.ShowPlayYourBuddiesCell);
            }
        };

        _facebookManager.OnPropertyChanged += propertyName => {
            if (propertyName == "InvitableFriends") {
                this.RaisePropertyChanged("InvitableFriends", this.InvitableFriends);
            }
        };

        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt => {
            // The host must be exactly "game", while the path is compared case-insensitively, so a
            // URI with host game and path /Tutorial/Open also matches; the tutorial scene is then
            // loaded, its gameboard shown, and the tutorial flag set.
            if (evt.Uri.Host == "game"  && evt.Uri.AbsolutePath.Equals("/tutorial/open", StringComparison.InvariantCultureIgnoreCase)) {
                CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<TutorialGameboardViewModel>((gameboardView) => {
                    gameboardView.Show(false);
                    NewUserExperienceManager.IsTutorial = true;
                });
            }  
        });
    }
    
    protected virtual void OnLoaded()
    {
        // Registers this instance with the service factory so other code can resolve the main menu
        // through it.
        CommonServiceFactory.Register(this);
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnEnable.html
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        // The flag is cleared right after the coroutine starts, so later enables skip it.
        if (_firstOpen) {
            StartCoroutine(WaitForStartNewGameNUX());
            _firstOpen = false;
        }

        // Each enable leaves delete mode and resets the header label to its Edit text.
        ShowDelete = false;
        RaisePropertyChanged("EditGames", this.EditGames);
    }

    /// <summary>
    /// This function is called when a segue has completed.
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        // The segue has finished, so banner ads may show again if the ads manager allows them.
        _isTransitioning = false;
        this.RaisePropertyChanged("ShowBannerAds", ShowBannerAds);

        if (CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
            // Only the top view of the root stack, for a logged-in user, runs the FTUE check, the
            // suggestion request and the full refresh.
            if ((_rootViewStack.Current == this)) {
                if ((_ftueManager != null) && (this.isActiveAndEnabled) && NewUserExperienceManager.HasFinishedNewGameNUX) {
                    _ftueManager.CheckFtue(ScreenTrigger.MainMenu);
                }

                // Throttles suggestion requests: if one was sent at Time.time 100, completions
                // before 160 skip it, and the first one after 160 sends another and records the
                // new time.
                if ((Time.time - _previousSuggestNewUserTime) > 60) {
                    _previousSuggestNewUserTime = Time.time;
                    _suggestedUsersManager.SuggestNewUser();
                }

                // Re-raises every binding, covering changes that the visibility-gated handlers
                // skipped while the view was hidden.
                this.RaiseAllPropertiesChanged();
            }
        }
    }
    /// <summary>
    /// True only when the ads manager allows banners, no transition is running and the view is
    /// visible; for example, allowed banners during a segue still give false.
    /// </summary>
    public bool ShowBannerAds {
        get {
            bool shouldShow = false;
            if (CommonServiceFactory.GetService<AdsManager>().ShouldShowBannerAds) {
                shouldShow = !_isTransitioning && this.IsVisible;
            }
            return shouldShow;
        }
    }

    /// <summary>
    /// This function is called when this view is about to transition in as the current view.
    /// </summary>
    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // Hides banner ads for the length of the incoming transition.
        _isTransitioning = true;
        this.RaisePropertyChanged("ShowBannerAds", ShowBannerAds);

        if (CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
            // Toggle between the two possible new game subtitle display options.
            _newGameSubtitleToggle = !_newGameSubtitleToggle;
            // Recomputed on each logged-in transition-in, after the toggle flip, so the chosen
            // text matches the new toggle state.
            SetNewGameSubtitle();
        }
    }

    /// <summary>
    /// This function is called when this view is about to transition out as the current view.
    /// </summary>
    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        // Hides banner ads while leaving, and drops delete mode so the view reopens in its normal
        // state.
        _isTransitioning = true;
        this.RaisePropertyChanged("ShowBannerAds", ShowBannerAds);

        ShowDelete = false;
        RaisePropertyChanged("EditGames", this.EditGames);
    }

    #endregion

    #region RentaFen Methods

    /// <summary>
    /// A coroutine that waits to perform the FTUE until the users hits the NUX button.
    /// </summary>
    private IEnumerator WaitForStartNewGameNUX()
    {
        // Wait until the game board is ready and assigned.
        while (!NewUserExperienceManager.IsStartNewGameNUXReady) {
            // Yields one frame at a time until the new-game tutorial reports it is ready.
            yield return null;
        }
		
        // If the user is not logged in at this point, the tutorial is not started, and later
        // enables do not retry because _firstOpen is already false.
        if (CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
            // CI-15142 - Start Button NUX
            //  Due to ANR 10063, these items need to be handled here after checking if we are logged in (instead of in the CommandHandler.
            NewUserExperienceManager.IsTutorial = false;
            NewUserExperienceManager.StartNewGameNUX();
            // Passes this view so the tutorial can hide itself if the main menu is not the active
            // view.
            NewUserExperienceManager.HideIfViewNotActive(this);
        }
    }

    #endregion

    #region Create Game

    /// <summary>
    /// Creates a game.
    /// </summary>
    public void CreateGame()
    {
        // Without a create-game view nothing happens, not even tutorial completion or the trigger.
        if (_views.CreateGameView != null) {

            // Marks the new-game tutorial as done before leaving, which also enables the main menu
            // FTUE checks gated on it.
            NewUserExperienceManager.CompleteNewGameNUX(true);

            RaiseTrigger("CreateGame", null);
            _rootViewStack.Push(_views.CreateGameView);
        }
    }

    #endregion

    #region Event Lobby

    /// <summary>
    /// Shows the event lobby.
    /// </summary>
    public void ShowEventLobby()
    {
        // The trigger fires even when the events view is missing; only the push depends on it.
        RaiseTrigger("ShowLobby", null);

        if (_views.EventsRewardsView != null) {
            _rootViewStack.Push(_views.EventsRewardsView);
        }
    }

    #endregion

    #region Tournament Lobby

    public void ShowTournamentLobby()
    {
        // Checks that the lobby service exists before resolving it, then sets its context to
        // MainMenu before the push so the lobby knows where it was opened from.
        if (CommonServiceFactory.ServiceExists<TournamentLobbyViewModel>()) {

            RaiseTrigger("ShowTournamentLobby", null);

            var TournamentLobby = CommonServiceFactory.GetService<TournamentLobbyViewModel>();
            if (TournamentLobby != null) {
                TournamentLobby.Context = TournamentLobbyViewModel.ShowContext.MainMenu;
                _rootViewStack.Push(TournamentLobby);
            }
        }
    }

    #endregion

    #region DMS Lobby

    public void ShowDMSLobby()
    {
        RaiseTrigger("HeaderButton", null);

        // The push happens inside the callback, which receives the lobby view model once the
        // service utility supplies it.
        ServiceUtility.WaitForService<EventsDMSViewmodel>((dmsLobby) => {
            _rootViewStack.Push(dmsLobby);
        });
    }

    #endregion

    #region Weekly Challenge
	
    public void ShowWeeklyChallengeLobby()
    {
        RaiseTrigger("ShowWeeklyChallengeLobby", null);
        RaiseTrigger("HeaderButton", null);

        WeeklyChallengeLobbyViewModel weeklyChallengeLobbyView = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
        if (weeklyChallengeLobbyView != null) {
            // If a weekly-challenge lesson exists, the FTUE check is run instead of showing the
            // lobby directly; otherwise the lobby's show coroutine runs on this behaviour.
            FtueLessonModel lesson = _ftueManager.GetFtueLesson(ScreenTrigger.WeeklyChallengeLobby);
            if (lesson != null) {
                _ftueManager.CheckFtue(ScreenTrigger.WeeklyChallengeLobby);
            }
            else {
                StartCoroutine(weeklyChallengeLobbyView.Show());
            }
        }
    }
    #endregion

    #region TreeClimb Lobby

    /// <summary>
    /// Shows the treeclimb lobby.
    /// </summary>
    public void ShowTreeClimbLobby()
    {
        RaiseTrigger("ShowTreeClimbLobby", null);
        RaiseTrigger("HeaderButton", null);

        if (_views.TreeClimbLobbyView != null) {
            // Shows the lobby with the Push entry method; the coroutine runs on this behaviour.
            StartCoroutine(_views.TreeClimbLobbyView.Show(TreeClimbLobbyViewModel.EntryMethod.Push, true));
        }
    }

    #endregion

    #region Settings

    /// <summary>
    /// Shows the settings.
    /// </summary>
    public void ShowSettings()
    {
        RaiseTrigger("FooterButton", null);

        // Logged-out users get the button trigger but no settings screen.
        if (CommonServiceFactory.GetService<UserService>().IsLoggedIn) {

            CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<SettingsViewModel>((settingsViewModel) => {
                _rootViewStack.Push(settingsViewModel);
            });
        }
    }

    #endregion

    #region NewGameSubtitle

    /// <summary>
    /// Sets the new game subtitle to one of two possible copies which depend on whether or not 
    /// a user is connected to Facebook. The copy are meant to be displayed on a toggle basis.
    /// </summary>
    private void SetNewGameSubtitle()
    {
        // The subtitle is picked in order: the Facebook text when the toggle is set, then a
        // rematch text that overrides it, then the default text if neither was set.
        var facebook = CommonServiceFactory.GetService<FacebookManager>();

        var capSet = false;

        // When the toggle is off, the Facebook branch is skipped and only the rematch or default
        // text can apply; a connected user with no friends also gets no Facebook text here.
        if (_newGameSubtitleToggle) {
            if (facebook.IsConnected) {
                // If the player has FB friends, show the number as well.
                if ((facebook.Friends != null) && facebook.Friends.NullSafeCount() > 0) {
                    // Example: with 3 Facebook friends, the buddies-waiting text is formatted with
                    // the count 3.
                    _newGameSubtitle = LocalizationManager.GetString("FBConnectedNewGameSubtext",
                                                                     "~ buddies waiting to play!",
                                                                     "Shown on new game cell in the main menu as one of the available options while connected to Facebook").LeanFormat(facebook.Friends.Count());

                    capSet = true;
                }
            } else {
                _newGameSubtitle = LocalizationManager.GetString("FBNotConnectedNewGameSubtext",
                                                                 "Connect to Facebook for more!",
                                                                 "Shown on new game cell in the main menu as one of the available options while not connected to Facebook");

                capSet = true;
            }
        }

        // The rematch text is considered only when the finished, your-turn and their-turn lists
        // all have at least one game.
        if ((_gamesManager != null) && (_gamesManager.FinishedGames != null) && _gamesManager.FinishedGames.NullSafeCount() > 0 && _gamesManager.YourTurnGames != null && _gamesManager.YourTurnGames.NullSafeCount() > 0 && _gamesManager.TheirTurnGames != null &&  _gamesManager.TheirTurnGames.NullSafeCount() > 0) {
            // Must obtain the most recent finished match finished by the local player.
            // All games are in a different state on the server until finish game is called on the client, so only apply to finished games
            GameInfoDto lastMatchPlayer = null;
            var activeGames = new List<GameInfoDto>();

            // Get the most recent match for "local player" since they must have finished a match before to continue to the main menu
            // Only apply to non-tournament games 
            foreach (var game in _gamesManager.FinishedGames) {
                if (string.IsNullOrEmpty(game.TournamentId) &&
                    game.SitAndGoTierId == null &&
                    !game.IsLocalGame() &&
                    (game.Status != TorneVik.Common.GameStatus.Cancelled)) {
                    lastMatchPlayer = game;
                }
            }

            if (lastMatchPlayer != null) {

                // Get all matches against opponents that aren't involved in tournament play
                foreach (var game in _gamesManager.YourTurnGames) {
                    if (string.IsNullOrEmpty(game.TournamentId) &&
                        game.SitAndGoTierId == null &&
                        !game.IsLocalGame()) {
                        activeGames.Add(game);
                    }
                }

                // Get all matches against opponents that aren't involved in tournament play
                foreach (var game in _gamesManager.TheirTurnGames) {
                    if (string.IsNullOrEmpty(game.TournamentId) &&
                        game.SitAndGoTierId == null &&
                        !game.IsLocalGame()) {
                        activeGames.Add(game);
                    }
                }

                if (activeGames.IsNullOrEmpty() == false) {
                    // Loop through and check whether they are a don't current play opponent
                    bool opponentSafe = true;

                    // Example: if the last finished game was against opponent 42 and any active
                    // game is also against 42, the rematch text is not used.
                    foreach (var activeGame in activeGames) {
                        if (activeGame.OpponentUserId == lastMatchPlayer.OpponentUserId) {
                            opponentSafe = false;
                        }
                    }

                    if (opponentSafe) {
                        _newGameSubtitle = LocalizationManager.GetString("RematchNewGameCellSubtext",
                                                                         "Rematch with ~",
                                                                         "Shown on the main menu when the player is").LeanFormat(lastMatchPlayer.OpponentName);
                        capSet = true;
                    }
                }
            }
        }

        // Covers the toggle-off case, a connected user with no friends, and every case where no
        // rematch applies.
        if (!capSet) {
            _newGameSubtitle = LocalizationManager.GetString("NewMatchesNewGameSubtext",
                                                             "New Matches for you!",
                                                             "Shown on new game cell in the main menu as one of the available options");
        }

        // Notifies bindings even when the text has not changed.
        this.RaisePropertyChanged("NewGameSubtitle", NewGameSubtitle);
    }

    /// <summary>
    /// A string property that returns one of the two copies for the new game subtitle.
    /// </summary>
    public string NewGameSubtitle
    {
        get
        {
            // An empty subtitle, which is the case before SetNewGameSubtitle first runs, falls
            // back to the default localized text.
            return !string.IsNullOrEmpty(_newGameSubtitle) ?
                _newGameSubtitle : LocalizationManager.GetString("NewMatchesNewGameSubtext",
                                                                 "New Matches for you!",
                                                                 "Shown on new game cell in the main menu as one of the available options");
        }
    }
    #endregion

    #region Help

    public void ShowHelp()
    {
        RaiseTrigger("FooterButton", null);

        if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
            return;
        }
        // Runs through the application coroutine runner instead of this behaviour's
        // StartCoroutine.
        MojoApplication.StartApplicationCoroutine(this.ShowFAQ());
    }

    IEnumerator ShowFAQ()
    {
        // Waits 0.1 seconds, then opens help only if the view is not transitioning at that point.
        yield return new WaitForSeconds(0.1f);
        if (!this.IsTransitioning) {
            HelpshiftManager.ShowHelp();
        }
    }

    #endregion
    #region VMPropertyHandlers

    public IEnumerable<GameInfoDto> YourTurnGames {
        get
        {
            // Guards against the property being read before Start assigns the manager.
            if (_gamesManager == null) {
                return Enumerable.Empty<GameInfoDto>();
            }
            return _gamesManager.YourTurnGames;
        }
    }

    public IEnumerable<TowerInfoModel> YourActiveDMS
    {
        get
        {
            if (_towersManager == null) {
                return Enumerable.Empty<TowerInfoModel>();
            }
            // The filter is lazy and is re-run on every enumeration; a tower is listed once played
            // and while its master challenge is not expired.
            return _towersManager.Towers
                .Where(tower =>
                       tower.Status.NeverPlayed == false
                       && tower.Status.MasterChallengeStatus != MasterChallengeStatus.Expired);
        }
    }

    /// <summary>
    /// Exposes the comparer that matches tower entries by tower id.
    /// </summary>
    public IEqualityComparer<object> YourActiveDMSComparer {
        get {
            return _towerInfoComparer;
        }
    }

    public IEnumerable<GameInfoDto> TheirTurnGames
    {
        get
        {
            if (_gamesManager == null) {
                return Enumerable.Empty<GameInfoDto>();
            }
            return _gamesManager.TheirTurnGames;
        }
    }

    public bool HasAnyTheirTurnGames
    {
        get
        {
            bool hasTournamentGames = false;
            bool hasRegularGames = false;

            // True as soon as the sequence yields one element; the loop stops there.
            foreach (var game in TheirTurnGames) {
                hasRegularGames = true;
                break;
            }

            return hasTournamentGames || hasRegularGames;
        }
    }

    public IEnumerable<GameInfoDto> PendingCompletedGames
    {
        get
        {
            if (_gamesManager == null) {
                return Enumerable.Empty<GameInfoDto>();
            }
            return _gamesManager.PendingCompletedGames;
        }
    }

    public IEnumerable<GameInfoDto> FinishedWageringGames
    {
        get
        {
            if (_gamesManager == null) {
                return Enumerable.Empty<GameInfoDto>();
            }
            return _gamesManager.FinishedWageringGames;
        }
    }

    public IEnumerable<GameInfoDto> FinishedGames
    {
        get
        {
            if (_gamesManager == null) {
                return Enumerable.Empty<GameInfoDto>();
            }
            return _gamesManager.FinishedGames;
        }
    }

    public IEnumerable<object> InvitableFriends
    {
        get
        {
            // Each friend is cast to object so the result fits IEnumerable<object>; there is no
            // null guard on the manager here.
            return _facebookManager.InvitableFriends.Select(f => (object)f);
        }
    }

    public bool HasFreeTournamentEntry
    {
        get
        {
            if (_tournamentManager == null) {
                return false;
            }
            // The view counts a free entry as available when the manager returns a free daily
            // tournament, and as unavailable when it returns null.
            var freeDaily = _tournamentManager.GetFreeDaily();
            return freeDaily != null;
        }
    }

    public bool HasSuggestedMatch
    {
        get
        {
            // Returns false until Start has resolved the suggestion manager.
            return _suggestedUsersManager == null ? false : _suggestedUsersManager.AreSuggestedUsersAvailable;
        }
    }

    public bool ShowPlayYourBuddiesCell
    {
        get
        {
            // Example: a user not connected to Facebook with no match-of-the-day user sees the
            // buddies cell; connecting or gaining a match-of-the-day user hides it.
            return (CommonServiceFactory.GetService<FacebookManager>().IsConnected == false &&
                _suggestedUsersManager != null &&
                _suggestedUsersManager.MatchOfTheDayUser == null);
        }
    }

    public bool ShowEdit
    {
        get
        {
            // The edit button shows once the finished-games list has any entries.
            return !FinishedGames.NullSafeEmpty();
        }
    }

    public bool ShowDelete
    {
        get {
            return _deleteShown;
        }
        set {
            // Raises the change notification on every set, even when the value is unchanged.
            _deleteShown = value;
            RaisePropertyChanged("ShowDelete", ShowDelete);
        }
    }

    public void ToggleEdit() {
        // Flips delete mode and refreshes the header label to match.
        ShowDelete = !_deleteShown;
        RaisePropertyChanged("EditGames", this.EditGames);
    }

    public string EditGames {
        get {
            // Shows Done while delete buttons are visible, and Edit otherwise.
            if (_deleteShown) {
                return LocalizationManager.GetString("DoneGamesHeader",
                                                     "Done",
                                                     "Button text for hiding the delete button for finished game cells");
            }
            return LocalizationManager.GetString("EditGamesHeader",
                                                 "Edit",
                                                 "Button text for showing the delete button for finished game cell");
            
        }
    }

    #endregion

    /// <summary>
    /// Treats two tower entries as equal when both are TowerInfoModel instances with non-null
    /// towers that have the same Id, so a refreshed list can be matched entry by entry; two nulls
    /// count as equal.
    /// </summary>
    public class TowerInfoComparer : IEqualityComparer<object> {
        public new bool Equals(object x, object y) {
            if (x == null && y == null) {
                return true;
            }
            // Exactly one null gives false; both being null was handled above.
            if (x == null | y == null) {
                return false;
            }

            TowerInfoModel tiX = x as TowerInfoModel;
            TowerInfoModel tiY = y as TowerInfoModel;
            // An object that is not a TowerInfoModel, or one with no tower, is never equal to
            // anything non-null, including itself.
            return tiX != null && tiY != null &&
                tiX.Tower != null && tiY.Tower != null &&
                    tiX.Tower.Id == tiY.Tower.Id;
        }
        
        public int GetHashCode(object obj) {
            TowerInfoModel tiObj = obj as TowerInfoModel;
            // Hashes by tower id so equal entries share a hash; other objects use their own hash
            // code.
            return (tiObj != null && tiObj.Tower != null) ? tiObj.Tower.Id.GetHashCode() : obj.GetHashCode();
        }
    }
}
