using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using static Dice.Client.Bootstrap;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;

public class SettingsViewModel : RentaFen.ViewModel {
    private RootViewStack _rootViewStack;
    private Views _views;
    private UserService _userService;
    private TorneVik.Client.Services.InventoryService _inventoryService;
    private bool _passwordsMatch;
    private int _minPasswordLength = 6;
    private int _maxPasswordLength = 16;
    private Sprite _currentProfileImage;
    private string _buildInfo;
    private bool _connectedToFacebook;
    private bool _isLoading;
    private string _usernameInput;
    private string _emailInput;
    private string _passwordInput;
    private string _confirmPasswordInput;

    protected virtual void OnLoaded() {
        CommonServiceFactory.Register<SettingsViewModel>(this);
        RegisterVersionChangeHandler(evt => {
            _buildInfo = null;
            RaisePropertyChanged("BuildInfo", BuildInfo);
            RaisePropertyChanged("HasPresenceFeature", Singleton<FeatureService>.Instance.HasFeature("presence"));
        });
        _toggleSound = AppConfig.IsAudioEnabled;
        _toggleNotificationsSound = AppConfig.IsNotificationSoundEnabled;
        _toggleScratchers = AppConfig.AreScratchersEnabled;
        _togglePromotedBuddies = AppConfig.PromotedBuddiesActivated;
    }

    protected override void OnEnable() {
        base.OnEnable();
        if (_rootViewStack == null) _rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
        if (_views == null) _views = CommonServiceFactory.GetService<Views>();
        if (_userService == null) _userService = CommonServiceFactory.GetService<UserService>();
        if (_inventoryService == null) _inventoryService = CommonServiceFactory.GetService<TorneVik.Client.Services.InventoryService>();
        StartCoroutine(LoadInitialSettings());
    }

