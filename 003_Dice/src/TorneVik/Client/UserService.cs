using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// The session's user: account creation, login (email, SSO, stored device user), updates and
    /// logout. The user is kept on disk (PersistUserInfo) and restored at start; its secret key
    /// is the session token every request carries. Routes: README.md, "Protocol".
    /// </summary>
    public class UserService
    {
        internal const string UserFile = "TorneVikUser.dat";

        DeviceUserDto _user;
        readonly DeviceUserDto _deviceUser;

        public static UserService Instance
        {
            get { return CommonServiceFactory.GetService<UserService>(); }
        }

        /// <summary>
        /// A device user handed over at start (migrated or impersonated) is offered by
        /// AttemptAutoLogin; without one, the user persisted by the last run is logged in again.
        /// </summary>
        public UserService(DeviceUserDto deviceUser = null)
        {
            _deviceUser = deviceUser != null && !string.IsNullOrEmpty(deviceUser.SecretKey) ? deviceUser : null;
            if (_deviceUser == null)
            {
                var stored = LocalStorage.GetObject<DeviceUserDto>(UserFile);
                if (stored != null && !string.IsNullOrEmpty(stored.SecretKey))
                {
                    SetUser(stored);
                    ServiceRunner.Post(() => DomainEvents.Raise(new UserLoggedInEvent()));
                }
            }
        }

        public DeviceUserDto User
        {
            get { return _user; }
        }

        public bool IsLoggedIn
        {
            get { return _user != null && !string.IsNullOrEmpty(_user.SecretKey); }
        }

        public void PersistUserInfo()
        {
            if (_user != null)
                LocalStorage.SaveObjectAsync(UserFile, _user);
        }

        /// <summary>Creates a guest account.</summary>
        public void Create(Action<Error> callback, string displayName)
        {
            Send("users", HttpMethod.POST, new UserCreateRequest { AutoGenerateName = true, DisplayName = displayName }, callback, true);
        }

        public void Create(string email, string password, Action<Error> callback)
        {
            Send("users", HttpMethod.POST, new UserCreateRequest { Email = email, Password = password, AutoGenerateName = true }, callback, true);
        }

        public void Login(string email, string password, Action<Error> callback)
        {
            Send("sessions", HttpMethod.POST, new UserLoginRequest { Email = email, Password = password }, callback, false);
        }

        public void LoginOrCreate(SsoType ssoType, string token, Action<Error> callback)
        {
            Send("sessions/sso", HttpMethod.POST, new UserCreateRequest { SsoType = ssoType, SsoToken = token, AutoGenerateName = true }, callback, false);
        }

        /// <summary>Opens a recovered account with the code from a recovery link.</summary>
        public void RecoverAccount(string secret, Action<Error> callback)
        {
            Queue(NetworkRequestFactory.Build<UserLoginResponse>("users/recover", HttpMethod.POST, null, response => LoggedIn(response, callback, false),
                NetworkRequestPriority.High, new Dictionary<string, string> { { "s", secret } }));
        }

        /// <summary>
        /// Looks up the device user handed over at start, without logging in: the callback gets
        /// that account (to ask the player) or an error when there is none.
        /// </summary>
        public void AttemptAutoLogin(Action<UserLoginResponse, Error> callback)
        {
            if (_deviceUser == null)
            {
                callback(null, Errors.General.EntityNotFound);
                return;
            }
            var request = NetworkRequestFactory.Build<UserLoginResponse>("me", HttpMethod.GET, null, response =>
            {
                if (response.Error != null || response.Data == null)
                {
                    callback(null, response.Error ?? Errors.General.EntityNotFound);
                    return;
                }
                if (string.IsNullOrEmpty(response.Data.SecretKey))
                    response.Data.SecretKey = _deviceUser.SecretKey;
                callback(response.Data, null);
            }, NetworkRequestPriority.High);
            request.SessionTokenOverride = _deviceUser.SecretKey;
            Queue(request);
        }

        public void AutoLogin(UserLoginResponse user, Action<Error> callback)
        {
            if (user == null || string.IsNullOrEmpty(user.SecretKey))
            {
                callback(Errors.General.EntityNotFound);
                return;
            }
            SetLoggedInUser(user, false);
            callback(null);
        }

        /// <summary>
        /// Makes a user taken from User before a Logout the session's user again, stores it and raises
        /// UserLoggedInEvent; no request is sent, as Logout ends no session on the server.
        /// </summary>
        public void Restore(DeviceUserDto user)
        {
            SetUser(user);
            PersistUserInfo();
            DomainEvents.Raise(new UserLoggedInEvent());
        }

        public void Open(string pushToken, string facebookToken, Action<OpenResponse, Error> callback)
        {
            var query = new Dictionary<string, string>();
            if (DeviceInfo.Instance != null)
            {
                foreach (var pair in DeviceInfo.Instance.ToQueryString().Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    query[parts[0]] = parts.Length > 1 ? parts[1] : string.Empty;
                }
            }
            Queue(NetworkRequestFactory.Build<OpenResponse>("me/open", HttpMethod.POST,
                new OpenRequest { PushToken = pushToken, FacebookAccessToken = facebookToken },
                response => callback(response.Data, response.Error), NetworkRequestPriority.High, query));
        }

        /// <summary>Changes the user name (newName), display name and the promoted-buddies flag; null keeps a value.</summary>
        public void Update(string currentName, string newName, string displayName, bool? promotedBuddies, Action<Error> callback)
        {
            SendUpdate(new UserUpdateRequest { Name = newName, DisplayName = displayName, PromotedBuddiesEnabled = promotedBuddies }, callback);
        }

        /// <summary>Changes the user name, password and the promoted-buddies and presence flags; null (or an empty
        /// name or password) keeps a value.</summary>
        public void Update(string currentName, string newName, string password, bool? promotedBuddies, bool? presence, Action<Error> callback)
        {
            SendUpdate(new UserUpdateRequest { Name = newName, Password = string.IsNullOrEmpty(password) ? null : password,
                PromotedBuddiesEnabled = promotedBuddies, PresenceEnabled = presence }, callback);
        }

        /// <summary>
        /// Changes the email. When the server says another account has it, needPassword (if
        /// given) gets a function that retries with that account's password; otherwise the
        /// callback gets the error.
        /// </summary>
        public void UpdateEmail(string email, Action<Action<string>> needPassword, Action<Error> callback)
        {
            UpdateEmail(email, null, needPassword, callback);
        }

        void UpdateEmail(string email, string password, Action<Action<string>> needPassword, Action<Error> callback)
        {
            SendUpdate(new UserUpdateRequest { Email = email, Password = password }, error =>
            {
                if (error != null && needPassword != null && password == null && error.ErrorCode == Errors.Users.EmailInUse.ErrorCode)
                    needPassword(pw => UpdateEmail(email, pw, null, callback));
                else if (callback != null)
                    callback(error);
            });
        }

        /// <summary>
        /// Attaches a Facebook login to the account. When the token belongs to another account,
        /// confirmSwitch asks the player (unless forceSwitch) whether to switch to it.
        /// </summary>
        public void AttachFacebookAccessToken(string token, bool forceSwitch, Action<UserLoginResponse, Action<bool>> confirmSwitch, Action<Error> callback)
        {
            Attach(new UserLoginRequest { SsoToken = token, SsoType = SsoType.Facebook }, forceSwitch, confirmSwitch, callback);
        }

        public void AttachGooglePlayEmail(string token, string email, SsoType ssoType, Action<UserLoginResponse, Action<bool>> confirmSwitch, Action<Error> callback)
        {
            Attach(new UserLoginRequest { SsoToken = token, SsoType = ssoType, Email = email }, false, confirmSwitch, callback);
        }

        public void Logout()
        {
            _user = null;
            NetworkService.SessionToken = null;
            CommonServiceFactory.Unregister<UserInfo>();
            LocalStorage.DeleteObject(UserFile);
        }

        void Attach(UserLoginRequest request, bool forceSwitch, Action<UserLoginResponse, Action<bool>> confirmSwitch, Action<Error> callback)
        {
            Queue(NetworkRequestFactory.Build<UserLoginResponse>("me/sso", HttpMethod.POST, request, response =>
            {
                if (response.Error != null || response.Data == null)
                {
                    callback(response.Error ?? Errors.General.EntityNotFound);
                    return;
                }
                var account = response.Data;
                if (_user != null && account.Id == _user.Id)
                {
                    if (request.IsFacebook)
                        _user.HasConnectedFacebook = true;
                    if (!string.IsNullOrEmpty(request.Email) && string.IsNullOrEmpty(_user.Email))
                        _user.Email = request.Email;
                    PersistUserInfo();
                    if (account.FacebookConnectIncentives != null)
                        DomainEvents.Raise(new TorneVik.Client.UserReceivedFacebookConnectAwardsEvent { Adjustments = account.FacebookConnectIncentives.Adjustments });
                    callback(null);
                    return;
                }
                Action<bool> decide = accept =>
                {
                    if (!accept)
                    {
                        callback(Errors.General.UserCancelledOperation);
                        return;
                    }
                    SetLoggedInUser(account, false);
                    callback(null);
                };
                if (forceSwitch || confirmSwitch == null)
                    decide(true);
                else
                    confirmSwitch(account, decide);
            }, NetworkRequestPriority.High));
        }

        void SendUpdate(UserUpdateRequest request, Action<Error> callback)
        {
            if (_user == null)
            {
                if (callback != null)
                    callback(Errors.General.EntityNotFound);
                return;
            }
            request.UserId = _user.Id;
            Queue(NetworkRequestFactory.Build<UserUpdateResponse>("me", HttpMethod.PUT, request, response =>
            {
                if (response.Error == null && _user != null)
                {
                    if (!string.IsNullOrEmpty(request.Name))
                        _user.Name = request.Name;
                    if (request.DisplayName != null)
                        _user.DisplayName = request.DisplayName;
                    if (request.Email != null)
                        _user.Email = request.Email;
                    PersistUserInfo();
                }
                if (callback != null)
                    callback(response.Error);
            }, NetworkRequestPriority.High));
        }

        void Send(string path, HttpMethod method, UserLoginRequest request, Action<Error> callback, bool isNewUser)
        {
            Queue(NetworkRequestFactory.Build<UserLoginResponse>(path, method, request, response => LoggedIn(response, callback, isNewUser), NetworkRequestPriority.High));
        }

        void LoggedIn(Response<UserLoginResponse> response, Action<Error> callback, bool isNewUser)
        {
            if (response.Error == null && response.Data != null)
                SetLoggedInUser(response.Data, isNewUser || response.Data.FirstLoginForGame == true);
            if (callback != null)
                callback(response.Error ?? (response.Data == null ? Errors.General.EntityNotFound : null));
        }

        /// <summary>Makes the user the session's user, stores it and raises UserLoggedInEvent.</summary>
        internal void SetLoggedInUser(UserLoginResponse user, bool isNewUser)
        {
            SetUser(user);
            PersistUserInfo();
            DomainEvents.Raise(new UserLoggedInEvent { IsNewUser = isNewUser, FacebookConnectIncentives = user.FacebookConnectIncentives });
        }

        /// <summary>The session user is also the UserInfo service (GetService&lt;UserInfo&gt;) that views compare rows with.</summary>
        void SetUser(DeviceUserDto user)
        {
            _user = user;
            NetworkService.SessionToken = user.SecretKey;
            var info = new UserInfo();
            info.PopulateFromUser(user);
            CommonServiceFactory.Register(info);
        }

        static void Queue(NetworkRequest request)
        {
            NetworkService.QueueNetworkRequest(request);
        }
    }
}
