using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf.Meta;
using TorneVik.Client.Services;
using TorneVik.Common;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>
    /// The server decodes every request body as this type, and it echoes Text back in an EchoReply.
    /// </summary>
    public class EchoRequest : Request
    {
        public string Text { get; set; }
    }

    public class EchoReply
    {
        public string Text { get; set; }
    }

    public class CountingEvent : IDomainEvent
    {
    }

    public class CountingEventHandler : IDomainEventHandler<CountingEvent>
    {
        /// <summary>
        /// A static count that the test reads as a before/after difference, so counts from earlier
        /// registrations do not matter; the increment is atomic.
        /// </summary>
        public static int Handled;

        public void Handle(CountingEvent domainEvent)
        {
            Interlocked.Increment(ref Handled);
        }
    }

    public class FrameworkTestHost : MonoBehaviour
    {
    }

    /// <summary>The client framework against a local HttpListener, on the engine stand-in's frame loop.</summary>
    [Collection("Engine")]
    public class FrameworkTests : NetworkRequestFactory, IDisposable
    {
        /// <summary>
        /// One request as the listener saw it: BodyText is the decoded EchoRequest.Text, or null
        /// for an empty body.
        /// </summary>
        class Seen
        {
            public string Method;
            public string PathAndQuery;
            public string Token;
            public string BodyText;
        }

        /// <summary>
        /// Shared by both sides: Serve encodes replies with this model and the client, given it in
        /// Initialize, decodes them with it.
        /// </summary>
        static readonly TypeModel Model = CreateModel();
        readonly HttpListener _listener = new HttpListener();
        readonly ConcurrentQueue<Seen> _seen = new ConcurrentQueue<Seen>();
        readonly string _baseUri;
        /// <summary>
        /// Unique per instance, so persistent files from one test never meet another's.
        /// </summary>
        readonly string _dataPath = Path.Combine(Path.GetTempPath(), "fw-tests-" + Guid.NewGuid().ToString("N"));

        public FrameworkTests()
        {
            // Binding port 0 lets the OS pick a free port; the probe is closed again so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = "http://127.0.0.1:" + port + "/api/";
            _listener.Prefixes.Add(_baseUri);
            _listener.Start();
            Task.Run(Serve);
            EngineLoop.SetPersistentDataPath(_dataPath);
            var host = new GameObject("host").AddComponent<FrameworkTestHost>();
            TorneVikServices.Initialize(() => new DeviceInfo { Version = "4.26.4" }, _baseUri, Model, host, 1, null, 2);
        }

        public void Dispose()
        {
            // Puts back the static settings the tests change, so later tests are not throttled to
            // one request and send no leftover session token.
            NetworkService.MaxConcurrentRequests = 4;
            NetworkService.SessionToken = null;
            _listener.Close();
            // Closing the listener ends Serve. Waiting for LocalStorage to stop writing before the
            // delete keeps a save still in flight from writing into a folder being removed, and an
            // IOException from the delete is ignored.
            EngineLoop.RunUntil(() => !LocalStorage.IsWriting, TimeSpan.FromSeconds(5));
            try
            {
                Directory.Delete(_dataPath, true);
            }
            catch (IOException)
            {
            }
        }

        static TypeModel CreateModel()
        {
            var model = RuntimeTypeModel.Create();
            // Tags only have to agree between client and server, since both use this model;
            // Response<T> carries its payload at tag 101 after the base fields.
            model.Add(typeof(Error), false).Add(1, "ErrorCode").Add(3, "Message");
            model.Add(typeof(EchoRequest), false).Add(1, "Text");
            model.Add(typeof(EchoReply), false).Add(1, "Text");
            model.Add(typeof(Response), false).Add(1, "Error").Add(2, "IsSuccess").Add(3, "Trace");
            model.Add(typeof(Response<EchoReply>), false).Add(1, "Error").Add(2, "IsSuccess").Add(3, "Trace").Add(101, "Data");
            // UserCreateRequest's Email shares tag 1 with EchoRequest.Text, so Serve, which
            // decodes every body as EchoRequest, reads the email as BodyText.
            model.Add(typeof(UserCreateRequest), false).Add(1, "Email").Add(2, "Password");
            model.Add(typeof(UserLoginResponse), false).Add(1, "Id").Add(2, "Name").Add(3, "SecretKey");
            model.Add(typeof(Response<UserLoginResponse>), false).Add(1, "Error").Add(2, "IsSuccess").Add(3, "Trace").Add(101, "Data");
            return model;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes this throw, which ends the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var request = context.Request;
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                body.Position = 0;
                // An empty body, such as a GET sends, gives null text; any other body is decoded
                // as EchoRequest, whatever its real type.
                var echo = body.Length > 0 ? (EchoRequest)Model.Deserialize(body, null, typeof(EchoRequest)) : null;
                var seen = new Seen { Method = request.HttpMethod, PathAndQuery = request.Url.PathAndQuery, Token = request.Headers["X-Session-Token"], BodyText = echo != null ? echo.Text : null };
                _seen.Enqueue(seen);
                var path = request.Url.AbsolutePath;
                if (path.EndsWith("/drop"))
                {
                    // The connection drops in the middle of the reply.
                    context.Response.ContentLength64 = 100;
                    // Ten bytes against a declared length of 100 leave the client holding a
                    // truncated body when the connection is aborted.
                    context.Response.OutputStream.Write(new byte[10], 0, 10);
                    context.Response.OutputStream.Flush();
                    context.Response.Abort();
                    continue;
                }
                if (path.EndsWith("/status"))
                {
                    // A plain 500 with no protobuf body, so the test can see the HTTP status reach
                    // Error.StatusCode.
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                    continue;
                }
                // For /users the name sent back is the email (see CreateModel); for any other path
                // not routed above, the reply text is the body, a bar, then the raw query string
                // with its leading question mark.
                object reply = path.EndsWith("/users")
                    ? (object)Response.Success(new UserLoginResponse { Id = 7, Name = seen.BodyText, SecretKey = "key-7" })
                    : path.EndsWith("/fail")
                    ? Response.Failure<EchoReply>(new Error(2001, "already blocked"))
                    : Response.Success(new EchoReply { Text = seen.BodyText + "|" + request.Url.Query });
                var bytes = new MemoryStream();
                Model.Serialize(bytes, reply);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/x-protobuf";
                context.Response.OutputStream.Write(bytes.ToArray(), 0, (int)bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Queues one EchoReply request and pumps frames until its callback sets result, failing
        /// after 20 s; success and error replies both come back through that callback.
        /// </summary>
        Response<EchoReply> Call(string path, HttpMethod method, Request body = null, Dictionary<string, string> query = null)
        {
            Response<EchoReply> result = null;
            NetworkService.QueueNetworkRequest(CreateNetworkRequest<EchoReply>(path, method, body, r => result = r, queryStringParams: query));
            Assert.True(EngineLoop.RunUntil(() => result != null, TimeSpan.FromSeconds(20)));
            return result;
        }

        [Fact]
        public void RequestsReachTheServerAndRepliesComeBackDecoded()
        {
            NetworkService.SessionToken = "secret-1";
            // Spaces become %20 and colons %3A, the already escaped %2B passes through unchanged,
            // and the null-valued parameter is left out.
            var ok = Call("echo", HttpMethod.POST, new EchoRequest { Text = "hello" },
                new Dictionary<string, string> { { "when", "Mon Dec 14 2026 10:00:00" }, { "name", "a%2Bb" }, { "gone", null } });
            Assert.Null(ok.Error);
            Assert.Equal("hello|?when=Mon%20Dec%2014%202026%2010%3A00%3A00&name=a%2Bb", ok.Data.Text);
            var seen = _seen.Last();
            Assert.Equal("POST", seen.Method);
            Assert.Equal("/api/echo?when=Mon%20Dec%2014%202026%2010%3A00%3A00&name=a%2Bb", seen.PathAndQuery);
            Assert.Equal("secret-1", seen.Token);
            Assert.Equal("hello", seen.BodyText);

            // A path with a leading slash and its own query string keeps both, and the extra
            // parameter is appended with & rather than a second question mark.
            Call("/games/echo?BypassSignature=True", HttpMethod.GET, null, new Dictionary<string, string> { { "n", "5" } });
            Assert.Equal("GET", _seen.Last().Method);
            Assert.Equal("/api/games/echo?BypassSignature=True&n=5", _seen.Last().PathAndQuery);
            // The server is local, so ApproximateServerTime is expected within 5 s of this
            // machine's clock.
            Assert.True(Math.Abs((NetworkService.ApproximateServerTime - DateTime.UtcNow).TotalSeconds) < 5);
        }

        [Fact]
        public void ErrorsRefusalsAndDroppedConnectionsGiveAResponseWithError()
        {
            var failed = Call("fail", HttpMethod.GET);
            Assert.False(failed.IsSuccess);
            Assert.Equal(2001, failed.Error.ErrorCode);
            Assert.Equal("already blocked", failed.Error.Message);

            var status = Call("status", HttpMethod.DELETE);
            Assert.Equal(HttpStatusCode.InternalServerError, status.Error.StatusCode);

            // online stays null until a ConnectivityChangedEvent arrives; the drop should raise
            // one with false, and the next good call one with true.
            bool? online = null;
            var handler = DomainEvents.RegisterDomainEventHandler<ConnectivityChangedEvent>(e => online = e.IsOnline);
            var dropped = Call("drop", HttpMethod.PUT, new EchoRequest { Text = "x" });
            // A cut-off reply is reported with the service's offline error code, not an HTTP
            // status.
            Assert.Equal(NetworkService.OfflineErrorCode, dropped.Error.ErrorCode);
            Assert.True(EngineLoop.RunUntil(() => online == false, TimeSpan.FromSeconds(5)));
            Call("echo", HttpMethod.GET);
            Assert.True(EngineLoop.RunUntil(() => online == true, TimeSpan.FromSeconds(5)));
            DomainEvents.UnregisterDomainEventHandler(handler);
        }

        [Fact]
        public void QueuedRequestsGoOutHighestPriorityFirst()
        {
            // With one request at a time, all three are queued before RunUntil pumps any frame, so
            // they go out by priority rather than queue order: they go in Low, High, Normal and
            // come out High, Normal, Low.
            NetworkService.MaxConcurrentRequests = 1;
            int done = 0;
            foreach (var priority in new[] { NetworkRequestPriority.Low, NetworkRequestPriority.High, NetworkRequestPriority.Normal })
            {
                NetworkService.QueueNetworkRequest(CreateNetworkRequest<EchoReply>("echo/" + priority, HttpMethod.GET, null, r => done++, priority));
            }
            Assert.True(EngineLoop.RunUntil(() => done == 3, TimeSpan.FromSeconds(20)));
            Assert.Equal(new[] { "/api/echo/High", "/api/echo/Normal", "/api/echo/Low" }, _seen.Select(s => s.PathAndQuery).ToArray());
        }

        [Fact]
        public void DomainEventsReachRegisteredHandlers()
        {
            var received = new List<string>();
            var handler = DomainEvents.RegisterDomainEventHandler<ServiceWaitEvent>(e => received.Add("wait " + e.IsWaiting));
            DomainEvents.Raise(new ServiceWaitEvent { IsWaiting = true });
            DomainEvents.UnregisterDomainEventHandler(handler);
            DomainEvents.Raise(new ServiceWaitEvent { IsWaiting = false });
            Assert.Equal(new[] { "wait True" }, received);

            int before = CountingEventHandler.Handled;
            // The assembly scan registers CountingEventHandler, and raising the event typed as
            // IDomainEvent still reaches it, so dispatch goes by the event's runtime type.
            DomainEvents.RegisterDomainEventHandlers(typeof(CountingEventHandler).Assembly);
            DomainEvents.Raise<IDomainEvent>(new CountingEvent());
            Assert.Equal(before + 1, CountingEventHandler.Handled);
        }

        [Fact]
        public void LocalStorageAndDiskBasedCacheRoundTrip()
        {
            bool saved = false;
            // GetObject already sees the value before the asynchronous save completes; the test
            // then waits for the callback and for writing to stop before reading it back.
            LocalStorage.SaveObjectAsync("stored.dat", new EchoReply { Text = "kept" }, () => saved = true);
            Assert.Equal("kept", LocalStorage.GetObject<EchoReply>("stored.dat").Text);
            Assert.True(EngineLoop.RunUntil(() => saved && !LocalStorage.IsWriting, TimeSpan.FromSeconds(10)));
            EchoReply loaded = null;
            LocalStorage.GetObjectAsync<EchoReply>(Path.Combine(IOUtility.PersistentDataPath, "stored.dat"), r => loaded = r);
            Assert.True(EngineLoop.RunUntil(() => loaded != null, TimeSpan.FromSeconds(10)));
            Assert.Equal("kept", loaded.Text);
            LocalStorage.DeleteObject("stored.dat");
            Assert.Null(LocalStorage.GetObject<EchoReply>("stored.dat"));

            DiskBasedCache.CacheVersionSuffix = "t1";
            var key = new CacheKey("Echo", 1);
            DiskBasedCache.Set(key, new EchoReply { Text = "cached" });
            Assert.Equal("cached", DiskBasedCache.Get<EchoReply>(key).Text);
            Assert.Equal("cached", DiskBasedCache.GetOrCreate(key, () => new EchoReply { Text = "new" }).Text);
            Assert.Null(DiskBasedCache.Get<EchoReply>(new CacheKey("Echo", 2)));
            // Changing CacheVersionSuffix hides entries stored under the old suffix, so
            // GetOrCreateAsync must create and store a new value.
            DiskBasedCache.CacheVersionSuffix = "t2";
            Assert.Null(DiskBasedCache.Get<EchoReply>(key));
            EchoReply created = null;
            DiskBasedCache.GetOrCreateAsync(key, () => new EchoReply { Text = "new" }, r => created = r);
            Assert.True(EngineLoop.RunUntil(() => created != null, TimeSpan.FromSeconds(10)));
            Assert.Equal("new", DiskBasedCache.Get<EchoReply>(key).Text);
        }

        [Fact]
        public void CreatedUserIsLoggedInStoredAndSentAsTheSession()
        {
            var user = UserService.Instance;
            UserLoggedInEvent loggedIn = null;
            var handler = DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(e => loggedIn = e);
            // error starts non-null, so the wait below ends only when the callback reports success
            // with null.
            Error error = new Error();
            user.Create("ann@example.com", "pw", e => error = e);
            Assert.True(EngineLoop.RunUntil(() => error == null, TimeSpan.FromSeconds(20)));
            DomainEvents.UnregisterDomainEventHandler(handler);
            Assert.Equal("POST", _seen.Last().Method);
            Assert.Equal("/api/users", _seen.Last().PathAndQuery);
            Assert.True(user.IsLoggedIn);
            Assert.Equal(7, user.User.Id);
            Assert.True(loggedIn.IsNewUser);

            Call("echo", HttpMethod.GET);
            Assert.Equal("key-7", _seen.Last().Token);
            // A new UserService reads the stored user, so writing must finish first; after Logout
            // a fresh instance also finds nobody logged in.
            Assert.True(EngineLoop.RunUntil(() => !LocalStorage.IsWriting, TimeSpan.FromSeconds(5)));
            Assert.Equal(7, new UserService().User.Id);

            user.Logout();
            Assert.False(user.IsLoggedIn);
            Assert.False(new UserService().IsLoggedIn);
        }

        [Fact]
        public void FeatureVersionsGateFeatures()
        {
            var features = FeatureService.Instance;
            // The client version is the 4.26.4 given to Initialize, which meets 4.25 but not
            // 99.99; a feature that is not listed stays off until SetFeature turns it on.
            features.SetFeatureVersions(new Dictionary<string, ClientVersion> { { "TreeClimb", new ClientVersion(4, 25) }, { "PvPWagering", new ClientVersion(99, 99) } });
            Assert.True(features.HasFeature("TreeClimb"));
            Assert.False(features.HasFeature("PvPWagering"));
            Assert.False(features.HasFeature("presence"));
            features.SetFeature("presence");
            Assert.True(features.HasFeature("presence"));
            Assert.False(features.IsValidVersion("Unavailable"));
            // Lowering the client version to 4.24 puts it below TreeClimb's 4.25.
            features.SetVersion("4.24");
            Assert.False(features.HasFeature("TreeClimb"));
        }
    }
}
