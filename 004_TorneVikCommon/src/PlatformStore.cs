/*
 * Passthru enum, so numbers other than Default still deserialize unchanged.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum PlatformStore
    {
        [ProtoEnum]
        Default = 0
    }
}
