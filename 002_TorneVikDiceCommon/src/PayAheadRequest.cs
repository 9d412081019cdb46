/*
 * A pay-ahead request that carries only the inherited GameId.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class PayAheadRequest : MutateGameRequest
    {
    }
}
