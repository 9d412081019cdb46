/*
 * Carries one recurring challenge, and is marked for use with the generic Response type.
 */
using ProtoBuf;

namespace TorneVik.Common.RecurringChallenges
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class RecurringChallengeResponse
    {
        [ProtoMember(1)]
        public RecurringChallengeDto Challenge { get; set; }
    }
}
