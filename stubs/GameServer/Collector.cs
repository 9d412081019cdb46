// Stand-in for the analytics collector (POST https://{key}.register.collector.cymetec.io/register and
// https://{key}.event.collector.cymetec.io/event, reached through the proxy's tunnel): registers a device and answers
// a device token of its own making (the same key and client-generated id get the same token), and takes event batches
// of the devices it registered. Bodies are MessagePack, read and written with the game's Cymetec.MsgPackSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Cymetec;

namespace GameServer
{
    public class Collector
    {
        public const string Domain = ".collector.cymetec.io";

        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _events = new Dictionary<string, int>();

        public void Serve(HttpListenerContext context)
        {
            string host = context.Request.Url.Host;
            string key = host.Substring(0, host.IndexOf('.'));
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            object reply = null;
            try
            {
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                if (context.Request.Headers["x-cymetec-titan-auth"] != key)
                {
                    status = 401;
                    reply = new Cymetec.Platform.Analytics.Response { ErrorMessage = "Unknown API key" };
                }
                else if (host == key + ".register" + Domain && path == "/register")
                    reply = Register(key, MsgPackSerializer.Deserialize<Dictionary<string, object>>(body));
                else if (host == key + ".event" + Domain && path == "/event")
                    Take(MsgPackSerializer.Deserialize<EventBatch>(body));
                else
                    status = 404;
            }
            catch (Exception e)
            {
                status = 400;
                reply = new Cymetec.Platform.Analytics.Response { ErrorMessage = e.Message };
            }
            byte[] bytes = reply == null ? new byte[0] : MsgPackSerializer.SerializeObject(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/x-msgpack";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private RegisterResponse Register(string key, Dictionary<string, object> properties)
        {
            object device;
            if (!properties.TryGetValue("sys.client_generated_id", out device) || !(device is string))
                throw new InvalidDataException("No sys.client_generated_id");
            lock (_tokens)
            {
                string token;
                if (!_tokens.TryGetValue(key + "/" + device, out token))
                {
                    token = Guid.NewGuid().ToString("N");
                    _tokens[key + "/" + device] = token;
                    _events[token] = 0;
                }
                Console.WriteLine("Collector: device " + device + " (" + properties.Count + " properties) has token " + token);
                return new RegisterResponse { DeviceToken = token };
            }
        }

        private void Take(EventBatch batch)
        {
            lock (_tokens)
            {
                if (batch.DeviceToken == null || !_events.ContainsKey(batch.DeviceToken))
                    throw new InvalidDataException("Unknown device token " + batch.DeviceToken);
                _events[batch.DeviceToken] += batch.Events.Count;
                Console.WriteLine("Collector: batch " + batch.Sequence + " of device token " + batch.DeviceToken + ": " + batch.Events.Count +
                    " events (" + string.Join(", ", batch.Events.ConvertAll(e => e.Name)) + "), " + _events[batch.DeviceToken] + " in all");
            }
        }
    }
}
