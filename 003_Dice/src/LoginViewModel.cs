/*
 * Runs the login screen. Show loads the Login scene and, a few frames later, pushes this view onto
 * the root view stack. HandleSegueComplete then tries to restore a previous session. If none is
 * restored, the user can sign in as a guest, by email and password, with Facebook or with Google.
 * New accounts go on to a username step. Server replies come back through callbacks and through a
 * UserLoggedInEvent handler registered in OnLoaded, which chooses between the username dialog and
 * the main menu. Long requests show a progress overlay: the same operation object is raised once
 * as Underway and again as Complete, and failures are shown by raising an AlertEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

using RentaFen;

using TorneVik.Common;
using Client = TorneVik.Client;
using Stores;
using Opencoding.CommandHandlerSystem;

/// <summary>
/// View model for the login screen. Its public void methods are commands called from the bound
/// views, and its state reaches those views through RaisePropertyChanged with each property's name
/// and new value.
/// </summary>
public class LoginViewModel : ViewModel
{
    /// <summary>
    /// Username dialog pushed when a new account has just been created. While it is the active
    /// login view, Cancel ignores it, and the back button closes it through CloseUsernameDialog,
    /// which signs the user out first.
    /// </summary>
    [SerializeField] private ViewModel _usernameViewModel;
    /// <summary>
    /// Email and password view pushed by LoginWithEmail. While it is active, the back button only
    /// transitions the overlay out and clears the active view; Cancel also pops it.
    /// </summary>
    [SerializeField] private ViewModel _emailSignInViewModel;
    /// <summary>
    /// Dimming overlay shown behind either sub-view. Every use checks it for null, so the screen
    /// works without one. Its active state decides whether Transition or TransitionOut is called,
    /// so it is never shown or hidden twice in a row.
    /// </summary>
    [SerializeField] private ViewModel _overlayBackgroundViewModel;
    
    /// <summary>
    /// Sub-view currently shown above this screen, or null when the login screen itself is showing.
    /// The back handler also compares it with the view stack's Current before acting, so the two
    /// must stay in step whenever a sub-view is pushed or popped.
    /// </summary>
    private ViewModel _activeLoginView;
    /// <summary>
    /// Set by SubmitLogin on every press and exposed to the view, so field errors can stay hidden
    /// until the user has tried once.
    /// </summary>
    private bool _hasAttemptedEmail;
    /// <summary>
    /// Set once a password has been checked or a login reply has arrived, whatever the result.
    /// </summary>
    private bool _hasAttemptedPassword;
    /// <summary>
    /// Written by ValidatePassword and rewritten by the login callbacks; the view reads it through
    /// IsPasswordValid.
    /// </summary>
    private bool _isPasswordValid;
    /// <summary>
    /// While true, a UserLoggedInEvent for a new user opens the username dialog rather than the
    /// main menu. Present and LoginAsGuest set it to true, and only a successful email login or
    /// create sets it to false.
    /// </summary>
    private bool _isNewAccount = true;
    /// <summary>
    /// Set when the flow reaches the main menu, either from the login handler or after a username
    /// is saved; the same value is mirrored into AuthenticationManager.
    /// </summary>
    private bool _hasCompletedLogin;
    /// <summary>
    /// View passed to Show; only the Facebook connect path for a signed-in user pops back to it.
    /// </summary>
    private ViewModel _from;
    /// <summary>
    /// Callback passed to Show; it is invoked only after that Facebook connect path, never after
    /// email, guest or Google sign-in.
    /// </summary>
    private Action _onLoggedIn;
    /// <summary>
    /// Trimmed email from the EmailAddress setter; null until the field is first set, and reset to
    /// null by Present.
    /// </summary>
    private string _emailAddress = null;
    private bool _enableGuest = true;
    /// <summary>
    /// Name shown as a hint in the username field, taken from the account's current name.
    /// </summary>
    private string _usernamePlaceholder = null;

    /// <summary>
    /// Stops the exit alert from opening twice. Accepting clears it at once, and dismissing clears
    /// it a tenth of a second later through ResetExitDialogDeferred.
    /// </summary>
    private bool _isDisplayingExitDialog = false;

    /// <summary>
    /// Base address for ForgotPassword, which may append the entered email as an escaped query
    /// parameter.
    /// </summary>
    public static readonly String forgotPasswordURL = "http://www.playpals.example/forgotpassword";

    /// <summary>
    /// Guest user saved by SubmitLogin just before it logs out, so that UserService.Restore can
    /// bring the guest back if the email login fails.
    /// </summary>
    private DeviceUserDto _guestUser;
    /// <summary>
    /// One-shot flag. The UserLoggedInEvent handler clears it when it meets it and returns without
    /// navigating.
    /// </summary>
    private bool _didRevertToGuest;
    /// <summary>
    /// False by default. Only the allowemailcreate console command sets it, and nothing clears it.
    /// When set, SubmitLogin calls Create instead of Login for users who are not signed in as a
    /// guest.
    /// </summary>
    private bool _allowEmailAccountCreate = false;
    /// <summary>
    /// Backs IsInteractable. It starts false and is set true only once HandleSegueComplete has
    /// settled auto-login.
    /// </summary>
    private bool _isInteractable;

    /// <summary>
    /// Both handlers are kept so that HandleSegueComplete can unregister them before destroying
    /// this object; without that, the closures would outlive the screen.
    /// </summary>
    private IDomainEventHandler<Dice.Client.Modules.UI.HardwareBackEvent> _hardwareBackDomainEventHandler;
    private IDomainEventHandler<TorneVik.Client.Services.UserLoggedInEvent> _userLoggedInDomainEventHandler = null;

    /// <summary>
    /// Registers this instance as the LoginViewModel service, which PresentDeferred looks up later,
    /// and subscribes to hardware back presses and user logins. Both subscriptions stay in place
    /// until HandleSegueComplete finds the object inactive.
    /// </summary>
    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register<LoginViewModel>(this);

        _hardwareBackDomainEventHandler = Client.Services.DomainEvents.RegisterDomainEventHandler<Dice.Client.Modules.UI.HardwareBackEvent>((evt) =>
        {
            // With no sub-view open, nobody signed in, no exit alert showing and no tutorial
            // running, back asks whether to leave the app. The 0.1 s Invoke calls ShowExitDialog
            // by its name as a string, so that method must keep the name ShowExitDialog.
            if (_activeLoginView == null && !CommonServiceFactory.GetService<Client.Services.UserService>().IsLoggedIn && !_isDisplayingExitDialog && !NewUserExperienceManager.IsTutorial)
            {
                Invoke("ShowExitDialog", 0.1f);
            }
            else
            {
                // Otherwise back closes whichever sub-view is both on top of the stack and
                // recorded as active. Closing the username dialog this way also signs the user
                // out.
                if (CommonServiceFactory.GetService<RootViewStack>().Current == _usernameViewModel && _activeLoginView == _usernameViewModel)
                {
                    CloseUsernameDialog();
                }

                if (CommonServiceFactory.GetService<RootViewStack>().Current == _emailSignInViewModel && _activeLoginView == _emailSignInViewModel)
                {
                    // The email view is not popped on this path; only the overlay is sent out and
                    // the active view cleared.
                    if (_overlayBackgroundViewModel != null && _overlayBackgroundViewModel.gameObject.activeSelf)
                    {
                        _overlayBackgroundViewModel.TransitionOut();

                        _activeLoginView = null;
                    }
                }
            }
        });
                
        _userLoggedInDomainEventHandler = Client.Services.DomainEvents.RegisterDomainEventHandler<Client.Services.UserLoggedInEvent>((evt) =>
        {
            // Logins that happen while this screen is inactive are ignored, so sign-ins made
            // elsewhere in the app do not move this screen.
            if (gameObject.activeInHierarchy)
            {
                if (_didRevertToGuest)
                {
                    _didRevertToGuest = false;
                    return;
                }

                if (_isNewAccount && evt.IsNewUser)   // starting new game, call username dialog instead
                {
                    // The new user's current name becomes the username field's hint, and the view
                    // is told about it before the dialog appears.
                    _usernamePlaceholder = Singleton<Client.Services.UserService>.Instance.User.Name;
                    RaisePropertyChanged("UsernamePlaceholder", UsernamePlaceholder);

                    // Any open sub-view, such as the email view, is popped first so that only the
                    // username dialog sits above this screen.
                    if (_activeLoginView != null)
                    {
                        CommonServiceFactory.GetService<RootViewStack>().Pop();
                        _activeLoginView = null;
                    }

                    // The overlay is shown only if it is hidden. When coming from the email view
                    // it is usually still showing and is left as it is.
                    if (_overlayBackgroundViewModel != null && !_overlayBackgroundViewModel.gameObject.activeSelf)
                    {
                        _overlayBackgroundViewModel.Transition();
                    }

                    CommonServiceFactory.GetService<RootViewStack>().Push(_usernameViewModel);

                    _activeLoginView = _usernameViewModel;
                }
                else    // login success, back to main menu
                {
                    // Marks the flow finished here and in AuthenticationManager, pops the stack
                    // back to the main menu, ends the tutorial state and starts the new-game
                    // guidance. UpdateUsername ends its success path with the same steps.
                    _hasCompletedLogin = true;
                    CommonServiceFactory.GetService<Dice.Client.AuthenticationManager>().HasCompletedLogin = true;
                    CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);

                    NewUserExperienceManager.IsTutorial = false;
                    NewUserExperienceManager.StartNewGameNUX();
                    NewUserExperienceManager.HideIfViewNotActive(CommonServiceFactory.GetService<Views>().MainMenu);
                }
            }
        });
    }

    /// <summary>
    /// Loads the Login scene synchronously, then starts a coroutine that presents the screen a few
    /// frames later. The caller's view and callback travel with the coroutine until Present stores
    /// them.
    /// </summary>
    public static void Show(ViewModel from, Action onLoggedIn, bool enableGuestLogin = true)
    {
        CommonServiceFactory.GetService<Dice.Client.SceneLoader>().LoadSceneImmediate("Login");
        MojoApplication.StartApplicationCoroutine(PresentDeferred(from, onLoggedIn, enableGuestLogin));
    }

    private static IEnumerator PresentDeferred(ViewModel from, Action onLoggedIn, bool enableGuestLogin = true)
    {
        // Waits three frames before asking the service factory for the LoginViewModel that the
        // loaded scene's OnLoaded registers.
        for (int i = 0; i < 3; i++) yield return null;

        CommonServiceFactory.GetService<LoginViewModel>().Present(from, onLoggedIn, enableGuestLogin);
    }

    /// <summary>
    /// Resets every per-attempt field so that each visit starts clean, stores the caller's view,
    /// callback and guest setting, hides an overlay left showing from an earlier visit, then pushes
    /// this view.
    /// </summary>
    public void Present(ViewModel from, Action onLoggedIn, bool enableGuestLogin = true)
    {
        _hasAttemptedEmail = _hasAttemptedPassword = _isPasswordValid = _hasCompletedLogin = false;
        _isNewAccount = true;
        _emailAddress = _usernamePlaceholder = null;
        _from = from;
        _enableGuest = enableGuestLogin;

        // Sent right away so the guest button matches the new setting before the view appears.
        RaisePropertyChanged("EnableGuestLogin", EnableGuestLogin);

        _onLoggedIn = onLoggedIn;

        if (_overlayBackgroundViewModel != null && _overlayBackgroundViewModel.gameObject.activeSelf)
        {
            _overlayBackgroundViewModel.gameObject.SetActive(false);
        }

        CommonServiceFactory.GetService<RootViewStack>().Push(this, true, true);
    }

    /// <summary>
    /// Raises a confirm alert asking whether to exit. Accepting on Android moves the app's task to
    /// the background through the current Unity activity's moveTaskToBack instead of ending the
    /// process; on every other platform it calls Application.Quit.
    /// </summary>
    public void ShowExitDialog()
    {
        _isDisplayingExitDialog = true;

        Dice.Client.Modules.UI.AlertEvent alertEvent = new Dice.Client.Modules.UI.AlertEvent();
        alertEvent.Title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
            "ExitApplicationTitle",
            "Exit?", "The title of the exit popup"
        );

        alertEvent.Message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
            "ExitApplicationBody",
            "Would you like to exit?", "The body of the exit popup"
        );

        alertEvent.ActionLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
            "ExitYes",
            "Exit", "The yes button label for the exit popup"
        );

        alertEvent.DeclineLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
            "ExitNo",
            "Cancel", "The no button label for the exit popup"
        );

        alertEvent.OnAccept = () =>
        {
            _isDisplayingExitDialog = false;

            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                jo.Call<bool>("moveTaskToBack", true);
            }
            else
            {
                Application.Quit();
            }

        };

        alertEvent.OnDismiss = () =>
        {
            // Clearing is delayed 0.1 s, so during that moment another back press still sees the
            // alert as open and does not queue a second one.
            Invoke("ResetExitDialogDeferred", 0.1f);
        };
        alertEvent.IsConfirm = true;
        Client.Services.DomainEvents.Raise<Dice.Client.Modules.UI.AlertEvent>(alertEvent);
    }

    /// <summary>
    /// Raises ModalActiveEvent with IsActive true while this screen is enabled. OnDisable raises
    /// the matching false, so listeners see each pair balanced.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        var modalEvent = new Dice.Client.ModalActiveEvent();
        modalEvent.IsActive = true;

        Client.Services.DomainEvents.Raise(modalEvent);
    }

    private void OnDisable()
    {
        var modalEvent = new Dice.Client.ModalActiveEvent();
        modalEvent.IsActive = false;

        Client.Services.DomainEvents.Raise(modalEvent);
    }

    void ResetExitDialogDeferred()
    {
        _isDisplayingExitDialog = false;
    }
    
    /// <summary>
    /// Runs when a view transition ends. If this object is no longer active, the screen has been
    /// dismissed: both handlers are unregistered, the object destroyed and a resource unload
    /// scheduled. Otherwise, unless someone is already signed in, it asks the user service for a
    /// previous session.
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        if (!isActiveAndEnabled)
        {
            Client.Services.DomainEvents.UnregisterDomainEventHandler(_hardwareBackDomainEventHandler);
            Client.Services.DomainEvents.UnregisterDomainEventHandler(_userLoggedInDomainEventHandler);

            Destroy(gameObject);
            MojoApplication.ScheduleUnloadResources();

            return;
        }

        var userService = CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>();

        // Try to restore the last session.
        if (!userService.IsLoggedIn)
        {
            // No error while the user is still signed out means a saved session was found. The
            // user is asked to confirm it, and the response's DisplayName fills the title and body
            // through string.Format's {0}.
            userService.AttemptAutoLogin((response, error) =>
            {
                if (error == null && userService.IsLoggedIn == false)
                {
                    var alertEvent = new Dice.Client.Modules.UI.AlertEvent();
                    alertEvent.Title = string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString(
                      "AutoLoginTitle",
                      "Welcome back, {0}", "The title of the autologin popup"
                  ), response.DisplayName);


                    alertEvent.Message = string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString(
                      "AutoLoginBody",
                      "Looks like you have previously used this device to play PlayPals games.  Would you like to log in as {0}?", "The body of the autologin popup"
                  ), response.DisplayName);

                    alertEvent.ActionLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                      "AutoLoginYes",
                      "Log me in", "The yes button label for the autologin popup"
                  );

                    alertEvent.DeclineLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                      "AutoLoginNo",
                      "That's not me", "The no button label for the autologin popup"
                  );

                    alertEvent.OnAccept = () =>
                    {
                        // Accepting shows a progress overlay while AutoLogin runs with the found
                        // response. The callback completes the overlay; a failure only logs a
                        // warning and shows an alert, leaving the user on this screen to sign in
                        // another way.
                        var op = new Dice.Client.IndeterminateOperation()
                        {
                            CurrentStatus = Dice.Client.IndeterminateOperation.Status.Underway,
                            Text = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                              "AutoLoggingIn",
                              "Logging in...", "The text for indeterminate overlay while logging in with autologin"
                          )
                        };

                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent()
                        {
                            Operation = op
                        });

                        userService.AutoLogin(response, (loginError) =>
                        {
                            op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;

                            Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent()
                            {
                                Operation = op
                            });

                            if (loginError != null)
                            {
                                Debug.LogWarning("Autologin failed: " + loginError);

                                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                    "AutoLoginErrorTitle",
                                    "Oooops...", "The title of an alert dialog that shows an autologin error to the user"
                                );
                                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                    "AutoLoginErrorMessage",
                                    "Unable to login with your old account. Please enter your username and password instead.", "The message of an alert dialog that shows an autologin error to the user"
                                );

                                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                                {
                                    Title = title,
                                    Message = message
                                });
                            }
                        });

                        // Interaction is turned back on at once, without waiting for AutoLogin to
                        // reply.
                        IsInteractable = true;
                    };
                    // Declining, like an error or no saved session, goes on to the one-time
                    // platform default login.
                    alertEvent.OnDismiss = () =>
                    {
                        IsInteractable = true;
                        this.TryPlatformDefaultLogin();
                    };
                    alertEvent.IsConfirm = true;
                    Client.Services.DomainEvents.Raise(alertEvent);
                }
                else
                {
                    IsInteractable = true;
                    this.TryPlatformDefaultLogin();
                }

            });
        }
        else
        {
            // Someone is already signed in, so there is nothing to restore and the screen just
            // becomes usable.
            IsInteractable = true;
        }
    }

    #region Properties

    /// <summary>
    /// The setter trims the value, checks it with EmailValidator, stores a localized error or null,
    /// then notifies the view of both the error and IsEmailValid. A null value is stored as null
    /// and passed to the validator unchanged.
    /// </summary>
    public string EmailAddress
    {
        get { return _emailAddress; }
        set
        {
            _emailAddress = value;

            if (_emailAddress != null)
            {
                _emailAddress = _emailAddress.Trim();
            }

            if (!EmailValidator.IsEmailValid(_emailAddress))
            {
                EmailAddressError = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "EmailErrorMessage",
                    "Please enter a valid email address.", "The message of an alert dialog that shows an email error to the user"
                );
            }
            else
            {
                EmailAddressError = null;
            }

            RaisePropertyChanged("EmailAddressError", EmailAddressError);
            RaisePropertyChanged("IsEmailValid", IsEmailValid);
        }
    }


    /// <summary>
    /// Plain property filled by the view's binding. ValidatePassword and every login call read it
    /// directly.
    /// </summary>
    public string Password
    {
        get;
        set;
    }

    public string Username
    {
        get;
        set;
    }

    public string EmailAddressError
    {
        get;
        set;
    }

    public string UsernamePlaceholder
    {
        get { return _usernamePlaceholder; }
    }

    /// <summary>
    /// Navigation stays locked while nobody is signed in. The setter ignores writes, so the value
    /// always follows the user service.
    /// </summary>
    public override bool IsNavigationLocked
    {
        get { return (!Client.Services.UserService.Instance.IsLoggedIn); }
        set { }
    }

    public bool IsEmailValid
    {
        // A null email counts as invalid even with no error text, which is the state before the
        // field is first set.
        get { return EmailAddress != null && String.IsNullOrEmpty(EmailAddressError); }
    }

    public bool IsPasswordValid
    {
        get { return _isPasswordValid; }
    }

    public bool HasAttemptedEmail
    {
        get { return _hasAttemptedEmail; }
    }

    public bool HasAttemptedPassword
    {
        get { return _hasAttemptedPassword; }
    }

    public bool HasCompletedLogin
    {
        get { return (_hasCompletedLogin); }
    }

    public bool EnableGuestLogin
    {
        get { return (_enableGuest); }
    }

    public bool EnableGoogleLogin
    {
        // Constant, so the view always offers the Google button.
        get { return true; }
    }

    #endregion

    #region Commands

    public void LoginFacebook()
    {
        DoFacebookLogin();
    }

    /// <summary>
    /// Two paths. A signed-in user links Facebook to the current account, then returns to the view
    /// given to Show and runs its callback. A signed-out user signs in to Facebook, and the
    /// resulting access token is used to log in or create an account on the server.
    /// </summary>
    void DoFacebookLogin()
    {
        var facebookMgr = CommonServiceFactory.GetService<FacebookManager>();
        var userService = CommonServiceFactory.GetService<Client.Services.UserService>();

        if (userService.IsLoggedIn)
        {
            facebookMgr.ConnectCurrentAccount(true, null, null, () =>
           {
               if (facebookMgr.IsConnected)
               {
                   // A live Facebook link means the account is no longer flagged as a guest.
                   Dice.Client.AuthenticationManager.SetGuestLogin(false);
               }

               CommonServiceFactory.GetService<RootViewStack>().Pop(_from);

               if (_onLoggedIn != null)
               {
                   _onLoggedIn();
               }
           });
        }
        else
        {
            facebookMgr.Login(true, null, () =>
           {
               // Each branch below calls ReleaseReservation on this popup: after the server
               // replies, or at once when there is no token.
               IndeterminateOperationPopup popup = new IndeterminateOperationPopup();

               // No access token means the Facebook step was cancelled or failed, and only the
               // busy popup is released.
               if (!String.IsNullOrEmpty(facebookMgr.AccessToken))
               {
                   userService.LoginOrCreate(SsoType.Facebook, facebookMgr.AccessToken, (err) =>
                   {
                       popup.ReleaseReservation();

                       // The server's own error message is shown under a localized title, and the
                       // user stays on this screen.
                       if (err != null)
                       {
                           string title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
               "LoginErrorTitle",
               "Unable to Login", "The title of an alert dialog that shows a login error to the user"
           );

                           var alertEvent = new Dice.Client.Modules.UI.AlertEvent();
                           alertEvent.Title = title;
                           alertEvent.Message = err.Message;

                           Client.Services.DomainEvents.Raise(alertEvent);
                       }
                       else if (facebookMgr.IsConnected)
                       {
                           // The guest flag is cleared only when the Facebook link is live after
                           // the server login succeeds.
                           Dice.Client.AuthenticationManager.SetGuestLogin(false);
                       }
                   });
               }
               else
               {
                   popup.ReleaseReservation();
               }
           });
        }
    }

    /// <summary>
    /// Tries Google sign-in at most once per device. The PlayerPrefs key is written before the
    /// attempt, so an attempt that fails or is cancelled is not repeated on later visits; deleting
    /// the key allows one more.
    /// </summary>
    void TryPlatformDefaultLogin()
    {
        if (!PlayerPrefs.HasKey("PlatformDefaultLoginAttempted"))
        {
            PlayerPrefs.SetInt("PlatformDefaultLoginAttempted", 1);
            LoginGooglePlay();
        }
    }

    /// <summary>
    /// Connects to Google for an email and token; if either is missing it just logs and stops. A
    /// signed-in user has the Google email attached to the current account, and anyone else uses
    /// the token to log in or create an account.
    /// </summary>
    public void LoginGooglePlay()
    {
        var userService = CommonServiceFactory.GetService<Client.Services.UserService>();

        CommonServiceFactory.GetService<Dice.Client.GoogleAuthManager>().Connect((email, token) =>
        {
            if (String.IsNullOrEmpty(email) || String.IsNullOrEmpty(token))
            {
                Debug.Log("Got no token or email from Google");
                return;
            }

            Debug.Log("Logging in with Google token");

            if (userService.IsLoggedIn)
            {
                // The first callback receives a handler that must be answered with the user's
                // choice: the alert's accept passes true and its dismiss passes false.
                CommonServiceFactory.GetService<Client.Services.UserService>().AttachGooglePlayEmail(token, email, SsoType.Google, (response, handler) =>
                {
                    Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                    {
                        Title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "GoogleSwitchingAccountsTitle",
                            "Switching accounts", "The title of a popup warning the user that if he connects to Google he will be switching to an existing account"
                        ),
                        Message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "GoogleSwitchingAccountsBody",
                            "You are logging into an existing PlayPals account. Your guest games will be lost.", "Message for when a user is logged in as a guest and we prompt to switch accounts"
                        ),
                        ActionLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "ConnectToGoogleActionLabel",
                            "Connect", "Label on button to allow user to connect to Google"
                        ),
                        DeclineLabel = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "ConnectToGoogleDeclineLabel",
                            "Later", "Label on button to allow user to not connect to Google"
                        ),
                        OnAccept = () =>
                        {
                            handler(true);
                        },
                        OnDismiss = () =>
                        {
                            handler(false);
                        },
                        IsConfirm = true
                    });
                },
                (error) =>
                {
                    // Errors other than a user cancelling the operation raise the Google connect
                    // failure alert.
                    if (error != null && error != Errors.General.UserCancelledOperation)
                    {
                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                "GoogleConnectAccountErrorTitle",
                                "Oops...", "The title of an alert box showing an error when the user tried to connect a Google account to his PlayPals account"
                            ),
                            Message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                "GoogleConnectAccountErrorBodyV2",
                                "We failed to connect your Google account to your PlayPals account", "The body of an alert box showing an error when the user tried to connect a Google account to his PlayPals account"
                            )
                        });
                    }
                    else
                    {
                        Dice.Client.AuthenticationManager.SetGuestLogin(false);
                    }
                });
            }
            else
            {
                userService.LoginOrCreate(SsoType.Google, token, (err) =>
                {

                });
            }
        });
    }

    /// <summary>
    /// Closes an open email view together with its overlay. It does nothing when no sub-view is
    /// open, or when the username dialog is open, which only CloseUsernameDialog or the back button
    /// closes.
    /// </summary>
    public void Cancel()
    {
        if (_activeLoginView != null)
        {
            if (_activeLoginView == _usernameViewModel)
            {
                return;
            }

            if (_overlayBackgroundViewModel != null && _overlayBackgroundViewModel.gameObject.activeSelf)
            {
                _overlayBackgroundViewModel.TransitionOut();
            }

            CommonServiceFactory.GetService<RootViewStack>().Pop();

            _activeLoginView = null;
        }
    }

    /// <summary>
    /// Leaves the username step by signing out of the user service and Facebook when someone is
    /// signed in. The stack is popped only if the username dialog is the active view, but the
    /// active view is cleared either way.
    /// </summary>
    public void CloseUsernameDialog()
    {
        if (_activeLoginView != null)
        {
            if (Client.Services.UserService.Instance.IsLoggedIn)
            {
                Client.Services.UserService.Instance.Logout();
                CommonServiceFactory.GetService<FacebookManager>().Logout();
            }

            if (_activeLoginView == _usernameViewModel)
            {
                if (_overlayBackgroundViewModel != null && _overlayBackgroundViewModel.gameObject.activeSelf)
                {
                    _overlayBackgroundViewModel.TransitionOut();
                }

                CommonServiceFactory.GetService<RootViewStack>().Pop();
            }

            _activeLoginView = null;
        }
    }

    /// <summary>
    /// Handles the email form's submit. It does anything only when nobody is signed in or the
    /// signed-in user is a guest. After checking the email and then the password, it takes one of
    /// three paths: a guest is swapped for the email account and restored on failure, a signed-out
    /// user gets Create when email sign-up is allowed, and otherwise Login.
    /// </summary>
    public void SubmitLogin()
    {
        _hasAttemptedEmail = true;
        // Sent first, so field errors can appear even if one of the checks below stops the submit.
        RaisePropertyChanged("HasAttemptedEmail", HasAttemptedEmail);

        if (!Client.Services.UserService.Instance.IsLoggedIn || Dice.Client.AuthenticationManager.IsLoggedInAsGuest)
        {
            // An email that failed validation or was never entered skips all requests and goes to
            // the invalid-email alert at the end of the method.
            if (IsEmailValid && _emailAddress != null)
            {
                // ValidatePassword only sets the field. The branches below send the property
                // changes themselves.
                ValidatePassword();

                if (_isPasswordValid)
                {
                    var op = new Dice.Client.IndeterminateOperation()
                    {
                        Text = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                          "EmailLogin",
                          "Loading...", "Shown as an indeterminate progress message when the user is logging into the game with an email."
                      ),
                        CurrentStatus = Dice.Client.IndeterminateOperation.Status.Underway
                    };
                    // The overlay stays Underway until a callback marks this same op Complete.
                    // Every reply path below does so, directly or through SubmitPassword,
                    // HandleLoginResult or HandleNewLoginResult.
                    Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                    // A guest must be logged out before the email login, so the guest's user is
                    // kept first for restoring if the login fails.
                    if (Client.Services.UserService.Instance.IsLoggedIn && Dice.Client.AuthenticationManager.IsLoggedInAsGuest)
                    {
                        _guestUser = Client.Services.UserService.Instance.User;

                        Client.Services.UserService.Instance.Logout();

                        Client.Services.UserService.Instance.Login(_emailAddress, Password, (error) =>
                        {
                            if (error != null)
                            {
                                // Set before the guest is restored, because the restore raises
                                // UserLoggedInEvent; the handler in OnLoaded consumes this flag
                                // and ignores exactly one event, so the restored guest is not sent
                                // to the username dialog or the main menu.
                                _didRevertToGuest = true;
                                // Restores the guest user kept before Logout, since the failed
                                // email login left no one signed in; a guest has no email or
                                // password to log in with again, but its secret key still holds.
                                Client.Services.UserService.Instance.Restore(_guestUser);
                                Dice.Client.AuthenticationManager.SetGuestLogin(true);

                                // An email that already has an account is retried as a plain login
                                // with the same password through SubmitPassword, which completes
                                // the overlay itself.
                                if (error.ErrorCode == Errors.Users.EmailInUse.ErrorCode)
                                {
                                    SubmitPassword(op);
                                }
                                else if (error.ErrorCode == Errors.Users.InvalidEmailAddress.ErrorCode)
                                {
                                    op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                                    Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                                    var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                        "LoginErrorTitle",
                                        "Oooops...", "The title of an alert dialog that shows a login error to the user"
                                    );
                                    var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                        "EmailErrorMessage",
                                        "Please enter a valid email address.", "The message of an alert dialog that shows an email error to the user"
                                    );
                                    var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                        "LoginErrorActionButton",
                                        "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                                    );

                                    Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                                    {
                                        Title = title,
                                        Message = message,
                                        ActionLabel = buttonText
                                    });
                                }
                                else
                                {
                                    op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                                    Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                                    var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                        "LoginErrorTitle",
                                        "Oooops...", "The title of an alert dialog that shows a login error to the user"
                                    );
                                    var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                        "LoginErrorActionButton",
                                        "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                                    );

                                    Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                                    {
                                        Title = title,
                                        Message = error.Message,
                                        ActionLabel = buttonText
                                    });
                                }
                            }
                            else
                            {
                                // Only success clears the guest flag and _isNewAccount, so the
                                // UserLoggedInEvent that follows goes to the main menu rather than
                                // the username dialog.
                                Dice.Client.AuthenticationManager.SetGuestLogin(false);
                                _isNewAccount = false;

                                op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                                Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));
                            }

                            // Set after every reply, errors included, so the form shows the
                            // password as checked once the server has answered.
                            _isPasswordValid = true;
                            _hasAttemptedPassword = true;

                            RaisePropertyChanged("IsPasswordValid", IsPasswordValid);
                            RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);
                        });
                    }
                    else if (_allowEmailAccountCreate)
                    {
                        Client.Services.UserService.Instance.Create(_emailAddress, Password, (error) =>
                        {
                            HandleNewLoginResult(op, error);
                        });
                    }
                    else
                    {
                        Client.Services.UserService.Instance.Login(_emailAddress, Password, (error) =>
                        {
                            HandleLoginResult(op, error);
                        });
                    }
                }
                else
                {
                    // The local password check failed, so no request is sent and no overlay was
                    // raised that would need completing.
                    _isPasswordValid = false;
                    _hasAttemptedPassword = true;
                    RaisePropertyChanged("IsPasswordValid", IsPasswordValid);
                    RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);

                    var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                        "LoginErrorTitle",
                        "Oooops...", "The title of an alert dialog that shows a login error to the user"
                    );
                    // With the limits 6 and 16, the message reads "between 6 and 16 characters".
                    var message = string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString(
                        "PasswordErrorMessage2",
                        "Password must be between {0} and {1} characters, and may not contain spaces.", "The message of an alert dialog that shows a password error to the user"
                    ), _minPasswordLength, _maxPasswordLength);

                    Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                    {
                        Title = title,
                        Message = message
                    });
                }
            }
            else
            {
                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorTitle",
                    "Oooops...", "The title of an alert dialog that shows a login error to the user"
                );
                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "InvalidEmailAddress",
                    "Please enter a valid email address.", "The message of an alert dialog that shows an email error to the user"
                );
                var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorActionButton",
                    "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = message,
                    ActionLabel = buttonText
                });
            }
        }
    }

    /// <summary>
    /// Reply to a plain email Login. It completes the overlay, then, on failure, shows InvalidLogin
    /// as a combined email-and-password message and any other error code as the wrong-password
    /// message. It never changes the guest flag or _isNewAccount.
    /// </summary>
    private void HandleLoginResult(Dice.Client.IndeterminateOperation op, Error error)
    {
        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

        if (error != null)
        {
            if (error.ErrorCode == Errors.Sessions.InvalidLogin.ErrorCode)
            {
                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorTitle",
                    "Oooops...", "The title of an alert dialog that shows a login error to the user"
                );
                var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorActionButton",
                    "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                );
                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "InvalidEmailAddress2",
                    "Please enter a valid email address and password.", "The message of an alert dialog that shows an email error to the user"
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = message,
                    ActionLabel = buttonText
                });
            }
            else
            {
                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorTitle",
                    "Oooops...", "The title of an alert dialog that shows a login error to the user"
                );
                var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorActionButton",
                    "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                );
                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorMessage",
                    "Your password is incorrect.", "The message of an alert dialog that shows a login error to the user"
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = message,
                    ActionLabel = buttonText
                });
            }
        }

        _isPasswordValid = true;
        _hasAttemptedPassword = true;

        RaisePropertyChanged("IsPasswordValid", IsPasswordValid);
        RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);
    }

    /// <summary>
    /// Reply to Create. EmailInUse means the account already exists, so it falls back to logging in
    /// with the same password through SubmitPassword. Other errors complete the overlay and alert.
    /// Success clears the guest flag and _isNewAccount, so a later login event goes to the main
    /// menu.
    /// </summary>
    private void HandleNewLoginResult(Dice.Client.IndeterminateOperation op, Error error)
    {
        if (error != null)
        {
            if (error.ErrorCode == Errors.Users.EmailInUse.ErrorCode)
            {
                SubmitPassword(op);
            }
            else if (error.ErrorCode == Errors.Users.InvalidEmailAddress.ErrorCode)
            {
                op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorTitle",
                    "Oooops...", "The title of an alert dialog that shows a login error to the user"
                );
                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "InvalidEmailAddress",
                    "Please enter a valid email address.", "The message of an alert dialog that shows an email error to the user"
                );
                var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorActionButton",
                    "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = message,
                    ActionLabel = buttonText
                });
            }
            else
            {
                op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorTitle",
                    "Oooops...", "The title of an alert dialog that shows a login error to the user"
                );
                var buttonText = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "LoginErrorActionButton",
                    "Try Again", "The button of the alert dialog that shows a login error to tthe user"
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = error.Message,
                    ActionLabel = buttonText
                });
            }
        }
        else
        {
            Dice.Client.AuthenticationManager.SetGuestLogin(false);
            _isNewAccount = false;

            op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
            Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));
        }

        _isPasswordValid = true;
        _hasAttemptedPassword = true;

        RaisePropertyChanged("IsPasswordValid", IsPasswordValid);
        RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);
    }

    /// <summary>
    /// Logs in with the stored email and Password. The op passed in must still be Underway, because
    /// this method completes it on every path. A failed login marks the password invalid and shows
    /// the wrong-password alert; a password that fails the local check sends no request.
    /// </summary>
    public void SubmitPassword(Dice.Client.IndeterminateOperation op)
    {
        ValidatePassword();

        if (_isPasswordValid)
        {
            _hasAttemptedPassword = true;
            RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);

            Client.Services.UserService.Instance.Login(_emailAddress, Password, (error) =>
            {
                op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                if (error != null)
                {
                    _isPasswordValid = false;
                    RaisePropertyChanged("IsPasswordValid", IsPasswordValid);

                    var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                        "LoginErrorTitle",
                        "Oooops...", "The title of an alert dialog that shows a login error to the user"
                    );
                    var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                        "LoginErrorMessage",
                        "Your password is incorrect.", "The message of an alert dialog that shows a login error to the user"
                    );

                    Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                    {
                        Title = title,
                        Message = message
                    });
                }
            });
        }
        else
        {
            _isPasswordValid = false;
            _hasAttemptedPassword = true;

            RaisePropertyChanged("IsPasswordValid", IsPasswordValid);
            RaisePropertyChanged("HasAttemptedPassword", HasAttemptedPassword);

            op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
            Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

            var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                "LoginErrorTitle",
                "Oooops...", "The title of an alert dialog that shows a login error to the user"
            );
            var message = string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString(
                "PasswordErrorMessage2",
                "Password must be between {0} and {1} characters, and may not contain spaces.", "The message of an alert dialog that shows a password error to the user"
            ), _minPasswordLength, _maxPasswordLength);

            Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
            {
                Title = title,
                Message = message
            });
        }
    }

    /// <summary>
    /// A password is valid when it is not empty, is between _minPasswordLength and
    /// _maxPasswordLength characters, and has no whitespace anywhere. With the limits 6 and 16,
    /// "abc123" passes at exactly 6 characters, "abc 1234" fails because of its space, and a
    /// 17-character string fails on length.
    /// </summary>
    private void ValidatePassword()
    {
        _isPasswordValid = !string.IsNullOrEmpty(Password) &&
            Password.Length >= _minPasswordLength &&
            Password.Length <= _maxPasswordLength &&
            !Password.Any(Char.IsWhiteSpace);
    }

    /// <summary>
    /// Read by ValidatePassword and inserted into both password error messages, so changing them
    /// updates the check and the text together.
    /// </summary>
    private int _minPasswordLength = 6;
    private int _maxPasswordLength = 16;

    /// <summary>
    /// Does nothing when Show turned guest login off. A guest who is already signed in, with this
    /// screen on top, just has the screen popped. Otherwise a new account is created with no
    /// credentials and flagged as a guest; this method does no navigation of its own.
    /// </summary>
    public void LoginAsGuest()
    {
        if (!EnableGuestLogin)
        {
            return;
        }

        if (CommonServiceFactory.GetService<Client.Services.UserService>().IsLoggedIn && Dice.Client.AuthenticationManager.IsLoggedInAsGuest && CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop();

            return;
        }

        var op = new Dice.Client.IndeterminateOperation()
        {
            Text = Dice.Client.Modules.Localization.LocalizationManager.GetString(
              "EmailLogin",
              "Loading...", "Shown as an indeterminate progress message when the user is logging into the game with an email."
          ),
            CurrentStatus = Dice.Client.IndeterminateOperation.Status.Underway
        };
        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

        // Set before Create so that, if a UserLoggedInEvent for a new user follows, the handler
        // opens the username dialog.
        _isNewAccount = true;
        Client.Services.UserService.Instance.Create((error) =>
        {
            Dice.Client.AuthenticationManager.SetGuestLogin(true);

            op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
            Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

            if (error != null)
            {
                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = "Oooops...",
                    Message = error.Message
                });
            }
        }, null);
    }

    /// <summary>
    /// Shows the overlay if it is hidden and pushes the email view, recording it as active so that
    /// back, Cancel and a later username step know to remove it.
    /// </summary>
    public void LoginWithEmail()
    {
        if (_overlayBackgroundViewModel != null && !_overlayBackgroundViewModel.gameObject.activeSelf)
        {
            _overlayBackgroundViewModel.Transition();
        }

        CommonServiceFactory.GetService<RootViewStack>().Push(_emailSignInViewModel, true, true);

        _activeLoginView = _emailSignInViewModel;
    }

    public void ForgotPassword()
    {
        String url = forgotPasswordURL;

        if (EmailAddress != null && EmailAddress.Length > 0)
        {
            url = String.Format(forgotPasswordURL + "?email={0}", Uri.EscapeDataString(EmailAddress));
        }

        Application.OpenURL(url);
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL(Dice.Client.Constants.privacyPolicyURL);
    }

    public void TermsOfService()
    {
        Application.OpenURL(Dice.Client.Constants.termsOfServiceURL);
    }

    /// <summary>
    /// Saves the name chosen in the username dialog and finishes the flow. A name that is null or
    /// equal to the current name is sent as null. A non-empty new name is trimmed and must be 4 to
    /// 20 characters, checked before any request. Guests send a display name that falls back to the
    /// current name, while other users send null for it.
    /// </summary>
    public void UpdateUsername()
    {
        var op = new Dice.Client.IndeterminateOperation()
        {
            Text = Dice.Client.Modules.Localization.LocalizationManager.GetString(
              "EmailLogin",
              "loading...", "Shown as an indeterminate progress message when the user is logging into the game with an email."
          ),
            CurrentStatus = Dice.Client.IndeterminateOperation.Status.Underway
        };
        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

        String name;

        // For example, with current name "Sam" and Username "Sam", null is sent and the length
        // check below is skipped.
        if (Username != null && Client.Services.UserService.Instance.User.Name == Username)
        {
            name = null;
        }
        else
        {
            name = Username;
        }

        if (name != null && name.Length > 0)
        {
            // Trimming happens after the emptiness test, so three spaces trim to an empty name and
            // are rejected for length, while " Abcd " becomes "Abcd" and passes at exactly 4
            // characters.
            name = name.Trim();

            if (name.Length < 4 || name.Length > 20)
            {
                op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "InvalidUsernameTitle",
                    "Oooops...", "The title of an alert dialog for invlaid username."
                );
                var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                    "InvalidUsernameMessage",
                    "Username must be between 4 and 20 characters.", "The message of an alert dialog for invlaid username."
                );

                Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                {
                    Title = title,
                    Message = message
                });

                return;
            }
        }

        if (Dice.Client.AuthenticationManager.IsLoggedInAsGuest)
        {
            // An empty or unchanged choice keeps the account's current name as the guest's display
            // name.
            String displayName = name;
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = TorneVik.Client.Services.UserService.Instance.User.Name;
            }

            Client.Services.UserService.Instance.Update(name, name, displayName, null, (error) =>
            {
                if (error == null)
                {
                    op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                    Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                    // Same finishing steps as the login handler's main-menu branch.
                    _hasCompletedLogin = true;
                    CommonServiceFactory.GetService<Dice.Client.AuthenticationManager>().HasCompletedLogin = true;
                    CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);

                    NewUserExperienceManager.IsTutorial = false;
                    NewUserExperienceManager.StartNewGameNUX();
                    NewUserExperienceManager.HideIfViewNotActive(CommonServiceFactory.GetService<Views>().MainMenu);
                }
                else
                {
                    if (error.ErrorCode == Errors.Users.InvalidUsername.ErrorCode)
                    {
                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "InvalidUsernameTitle",
                            "Oooops...", "The title of an alert dialog for invlaid username."
                        );
                        var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "ProfaneUsernameMessage",
                            "Please pick a different username and try again.", "The message of an alert dialog for a profane username."
                        );

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = title,
                            Message = message
                        });
                    }
                    else if (error.ErrorCode == Errors.Users.UsernameInUse.ErrorCode)
                    {
                        // When the name is taken, the typed value is cleared and the current name
                        // becomes the hint again, but only if the account has a non-empty name.
                        if (Client.Services.UserService.Instance.User != null && !String.IsNullOrEmpty(Client.Services.UserService.Instance.User.Name))
                        {
                            Username = null;
                            _usernamePlaceholder = Client.Services.UserService.Instance.User.Name;
                        }

                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "UsernameInUseTitle",
                            "Oooops...", "The title of an alert dialog for username in use."
                        );
                        var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "UsernameInUseMessage",
                            "This username is already in use.\nPlease pick a different\nusername and try again.", "The message of an alert dialog for username in use."
                        );

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = title,
                            Message = message
                        });
                    }
                    else
                    {
                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                "LoginErrorTitle",
                                "Oooops...", "The title of an alert dialog that shows a login error to the user"
                            ),
                            Message = error.Message
                        });
                    }
                }

                // Runs after success and after every error, once the reply has been handled.
                RaisePropertyChanged(null, null);
            });
        }
        else
        {
            // Not a guest, so the display name argument is null.
            Client.Services.UserService.Instance.Update(name, name, null, null, (error) =>
            {
                if (error == null)
                {
                    op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                    Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                    _hasCompletedLogin = true;
                    CommonServiceFactory.GetService<Dice.Client.AuthenticationManager>().HasCompletedLogin = true;
                    CommonServiceFactory.GetService<RootViewStack>().Pop(CommonServiceFactory.GetService<Views>().MainMenu);

                    NewUserExperienceManager.IsTutorial = false;
                    NewUserExperienceManager.StartNewGameNUX();
                    NewUserExperienceManager.HideIfViewNotActive(CommonServiceFactory.GetService<Views>().MainMenu);
                }
                else
                {
                    if (error.ErrorCode == Errors.Users.InvalidUsername.ErrorCode)
                    {
                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "InvalidUsernameTitle",
                            "Oooops...", "The title of an alert dialog for invlaid username."
                        );
                        var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "ProfaneUsernameMessage",
                            "Please pick a different username and try again.", "The message of an alert dialog for a profane username."
                        );

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = title,
                            Message = message
                        });
                    }
                    else if (error.ErrorCode == Errors.Users.UsernameInUse.ErrorCode)
                    {
                        if (Client.Services.UserService.Instance.User != null && !String.IsNullOrEmpty(Client.Services.UserService.Instance.User.Name))
                        {
                            Username = null;
                            _usernamePlaceholder = Client.Services.UserService.Instance.User.Name;
                        }

                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        var title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "UsernameInUseTitle",
                            "Oooops...", "The title of an alert dialog for username in use."
                        );
                        var message = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                            "UsernameInUseMessage",
                            "This username is already in use.\nPlease pick a different\nusername and try again.", "The message of an alert dialog for username in use."
                        );

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = title,
                            Message = message
                        });
                    }
                    else
                    {
                        op.CurrentStatus = Dice.Client.IndeterminateOperation.Status.Complete;
                        Client.Services.DomainEvents.Raise(new Dice.Client.IndeterminateOperationChangedEvent(op));

                        Client.Services.DomainEvents.Raise(new Dice.Client.Modules.UI.AlertEvent()
                        {
                            Title = Dice.Client.Modules.Localization.LocalizationManager.GetString(
                                "LoginErrorTitle",
                                "Oooops...", "The title of an alert dialog that shows a login error to the user"
                            ),
                            Message = error.Message
                        });
                    }
                }

                RaisePropertyChanged(null, null);
            });
        }
    }

    /// <summary>
    /// The setter notifies the view on every write, even when the value does not change.
    /// </summary>
    public bool IsInteractable
    {
        get { return _isInteractable; }
        set
        {
            _isInteractable = value;
            RaisePropertyChanged("IsInteractable", _isInteractable);
        }
    }
    #endregion

    /// <summary>
    /// Registered as a console command by the CommandHandler attribute. Once called, email sign-up
    /// stays on for this instance, since neither Present nor anything else resets the flag.
    /// </summary>
    [CommandHandler(Name = "allowemailcreate", Description = "Allow creation of new account based on email")]
    public void AllowEmailAccountCreate()
    {
        _allowEmailAccountCreate = true;
    }
}
