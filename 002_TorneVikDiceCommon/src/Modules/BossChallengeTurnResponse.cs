/*
 * Response to a boss challenge turn, returning an array of PvE game states.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common.Modules
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class BossChallengeTurnResponse
    {
        [ProtoMember(1)]
        public PvEGameStateModel[] States { get; set; }
    }
}
