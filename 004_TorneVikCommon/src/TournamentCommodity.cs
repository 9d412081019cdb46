/*
 * Won prizes in TournamentResultsDto take this shape: commodity key, category key, quantity and a
 * hidden flag.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentCommodity
    {
        [ProtoMember(1)] public string Key { get; set; }
        [ProtoMember(2)] public string CategoryKey { get; set; }
        [ProtoMember(3)] public int Quantity { get; set; }
        [ProtoMember(4)] public bool IsHidden { get; set; }
    }
}
