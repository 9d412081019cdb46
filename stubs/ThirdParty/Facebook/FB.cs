// Stand-in for the Facebook SDK's FB entry point (Facebook.Unity). No network and no Facebook app here:
// Init succeeds, nobody is ever logged in, and every login, request, payment or Graph call answers as
// cancelled or failed ("nothing happened").
using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        private const string NotLoggedInError = "Not logged in to Facebook";

        public static bool IsInitialized { get; private set; }

        /// <summary>Always false: no one can log in to this stand-in.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static FacebookCanvas Canvas { get; } = new FacebookCanvas();

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback, new FacebookResult(null, true));
        }

        public static void LogOut()
        {
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, new FacebookResult(null, true));
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters,
            IEnumerable<string> excludeIds, int? maxRecipients, string data, string title,
            FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback, new FacebookResult(null, true));
        }

        /// <summary>
        /// The game passes its own TorneVik.Common.HttpMethod here. Every Graph call fails as not logged in.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback,
            IDictionary<string, string> formData = null)
        {
            Answer(callback, new FacebookResult(NotLoggedInError, false));
        }

        internal static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }

    public sealed class FacebookCanvas
    {
        internal FacebookCanvas()
        {
        }

        /// <summary>Nothing is paid: the payment dialog answers as cancelled.</summary>
        public void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax,
            string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
        {
            FB.Answer(callback, new FacebookResult(null, true));
        }
    }

    /// <summary>The token of the logged-in user; with nobody logged in there is none.</summary>
    public sealed class AccessToken
    {
        private AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
