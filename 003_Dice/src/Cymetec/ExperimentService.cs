/*
 * Wraps the Leanplum SDK as a Unity component that registers experiment variables, forwards
 * analytics events and user attributes, and reads server-tuned values back. Init decides from the
 * Leanplum keys whether the service is active and defines each configured ExperimentVariable. The
 * SDK itself starts only once Begin has a user id and a titan token, which SetProfileUserId and
 * SetTitanToken supply in either order, after an optional user attribute retrieval. Events,
 * purchases and attributes raised before StartCallback runs are held in the pending lists and the
 * userAttributes map, then flushed there. ExperimentVariable keeps each value as text or a
 * collection that Leanplum change handlers overwrite, and GetValue converts it when asked.
 */
using System;
using System.Collections.Generic;
using LeanplumSDK;
using UnityEngine;
using System.Linq;

namespace Cymetec
{
    public class ExperimentService : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which the last user id given to SetProfileUserId is saved, so Init
        /// can reuse it on the next launch.
        /// </summary>
        const string UserIdPrefsKey = "SP.ExperimentService.UserId";

        /// <summary>
        /// Variables set up in the inspector; Init registers those with a non-empty varName, and
        /// only when the service becomes active.
        /// </summary>
        public ExperimentVariable[] experimentVariables;
        /// <summary>
        /// True only when Init found all four Leanplum settings non-empty; while false, tracking
        /// and attribute calls do nothing and Begin never starts the SDK.
        /// </summary>
        private bool isActive;
        private CymetecPlatformConfig config;
        private bool areVariablesLoaded;
        /// <summary>
        /// Lookup by varName used by GetVariableValue; filled by Init and AddVariable, where a
        /// repeated name replaces the earlier entry.
        /// </summary>
        private Dictionary<string, ExperimentVariable> variables = new Dictionary<string, ExperimentVariable>();
        private bool isContentDownloaded;
        private bool isProd;
        private string titanToken;
        private string userId;
        /// <summary>
        /// Set as soon as Begin has called Leanplum.Start, whereas isLeanplumRunning waits for
        /// StartCallback; between the two, events and purchases are queued rather than sent.
        /// </summary>
        private bool isStarted;
        private bool isLeanplumRunning;
        /// <summary>
        /// Together with isRetrievingUserAttributes, makes Begin run UserAttributesRetriever at
        /// most once and ignore calls made while it is still working.
        /// </summary>
        private bool hasRetrievedUserAttributes;
        private bool isRetrievingUserAttributes;
        /// <summary>
        /// Set when an attribute changes before StartCallback; StartCallback then sends the whole
        /// userAttributes map once.
        /// </summary>
        private bool hasPendingUserAttributes;
        /// <summary>
        /// Shared map of user attributes: filled by the retriever, written by SetUserAttribute, and
        /// handed whole to the persister and to Leanplum.Start.
        /// </summary>
        private Dictionary<string, object> userAttributes = new Dictionary<string, object>();
        /// <summary>
        /// Static, so it applies to every instance; each null property falls back to the config
        /// value.
        /// </summary>
        private static LeanplumSettings overrideLeanplumSettings;

        public event Action OnPromoShown;
        public event Action OnVariablesLoaded;

        public event Action OnContentDownloaded;
        /// <summary>
        /// Custom events held until StartCallback, kept in arrival order.
        /// </summary>
        private List<PendingEvent> pendingEvents = new List<PendingEvent>();
        private List<PendingPurchaseEvent> pendingPurchaseEvents = new List<PendingPurchaseEvent>();

        /// <summary>
        /// Receives userAttributes to fill and a callback it must invoke when done; until that
        /// callback runs, Begin does not start Leanplum.
        /// </summary>
        public Action<Dictionary<string, object>, Action> UserAttributesRetriever { get; set; }

        /// <summary>
        /// Called with the whole userAttributes map after every accepted attribute change.
        /// </summary>
        public Action<Dictionary<string, object>> UserAttributesPersister { get; set; }

        /// <summary>
        /// Must run before Init to affect whether the service becomes active, since Init checks the
        /// keys once; the getters read it on every use, so Begin also sees later changes.
        /// </summary>
        public static void OverrideLeanplumSettings(LeanplumSettings settings)
        {
            overrideLeanplumSettings = settings;
        }

