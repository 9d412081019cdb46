/*
 * Sends server requests through one HttpClient from a shared queue, with a cap on concurrent
 * requests. StartQueuedRequests runs on the main thread each frame; it picks the highest priority
 * and the earliest sequence, serializes the body with the protobuf TypeModel and moves the send to
 * the thread pool. SendAsync retries 503 replies for a while and tracks connectivity and the
 * server clock, then posts the outcome back to the main thread. There Finish frees the slot,
 * raises NetworkRequestFinished and calls the request's Complete. Every failure becomes a Response
 * of the request's own type carrying an Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ProtoBuf.Meta;
using TorneVik.Common;
using UnityEngine;
using HttpMethod = TorneVik.Common.HttpMethod;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// Sends queued requests to the server over HTTP, highest priority first, and hands each
    /// decoded reply to its callback on the main thread (see README.md, "Protocol", for the wire
    /// rules).
    /// </summary>
    public static class NetworkService
    {
        /// <summary>
        /// Sent as the Accept header and, for POST and PUT, as the body's content type.
        /// </summary>
        const string ContentType = "application/x-protobuf";
        internal const string SessionHeader = "X-Session-Token";
        /// <summary>
        /// Error code for failures without a usable HTTP status: no connection, a request that
        /// could not be built, or a 200 reply that could not be decoded; other HTTP failures use
        /// the negated status.
        /// </summary>
        internal const int OfflineErrorCode = -1;

        static readonly List<NetworkRequest> _queue = new List<NetworkRequest>();
        static readonly HttpClient _client = new HttpClient();
        static long _sequence;
        static int _inFlight;
        /// <summary>
        /// Server time minus local time, in ticks; it is written from pool threads and accessed
        /// through Interlocked so the 64-bit value is never torn.
        /// </summary>
        static long _serverTimeOffsetTicks;
        /// <summary>
        /// Starts true, so the first reply that gets through raises no ConnectivityChangedEvent;
        /// only a change of state is reported.
        /// </summary>
        static bool _isOnline = true;

        internal static string BaseUri;
        /// <summary>
        /// Protobuf model that Start uses to encode bodies and Decode uses to read replies into the
        /// request's ResponseType.
        /// </summary>
        internal static TypeModel Model;
        internal static int MaxSecondsUntil503IsOffline = 40;
        /// <summary>
        /// Read when a request starts, so a new token applies only to requests started after the
        /// change.
        /// </summary>
        internal static volatile string SessionToken;

        /// <summary>How many requests may be in flight at once (Immediate ones do not wait for a slot).</summary>
        public static int MaxConcurrentRequests = 4;

        /// <summary>Reply signatures are not checked by this client; the settings are kept for the callers that set them.</summary>
        public static int MaxSizeToCheckSignature = 0;
        public static bool DisableResponseSignatures = true;

        /// <summary>Whether a failure for want of a connection is logged as an error (otherwise as a warning).</summary>
        public static bool OfflineIsError = false;

        public static event Action<NetworkRequestStartedEventArgs> NetworkRequestStarted;
        public static event Action<NetworkRequestFinishedEventArgs> NetworkRequestFinished;

        /// <summary>The server's clock (UTC), from the Date header of its latest reply.</summary>
        public static DateTime ApproximateServerTime
        {
            // Until a reply with a Date header arrives, the offset is zero and this returns the
            // local UTC clock.
            get { return DateTime.UtcNow.AddTicks(System.Threading.Interlocked.Read(ref _serverTimeOffsetTicks)); }
        }

        public static void QueueNetworkRequest(NetworkRequest request)
        {
            if (request == null)
                return;
            lock (_queue)
            {
                request.Sequence = _sequence++;
                _queue.Add(request);
            }
            ServiceRunner.Ensure();
        }

        /// <summary>Queues the request at the given priority instead of the one it was built with.</summary>
        public static void QueueNetworkRequest(NetworkRequest request, NetworkRequestPriority priority)
        {
            if (request != null)
                request.Priority = priority;
            QueueNetworkRequest(request);
        }

        /// <summary>Downloads a file from any URL; the callback gets null on failure.</summary>
        public static IEnumerator DownloadRawContent(string url, Action<byte[]> callback)
        {
            // The download bypasses the queue, the concurrency limit and the session header; the
            // enumerator checks the task once per step and calls back from whatever steps it.
            var task = DownloadAsync(url);
            while (!task.IsCompleted)
                yield return null;
            callback(task.Result);
        }

        static async Task<byte[]> DownloadAsync(string url)
        {
            try
            {
                using (var reply = await _client.GetAsync(url).ConfigureAwait(false))
                {
                    // A non-success status gives null without a log; an exception gives null after
                    // a warning.
                    if (!reply.IsSuccessStatusCode)
                        return null;
                    return await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Download of " + url + " failed: " + e.Message);
                return null;
            }
        }

        /// <summary>Starts queued requests while slots are free; runs on the main thread each frame.</summary>
        internal static void StartQueuedRequests()
        {
            while (true)
            {
                NetworkRequest next;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                        return;
                    // Priority is compared as an integer, so Error shares Normal's place;
                    // Immediate has the highest value and always comes first.
                    next = _queue.OrderByDescending(r => (int)r.Priority).ThenBy(r => r.Sequence).First();
                    // Because Immediate is always picked first, full slots never hold it back, and
                    // _inFlight can then exceed MaxConcurrentRequests. Any other request waits
                    // here, and so does everything behind it.
                    if (_inFlight >= MaxConcurrentRequests && next.Priority != NetworkRequestPriority.Immediate)
                        return;
                    _queue.Remove(next);
                    _inFlight++;
                }
                // The loop keeps starting requests until the queue is empty or the best remaining
                // request must wait for a slot.
                Start(next);
            }
        }

        static void Start(NetworkRequest request)
        {
            // Raised on the main thread before the body is built, so listeners also see requests
            // that then fail to build.
            var started = NetworkRequestStarted;
            if (started != null)
                started(new NetworkRequestStartedEventArgs { Request = request });

            byte[] body = null;
            string url;
            try
            {
                url = BuildUrl(request.Path, request.QueryStringParams);
                if (request.Method == HttpMethod.POST || request.Method == HttpMethod.PUT)
                {
                    // POST and PUT always carry a body, which is empty when there is no Request
                    // object; other methods send no content.
                    body = new byte[0];
                    if (request.Body != null)
                    {
                        using (var stream = new MemoryStream())
                        {
                            Model.Serialize(stream, request.Body);
                            body = stream.ToArray();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A URL or serialization failure finishes the request at once on this thread,
                // which still frees the slot taken in StartQueuedRequests.
                Finish(request, Failure(request, new Error(OfflineErrorCode, "Could not build the request: " + e.Message)), 0);
                return;
            }
            var token = request.SessionTokenOverride ?? SessionToken;
            Task.Run(async () =>
            {
                try
                {
                    await SendAsync(request, url, body, token).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // Exceptions that escape SendAsync still reach Finish on the main thread, so
                    // the slot is released and the callback runs.
                    ServiceRunner.Post(() => Finish(request, Failure(request, new Error(OfflineErrorCode, "Request failed: " + e.Message)), 0));
                }
            });
        }

        static async Task SendAsync(NetworkRequest request, string url, byte[] body, string sessionToken)
        {
            // One deadline covers all retries: with the default 40 seconds, a 503 at 10 seconds is
            // retried after a 1-second pause, while a 503 after 40 seconds is decoded as an HTTP
            // error.
            var waitUntil = DateTime.UtcNow.AddSeconds(MaxSecondsUntil503IsOffline);
            bool waiting = false;
            Response result;
            long length = 0;
            while (true)
            {
                HttpStatusCode status;
                byte[] payload;
                try
                {
                    using (var message = new HttpRequestMessage(new System.Net.Http.HttpMethod(request.Method.ToString()), url))
                    {
                        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(ContentType));
                        if (!string.IsNullOrEmpty(sessionToken))
                            message.Headers.Add(SessionHeader, sessionToken);
                        if (body != null)
                        {
                            message.Content = new ByteArrayContent(body);
                            message.Content.Headers.ContentType = new MediaTypeHeaderValue(ContentType);
                        }
                        using (var reply = await _client.SendAsync(message).ConfigureAwait(false))
                        {
                            status = reply.StatusCode;
                            payload = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            // Every reply's Date header resets the clock offset, including 503
                            // replies that are then retried.
                            if (reply.Headers.Date.HasValue)
                                System.Threading.Interlocked.Exchange(ref _serverTimeOffsetTicks,
                                    (reply.Headers.Date.Value.UtcDateTime - DateTime.UtcNow).Ticks);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A transport exception ends the request without a retry, marks the client
                    // offline and reports ServiceUnavailable as the status.
                    var message = "No connection to the server: " + (e.InnerException ?? e).Message;
                    if (OfflineIsError)
                        Debug.LogError(request.MethodName + ": " + message);
                    else
                        Debug.LogWarning(request.MethodName + ": " + message);
                    SetOnline(false);
                    result = Failure(request, new Error(OfflineErrorCode, message) { StatusCode = HttpStatusCode.ServiceUnavailable });
                    break;
                }
                SetOnline(true);
                length = payload.Length;
                if (status == HttpStatusCode.ServiceUnavailable && DateTime.UtcNow < waitUntil)
                {
                    // ServiceWaitEvent is raised once when waiting begins, and once more with
                    // IsWaiting false after the loop ends, whatever the outcome.
                    if (!waiting)
                    {
                        waiting = true;
                        ServiceRunner.Post(() => DomainEvents.Raise(new ServiceWaitEvent { IsWaiting = true }));
                    }
                    await Task.Delay(1000).ConfigureAwait(false);
                    continue;
                }
                result = Decode(request, status, payload);
                break;
            }
            if (waiting)
                ServiceRunner.Post(() => DomainEvents.Raise(new ServiceWaitEvent { IsWaiting = false }));
            var final = result;
            // length is the size of the last reply's payload; it stays 0 when no reply arrived.
            ServiceRunner.Post(() => Finish(request, final, length));
        }

        static Response Decode(NetworkRequest request, HttpStatusCode status, byte[] payload)
        {
            Response decoded = null;
            string problem = null;
            if (payload.Length > 0)
            {
                try
                {
                    using (var stream = new MemoryStream(payload))
                        decoded = (Response)Model.Deserialize(stream, null, request.ResponseType);
                }
                catch (Exception e)
                {
                    problem = e.Message;
                }
            }
            // Examples: a 200 reply that decodes is returned as it is; a 404 whose body decodes
            // with an Error returns that Error; a 404 with an empty body becomes Error -404 "HTTP
            // 404 NotFound"; a 200 with an empty or unreadable body gets OfflineErrorCode.
            if (status == HttpStatusCode.OK && decoded != null)
                return decoded;
            if (status != HttpStatusCode.OK && decoded != null && decoded.Error != null)
                return decoded;
            if (status == HttpStatusCode.OK)
                return Failure(request, new Error(OfflineErrorCode, "Unreadable reply: " + (problem ?? "empty")) { StatusCode = status });
            return Failure(request, new Error(-(int)status, "HTTP " + (int)status + " " + status) { StatusCode = status });
        }

        static Response Failure(NetworkRequest request, Error error)
        {
            // Creating the request's ResponseType keeps the Response<T> cast in
            // NetworkRequestFactory valid for failures too; that type needs a public parameterless
            // constructor.
            var response = (Response)Activator.CreateInstance(request.ResponseType);
            response.Error = error;
            response.IsSuccess = false;
            return response;
        }

        static void Finish(NetworkRequest request, Response response, long length)
        {
            // Every caller runs on the main thread, Start directly and the others through
            // ServiceRunner.Post. The slot is freed before the finished event and the request's
            // callback.
            lock (_queue)
                _inFlight--;
            var finished = NetworkRequestFinished;
            if (finished != null)
                finished(new NetworkRequestFinishedEventArgs { RequestId = request.Id, PayloadLength = length });
            request.Complete(response);
        }

        static void SetOnline(bool isOnline)
        {
            lock (_queue)
            {
                // Only an actual change is reported: the flag is updated under the lock, and the
                // event is raised later on the main thread.
                if (_isOnline == isOnline)
                    return;
                _isOnline = isOnline;
            }
            ServiceRunner.Post(() => DomainEvents.Raise(new ConnectivityChangedEvent { IsOnline = isOnline }));
        }

        /// <summary>
        /// Base URI + path (without its leading '/') + the query. Values are escaped once: what the
        /// caller already escaped (%XX, '+') is kept, anything else unsafe is escaped. Keys with a
        /// null value are left out.
        /// </summary>
        internal static string BuildUrl(string path, Dictionary<string, string> query)
        {
            var url = new StringBuilder(BaseUri);
            // A '/' is added only when the base does not already end with one, and the path's
            // leading slashes are trimmed, so exactly one separator joins them.
            if (url.Length > 0 && url[url.Length - 1] != '/')
                url.Append('/');
            url.Append(path.TrimStart('/'));
            if (query != null)
            {
                // A path that already has a query is continued with '&'. Example: base "api", path
                // "/games/12" and query {a: "x y", b: null} give "api/games/12?a=x%20y".
                bool hasQuery = path.Contains("?");
                foreach (var pair in query)
                {
                    if (pair.Value == null)
                        continue;
                    url.Append(hasQuery ? '&' : '?');
                    hasQuery = true;
                    url.Append(EscapeOnce(pair.Key)).Append('=').Append(EscapeOnce(pair.Value));
                }
            }
            return url.ToString();
        }

        static string EscapeOnce(string value)
        {
            var escaped = new StringBuilder();
            // Example: "a b%2F%zz" becomes "a%20b%2F%25zz"; the valid escape is kept and the stray
            // '%' is escaped.
            for (int i = 0; i < value.Length; i++)
            {
                // A high surrogate is escaped together with the character after it, so a character
                // outside the Basic Multilingual Plane becomes the percent form of its UTF-8
                // bytes.
                char c = value[i];
                // Unreserved characters and '+' pass through unchanged, so a '+' stays as the
                // caller wrote it.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || c == '+')
                    escaped.Append(c);
                else if (c == '%' && i + 2 < value.Length && Uri.IsHexDigit(value[i + 1]) && Uri.IsHexDigit(value[i + 2]))
                    escaped.Append(c);
                else if (char.IsHighSurrogate(c) && i + 1 < value.Length)
                    escaped.Append(Uri.EscapeDataString(value.Substring(i++, 2)));
                else
                    escaped.Append(Uri.EscapeDataString(c.ToString()));
            }
            return escaped.ToString();
        }
    }
}
