using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cymetec;

using TorneVik.Common;

using TorneVik.Client.Services;
using Dice.Client.Modules.Networking;

namespace Dice.Client
{
    /// <summary>
    /// Ensures a user has logged in and handles logout after an inactivity timeout.
    /// </summary>
    [RegisteredSingleton]
    public class AuthenticationManager : MonoBehaviour
    {
        /// <summary>
        /// If the app stays in the background for at least this many seconds, a new session
        /// will be opened whenever the app is resumed.
        /// </summary>
        public const int NewSessionPeriodSeconds = 90;

        /// <summary>
        /// See <see cref="IsReadyToPlay"/>
        /// </summary>
        public bool HasCompletedLogin { get; set; }

        /// <summary>
        /// A flag that controls whether the user is allowed to play yet.  This lives here because authentication management
        /// is its top most responsibility.
        /// </summary>
        public bool IsReadyToPlay
        {
            get
            {
                // Both flags are needed: _isLoggedIn is set by OpenSession, while
                // HasCompletedLogin is set from outside.
                return _isLoggedIn && HasCompletedLogin;
            }
        }

        /// <summary>
        /// Cleared before each OpenSession restart so that the loop there runs again.
        /// </summary>
        private bool _isSessionOpen = false;
        /// <summary>
        /// Null until the first pause, so a resume with no earlier pause does nothing.
        /// </summary>
        private DateTime? _whenAppClosed;

        // startup notification status, client will get open response before registering for these - if these events are raised.
        private bool _isLoggedIn = false;

        // serialised device push token.
        private const string PushTokenPrefsKey = "LastOpenedPushToken";
        /// <summary>
        /// Loaded from PlayerPrefs in Start, so a token that is unchanged across launches does not
        /// trigger a reopen.
        /// </summary>
        private string _pushToken = string.Empty;

        private const string GuestLoginPrefsKey = "LoggedInAsGuest";

        private void Awake()
        {
            CommonServiceFactory.Register(this);
        }

        private void Start()
        {
            _pushToken = PlayerPrefs.GetString(PushTokenPrefsKey, string.Empty);

            // Both the platform callback and PushTokenUpdatedEvent lead to the same reopen check.
            CymetecPlatform.Instance.OnPushTokenReceived += (newPushToken) => { HandleNewPushToken(newPushToken); };

            DomainEvents.RegisterDomainEventHandler<PushTokenUpdatedEvent>((evt) =>
            {
                if (!String.IsNullOrEmpty(evt.PushToken))
                {
                    // Stores the token on the platform first, because UpdatePushToken reads it
                    // from there.
                    CymetecPlatform.Instance.PushToken = evt.PushToken;
                    HandleNewPushToken(evt.PushToken);
                }
            });

            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt) =>
            {
                // Reopens after login only when a session and a push token exist; the first open
                // comes from Start.
                if (_isSessionOpen)
                {
                    if (!string.IsNullOrEmpty(_pushToken))
                    {
                        _isSessionOpen = false;
                        StartCoroutine(OpenSession());
                    }
                }
            });

