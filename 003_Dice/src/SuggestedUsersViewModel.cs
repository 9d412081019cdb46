/*
 * Drives a stack of suggested-user cards. It publishes the Buddy-type users from the
 * suggested-users manager and tracks the top card as the current user, exposing that user's name,
 * score, online status and up to two trait icons as bound properties. Play and pass each start a
 * card fade-out. The card's completion event comes back as a domain event, and a routine then
 * plays that user if needed, pops the card and decides whether to ask the manager for more. While
 * the stack is empty, a coroutine shows the time left until the next refresh each second and
 * requests the refresh when it is due.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Dice.Client.StatsResponseExtensions;
using Facebook.Unity;
using RentaFen;
using UnityEngine;
using UnityEngine.Events;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SuggestedUsersViewModel : ViewModel
{
    /// <summary>
    /// A last login less than this many minutes ago counts as online in CurrentUserOnline. For
    /// example, 9.5 minutes ago is online and 10 minutes is not.
    /// </summary>
    private const int UserOnlineTimeMinutes = 10;

    /// <summary>
    /// The card stack. Its Current card is the user on show, and its layout is switched off while a
    /// card fades out.
    /// </summary>
    [SerializeField]
    private FadeStack _friendsStack;

    [SerializeField]
    private Transform _playButton;

    [SerializeField]
    private Transform _passButton;

    /// <summary>
    /// Receives the FadeStackSwap trigger whenever a play or pass begins.
    /// </summary>
    [SerializeField]
    private Animator _animator;

    private Dice.Client.Modules.Game.SuggestedUsersManager _suggestedUsersManager;
    private Dice.Client.TextureManager _textureManager;
    private SuggestedUser _currentUser;
    private int _averageScore;
    private Sprite _traitOneIcon;
    private Sprite _traitTwoIcon;
    private string _traitOneText;
    private string _traitTwoText;
    private bool _hasTraitOne;
    private bool _hasTraitTwo;
    /// <summary>
    /// Handle of the running TimerUpdateRoutine, or null. CheckTimerCoroutine starts a new routine
    /// only when this is null, so every place that ends the routine clears it.
    /// </summary>
    private Coroutine _updateTimerRoutine;
    private bool _isCreatingGame;
    /// <summary>
    /// Number of cards published by the last OnSuggestedUsersReady, lowered by one per pop. Below
    /// 3, SuggestedUsersNeedReload becomes true.
    /// </summary>
    private int _promotedUsersCount;
    /// <summary>
    /// Buddy users captured on a manager change and waiting to be published. OnSuggestedUsersReady
    /// swaps this for an empty sequence once it has counted them.
    /// </summary>
    private IEnumerable<SuggestedUser> _newPromotedUsers;

    protected override void Start()
    {
        base.Start();

        _textureManager = CommonServiceFactory.GetService<Dice.Client.TextureManager>();
        _suggestedUsersManager = CommonServiceFactory.GetService<Dice.Client.Modules.Game.SuggestedUsersManager>();
        // Subscribed before the availability check, so a list that arrives right after Start still
        // reaches the change handler.
        _suggestedUsersManager.OnPropertyChanged += _suggestedUsersManager_PropertyChanged;
        // If the manager already holds users, they are published now. Otherwise only the current
        // property values are pushed, and the change handler does the publishing later.
        if (_suggestedUsersManager.AreSuggestedUsersAvailable)
        {
            _newPromotedUsers = PromotedUsers;
            OnSuggestedUsersReady();
        }
        else
        {
            RaiseAllPropertiesChanged();
        }

        // Each card raises this event when its fade-out ends, which completes the play or pass
        // started in PlayCurrent or PassCurrent.
        DomainEvents.RegisterDomainEventHandler<SuggestedUserViewModel.PassFadeOutAnimationCompleteEvent>(HandlePostFadeOutAnimation);

        // Name is computed on every read, so here it is only re-raised when a version change is
        // reported.
        RegisterVersionChangeHandler(evt =>
        {
            RaisePropertyChanged("Name", Name);
        });
    }

    /// <summary>
    /// A new user list or a new refresh time both re-capture the Buddy users and republish them,
    /// which also resets _promotedUsersCount.
    /// </summary>
    private void _suggestedUsersManager_PropertyChanged(string propName)
    {
        if (propName == "SuggestedUsers" || propName == "NextTimeUsersAvailable")
        {
            _newPromotedUsers = PromotedUsers;
            OnSuggestedUsersReady();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // _suggestedUsersManager is only assigned in Start, which may not have run before the
        // object is destroyed.
        if (_suggestedUsersManager != null)
        {
            _suggestedUsersManager.OnPropertyChanged -= _suggestedUsersManager_PropertyChanged;
        }
    }

    private IEnumerator PostFadeOutAnimationRoutine(SuggestedUserViewModel.PassFadeOutAnimationCompleteEvent evt)
    {
        //wait for friends stack to stabilze with new-data changes
        yield return null;

        // For a play, the card being played is still the stack's Current here, because Pop only
        // happens below.
        if (evt.IsPlay)
        {
            var currentViewModel = _friendsStack.Current as SuggestedUserViewModel;
            PostPlayUpdate(currentViewModel);
        }

        // PlayCurrent and PassCurrent switched layout off for the fade. It is switched back on
        // before the card is popped.
        _friendsStack.AllowLayout(true);
        _friendsStack.Pop();
        // The count and the current user are updated after the pop, so both reflect the new top
        // card.
        _promotedUsersCount--;
        UpdateCurrentUser();
        RaisePropertyChanged("SuggestedUsersAvailable", SuggestedUsersAvailable);
        RaisePropertyChanged("SuggestedUserTimeAvailable", SuggestedUserTimeAvailable);
        CheckTimerCoroutine();

        // Runs last so that it sees the count and availability left after this pop.
        PostPassPlayUpdate();
    }

    /// <summary>
    /// The countdown runs only while the stack is out of users and the object is active in the
    /// hierarchy, since Unity can't start coroutines on inactive objects. In every other case a
    /// running countdown is stopped.
    /// </summary>
    private void CheckTimerCoroutine()
    {
        if (SuggestedUsersAvailable == false && this.gameObject.activeInHierarchy)
        {
            if (_updateTimerRoutine == null)
            {
                _updateTimerRoutine = StartCoroutine(TimerUpdateRoutine());
            }
        }
        else if (_updateTimerRoutine != null)
        {
            StopCoroutine(_updateTimerRoutine);
            _updateTimerRoutine = null;
        }
    }

    /// <summary>
    /// Loops while a refresh time exists and republishes the countdown text once per second.
    /// </summary>
    private IEnumerator TimerUpdateRoutine()
    {
        while (SuggestedUserTimeAvailable)
        {
            RaisePropertyChanged("SuggestedUserTimeAvailableString", SuggestedUserTimeAvailableString);
            yield return new WaitForSeconds(1f);
            // Checked after the wait, so the text can read "Now" for up to a second before the
            // refresh is requested. The routine then ends and clears its own handle.
            if (_suggestedUsersManager.NextRefresh.Value <= NetworkService.ApproximateServerTime)
            {
                _suggestedUsersManager.UpdateSuggestedUsers(false);
                _updateTimerRoutine = null;
                yield break;
            }
        }

        // Clearing the handle on a normal exit lets CheckTimerCoroutine start a new routine later.
        _updateTimerRoutine = null;
    }

    /// <summary>
    /// Only starts the sequence. Layout is frozen and the card fades out with true for play. The
    /// game itself is started from PostFadeOutAnimationRoutine once the card reports the fade is
    /// done.
    /// </summary>
    public void PlayCurrent()
    {
        var currentViewModel = _friendsStack.Current as SuggestedUserViewModel;
        if (currentViewModel != null)
        {
            _friendsStack.AllowLayout(false);
            var current = _friendsStack.Current as SuggestedUserViewModel;
            current.PlayFadeOutAnimation(true);
            _animator.SetTrigger("FadeStackSwap");
        }
    }

    /// <summary>
    /// Same as PlayCurrent, but the card is told false, so the completion routine only pops it.
    /// </summary>
    public void PassCurrent()
    {
        var currentViewModel = _friendsStack.Current as SuggestedUserViewModel;
        if (currentViewModel != null)
        {
            _friendsStack.AllowLayout(false);
            var current = _friendsStack.Current as SuggestedUserViewModel;
            current.PlayFadeOutAnimation(false);
            _animator.SetTrigger("FadeStackSwap");
        }
    }

    public bool IsCreatingGame
    {
        get { return _isCreatingGame; }
        set
        {
            _isCreatingGame = value;
            // Raised on every assignment, even when the value is unchanged.
            RaisePropertyChanged("IsCreatingGame", _isCreatingGame);
        }
    }

    private void PlayUser(SuggestedUserViewModel userViewModel)
    {
        if (userViewModel == null)
        {
            return;
        }

        // Facebook-type users and any user carrying an invite token go through the invite flow.
        // All other users get a direct game by user id.
        if (userViewModel.SuggestedUser.Type == SuggestedUserType.Facebook || !string.IsNullOrEmpty(userViewModel.SuggestedUser.InviteToken))
        {
            InviteFriend(userViewModel.SuggestedUser.InviteToken);
        }
        else
        {
            // Stays true until HandleGameCreated runs, which clears it whether or not creation
            // succeeded.
            IsCreatingGame = true;
            CommonServiceFactory.GetService<Dice.Client.Modules.Game.GamesManager>().CreateGame(userViewModel.SuggestedUser.Id, StartContext.SuggestedUsers, HandleGameCreated);
        }
    }

    private void HandleGameCreated(Error error, Dice.Client.Modules.Game.Game game)
    {
        IsCreatingGame = false;
        // On an error or a null game, nothing is shown and no alert is raised here.
        if ((error == null) && (game != null))
        {
            UpdateCurrentUser();

            PVPGameBoardViewModel view = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
            view.Game = game;
            view.Show(false);
        }
    }

    private void PostPlayUpdate(SuggestedUserViewModel current)
    {
        PlayUser(current);
    }

    private void InviteFriend(string token)
    {
        var user = new InvitableFriendDto();
        user.InviteToken = token;

        var fbManager = CommonServiceFactory.GetService<FacebookManager>();
        fbManager.InviteFriend(user, gameResponse =>
        {
            // A cancelled invite gets the same error alert as a failed one.
            if (gameResponse.Error != null || gameResponse.Cancelled)
            {
                var alertEvent = new AlertEvent();
                alertEvent.Title = LocalizationManager.GetString("GameCreateError", "Sorry!",
                                                                 "Shown when a game has failed to be created per failed response from the server");
                alertEvent.Message = LocalizationManager.GetString("GameCreateErrorMessage",
                                                                   "We ran into an error while starting your game on our servers. Please try again in a moment.",
                                                                   "Shown when a game has failed to be created per failed response from the server.");
                DomainEvents.Raise(alertEvent);
            }
            else if (gameResponse.To != null && gameResponse.To.NullSafeCount() > 0)
            {
                string phantomUserId = gameResponse.To.First();
                StartPhantomGame(phantomUserId);
            }
        });
    }

    private void StartPhantomGame(string phantomUserId)
    {
        // The popup is created before the request is queued. It is released in the callback,
        // before EnterGame looks at the response.
        var indentPopup = new IndeterminateOperationPopup();
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePhantomGame(phantomUserId, 
            PhantomUserType.Facebook, StartContext.InviteFlow, gameResponse =>
        {
            indentPopup.ReleaseReservation();
            EnterGame(gameResponse);
        });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// When a GetGameResponse from the server has been obtained
    /// enter the game with the existing data if there is no error, else show an error message
    /// </summary>
    private void EnterGame(Response<GameGetResponse> gameResponse)
    {
        if (gameResponse.Error != null)
        {
            var alertEvent = new AlertEvent();
            alertEvent.Title = LocalizationManager.GetString("GameCreateError", "Sorry!",
                                                             "Shown when a game has failed to be created per failed response from the server");
            alertEvent.Message = LocalizationManager.GetString("GameCreateErrorMessage",
                                                               "We ran into an error while starting your game on our servers. Please try again in a moment.",
                                                               "Shown when a game has failed to be created per failed response from the server.");
            DomainEvents.Raise(alertEvent);
        }
        else if (gameResponse.Data != null)
        {
            var transitionPopup = new IndeterminateOperationPopup();
            // A second popup covers downloading the full game by its id. It is released first in
            // the callback, before the result is checked.
            CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, delegate(Error error, Dice.Client.Modules.Game.Game game)
            {
                transitionPopup.ReleaseReservation();

                // A null game without an error is logged as unexpected, then handled like an error
                // with the open-game alert.
                if ((error != null) || (game == null))
                {
                    if (game == null)
                    {
                        Debug.LogError("Null received for GetGame even though there was no error reported");
                    }
                    var alertEvent = new AlertEvent();
                    alertEvent.Title = LocalizationManager.GetString("OpenGameErrorTitle");
                    alertEvent.Message = LocalizationManager.GetString("OpenGameErrorMessage");
                    DomainEvents.Raise(alertEvent);
                }
                else
                {
                    PVPGameBoardViewModel view = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                    if (view != null)
                    {
                        view.Game = game;
                        view.Show(false);
                    }
                }
            });
        }
        else
        {
            // A response with neither an error nor data is only logged, and the user sees nothing.
            Debug.Log("Got response with null data");
        }
    }

    public IEnumerable<SuggestedUser> SuggestedUsers
    {
        get { return _suggestedUsersManager.SuggestedUsers; }
    }

    public IEnumerable<SuggestedUser> PromotedUsers
    {
        // The Where filter is deferred. It runs again on each enumeration, such as each Count()
        // call on _newPromotedUsers, over the collection the manager returned when this property
        // was read.
        get { return SuggestedUsers.Where(user => user.Type == SuggestedUserType.Buddy); }
    }

    public string Name
    {
        // The presence string goes in front of the display name. With no current user, the result
        // is empty.
        get { return _currentUser != null ? _currentUser.GetPresenceString() + _currentUser.DisplayName : string.Empty; }
    }

    public int AverageScore
    {
        get { return _averageScore; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Only the completion routine turns layout back on after PlayCurrent or PassCurrent.
        // Enabling it here covers the view being shown again.
        _friendsStack.AllowLayout(true);
        CheckTimerCoroutine();
    }

    private void OnDisable()
    {

        TraitTwoTapped = false;
        TraitOneTapped = false;
        RaisePropertyChanged("TraitOneTapped", TraitOneTapped);
        RaisePropertyChanged("TraitTwoTapped", TraitTwoTapped);

        // The handle must be cleared as well as stopped. Otherwise CheckTimerCoroutine would see a
        // non-null handle after OnEnable and never restart the countdown.
        if (_updateTimerRoutine != null)
        {
            StopCoroutine(_updateTimerRoutine);
            _updateTimerRoutine = null;
        }
    }

    private void PostPassPlayUpdate()
    {
        // When the stack is empty and _newPromotedUsers still holds users, those users are
        // published. Otherwise the manager is asked to refresh (true) when the count is below 3 or
        // the stack is empty. For example, with 5 cards published, the third pop leaves the count
        // at 2 and triggers the refresh.
        if (!SuggestedUsersAvailable && _newPromotedUsers.Count() > 0)
        {
            CheckTimerCoroutine();
            OnSuggestedUsersReady();
        }
        else if(SuggestedUsersNeedReload || !SuggestedUsersAvailable)
        {
            _suggestedUsersManager.UpdateSuggestedUsers(true);
        }
    }

    public void OnSuggestionDrag(Vector2 offset)
    {
        // Horizontal drag distance maps linearly onto 0 to 1 over 100 units, in either direction.
        // An offset.x of -40 gives 0.4, and 150 is clamped to 1.
        _friendsStack.PushElementAmount = Mathf.Clamp(Mathf.Abs(offset.x) / 100f, 0f, 1f);
    }

    public void Reset()
    {
        StartCoroutine(ResetDeferred());
    }

    private IEnumerator ResetDeferred()
    {
        //wait for friends stack to stabilze with reenabling and reshowing front
        yield return null;
        _friendsStack.FloatFrameBackToFront();
    }

    private void HandlePostFadeOutAnimation(SuggestedUserViewModel.PassFadeOutAnimationCompleteEvent evt)
    {
        // Each event starts its own completion routine, so two events in quick succession run two
        // routines and pop two cards.
        StartCoroutine(PostFadeOutAnimationRoutine(evt));
    }

    private void UpdateCurrentUser()
    {
        // The stack's Current card decides who is shown. If it isn't a SuggestedUserViewModel,
        // _currentUser becomes null and Name is empty.
        var currentUserViewModel = _friendsStack.Current as SuggestedUserViewModel;
        _currentUser = currentUserViewModel != null ? currentUserViewModel.SuggestedUser : null;
        RaisePropertyChanged("Name", Name);

        if (_currentUser != null)
        {
            // Stats arrive asynchronously. AverageScore keeps its previous value until this
            // callback stores the new one.
            CommonServiceFactory.GetService<StatsManager>().FetchStatsAndXp(_currentUser.Id, true, (response) =>
            {
                _averageScore = response.GetInt("AverageScore");
                RaisePropertyChanged("AverageScore", AverageScore);
            }); 
        }

        // All trait flags are reset and raised before any icon loads, so earlier traits read as
        // absent until new icons arrive.
        HasTraitTwo = false;
        HasTraitOne = false;
        TraitTwoTapped = false;
        TraitOneTapped = false;
        RaisePropertyChanged("HasTraitOne", HasTraitOne);
        RaisePropertyChanged("HasTraitTwo", HasTraitTwo);
        RaisePropertyChanged("TraitOneTapped", TraitOneTapped);
        RaisePropertyChanged("TraitTwoTapped", TraitTwoTapped);

        // Only the first two behaviors are used. Index 0 feeds trait one, and index 1 feeds trait
        // two when there are at least two.
        if (_currentUser != null && _currentUser.Behaviors != null && _currentUser.Behaviors.Count > 0)
        {
            if (_currentUser.Behaviors.Count > 1)
            {
                // Started on MojoApplication.Instance rather than on this object, so the load
                // doesn't depend on this object being active. HasTraitTwo only turns true once a
                // non-null sprite arrives.
                MojoApplication.Instance.StartCoroutine(_textureManager.GetSprite(_currentUser.Behaviors[1].NewGameImage, delegate(Sprite tex)
                {
                    if (tex != null)
                    {
                        HasTraitTwo = true;
                        TraitTwoIcon = tex;
                        RaisePropertyChanged("HasTraitTwo", HasTraitTwo);
                    }
                }));
                _traitTwoText = _currentUser.Behaviors[1].Description;
                RaisePropertyChanged("TraitTwoText", TraitTwoText);
            }

            // Same as trait two, but for behavior 0. The description text is set right away, while
            // the icon comes later.
            MojoApplication.Instance.StartCoroutine(_textureManager.GetSprite(_currentUser.Behaviors[0].NewGameImage, delegate (Sprite tex)
            {
                if (tex != null)
                {
                    TraitOneIcon = tex;
                    HasTraitOne = true;
                    RaisePropertyChanged("HasTraitOne", HasTraitOne);
                }
            }));
            _traitOneText = _currentUser.Behaviors[0].Description;
            RaisePropertyChanged("TraitOneText", TraitOneText);
        }

        // Raised again here to cover users without behaviors. When loads finish later, the
        // callbacks raise the flags once more.
        RaisePropertyChanged("HasTraitTwo", HasTraitTwo);
        RaisePropertyChanged("HasTraitOne", HasTraitOne);
        RaisePropertyChanged("CurrentUserOnline", CurrentUserOnline);
        // The last-seen label is only recomputed when the user is not online.
        if (CurrentUserOnline == false)
        {
            RaisePropertyChanged("CurrentUserLastSeenOnlineLabel", CurrentUserLastSeenOnlineLabel);
        }
        RaisePropertyChanged("CurrentUserNearbyNow", CurrentUserNearbyNow);
        RaisePropertyChanged("SuggestedUsersAvailable", SuggestedUsersAvailable);
        RaisePropertyChanged("SuggestedUserTimeAvailable", SuggestedUserTimeAvailable);
        // Availability can change after a pop, so the countdown is checked again.
        CheckTimerCoroutine();
    }

    private void OnSuggestedUsersReady()
    {
        if (!_friendsStack.enabled)
        {
            _friendsStack.enabled = true;
        }
        
        // The captured query is raised as PromotedUsers and counted, then replaced by an empty
        // sequence, so PostPassPlayUpdate can tell it has been consumed.
        RaisePropertyChanged("PromotedUsers", _newPromotedUsers);
        _promotedUsersCount = _newPromotedUsers.Count();
        _newPromotedUsers = Enumerable.Empty<SuggestedUser>();
        RaisePropertyChanged("SuggestedUsersAvailable", SuggestedUsersAvailable);
        RaisePropertyChanged("SuggestedUserTimeAvailable", SuggestedUserTimeAvailable);
        CheckTimerCoroutine();

        // The deferred user update needs a coroutine, so it only starts while the object is
        // active.
        if (gameObject.activeInHierarchy)
        {
            CheckTimerCoroutine();
            StartCoroutine(UpdateCurrentUserDeferred());
        }
    }

    private IEnumerator UpdateCurrentUserDeferred()
    {
        //Wait for frames stack to stabilize with new-data changes
        yield return null;
        UpdateCurrentUser();
    }

    public Sprite TraitOneIcon
    {
        get { return _traitOneIcon; }
        // The previous sprite's texture is released after the change is raised, so bindings
        // already point at the new sprite when the old texture goes.
        set
        {
            var oldTraitOne = _traitOneIcon;
            _traitOneIcon = value;
            RaisePropertyChanged("TraitOneIcon", TraitOneIcon);
            if (oldTraitOne != null)
            {
                _textureManager.ReleaseTexture(oldTraitOne.texture);
            }
        }
    }

    public Sprite TraitTwoIcon
    {
        get { return _traitTwoIcon; }
        // Same release order as TraitOneIcon.
        set
        {
            var oldTraitTwo = _traitTwoIcon;
            _traitTwoIcon = value;
            RaisePropertyChanged("TraitTwoIcon", TraitTwoIcon);
            if (oldTraitTwo != null)
            {
                _textureManager.ReleaseTexture(oldTraitTwo.texture);
            }
        }
    }

    /// <summary>
    /// These setters and the ones below raise no notification. Callers raise the property change
    /// themselves after assigning.
    /// </summary>
    public string TraitOneText
    {
        get { return _traitOneText; }
        set { _traitOneText = value; }
    }

    public string TraitTwoText
    {
        get { return _traitTwoText; }
        set { _traitTwoText = value; }
    }

    public bool HasTraitOne
    {
        get { return _hasTraitOne; }
        set { _hasTraitOne = value; }
    }

    public bool HasTraitTwo
    {
        get { return _hasTraitTwo; }
        set { _hasTraitTwo = value; }
    }

    public bool CurrentUserNearbyNow
    {
        // False when there is no current user.
        get { return _currentUser != null && _currentUser.Nearby; }
    }

    public bool CurrentUserOnline
    {
        get
        {
            // Without a user or a login date, the user counts as offline.
            if (_currentUser != null && _currentUser.LastLoginDate.HasValue)
            {
                return ((NetworkService.ApproximateServerTime - _currentUser.LastLoginDate.Value).TotalMinutes < UserOnlineTimeMinutes);
            }

            return false;
        }
    }

    public string CurrentUserLastSeenOnlineLabel
    {
        get
        {
            if (_currentUser == null || !_currentUser.LastLoginDate.HasValue)
            {
                return Dice.Client.Modules.Localization.LocalizationManager.GetString("Offline", "Offline",
                                                                                      "Shown on suggested users when a user status is unknown.");
            }

            string label = Dice.Client.Modules.Localization.LocalizationManager.GetString("LastSeenSuggs", "Last Seen: {0}",
                                                                                          "shown to say how long a user has been offline.");
            // The branches choose the coarsest fitting unit. For example, 3 days 5 hours gives the
            // days text with 3, and 1 day 20 hours gives the one-day text. 5 hours gives the hours
            // text with 5, 1 hour 40 minutes gives one hour, and 50 minutes gives the minutes text
            // with 50. Exactly 7 days still shows days, and 8 or more shows Offline.
            TimeSpan t = NetworkService.ApproximateServerTime - _currentUser.LastLoginDate.Value;

            // this user hasn't been seen in too long.  return offline
            if (t.Days > 7)
            {
                return Dice.Client.Modules.Localization.LocalizationManager.GetString("Offline", "Offline",
                                                                                      "Shown on suggested users when a user status is unknown.");
            }
            else if (t.Days > 1)
            {
                return string.Format(label, string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("#DaysAgo", "{0} Days Ago",
                                                                                                                         "Shown when a user has been logged off for multiple days"), t.Days));
            }
            else if (t.Days == 1)
            {
                return string.Format(label, Dice.Client.Modules.Localization.LocalizationManager.GetString("OneDayAgo", "1 Day Ago",
                                                                                                           "Shown when a user has been logged off for one day."));
            }
            else if (t.Hours > 1)
            {
                return string.Format(label, string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("#HoursAgo", "{0} Hours Ago",
                                                                                                                         "Shown when a user has been logged off for multiple hours"), t.Hours));
            }
            else if (t.Hours == 1)
            {
                return string.Format(label, Dice.Client.Modules.Localization.LocalizationManager.GetString("OneHourAgo", "1 Hour Ago",
                                                                                                           "Shown when a user has been logged off for 1 hours"));
            }
            else
            {
                return string.Format(label, string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("#MinutesAgo", "{0} Minutes Ago",
                                                                                                                         "Shown when a user has been logged off for multiple minutes"), t.Minutes));
            }
        }
    }

    public bool SuggestedUserTimeAvailable
    {
        get
        {
            // True whenever a refresh time is known, even one already in the past.
            // TimerUpdateRoutine loops on this.
            return _suggestedUsersManager.NextRefresh != null;
        }
    }

    public string SuggestedUserTimeAvailableString
    {
        get
        {
            // Returns the remaining time as friendly text, "Now" once the time has passed, and
            // null when no refresh time is known.
            if (_suggestedUsersManager.NextRefresh != null)
            {
                if (_suggestedUsersManager.NextRefresh.Value > NetworkService.ApproximateServerTime)
                {
                    return (_suggestedUsersManager.NextRefresh.Value - NetworkService.ApproximateServerTime).FriendlyText();
                }
                else
                {
                    return Dice.Client.Modules.Localization.LocalizationManager.GetString("BuddiesAvailableNow",
                                                                                          "Now",
                                                                                          "String telling when buddies are available if they are already available.");
                }
            }
            return null;
        }
    }

    public void TapTraitOne()
    {
        // A repeated tap drops the flag to false and raises it before setting it true again, so
        // bindings see a false-to-true change every time. The other trait is always cleared.
        if (TraitOneTapped)
        {
            TraitOneTapped = false;
            RaisePropertyChanged("TraitOneTapped", TraitOneTapped);
        }

        TraitOneTapped = true;
        RaisePropertyChanged("TraitOneTapped", TraitOneTapped);

        TraitTwoTapped = false;
        RaisePropertyChanged("TraitTwoTapped", TraitTwoTapped);
    }

    public void TapTraitTwo()
    {
        // Mirrors TapTraitOne with the two traits swapped.
        if (TraitTwoTapped)
        {
            TraitTwoTapped = false;
            RaisePropertyChanged("TraitTwoTapped", TraitTwoTapped);
        }

        TraitTwoTapped = true;
        RaisePropertyChanged("TraitTwoTapped", TraitTwoTapped);

        TraitOneTapped = false;
        RaisePropertyChanged("TraitOneTapped", TraitOneTapped);
    }

    public bool TraitOneTapped { get; set; }

    public bool TraitTwoTapped { get; set; }

    public bool SuggestedUsersAvailable
    {
        get
        {
            // True while the stack still has cards, and also before it has received any data, so a
            // stack that hasn't loaded yet doesn't count as empty.
            return _friendsStack.HasValuesRemaining || !_friendsStack.HasReceivedData;
        }
    }

    public bool SuggestedUsersNeedReload
    {
        get 
        { 
            // Based on the local count, not on the stack. At 2 or fewer, PostPassPlayUpdate
            // requests a refresh.
            return _promotedUsersCount < 3; 
        }
    }

    public Transform PassButton
    {
        get { return _passButton; }
    }

    public Transform PlayButton
    {
        get { return _playButton; }
    }
}
