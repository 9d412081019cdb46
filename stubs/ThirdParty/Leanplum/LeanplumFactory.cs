// Stand-in for the Leanplum SDK's platform plumbing (LeanplumSDK.LeanplumFactory with its LeanplumNative
// and LeanplumAndroid back ends, SocketUtilsFactory and SocketUtils). The stand-in has one back end, so
// these only hold what the game sets.
namespace LeanplumSDK
{
    public abstract class LeanplumSDKObject
    {
    }

    public class LeanplumNative : LeanplumSDKObject
    {
    }

    public class LeanplumAndroid : LeanplumSDKObject
    {
    }

    public static class LeanplumFactory
    {
        public static LeanplumSDKObject SDK { get; set; }
    }

    public class SocketUtils
    {
    }

    public static class SocketUtilsFactory
    {
        public static SocketUtils Utils { get; set; }
    }
}
