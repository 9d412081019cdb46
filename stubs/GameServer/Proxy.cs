// Stand-in for the network between the game and the outside servers: the proxy that the game's http_proxy and
// https_proxy settings name. A plain HTTP request goes on to the server stand-in's listener. An HTTPS request comes as
// CONNECT host:443: the tunnel's TLS ends here, with a certificate made for the host asked and signed by a CA made at
// the start, whose certificate is written to CertificateFile (the game trusts it only when SSL_CERT_FILE names that
// file), and the requests inside go on to the same listener, where the collector stand-in answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class Proxy
    {
        private readonly TcpListener _listener;
        private readonly int _port;
        private readonly int _target;
        private readonly X509Certificate2 _authority;
        private readonly Dictionary<string, X509Certificate2> _certificates = new Dictionary<string, X509Certificate2>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The CA certificate (PEM) of the proxy on this port.</summary>
        public static string CertificateFile(int port)
        {
            return Path.Combine(Path.GetTempPath(), "GameServer-" + port + "-ca.pem");
        }

        /// <summary>Listens on the loopback port and passes every request on to the listener on the target port.</summary>
        public Proxy(int port, int target)
        {
            _port = port;
            _target = target;
            var request = new CertificateRequest("CN=GameServer " + port + " local CA", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            _authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            File.WriteAllText(CertificateFile(port), _authority.ExportCertificatePem());
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Accept();
        }

        public void Stop()
        {
            _listener.Stop();
            File.Delete(CertificateFile(_port));
        }

        private async void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            var target = new TcpClient();
            try
            {
                byte[] head = await ReadHead(stream);
                string[] line = Encoding.ASCII.GetString(head).Split(' ');
                if (line[0] == "CONNECT")
                {
                    byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    await stream.WriteAsync(established, 0, established.Length);
                    var tls = new SslStream(stream);
                    stream = tls;
                    await tls.AuthenticateAsServerAsync(CertificateFor(line[1].Split(':')[0]));
                    head = new byte[0];
                }
                await target.ConnectAsync(IPAddress.Loopback, _target);
                NetworkStream listener = target.GetStream();
                await listener.WriteAsync(head, 0, head.Length);
                await Task.WhenAny(stream.CopyToAsync(listener), listener.CopyToAsync(stream));
            }
            catch (Exception)
            {
                // The game dropped the connection or refused the handshake: the connection ends.
            }
            finally
            {
                stream.Dispose();
                target.Dispose();
                client.Dispose();
            }
        }

        /// <summary>The request line and headers, up to the blank line.</summary>
        private static async Task<byte[]> ReadHead(Stream stream)
        {
            var head = new List<byte>();
            var one = new byte[1];
            while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
            {
                if (await stream.ReadAsync(one, 0, 1) == 0) throw new EndOfStreamException();
                head.Add(one[0]);
            }
            return head.ToArray();
        }

        private X509Certificate2 CertificateFor(string host)
        {
            lock (_certificates)
            {
                X509Certificate2 certificate;
                if (!_certificates.TryGetValue(host, out certificate))
                {
                    var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                    var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(host);
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    byte[] serial = Guid.NewGuid().ToByteArray();
                    certificate = request.Create(_authority, _authority.NotBefore, _authority.NotAfter, serial).CopyWithPrivateKey(key);
                    _certificates[host] = certificate;
                }
                return certificate;
            }
        }
    }
}
