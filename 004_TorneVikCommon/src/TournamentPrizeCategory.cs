/*
 * Tournament prize categories, numbered explicitly from 0 to 4; TournamentResultsDto reports the
 * category that was won.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum TournamentPrizeCategory
    {
        [ProtoEnum]
        Coins = 0,
        [ProtoEnum]
        Cash = 1,
        [ProtoEnum]
        CashLower = 2,
        [ProtoEnum]
        Ticket = 3,
        [ProtoEnum]
        ITunes = 4
    }
}
