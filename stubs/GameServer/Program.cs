// Stand-in for the game's server (see README.md): answers the game's HTTP requests on a loopback port.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string catalogue = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--catalogue") catalogue = args[i + 1];
            }
            var server = new Server(catalogue);
            server.Start(port);
            Console.WriteLine("GameServer listening on port " + port + " (Ctrl+C to stop)");
            Console.WriteLine("The game trusts the analytics collector's certificate with SSL_CERT_FILE=" + Proxy.CertificateFile(port));
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
