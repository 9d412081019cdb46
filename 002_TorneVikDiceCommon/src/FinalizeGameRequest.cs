/*
 * A game-finalizing request that adds nothing to the GameId inherited from MutateGameRequest.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class FinalizeGameRequest : MutateGameRequest
    {
    }
}
