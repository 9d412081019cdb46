/*
 * Protobuf response that carries a list of RecurringChallengeBuddyDto entries, each holding a user
 * and a progress count.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

namespace TorneVik.Common.RecurringChallenges
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))]
    public class RecurringChallengeBuddiesResponse
    {
        [ProtoMember(1)]
        public List<RecurringChallengeBuddyDto> Buddies { get; set; }
    }
}