            // The first session open; it waits inside until the user service reports login.
            StartCoroutine(OpenSession());
            StartCoroutine(TrackPushToken());
            StartCoroutine(TrackGoogleAdId());                      
        }

        private void HandleNewPushToken(string newToken)
        {
            // Before the first session opens there is nothing to do, because OpenSession calls
            // UpdatePushToken on each try.
            if (_isSessionOpen)
            {
                if (UpdatePushToken())
                {
                    // Clears the flag before starting the coroutine, or OpenSession's loop would
                    // exit at once.
                    _isSessionOpen = false;
                    StartCoroutine(OpenSession());
                }
            }
        }

        /// <summary>
        /// Records the device push token in a member variable and returns true if the value has changed.
        /// </summary>
        /// <returns>True if the member variable was written to or the serialized value was changed.</returns>
        private bool UpdatePushToken()
        {
            bool tokenChanged = false;

            string tokenString = CymetecPlatform.Instance.PushToken;

            // Treats null as empty, so a missing token never overwrites a stored one.
            if (tokenString == null)
            {
                tokenString = string.Empty;
            }

            // An empty token never counts as a change, so a token that was stored is kept.
            if (tokenString != _pushToken && tokenString != string.Empty)
            {
                PlayerPrefs.SetString(PushTokenPrefsKey, tokenString);

                if (!string.IsNullOrEmpty(CymetecPlatform.Instance.DeviceToken))
                {
                    // Sets the Titan token only when the device token is present.
                    TorneVikServices.SetTitanToken(CymetecPlatform.Instance.DeviceToken);
                }

                _pushToken = tokenString;
                tokenChanged = true;
            }

            return tokenChanged;
        }

        /// <summary>
        /// Issues <see cref="UserService.Open"/> requests until the server reports success.
        /// </summary>
        private IEnumerator OpenSession()
        {
            // Several calls may run at once, because each reopen path starts a new coroutine.
            var userService = CommonServiceFactory.GetService<UserService>();

            // Blocks until the user service is logged in; nothing below runs before that.
            yield return new WaitWhile(() => !userService.IsLoggedIn);

            //Cannot be yielded so set flag here...
            _isLoggedIn = true;
            
            userService.PersistUserInfo();

            // Fetches FirstLoginDate once when it is missing; a failure is only logged and does
            // not stop the session open.
            if (userService.User.FirstLoginDate == null)
            {
                NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().LoadProfileSettings((response) =>
                {
                    if (response.Error != null)
                    {
                        UnityEngine.Debug.LogError("Failed to get profile for FirstLoginDate: " + response.Error);
                        return;
                    }

                    userService.User.FirstLoginDate = response.Data.FirstLoginDate;
                    userService.PersistUserInfo();
                });

                NetworkService.QueueNetworkRequest(request);
            }

            bool isOpening;
            while (!_isSessionOpen)
            {
                // Picks up any newer push token so the open request sends the latest one.
                UpdatePushToken();

                string facebookToken = CommonServiceFactory.GetService<FacebookManager>().AccessToken;

                Debug.Log("Opening session with push token [" + _pushToken + "] and AdId [" + DeviceInfo.Instance.AdId + "] ...");

                isOpening = true;
                // Features are refreshed before every open attempt, retries included.
                Singleton<FeatureService>.Instance.RefreshFeatures();
                userService.Open(_pushToken, facebookToken, (openResponse, err) =>
                {
                    isOpening = false;
                    if (err == null)
                    {                        
                        // Raises the update event on every successful open that has update data,
                        // including reopens.
                        if(openResponse.ClientUpdate != null)
                        {
                            AppUpdateDesiredEvent evt = new AppUpdateDesiredEvent();
                            evt.UpdateData = openResponse.ClientUpdate;                            
                            DomainEvents.Raise(evt);
                        }

                        _isSessionOpen = true;
                    }
                    else
                    {
                        Debug.LogWarning("Failed to open session: " + err);
                    }
                });

                // Waits for the callback. If the callback never fires, this coroutine waits
                // forever.
                yield return new WaitWhile(()=>isOpening);

                // Another coroutine may also have set the flag, which ends this loop too.
                if(_isSessionOpen)
                {
                    break;
                }

                Debug.LogWarning("Will try to open session again...");
                // Retries without end at 0.5 second gaps until an open succeeds.
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Check if device has AdId value. If not, wait until it is ready.
        /// The AdId is persisted and sent to Titan to use for install attribution.
        /// For more info, see <see cref="UnityDeviceInfo.AdvertisementIdentifier" />.
        /// </summary>
        private IEnumerator TrackGoogleAdId()
        {
            // Runs only when no AdId has been stored; after that, later changes are never sent.
            if (!PlayerPrefs.HasKey("GoogleAdId"))
            {
                // Waits for both the AdId and the device token, because both are used below.
                yield return new WaitWhile(() => string.IsNullOrEmpty(CymetecPlatform.Instance.GooglePlayAdId) || string.IsNullOrEmpty(CymetecPlatform.Instance.DeviceToken));

                DeviceInfo.Instance.AdId = CymetecPlatform.Instance.GooglePlayAdId;
                PlayerPrefs.SetString("GoogleAdId", CymetecPlatform.Instance.GooglePlayAdId);
                TorneVikServices.SetTitanToken(CymetecPlatform.Instance.DeviceToken);

                // re-open the session so that the new AdId gets sent. If this did not happen, we'd have an extra session in the DB.
                if (_isSessionOpen)
                {
                    _isSessionOpen = false;
                    StartCoroutine(OpenSession());
                }
            }
        }

        /// <summary>
        /// Monitors the device's unique push code and sends it to the
        /// server if it changes.
        /// </summary>
        private IEnumerator TrackPushToken()
        {
            // Starts polling only after the first session has opened.
            yield return new WaitWhile(() => !_isSessionOpen);

            while (true)
            {
                // Checks every 30 seconds; a changed token reopens the session.
                yield return new WaitForSeconds(30.0f);

                if (UpdatePushToken())
                {
                    _isSessionOpen = false;
                    StartCoroutine(OpenSession());
                }
            }
        }

        /// <summary>
        /// When game is resumed, re-openes the session if the app was resumed
        /// after a period of at least <see cref="NewSessionPeriodSeconds"/>
        /// since it was paused.
        /// </summary>
        /// <param name="isPaused">True if the app was paused.</param>
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                // Uses local time, so a clock change during the pause skews the gap.
                _whenAppClosed = DateTime.Now;
            }
            else if (Application.isPlaying && _whenAppClosed != null)
            {
                DateTime now = DateTime.Now;
                // For example, a pause from 12:00:00 to 12:01:30 lasts 90 s and reopens the
                // session; 89 s does not.
                if (now.Subtract((DateTime)_whenAppClosed).TotalSeconds >= NewSessionPeriodSeconds)
                {
                    _isSessionOpen = false;
                    StartCoroutine(OpenSession());
                }
            }
        }

        /// <summary>
        /// Set whether or not the user logged in as a guest.
        /// </summary>
        /// <param name="loggedInAsGuest">True if the user is logged in as a guest, false otherwise.</param>
        public static void SetGuestLogin(bool loggedInAsGuest)
        {
            PlayerPrefs.SetInt(GuestLoginPrefsKey, loggedInAsGuest ? 1 : 0);
        }

        /// <summary>
        /// Whether or not the user is logged in as a guest.
        /// </summary>
        public static bool IsLoggedInAsGuest
        {
            get
            {
                // An unset key reads as 0, so this is false until SetGuestLogin(true) is called.
                return PlayerPrefs.GetInt(GuestLoginPrefsKey) == 1;
            }
        }

    }
}
