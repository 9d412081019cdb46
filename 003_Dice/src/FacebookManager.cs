/*
 * Wraps the Facebook SDK for the game: logging in and out, attaching the Facebook token to the
 * game account, sending app requests, looking up names, and loading friends and photo albums.
 * Start registers the manager as a service, waits for the game services and authentication, and
 * reconnects silently when a stored flag says Facebook was active. Login and connect are chains of
 * coroutines and callbacks. LoginRoutine initialises the SDK and requests read permissions,
 * WaitForLoginToComplete stores the flag and tracks the user, and ConnectCurrentAccountAsync then
 * asks the user service to attach the token. Friend lists and album data are cached in fields and
 * announced through property-change notifications, while names found for invited users are kept in
 * a dictionary saved to local storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Cymetec;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Facebook.Unity;

[RegisteredSingleton]
public class FacebookManager : PropertyNotifyingMonoBehaviour  {
	#region Static Members
	
	/// <summary>
	/// Property names passed to RaisePropertyChanged when the matching cached data is replaced.
	/// </summary>
	public const string FriendsProperty = "Friends";
	public const string InvitableFriendsProperty = "InvitableFriends";
	public const string FacebookAlbumDataProperty = "FacebookAlbumData";
	/// <summary>
	/// PlayerPrefs flag: 1 means Facebook was connected, so Start reconnects on the next launch; 0
	/// or absent means it was not.
	/// </summary>
	private static readonly string IsFacebookActivePrefsKey = "IsFacebookActive";
	private static readonly List<string> FacebookPerms = new List<string>() {"public_profile", "email", "user_friends", "user_photos"};
	/// <summary>
	/// Error code from the token attach call that is not shown to the user as an alert.
	/// </summary>
	private static readonly int FacebookConnectErrorCodeCancel = -17;
	
	#endregion
	
	/// <summary>
	/// Set when the app is paused. InitFacebook also stops waiting once it is set, so its wait does
	/// not go on if the app is paused before the init callback arrives.
	/// </summary>
	private bool _lostFocus;
    private string _facebookEmail;
	private List<InvitableFriendDto> _invitableFriends = new List<InvitableFriendDto>();
    private List<FriendDto> _friends = new List<FriendDto>();
    /// <summary>
    /// Maps Facebook user ids to display names. Stays null until LoadNameCache first reads it from
    /// local storage.
    /// </summary>
    private Dictionary<string, string> _fbInviteTokenToNameCache;
	private FacebookAlbumResponseDtos.FacebookAlbumResponseDto _facebookAlbumData = new FacebookAlbumResponseDtos.FacebookAlbumResponseDto();
	
	private IEnumerator Start() {
		CommonServiceFactory.Register<FacebookManager>(this);
		
		AuthenticationManager authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		
		// Holds the rest of Start, checking once per frame, until the game services are
		// initialised and authentication reports ready to play.
		yield return new WaitWhile(() => {
			return AppConfig.IsTorneVikServicesInitialized == false || authManager.IsReadyToPlay == false;
		});
		
        // The silent reconnect only initialises the SDK. Friends are fetched only if the resulting
        // session counts as connected.
        if (PlayerPrefs.GetInt(IsFacebookActivePrefsKey, 0) == 1) {
            yield return StartCoroutine(Reconnect());
            if (IsConnected) {
                UpdateFriends();
            }
        }
        
        // A deep link with host app and the Facebook-connect settings path (matched
        // case-insensitively) starts a connect with the progress popup, but only while not already
        // connected.
        DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>((DeepLinkRequestedEvent evt) => {
            if (evt.Uri.Host == "app" && evt.Uri.AbsolutePath.Equals("/settings/facebookconnect", StringComparison.OrdinalIgnoreCase) && IsConnected == false) {
                ConnectCurrentAccount(true, null, null, null);
            }
        });
    }

    /// <summary>
    /// Sets the active flag so that the next Start attempts a reconnect.
    /// </summary>
    public static void SetMigratedFacebookToken(string token) {
        PlayerPrefs.SetInt(IsFacebookActivePrefsKey, 1);
    }

    /// <summary>
    /// Both read the SDK's current token and give null while not connected.
    /// </summary>
    public string AccessToken {
        get {
            return IsConnected ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : null;
        }
    }

    public string UserId {
        get {
            return IsConnected ? Facebook.Unity.AccessToken.CurrentAccessToken.UserId : null;
        }
    }

    void OnApplicationPause(bool paused) {
		if (paused) {
			_lostFocus = true;
		}
	}
    
    #region Login
    
	public void Login(bool displayIndeterminateOperationPopup, Action onLoginStarted, Action onLoginComplete) {
		StartCoroutine(LoginRoutine(displayIndeterminateOperationPopup, onLoginStarted, onLoginComplete));
    }
    
	private IEnumerator LoginRoutine(bool displayLoadingPopup, Action onLoginStarted, Action onLoginComplete)
	{
		// Any existing session is logged out first, so the call always goes through a fresh login.
		if (FB.IsInitialized)
		{
			FB.LogOut();
		}
        
		// Entered when the SDK was never initialised or the logout above left it logged out;
		// InitFacebook runs before the login request.
		if (!FB.IsInitialized || !FB.IsLoggedIn)
        {
			yield return StartCoroutine(InitFacebook());
			// onLoginStarted fires when the SDK returns a response, before the response is
			// checked. On an error an alert is raised, and on cancel nothing more happens, so
			// onLoginComplete is not called in either case.
			FB.LogInWithReadPermissions(FacebookPerms, (response) => {
				if (onLoginStarted != null) {
					onLoginStarted();
				}

				if (response != null && string.IsNullOrEmpty(response.Error) == false) {
					AlertEvent loginErrorEvent = new AlertEvent();
					loginErrorEvent.Title = LocalizationManager.GetString("FBBasicLoginErrorTitle", "Error", "This message is called when a user is trying to login to facebook and it fails.");
					loginErrorEvent.Message =  LocalizationManager.GetString("FBBasicLoginErrorMessage", "Sorry, we are unable to log you in to Facebook at the moment. Please try again later.", "This message is called when a user is trying to login to facebook and it fails.");
					DomainEvents.Raise<AlertEvent>(loginErrorEvent);
					Debug.Log(response.Error);
				} else if (FB.IsInitialized) {
					// A null response is treated like a non-cancelled one.
					if (response == null || response.Cancelled == false) {
						StartCoroutine(WaitForLoginToComplete(displayLoadingPopup, onLoginComplete));
					}
				}
			});
		}
	}
    
	private IEnumerator WaitForLoginToComplete(bool displayLoadingPopup, Action onLoginComplete) {
		// With the popup, one frame passes before it is shown and one more after login before it
		// is released. Both branches wait until the SDK reports a login.
		if (displayLoadingPopup) {
			yield return null;
			IndeterminateOperationPopup popup = new IndeterminateOperationPopup(LocalizationManager.GetString("FacebookLoggingIn", "Connecting to Facebook...", "Shown as an indeterminate progress message when the user is logging into Facebook"));
			yield return new WaitUntil(() => FB.IsLoggedIn);
			yield return null;
			popup.ReleaseReservation();
		}  else {
			yield return new WaitUntil(() => FB.IsLoggedIn);
		}
		
        // Storing the flag here is what makes Start reconnect on later launches.
        if (FB.IsLoggedIn) {
        	PlayerPrefs.SetInt(IsFacebookActivePrefsKey, 1);
			TrackUser();
		}

		if (onLoginComplete != null) {
			onLoginComplete();
		}
	}
	
	public void Logout()
	{
		// Does nothing unless there is an initialised, logged-in session. Otherwise it clears the
		// active flag and tells listeners about the disconnect.
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			FB.LogOut();
			PlayerPrefs.SetInt(IsFacebookActivePrefsKey, 0);
            DomainEvents.Raise<FacebookDisconnectedEvent>(new FacebookDisconnectedEvent());
		}
	}

	public void ConnectCurrentAccount(bool displayIndeterminateOperationPopup, Action onLoginStarted,
		Action onConnectedHandler, Action onAttachTokenConnected)
	{
		ConnectCurrentAccountAsync(displayIndeterminateOperationPopup, onLoginStarted, onConnectedHandler, onAttachTokenConnected);			
	}
	
	/// <summary>
	/// Runs after Login and, once logged in, asks the user service to attach the access token. The
	/// first callback raises a confirm alert about switching to an existing account and passes the
	/// user's choice to handler; declining also logs out of Facebook. onLoginComplete runs as soon
	/// as the attach request is made, without waiting for its result.
	/// </summary>
	private void ConnectCurrentAccountAsync(bool displayIndeterminateOperationPopup, Action onLoginStarted, Action onLoginComplete, Action onAttachTokenConnected) {
		Login(displayIndeterminateOperationPopup, onLoginStarted, () => {
			if (FB.IsLoggedIn) {
                CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().AttachFacebookAccessToken(AccessToken,  false, (loginResponse, handler) => {
                    AlertEvent evt = new AlertEvent();
					evt.Title = LocalizationManager.GetString("FacebookSwitchingAccountsTitle", "Switching accounts", "The title of a popup warning the user that if he connects to Facebook he will be switching to an existing account");
                    evt.Message = LocalizationManager.GetString("FacebookSwitchingAccountsBody", "You are logging into an existing TorneVik account. Your guest games will be lost.",
                                      "Message for when a user is logged in as a guest and we prompt to switch accounts");
                    evt.ActionLabel = LocalizationManager.GetString("AidConnectToFacebookActionLabel", "Connect", "Label on button to allow user to connect to Facebook to use aid");
                    evt.DeclineLabel = LocalizationManager.GetString("ConnectToFacebookDeclineLabel", "Later", "Label on button to allow user to not connect to Facebook");
                    evt.OnAccept = () => {
						handler(true);
					};
                    evt.OnDismiss = () => {
                        handler(false);
                        if (FB.IsLoggedIn) {
                            Logout();
                        }
                    };
                    evt.IsConfirm = true;

                    DomainEvents.Raise(evt);
                }, (error) => {
					// Errors other than the cancel code show an alert with the error in the
					// default text. A null error counts as success and, if still connected, runs
					// onAttachTokenConnected and raises FacebookConnectedEvent.
					if (error != null) {
						if (error.ErrorCode != FacebookConnectErrorCodeCancel) {
							AlertEvent evt = new AlertEvent();
							evt.Title = LocalizationManager.GetString("FacebookConnectAccountErrorTitle", "Oops...", "The title of an alert box showing an error when the user tried to connect a Facebook account to his TorneVik account");
							evt.Message = LocalizationManager.GetString("FacebookConnectAccountErrorBody",
								string.Format("We failed to connect your Facebook account to your TorneVik account: {0}", error),
								"The body of an alert box showing an error when the user tried to connect a Facebook account to his TorneVik account");
							DomainEvents.Raise<AlertEvent>(evt);
						}
					} else {
						if (IsConnected) {
							if (onAttachTokenConnected != null) {
								onAttachTokenConnected();
							}
							
							DomainEvents.Raise<FacebookConnectedEvent>(new FacebookConnectedEvent());
						}
					}
				});
			}
			
			if (onLoginComplete != null) {
				onLoginComplete();
			}
		});
	}
	#endregion

	/// <summary>
	/// Re-runs SDK start-up without logging in, so afterwards IsConnected is true only if the SDK
	/// already holds a logged-in session.
	/// </summary>
	public IEnumerator Reconnect()
	{
		yield return StartCoroutine(InitFacebook());
	}
	
	private IEnumerator InitFacebook()
	{
		// Cleared first, so a pause from an earlier run does not end this wait at once.
		_lostFocus = false;
		bool complete = false;
		// If the SDK is already initialised, only the app-activation call is made and the wait
		// ends immediately.
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			complete = true;
		}
		else
		{
			FB.Init(() =>
			{
				if (FB.IsInitialized)
				{
					FB.ActivateApp();
				}
				complete = true;
			}, (isGameShown) =>
			{

			});
		}
		
		// Ends on the init callback or on a pause, whichever comes first; after a pause the SDK
		// may still be uninitialised.
		yield return new WaitUntil(() => complete || _lostFocus);

	}
	
	public bool IsConnected
	{
		get
		{
			return FB.IsInitialized && FB.IsLoggedIn;
		}
	}

	#region Invites

	public void SendGiftMessage(string[] facebookIdTokens, FacebookDelegate<IAppRequestResult> callback)
	{
		// The request is sent from inside the app-link callback. The subtitle template gets the
		// game name, and the title template gets the user's display name and the game name: with
		// display name D, the default title reads D sent you a Dice TorneVik request.
		FB.GetAppLink(response =>
		{
			string gameName = "Dice TorneVik";
			string facebookGiftMessageTemplate = LocalizationManager.GetString("SendGiftMessage", "{0} sent you a {1} request", "Shown when sending a gift from facebook.");
			string facebookGiftMessageSubtitleTemplate = LocalizationManager.GetString("SendGiftMessageSubtitle", "I've sent you a gift in {0}. Come and get it!", "Shown when sending a gift from facebook. Subtitle.");

			FB.AppRequest(string.Format(facebookGiftMessageSubtitleTemplate, gameName), 
				facebookIdTokens.AsEnumerable(),
				null,
				null,
				null,
				string.Format(facebookGiftMessageTemplate, CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().User.DisplayName, gameName),
				gameName,
				callback);
		});
	}
	
	public void InviteFriend(InvitableFriendDto friendDto, FacebookDelegate<IAppRequestResult> callback) {
		// Sends one request to the friend's invite token. Unlike the gift, the subtitle is used
		// unformatted, and the result passes through HandleInviteFriendResponse before reaching
		// callback.
		FB.GetAppLink(response => {

				string gameName = "Dice TorneVik";
			
				string facebookInviteMessageTemplate = LocalizationManager.GetString("InvitePhantomMessage", "It's your turn versus {0} in {1}", "Shown when inviting a phantom buddy from facebook.");
				string facebookInviteMessageSubtitleTemplate = LocalizationManager.GetString("InvitePhantomMessageSubtitle", "Don't keep them waiting!", "Shown when inviting a phantom buddy from facebook. Subtitle.");

				FB.AppRequest(facebookInviteMessageSubtitleTemplate, new string[] { friendDto.InviteToken }.AsEnumerable(), null, null, null,
					string.Format(facebookInviteMessageTemplate, CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().User.DisplayName, gameName), 
					gameName, (appRequestResponse) => {
						// See https://developers.facebook.com/docs/games/requests/v2.0 for information about this feature.
						HandleInviteFriendResponse(friendDto.InviteToken, appRequestResponse, callback);
					});
			});
	}

	private void HandleInviteFriendResponse(string inviteToken, IAppRequestResult response, FacebookDelegate<IAppRequestResult> callback)
	{
		// callback is called once on every path. Only outside the editor, and only when the
		// request was not cancelled and had at least one recipient, is the first recipient's name
		// fetched and cached before callback runs.
		if (response.Cancelled == false && response.To.NullSafeAny()) {
			if (Application.isEditor == false) {
				// Only lookup the name on the device to prevent too many Graph API queries.
				string id = response.To.First();
				GetUserNameAPI(id, name => {
					if (string.IsNullOrEmpty(name)) {
						Debug.Log("Facebook API was unable to give us the name of a user.");
					} else {
						AddNameToCache(id, name);
					}

					callback(response);
				});
			} else {
				callback(response);
			}
		} else {
			callback(response);
		}
	}

	/// <summary>
	/// Gives null through callback when not connected, when the Graph call fails, or when the
	/// result has no name field.
	/// </summary>
	private void GetUserNameAPI(string fbUserId, Action<string> callback) {
		if (IsConnected) {
			FB.API(string.Format("{0}?fields=name", fbUserId),
				HttpMethod.GET, (graphResult) => {
					string userName = null;
					if (graphResult != null && string.IsNullOrEmpty(graphResult.Error)) {
						Utilities.TryGetValue(graphResult.ResultDictionary, "name", out userName);
					}
					
					callback(userName);
				});
		} else {
			callback(null);
		}
	}

	/// <summary>
	/// Fields stay null, zero or Unknown when the Graph call fails or leaves them out, and tracking
	/// is still reported with whatever was read. Gender maps only male and female. A birthday
	/// string that DateTime.TryParse rejects leaves all three date parts at zero.
	/// </summary>
	public void TrackUser() {
		if (IsConnected) {
			FB.API("/me?fields=email,birthday,first_name,last_name,gender", HttpMethod.GET, (graphResult) => {
					string email = null;
					string firstName = null;
					string lastName = null;
					int birthYear = 0;
					int birthMonth = 0;
					int birthDay = 0;
					Gender gender = Gender.Unknown;
					
					if (graphResult != null && string.IsNullOrEmpty(graphResult.Error)) {
						Utilities.TryGetValue(graphResult.ResultDictionary, "email", out email);
						Utilities.TryGetValue(graphResult.ResultDictionary, "first_name", out firstName);
						Utilities.TryGetValue(graphResult.ResultDictionary, "last_name", out lastName);
						
						string genderStr = null;
						if (Utilities.TryGetValue(graphResult.ResultDictionary, "gender", out genderStr)) {
							if (genderStr == "male") {
								gender = Gender.Male;
							} else if (genderStr == "female") {
								gender = Gender.Female;
							}
						}
						
						string birthday = null;
						if (Utilities.TryGetValue(graphResult.ResultDictionary, "birthday", out birthday)) {
							DateTime birthdayDateTime = DateTime.MinValue;
							if (DateTime.TryParse(birthday, out birthdayDateTime)) {
								birthYear = birthdayDateTime.Year;
								birthMonth = birthdayDateTime.Month;
								birthDay = birthdayDateTime.Day;
							}
						}
					}
					
					CymetecPlatform.Instance.TrackConnect("Facebook", firstName, lastName, gender, birthYear, birthMonth, birthDay, UserId, email);
				});
		}
	}
	
	public void GetFacebookAlbumData(Action<FacebookAlbumResponseDtos.FacebookAlbumResponseDto> callback) {
		FB.API(FacebookAlbumResponseDtos.FacebookAlbumResponseDto.AlbumQueryEndpoint, HttpMethod.GET, (response) => {
			// An error or an empty body replaces the cache with a new empty result carrying the
			// error text; otherwise the raw JSON is parsed with JsonUtility. The callback runs
			// before the property-change notification.
			if (!string.IsNullOrEmpty(response.Error) || string.IsNullOrEmpty(response.RawResult)) {
				_facebookAlbumData = new FacebookAlbumResponseDtos.FacebookAlbumResponseDto();
				_facebookAlbumData.Error = response.Error;
			} else {
				_facebookAlbumData = JsonUtility.FromJson<FacebookAlbumResponseDtos.FacebookAlbumResponseDto>(response.RawResult);
			}
			
			callback(_facebookAlbumData);
			RaisePropertyChanged(FacebookAlbumDataProperty);
		}, FacebookAlbumResponseDtos.FacebookAlbumResponseDto.AlbumQueryParameters);
	}
	
	#endregion

	#region Properties
	public FacebookAlbumResponseDtos.FacebookAlbumResponseDto FacebookAlbumData {
		get {
			return _facebookAlbumData;
		}
	}

    public IEnumerable<InvitableFriendDto> InvitableFriends
    {
    	// Both properties expose the live cached lists, which UpdateFriends changes in place.
    	get { return _invitableFriends;  }
    }

    public IEnumerable<FriendDto> Friends
    {
    	get { return _friends; }
    }

    public void UpdateFriends()
    {
        // Refreshes with a callback that ignores the result. The guard here checks only
        // FB.IsLoggedIn, while the overload below also requires the SDK to be initialised.
        if (FB.IsLoggedIn)
        {
            UpdateFriends((response) =>
            {

            });
        }
    }

    public void UpdateFriends(Action<Response<FriendListResponse>> callback)
    {
        // Asks the game server for friends using the current token. Invalid-token or missing-token
        // errors start a reconnect with the popup and, once the token is attached and still
        // connected, a retry with the same callback. Other errors are only logged, and callback is
        // not called for any error.
        if (IsConnected)
        {
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFacebookFriends(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, (facebookResponse) => {
                if (facebookResponse.Error != null) {
                    if (facebookResponse.Error.ErrorCode == Errors.Facebook.InvalidAccessToken.ErrorCode || facebookResponse.Error.ErrorCode == Errors.Facebook.DoesNotHaveAccessToken.ErrorCode) {
                        ConnectCurrentAccount(true, null, null, () => {
                            if (IsConnected) {
                               UpdateFriends(callback);
                            }
                        });
                    } else {
                        Debug.LogWarning("Server error getting facebook friends: " + facebookResponse.Error);
                    }
                } else {
                    // Friends are replaced outright but invitable friends are merged in place. If
                    // Data is null, friends end up empty while invitable friends keep their old
                    // contents.
                    _friends.Clear();
                    if (facebookResponse.Data != null)
                    {
                        SynchFriends(_invitableFriends, facebookResponse.Data.InvitableFriends.NullSafeEnumerable());
                        _friends.AddRange(facebookResponse.Data.Friends.NullSafeEnumerable());
                    }
                    RaisePropertyChanged(FriendsProperty);
                    RaisePropertyChanged(InvitableFriendsProperty);
                    callback(facebookResponse);
                }
            });

            NetworkService.QueueNetworkRequest(request);
        }
    }

    /**
     * Remove deactivated friends from the cached list of friends. 
     */
    private void SynchFriends(List<InvitableFriendDto> origFriends, IEnumerable<InvitableFriendDto> newFriends)
    {
        // Removals are gathered first because removing from origFriends while iterating it would
        // throw. Matching is by name plus picture URL: orig {A, B} and new {B, C} drops A, adds C,
        // and keeps the existing B object.
        InvitableFriendDtoComparer comparer = new InvitableFriendDtoComparer();
        
        HashSet<InvitableFriendDto> _playerRemovals = new HashSet<InvitableFriendDto>();
        foreach (var p in origFriends)
        {
            if (!newFriends.Contains(p, comparer))
            {
                _playerRemovals.Add(p);
            }
        }
        foreach (var p in _playerRemovals)
        {
            // p was taken from origFriends itself, so Remove finds that same item.
            origFriends.Remove(p);
        }
        
        foreach (var p in newFriends)
        {
            if (!origFriends.Contains(p, comparer))
            {                    
                origFriends.Add(p);
            }
        }
    }

    public int TotalFriendCount
    {
        get
        {
            return _friends.NullSafeCount() + _invitableFriends.NullSafeCount();
        }
    }
    #endregion

    #region Player Name FB Invite Token Cache

    public string GetCachedNameForFacebookId(string facebookId)
    {
        // Loads the cache on first use and returns null for an unknown id.
        LoadNameCache();
        string result;
        if (_fbInviteTokenToNameCache.TryGetValue(facebookId, out result))
        {
            return result;
        }
        return null;
    }

    public void AddNameToCache(string inviteToken, string name)
    {
        LoadNameCache();
        // Overwrites any earlier name for the same key, then saves the whole dictionary
        // asynchronously with an empty completion callback.
        _fbInviteTokenToNameCache[inviteToken] = name;
        LocalStorage.SaveObjectAsync(NameMapPath, _fbInviteTokenToNameCache, () => { });
    }

    private void LoadNameCache()
    {
        if (_fbInviteTokenToNameCache == null)
        {
            _fbInviteTokenToNameCache = LocalStorage.GetObject<Dictionary<string, string>>(NameMapPath);
            // When storage returns nothing, an empty cache is used and the file is only written on
            // the next AddNameToCache.
            if (_fbInviteTokenToNameCache == null)
            {
                _fbInviteTokenToNameCache = new Dictionary<string, string>();
            }
        }
    }

    private string NameMapPath
    {
        get
        {
            // Increment this version when making changes
            return Path.Combine(IOUtility.PersistentDataPath, "FBNameMapCache-v2.dat");
        }
    }
    #endregion
}
