/*
 * Runs a sign-in through the Android activity and records the outcome in player prefs. Connect
 * stores a callback and calls the activity's signInWithLegacyGoogleAuth method. The three public
 * Handle methods receive the outcome as a string. Each of them sets the logged-in flag, calls the
 * stored callback at most once, and then raises a SocialAuthChangedEvent for any other listeners.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

using TorneVik.Client.Services;
using TorneVik.Common;


namespace Dice.Client
{
    /// <summary>
    /// Manages Google authentication via the native Android activity
    /// </summary>
    public class GoogleAuthManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key that holds 1 after a success and 0 after a cancel or failure; IsLoggedIn
        /// reads it, so the state persists between sessions.
        /// </summary>
        private static string GoogleLoggedInPrefsKey = "Dice.Google.LoggedIn";

        /// <summary>
        /// Pending callback for the current Connect. It is cleared after it fires, so a later
        /// Handle call does not repeat it. A second Connect replaces it.
        /// </summary>
        private Action<string, string> _signInHandler;

        private void Awake()
        {
            // Registers this instance so other code, such as the leaderboard service, can look it
            // up.
            CommonServiceFactory.Register<GoogleAuthManager>(this);
        }

        public void Connect(Action<string, string> onComplete)
        {
            _signInHandler = onComplete;

            Debug.Log("GoogleAuthManager starting auth...");

            string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

            using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("signInWithLegacyGoogleAuth", webClientId);
            }

            Debug.Log("GoogleAuthManager started auth");
        }

        public bool IsLoggedIn
        {
            get
            {
                // The default of 0 means a device that has never signed in reads as logged out.
                return PlayerPrefs.GetInt(GoogleLoggedInPrefsKey, 0) == 1;
            }
        }

        public void HandleGoogleAuthCancelled(string parms)
        {
            Debug.Log("GoogleAuthManager: Cancelled");

            PlayerPrefs.SetInt(GoogleLoggedInPrefsKey, 0);

            if (_signInHandler != null)
            {
                // Passing both values as null tells the caller that no sign-in took place.
                _signInHandler(null, null);
                _signInHandler = null;
            }
            DomainEvents.Raise<SocialAuthChangedEvent>(new SocialAuthChangedEvent());
        }

        public void HandleGoogleAuthFailed(string parms)
        {
            Debug.Log("GoogleAuthManager: Failed with [" + parms + "]");

            PlayerPrefs.SetInt(GoogleLoggedInPrefsKey, 0);

            if (_signInHandler != null)
            {
                _signInHandler(null, null);
                _signInHandler = null;
            }
            DomainEvents.Raise<SocialAuthChangedEvent>(new SocialAuthChangedEvent());
        }

        public void HandleGoogleAuthSucceeded(string parms)
        {
            Debug.Log("GoogleAuthManager: Succeeded with [" + parms + "]");

            PlayerPrefs.SetInt(GoogleLoggedInPrefsKey, 1);

            // The success payload is split at its first comma, so "a,b,c" gives the callback "a"
            // and "b,c". Without a comma the callback stays pending and is not called, but the
            // flag is still set and the event is still raised.
            if (_signInHandler != null && parms != null && parms.Contains(","))
            {
                int commaIndex = parms.IndexOf(",", StringComparison.InvariantCulture);
                _signInHandler(parms.Substring(0, commaIndex), parms.Substring(commaIndex + 1));
                _signInHandler = null;
            }
            DomainEvents.Raise<SocialAuthChangedEvent>(new SocialAuthChangedEvent());
        }
    }
}