        /// <summary>
        /// A non-null override wins even when empty: an AppId override of "" makes Init leave the
        /// service inactive. Fields are independent, so an override with only AppId set still takes
        /// the dev key from config.
        /// </summary>
        string LeanplumAppId
        {
            get { return overrideLeanplumSettings == null || overrideLeanplumSettings.AppId == null ? config.LeanplumAppId : overrideLeanplumSettings.AppId; }
        }

        string LeanplumDevKey
        {
            get { return overrideLeanplumSettings == null || overrideLeanplumSettings.DevKey == null ? config.LeanplumDevKey : overrideLeanplumSettings.DevKey; }
        }

        string LeanplumProdKey
        {
            get { return overrideLeanplumSettings == null || overrideLeanplumSettings.ProdKey == null ? config.LeanplumProdKey : overrideLeanplumSettings.ProdKey; }
        }

        string LeanplumGcmSenderId
        {
            get { return overrideLeanplumSettings == null || overrideLeanplumSettings.GcmSenderId == null ? config.LeanplumGcmSenderId : overrideLeanplumSettings.GcmSenderId; }
        }

        /// <summary>
        /// Loads any saved user id first, so a later SetTitanToken alone can start Leanplum. If any
        /// of the four keys is missing the service stays inactive: no SDK is chosen and no
        /// configured variables are registered, so GetVariableValue only returns defaults for them.
        /// </summary>
        public void Init(CymetecPlatformConfig config, bool isProd)
        {
            this.config = config;

            if (PlayerPrefs.HasKey(UserIdPrefsKey))
            {
                userId = PlayerPrefs.GetString(UserIdPrefsKey);
            }

            if (!string.IsNullOrEmpty(LeanplumAppId)
                && !string.IsNullOrEmpty(LeanplumDevKey)
                && !string.IsNullOrEmpty(LeanplumProdKey)
                && !string.IsNullOrEmpty(LeanplumGcmSenderId))
            {
                isActive = true;
                this.isProd = isProd;
                // The editor uses the native SDK; every other platform uses the Android one and
                // also gets the GCM sender id.
                if (Application.isEditor)
                {
                    LeanplumFactory.SDK = new LeanplumNative();
                }
                else
                {
                    LeanplumFactory.SDK = new LeanplumAndroid();
                    Leanplum.SetGcmSenderId(LeanplumGcmSenderId);
                }
                if (experimentVariables != null)
                {
                    foreach (var expVar in experimentVariables)
                    {

                        // Entries with an empty name are skipped. A repeated name replaces the
                        // dictionary entry, but Initialize still runs for each entry.
                        if (!string.IsNullOrEmpty(expVar.varName))
                        {

                            variables[expVar.varName] = expVar;

                            // The declared type picks the Initialize<T> branch, which parses
                            // varValue; text that doesn't parse as that type throws out of Init,
                            // leaving later entries unregistered and the milestone unmarked.
                            if (expVar.type == ExperimentVariable.VariableType.String)
                            {
                                variables[expVar.varName].Initialize<string>();
                            }
                            else if (expVar.type == ExperimentVariable.VariableType.Bool)
                            {
                                variables[expVar.varName].Initialize<bool>();
                            }
                            else if (expVar.type == ExperimentVariable.VariableType.Int)
                            {
                                variables[expVar.varName].Initialize<int>();
                            }
                            else if (expVar.type == ExperimentVariable.VariableType.Float)
                            {
                                variables[expVar.varName].Initialize<float>();
                            }
                            else if (expVar.type == ExperimentVariable.VariableType.Dictionary)
                            {
                                variables[expVar.varName].Initialize<Dictionary<string, object>>();
                            }
                            else if (expVar.type == ExperimentVariable.VariableType.List)
                            {
                                variables[expVar.varName].Initialize<List<object>>();
                            }
                        }
                    }
                }

            }

            // Reached whether or not the service became active.
            SPBenchmarker.Instance.MarkMilestone("ExperimentService.Init complete");
        }

        /// <summary>
        /// Returns default(T) with a warning for an unknown name, e.g. 0 for int or null for
        /// string; otherwise converts the stored value, which may already hold the server's latest.
        /// </summary>
        public T GetVariableValue<T>(string name)
        {
            T val = default(T);
            ExperimentVariable expVar = null;
            if (!variables.TryGetValue(name, out expVar))
            {
                Debug.LogWarning("Attempt to get variable [" + name + "] that wasn't defined with ExperimentService");
            }
            else
            {
                val = expVar.GetValue<T>();
            }


            return val;
        }

