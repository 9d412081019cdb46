/*
 * Describes a player's request to enter a tournament, carrying the commodity key and cost the
 * client expects to pay alongside flags that change how entry is granted.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentEntryRequest
    {
        [ProtoMember( 1 )] public string TournamentId { get; set; }
        [ProtoMember( 2 )] public int UserId { get; set; }
        [ProtoMember( 3 )] public string GameId { get; set; }
        [ProtoMember( 4 )] public string ExpectedEntryCommodityKey { get; set; }
        /// <summary>
        /// Nullable, so a request can leave the expected cost out and have it omitted from the
        /// message.
        /// </summary>
        [ProtoMember( 5 )] public decimal? ExpectedEntryCost { get; set; }
        [ProtoMember( 6 )] public bool ForceEntry { get; set; }
        [ProtoMember( 7 )] public bool IncentivizedVideoOverrideCost { get; set; }
    }
}
