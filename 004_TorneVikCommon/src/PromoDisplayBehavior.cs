using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// The client names no values of its own; passthru keeps whatever number the server sends.
    /// </summary>
    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum PromoDisplayBehavior
    {
    }
}
