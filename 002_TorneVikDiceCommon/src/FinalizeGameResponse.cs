/*
 * A finalize reply that carries exactly the GameResponse state fields.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class FinalizeGameResponse : GameResponse
    {
    }
}
