using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// Order in which queued requests are sent: higher first, first come first served within one
    /// priority. Immediate requests also skip the limit on requests in flight. Error has no order
    /// of its own and is sent as Normal.
    /// </summary>
    public enum NetworkRequestPriority
    {
        Low = 0,
        Normal = 1,
        Error = Normal,
        High = 2,
        Immediate = 3
    }

    /// <summary>
    /// One call to the server, made by a NetworkRequestFactory and sent by
    /// NetworkService.QueueNetworkRequest.
    /// </summary>
    public class NetworkRequest
    {
        internal NetworkRequest(string path, HttpMethod method, Request body, NetworkRequestPriority priority,
            Dictionary<string, string> queryStringParams, bool shouldCache, Type responseType, Action<Response> complete)
        {
            Id = Guid.NewGuid().ToString("N");
            Path = path;
            Method = method;
            Body = body;
            Priority = priority;
            QueryStringParams = queryStringParams;
            ShouldCache = shouldCache;
            ResponseType = responseType;
            Complete = complete;
            MethodName = method + " " + path;
        }

        public string Id { get; private set; }

        /// <summary>The HTTP method and the path, e.g. "GET games/12".</summary>
        public string MethodName { get; private set; }

        internal string Path { get; private set; }
        internal HttpMethod Method { get; private set; }
        internal Request Body { get; private set; }
        internal NetworkRequestPriority Priority { get; set; }
        internal Dictionary<string, string> QueryStringParams { get; private set; }
        internal bool ShouldCache { get; private set; }
        internal Type ResponseType { get; private set; }
        internal Action<Response> Complete { get; private set; }
        internal long Sequence { get; set; }

        /// <summary>Sent instead of the session's token when set (auto-login asks about a stored user).</summary>
        internal string SessionTokenOverride { get; set; }
    }

    public class NetworkRequestStartedEventArgs : EventArgs
    {
        public NetworkRequest Request { get; set; }
    }

    public class NetworkRequestFinishedEventArgs : EventArgs
    {
        public string RequestId { get; set; }
        public long PayloadLength { get; set; }
    }
}
