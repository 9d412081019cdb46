/*
 * Builds NetworkRequest objects whose untyped completion callback casts each reply back to the
 * caller's Response<T>. Nothing is sent until the request is handed to
 * NetworkService.QueueNetworkRequest. CreateRegisterRequest adds its own steps around the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// Builds requests to the server; the game's factory derives from it. A request is only sent
    /// when it is handed to NetworkService.QueueNetworkRequest.
    /// </summary>
    public class NetworkRequestFactory
    {
        protected NetworkRequest CreateNetworkRequest<T>(string path, HttpMethod method, Request request = null,
            Action<Response<T>> callback = null, NetworkRequestPriority priority = NetworkRequestPriority.Normal,
            Dictionary<string, string> queryStringParams = null, bool shouldCache = false)
        {
            return Build(path, method, request, callback, priority, queryStringParams, shouldCache);
        }

        internal static NetworkRequest Build<T>(string path, HttpMethod method, Request request,
            Action<Response<T>> callback, NetworkRequestPriority priority = NetworkRequestPriority.Normal,
            Dictionary<string, string> queryStringParams = null, bool shouldCache = false)
        {
            // ResponseType is Response<T>, and NetworkService both decodes replies into that type
            // and creates failures of that type, which is what makes the cast in the wrapper
            // valid.
            return new NetworkRequest(path, method, request, priority, queryStringParams, shouldCache, typeof(Response<T>),
                response =>
                {
                    // A null callback still gets a wrapper, so Complete can always be invoked.
                    if (callback != null)
                        callback((Response<T>)response);
                });
        }

        protected NetworkRequest CreateNetworkRequest(string path, HttpMethod method, Request request = null,
            Action<Response> callback = null, NetworkRequestPriority priority = NetworkRequestPriority.Normal,
            Dictionary<string, string> queryStringParams = null, bool shouldCache = false)
        {
            return new NetworkRequest(path, method, request, priority, queryStringParams, shouldCache, typeof(Response),
                response =>
                {
                    if (callback != null)
                        callback(response);
                });
        }

        /// <summary>
        /// Registers an email account (POST users). On success the new user becomes the session's
        /// user, as a login would make it.
        /// </summary>
        public NetworkRequest CreateRegisterRequest(string email, string password, string name, string source,
            string deviceId, string deviceToken, string displayName, Action<Response<UserLoginResponse>> callback)
        {
            // An empty name is sent as null with AutoGenerateName set; an empty display name is
            // also sent as null.
            var request = new UserCreateRequest
            {
                Email = email,
                Password = password,
                Name = string.IsNullOrEmpty(name) ? null : name,
                DisplayName = string.IsNullOrEmpty(displayName) ? null : displayName,
                AutoGenerateName = string.IsNullOrEmpty(name)
            };
            // The device token is stored while the request is built, before it is queued or
            // answered, and whether or not the registration succeeds.
            if (!string.IsNullOrEmpty(deviceToken))
                TorneVikServices.SetTitanToken(deviceToken);
            // BuildUrl leaves out keys with null values, so a null source or deviceId does not
            // appear in the query string.
            var query = new Dictionary<string, string> { { "source", source }, { "deviceId", deviceId } };
            return Build<UserLoginResponse>("users", HttpMethod.POST, request, response =>
            {
                // The session user is set before the caller's callback runs, and only when the
                // reply has data and a UserService is registered.
                if (response.Error == null && response.Data != null && CommonServiceFactory.ServiceExists<UserService>())
                    CommonServiceFactory.GetService<UserService>().SetLoggedInUser(response.Data, true);
                if (callback != null)
                    callback(response);
            }, NetworkRequestPriority.Normal, query);
        }
    }
}
