/*
 * Single sign-on providers, numbered explicitly from 0 to 4; Google and GoogleNew are separate
 * values.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum SsoType
    {
        [ProtoEnum]
        Facebook = 0,
        [ProtoEnum]
        Google = 1,
        [ProtoEnum]
        Amazon = 2,
        [ProtoEnum]
        GooglePlayGame = 3,
        [ProtoEnum]
        GoogleNew = 4
    }
}
