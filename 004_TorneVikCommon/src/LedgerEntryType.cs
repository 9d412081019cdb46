/*
 * Passthru enum: numbers other than its one named value still deserialize.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract(EnumPassthru = true)]
    public enum LedgerEntryType
    {
        [ProtoEnum]
        IncentivizedVideoWatched = 0
    }
}
