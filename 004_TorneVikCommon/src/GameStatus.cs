using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// State of a game. Pending waits for the invited player to answer; Complete ends with a winner
    /// (WinningPlayerId), Tied without one.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum GameStatus
    {
        [ProtoEnum]
        NotYetStarted = 0,
        [ProtoEnum]
        Created = 1,
        [ProtoEnum]
        Pending = 2,
        [ProtoEnum]
        Active = 3,
        [ProtoEnum]
        Waiting = 4,
        [ProtoEnum]
        Searching = 5,
        [ProtoEnum]
        Join = 6,
        [ProtoEnum]
        Incomplete = 7,
        [ProtoEnum]
        Declined = 8,
        [ProtoEnum]
        Resigned = 9,
        [ProtoEnum]
        TimedOut = 10,
        [ProtoEnum]
        Forfeit = 11,
        [ProtoEnum]
        Complete = 12,
        [ProtoEnum]
        Tied = 13,
        [ProtoEnum]
        ProposedTie = 14,
        [ProtoEnum]
        LocalTieOver = 15,
        [ProtoEnum]
        Cancelled = 16,
        [ProtoEnum]
        Bonus = 17,
        [ProtoEnum]
        TreeClimbConsequenceSeen = 18,
        [ProtoEnum]
        VetoedDueToPlayerTimeout = 19,
        [ProtoEnum]
        AppUnsupported = 20
    }
}
