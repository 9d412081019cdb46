using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// A player's result in a finished game; QuitWin and QuitLoss are results decided by a player
    /// quitting.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum GameOutcome
    {
        [ProtoEnum]
        Win = 0,
        [ProtoEnum]
        Loss = 1,
        [ProtoEnum]
        Tie = 2,
        [ProtoEnum]
        QuitWin = 3,
        [ProtoEnum]
        QuitLoss = 4
    }
}
