// Stand-in for the game's server (see README.md): answers the game's HTTP requests on a loopback port.
namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
