/*
 * Carries a list of recurring challenges as field 1, and is marked for use with the generic
 * Response type.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common.RecurringChallenges
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class RecurringChallengesResponse
    {
        [ProtoMember(1)]
        public List<RecurringChallengeDto> Challenges { get; set; }
    }
}
