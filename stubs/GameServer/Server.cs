// Stand-in for the game's server: an HttpListener that answers the game's requests (any host, reached through the
// http_proxy setting and the proxy front on the server's loopback port) with protobuf bodies of the shared TypeModel;
// the analytics collector's hosts are answered by the collector stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf.Meta;
using TorneVik.Common;

namespace GameServer
{
    /// <summary>Thrown by a handler to answer with an error envelope.</summary>
    public class Fail : Exception
    {
        public readonly Error Error;
        public Fail(Error error) : base(error == null ? "error" : error.Message) { Error = error; }
        public bool NoRoute;
    }

    /// <summary>One request as the handlers see it.</summary>
    public class Call
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;
        public User User;
        public TypeModel Model;

        public User Me { get { if (User == null) throw new Fail(Errors.Sessions.InvalidLogin); return User; } }

        public string this[string arg] { get { string v; return Args.TryGetValue(arg, out v) ? v : null; } }

        public T Read<T>() where T : class
        {
            if (Body == null || Body.Length == 0) return null;
            using (var ms = new MemoryStream(Body)) return (T)Model.Deserialize(ms, null, typeof(T));
        }

        public string Q(string key) { string v; return Query.TryGetValue(key, out v) ? v : null; }

        public long QLong(string key, long fallback)
        {
            long v; return long.TryParse(Q(key), out v) ? v : fallback;
        }
    }

    public class Server
    {
        private readonly Router _router = new Router();
        private readonly Collector _collector = new Collector();
        private readonly TypeModel _model;
        private HttpListener _listener;
        private Proxy _proxy;
        private Thread _thread;

        public State State { get; private set; }
        public int Port { get; private set; }

        /// <param name="model">The TypeModel for bodies; by default the game's own (001), loaded by name as the game's Bootstrap loads it.</param>
        public Server(string cataloguePath = null, TypeModel model = null)
        {
            _model = model ?? (TypeModel)Activator.CreateInstance("Dice.Client.Serializers", "Dice.Client.Serializers").Unwrap();
            State = new State(cataloguePath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
            UserRoutes.Register(_router, State);
            GameRoutes.Register(_router, State);
            EconomyRoutes.Register(_router, State);
            EventRoutes.Register(_router, State);
            TowerRoutes.Register(_router, State);
        }

        /// <summary>The game reaches the port through http_proxy and https_proxy: the proxy front there passes the requests
        /// on to the listener for every host (prefix http://*:PORT/) on a free port of its own.</summary>
        public void Start(int port)
        {
            Port = port;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int target = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://*:" + target + "/");
            _listener.Start();
            _proxy = new Proxy(port, target);
            _thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null) listener.Close();
            if (_proxy != null) _proxy.Stop();
        }

        private void Loop()
        {
            while (_listener != null)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            if (context.Request.Url.Host.EndsWith(Collector.Domain))
            {
                _collector.Serve(context);
                return;
            }
            var call = new Call { Method = context.Request.HttpMethod.ToUpperInvariant(), Model = _model };
            Response reply;
            try
            {
                var raw = context.Request.RawUrl ?? "/";
                if (raw.StartsWith("http://") || raw.StartsWith("https://")) raw = new Uri(raw).PathAndQuery;
                var q = raw.IndexOf('?');
                call.Path = Uri.UnescapeDataString((q < 0 ? raw : raw.Substring(0, q)).Trim('/'));
                if (q >= 0) ParseQuery(raw.Substring(q + 1), call.Query);
                using (var ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    call.Body = ms.ToArray();
                }
                lock (State)
                {
                    call.User = State.UserByToken(context.Request.Headers["X-Session-Token"]);
                    reply = _router.Dispatch(call);
                }
            }
            catch (Fail f) when (f.NoRoute && call.Path != null && call.Path.Contains("."))
            {
                // A file: a content zip the catalogue lists, else (pictures, unknown content) a plain 404, not an envelope.
                byte[] zip;
                lock (State) zip = call.Method == "GET" ? ContentFiles.Zip(State, call.Path) : null;
                context.Response.StatusCode = zip == null ? 404 : 200;
                if (zip != null)
                {
                    context.Response.ContentType = "application/zip";
                    context.Response.ContentLength64 = zip.Length;
                    context.Response.OutputStream.Write(zip, 0, zip.Length);
                }
                context.Response.Close();
                return;
            }
            catch (Fail f) { reply = Response.Failure(f.Error); }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + call.Method + " " + call.Path + ": " + e);
                reply = Response.Failure(new Error { ErrorCode = -1, StatusCode = HttpStatusCode.InternalServerError, Message = e.Message });
            }
            try
            {
                byte[] bytes;
                using (var ms = new MemoryStream())
                {
                    _model.Serialize(ms, reply);
                    bytes = ms.ToArray();
                }
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/x-protobuf";
                context.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: reply to " + call.Path + " failed: " + e.Message);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }

        private static void ParseQuery(string query, Dictionary<string, string> into)
        {
            foreach (var pair in query.Split('&'))
            {
                if (pair.Length == 0) continue;
                var eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                into[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }
    }

    /// <summary>Method + path pattern ("games/{id}") -> handler; literal segments win over parameters.</summary>
    public class Router
    {
        private readonly List<Tuple<string, string[], Func<Call, Response>>> _routes = new List<Tuple<string, string[], Func<Call, Response>>>();

        public void Add(string method, string pattern, Func<Call, Response> handler)
        {
            _routes.Add(Tuple.Create(method, pattern.Split('/'), handler));
        }

        public Response Dispatch(Call call)
        {
            var parts = call.Path.Split('/');
            Tuple<string, string[], Func<Call, Response>> best = null;
            int bestLiterals = -1;
            foreach (var route in _routes)
            {
                if (route.Item1 != call.Method || route.Item2.Length != parts.Length) continue;
                int literals = 0;
                bool match = true;
                for (int i = 0; i < parts.Length && match; i++)
                {
                    if (route.Item2[i].StartsWith("{")) continue;
                    match = string.Equals(route.Item2[i], parts[i], StringComparison.OrdinalIgnoreCase);
                    literals++;
                }
                if (match && literals > bestLiterals) { best = route; bestLiterals = literals; }
            }
            if (best == null) throw new Fail(Errors.General.EntityNotFound) { NoRoute = true };
            for (int i = 0; i < parts.Length; i++)
            {
                if (best.Item2[i].StartsWith("{")) call.Args[best.Item2[i].Trim('{', '}')] = parts[i];
            }
            return best.Item3(call);
        }
    }
}
