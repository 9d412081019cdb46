// Stand-in for the game engine's UnityEngine.WWW: a real HTTP request through .NET's HttpClient (which
// honours the http_proxy environment setting), or a file read for file:// addresses. It runs in the
// background and completes inside the frame loop; a coroutine can yield it until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        /// <summary>POSTs postData with the headers when postData is not null, otherwise GETs.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var token = _cancel.Token;
            Task.Run(() => Fetch(url, postData, headers, token))
                .ContinueWith(t => EngineState.SyncContext.Post(_ => Complete(t), null));
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        /// <summary>Null on success; otherwise the failure, such as "404 Not Found" for an HTTP error status.</summary>
        public string error
        {
            get { return _error; }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public string text
        {
            get { return TextAsset.DecodeText(_bytes); }
        }

        /// <summary>Response headers; the status line (e.g. "HTTP/1.1 200 OK") is under the key "NULL".</summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return _responseHeaders; }
        }

        /// <summary>The downloaded image; an 8x8 placeholder when the data is no image, as in the engine.</summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(_bytes);
                }
                return _texture;
            }
        }

        public AssetBundle assetBundle
        {
            get { return _isDone && _error == null ? AssetBundle.LoadFromMemory(_bytes) : null; }
        }

        /// <summary>No download cache: the bundle is downloaded every time.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        private sealed class Result
        {
            public byte[] Bytes = new byte[0];
            public string Error;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private static async Task<Result> Fetch(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            var result = new Result();
            var uri = new Uri(url);
            if (uri.IsFile)
            {
                if (File.Exists(uri.LocalPath))
                    result.Bytes = await File.ReadAllBytesAsync(uri.LocalPath, token);
                else
                    result.Error = "Couldn't open file " + uri.LocalPath;
                return result;
            }
            using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
            {
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (var response = await _client.SendAsync(request, token))
                {
                    result.Bytes = await response.Content.ReadAsByteArrayAsync(token);
                    result.Headers["NULL"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var header in response.Headers)
                        result.Headers[header.Key] = string.Join(", ", header.Value);
                    foreach (var header in response.Content.Headers)
                        result.Headers[header.Key] = string.Join(", ", header.Value);
                    if ((int)response.StatusCode >= 400)
                        result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            return result;
        }

        private void Complete(Task<Result> task)
        {
            if (task.IsCompletedSuccessfully)
            {
                _bytes = task.Result.Bytes;
                _error = task.Result.Error;
                _responseHeaders = task.Result.Headers;
            }
            else
            {
                var failure = task.Exception != null ? task.Exception.GetBaseException() : null;
                _error = failure != null ? failure.Message : "Request aborted";
            }
            _isDone = true;
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        /// <summary>Form-encodes s as the engine does: UTF-8, space as '+', reserved bytes as lower-case %xx.</summary>
        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ')
                    result.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                    result.Append('%').Append(b.ToString("x2"));
                else
                    result.Append((char)b);
            }
            return result.ToString();
        }
    }
}