    protected virtual void LoadImages() {
        if (DynamicImages.PlayerTempProfileSprite != null) {
            _currentProfileImage = DynamicImages.PlayerTempProfileSprite;
            RaisePropertyChanged("CurrentProfileImage", CurrentProfileImage);
        } else if (_userService != null) {
            if (_userService.User.UserPicture != null && !string.IsNullOrEmpty(_userService.User.UserPicture.Medium)) {
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_userService.User.UserPicture.Medium, true, texture => {
                    _currentProfileImage = texture;
                    RaisePropertyChanged("CurrentProfileImage", CurrentProfileImage);
                });
            } else {
                _currentProfileImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_userService.User.Id);
                RaisePropertyChanged("CurrentProfileImage", CurrentProfileImage);
            }
        }
    }

    public void ExitSettings() {
        RaiseTrigger("SettingsHeaderButton");
        _rootViewStack.Pop();
    }

    public void SaveSettings() {
        RaiseTrigger("SettingsHeaderButton");
        PlayerPrefs.Save();
        if (IsGuest) {
            AlertEvent evt = new AlertEvent();
            evt.Title = LocalizationManager.GetString("LoginToSaveSettingsTitle", "Login Required", "The title of an alert dialog that shows the user they have to login to save settings.");
            evt.Message = LocalizationManager.GetString("LoginToSaveSettingsMessage", "You must login to change account settings.", "The message of an alert dialog that shows the user they have to login to save settings.");
            DomainEvents.Raise(evt);
        } else if (_confirmPasswordInput == _passwordInput) {
            if (_passwordInput.Length > 0 && _passwordInput.Length < _minPasswordLength) {
                AlertEvent evt = new AlertEvent();
                evt.Title = LocalizationManager.GetString("PasswordTooShortTitle", "Password is too short", "The title of an alert dialog that shows the user that the password given is too short.");
                evt.Message = string.Format(LocalizationManager.GetString("PasswordErrorMessage2", "Password must be between {0} and {1} characters, and may not contain spaces.", "The message of an alert dialog that shows a password error to the user"), _minPasswordLength, _maxPasswordLength);
                DomainEvents.Raise(evt);
            } else if (_usernameInput.Length < 4) {
                AlertEvent evt = new AlertEvent();
                evt.Title = LocalizationManager.GetString("UsernameIsTooShortTitle", "Username is too short", "This message appears when trying to change the username in the settings menu, but the name is too short");
                evt.Message = LocalizationManager.GetString("UsernameIsTooShortMessage", "Username must be between 4 and 20 characters.", "This message appears when trying to change the username in the settings menu, but the name is too short");
                DomainEvents.Raise(evt);
            } else if (!EmailValidator.IsEmailValid(_emailInput)) {
                AlertEvent evt = new AlertEvent();
                evt.Title = LocalizationManager.GetString("EmailIsInvalid", "Email is Invalid", "This message appears when trying to change the email in the settings menu, but it is invalid");
                evt.Message = LocalizationManager.GetString("EmailIsInvalidMessage", "Please enter a valid email.", "This message appears when trying to change the email in the settings menu, but the email is invalid");
                DomainEvents.Raise(evt);
            } else if (_userService != null) {
                if (!string.Equals(_emailInput, _userService.User.Email)) {
                    if (string.IsNullOrEmpty(_emailInput)) {
                        AlertEvent evt = new AlertEvent();
                        evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                        evt.Message = LocalizationManager.GetString("InvalidEmailAddress", "Email address is invalid", "This messages is called when an email address change is attempted, but the input does not have a valid email address.");
                        DomainEvents.Raise(evt);
                    } else {
                        _userService.UpdateEmail(_emailInput, delegate (Action<string> passwordCallBack) {
                            var evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                            evt.Message = LocalizationManager.GetString("EmailInUse", "This email address already has an account.", "This message is called when a user is trying to change his Email but it is already in use.");
                            DomainEvents.Raise(evt);
                        }, delegate (Error error) {
                            string updatedName;
                            if (error != null) {
                                if (error.ErrorCode == Errors.Users.EmailInUse.ErrorCode) {
                                    AlertEvent evt = new AlertEvent();
                                    evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                                    evt.Message = LocalizationManager.GetString("EmailInUse", "This email address already has an account.", "This message is called when a user is trying to change his Email but it is already in use.");
                                    DomainEvents.Raise(evt);
                                } else if (error.ErrorCode == Errors.Users.InvalidEmailAddress.ErrorCode) {
                                    AlertEvent evt = new AlertEvent();
                                    evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                                    evt.Message = LocalizationManager.GetString("InvalidEmailAddress", "Email address is invalid", "This messages is called when an email address change is attempted, but the input does not have a valid email address.");
                                    DomainEvents.Raise(evt);
                                } else if (error.ErrorCode == Errors.Users.UsernameInUse.ErrorCode) {
                                    AlertEvent evt = new AlertEvent();
                                    evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                                    evt.Message = LocalizationManager.GetString("UsernameInUse", "This username is already in use. Please pick a different username and try again.");
                                    DomainEvents.Raise(evt);
                                } else if (error.ErrorCode == Errors.Users.InvalidUsername.ErrorCode) {
                                    string title = LocalizationManager.GetString("InvalidUsernameTitle", "Oooops...", "The title of an alert dialog for invlaid username.");
                                    string message = LocalizationManager.GetString("ProfaneUsernameMessage", "Please pick a different username and try again.", "The message of an alert dialog for a profane username.");
                                    AlertEvent evt = new AlertEvent();
                                    evt.Title = title;
                                    evt.Message = message;
                                    DomainEvents.Raise(evt);
                                } else {
                                    AlertEvent evt = new AlertEvent();
                                    evt.Title = string.Empty;
                                    evt.Message = LocalizationManager.GetString("SettingsSavedFailed", "Settings failed to be saved, try again in a moment", "This message is called when a user's settings have not been succesfully saved");
                                    DomainEvents.Raise(evt);
                                }
                                RaisePropertyChanged(null, null);
                            } else {
                                if (_userService.User.Name == _usernameInput) updatedName = string.Empty;
                                else updatedName = _usernameInput;
                                _userService.Update(_userService.User.Name, updatedName, _passwordInput, _togglePromotedBuddies, TogglePresence, delegate (Error errorMessage) {
                                    if (errorMessage == null) {
                                        AlertEvent evt = new AlertEvent();
                                        evt.Title = string.Empty;
                                        evt.Message = LocalizationManager.GetString("SettingsSavedSuccess", "Settings saved", "This message is called when a user's settings have been succesfully saved");
                                        DomainEvents.Raise(evt);
                                    } else if (errorMessage.ErrorCode == Errors.Users.InvalidUsername.ErrorCode) {
                                        AlertEvent evt = new AlertEvent();
                                        evt.Title = string.Empty;
                                        evt.Message = LocalizationManager.GetString("InvalidUsername", "Username is Invalid", "This messages is called when settings are attempting to be saved, but the input does not have a valid Username.");
                                        DomainEvents.Raise(evt);
                                    } else {
                                        AlertEvent evt = new AlertEvent();
                                        evt.Title = string.Empty;
                                        evt.Message = LocalizationManager.GetString("SettingsSavedFailed", "Settings failed to be saved, try again in a moment", "This message is called when a user's settings have not been succesfully saved");
                                        DomainEvents.Raise(evt);
                                    }
                                    RaisePropertyChanged(null, null);
                                });
                            }
                        });
                    }
                } else {
                    string updatedName;
                    if (_userService.User.Name == _usernameInput) updatedName = string.Empty;
                    else updatedName = _usernameInput;
                    _userService.Update(_userService.User.Name, updatedName, _passwordInput, _togglePromotedBuddies, TogglePresence, delegate (Error error) {
                        if (error == null) {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = string.Empty;
                            evt.Message = LocalizationManager.GetString("SettingsSavedSuccess", "Settings saved", "This message is called when a user's settings have been succesfully saved");
                            DomainEvents.Raise(evt);
                        } else if (error != null && error.ErrorCode == Errors.Users.UsernameInUse.ErrorCode) {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = LocalizationManager.GetString("ErrorTitle", "Error", "This is a generic message used for when the title of an AlertEvent says 'Error'");
                            evt.Message = LocalizationManager.GetString("UsernameInUse", "This username is already in use. Please pick a different username and try again.", "This message appears when the user tries to input a username that already exists.");
                            DomainEvents.Raise(evt);
                        } else if (error.ErrorCode == Errors.Users.InvalidUsername.ErrorCode) {
                            string title = LocalizationManager.GetString("InvalidUsernameTitle", "Oooops...", "The title of an alert dialog for invlaid username.");
                            string message = LocalizationManager.GetString("ProfaneUsernameMessage", "Please pick a different username and try again.", "The message of an alert dialog for a profane username.");
                            AlertEvent evt = new AlertEvent();
                            evt.Title = title;
                            evt.Message = message;
                            DomainEvents.Raise(evt);
                        } else {
                            AlertEvent evt = new AlertEvent();
                            evt.Title = string.Empty;
                            evt.Message = LocalizationManager.GetString("SettingsSavedFailed", "Settings failed to be saved, try again in a moment", "This message is called when a user's settings have not been succesfully saved");
                            DomainEvents.Raise(evt);
                        }
                    });
                }
            }
        } else {
            AlertEvent evt = new AlertEvent();
            evt.Title = LocalizationManager.GetString("SettingsPasswordMismatchTitle", "Error", "This title appears when the passwords entered by the user do not match");
            evt.Message = LocalizationManager.GetString("SettingsPasswordMismatch", "The passwords do not match", "This message is called when the passwords entered by the user do not match");
            DomainEvents.Raise(evt);
        }
    }

    private void SavePromotedBuddies() {
        _userService.Update(_userService.User.Name, null, null, _togglePromotedBuddies, null, delegate (Error error) {
            if (error == null) {
                AppConfig.PromotedBuddiesActivated = _togglePromotedBuddies;
            } else {
                _togglePromotedBuddies = AppConfig.PromotedBuddiesActivated;
                AlertEvent evt = new AlertEvent();
                evt.Title = string.Empty;
                evt.Message = LocalizationManager.GetString("SettingsSavedFailed", "Settings failed to be saved, try again in a moment", "This message is called when a user's settings have not been succesfully saved");
                DomainEvents.Raise(evt);
            }
        });
    }

    private void SavePresence() {
        _userService.Update(_userService.User.Name, null, null, null, TogglePresence, delegate (Error error) {
            if (error == null) {
            } else {
                TogglePresence = AppConfig.IsPresenceEnabled;
                AlertEvent evt = new AlertEvent();
                evt.Title = string.Empty;
                evt.Message = LocalizationManager.GetString("SettingsSavedFailed", "Settings failed to be saved, try again in a moment", "This message is called when a user's settings have not been succesfully saved");
                DomainEvents.Raise(evt);
            }
        });
    }

    private IEnumerator LoadInitialSettings() {
        IsLoading = true;
        IsFacebookConnected = CommonServiceFactory.GetService<FacebookManager>().IsConnected;
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || _userService == null || !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay);
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .LoadProfileSettings(response => {
                if (response.Error != null) {
                    Debug.LogError("Failed to load remote settings: " + response.Error);
                } else {
                    AppConfig.PromotedBuddiesActivated = _togglePromotedBuddies = response.Data.PromotedBuddiesEnabled;
                    TogglePresence = response.Data.PresenceEnabled;
                }
                IsLoading = false;
            });

        TorneVik.Client.Services.NetworkService.QueueNetworkRequest(request);

        _usernameInput = _userService.User.Name;
        _emailInput = _userService.User.Email;
        _passwordInput = string.Empty;
        _confirmPasswordInput = string.Empty;
        _passwordsMatch = true;
        _toggleSound = AppConfig.IsAudioEnabled;
        _toggleNotificationsSound = AppConfig.IsNotificationSoundEnabled;
        _toggleScratchers = AppConfig.AreScratchersEnabled;

        yield return new WaitWhile(() => _inventoryService.Inventory == null);
        _numBonusRolls = _inventoryService.Inventory.GetQuantity("BonusRoll");

        LoadImages();

        RaisePropertyChanged(null, null);

        yield return null;
    }

    public bool IsLoading {
        get { return _isLoading; }
        set {
            _isLoading = value;
            RaisePropertyChanged("IsLoading", _isLoading);
        }
    }

    public bool HasPresenceFeature {
        get {
            return Singleton<FeatureService>.Instance.HasFeature("presence");
        }
    }

    public string UsernameInputField {
        get { return _usernameInput; }
        set {
            _usernameInput = value;
            RaisePropertyChanged("UsernameInputField", UsernameInputField);
        }
    }

    public void OnUsernameInputComplete(string updatedUsernameInput) {
        _usernameInput = updatedUsernameInput;
    }

    public string EmailInputField {
        get { return _emailInput; }
        set {
            _emailInput = value;
            RaisePropertyChanged("EmailInputField", EmailInputField);
        }
    }

    public void OnEmailInputComplete(string updatedEmailInput) {
        _emailInput = updatedEmailInput;
    }

    public string PasswordInputField {
        get { return _passwordInput; }
        set {
            _passwordInput = value;
            RaisePropertyChanged("PasswordInputField", PasswordInputField);
        }
    }

    public string ConfirmPasswordInputField {
        get { return _confirmPasswordInput; }
        set {
            _confirmPasswordInput = value;
            RaisePropertyChanged("ConfirmPasswordInputField", ConfirmPasswordInputField);
        }
    }

    public void OnPasswordInputComplete(string updatedPassword) {
        _passwordInput = updatedPassword;
    }

    public void OnConfirmPasswordInputComplete(string updatedPassword) {
        _confirmPasswordInput = updatedPassword;
        if (_passwordInput == _confirmPasswordInput) {
            _passwordsMatch = true;
        } else {
            _passwordsMatch = false;
        }
        RaisePropertyChanged("PasswordsMatch", PasswordsMatch);
    }

    public bool PasswordsMatch {
        get { return _passwordsMatch; }
    }

    public Sprite CurrentProfileImage {
        get { return _currentProfileImage; }
        set {
            _currentProfileImage = value;
            RaisePropertyChanged("CurrentProfileImage", _currentProfileImage);
        }
    }

    public void SetProfileImage() {
        var facebook = CommonServiceFactory.GetService<FacebookManager>();
        if (!facebook.IsConnected) {
            AttemptLogin(() => {
                if ((facebook).IsConnected) {
                    SetProfileImage();
                    return;
                }

                AlertEvent evt = new AlertEvent();
                evt.Title = LocalizationManager.GetString("MustFacebookConnectTitle", "Sign In!", "Shown when the user must sign in to Facebook");
                evt.Message = LocalizationManager.GetString("MustFacebookConnectMessage", "You must connect to Facebook in order to update your profile picture.", "Shown when the user must sign in to Facebook");
                DomainEvents.Raise(evt);
            });
        } else {
            var popup = new IndeterminateOperationPopup();
            facebook.GetFacebookAlbumData(result => {
                popup.ReleaseReservation();
                if (result.Error != null) {
                    AlertEvent evt = new AlertEvent();
                    evt.Title = LocalizationManager.GetString("CannotFetchFcebookPhotoErrorTitle", "Sorry!", "Shown when the user fails to fetch their photos");
                    evt.Message = LocalizationManager.GetString("CannotFetchFcebookPhotoErrorMessage", "Cannot fetch Facebook photos at this time. Please try again later.", "Shown when the user fails to fetch their photos");
                    DomainEvents.Raise(evt);
                    Debug.Log(result.Error);
                } else {
                    _rootViewStack.Push(CommonServiceFactory.GetService<FacebookPhotoSelectViewModel>());
                }
            });
        }
    }

    private void AttemptLogin(Action postAction) {
        (CommonServiceFactory.GetService<FacebookManager>())
            .ConnectCurrentAccount(true, null, null, postAction);
    }

    public void LogoutFacebook() {
        AlertEvent evt = new AlertEvent();
        evt.IsConfirm = true;
        evt.Title = LocalizationManager.GetString("LogoutFacebookPromptTitle", "Are you sure?", "The title of an alert dialog for logging out of facebook.");
        evt.Message = LocalizationManager.GetString("LogoutFacebookPromptMessage", "Are you sure you want to log out of Facebook?", "The message of an alert dialog for logging out of facebook.");
        evt.ActionLabel = LocalizationManager.GetString("Yes", "Yes", "The word Yes on a button.");
        evt.DeclineLabel = LocalizationManager.GetString("No", "No", "The word No on a button.");
        evt.OnAccept = () => {
            CommonServiceFactory.GetService<FacebookManager>().Logout();
            IsFacebookConnected = false;
            RaiseAllPropertiesChanged();

            AlertEvent innerEvt = new AlertEvent();
            innerEvt.Title = LocalizationManager.GetString("LogoutFacebookSuccessTitle", "Logged out of Facebook", "The title of an alert dialog for success logging out of facebook.");
            innerEvt.Message = LocalizationManager.GetString("LogoutFacebookSuccessMessage", "You are now logged out of Facebook.", "The message of an alert dialog for success logging out of facebook.");
            DomainEvents.Raise(innerEvt);
        };
        DomainEvents.Raise(evt);
    }

    private bool _toggleSound;
    public bool ToggleSound {
        get { return _toggleSound; }
        set {
            _toggleSound = value;
            AppConfig.IsAudioEnabled = _toggleSound;
            RaisePropertyChanged("ToggleSound", ToggleSound);
        }
    }

    private bool _toggleNotificationsSound;
    public bool ToggleNotificationsSound {
        get { return _toggleNotificationsSound; }
        set {
            _toggleNotificationsSound = value;
            AppConfig.IsNotificationSoundEnabled = value;

            Cymetec.CymetecPlatform.Instance.SetNotificationsSoundEnabled(_toggleNotificationsSound);

            RaisePropertyChanged("ToggleNotificationsSound", ToggleNotificationsSound);
        }
    }

    public bool OfferNotificationSoundToggle {
        get {
#if UNITY_EDITOR
            return true;
#elif UNITY_IOS
            return true;
#else
            return false;
#endif
        }
    }

    private bool _toggleScratchers;
    public bool ToggleScratchers {
        get { return _toggleScratchers; }
        set {
            _toggleScratchers = value;
            AppConfig.AreScratchersEnabled = value;
            RaisePropertyChanged("ToggleScratchers", ToggleScratchers);
        }
    }

    public void BonusRollsIAP() {
        var storeView = CommonServiceFactory.GetService<Views>().MainStorefrontView;
        if (storeView != null) {
            storeView.Show("BonusRollStore");
        }
    }

    private int _numBonusRolls;
    public int NumBonusRolls {
        get { return _numBonusRolls; }
        set {
            _numBonusRolls = value;
            RaisePropertyChanged("NumBonusRolls", NumBonusRolls);
        }
    }

    public string NumBonusRollsString {
        get {
            return LocalizationManager
                .GetString("NumBonusRolls", "You Have ~ Bonus Rolls", "This message is shown in the settings screen under the \"Bonus Rolls\" header")
                .LeanFormat(_numBonusRolls);
        }
    }

    private bool _togglePromotedBuddies;
    public bool TogglePromotedBuddies {
        get { return _togglePromotedBuddies; }
        set {
            _togglePromotedBuddies = value;
            RaisePropertyChanged("TogglePromotedBuddies", TogglePromotedBuddies);
        }
    }
    public void SetTogglePromotedBuddies(bool value) {
        TogglePromotedBuddies = value;
        SavePromotedBuddies();
    }
    public bool TogglePresence {
        get { return AppConfig.IsPresenceEnabled; }
        set {
            AppConfig.IsPresenceEnabled = value;
            RaisePropertyChanged("TogglePresence", TogglePresence);
        }
    }
    public void SetTogglePresence(bool value) {
        TogglePresence = value;
        SavePresence();
    }

    public bool ShouldShowRemoveAds {
        get {
            bool shouldShowRemoveAds = false;
            if (CommonServiceFactory.GetService<InventoryManager>().IsLoaded) {
                var inventory = CommonServiceFactory.GetService<TorneVik.Client.Services.InventoryService>().Inventory;
                InventoryItem noAds = inventory.Get("NoAds");
                shouldShowRemoveAds = noAds == null || noAds.Quantity == 0;
            }

            return shouldShowRemoveAds;
        }
    }

    public void RemoveAds() {
        CommonServiceFactory.GetService<Views>().MainStorefrontView.Show("BonusRollStore");
    }

    public void ManageBlockedUsers() {
        CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().BlockListView);
    }

    public void PrivacyPolicy() {
        Application.OpenURL(Constants.privacyPolicyURL);
    }

    public void TermsOfService() {
        Application.OpenURL(Constants.termsOfServiceURL);
    }

    public void LegalPopup() {
        string hasbroYahtzeeTMTitle = LocalizationManager.GetString("SettingsHasbroYahtzeeTMPopupTitle", "The HASBRO GAMING and YAHTZEE names\n and logos are trademarks of Hasbro", null);
        string hasbroLegalTitle = LocalizationManager.GetString("SettingsHasbroLegalPopupTitle", "© 2016 Hasbro, Pawtucket, RI 02861-1059 USA.\n", null);
        var evt = new AlertEvent();
        evt.Title = string.Format("{0}\n{1}\n{2}", hasbroYahtzeeTMTitle, hasbroLegalTitle, LocalizationManager.GetString("SettingsLegalPopupTitle", "All Rights Reserved.\nTM & © denote U.S. Trademarks", "Title of the Legal popup"));
        evt.Message = LocalizationManager.GetString("SettingsLegalPopupMessage", "Ferris Bueller's Day Off © 2016 Paramount Pictures. All Rights Reserved.Ghostbusters TM & ©\n2016 Columbia Pictures Industries, Inc. All Rights Reserved.", "Message of the Legal popup");
        evt.UseBigDialog = true;
        DomainEvents.Raise(evt);
    }

    public void UpdateLocalizations() {
        LocalizationManager.LoadFromLocalizeDirect();
    }

    public void SetEnglishLocale() {
        LocalizationManager.OverrideLanguage = "en";
    }

    public void SetFrenchLocale() {
        LocalizationManager.OverrideLanguage = "fr";
    }

    public void SetItalianLocale() {
        LocalizationManager.OverrideLanguage = "it";
    }

    public void SetGermanLocale() {
        LocalizationManager.OverrideLanguage = "de";
    }

    public void SetSpanishLocale() {
        Debug.Log("SetSpanishLocale!");
        LocalizationManager.OverrideLanguage = "es";
    }

    public void SetAutoLocale() {
        LocalizationManager.OverrideLanguage = null;
    }

    public void SwitchToProductionServices() {
        SwitchService(ServerConfig.Production);
    }

    public void SwitchToPreviewServices() {
        SwitchService(ServerConfig.Preview);
    }

    public void SwitchToPreviewNoSslServices() {
        SwitchService(ServerConfig.PreviewNoSsl);
    }

    public void SwitchToStagingServices() {
        SwitchService(ServerConfig.Staging);
    }

    public bool IsProductionService {
        get {
            return AppConfig.CurrentServiceConfig == ServerConfig.Production;
        }
    }

    public bool IsPreviewService {
        get {
            return AppConfig.CurrentServiceConfig == ServerConfig.Preview;
        }
    }

    public bool IsPreviewNoSslService {
        get {
            return AppConfig.CurrentServiceConfig == ServerConfig.PreviewNoSsl;
        }
    }

    public bool IsLocalDevService {
        get {
            return AppConfig.CurrentServiceConfig == ServerConfig.LocalDevServer;
        }
    }

    public bool IsStagingService {
        get {
            return AppConfig.CurrentServiceConfig == ServerConfig.Staging;
        }
    }

    public bool IsGuest {
        get { return AuthenticationManager.IsLoggedInAsGuest; }
    }

    public void LoginFromGuest() {
        if (AuthenticationManager.IsLoggedInAsGuest) {
            LoginViewModel.Show(this, () => {
                StartCoroutine(LoadInitialSettings());
            });
        }
    }

    public bool IsFacebookConnected {
        get { return _connectedToFacebook; }
        set {
            _connectedToFacebook = value;
        }
    }

    public string BuildInfo {
        get {
            if (_buildInfo == null) {
                string buildNumber = "local";
                string version = DeviceInfo.Instance.Version;

                var buildInfoAsset = (TextAsset)Resources.Load("BuildInfo");
                if(buildInfoAsset != null) {
                    var buildInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(buildInfoAsset.text);
                    string number = null;
                    if (buildInfo.TryGetValue("BuildNumber", out number)) {
                        buildNumber = number;
                    }
                }
                _buildInfo = string.Format("v{0} ({1})", version, buildNumber);
            }
            return _buildInfo;
        }
    }

    public bool CanRestorePurchases { 
        get {
            return false;
        } 
    }

    public void RestorePurchases() {
        CommonServiceFactory.GetService<InAppPurchaseManager>().RestorePurchases();
        AlertEvent evt = new AlertEvent();
        evt.Title = LocalizationManager.GetString("PurchasesRestoredTitle", "Purchases Restored", "The title of a popup after restoring purchases from settings");
        evt.Message = LocalizationManager.GetString("PurchasesRestoredBody", "Past purchase transactions, if any, have been restored.", "The body of a popup after restoring purchases from settings");
        DomainEvents.Raise(evt);
    }

    private void SwitchService(ServerConfig newConfig) {
        AppConfig.ClearAllData();
        CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().Logout();
        PlayerPrefs.SetInt("ServerOverride", (int)newConfig);

        DomainEvents.Raise<IndeterminateOperationChangedEvent>(new IndeterminateOperationChangedEvent() { Operation = new IndeterminateOperation() { Text = LocalizationManager.GetString("RestartAppToSwitch", "Restart the game to finish switching services...", "Shown as a popup to prompt user to quit game and restart it when switching API services"), CurrentStatus = IndeterminateOperation.Status.Underway } });
    }
}