        private void Begin()
        {
            // The first call hands userAttributes to the retriever and returns; the retriever's
            // callback re-enters Begin with the retrieved flag set, so the start goes ahead with
            // the filled map. Calls arriving meanwhile return early.
            if (UserAttributesRetriever != null && !hasRetrievedUserAttributes)
            {
                if (isRetrievingUserAttributes) return;
                isRetrievingUserAttributes = true;
                UserAttributesRetriever(userAttributes, () =>
                {
                    hasRetrievedUserAttributes = true;
                    Begin();
                });
                return;
            }

            // Start needs all three: active, a token and a user id. Whichever of SetTitanToken and
            // SetProfileUserId supplies the last one triggers the start.
            if (isActive && titanToken != null && userId != null)
            {
                SocketUtilsFactory.Utils = new SocketUtils();
                Leanplum.SetAppVersion(NativeInfo.GetAppVersion(false));
                // isProd from Init picks the key pair: the dev key for development mode, the prod
                // key for production.
                if (!isProd)
                {
                    Debug.Log("Starting Leanplum in DEV mode app id = " + LeanplumAppId);
                    Leanplum.SetAppIdForDevelopmentMode(LeanplumAppId, LeanplumDevKey);
                }
                else
                {
                    Debug.Log("Starting Leanplum in PROD mode app id = " + LeanplumAppId);
                    Leanplum.SetAppIdForProductionMode(LeanplumAppId, LeanplumProdKey);
                }
                DontDestroyOnLoad(LeanplumUnityHelper.Instance.gameObject);//this turns them into root gameobjects
                // Runs on every VariablesChanged, not only the first, so OnVariablesLoaded
                // handlers may be called more than once.
                Leanplum.VariablesChanged += delegate
                {
                    areVariablesLoaded = true;
                    if (OnVariablesLoaded != null) OnVariablesLoaded();
                };

                Leanplum.VariablesChangedAndNoDownloadsPending += delegate
                {
                    isContentDownloaded = true;
                    if (OnContentDownloaded != null) OnContentDownloaded();
                };

                // The titan token becomes the device id and is set before Start.
                Leanplum.SetDeviceId(titanToken);

                // isStarted is set right after this call, while isLeanplumRunning waits for
                // StartCallback, so tracking made in between is queued rather than sent.
                Leanplum.Start(userId, userAttributes, StartCallback);
                isStarted = true;

                // Customer is true when PlayerPrefs holds the CymetecProfile.P key. These
                // attributes go through SetUserAttribute, so if StartCallback has not run yet they
                // are marked pending and sent with the whole map there.
                if (PlayerPrefs.HasKey("CymetecProfile.P"))
                    SetProfileCustom("Customer", true);
                else
                    SetProfileCustom("Customer", false);
                SetProfileCustom("GameVersionName", NativeInfo.GetAppVersion(false));
                SetProfileCustom("GameVersionNumber", NativeInfo.GetAppBuildNumber(false));
            }
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="varValue"></param>
        public void AddVariable(string varName, string varValue)
        {
            // Runtime equivalent of an inspector entry: it records the name and value, defines the
            // Leanplum variable with that default, and replaces any entry of the same name. This
            // works whether or not Init made the service active.
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, varValue);
            experimentVariable.Initialize<string>();
            variables[varName] = experimentVariable;
        }
        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="varValue"></param>
        public void AddVariable(string varName, bool varValue)
        {
            // The bool is stored as its ToString text, "True" or "False", which Initialize parses
            // back.
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, varValue);
            experimentVariable.Initialize<bool>();
            variables[varName] = experimentVariable;
        }
        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="varValue"></param>
        public void AddVariable(string varName, int varValue)
        {
            // Stored as text, e.g. 42 becomes "42", and parsed back to 42 when the Leanplum
            // variable is defined.
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, varValue);
            experimentVariable.Initialize<int>();
            variables[varName] = experimentVariable;
        }
        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="varValue"></param>
        public void AddVariable(string varName, float varValue)
        {
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, varValue);
            experimentVariable.Initialize<float>();
            variables[varName] = experimentVariable;
        }
        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="list"></param>
        public void AddVariable(string varName, List<object> list)
        {
            // The list instance itself is kept, not copied, and becomes the Leanplum default.
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, list);
            experimentVariable.Initialize<List<object>>();
            variables[varName] = experimentVariable;
        }
        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="dictionary"></param>
        public void AddVariable(string varName, Dictionary<string, object> dictionary)
        {
            // A map holding nested maps is split into dotted sub-variables by Initialize through
            // TrackInnerDictionaryValues.
            var experimentVariable = new ExperimentVariable();
            experimentVariable.SetValue(varName, dictionary);
            experimentVariable.Initialize<Dictionary<string, object>>();
            variables[varName] = experimentVariable;
        }

        /// <summary>
        /// Becomes true on the first VariablesChanged from Leanplum and stays true.
        /// </summary>
        public bool AreVariablesLoaded { get { return areVariablesLoaded; } }

        /// <summary>
        /// Reports isLeanplumRunning, so it is true only after StartCallback ran, not merely after
        /// Begin called Start.
        /// </summary>
        public bool IsStarted { get { return isLeanplumRunning; } }

        /// <summary>
        /// Set once Leanplum reports changed variables with no downloads pending; like
        /// AreVariablesLoaded, it stays true.
        /// </summary>
        public bool IsContentDownloaded { get { return isContentDownloaded; } }

        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration)
        {
            var eventName = "fte_flow";
            var args = new Dictionary<string, object>();
            args.Add("step", step);
            args.Add("complete", fteComplete);
            TrackCustomEvent(eventName, args);
        }

        public void TrackLogin(string loginType)
        {
            var eventName = "login";
            var args = new Dictionary<string, object>();
            args.Add("login_type", loginType);
            TrackCustomEvent(eventName, args);
        }

        /// <summary>
        /// Purchases are dropped entirely until Begin has called Start, unlike custom events, which
        /// queue while inactive. Failed payments are not tracked.
        /// </summary>
        public void TrackPayment(bool success, string error, int amountLocal, int amountUsCents, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context)
        {
            if (isActive && isStarted && success)
            {
                // Cents become dollars rounded to two places, e.g. 1999 gives 19.99.
                var amountUsDollars = (double)Math.Round((amountUsCents / 100.0), 2);
                // After Start but before StartCallback the purchase is queued and replayed there
                // with the same amount and SKU.
                if (isLeanplumRunning)
                {
                    Leanplum.Track("Purchase", amountUsDollars, storeSku);
                }
                else
                {
                    pendingPurchaseEvents.Add(new PendingPurchaseEvent { AmountUsDollars = amountUsDollars, StoreSku = storeSku });
                }

            }
        }

        public void TrackLevelUp(string level)
        {
            var eventName = "level_up";
            var args = new Dictionary<string, object>();
            args.Add("level", level);
            TrackCustomEvent(eventName, args);
        }

        public void TrackRegistration(string email, string registrationType, string error, bool isNew)
        {
            var eventName = "registration";
            var args = new Dictionary<string, object>();
            args.Add("email", email);
            args.Add("type", registrationType);
            TrackCustomEvent(eventName, args);
        }

        /// <summary>
        /// extras are alternating keys and values added beside the type argument.
        /// </summary>
        public void TrackViral(string viralType, params object[] extras)
        {
            var eventName = "viral";
            var args = new Dictionary<string, object>();
            args.Add("type", viralType);
            TrackCustomEvent(eventName, CombineArgs(args, extras));
        }

        /// <summary>
        /// Reads extras as key, value pairs: ("source", "invite", "count", 3) adds source=invite
        /// and count=3. Keys use ToString, and a key equal to an existing one, such as type,
        /// overwrites it. The loop expects an even count, since it reads i + 1 for each i. It
        /// returns the same map it was given, now filled.
        /// </summary>
        private Dictionary<string, object> CombineArgs(Dictionary<string, object> l, object[] extras)
        {
            if (extras != null && extras.Length > 0)
            {
                for (var i = 0; i < extras.Length; i += 2)
                {
                    var key = extras[i].ToString();
                    l[key] = extras[i + 1];
                }
            }
            return l;
        }

        public void TrackPromo(string action, string type, string promoId)
        {
            var eventName = "promo";
            var args = new Dictionary<string, object>();
            args.Add("action", action);
            args.Add("type", type);
            args.Add("promo_id", promoId);
            TrackCustomEvent(eventName, args);
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem)
        {
            var eventName = "achievement";
            var args = new Dictionary<string, object>();
            args.Add("achievement_id", achievementId);
            args.Add("name", name);
            args.Add("achievement_system", achievementSystem);
            TrackCustomEvent(eventName, args);
        }

        /// <summary>
        /// Shared path for every Track wrapper except payments: dropped while inactive, queued
        /// until StartCallback has run, and sent directly afterwards.
        /// </summary>
        public void TrackCustomEvent(string eventName, Dictionary<string, object> extras)
        {
            if (isActive)
            {
                if (isLeanplumRunning)
                {
                    Leanplum.Track(eventName, extras);
                }
                else
                {
                    // The Args map is held by reference, so changes the caller makes before the
                    // replay are sent too.
                    pendingEvents.Add(new PendingEvent { Name = eventName, Args = extras });
                }
            }
        }

        public void TrackConnect(string connection, string firstName, string lastName, Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email)
        {
            var eventName = "connect";
            var args = new Dictionary<string, object>();
            args.Add("connection", connection);
            args.Add("id", id);
            args.Add("first_name", firstName);
            args.Add("last_name", lastName);
            // Gender goes out as the one-letter code from GetGenderValue.
            args.Add("gender", GetGenderValue(gender));
            args.Add("email", email);
            TrackCustomEvent(eventName, args);
        }

        /// <summary>
        /// Each change is stored in userAttributes and the whole map is handed to the persister
        /// before the SDK is involved. Once running, only the changed pair is sent; otherwise the
        /// pending flag defers the full map to StartCallback. Ignored while inactive.
        /// </summary>
        void SetUserAttribute(string name, object val)
        {
            if (isActive)
            {
                userAttributes[name] = val;

                if (UserAttributesPersister != null)
                {
                    UserAttributesPersister(userAttributes);
                }

                if (isLeanplumRunning)
                {
                    var dict = new Dictionary<string, object>();
                    dict.Add(name, val);
                    Leanplum.SetUserAttributes(dict);
                }
                else
                {
                    hasPendingUserAttributes = true;
                }
            }
        }

        public void SetProfileCustom(string name, object val)
        {
            SetUserAttribute(name, val);
        }
        public void SetProfileAge(int age)
        {
            SetUserAttribute("age", age);
        }
        public void SetProfileGender(Gender gender)
        {
            SetUserAttribute("gender", GetGenderValue(gender));
        }

        /// <summary>
        /// Female, Other and Unknown map to F, O and U; any other value falls through to M.
        /// </summary>
        private string GetGenderValue(Gender gender)
        {
            var genderStr = "M";
            if (gender == Gender.Female)
                genderStr = "F";
            else if (gender == Gender.Other)
                genderStr = "O";
            else if (gender == Gender.Unknown)
                genderStr = "U";
            return genderStr;
        }

        /// <summary>
        /// Ignored while inactive or for an empty id. The id is saved to PlayerPrefs for the next
        /// Init. Before the start it may trigger Begin; afterwards it is forwarded to
        /// Leanplum.SetUserId.
        /// </summary>
        public void SetProfileUserId(string userId)
        {
            if (isActive && !string.IsNullOrEmpty(userId))
            {
                this.userId = userId;

                PlayerPrefs.SetString(UserIdPrefsKey, userId);

                if (!isStarted)
                {
                    Begin();
                }
                else
                {
                    Leanplum.SetUserId(userId);
                }
            }
        }
        /// <summary>
        /// A non-empty token is recorded as the titan_token attribute even after the start, but it
        /// becomes the device id only when given before the start, so later tokens do not change
        /// the device id.
        /// </summary>
        public void SetTitanToken(string titanToken)
        {
            if (!string.IsNullOrEmpty(titanToken))
                SetUserAttribute("titan_token", titanToken);
            if (isActive && !string.IsNullOrEmpty(titanToken) && !isStarted)
            {
                this.titanToken = titanToken;
                Begin();
            }
        }

        /// <summary>
        /// Does nothing while inactive or before Begin has called Start.
        /// </summary>
        public void ForceContentUpdate()
        {
            if (isActive && isStarted)
                Leanplum.ForceContentUpdate();
        }

        /// <summary>
        /// The success flag is not consulted: running is set either way.
        /// </summary>
        private void StartCallback(bool isSuccessfull)
        {
            // Must be set before the replay, so that TrackCustomEvent sends directly instead of
            // adding to pendingEvents while that list is being enumerated.
            isLeanplumRunning = true;

            foreach (var pendingEvent in pendingEvents)
            {
                TrackCustomEvent(pendingEvent.Name, pendingEvent.Args);
            }
            pendingEvents.Clear();

            // Purchases queued between Start and this callback are sent directly, since their
            // amounts are already in dollars.
            foreach (var purchaseEvent in pendingPurchaseEvents)
            {
                Leanplum.Track("Purchase", purchaseEvent.AmountUsDollars, purchaseEvent.StoreSku);
            }
            pendingPurchaseEvents.Clear();

            // Sends the whole map, which covers every attribute set while waiting, including
            // values already passed to Start.
            if (hasPendingUserAttributes)
            {
                Leanplum.SetUserAttributes(userAttributes);
                hasPendingUserAttributes = false;
            }
        }
    }

    /// <summary>
    /// A custom event raised before StartCallback, replayed there.
    /// </summary>
    class PendingEvent
    {
        internal string Name { get; set; }
        internal Dictionary<string, object> Args { get; set; }
    }

    /// <summary>
    /// A purchase raised after Start but before StartCallback, with the amount already converted to
    /// dollars.
    /// </summary>
    class PendingPurchaseEvent
    {
        internal double AmountUsDollars { get; set; }
        internal string StoreSku { get; set; }
    }

    /// <summary>
    /// Serializable so the inspector can edit varName, varValue and type in
    /// ExperimentService.experimentVariables.
    /// </summary>
    [Serializable]
    public class ExperimentVariable
    {
        public enum VariableType
        {
            String,
            Bool,
            Int,
            Float,
            Dictionary,
            List
        }
        public string varName;
        /// <summary>
        /// Scalar values are kept as text: first the inspector or AddVariable default, then each
        /// server value written back by the ValueChanged handlers. It is unused for the Dictionary
        /// and List types.
        /// </summary>
        public string varValue;
        public VariableType type;

        //dictionary and list values
        Dictionary<string, object> dictVal = new Dictionary<string, object>();
        /// <summary>
        /// Hold the List and Dictionary values; they start empty, so an inspector entry of those
        /// types defines an empty default.
        /// </summary>
        List<object> listVal = new List<object>();

        /// <summary>
        /// Initialize the variable from a serialized string type.
        /// </summary>
        public void Initialize<T>()
        {
            // T must match the stored kind: varValue "5" with Initialize<int> defines an int
            // variable that defaults to 5, and bool.Parse, int.Parse or float.Parse throw on text
            // that doesn't parse. Each handler writes the server value back as text, so GetValue
            // sees it.
            var myType = typeof(T);

            if (myType == typeof(string))
            {
                var stringVar = Var.Define(varName, varValue);
                stringVar.ValueChanged += () => varValue = stringVar.Value.ToString();
            }
            else if (myType == typeof(bool))
            {
                var boolVar = Var.Define(varName, bool.Parse(varValue));
                boolVar.ValueChanged += () => varValue = boolVar.Value.ToString();
            }
            else if (myType == typeof(int))
            {
                var intVar = Var.Define(varName, int.Parse(varValue));
                intVar.ValueChanged += () => varValue = intVar.Value.ToString();
            }
            else if (myType == typeof(float))
            {
                var floatVar = Var.Define(varName, float.Parse(varValue));
                floatVar.ValueChanged += () => varValue = floatVar.Value.ToString();
            }
            else if (myType == typeof(List<object>))
            {
                var listVar = Var.Define(varName, listVal);
                // The list is replaced by the server's instance rather than filled in place.
                listVar.ValueChanged += () => listVal = listVar.Value;
            }
            else if (myType == typeof(Dictionary<string, object>))
            {
                //Leanplum's nested dictionary define is not working. Replacing it with multiple define statements.
                TrackInnerDictionaryValues(dictVal, varName);
            }
            else
            {
                // Any other T is logged and no variable is defined.
                SPLogger.LogError("Unsupported Leanplum ExperimentVariable Type");
            }
        }

        /// <summary>
        /// Defines a map as one Leanplum variable when none of its values is a map, which includes
        /// an empty map, since All is true with no entries. Otherwise each nested map is defined
        /// recursively under a dotted name: varName shop with {prices: {gem: 5}} defines
        /// shop.prices holding {gem: 5}.
        /// </summary>
        void TrackInnerDictionaryValues(Dictionary<string, object> dictionary, string variableName)
        {
            if (dictionary.All(kvp => kvp.Value.GetType() != typeof(Dictionary<string, object>)))
            {
                var dictVar = Var.Define(variableName, dictionary);
                // Copies the new entries into the same map instance, so dictVal or the parent's
                // entry sees the server value.
                dictVar.ValueChanged += () =>
                {
                    // Copying first keeps the entries even if dictVar.Value refers to the same map
                    // that is about to be cleared.
                    var newValue = new Dictionary<string, object>(dictVar.Value);
                    dictionary.Clear();
                    foreach (var entry in newValue)
                    {
                        dictionary[entry.Key] = entry.Value;
                    }
                };
            }
            else
            {
                // Iterates a copy because the loop writes back into dictionary.
                var dictCopy = new Dictionary<string, object>(dictionary);

                foreach (var kvp in dictCopy)
                {
                    var innerName = variableName + "." + kvp.Key;
                    var origKey = kvp.Key;
                    if (kvp.Value is Dictionary<string, object>)
                    {
                        var innerCopy = new Dictionary<string, object>((Dictionary<string, object>)kvp.Value);
                        TrackInnerDictionaryValues(innerCopy, innerName);
                        // The parent now holds the copy that the child's handler refills, so
                        // reading dictVal shows the nested server values.
                        dictionary[origKey] = innerCopy;
                    }
                    else
                    {
                        // Primitive siblings of a nested map are logged and never defined, so they
                        // keep their defaults.
                        SPLogger.LogError("Leanplum doesn't support a nested dictionary next to a primitive in the same parent dictionary.");
                    }
                }
            }
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="stringValue"></param>
        public void SetValue(string variableName, string stringValue)
        {
            varName = variableName;
            varValue = stringValue;
            type = VariableType.String;
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="boolValue"></param>
        public void SetValue(string variableName, bool boolValue)
        {
            varName = variableName;
            varValue = boolValue.ToString();
            type = VariableType.Bool;
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="intValue"></param>
        public void SetValue(string variableName, int intValue)
        {
            varName = variableName;
            varValue = intValue.ToString();
            type = VariableType.Int;
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="floatValue"></param>
        public void SetValue(string variableName, float floatValue)
        {
            varName = variableName;
            varValue = floatValue.ToString();
            type = VariableType.Float;
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="dictionaryValue"></param>
        public void SetValue(string variableName, Dictionary<string, object> dictionaryValue)
        {
            varName = variableName;
            // Keeps the caller's instance; varValue is left as it was.
            dictVal = dictionaryValue;
            type = VariableType.Dictionary;
        }

        /// <summary>
        /// Get value using 'variable.GetValue<T>()' method
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="listValue"></param>
        public void SetValue(string variableName, List<object> listValue)
        {
            varName = variableName;
            listVal = listValue;
            type = VariableType.List;
        }

        /// <summary>
        /// Lists and dictionaries come back as the stored instances, since Convert.ChangeType
        /// returns a value already of the target type unchanged. Other types parse varValue with
        /// the type's converter, e.g. "True" read as bool gives true, and "3" read as string gives
        /// "3". A failed conversion is logged and default(T) is returned.
        /// </summary>
        public T GetValue<T>()
        {
            var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            if (conv != null)
            {
                try
                {
                    var myType = typeof(T);

                    if (myType == typeof(List<object>))
                    {
                        return (T)Convert.ChangeType(listVal, typeof(T));
                    }
                    else if (myType == typeof(Dictionary<string, object>))
                    {
                        return (T)Convert.ChangeType(dictVal, typeof(T));
                    }
                    else
                    {
                        return (T)conv.ConvertFromString(varValue);
                    }
                }
                catch
                {
                    SPLogger.LogError("ExperimentVariable value conversion failed");
                }
            }
            return default(T);
        }
    }

    /// <summary>
    /// Per-field overrides for the config values; a null property means the config value is used.
    /// </summary>
    public class LeanplumSettings
    {
        public string AppId { get; set; }
        public string DevKey { get; set; }
        public string ProdKey { get; set; }
        public string GcmSenderId { get; set; }
    }
}
