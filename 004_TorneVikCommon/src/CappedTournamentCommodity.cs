using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// A prize whose amount may be capped; Cap, when set, takes the place of Quantity.
    /// </summary>
    [ProtoContract]
    public class CappedTournamentCommodity : TournamentCommodity
    {
        [ProtoMember(101)] public int? Cap { get; set; }
    }
}
